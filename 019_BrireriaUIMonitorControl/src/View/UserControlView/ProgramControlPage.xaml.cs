/*
 * Code-behind for a page that lists device programs, searches them, pages more of them in on
 * scroll and lets the user pick a list type from a menu. When the control loads, it gives the view
 * model two callbacks: one for a type change and one for the header check state. It also passes
 * the view model the load and set commands of the embedded play control. Scrolling and wheel
 * handling both rely on the ancestor ScrollViewer that root_Loaded finds. Until root_Loaded runs,
 * the wheel handler does nothing.
 */
using Brireria.Base.FrameRouter.Attributes;
using Brireria.Base.Log;
using Brireria.Core.Device.Program.Model;
using Brireria.UI.Common.Component.Lifecycle;
using Brireria.UI.Common.Component.Textboxs;
using Brireria.UI.MonitorControl.ViewModel.UserControlViewMode;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Brireria.UI.MonitorControl.View.UserControlView
{
    [InjectViewModel(typeof(ProgramControlViewModel))]
    public partial class ProgramControlPage : LifecycleUserControl
    {
        /// <summary>
        /// Holds the last type passed to OnSelectListType; it is only written here.
        /// </summary>
        DeviceProgramType currentDeviceProgramType;
        public ProgramControlPage()
        {
            InitializeComponent();
        }
        protected override void OnUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            base.OnUserControl_Loaded(sender, e);
            // The DataContext is cast directly, then the two callbacks are assigned so the view
            // model can call back into this page.
            _viewModel = (ProgramControlViewModel)this.DataContext;
            this._viewModel.SelectListTypeAction = this.OnSelectListType;
            this._viewModel.DataGridHeaderAllCheckAction = this.OnDataGridHeaderAllCheckAction;
            // The play control's commands reach the view model only when its DataContext is a
            // PlayControlViewModel; otherwise neither setter is called.
            if (currentPlayControl.DataContext is PlayControlViewModel playControlViewModel)
            {
                this._playControlLoadDataCommand = playControlViewModel.LoadDataCommand;
                this._viewModel.SetPlayControlLoadDataCommand(this._playControlLoadDataCommand);

                this._playControlSetDataCommand = playControlViewModel.SetDataCommand;
                this._viewModel.SetPlayControlSetDataCommand(this._playControlSetDataCommand);
            }
        }
        /// <summary>
        /// Runs when the view model reports a type change. It clears IsLoading so scroll paging can
        /// trigger again. Image lists hide the search box and use the alternate name header; other
        /// types show the search box and the main header.
        /// </summary>
        private void OnSelectListType(DeviceProgramType deviceProgramType)
        {
            if (DataContext is ProgramControlViewModel programControlViewModel)
            {
                programControlViewModel.IsLoading = false;           
           }
            currentDeviceProgramType = deviceProgramType;
            if (deviceProgramType == DeviceProgramType.Image)
            {
                SearchDeviceProgram.Visibility = Visibility.Collapsed;
                // Clearing the text keeps a stale keyword out of the request that the scroll
                // handler builds from this box.
                SearchDeviceProgram.Text = string.Empty;
                nameHeader1.Visibility = Visibility.Visible;
                nameHeader.Visibility = Visibility.Collapsed;
            }
            else
            {
                SearchDeviceProgram.Visibility = Visibility.Visible;
                nameHeader.Visibility = Visibility.Visible;
                nameHeader1.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Setting IsChecked in code does not raise Click, so mirroring the view model's state here
        /// does not re-run SelectAllCheckBox_Click.
        /// </summary>
        private void OnDataGridHeaderAllCheckAction(bool isChecked)
        {
            SelectAllCheckBox.IsChecked = isChecked;
        }
        private ProgramControlViewModel _viewModel;
        private ICommand _playControlLoadDataCommand;
        private ICommand _playControlSetDataCommand;
        /// <summary>
        /// Searches the visual tree depth-first, testing each child before its descendants. It
        /// returns the first element whose Tag's string form equals tag, or null.
        /// </summary>
        private FrameworkElement FindElementByTag(DependencyObject parent, string tag)
        {
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);

                if (child is FrameworkElement element && element.Tag != null && element.Tag.ToString() == tag)
                {
                    return element;
                }

                // 递归查找
                FrameworkElement found = FindElementByTag(child, tag);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
        /// <summary>
        /// Walks up through ancestors and returns the nearest one of type T. If name is non-empty,
        /// that ancestor must also be a FrameworkElement with that Name. Returns null when the root
        /// is reached without a match.
        /// </summary>
        public static T FindParentByName<T>(DependencyObject child, string name) where T : DependencyObject
        {
            var parent = VisualTreeHelper.GetParent(child);
            while (parent != null)
            {
                if (parent is T typedParent)
                {
                    if (string.IsNullOrEmpty(name))
                        return typedParent;

                    if (parent is FrameworkElement element && element.Name == name)
                        return typedParent;
                }

                parent = VisualTreeHelper.GetParent(parent);
            }

            return default(T);
        }
        /// <summary>
        /// 执行搜索，搜索框失焦时触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SearchLostFocus(object sender, RoutedEventArgs e)
        {
            if (sender == null)
                return;
            // Runs the same search command as the text-change handler, but leaves the header
            // checkbox and isScrollData untouched.
            if (sender is WatermarkTextBox watermarkTextBox)
            {
                string searchtext = watermarkTextBox.Text;
                if (searchtext != null)
                {
                    if (this.DataContext is ProgramControlViewModel programControlViewModel)
                    {
                        programControlViewModel.SearchDeviceProgram.Execute(searchtext);
                    }
                }
            }
        }
        private void SelectAllCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox checkBox)
            {
               
                // An indeterminate (null) state counts as unchecked, so every row is cleared.
                bool isChecked = checkBox.IsChecked ?? false;
                // 更新所有行的IsSelected属性
                foreach (var item in this._viewModel?.DeviceProgram)
                {
                    // Every row in the view model's DeviceProgram collection receives the header's
                    // state.
                    item.IsSelected = isChecked;
                }
            }
        }
        /// <summary>
        /// 执行搜索，搜索框内容改变时触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SearchDeviceProgram_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender == null)
                return;
            if (sender is WatermarkTextBox watermarkTextBox)
            {
                string searchtext = watermarkTextBox.Text;
                if (searchtext != null)
                {
                    if (this.DataContext is ProgramControlViewModel programControlViewModel)
                    {
                        // A new search replaces the rows, so the header checkbox is reset.
                        // isScrollData is false here and true in the scroll handler, which lets
                        // the view model tell a search apart from a page load.
                        this.SelectAllCheckBox.IsChecked=false;
                        NLogHelper.LogDebug("搜索设备程序：" + searchtext);
                        programControlViewModel.isScrollData = false;
                        programControlViewModel.SearchDeviceProgram.Execute(searchtext);
                    }
                }
            }
        }

        private void DataGrid_Loaded(object sender, RoutedEventArgs e)
        {
         
        }
        /// <summary>
        /// Depth-first search that returns the first descendant of type T, or null.
        /// </summary>
        private static T FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                if (child is T typedChild)
                    return typedChild;

                T childOfChild = FindVisualChild<T>(child);
                if (childOfChild != null)
                    return childOfChild;
            }

            return null;
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scrollViewer = sender as ScrollViewer;
            var ProgramControlView = this.DataContext as ProgramControlViewModel;
            // Loads the next page only when all of these hold: the viewer is at the bottom, there
            // is something to scroll, no load is running, more data exists, and at least 20 rows
            // are shown. For example, offset 300 with ScrollableHeight 300, IsLoading false,
            // HasMoreData true and 20 rows triggers a load; the same with 19 rows does not.
            if (ProgramControlView != null && scrollViewer.VerticalOffset == scrollViewer.ScrollableHeight && scrollViewer != null && scrollViewer.ScrollableHeight > 0 && !ProgramControlView.IsLoading && ProgramControlView.HasMoreData && this.DeviceProgramGrid.Items.Count >= 20)
            {
                // IsLoading is set before the request, so further ScrollChanged events at the
                // bottom do not send duplicate requests; OnSelectListType clears it.
                ProgramControlView.IsLoading = true;
                ProgramControlView.IsShowOverlay = true;
                ProgramControlView.isScrollData = true;

                string keyword = "";
                if (!string.IsNullOrEmpty(this.SearchDeviceProgram.Text))
                {
                    keyword = this.SearchDeviceProgram.Text ?? "";
                }
                var request = new GetDeviceProgramRequest();
                // The keyword is sent only when the search box has text, so an empty box requests
                // an unfiltered page.
                if (!string.IsNullOrEmpty(keyword))
                {
                    request.CompleteKeyword = keyword;
                }
                request.ProgramType = ProgramControlView.GetCurrentType();
                // The current page number is sent, then incremented after the call, so page 2 is
                // requested now and page 3 on the next trigger.
                request.Page = ProgramControlView.page;              

                ProgramControlView.GetDeviceProgram(GetDeviceProgramRequest.ToDictionary(request),false);
                ProgramControlView.page++;
            }
        }

        private void searchtext_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            
        }
        /// <summary>
        /// Assigned in root_Loaded; while it is null, the wheel handler leaves scrolling to the
        /// grid.
        /// </summary>
        private ScrollViewer _scrollViewer;
        private void DeviceProgramGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollViewer=this._scrollViewer;
            if (scrollViewer != null)
            {
                // Delta and 3 are integers, so this is integer division: a standard 120-unit notch
                // moves 40 pixels, and a positive (upward) delta lowers the offset. Marking the
                // event handled stops the grid from scrolling as well.
                double newOffset = scrollViewer.VerticalOffset - e.Delta / 3;
                scrollViewer.ScrollToVerticalOffset(newOffset);
                e.Handled = true;
            }
        }

        private void root_Loaded(object sender, RoutedEventArgs e)
        {
            // Looks up the nearest ancestor ScrollViewer named scroll and attaches the paging
            // handler to its ScrollChanged event.
            this._scrollViewer
             = FindParentByName<ScrollViewer>(this, "scroll");
            this._scrollViewer
              .ScrollChanged += this.ScrollViewer_ScrollChanged;

        }

        private void Menutype_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the check state and the open state together; whenever the submenu ends up
            // closed, IsChecked is forced to false so the two stay in step.
            this.menutype.IsChecked = !this.menutype.IsChecked;
            this.menutype.IsSubmenuOpen = !this.menutype.IsSubmenuOpen;
            if (!menutype.IsSubmenuOpen)
            {
                menutype.IsChecked = false;
            }
        }

        private void MenuItem_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Queued at Background priority, so the menu item's own handling finishes first. Then
            // the submenu closes, focus returns to the grid and mouse capture is released.
            this.Dispatcher.InvokeAsync(() =>
            {
                this.menutype.IsSubmenuOpen = false;
                this.menutype.IsChecked = false;
                DeviceProgramGrid?.Focus();
                Mouse.Capture(null);
            }, System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Clicks on the text block toggle the menu the same way Menutype_Click does.
        /// </summary>
        private void myTextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.menutype.IsChecked = !this.menutype.IsChecked;
            this.menutype.IsSubmenuOpen = !this.menutype.IsSubmenuOpen;
            if (!menutype.IsSubmenuOpen)
            {
                menutype.IsChecked = false;
            }
        }
    }
}
