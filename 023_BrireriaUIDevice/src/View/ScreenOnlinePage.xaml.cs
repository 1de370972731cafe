/*
 * Runs the online-screen page. A view model switches tabs by handing pages to ControlTabFrame, and
 * a task-center popup is anchored under the TaskCenter button. Message-center messages open that
 * popup on a chosen tab or set a green, red or hidden tip badge; the badge state is saved to a
 * preference file and restored when the page is built. Mouse handlers at button and window level
 * share two flags, so a press on the button is not also treated as an outside click that closes
 * the popup. Unloading releases the show and program-navigation subscriptions, and the next load
 * takes them up again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using Base.MessageCenter;
using BLL.Program;
using Config;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Device.Control.Publish.Lan;
using Brireria.Core.TaskCenter;
using Brireria.UI.Common;
using Brireria.UI.Common.Component;
using Brireria.UI.Common.Component.Lifecycle;
using Brireria.UI.Device.ViewModel;
using Brireria.UI.TaskCenter.View;
using Application = System.Windows.Application;
using RoutedEventArgs = System.Windows.RoutedEventArgs;
using TableItemIndex = Brireria.UI.TaskCenter.ViewModel.TableItemIndex;
using TaskCenterViewModel = Brireria.UI.TaskCenter.ViewModel.TaskCenterViewModel;

namespace Brireria.UI.Device.View
{
    /// <summary>
    /// ScreenOnlinePage.xaml 的交互逻辑
    /// </summary>
    public partial class ScreenControls : LifecyclePage
    {
        public Popup PopupWindow { get; set; }

        /// <summary>
        /// Key under which the badge state's enum name is written by UpdateTaskCenterTip and read
        /// back by InitTaskTip.
        /// </summary>
        public const string ConfigKey_TaskCenterTip = "TaskCenter_Tip";

        /// <summary>
        /// Badge state: IsNew shows the green image, Failed the red one, anything else hides it;
        /// the button click also uses it to pick the tab to open.
        /// </summary>
        public TaskCenterTipType TipType { get; set; }

        public ScreenControls()
        {
            InitializeComponent();
            // The view model hands over pages through this callback; a null page is ignored,
            // anything else is loaded into the tab frame.
            DataContext = new ScreenOnlinePageViewModel(page =>
            {
                if (page == null)
                {
                    return;
                }
                ControlTabFrame.Navigate(page);
            });
            // With StaysOpen false, WPF closes the popup on a click outside it, which raises
            // Closed and resets the click flags through PopupWindow_Closed.
            PopupWindow = new Popup()
            {
                StaysOpen = false,
                AllowsTransparency = true,
                Child = new TaskCenterWindow()
            };
            (PopupWindow.Child as TaskCenterWindow)!.CloseRequested += CloseButton_Click;
            ((TaskCenterViewModel)((TaskCenterWindow)PopupWindow.Child).DataContext).SetPop(PopupWindow);
            PopupWindow.Closed += PopupWindow_Closed;
            
            // The constructor subscribes once, so the first Loaded must not subscribe again;
            // _isUnsubscribed guards that.
            MessageCenter.Instance.Subscribe(MessageTypeDef.TaskCenterShowMessage, OnTaskCenterShowAction);
            MessageCenter.Instance.Subscribe(MessageTypeDef.TaskCenterTipMessage, OnTaskCenterTipAction);
            // Restores the badge saved by an earlier run before any tip message arrives.
            InitTaskTip();

            // Dispatcher.Invoke runs the tab switch on the page's thread, whatever thread raises
            // the service event.
            _navigateToProgram = () =>
            {
                Dispatcher.Invoke(() =>
                {
                    if (DataContext is ScreenOnlinePageViewModel ctx)
                    {
                        // Only the program flag is set, so exactly one tab button shows as checked
                        // before the command runs with a null parameter.
                        ctx.ProgramBtnCheck = true;
                        ctx.ScheduleBtnCheck = false;
                        ctx.SettingsBtnCheck = false;
                        ctx.MonitoringBtnCheck = false;
                        ctx.ProtocolDebuggingCheck = false;
                        ctx.RealTimeDebuggingCheck = false;
                        ctx.UCTerminalManage.Execute(null);
                    }
                });
            };
            PlayListService.Instance.NavigateToProgram += _navigateToProgram;
        }

        /// <summary>
        /// Kept in a field so the same delegate instance can be removed on unload and added on
        /// load; a new lambda would not match for removal.
        /// </summary>
        private readonly Action _navigateToProgram;
        /// <summary>
        /// True only between an unload and the next load, so OnPage_Loaded resubscribes only what
        /// OnPage_UnLoaded released.
        /// </summary>
        private bool _isUnsubscribed;

        /// <summary>
        /// A page shown again after an unload takes up the subscriptions the unload released.
        /// </summary>
        protected override void OnPage_Loaded(object sender, RoutedEventArgs e)
        {
            base.OnPage_Loaded(sender, e);
            if (_isUnsubscribed)
            {
                MessageCenter.Instance.Subscribe(MessageTypeDef.TaskCenterShowMessage, OnTaskCenterShowAction);
                PlayListService.Instance.NavigateToProgram += _navigateToProgram;
                _isUnsubscribed = false;
            }
        }

        /// <summary>
        /// The message center and the program service are singletons, so the page lets go of the
        /// show request and the program navigation when it is unloaded; otherwise every page ever
        /// created would keep opening its popup and switching its tabs. The tip subscription stays
        /// until the finalizer, because it stores the marker for tasks that finish while no page
        /// is shown.
        /// </summary>
        protected override void OnPage_UnLoaded(object sender, RoutedEventArgs e)
        {
            base.OnPage_UnLoaded(sender, e);
            MessageCenter.Instance.Unsubscribe(MessageTypeDef.TaskCenterShowMessage, OnTaskCenterShowAction);
            PlayListService.Instance.NavigateToProgram -= _navigateToProgram;
            _isUnsubscribed = true;
        }

        /// <summary>
        /// The tip subscription is removed only when the finalizer runs, so until then the message
        /// center can still call into this page; the show subscription is removed on unload already.
        /// </summary>
        ~ScreenControls()
        {
            MessageCenter.Instance.Unsubscribe(MessageTypeDef.TaskCenterShowMessage, OnTaskCenterShowAction);
            MessageCenter.Instance.Unsubscribe(MessageTypeDef.TaskCenterTipMessage, OnTaskCenterTipAction);
        }

        private void OnTaskCenterShowAction(object? sender, MessageEventArgs message)
        {
            // Only a TableItemIndex payload acts: the tab is switched first, then the toggle flag
            // is forced so ShowTaskCenter flips the popup's open state.
            if (message.Data is TableItemIndex index)
            {
                MessageCenter.Instance.Publish(this, new MessageEventArgs(MessageTypeDef.TaskCenterSwitchTabMessage, index, null));
                _shouldTogglePopup = true;
                ShowTaskCenter();
            }
        }

        private void OnTaskCenterTipAction(object? sender, MessageEventArgs message)
        {
            if (message.Data is bool hasFailed)
            {
                TipType = (hasFailed == true && TipType != TaskCenterTipType.Failed)
                    ? TaskCenterTipType.IsNew
                    : TaskCenterTipType.Failed;
            }
            else
            {
                // Any payload that is not a bool, null included, clears the badge.
                TipType = TaskCenterTipType.None;
            }

            // Redraws the badge and saves the new state in one step.
            UpdateTaskCenterTip();
        }

        private void InitTaskTip()
        {
            // On a missing or unparsable stored value, TipType keeps its default and only a
            // warning is logged.
            var strTipType = SharePreference.GetInstance("EvtavoSharePreference.json").GetValue(ConfigKey_TaskCenterTip);
            if (Enum.TryParse(strTipType, out TaskCenterTipType parsedTipType))
            {
                TipType = parsedTipType;
                UpdateTaskCenterTip();
            }
            else
            {
                NLogHelper.LogWarn($"Config GetValue error. key={ConfigKey_TaskCenterTip} value={strTipType} is not a valid TaskCenterTipType");
            }
        }

        private void UpdateTaskCenterTip()
        {
            UpdateTaskCenterTip(TipType);
        }

        private void UpdateTaskCenterTip(TaskCenterTipType tipType)
        {
            // The badge is a UI element, so the change goes through the application dispatcher;
            // Invoke waits until it is done, so the saved value is written before the caller goes
            // on.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (tipType == TaskCenterTipType.IsNew)
                {
                    Image_TaskCenterTips.Source = ResourceDictionaryManager.GetResourceObj<ImageSource>("TaskCenter_TaskTip_GreenDrawingImage");
                    Image_TaskCenterTips.Visibility = System.Windows.Visibility.Visible;
                }
                else if (tipType == TaskCenterTipType.Failed)
                {
                    Image_TaskCenterTips.Source = ResourceDictionaryManager.GetResourceObj<ImageSource>("TaskCenter_TaskTip_RedDrawingImage");
                    Image_TaskCenterTips.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    Image_TaskCenterTips.Visibility = System.Windows.Visibility.Hidden;
                }

                // Saving on every change lets InitTaskTip restore the badge after a restart.
                SharePreference.GetInstance("EvtavoSharePreference.json").SetValue(ConfigKey_TaskCenterTip, tipType.ToString());
            });
        }

        private void TaskCenter_Button_Click(object? sender, RoutedEventArgs e)
        {
            // 根据 TipType 发送对应的 TaskCenterSwitchTabMessage 消息到任务中心页面
            if (TipType == TaskCenterTipType.IsNew)
            {
                // The tab message is published before ShowTaskCenter clears TipType; the other way
                // round would always open AllTask.
                MessageCenter.Instance.Publish(this, new MessageEventArgs(MessageTypeDef.TaskCenterSwitchTabMessage, TableItemIndex.DistributeTask, null));
            }
            else if (TipType == TaskCenterTipType.Failed)
            {
                MessageCenter.Instance.Publish(this, new MessageEventArgs(MessageTypeDef.TaskCenterSwitchTabMessage, TableItemIndex.UnderwayTask, null));
            }
            else
            {
                MessageCenter.Instance.Publish(this, new MessageEventArgs(MessageTypeDef.TaskCenterSwitchTabMessage, TableItemIndex.AllTask, null));
            }
            ShowTaskCenter();
        }

        private void ShowTaskCenter()
        {
            // Opening the task center counts as seeing the tip, so the badge is cleared and None
            // is saved.
            TipType = TaskCenterTipType.None;
            UpdateTaskCenterTip();

            // Placement is set again on each show, so it follows the button's current width.
            var controlButton = TaskCenter;
            if (controlButton != null)
            {
                PopupWindow.PlacementTarget = controlButton;
                PopupWindow.Placement = PlacementMode.Bottom;

                if (PopupWindow.Child is UserControl popupContent)
                {
                    var context = popupContent.DataContext as TaskCenterViewModel;
                    if (context != null)
                    {
                        foreach (var task in context.AllTasks)
                        {
                            // Failure reasons are translated on each open, so they follow the
                            // language chosen at that moment.
                            task.TaskFailedReason = PublishLanHelper.Instance.ConvertToCurrentLanguage(task.TaskFailedReason);
                        }
                    }

                    // Bottom placement lines up the left edges, so shifting left by popup width
                    // minus button width lines up the right edges: a 400-wide popup under a
                    // 40-wide button gets an offset of -360, 8 pixels below it.
                    PopupWindow.HorizontalOffset = -popupContent.Width + controlButton.Width;
                    PopupWindow.VerticalOffset = 8;
                }

                if (_shouldTogglePopup)// 切换 popup 的显示状态
                {
                    PopupWindow.IsOpen = !PopupWindow.IsOpen;
                    _shouldTogglePopup = false;
                }
                // Clearing the flag lets later window clicks close the popup again.
                _isButtonClicking = false; // 重置点击标志
            }
        }

        /// <summary>
        /// 响应按钮点击
        /// </summary>
        /// <param name="sender">按钮</param>
        /// <param name="e">按钮点击参数</param>
        private void CloseButton_Click(object? sender, EventArgs e)
        {
            // 隐藏窗口
            PopupWindow.IsOpen = false;
        }

        private bool _isButtonClicking = false; // 标记任务中心按钮是否被点击
        private bool _shouldTogglePopup = false;
        private void TaskCenter_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _isButtonClicking = true;
            // Example: with the popup closed, the press sets the toggle flag and the click opens
            // it; with it open, the flag is false, StaysOpen closes the popup and clears both
            // flags, and the click leaves it closed.
            _shouldTogglePopup = !PopupWindow.IsOpen;
        }

        private void PopupWindow_Closed(object? sender, System.EventArgs e)
        {
            _isButtonClicking = false;
            _shouldTogglePopup = false;
        }

        /// <summary>
        /// Closes the popup only for presses outside both the popup content and the TaskCenter
        /// button, and ignores presses that began on the button.
        /// </summary>
        private void Window_PreviewMouseLeftButtonDown(object? sender, MouseButtonEventArgs e)
        {
            if (_isButtonClicking)// 如果是任务中心按钮被点击，不关闭窗口
            {
                return;
            }

            if (PopupWindow.IsOpen && !IsDescendantOf(PopupWindow.Child, ((RoutedEventArgs)e).OriginalSource as DependencyObject)
                                   && !IsDescendantOf(TaskCenter, ((RoutedEventArgs)e).OriginalSource as DependencyObject))
            {
                PopupWindow.IsOpen = false;
            }
        }

        /// <summary>
        /// Walks visual parents upward from child and returns true as soon as it reaches parent;
        /// reaching the root without a match returns false.
        /// </summary>
        private bool IsDescendantOf(DependencyObject parent, DependencyObject? child)
        {
            if (parent == null || child == null) return false;
            // 遍历子元素的父元素，直到找到顶层父元素或空
            while (child != null)
            {
                if (child == parent) return true;
                child = VisualTreeHelper.GetParent(child);
            }

            return false;
        }

        private void PageFrame_OnNavigating(object sender, NavigatingCancelEventArgs e)
        {
            // Back navigation in the frame is cancelled, so pages change only through the view
            // model's navigate callback.
            if (e.NavigationMode == NavigationMode.Back)
            {
                e.Cancel = true;
            }
        }

        private void Border_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // With no home-setting router, the monitor router goes back a step; otherwise the
            // home-setting router returns home.
            if (RouterManager.Instance.MonitorHomeSettingRouter == null)
            {
                RouterManager.Instance.MonitorRouter?.GoBack();
                return;
            }

            RouterManager.Instance.MonitorHomeSettingRouter?.GoHome();
        }
    }
}
