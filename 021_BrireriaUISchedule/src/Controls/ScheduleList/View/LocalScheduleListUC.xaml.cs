/*
 * Code-behind for a local schedule list. It passes right-click, rename and context-menu actions to
 * the view model or to delegates carried by each ScheduleModel row, and it handles wheel
 * scrolling, the import popup and a type submenu. Adding a schedule asks the view model for a new
 * entry and then animates the first container, so it depends on that entry landing at index 0 of
 * ScheduleLists. The type menu's IsChecked and IsSubmenuOpen are kept in step by its click handler
 * and reset together after a left-button release.
 */
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using Brireria.UI.Schedule.Models;
using Brireria.UI.Schedule.ViewModel.LeftProgramList;

namespace Brireria.UI.Schedule.Controls.ScheduleList.View;

/// <summary>
/// LocalScheduleListUC.xaml 的交互逻辑
/// </summary>
public partial class LocalScheduleListUC : UserControl
{
    public LocalScheduleListUC()
    {
        InitializeComponent();
    }


    private void ListView_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Marking the preview event handled stops the ListView's own right-button handling, so a
        // right-click does not change the selection.
        e.Handled = true;
        if (DataContext is LocalScheduleListUCViewModel tmpScheduleListUcViewModel)
        {
            tmpScheduleListUcViewModel.CheckIsMultiSelect();
        }
    }

    /// <summary>
    /// Hands the row's menu code (the item's Tag: 0 copy, 1 delete, 2 rename, 4 export, 5 USB-disk play) to the view model.
    /// </summary>
    private void RightMenuItem_Click(object sender, RoutedEventArgs e)
    {
        if (sender is MenuItem { DataContext: ScheduleModel scheduleModel } menuItem)
        {
            // The Tag is cast to string and parsed, so it must hold an integer; a missing or
            // non-numeric Tag throws here. A row without a RightButtonAction does nothing.
            scheduleModel.RightButtonAction?.Invoke(scheduleModel.Uuid, int.Parse((string)menuItem.Tag), scheduleModel.Name);
        }
    }

    /// <summary>
    /// Leaves rename mode and hands the trimmed name to the view model to save.
    /// </summary>
    private void NameBox_LostFocus(object sender, RoutedEventArgs e)
    {
        if (sender is TextBox textBox && textBox.DataContext is ScheduleModel scheduleModel)
        {
            scheduleModel.IsEdit = false;
            scheduleModel.Name = textBox.Text.Trim();
            scheduleModel.RenameSaveAction?.Invoke(scheduleModel.Uuid, scheduleModel.Name);
        }
    }


    private void ListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        //禁用浏览滚动；非用传统浏览模式(即：鼠标滚轮向下翻滚，Slider向Items[0]的下一个索引滚动)
        scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
    }

    private void TwoImageToggleButton_Click(object sender, RoutedEventArgs e)
    {
        InsertItemAtTopWithAnimation();
    }

    private void InsertItemAtTopWithAnimation()
    {
        if (DataContext is not LocalScheduleListUCViewModel vm)
        {
            return;
        }


        // Passing null asks the view model for a new entry. The code below treats ScheduleLists[0]
        // as that entry, so an empty list after this call would throw on the index.
        vm.AddScheduleData(null);

        // Scrolling to the item and forcing a layout pass makes its container exist and be
        // measured now, so ContainerFromIndex(0) can return it and its ActualHeight and
        // ActualWidth give the sizes to grow to.
        currentListView.ScrollIntoView(vm.ScheduleLists[0]);
        currentListView.UpdateLayout();
        if (currentListView.ItemContainerGenerator.ContainerFromIndex(0) is ListViewItem insertedItem)
        {
            double finalHeight = insertedItem.ActualHeight;
            double finalWidth = insertedItem.ActualWidth;

            // 设置初始高度和宽度为 0，并且透明度为 0
            insertedItem.Height = 0;
            // Zeroing the size and opacity hides the item until the animations run. When they
            // finish, the default HoldEnd fill keeps the measured size, so the item stays at those
            // fixed dimensions afterwards.
            insertedItem.Width = 0;
            insertedItem.Opacity = 0;

            // 创建一个高度的动画
            var heightAnimation = new DoubleAnimation
            {
                From = 0,
                To = finalHeight,
                Duration = TimeSpan.FromSeconds(0.5),
                EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut },
            };
            // 创建一个宽度的动画
            var widthAnimation = new DoubleAnimation
            {
                From = 0,
                To = finalWidth,
                Duration = TimeSpan.FromSeconds(0.5),
                EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut },
            };

            // 创建一个透明度动画
            var opacityAnimation = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = TimeSpan.FromSeconds(0.5),
            };

            // 将动画应用于控件
            insertedItem.BeginAnimation(HeightProperty, heightAnimation);
            insertedItem.BeginAnimation(WidthProperty, widthAnimation);
            insertedItem.BeginAnimation(OpacityProperty, opacityAnimation);
        }
    }

    private void ImportBtnClick(object sender, RoutedEventArgs e)
    {
        ImportBtnPopup.IsOpen = true;
    }

    private void Menutype_Click(object sender, RoutedEventArgs e)
    {
        // Both flags flip together, and IsChecked is forced false whenever the submenu ends up
        // closed. For example, closed and unchecked becomes open and checked, and a second click
        // closes and unchecks it.
        menutype.IsChecked = !menutype.IsChecked;
        menutype.IsSubmenuOpen = !menutype.IsSubmenuOpen;
        if (!menutype.IsSubmenuOpen)
        {
            menutype.IsChecked = false;
        }
    }

    /// <summary>
    /// The reset is queued at Background priority, so it runs after the current mouse-up has been
    /// processed; it then closes the submenu, clears the check and releases mouse capture.
    /// </summary>
    private void MenuItem_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        // 使用 Dispatcher 来确保 UI 更新
        Dispatcher.InvokeAsync(() =>
        {
            menutype.IsSubmenuOpen = false;
            menutype.IsChecked = false;

            Mouse.Capture(null);

        }, System.Windows.Threading.DispatcherPriority.Background);

    }

    /// <summary>
    /// Closes the import popup that ImportBtnClick opens.
    /// </summary>
    private void Button_MouseLevel(object sender, MouseEventArgs e)
    {
        ImportBtnPopup.IsOpen = false;
    }
}
