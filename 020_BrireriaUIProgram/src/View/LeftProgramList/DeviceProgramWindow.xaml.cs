/*
 * Code-behind for a window, owned by the main window, that lists a device's programs through a
 * DeviceProgramWindowViewModel built from the given DeviceModel. User actions are forwarded to
 * that view model. The OK button passes the grid's selected row to ConfirmCommand. The search
 * box's text goes to SearchDeviceProgram. Scrolling the grid to the bottom asks for more rows. A
 * click elsewhere or Enter clears the search box's focus. The isLoading flag keeps the load-more
 * call from starting again while it runs.
 */
using brireria.Core.Device.Model.Device;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Brireria.UI.Program.View.LeftProgramList
{
    /// <summary>
    /// DeviceProgramWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceProgramWindow : Window
    {
        /// <summary>
        /// Set only around the load-more call in ScrollViewer_ScrollChanged, so a ScrollChanged
        /// raised while GetDeviceProgramLoadMore runs does not start a second load.
        /// </summary>
        private bool isLoading;
        public DeviceProgramWindow(DeviceModel deviceModel)
        {
            InitializeComponent();
            // With the main window as owner, this window stays above it and is closed along with
            // it.
            this.Owner = Application.Current.MainWindow;
            DataContext = new ViewModel.LeftProgramList.DeviceProgramWindowViewModel(deviceModel);
            // The terminal's programs are listed as soon as the window opens.
            Loaded += (_, _) => (DataContext as ViewModel.LeftProgramList.DeviceProgramWindowViewModel)?.RefreshDeviceProgram.Execute(null);
        }

        /// <summary>
        /// Shared by the window's buttons: only a sender named "OKBtn" confirms, passing the
        /// selected row (null when nothing is selected) to ConfirmCommand; any other button just
        /// closes. The window closes in every case, after the command has run.
        /// </summary>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            if (sender == null)
            {
                return;
            }
            var button = sender as Button;
            if (button != null)
            {
                if (button.Name == "OKBtn")
                {
                    var selectedItem = DeviceProgramGrid.SelectedItem;
                    if (DataContext is ViewModel.LeftProgramList.DeviceProgramWindowViewModel vm)
                    {
                        vm.ConfirmCommand.Execute(selectedItem);
                    }
                }
            }
            this.Close();
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// A mouse press anywhere in the window takes focus away from the search box; both calls
        /// are made so neither logical nor keyboard focus stays on it.
        /// </summary>
        private void Window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // 只处理搜索框
            if (SearchDeviceProgram.IsKeyboardFocusWithin)
            {
                // 清除搜索框焦点
                FocusManager.SetFocusedElement(this, null);
                Keyboard.ClearFocus();
            }
        }
        /// <summary>
        /// Runs the search with the box's current text; an empty box still searches with "", only a
        /// null Text is skipped.
        /// </summary>
        private void SearchLostFocus(object sender, RoutedEventArgs e)
        {
            if (sender == null)
            {
                return;
            }
            var textBox = sender as Brireria.UI.Common.Component.Textboxs.WatermarkTextBox;
            if (textBox != null)
            {
                var searchKey = textBox.Text;
                if (searchKey != null && this.DataContext is ViewModel.LeftProgramList.DeviceProgramWindowViewModel vm)
                {
                    vm.SearchDeviceProgram.Execute(searchKey);
                }
            }
        }
        /// <summary>
        /// The grid's inner ScrollViewer only exists once its template is applied, so it is looked
        /// up here; if none is found, scrolling never triggers load-more.
        /// </summary>
        private void DataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // 正确获取内置ScrollViewer
            var scrollViewer = FindVisualChild<ScrollViewer>(DeviceProgramGrid);
            if (scrollViewer != null)
            {
                scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
            }
        }

        /// <summary>
        /// Depth-first, pre-order search: each child is tested before its own descendants, siblings
        /// in index order, so the first match in that order is returned, or null when the subtree
        /// has none.
        /// </summary>
        private static T FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                var child = VisualTreeHelper.GetChild(obj, i);
                if (child is T childItem)
                    return childItem;

                var descendant = FindVisualChild<T>(child);
                if (descendant != null)
                    return descendant;
            }
            return null;
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;
            if (DataContext is ViewModel.LeftProgramList.DeviceProgramWindowViewModel vm)
            {
                // Loads more only at the very bottom (offset equals scrollable height), when there
                // is something to scroll, no load is running, the view model reports more data and
                // at least 20 rows are shown; for example, 15 rows scrolled to the bottom do not
                // trigger it.
                if (scrollViewer?.VerticalOffset == scrollViewer?.ScrollableHeight
                    && scrollViewer != null
                    && scrollViewer.ScrollableHeight > 0
                    && !isLoading && vm.HasMoreData
                    && DeviceProgramGrid.Items.Count >= 20)  // 滑动到达底部就执行
                {
                    // Both view model flags are set before the call and are not reset here.
                    isLoading = true;
                    vm.IsShowOverlay = true;
                    vm.isScrollData = true;
                    try
                    {
                        vm.GetDeviceProgramLoadMore("");
                    }
                    finally
                    {
                        // Cleared even if the load throws, so a later scroll can try again.
                        isLoading = false;
                    }
                }
            }
        }

        /// <summary>
        /// Enter ends editing the same way a click elsewhere does, by clearing focus from the
        /// search box.
        /// </summary>
        private void SearchDeviceProgram_OnKeyDown(object sender, KeyEventArgs e)
        {
            // 只处理搜索框
            if (e.Key == Key.Enter && SearchDeviceProgram.IsKeyboardFocusWithin)
            {
                // 清除搜索框焦点
                FocusManager.SetFocusedElement(this, null);
                Keyboard.ClearFocus();
            }
        }

        /// <summary>
        /// This overload takes TextChangedEventArgs, so it can serve a TextChanged event and search
        /// on each edit; a null sender simply fails the cast.
        /// </summary>
        private void SearchLostFocus(object sender, TextChangedEventArgs e)
        {
            var textBox = sender as Brireria.UI.Common.Component.Textboxs.WatermarkTextBox;
            if (textBox != null)
            {
                var searchKey = textBox.Text;
                if (searchKey != null && this.DataContext is ViewModel.LeftProgramList.DeviceProgramWindowViewModel vm)
                {
                    vm.SearchDeviceProgram.Execute(searchKey);
                }
            }
        }
    }
}
