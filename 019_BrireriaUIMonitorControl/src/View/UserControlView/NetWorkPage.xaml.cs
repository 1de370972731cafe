/*
 * Code-behind for a network settings page with sections for wired, WIFI, AP, 4G, GPS and network
 * detection, stacked in an outer ScrollViewer. The constructor attaches regex rule lists to two
 * validation popups, and the AP name and password TextChanged handlers open those popups with the
 * typed text unless the view-model is loading or setting values. Scrolling runs both ways:
 * ScrollToAnchor finds a section by Tag and scrolls to it, while ScrollChanged maps the current
 * offset to a section label and raises SecondaryMenuItemSelected. Most handlers read DataContext
 * as NetWorkPageVM on each call and forward to its reload methods. A NewRowIndex change on the
 * view-model focuses that row's first cell in dataGrid.
 */
using Brireria.Base.Uitls.Models;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program;
using Brireria.UI.Common.Component.Lifecycle;
using Brireria.UI.Common.Component.Textboxs;
using Brireria.UI.MonitorControl.ViewModel.UserControlViewMode;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Threading;


namespace Brireria.UI.MonitorControl.View.UserControlView
{
    /// <summary>
    /// NetWorkPage.xaml 的交互逻辑
    /// 网络控制
    /// </summary>
    public partial class NetWorkPage : LifecyclePage
    {
        /// <summary>
        /// Assigned only in the constructor, and only if DataContext is already a NetWorkPageVM by
        /// then.
        /// </summary>
        private NetWorkPageVM? _viewModel;//当前上下文
        /// <summary>
        /// Display text only: it is substituted into the {0} placeholder of tip resources. The
        /// regexes below list their own character sets.
        /// </summary>
        readonly string AllowChars = "~ ! @ # $ % ^ & * - _ + =";

        /// <summary>
        /// A single rule for the AP name, handed to PopupControlName.CheckInfo.
        /// </summary>
        private ObservableCollection<CheckResultData> checkName = new ObservableCollection<CheckResultData>();
        /// <summary>
        /// Two rules for the AP password, length first and then composition, handed to
        /// PopupControlPWD.CheckInfo.
        /// </summary>
        private ObservableCollection<CheckResultData> checkPWD = new ObservableCollection<CheckResultData>();

        public NetWorkPage()
        {
            // Must run before the popup setup below, because PopupControlName and PopupControlPWD
            // are the named elements that InitializeComponent creates.
            InitializeComponent();

            // The page may be built before its DataContext is assigned; in that case this stays
            // null, so the handlers read DataContext afresh.
            if (this.DataContext is NetWorkPageVM)
            {
                _viewModel = this.DataContext as NetWorkPageVM;
            }
            NLogHelper.LogDebug("网络控制cs构造");
            // Only Loaded is hooked here. DataContextChanged and the view-model's PropertyChanged
            // are attached inside NetWorkPage_Loaded.
            this.Loaded += NetWorkPage_Loaded;
            checkName.Clear();
            // The name rule accepts one or more letters, digits or combining marks from any
            // script, plus space and the symbols in the character class, which include '.'. The
            // tip is built in two steps: the inner Format joins two resources with a newline, and
            // the outer Format puts AllowChars into any {0} they contain.
            checkName.Add(new CheckResultData()
            {
                RegexInfo = @"^[\p{L}\p{N}\p{M} ~!@#\$^&\-_+=.]+$",

                TipsInfo = string.Format(String.Format("{0}\n{1}", ResourceDictionaryManager.GetResource("CommonRenameFailed2")!, ResourceDictionaryManager.GetResource("CommonRenameFailed3")!), AllowChars)
            });
            // Both popups start closed with empty Context. The TextChanged handlers fill Context
            // and open them.
            this.PopupControlName.CheckInfo = checkName;
            this.PopupControlName.IsOpen = false;
            this.PopupControlName.Context = "";

            checkPWD.Clear();
            // Length rule: 8 to 24 characters of any kind except a newline. For example, "abc"
            // fails and "abcdefgh" passes.
            checkPWD.Add(new CheckResultData()
            {
                RegexInfo = @"^.{8,24}$",
                TipsInfo = ResourceDictionaryManager.GetResource("ScreenCtl_APPWDLength"),
            });
            // Composition rule: the lookaheads require at least one letter, one digit and one
            // listed symbol, and the whole string must be 8 to 24 characters from that set.
            // "abcd1234" fails for lack of a symbol, while "abcd123!" passes.
            checkPWD.Add(new CheckResultData()
            {
                RegexInfo = @"^(?=.*[A-Za-z])(?=.*\d)(?=.*[~!@#$%^&*\-_+=])[A-Za-z\d~!@#$%^&*\-_+=]{8,24}$",
                TipsInfo = String.Format(ResourceDictionaryManager.GetResource("ScreenCtl_APPWDrule"), AllowChars),
            });
            this.PopupControlPWD.CheckInfo = checkPWD;
            this.PopupControlPWD.IsOpen = false;
            this.PopupControlPWD.Context = "";
        }

        /// <summary>
        /// Scrolls the view to the specified item.if not work,you sholud call it at Dispatcher.BeginInvoke
        /// </summary>
        /// <param name="item">The item to scroll to.</param>
        public void ScrollToItem(FrameworkElement item)
        {
            // BringIntoView asks the nearest scrolling ancestor to make the item visible. During
            // layout this may have no effect, which is why the summary suggests deferring the
            // call.
            item.BringIntoView();
        }

        /// <summary>
        /// Forces a layout pass on the tagged element and MyScrollViewer without changing the
        /// scroll offset. If no element carries the tag, it does nothing.
        /// </summary>
        public void UpdateScroll(string targetTag)
        {
            var targetElement = FindElementByTag(MyScrollViewer.Content as Panel, targetTag);
            if (targetElement != null)
            {
                targetElement.UpdateLayout();
                MyScrollViewer.UpdateLayout();
            }
        }

        /// <summary>
        /// When true, ScrollViewer_ScrollChanged does not raise SecondaryMenuItemSelected.
        /// </summary>
        bool _isScrollingToItem = false;
        /// <summary>
        /// Scrolls so the tagged section's top aligns with the viewport top, not merely into view.
        /// BringIntoView and the two UpdateLayout calls first make positions current; the offset is
        /// then read at Render priority, after layout has settled.
        /// </summary>
        public void ScrollToAnchor(string targetTag)
        {
            // 遍历查找带有特定Tag值的元素
            FrameworkElement? targetElement = FindElementByTag(MyScrollViewer.Content as Panel, targetTag);
            if (targetElement != null)
            {
                // 将元素滚动到视图
                targetElement.BringIntoView();
                targetElement.UpdateLayout();
                MyScrollViewer.UpdateLayout();
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    // 获取目标元素相对于滚动查看器内容的位置
                    var elementPosition = targetElement.TransformToVisual((Visual)MyScrollViewer.Content).Transform(new Point(0, 0));

                    // 滚动到元素的位置
                    MyScrollViewer.ScrollToVerticalOffset(elementPosition.Y);
                }
                ), DispatcherPriority.Render);
            }
        }



        // 递归遍历查找带有特定Tag值的元素的方法
        private FrameworkElement? FindElementByTag(DependencyObject? parent, string tag)
        {
            // Depth-first search that checks each child before its descendants and returns the
            // first match in child order. Tags are compared through ToString, so an int Tag of 5
            // matches "5".
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                // 检查子元素是否带有指定的Tag值
                if (child is FrameworkElement element && element.Tag != null && element.Tag.ToString() == tag)
                {
                    return element;
                }
                else
                {
                    // 递归搜索子元素
                    var result = FindElementByTag(child, tag);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// ScrollChanged also fires for extent and viewport changes, not only for offset changes,
        /// so the section label can be re-raised without any scrolling.
        /// </summary>
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (sender is ScrollViewer scrollViewer)
            {
                double currentVerticalOffset = scrollViewer.VerticalOffset;

                // 检查ScrollViewer可见范围内的控件名
                string? visibleControl = GetVisibleControl(scrollViewer, currentVerticalOffset);

                // 抛出滚动事件，表示二级菜单选中的项
                if (!_isScrollingToItem && visibleControl != null)
                {
                    // GetVisibleControl returns "" rather than null when nothing matches, so the
                    // event is also raised with an empty string.
                    OnSecondaryMenuItemSelected(visibleControl);
                }
            }
        }

        // 检查ScrollViewer可见范围内的控件名
        private static string? GetVisibleControl(ScrollViewer scrollViewer, double top)
        {
            // 获取ScrollViewer中的容器元素
            var gridPanel = scrollViewer.Content as Grid;

            // Only works when the scroll content is a Grid; any other content type yields "". Only
            // Border children are treated as sections.
            if (gridPanel != null)
            {
                foreach (var childControl in gridPanel.Children.OfType<Border>())
                {
                    // A section's bounds come from its starting row's Offset and ActualHeight, not
                    // from the Border's own size. A row at 400 with height 300 matches offsets
                    // from 400 up to just under 700, and the first matching Border in child order
                    // wins.
                    var top1 = gridPanel.RowDefinitions[Grid.GetRow(childControl)].Offset;
                    var bottom = top1 + gridPanel.RowDefinitions[Grid.GetRow(childControl)].ActualHeight;//章节高度
                    // These two debug lines are written for every Border on every scroll change.
                    NLogHelper.LogDebug("Border:" + childControl.Name + " Top:" + top1.ToString() + " Bottom:" + bottom.ToString());
                    NLogHelper.LogDebug("ScrollViewer:" + scrollViewer.VerticalOffset.ToString() + " Top:" + top.ToString());
                    // 检查子控件是否在可见范围内
                    if (top >= top1 && top < bottom)
                    {
                        // 返回滚动到了哪个控件
                        switch (childControl.Name)
                        {
                            // Border names map to fixed label strings that subscribers receive. An
                            // unknown name returns "".
                            case "OnLine":
                                return "有线网络";
                            case "WIFI":
                                return "WIFI";
                            case "AP":
                                return "AP";
                            case "FourG":
                                return "4G网络";
                            case "GPS":
                                return "GPS";
                            case "Detection":
                                return "网络检测";
                            default:
                                return "";
                        }
                    }
                }
            }
            return "";
        }

        // 定义事件
        public event EventHandler<string> SecondaryMenuItemSelected;

        // 触发事件的方法
        protected virtual void OnSecondaryMenuItemSelected(string selectedItem)
        {
            // Subscribers receive the label chosen by GetVisibleControl, which may be "".
            SecondaryMenuItemSelected?.Invoke(this, selectedItem);
        }

        /// <summary>
        /// Toggles MoreSettingsPanel and swaps the clicked text and the colspan image between the
        /// open and close resources. The sender is expected to be a TextBlock.
        /// </summary>
        private void ToggleMoreSettings(object sender, MouseButtonEventArgs e)
        {
            if (MoreSettingsPanel.Visibility == Visibility.Collapsed)
            {
                MoreSettingsPanel.Visibility = Visibility.Visible;
                (sender as TextBlock).Text = ResourceDictionaryManager.GetResource("ScreenCtl_APclosesetting");
                colspan.Source = ResourceDictionaryManager.GetResourceObj<System.Windows.Media.ImageSource>("Device_NetworkAPUp");
            }
            else
            {
                MoreSettingsPanel.Visibility = Visibility.Collapsed;
                (sender as TextBlock).Text = ResourceDictionaryManager.GetResource("ScreenCtl_APopensetting");
                colspan.Source = ResourceDictionaryManager.GetResourceObj<System.Windows.Media.ImageSource>("Device_NetworkAPDown");
            }
        }

        /// <summary>
        /// Reloads AP info; nothing happens if DataContext is not a NetWorkPageVM.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as NetWorkPageVM)?.onLoadAPInfo();
        }

        private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                // Every change is forwarded to SetWIFIFilter, including the empty string when the
                // box is cleared.
                string filterText = textBox.Text;
                (this.DataContext as NetWorkPageVM)?.SetWIFIFilter(filterText);
            }
        }
        /// <summary>
        /// AP同步后，控件页面的显示信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Skipped while AP info is loading or while the view-model is setting the password, so
            // text pushed in by the view-model does not open the validation popup. Empty text
            // neither opens nor closes the popup.
            if ((this.DataContext as NetWorkPageVM).IsAPLoading)
            {
                return;
            }
            if ((this.DataContext as NetWorkPageVM)._isSettingPassword)
            {
                return;
            }
            if (sender is TextBox textBox)
            {
                string filterText = textBox.Text;
                if (!string.IsNullOrEmpty(filterText))
                {
                    string context = textBox.Text;
                    PopupControlName.Context = context;
                    PopupControlName.IsOpen = true;
                }
            }
        }
        /// <summary>
        /// AP同步后，控件页面的显示信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PasswordImageBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Same gating as the name box, but this one feeds the password popup and its two
            // rules.
            if ((this.DataContext as NetWorkPageVM).IsAPLoading)
            {
                return;
            }
            if ((this.DataContext as NetWorkPageVM)._isSettingPassword)
            {
                return;
            }
            if (sender is PasswordImageBox textBox)
            {
                string filterText = textBox.Text;
                if (!string.IsNullOrEmpty(filterText))
                {
                    string context = textBox.Text;
                    PopupControlPWD.Context = context;
                    PopupControlPWD.IsOpen = true;
                }
            }
        }

        /// <summary>
        /// 编辑框按Enter时结束编辑模式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HintInputTextBoxWithDel_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // 判断按键如果是Enter则拦截
            if (e.Key == Key.Enter)
            {
                // The row's DataContext is a NetworkDetectInfo. Enter ends URL editing only when
                // ValidError is false; otherwise the key is not handled and editing continues.
                NetworkDetectInfo? networkDetectInfo = (sender as FrameworkElement)?.DataContext as NetworkDetectInfo;
                if (networkDetectInfo != null && networkDetectInfo.ValidError == false)
                {
                    networkDetectInfo.IsURLEdit = false;// 结束编辑
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// 网络检测的重试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Hyperlink_RetryDetection(object sender, RequestNavigateEventArgs e)
        {
            // Retries network detection through OnGetInfo(null). Failures are logged as a fixed
            // message without the exception.
            try
            {
                NetWorkPageVM? vm = DataContext as NetWorkPageVM;
                if (vm != null)
                {
                    vm.OnGetInfo(null);
                }
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("网络检测重试失败"); ;
            }
        }

        /// <summary>
        /// GetDetectionInfo 调用有线检测操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Hyperlink_RequestOnLine(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // Wired retry: OnDHCPGet(null) on the current view-model, with exceptions caught
                // and logged.
                NetWorkPageVM? vm = DataContext as NetWorkPageVM;
                if (vm != null)
                {
                    vm.OnDHCPGet(null);
                }
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("有线重试失败"); ;
            }
        }
        /// <summary>
        /// WIFI重新加载信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Hyperlink_RequestWIFI(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // Reloads the WIFI list through OnLoadWIFI. Exceptions are caught and logged.
                NetWorkPageVM? vm = DataContext as NetWorkPageVM;
                if (vm != null)
                {
                    vm.OnLoadWIFI();
                }
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("有线重试失败"); ;
            }
        }
        /// <summary>
        /// AP重新获取信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Hyperlink_RequestAP(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // Reloads AP info, the same call Button_Click makes, with exceptions caught and
                // logged.
                NetWorkPageVM? vm = DataContext as NetWorkPageVM;
                if (vm != null)
                {
                    vm.onLoadAPInfo();
                }
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("有线重试失败"); ;
            }
        }

        private void ComboBox_SelectionChanged_2(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            if (comboBox != null)
            {
                // Index 0 disables StackPanelEthenet. Any other index, including -1 for no
                // selection, enables it.
                StackPanelEthenet.IsEnabled = comboBox.SelectedIndex != 0;
            }
        }

        /// <summary>
        /// 代理commonDataGrid鼠标滚动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Looks up the first ScrollViewer inside dataGrid. At its top with an upward wheel
            // (Delta>0), or at its bottom with a downward wheel, the outer MyScrollViewer moves
            // instead; otherwise the grid scrolls. For example, Delta 120 at the top moves the
            // outer offset from 500 to 380.
            ScrollViewer scrollViewer = GetVisualChild<ScrollViewer>(dataGrid);
            if (scrollViewer != null)
            {
                //滚动距离为顶时，鼠标向上滚，控件外的scrollViewer向上滚
                if (scrollViewer.VerticalOffset == 0 && e.Delta > 0)
                {
                    MyScrollViewer.ScrollToVerticalOffset(MyScrollViewer.VerticalOffset - e.Delta);

                }
                //滚动距底时，鼠标向下滚，控件外的scrollViewer向下滚
                else if (scrollViewer.VerticalOffset == scrollViewer.ScrollableHeight && e.Delta < 0)
                {
                    MyScrollViewer.ScrollToVerticalOffset(MyScrollViewer.VerticalOffset - e.Delta);
                }
                else
                {
                    scrollViewer?.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
                }
            }
            // Always marked handled, so default wheel scrolling never also runs. If no inner
            // ScrollViewer exists, the wheel over the grid does nothing.
            e.Handled = true;
        }

        /// <summary>
        /// Depth-first search that tests each child and then its subtree, returning the first T
        /// found or null.
        /// </summary>
        private static T? GetVisualChild<T>(DependencyObject? parent) where T : DependencyObject
        {
            T? childItem = null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                childItem = child as T;
                if (childItem == null)
                    childItem = GetVisualChild<T>(child);

                if (childItem != null)
                    break;
            }
            return childItem;
        }

        /// <summary>
        /// 代理WIFIList鼠标滚动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGrid_PreviewMouseWheel2(object sender, MouseWheelEventArgs e)
        {
            // Uses the same edge test on dataGrid's ScrollViewer. At an edge,
            // MyDataGridScrollViewer moves first, and MyScrollViewer moves as well only once the
            // step would pass its limit. With an offset of 200 and Delta 120, only the middle
            // viewer scrolls (to 80); with an offset of 100 the target is -20, which ScrollViewer
            // clamps to 0, and the outer viewer scrolls too.
            ScrollViewer scrollViewer = GetVisualChild<ScrollViewer>(dataGrid);
            if (scrollViewer != null)
            {
                //滚动距离为顶时，鼠标向上滚，控件外的scrollViewer向上滚
                if (scrollViewer.VerticalOffset == 0 && e.Delta > 0)
                {
                    //滚动条启用就是1.先滚动滚动条;没啟用就是2.滚动scrollViewer
                    //滚动条启用，且在上半部
                    if (MyDataGridScrollViewer.VerticalOffset - e.Delta > 0)
                    {
                        MyDataGridScrollViewer.ScrollToVerticalOffset(MyDataGridScrollViewer.VerticalOffset - e.Delta);
                    }
                    //滚动条启用，且触顶
                    else
                    {
                        MyDataGridScrollViewer.ScrollToVerticalOffset(MyDataGridScrollViewer.VerticalOffset - e.Delta);
                        MyScrollViewer.ScrollToVerticalOffset(MyScrollViewer.VerticalOffset - e.Delta);
                    }
                }
                //滚动距底时，鼠标向下滚，控件外的scrollViewer向下滚
                else if (scrollViewer.VerticalOffset == scrollViewer.ScrollableHeight && e.Delta < 0)
                {
                    //滚动条启用就是1.先滚动滚动条;没啟用就是2.滚动scrollViewer
                    //滚动条启用，且在下半部
                    if (MyDataGridScrollViewer.VerticalOffset - e.Delta < MyDataGridScrollViewer.ScrollableHeight)
                    {
                        MyDataGridScrollViewer.ScrollToVerticalOffset(MyDataGridScrollViewer.VerticalOffset - e.Delta);
                    }
                    //滚动条启用，且触底
                    else
                    {
                        MyDataGridScrollViewer.ScrollToVerticalOffset(MyDataGridScrollViewer.VerticalOffset - e.Delta);
                        MyScrollViewer.ScrollToVerticalOffset(MyScrollViewer.VerticalOffset - e.Delta);
                    }
                }
                else
                {
                    scrollViewer?.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
                }
            }
            e.Handled = true;
        }


        /// <summary>
        /// NetWordPage加载完成事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NetWorkPage_Loaded(object sender, RoutedEventArgs e)
        {
            // 监听DataContext变化
            this.DataContextChanged += NetWorkPage_DataContextChanged;

            // 监听当前DataContext的Property变化
            if (this.DataContext is NetWorkPageVM viewModel)
            {
                // Hooks the view-model present at load time. Later view-models are hooked through
                // NetWorkPage_DataContextChanged, which is subscribed just above.
                viewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        /// <summary>
        /// DataContext 变化时，重新注册属性变化通知
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NetWorkPage_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // 监听新DataContext的属性变化
            if (e.NewValue is NetWorkPageVM viewModel)
            {
                // Only the new view-model gets the handler here; nothing is detached from
                // e.OldValue.
                viewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        /// <summary>
        /// ViewModel 的属性变化通知时，执行方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only NewRowIndex changes are acted on; all other properties are ignored.
            if (e.PropertyName == nameof(NetWorkPageVM.NewRowIndex))
            {
                // 处理新添加的行的事件
                int addedRowIndex = (this.DataContext as NetWorkPageVM).NewRowIndex;

                // 聚焦到新添加的行的地址单元格
                FocusAddressCell(addedRowIndex);
            }
        }


        private void FocusAddressCell(int rowIndex)
        {
            // Deferred through the dispatcher so the row added by the view-model has a generated
            // container by the time this runs. Negative indexes are ignored.
            dataGrid.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (rowIndex >= 0)
                {
                    // 滚动到新增的行
                    // 将 DataGrid 的选中行设置为新增的行，使其获得焦点
                    dataGrid.SelectedIndex = rowIndex;
                    // Scrolling first matters: ContainerFromIndex returns null for rows not yet
                    // generated, and then nothing is focused.
                    dataGrid.ScrollIntoView(dataGrid.SelectedItem);

                    // 获取新增的行
                    var secondRow = dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex) as DataGridRow;
                    if (secondRow != null)
                    {
                        var cellsPresenter = FindVisualChild<DataGridCellsPresenter>(secondRow);
                        if (cellsPresenter != null)
                        {
                            // Focuses the first column's cell, then a TextBox inside its content
                            // if its template has one, so typing goes straight into the address.
                            var firstCell = cellsPresenter.ItemContainerGenerator.ContainerFromIndex(0) as DataGridCell;
                            // 将焦点设置到第一个单元格
                            if (firstCell != null)
                            {
                                firstCell.Focus();
                                var contentPresenter = firstCell.Content as FrameworkElement;
                                if (contentPresenter != null)
                                {
                                    var editorControl = FindVisualChild<TextBox>(contentPresenter);
                                    if (editorControl != null)
                                    {
                                        editorControl.Focus();
                                    }
                                }
                                
                            }
                        }
                    }
                }

            }));
        }
        /// <summary>
        ///  在可视化树中查找指定类型的子元素
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        private T FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
        {
            // Same depth-first search as GetVisualChild; returns null when no T is found.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                var child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is T)
                {
                    return (T)child;
                }
                else
                {
                    var childOfChild = FindVisualChild<T>(child);
                    if (childOfChild != null)
                    {
                        return childOfChild;
                    }
                }
            }
            return null;
        }
        /*---------------------------AP密码框屏蔽复制粘贴-------------------*/
        private void PasswordImageBoxPWD_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // 拦截 Ctrl + V（粘贴）
            if (e.Key == Key.V && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                // Marking these keys handled in the preview phase stops the password box from ever
                // receiving paste (Ctrl+V, Shift+Insert), cut (Ctrl+X) and copy (Ctrl+C). The
                // modifier test is a bit mask, so Ctrl+Shift+V is blocked as well.
                e.Handled = true;
            }
            // 拦截 Shift + Insert（插入）
            else if (e.Key == Key.Insert && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                e.Handled = true;
            }
            // 拦截 Ctrl + X（剪切）
            else if (e.Key == Key.X && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                e.Handled = true;
            }
            // 拦截 Ctrl + C（复制）
            else if (e.Key == Key.C && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                e.Handled = true;
            }
        }
    }
}
