/*
 * Code-behind for a network settings page that sits inside an outer ScrollViewer named "scroll".
 * The constructor builds the regex rules and tips for the AP name and AP password validation
 * popups. The Loaded handler then connects the view model, passes it the 4G child view model, and
 * finds the outer scroller. That scroller is what the two DataGrid wheel handlers push scrolling
 * into. The rest of the code forwards UI events to the view model or back to the host: retry
 * links, refresh, WIFI filter text, URL edit commits, focusing a newly added row, and reporting
 * which section is at the current scroll offset through SecondaryMenuItemSelected.
 */
using Brireria.Base.FrameRouter.Attributes;
using Brireria.Base.Log;
using Brireria.Base.Uitls.Models;
using Brireria.UI.Common.Component.Textboxs;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.MonitorControl.ViewModel.ControlChildVM;
using Brireria.UI.MonitorControl.ViewModel.UserControlViewMode;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Collections.ObjectModel;
using Brireria.Base.Utils.Helper;
using NPOI.Util;
using Brireria.Core.Program;

namespace Brireria.UI.MonitorControl.View.UserControlView.ControlChildView
{
    /// <summary>
    /// NetworkControlView.xaml 的交互逻辑
    /// </summary>
    [InjectViewModel(typeof(NetworkControlVM))]
    public partial class NetworkControlView
    {
        /// <summary>
        /// Set in the constructor when DataContext is already a NetworkControlVM, and again in
        /// NetWorkPage_Loaded; the filter and Enter handlers use it through this field.
        /// </summary>
        private NetworkControlVM? _viewModel;
        /// <summary>
        /// Outer scroller found by name in NetWorkPage_Loaded; stays null before Loaded or when no
        /// ancestor matches, and then the wheel handlers never move the outer page.
        /// </summary>
        private ScrollViewer _scrollViewer;
        /// <summary>
        /// While true, ScrollChanged does not raise SecondaryMenuItemSelected.
        /// </summary>
        private bool _isScrollingToItem;
        /// <summary>
        /// Character list shown to the user; it is only substituted into tip format strings and is
        /// not used by any regex.
        /// </summary>
        private readonly string AllowChars = "~ ! @ # $ % ^ & * - _ + =";
        /// <summary>
        /// Each CheckResultData pairs a regex with the tip text shown for it; these two lists are
        /// handed to the popups as their CheckInfo.
        /// </summary>
        private ObservableCollection<CheckResultData> checkName = new ObservableCollection<CheckResultData>();
        private ObservableCollection<CheckResultData> checkPWD = new ObservableCollection<CheckResultData>();

        public NetworkControlView()
        {

            // Must run before the lines below, because they use the named elements
            // PopupControlName and PopupControlPWD that it creates.
            InitializeComponent();
            if (DataContext is NetworkControlVM viewModel)
            {
                _viewModel = viewModel;
            }



            NLogHelper.LogDebug("网络控制cs构造");



            // View model wiring is deferred to Loaded because DataContext and the parent
            // ScrollViewer may not be available yet during construction.
            Loaded += NetWorkPage_Loaded;

            //名称初始化
            checkName.Clear();
            // The two resource strings are joined with a newline to form one format string, which
            // is then formatted with AllowChars; any {0} in either resource receives the character
            // list.
            string collectErrode = string.Format("{0}\n{1}", ResourceDictionaryManager.GetResource("CommonRenameFailed2"),
                                                              ResourceDictionaryManager.GetResource("CommonRenameFailed3"));

            // Accepts one or more letters, digits or combining marks from any script, plus space
            // and ~!@#$^&-_+= and period; for example "Office AP-2" matches, while "a/b" does not
            // because of the slash.
            checkName.Add(new CheckResultData()
            {
                RegexInfo = "^[\\p{L}\\p{N}\\p{M} ~!@#\\$^&\\-_+=.]+$",//字母（包括大小写）、中文汉字、波斯字母、日文、数字，支持的标点符号有 ~!@#$^&-_+=.
                TipsInfo = string.Format(collectErrode, AllowChars)
            });
            // Popup starts closed with empty content; TextBox_TextChanged later fills Context and
            // opens it.
            PopupControlName.CheckInfo = checkName;
            PopupControlName.IsOpen = false;
            PopupControlName.Context = "";


            //账户密码初始化
            checkPWD.Clear();
            // First rule checks length only: 8 to 24 characters of any kind except a newline.
            checkPWD.Add(new CheckResultData()
            {
                RegexInfo = "^.{8,24}$",//长度8-24
                TipsInfo = ResourceDictionaryManager.GetResource("ScreenCtl_APPWDLength")
            });
            // Lookaheads require at least one letter, one digit and one listed symbol, and the
            // body allows only those classes over 8 to 24 characters; "abc12345" fails for lack of
            // a symbol, while "abc123!x" passes.
            checkPWD.Add(new CheckResultData()
            {
                RegexInfo = "^(?=.*[A-Za-z])(?=.*\\d)(?=.*[~!@#$%^&*\\-_+=])[A-Za-z\\d~!@#$%^&*\\-_+=]{8,24}$",
                //字母、数字、特殊符号（~!@#$%^&*-_+=）三者都须包含
                TipsInfo = string.Format(ResourceDictionaryManager.GetResource("ScreenCtl_APPWDrule"), AllowChars)
            });
            // Both rules go to the password popup, so a password can meet the length rule yet
            // still fail the composition rule.
            PopupControlPWD.CheckInfo = checkPWD;
            PopupControlPWD.IsOpen = false;
            PopupControlPWD.Context = "";

        }





        /// <summary>
        /// BringIntoView asks the enclosing scrollable ancestors to scroll until the item is
        /// visible.
        /// </summary>
        public void ScrollToItem(FrameworkElement item)
        {
            item.BringIntoView();
        }

        public void UpdateScroll(string targetTag)
        {




        }
        public void ScrollToAnchor(string targetTag)
        {

        }

        /// <summary>
        /// Depth-first search of the visual tree: each child's Tag is compared as a string before
        /// the search descends into that child; returns null when nothing matches.
        /// </summary>
        private FrameworkElement FindElementByTag(DependencyObject parent, string tag)
        {
            int childCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is FrameworkElement element && element.Tag != null && element.Tag.ToString() == tag)
                {
                    return element;
                }

                var result = FindElementByTag(child, tag);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }
        /// <summary>
        /// Maps the current vertical offset to a section label and reports it to listeners.
        /// </summary>
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (sender is ScrollViewer scrollViewer)
            {
                double scrollViewerOffset = scrollViewer.VerticalOffset;





                string result = GetVisibleControl(scrollViewer, scrollViewerOffset);


                // GetVisibleControl returns an empty string rather than null when no section
                // matches, so this test lets "" through and subscribers can receive an empty
                // label.
                if (!_isScrollingToItem && result != null)
                {
                    OnSecondaryMenuItemSelected(result);
                }
            }
        }


        /// <summary>
        /// 获取符合条件的Border
        /// </summary>
        /// <param name="scrollViewer"></param>
        /// <returns></returns>
        private static string GetVisibleControl(ScrollViewer scrollViewer, double top)
        {
            // Only works when the scroll content is a Grid; each Border's band is its row's Offset
            // to Offset plus ActualHeight, which is compared directly with the scroll offset.
            if (scrollViewer.Content is Grid content)
            {
                foreach (var child in content.Children.OfType<Border>())
                {
                    // 获取每个 Border 的位置和大小
                    double childTop = content.RowDefinitions[Grid.GetRow(child)].Offset;


                    // The bottom is exclusive, so an offset exactly on a row boundary belongs to
                    // the lower row. With a row Offset of 300 and height 200, offsets 300 to 499.9
                    // match, and 500 does not.
                    double childBottom = childTop + content.RowDefinitions[Grid.GetRow(child)].ActualHeight;

                    NLogHelper.LogDebug($"Border:{child.Name} Top:{childTop.ToString()} Bottom:{childBottom.ToString()}", nameof(GetVisibleControl));

                    NLogHelper.LogDebug($"ScrollViewer:{scrollViewer.VerticalOffset.ToString()} Top:{top.ToString()}", nameof(GetVisibleControl));



                    // 检查 scrollViewer 区域是否与 Border 重叠

                    if (top >= childTop && top < childBottom)
                    {
                        // The returned strings are the menu labels subscribers must compare
                        // against, and some differ from the Border names, for example "OnLine"
                        // maps to 有线网络.
                        switch (child.Name)
                        {
                            case "OnLine":
                                {
                                    return "有线网络";
                                }
                            case "WIFI":
                                {
                                    return "WIFI";
                                }
                            case "AP":
                                {
                                    return "AP";
                                }
                            case "FourG":
                                {
                                    return "4G网络";
                                }
                            case "GPS":
                                {
                                    return "GPS";
                                }
                            case "Detection":
                                {
                                    return "网络检测";
                                }
                            // A matching Border with an unlisted name returns "" at once and ends
                            // the search, even if a later Border would also contain the offset.
                            default:
                                {
                                    return "";
                                }

                        }
                    }

                }

            }
            // Reached when the content is not a Grid or no Border's row band contains the offset.
            return "";
        }

        /// <summary>
        /// Raised with the section label computed in ScrollViewer_ScrollChanged.
        /// </summary>
        public event EventHandler<string> SecondaryMenuItemSelected;
        protected virtual void OnSecondaryMenuItemSelected(string selectedItem)
        {
            SecondaryMenuItemSelected?.Invoke(this, selectedItem);
        }

        /// <summary>
        /// 折叠按钮xaml.cs
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToggleMoreSettings(object sender, MouseButtonEventArgs e)
        {
            // The panel's visibility, the toggle text and the arrow image change together, so the
            // text and icon always describe the action the next click will take.
            if (MoreSettingsPanel.Visibility == Visibility.Collapsed)
            {
                MoreSettingsPanel.Visibility = Visibility.Visible;
                moreText.Text = ResourceDictionaryManager.GetResource("ScreenCtl_APclosesetting");

                colspan.Source = ResourceDictionaryManager.GetResourceObj<ImageSource>("Device_NetworkAPUp");
            }
            else
            {
                MoreSettingsPanel.Visibility = Visibility.Collapsed;
                moreText.Text = ResourceDictionaryManager.GetResource("ScreenCtl_APopensetting");
                colspan.Source = ResourceDictionaryManager.GetResourceObj<ImageSource>("Device_NetworkAPDown");
            }
        }
        /// <summary>
        /// 刷新按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Refresh reloads AP information by calling the view model read from DataContext at
            // click time.
            if (DataContext is NetworkControlVM top)
            {
                top.onLoadAPInfo();
            }
        }
        /// <summary>
        /// WIFI过滤
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Every keystroke passes the whole current text to the view model; nothing happens
            // until _viewModel has been set.
            var textBox = sender as TextBox;
            if (textBox != null)
            {
                string filterText = textBox.Text;
                // 根据输入的文本进行数据过滤的逻辑实现
                _viewModel?.SetWIFIFilter(filterText);
            }
        }
        /// <summary>
        /// AP名称验证输入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // DataContext must be a NetworkControlVM here, because the cast result is used
            // directly. While IsAPLoading or _isSettingPassword is true, text changes do not open
            // the popup.
            if ((DataContext as NetworkControlVM).IsAPLoading)
            {
                return;
            }
            if ((DataContext as NetworkControlVM)._isSettingPassword == true)
            {
                return;
            }

            var textBox = sender as TextBox;
            if (textBox != null)
            {
                // Empty text returns early and leaves the popup as it was, so an already open
                // popup is not closed here.
                if (string.IsNullOrEmpty(textBox.Text))
                    return;
                string input = textBox.Text;
                // The popup receives the raw text together with the name rules set in the
                // constructor, and is then opened.
                PopupControlName.Context = input;
                PopupControlName.IsOpen = true;
            }
        }
        /// <summary>
        /// AP密码验证输入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PasswordImageBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Same guards as the AP name handler; DataContext must be a NetworkControlVM, because
            // the cast result is used directly.
            if ((DataContext as NetworkControlVM).IsAPLoading)
            {
                return;
            }
            if ((DataContext as NetworkControlVM)._isSettingPassword == true)
            {
                return;
            }
            var passwordBox = sender as PasswordImageBox;
            if (passwordBox != null)
            {
                // Empty password text leaves the popup unchanged instead of opening it.
                if (string.IsNullOrEmpty(passwordBox.Text))
                    return;
                string input = passwordBox.Text;
                PopupControlPWD.Context = input;
                PopupControlPWD.IsOpen = true;
            }
        }

        /// <summary>
        /// Enter ends URL editing only when the row's data has no validation error; otherwise the
        /// key is left unhandled and editing continues.
        /// </summary>
        private void HintInputTextBoxWithDel_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                NetworkDetectInfo data = (sender as FrameworkElement)?.DataContext as NetworkDetectInfo;
                if (data != null && !data.ValidError)
                {
                    data.IsURLEdit = false;
                    // Refreshes the view model's button state after the URL leaves edit mode, then
                    // marks the key handled so Enter does no further default work.
                    _viewModel.CheckBtnEnable();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// 网络检测重试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Hyperlink_RetryDetection(object sender, RequestNavigateEventArgs e)
        {
            // Each retry link calls a different view model loader; any exception is logged and
            // swallowed, so a failed retry does not reach the UI thread's handler.
            try
            {
                if (DataContext is NetworkControlVM top)
                {
                    // Network detection is rerun with a null argument.
                    top.OnGetInfo(null);
                }
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("网络检测重试失败");
            }
        }
        /// <summary>
        /// 有线重试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Hyperlink_RequestOnLine(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                if (DataContext is NetworkControlVM top)
                {
                    // The wired connection retry asks the view model for DHCP information again.
                    top.OnDHCPGet(null);
                }
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("有线重试失败");
            }
        }

        /// <summary>
        /// 无线重试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Hyperlink_RequestWIFI(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                if (DataContext is NetworkControlVM top)
                {
                    // The WIFI retry reloads the WIFI list.
                    top.OnLoadWIFI(null);
                }
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("有线重试失败");
            }
        }
        /// <summary>
        /// AP重试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Hyperlink_RequestAP(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                if (DataContext is NetworkControlVM top)
                {
                    // The AP retry uses the same reload as the refresh button.
                    top.onLoadAPInfo();
                }
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("有线重试失败");
            }
        }

        private void ComboBox_SelectionChanged_2(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            if (comboBox != null)
            {
                // Selection index 0 disables the Ethernet settings panel, and any other index
                // enables it.
                StackPanelEthenet.IsEnabled = comboBox.SelectedIndex != 0;
            }
        }

        /// <summary>
        /// Passes wheel input from a DataGrid to the outer page. Delta is positive when scrolling
        /// up. When the inner grid is already at its top and scrolls up, or at its bottom and
        /// scrolls down, the outer scroller moves by -Delta/3. A 120 notch upward therefore moves
        /// it by -40.
        /// </summary>
        private void DataGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer parentScrollViewer = _scrollViewer;

            var dataGrid = sender as DataGrid;
            var scrollViewer = GetVisualChild<ScrollViewer>(dataGrid);

            // 检查当前 DataGrid 是否滚动到边界
            if (scrollViewer != null && (scrollViewer.VerticalOffset == 0 && e.Delta > 0 ||
                scrollViewer.VerticalOffset == scrollViewer.ScrollableHeight && e.Delta < 0))
            {
                // 如果当前 DataGrid 已经滚动到边界，则让父容器继续滚动
                if (parentScrollViewer != null)
                {
                    double movingHeight = parentScrollViewer.VerticalOffset + (-e.Delta / 3);
                    parentScrollViewer.ScrollToVerticalOffset(movingHeight);
                }
            }
            // The inner grid is always nudged too, by integer division Delta/50, so a 120 notch
            // moves it 2 units and a Delta under 50 moves it none.
            scrollViewer?.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta / 50);
        }
        /// <summary>
        /// Depth-first search that returns the first visual descendant of type T, or null when
        /// there is none.
        /// </summary>
        private static T GetVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            T child = default;
            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                var visual = VisualTreeHelper.GetChild(parent, i);
                // Checks the child itself first and descends only when it is not a T, so the
                // returned element is the first match in tree order.
                child = visual as T ?? GetVisualChild<T>(visual);
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }


        /// <summary>
        /// Same logic as DataGrid_PreviewMouseWheel, but it always scrolls WIFIList whatever the
        /// sender is.
        /// </summary>
        private void DataGrid_PreviewMouseWheel2(object sender, MouseWheelEventArgs e)
        {
            // 获取父容器的 ScrollViewer
            ScrollViewer parentScrollViewer = _scrollViewer;
            var scrollViewer = GetVisualChild<ScrollViewer>(WIFIList);

            // 检查当前 DataGrid 是否滚动到边界
            if (scrollViewer != null && (scrollViewer.VerticalOffset == 0 && e.Delta > 0 ||
                scrollViewer.VerticalOffset == scrollViewer.ScrollableHeight && e.Delta < 0))
            {
                // 如果当前 DataGrid 已经滚动到边界，则让父容器继续滚动
                if (parentScrollViewer != null)
                {
                    double movingHeight = parentScrollViewer.VerticalOffset + (-e.Delta / 3);
                    parentScrollViewer.ScrollToVerticalOffset(movingHeight);
                }
            }
            scrollViewer?.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta / 50);
        }
        /// <summary>
        /// Handlers are attached here, so they bind to the DataContext that exists once the control
        /// is in the visual tree.
        /// </summary>
        private void NetWorkPage_Loaded(object sender, RoutedEventArgs e)
        {

            DataContextChanged += NetWorkPage_DataContextChanged;
            if (DataContext is NetworkControlVM networkControlVM)
            {
                _viewModel = networkControlVM;
                networkControlVM.PropertyChanged += ViewModel_PropertyChanged;

                //检查数据上下文是否为空
                var fourGVM = fourGControl.DataContext as FourGViewModel;
                if (fourGVM != null)
                {
                    // FourGVM is assigned only when the 4G child control's DataContext is a
                    // FourGViewModel; otherwise the view model keeps its previous value.
                    networkControlVM.FourGVM = fourGVM;
                }
            }

            // Walks up from this control to the nearest ScrollViewer named "scroll"; the wheel
            // handlers need this reference.
            _scrollViewer = FindParentByName<ScrollViewer>(this, "scroll");
        }

        // 当 DataContext 改变时更新 ViewModel
        private void NetWorkPage_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Subscribes the newly assigned view model; _viewModel itself is not updated here.
            if (e.NewValue is NetworkControlVM viewModel)
            {
                viewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        // 处理 ViewModel 的 PropertyChanged 事件
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only NewRowIndex changes matter, and the index is read from DataContext rather than
            // from the sender.
            if (e.PropertyName == "NewRowIndex")
            {
                int newRowIndex = (DataContext as NetworkControlVM).NewRowIndex;
                FocusAddressCell(newRowIndex);
            }
        }

        private void FocusAddressCell(int rowIndex)
        {
            // Queued on the dispatcher so it runs after the current handler returns, giving the
            // grid a chance to create the row for the new item first.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // A negative index means no row should be selected or focused.
                if (rowIndex >= 0)
                {
                    // 选中并滚动到指定行
                    dataGrid.SelectedIndex = rowIndex;
                    dataGrid.ScrollIntoView(dataGrid.SelectedItem);

                    // 获取指定行的 DataGridRow
                    if (dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex) is DataGridRow row)
                    {
                        // 获取行中的单元格
                        var cellsPresenter = FindVisualChild<DataGridCellsPresenter>(row);
                        if (cellsPresenter != null)
                        {
                            // Focuses the first column's cell, then any TextBox inside it, so
                            // typing goes straight into that cell's editor.
                            if (cellsPresenter.ItemContainerGenerator.ContainerFromIndex(0) is DataGridCell cell)
                            {
                                cell.Focus(); // 焦点设置到单元格

                                // 查找单元格中的 TextBox 或其他控件并设置焦点（根据需要）
                                if (cell.Content is FrameworkElement element)
                                {
                                    var textBox = FindVisualChild<TextBox>(element);
                                    if (textBox != null)
                                    {
                                        textBox.Focus();
                                    }
                                }
                            }
                        }
                    }
                }
            }));
        }


        /// <summary>
        /// Same depth-first, first-match search as GetVisualChild, written as an instance method
        /// with an explicit type test.
        /// </summary>
        private T FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                var child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is T)
                    return (T)child;

                var childOfChild = FindVisualChild<T>(child);
                if (childOfChild != null)
                    return childOfChild;
            }
            return null;
        }

        /// <summary>
        /// Walks ancestors upward; with an empty name it returns the nearest T, otherwise the
        /// nearest T whose Name matches, and returns null when the root is reached.
        /// </summary>
        public static T? FindParentByName<T>(DependencyObject child, string name)
                    where T : DependencyObject
        {
            // 获取父元素
            var parent = VisualTreeHelper.GetParent(child);

            // 循环遍历父元素直到找到指定类型并匹配名称的元素
            while (parent != null)
            {
                if (parent is T)
                {
                    // 如果名称为空或为空字符串，直接返回找到的父元素
                    if (string.IsNullOrEmpty(name))
                        return (T)parent;

                    // 如果名称匹配，返回该父元素
                    if (parent is FrameworkElement frameworkElement && frameworkElement.Name == name)
                        return (T)parent;
                }

                // 继续向上遍历父元素
                parent = VisualTreeHelper.GetParent(parent);
            }

            // 如果没有找到符合条件的父元素，返回 null
            return null;
        }


        //AP密码框禁止复制、剪切及Shift+Insert粘贴
        private void PasswordImageBoxPWD_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The modifier test uses a bitmask, so extra modifiers still match; for example
            // Ctrl+Shift+C is blocked as well.
            if ((e.Key == Key.C && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) ||
                                                                                                                  (e.Key == Key.X && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) ||
                                                                                                                  (e.Key == Key.Insert && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift))
            {
                e.Handled = true; // 阻止复制、剪切和粘贴操作
            }

        }

        private void LifecycleUserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
