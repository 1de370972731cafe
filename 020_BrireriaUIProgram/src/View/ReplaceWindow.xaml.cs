/*
 * A mask window whose ReplaceWindowViewModel is built from a media type and a widget. Its handlers
 * pass search text and popup toggling to that view model. The window closes on the close button or
 * a grid mouse-down, and some events are marked handled to stop their routing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.UI.Common.Component.Buttons;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Program.ViewModel;

namespace Brireria.UI.Program.View;

/// <summary>
/// ReplaceWindow.xaml 的交互逻辑
/// </summary>
public partial class ReplaceWindow : MaskWindow
{
    public ReplaceWindow(MediaTypeEnum mediaTypeEnum, WidgetData selectWidget)
    {
        InitializeComponent();
        DataContext = new ReplaceWindowViewModel(mediaTypeEnum, selectWidget);
        // Owner, width and height come from the main window so the mask sits over it. ActualWidth
        // and ActualHeight are read once, so a later resize is not followed.
        this.Owner = Application.Current.MainWindow;
        this.Width = Application.Current.MainWindow.ActualWidth;
        this.Height = Application.Current.MainWindow.ActualHeight;
    }

    #region 事件处理
    private void BtnClose_Click(object sender, RoutedEventArgs e)
    {
        this.Close();
    }
    private void ItemsControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var itemscontrol = sender as ItemsControl;
            if (itemscontrol == null)
                return;

            // Starts from the visual under the pointer and walks up the parents until it reaches a
            // MediumToggleImageButton or the tree root.
            var hiposition = e.GetPosition(itemscontrol);
            var visualhit = VisualTreeHelper.HitTest(itemscontrol, hiposition);
            var source = visualhit.VisualHit;
            while (source != null)
            {
                if (source is Brireria.UI.Common.Component.Buttons.MediumToggleImageButton)
                {
                    break;
                }
                source = VisualTreeHelper.GetParent(source);
            }
        }
    #endregion
    #region 辅助功能
    private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        string textnew = this.searchTextBox.Text;
        var vm = this.DataContext as ReplaceWindowViewModel;
        if (vm != null)
        {
            vm.MediumTextSearch(textnew);
        }
    }

    private void IconButton_Click(object sender, RoutedEventArgs e)
    {
        var vm = this.DataContext as ReplaceWindowViewModel;
        if (vm != null)
        {
            // Each click flips the popup open or closed, but the popup is forced closed whenever
            // IsVisbMenuItemHeaders returns false.
            if (!vm.IsVisbMenuItemHeaders())
            {
                this.mediunpopup.IsOpen = false;
                return;
            }
            this.mediunpopup.IsOpen = !this.mediunpopup.IsOpen;
        }
    }
    #endregion

    #region 素材信息右击
    private void Replace_Click(object sender, RoutedEventArgs e)
    {
        return;
    }

    private void CheckBox_Click(object sender, RoutedEventArgs e)
    {
        e.Handled = true;
        return;
    }
    #endregion

    #region 右击菜单不关闭mediunpopup
    private void MediumImage_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        // Marking the preview mouse-down handled also marks the bubbling MouseDown, so ancestor
        // handlers such as Grid_MouseDown are skipped.
        e.Handled = true;
    }
    #endregion


    /// <summary>
    /// 点击空白区域关闭弹窗
    /// </summary>
    private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // Any mouse button closes the window unless an earlier handler on the route marked the
        // event handled.
        this.Close();
    }
}
