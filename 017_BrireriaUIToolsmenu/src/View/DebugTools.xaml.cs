/*
 * Code-behind for a debug tools page that hosts tabbed sub-pages and a drop-down download task
 * center. Tab pages are built lazily, cached per tab and placed in their frame only once; the log
 * tab is built when the page loads. The task center popup opens under the TaskCenter button: a
 * press records whether the following click should toggle it, and show requests that arrive
 * through the message center toggle it too. A coloured tip image reports download results. It is
 * saved under ConfigKey_TaskCenterTip, so a new page restores it, and it is cleared whenever the
 * task center is shown.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Brireria.Base.Utils.Helper;
using System.Windows.Threading;
using Brireria.UI.Common.Component.Lifecycle;
using Base.MessageCenter;
using Brireria.UI.TaskCenter.View;
using Brireria.Core.TaskCenter;
using Brireria.Core.Device.DownLoadLog;
using Brireria.UI.TaskCenter.ViewModel;
using Brireria.UI.Toolsmenu.ViewModel;
using Brireria.Base.Log;
using Brireria.UI.Toolsmenu.View.Tabs;

namespace Brireria.UI.Toolsmenu.View
{
    public partial class DebugTools : LifecyclePage
    {
        private bool _isButtonClicking = false;
        /// <summary>
        /// Set by a button press only when the popup was closed, or by a show request.
        /// ShowTaskCenter toggles the popup only while this is true and then clears it.
        /// </summary>
        private bool _shouldTogglePopup = false;
        /// <summary>
        /// Cache of built tab pages, so each tab's page is made once per DebugTools instance and
        /// reused when the tab is selected again.
        /// </summary>
        private readonly Dictionary<DebugToolsTab, LifecyclePage> _tabPages = new Dictionary<DebugToolsTab, LifecyclePage>();

        public DebugTools()
        {
            InitializeComponent();
            // Registers the executor that runs log download tasks with the download task manager;
            // this happens each time a page is constructed.
            DownloadTaskManager.GetInstance().AddTaskExecutor(TaskType.DownLoadLog, new DownLoadLogExecutor());
            // With StaysOpen false, a click outside dismisses the popup. The hosted task center
            // window can also close it through CloseRequested, and its view model receives the
            // popup through SetPop.
            PopupWindow = new Popup
            {
                StaysOpen = false,
                AllowsTransparency = true,
                Child = new DownLoadTaskCenterWindow()
            };
            ((DownLoadTaskCenterWindow)PopupWindow.Child).CloseRequested += CloseButton_Click;
            ((DownLoadTaskCenterViewModel)((DownLoadTaskCenterWindow)PopupWindow.Child).DataContext).SetPop(
                PopupWindow);
            // Closing by any route clears the pending toggle, so a stale flag can't flip the popup
            // on a later show.
            PopupWindow.Closed += PopupWindow_Closed;
            // Subscriptions go through a shared message center. The show request is let go on
            // unload and taken up again on load; the tip subscription is removed only in the
            // finalizer, so it stays reachable until this page is collected.
            MessageCenter.Instance.Subscribe("DownLoadTaskCenterShowMessage", OnTaskCenterShowAction);
            MessageCenter.Instance.Subscribe("DownLoadTaskCenterTipMessage", OnTaskCenterTipAction);
            // Restores the tip state saved by an earlier page, if the stored value parses.
            InitTaskTip();
        }

        /// <summary>
        /// Gives the view model the page frame, then builds and places the log tab page; the other
        /// tabs wait for their first selection in TabControl_SelectionChanged.
        /// </summary>
        private void LifecycleWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is DebugToolsViewModel viewModel)
            {
                viewModel.Frame = pageFrame;
                EnsureTabPage(DebugToolsTab.LogFile);
            }
        }

        public Popup PopupWindow { get; set; }
        
        public TaskCenterTipType TipType { get; set; }
        /// <summary>
        /// Preference key under which the tip state is stored as its enum name, for example
        /// "Green".
        /// </summary>
        public const string ConfigKey_TaskCenterTip = "DownLoadTaskCenter_Tip";
        
        private void CloseButton_Click(object sender, System.EventArgs e)
        {
            PopupWindow.IsOpen = false; 
        }

        /// <summary>
        /// True after an unload has dropped the show subscription. It starts false because the
        /// constructor already subscribed, so the first load does not subscribe a second time.
        /// </summary>
        private bool _isShowUnsubscribed;

        /// <summary>
        /// A page shown again after an unload takes up the show request the unload released.
        /// </summary>
        protected override void OnPage_Loaded(object sender, RoutedEventArgs e)
        {
            base.OnPage_Loaded(sender, e);
            if (_isShowUnsubscribed)
            {
                MessageCenter.Instance.Subscribe("DownLoadTaskCenterShowMessage", OnTaskCenterShowAction);
                _isShowUnsubscribed = false;
            }
        }

        /// <summary>
        /// Each visit builds a new page, so an unloaded page lets go of the show request; otherwise
        /// every page ever created would keep toggling its popup.
        /// </summary>
        protected override void OnPage_UnLoaded(object sender, RoutedEventArgs e)
        {
            base.OnPage_UnLoaded(sender, e);
            MessageCenter.Instance.Unsubscribe("DownLoadTaskCenterShowMessage", OnTaskCenterShowAction);
            _isShowUnsubscribed = true;
        }

        ~DebugTools()
        {
            MessageCenter.Instance.Unsubscribe("DownLoadTaskCenterShowMessage", OnTaskCenterShowAction);
            MessageCenter.Instance.Unsubscribe("DownLoadTaskCenterTipMessage", OnTaskCenterTipAction);
        }

        /// <summary>
        /// Only requests that carry a TableItemIndex are acted on. The task center is told which
        /// tab to show, then the popup is toggled, so a request that arrives while the popup is
        /// open closes it.
        /// </summary>
        private void OnTaskCenterShowAction(object sender, MessageEventArgs message)
        {
            if (message.Data is TableItemIndex index)
            {
                MessageCenter.Instance.Publish(this,
                    new MessageEventArgs("DownLoadTaskCenterSwitchTabMessage", index));
                _shouldTogglePopup = true; 
                ShowTaskCenter();
            }
        }

        /// <summary>
        /// Tip rule: a bool true gives Green unless the tip is already Red, false gives Red, and
        /// any other payload clears the tip. Red therefore sticks; for example, Red followed by
        /// true stays Red until the task center is shown.
        /// </summary>
        private void OnTaskCenterTipAction(object sender, MessageEventArgs message)
        {
            if (message.Data is bool isDownLoad)
            {
                TipType = isDownLoad && TipType != TaskCenterTipType.Red
                    ? TaskCenterTipType.Green
                    : TaskCenterTipType.Red;
            }
            else
            {
                TipType = TaskCenterTipType.None;
            }

            UpdateTaskCenterTip();
        }

        /// <summary>
        /// Reads the saved tip from the preference file. If the text doesn't parse as a
        /// TaskCenterTipType, TipType keeps its default, the image is left as it is and a warning
        /// is logged.
        /// </summary>
        private void InitTaskTip()
        {
            var configValue = SharePreference.GetInstance("EvtavoSharePreference.json")
                .GetValue(ConfigKey_TaskCenterTip);
            if (Enum.TryParse<TaskCenterTipType>(configValue, out var type))
            {
                TipType = type;
                UpdateTaskCenterTip();
            }
            else
            {
                NLogHelper.LogWarn($"Config GetValue error. key={ConfigKey_TaskCenterTip} value={configValue} is not a valid TaskCenterTipType");
            }
        }

        private void UpdateTaskCenterTip()
        {
            UpdateTaskCenterTip(TipType);
        }

        /// <summary>
        /// Runs on the application dispatcher, so message handlers on other threads can call it;
        /// Invoke blocks the caller until it finishes. Besides setting the image, it writes the
        /// state to the preference file, so every change, None included, carries over to the next
        /// page.
        /// </summary>
        private void UpdateTaskCenterTip(TaskCenterTipType tipType)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                switch (tipType) {
                    case TaskCenterTipType.Green:
                        Image_TaskCenterTips.Source = ResourceDictionaryManager.GetResourceObj<ImageSource>("TaskCenter_TaskTip_GreenDrawingImage");
                        Image_TaskCenterTips.Visibility = Visibility.Visible;
                        break;
                    case TaskCenterTipType.Red:
                        Image_TaskCenterTips.Source = ResourceDictionaryManager.GetResourceObj<ImageSource>("TaskCenter_TaskTip_RedDrawingImage");
                        Image_TaskCenterTips.Visibility = Visibility.Visible;
                        break;
                    // None and any unlisted value hide the image; Hidden keeps its layout space.
                    default:
                        Image_TaskCenterTips.Visibility = Visibility.Hidden;
                        break;
                }
                SharePreference.GetInstance("EvtavoSharePreference.json")
                    .SetValue(ConfigKey_TaskCenterTip, tipType.ToString());
            });
        }

        /// <summary>
        /// The preview handler has already set _shouldTogglePopup for this click. The tab shown
        /// follows the tip: Green opens Downloaded, Red opens Downloading, and anything else opens
        /// Anything.
        /// </summary>
        private void TaskCenter_Button_Click(object sender, RoutedEventArgs e)
        {
            if (TipType == TaskCenterTipType.Green)
            {
                MessageCenter.Instance.Publish(this,
                    new MessageEventArgs("DownLoadTaskCenterSwitchTabMessage", TableItemIndex.Downloaded));
            }
            else if (TipType == TaskCenterTipType.Red)
            {
                MessageCenter.Instance.Publish(this,
                    new MessageEventArgs("DownLoadTaskCenterSwitchTabMessage", TableItemIndex.Downloading));
            }
            else
            {
                MessageCenter.Instance.Publish(this,
                    new MessageEventArgs("DownLoadTaskCenterSwitchTabMessage", TableItemIndex.Anything));
            }

            ShowTaskCenter();
        }

        /// <summary>
        /// Showing the task center counts as seeing the tip, so the tip is cleared and saved as
        /// None first. Everything after that runs only when TaskCenter is a Button.
        /// </summary>
        private void ShowTaskCenter()
        {
            TipType = TaskCenterTipType.None;
            UpdateTaskCenterTip();
            if (this.TaskCenter is Button button)
            {
                PopupWindow.PlacementTarget = button;
                PopupWindow.Placement = PlacementMode.Bottom;
                if (PopupWindow.Child is UserControl userControl)
                {
                    if (userControl.DataContext is DownLoadTaskCenterViewModel viewModel)
                    {
                        // Runs on every show, before any toggle, so the failure reasons match the
                        // language in use at that moment.
                        foreach (var task in viewModel.AllTasks)
                        {
                            // Renew language
                            task.TaskFailedReason = Brireria.Core.Device.Control.Publish.Lan.PublishLanHelper.Instance.ConvertToCurrentLanguage(task.TaskFailedReason);
                        }
                    }
                    // Lines up the popup's right edge with the button's right edge. For example, a
                    // 400-wide task center under a 40-wide button gets an offset of -360.
                    PopupWindow.HorizontalOffset = -userControl.Width + button.Width;
                    PopupWindow.VerticalOffset = 8; 
                }
                if (_shouldTogglePopup)
                {
                    PopupWindow.IsOpen = !PopupWindow.IsOpen;
                    _shouldTogglePopup = false; 
                }
                _isButtonClicking = false;
            }
        }

        /// <summary>
        /// Runs before Click. Because !IsOpen is recorded here, a press made while the popup is
        /// open produces no toggle in ShowTaskCenter.
        /// </summary>
        private void TaskCenter_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _isButtonClicking = true;
            _shouldTogglePopup = !PopupWindow.IsOpen;
        }

        private void PopupWindow_Closed(object? sender, System.EventArgs e)
        {
            _isButtonClicking = false;
            _shouldTogglePopup = false; 
        }

        /// <summary>
        /// Does nothing without a DebugToolsViewModel. A frame that already holds content is left
        /// alone, so selecting a tab again doesn't replace its page.
        /// </summary>
        private void EnsureTabPage(DebugToolsTab tabType)
        {
            if (DataContext is not DebugToolsViewModel viewModel)
                return;

            if (!_tabPages.TryGetValue(tabType, out var page))
            {
                page = CreateTabPage(tabType, viewModel);
                _tabPages[tabType] = page;
            }

            var frame = GetFrameByTab(tabType);
            if (frame != null && frame.Content == null)
            {
                frame.Content = page;
            }
        }

        /// <summary>
        /// Unknown tabs fall back to a log page. GetFrameByTab returns null for them, so such a
        /// page is cached but never placed in a frame.
        /// </summary>
        private LifecyclePage CreateTabPage(DebugToolsTab tabType, DebugToolsViewModel viewModel)
        {
            return tabType switch
            {
                DebugToolsTab.LogFile => new DebugToolsLogPage(viewModel),
                DebugToolsTab.FileManager => new DebugToolsFileManagerPage(viewModel),
                DebugToolsTab.UserSoftware => new DebugToolsUserSoftwarePage(viewModel),
                DebugToolsTab.Ssh => new DebugToolsSshPage(viewModel),
                _ => new DebugToolsLogPage(viewModel)
            };
        }

        private Frame? GetFrameByTab(DebugToolsTab tabType)
        {
            return tabType switch
            {
                DebugToolsTab.LogFile => LogTabFrame,
                DebugToolsTab.FileManager => FileManagerTabFrame,
                DebugToolsTab.UserSoftware => UserSoftwareTabFrame,
                DebugToolsTab.Ssh => SshTabFrame,
                _ => null
            };
        }

        /// <summary>
        /// SelectionChanged bubbles, so selectors nested inside the tabs would also reach this
        /// handler; only events raised by this TabControl itself get through. The tab kind is read
        /// from the selected TabItem's Tag.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ReferenceEquals(sender, e.Source) == false)
                return;

            if (DataContext is DebugToolsViewModel viewModel && sender is TabControl tabControl && tabControl.SelectedItem is TabItem item
                && item.Tag is DebugToolsTab tabType)
            {
                viewModel.OnTabChanged(tabType);
                EnsureTabPage(tabType);
            }
        }

    }
}
