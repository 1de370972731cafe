/*
 * Reacts to message-center and publish-task events for the playlist edit view model. It adds a
 * picked or dragged media item to the selected scene as a new container, mirrors device counts and
 * publish-button states, and tracks publish and import tasks for the current program.
 * UpdateLastPosition and CalculateNewPosition share _lastPosition and _offset, so each added
 * container is placed diagonally from the previous one. OnTaskCenter_TaskStatusChanged and
 * UpdateTaskRunningVisibility both drive the running, error, success and toolbar flags. A
 * successful publish starts a one-second DispatcherTimer countdown that later hides the success
 * overlay and shows the toolbar again. Handlers are attached in OnLoaded and detached in OnUnLoad
 * and the finalizer.
 */
using Base.MessageCenter;
using Brireria.Base.TrackingPoint;
using Brireria.Base.TrackingPoint.Helper;
using Brireria.Base.TrackingPoint.Models.Enums;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.ProgramImport;
using Brireria.Core.ProgramImport.Model;
using Brireria.Core.TaskCenter;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Program.Helper;
using Brireria.UI.Program.Models;
using Brireria.UI.Program.qt;
using brireria.Core.Device.Model.Device;
using System;
using System.Linq;
using System.Windows;

namespace Brireria.UI.Program.ViewModel
{
    public partial class PlayListEditViewModel : UiDeviceSelectedViewModel
    {
        #region 属性与字段
        /// <summary>
        /// Total device count, set from the "DeviceStateChanged_AllCount" message by
        /// OnAllCountAction; the next three counts are filled the same way from their own messages.
        /// </summary>
        public int AllCount
        {
            get { return _allCount; }
            set
            {
                SetProperty(ref _allCount, value);
            }
        }
        public int OnlineLoggedCount
        {
            get { return _onlineLoggedCount; }
            set
            {
                SetProperty(ref _onlineLoggedCount, value);
            }
        }
        public int OnlineNotLoggedCount
        {
            get { return _onlineNotLoggedCount; }
            set
            {
                SetProperty(ref _onlineNotLoggedCount, value);
            }
        }
        public int OfflineCount
        {
            get { return _offlineCount; }
            set
            {
                SetProperty(ref _offlineCount, value);
            }
        }
        /// <summary>
        /// Unlike the counts, this setter and MediumDropHandler's raise PropertyChanged on every
        /// assignment, even when the same handler is assigned again.
        /// </summary>
        public MediumDragHandler MediumDragHandler
        {
            get { return _mediumDragHandler; }
            set
            {
                _mediumDragHandler = value;
                this.RaisePropertyChanged(nameof(MediumDragHandler));
            }
        }
        public MediumDropHandler MediumDropHandler
        {
            get { return mediumDropHandler; }
            set
            {
                mediumDropHandler = value;
                RaisePropertyChanged(nameof(MediumDropHandler));
            }
        }
        #endregion
        #region MessageCenter Events
        /// <summary>
        /// Adds the media item carried by the message to the selected scene inside a new container.
        /// The widget is first created through WidgetDataManager and read back by Uuid. Its layout
        /// is set, a new container is placed with CalculateNewPosition, and both are added to the
        /// page and the preview. Durations are then updated, the data is saved, and the container's
        /// Z order is applied to its preview. If SelectedSceneListItem is null, the size check does
        /// not block, but the container step at the end is skipped.
        /// </summary>
        private void OnAddMediaToScreenAction(object sender, MessageEventArgs e)
        {
            // 检查当前选中场景的容器数量是否已经达到上限
            if (SelectedSceneListItem?.Page.WidgetContainers.Count >= 20)
            {
                // 显示错误信息并返回
                ResultBox.Instance.ShowResult(string.Format(Base.Utils.Helper.ResourceDictionaryManager.GetResource("Program_MaxWindowCount"), 20), Brireria.UI.Common.Enum.ResultType.Error, 3);
                // A scene may hold at most 20 containers, so the 21st add is refused with an error
                // message shown for 3.
                return;
            }

            // 创建一个 WidgetData 对象用于存储新创建的媒体数据
            WidgetData widgetData = null;

            // 如果当前节目列表模型为空，直接返回
            if (this.playListModel == null) return;

            // 计算新容器的初始大小，默认为节目宽高的一半
            (int Width, int Height) containerSize = ((int)playListModel.Width / 2, (int)playListModel.Height / 2);

            // 标记是否处于设备视图模式
            bool isDeviceViewMode = false;

            // 针对媒体项进行处理
            if (e.Data is WidgetMediaStore widgetMediaStore)
            {
                // 直接使用 WidgetMediaStore 创建媒体数据
                widgetData = WidgetDataManager.Instance.CreateWidgetData(
                    new DragWidgetItem<WidgetMediaStore>(WidgetTabType.Media, widgetMediaStore));
            }
            else
            {
                // 处理拖拽的媒体项
                if (e.Data is DragWidgetItem<DragItemData> dragWidgetItem && dragWidgetItem.ItemData != null)
                {
                    // 判断是否为设备视图数据
                    isDeviceViewMode = dragWidgetItem.ItemData.MediaType == Core.Program.Models.Enums.MediaTypeEnum.DeviceVideoView ||
                                       dragWidgetItem.ItemData.MediaType == Core.Program.Models.Enums.MediaTypeEnum.DeviceView;

                    // 计算新容器的宽高
                    containerSize = WidgetDataManager.Instance.GetWidgetWidthAndHeight(
                        dragWidgetItem.ItemData.MediaType,
                        (int)playListModel.Width,
                        (int)playListModel.Height);

                    // 创建容器数据
                    widgetData = WidgetDataManager.Instance.CreateWidgetData(
                        dragWidgetItem,
                        (int)Math.Min(playListModel.Width, playListModel.Height),
                        this.ProgramType,
                        containerSize.Height);
                }
            }

            // This is reached when e.Data is neither a WidgetMediaStore nor a
            // DragWidgetItem<DragItemData> with ItemData, or when the manager returned no widget.
            if (widgetData == null)
            {
                return;
            }

            // 查找创建的 WidgetData 对象
            var widgetDataFromManager = WidgetDataManager.Instance.GetWidgetData(widgetData.Uuid.ToString());

            // 如果未找到对应的 WidgetData 对象，直接返回
            if (widgetDataFromManager == null) return;

            // 设置新创建的 WidgetData 的布局
            widgetDataFromManager.Layout = new Core.Program.Models.JsonModel.Layout
            {
                width = $"{containerSize.Width}",
                height = $"{containerSize.Height}",
                x = "0",
                y = "0"
            };

            // 设置选中场景的容器
            if (SelectedSceneListItem != null)
            {
                // 计算新容器的 Z 顺序
                var zOrder = 0;
                // Max would throw on an empty list, so the first container keeps Z order 0. With
                // existing Z orders 0, 2 and 5, the new container gets 6.
                if (SelectedSceneListItem.Page.WidgetContainers.Count != 0)
                {
                    zOrder = SelectedSceneListItem.Page.WidgetContainers.Max(x => x.ZOrder) + 1;
                }
                
                // The container is half the program's width and height, matching the itemWidth and
                // itemHeight that CalculateNewPosition assumes. _lastPosition is advanced even in
                // device view mode, where the layout is then replaced.
                Point newPosition = CalculateNewPosition(playListModel.Width, playListModel.Height, _lastPosition, _offset);
                // 创建新的 WidgetContainerData 对象
                this.ContainerSelected = new WidgetContainerData()
                {
                    Layout = new Core.Program.Models.JsonModel.Layout
                    {
                        width = $"{Math.Round(playListModel.Width / 2)}",
                        height = $"{Math.Round(playListModel.Height / 2)}",
                        x = $"{newPosition.X}",
                        y = $"{newPosition.Y}"
                    },
                    ZOrder = zOrder
                };

                _lastPosition = newPosition;

                // 如果是设备视图模式，使用计算出的容器宽高并放在左上角
                if (isDeviceViewMode)
                {
                    // Device views ignore the cascading position and fill the size that
                    // GetWidgetWidthAndHeight returned, anchored at the top-left.
                    this.ContainerSelected.Layout = new Core.Program.Models.JsonModel.Layout
                    {
                        width = $"{containerSize.Width}",
                        height = $"{containerSize.Height}",
                        x = "0",
                        y = "0"
                    };
                }

                // 向当前选中场景的容器列表中添加新的容器
                SelectedSceneListItem.Page.WidgetContainers.Add(this.ContainerSelected);
                // The container must be in the page and in the preview before its widget is added.
                // AddWidgetPreview looks up the container by its WinId.
                AddWidgetContainerPreview(this.ContainerSelected, true, true);
                // 添加新的 WidgetData 到容器中
                this.ContainerSelected.Contents.Widgets.Add(widgetDataFromManager);
                AddWidgetPreview(ContainerSelected.WinId, widgetDataFromManager, true, true);
                // 更新节目组件播放时长
                this.SetJtProgramWidgetDuration();
                // 保存数据
                this.SaveData(true);
                // Runs after SaveData, so the container preview already exists when its Z order is
                // set. When no preview is found, the null-conditional skips the call.
                PreviewManager.Instance.GetContainerPreview(ContainerSelected.Uuid.ToString())?.SetWidgetZ(ContainerSelected.ZOrder);
                // 检查节目实时状态
                this.ProgramRealTimeCheck();
                // 更新清空按钮可用状态
                RaisePropertyChanged(nameof(ClearIsEnabled));
            }
        }

        /// <summary>
        /// 1.节目大小变化时
        /// 2.App启动时
        /// </summary>
        private void UpdateLastPosition()
        {
            // Sets the cascade offset to 10% of the smaller program side and moves the start point
            // back by one offset. The first CalculateNewPosition call then lands exactly on the
            // quarter point, so a half-size container is centred. For 1920x1080, the offset is
            // about 108, _lastPosition is (372, 162), and the first container goes to (480, 270).
            if (PlayListModel == null) return;
            double factor = 0.1f;
            double widthOffset = PlayListModel.Width * factor;
            double heightOffset = PlayListModel.Height * factor;
            _offset = (int)Math.Min(widthOffset, heightOffset);
            _lastPosition = new Point(PlayListModel.Width / 4 - _offset, PlayListModel.Height / 4 - _offset);
        }

        /// <summary>
        /// Moves one offset right and down from lastPosition. It wraps X to 0 when the right edge
        /// would be crossed, and resets Y to 0 when the bottom would be crossed. For a 1920x1080
        /// program with offset 108, the points run (480,270), (588,378), (696,486); the next one,
        /// (804,594), would reach 1134 in height, so it becomes (804,0).
        /// </summary>
        private static Point CalculateNewPosition(double containerWidth, double containerHeight, Point lastPosition, float offset, int maxTryCount = MaxRetry)
        {
            double itemWidth = containerWidth / 2;
            double itemHeight = containerHeight / 2;

            // A half-size item fits only if its top-left is non-negative and its far edges stay
            // within the program bounds.
            bool IsOutOfBounds(Point pos) =>
                pos.X < 0 || pos.Y < 0 ||
                (pos.X + itemWidth > containerWidth) ||
                (pos.Y + itemHeight > containerHeight);

            int retryCount = 0;
            Point newPos;

            do
            {
                // lastPosition is not changed inside the loop, so every pass computes the same
                // point. A point still out of bounds after the two corrections ends in the (0,0)
                // fallback once retryCount passes maxTryCount.
                newPos = new Point(lastPosition.X + offset, lastPosition.Y + offset);

                // 超出右边界 → 换行
                if (newPos.X + itemWidth > containerWidth)
                    newPos = new Point(0, newPos.Y + offset);

                // 超出下边界 → 从头来
                if (newPos.Y + itemHeight > containerHeight)
                    newPos = new Point(newPos.X, 0);

                retryCount++;
                if (retryCount > maxTryCount)
                    return new Point(0, 0); // 返回安全点
            }
            while (IsOutOfBounds(newPos));

            return newPos;
        }

        /// <summary>
        /// Messages whose data is not an int leave the count unchanged. The same holds for the
        /// three handlers below.
        /// </summary>
        private void OnAllCountAction(object sender, MessageEventArgs message)
        {
            object data = message.Data;
            if (data is int countData)
            {
                AllCount = countData;
            }
        }
        private void OnOnlineLoggedCountAction(object sender, MessageEventArgs message)
        {
            object data = message.Data;
            if (data is int countData)
            {
                OnlineLoggedCount = countData;
            }
        }
        private void OnOnlineNotLoggedCountAction(object sender, MessageEventArgs message)
        {
            object data = message.Data;
            if (data is int countData)
            {
                OnlineNotLoggedCount = countData;
            }
        }
        private void OnOfflineAction(object sender, MessageEventArgs message)
        {
            object data = message.Data;
            if (data is int countData)
            {
                OfflineCount = countData;
            }
        }
        // 重试状态处理
        private void OnTaskCenter_RetryMessageChanged(object sender, MessageEventArgs message)
        {
            // 用户点击重试后清除错误标志
            IsExsitPublishError = false;
        }
        // 任务组总进度事件
        private void OnTaskCenter_TaskGroupProgressChanged(object sender, MessageEventArgs message)
        {
            // Progress messages for other programs' task groups are ignored, because only the
            // group whose TaskName equals the program name updates these properties.
            if (message.Data is TaskGroupProgressInfo info)
            {
                // 重点：仅处理当前节目组任务（TaskName = 节目组名称）
                if (PlayListModel?.Name == info.TaskName)
                {
                    PublishProgress = info.TotalProgress;
                    TaskCount = info.TaskCount;
                    if (info.TotalProgress >= MaxRetry)
                    {
                        CompletedCount = info.TaskCount;
                    }
                    else
                    {
                        CompletedCount = info.CompletedCount;
                    }

                    // TaskProgressText and PublishRunningText are derived from the values set
                    // above, so they are refreshed explicitly.
                    RaisePropertyChanged(nameof(TaskProgressText));
                    RaisePropertyChanged(nameof(PublishRunningText));

                    Brireria.Base.Log.NLogHelper.LogInfo($"任务组总进度更新：{info.TaskName}，总进度：{info.TotalProgress}%，任务数：{info.TaskCount}，已完成：{CompletedCount}");
                }
            }
        }

        /// <summary>
        /// 任务状态改变响应区：
        /// 网络：200=进行中、500=错误、600(重试通知)=进行中
        /// 调度：进行中=进行中中、失败=错误、成功=成功
        /// </summary>
        private void OnTaskCenter_TaskStatusChanged(object sender, MessageEventArgs message)
        {
            // Sets the overlays after one task of this program changes. IsExsitPublishError stays
            // true once any task reported Error, until the retry message clears it. The overlays
            // stay on "running" while any task of the same name is neither Error nor
            // DetectedUpdate. After that, they show an error or a success, and a success also
            // starts the countdown.
            if (message.Data is TaskMetadata task)
            {
                // 只处理当前节目组的任务
                if (PlayListModel?.Name != task.TaskName) return;

                // 错误状态 - CustomTaskStatus.Error = 5
                if (task.TaskStatus == CustomTaskStatus.Error)
                {
                    IsExsitPublishError = true;
                }

                // All tasks are re-read instead of relying on the incoming task alone, because
                // other tasks of the same program may still be running.
                var tasks = PublichTaskManager.GetInstance().GetAllTasks();
                IsShowTaskRunning = tasks.Any(t => t.TaskName == PlayListModel?.Name &&
                    t.TaskStatus != CustomTaskStatus.Error &&                    // 排除错误(5)
                    t.TaskStatus != CustomTaskStatus.DetectedUpdate);            // 排除检测到更新(6)

                // The early return leaves the publish buttons as they are while tasks are running.
                if (IsShowTaskRunning)
                {
                    IsShowTaskError = false;
                    IsShowTaskSuccess = false;
                    IsShowSenceToolBar = false;
                    return; // 任务中，保持状态
                }
                
                if (IsExsitPublishError)
                {
                    IsShowTaskError = true;
                    IsShowTaskRunning = false;
                    IsShowTaskSuccess = false;
                    IsShowSenceToolBar = false;
                }
                else
                {
                    IsShowTaskSuccess = true;
                    IsShowTaskRunning = false;
                    IsShowTaskError = false;
                    IsShowSenceToolBar = false;
                    StartCountdown();
                }

                // Both publish buttons become usable again only once no task of this program is
                // still running.
                IsPublishButtonEnabled = true;
                IsBatchPublishButtonEnabled = true;
            }

        }
        /// <summary>
        /// 开始5秒倒计时
        /// </summary>
        private void StartCountdown()
        {
            // 如果已有计时器正在运行，先停止和释放它
            StopAndDisposeTimer();

            // 初始化倒计时值为 5
            Countdown = 5;
            // Any earlier timer was already stopped, so two countdowns never tick at once.
            Brireria.Base.Log.NLogHelper.LogDebug(Brireria.Base.Log.LogModuleType.Print, "计时器：开始启动倒计时流程");

            // 创建新的 DispatcherTimer，使用 Render 优先级，并绑定到当前 Dispatcher
            _timer = new System.Windows.Threading.DispatcherTimer(
                System.Windows.Threading.DispatcherPriority.Render,
                System.Windows.Threading.Dispatcher.CurrentDispatcher)
            {
                Interval = TimeSpan.FromSeconds(1) // 设置间隔为 1 秒
            };

            // 绑定 Tick 事件处理程序
            _timer.Tick += Timer_Tick;

            // 获取本地化的倒计时字符串
            string localizedCountdown = GetLocalizedCountdownString();
            // 提取倒计时字符串中数字前后的字符
            var parsedCountdown = ExtractNumberAndSurroundingStrings(localizedCountdown);

            // 赋值提取出来的字符串到属性
            BeforeCountdown = parsedCountdown.BeforeNumber;
            // BeforeCountdown and AfterCountdown are the text parts before and after the number in
            // the localized string, displayed around the Countdown value.
            AfterCountdown = parsedCountdown.AfterNumber;

            Brireria.Base.Log.NLogHelper.LogDebug(Brireria.Base.Log.LogModuleType.Print, $"计时器：提取倒计时字符串结果 - 数字前: '{parsedCountdown.BeforeNumber}', 数字后: '{parsedCountdown.AfterNumber}'");

            // 启动定时器
            _timer.Start();
            // The first tick comes one second after this point. Ticks 1 to 5 bring Countdown from
            // 5 to 0, and tick 6 stops the timer, so the toolbar returns about six seconds after
            // the start.
            Brireria.Base.Log.NLogHelper.LogDebug(Brireria.Base.Log.LogModuleType.Print, $"计时器：已成功启动，开始倒计时，初始值：{Countdown}");
        }

        /// <summary>
        /// 停止并释放倒计时定时器资源
        /// </summary>
        private void StopAndDisposeTimer()
        {
            // Stopping, detaching Tick and dropping the reference together make a later
            // StartCountdown begin from a fresh timer. Calling this with no timer only logs.
            if (_timer != null)
            {
                Brireria.Base.Log.NLogHelper.LogDebug(Brireria.Base.Log.LogModuleType.Print, $"计时器：StopAndDisposeTimer 被调用，当前倒计时值: {Countdown}");
                _timer.Stop(); // 停止定时器
                _timer.Tick -= Timer_Tick; // 解绑事件，避免内存泄漏
                _timer = null; // 释放定时器资源
                Brireria.Base.Log.NLogHelper.LogDebug(Brireria.Base.Log.LogModuleType.Print, "计时器：已释放定时器资源，设置为 null");
            }
            else
            {
                Brireria.Base.Log.NLogHelper.LogDebug(Brireria.Base.Log.LogModuleType.Print, "计时器：StopAndDisposeTimer 被调用，但定时器为 null，无需处理");
            }
        }

        /// <summary>
        /// 定时器 Tick 事件处理
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            // The start time is taken first so the logged execution time covers the whole tick.
            DateTime tickStartTime = DateTime.Now;
            Brireria.Base.Log.NLogHelper.LogDebug(Brireria.Base.Log.LogModuleType.Print, $"计时器：Tick 事件触发，当前倒计时值: {Countdown}，时间戳: {tickStartTime:HH:mm:ss.ffff}");

            // 防止在定时器已经停止或者被释放之后仍然响应 Tick 事件
            if (_timer == null || !_timer.IsEnabled)
            {
                // A tick already queued on the dispatcher can still arrive after Stop. This guard
                // keeps such a tick from decrementing or restoring the toolbar.
                return;
            }

            // 动态语言切换时，重新获取并解析倒计时字符串，确保显示正确
            string localizedCountdown = GetLocalizedCountdownString();
            // The text is parsed again on every tick, so a language switch mid-countdown shows on
            // the next second.
            var parsedCountdown = ExtractNumberAndSurroundingStrings(localizedCountdown);

            // The zero case is handled on the tick after Countdown reaches 0, so 0 stays visible
            // for one full second.
            if (Countdown > 0)
            {
                // 倒计时减 1
                Countdown--;
                // 赋值提取出来的字符串到属性
                BeforeCountdown = parsedCountdown.BeforeNumber;
                AfterCountdown = parsedCountdown.AfterNumber;

                // 性能监控：记录当前Tick执行耗时
                TimeSpan tickExecutionTime = DateTime.Now - tickStartTime;
                Brireria.Base.Log.NLogHelper.LogDebug(Brireria.Base.Log.LogModuleType.Print, $"计时器：倒计时减 1，当前值: {Countdown}，更新显示 - BeforeCountdown: '{BeforeCountdown}', AfterCountdown: '{AfterCountdown}'，Tick执行耗时: {tickExecutionTime.TotalMilliseconds:F2}ms");
            }
            else
            {
                // 性能监控：记录计时器归零时的Tick执行耗时
                TimeSpan tickExecutionTime = DateTime.Now - tickStartTime;
                Brireria.Base.Log.NLogHelper.LogDebug(Brireria.Base.Log.LogModuleType.Print, $"计时器：倒计时已归零，准备停止定时器并恢复工具栏显示，Tick执行耗时: {tickExecutionTime.TotalMilliseconds:F2}ms");
                // The timer is stopped before the flags change, so no further tick can act on
                // them.
                StopAndDisposeTimer();

                // 倒计时归零，隐藏遮罩，恢复工具栏显示
                IsShowTaskSuccess = false;
                IsShowSenceToolBar = true;
                Brireria.Base.Log.NLogHelper.LogDebug(Brireria.Base.Log.LogModuleType.Print, "计时器：已恢复工具栏显示，倒计时流程完成");
            }
        }

        /// <summary>
        /// 更新任务遮罩及其他状态显示
        /// </summary>
        private void OnTaskStatusChanged(object sender, TaskStatusChangedEventArgs e)
        {
            // Handles PublichTaskManager's own event, which carries no program filter, so
            // visibility is recomputed from the full task list.
            UpdateTaskRunningVisibility();

        }
        /// <summary>
        /// Unlike OnTaskCenter_TaskStatusChanged, this always clears the error and success overlays
        /// and starts no countdown. Publish buttons are disabled only while a task of this program
        /// is running.
        /// </summary>
        private void UpdateTaskRunningVisibility()
        {
            var tasks = PublichTaskManager.GetInstance().GetAllTasks();
            IsShowTaskRunning = tasks.Any(t => t.TaskName == PlayListModel?.Name &&
                     t.TaskStatus != CustomTaskStatus.Error &&               
                     t.TaskStatus != CustomTaskStatus.DetectedUpdate);
            // The running test is the same one used in OnTaskCenter_TaskStatusChanged: a task with
            // this program's name that is neither Error nor DetectedUpdate.
            if (IsShowTaskRunning)
            {
                IsShowTaskError = false;
                IsShowTaskSuccess = false;
                IsShowSenceToolBar = false;
                IsPublishButtonEnabled = false;
                IsBatchPublishButtonEnabled = false;
            }
            else
            {
                IsShowTaskError = false;
                IsShowTaskSuccess = false;
                IsShowSenceToolBar = false;
                IsShowSenceToolBar = true;
                IsPublishButtonEnabled = true;
                IsBatchPublishButtonEnabled = true;
            }
        }
        #endregion
        public override void OnLoaded()
        {
            // Removing before adding keeps a single subscription when the view is loaded more than
            // once.
            base.OnLoaded();
            PublichTaskManager.GetInstance().TaskStatusChanged -= OnTaskStatusChanged;
            PublichTaskManager.GetInstance().TaskStatusChanged += OnTaskStatusChanged;
        }
        public override async void OnUnLoad()
        {
            // The task handler is detached before the screenshot is awaited, so status changes
            // during that await no longer reach this view model.
            base.OnUnLoad();
            PublichTaskManager.GetInstance().TaskStatusChanged -= OnTaskStatusChanged;
            await OnScreenShot();
        }
        ~PlayListEditViewModel()
        {
            // Detaches every task-manager and message-center handler if the object is finalized
            // while still subscribed.
            PublichTaskManager.GetInstance().TaskStatusChanged -= OnTaskStatusChanged;

            MessageCenter.Instance.Unsubscribe("Program_PublishBtnIsEnableMessage", OnPublishBtnIsEnableAction);
            MessageCenter.Instance.Unsubscribe("Program_BatchPublishBtnIsEnableMessage", OnBatchPublishBtnIsEnableAction);
            MessageCenter.Instance.Unsubscribe("DeviceStateChanged_AllCount", OnAllCountAction);
            MessageCenter.Instance.Unsubscribe("DeviceStateChanged_OnlineLoggedCount", OnOnlineLoggedCountAction);
            MessageCenter.Instance.Unsubscribe("DeviceStateChanged_OnlineNotLoggedCount", OnOnlineNotLoggedCountAction);
            MessageCenter.Instance.Unsubscribe("DeviceStateChanged_OfflineCount", OnOfflineAction);
            MessageCenter.Instance.Unsubscribe("DeviceReadProgram", OnDeviceReadProgram);
            MessageCenter.Instance.Unsubscribe("TaskCenter_TaskStatusChanged", OnTaskCenter_TaskStatusChanged);
            MessageCenter.Instance.Unsubscribe("TaskCenter_TaskGroupProgressChanged", OnTaskCenter_TaskGroupProgressChanged);
            MessageCenter.Instance.Unsubscribe("TaskCenterRetryMessage", OnTaskCenter_RetryMessageChanged);
        }

        /// <summary>
        /// Records a read-program tracking point as a success and then sets the read playlist as
        /// the current model, which runs the PlayListModel setter. The device serial is an empty
        /// string when no device is selected. Messages whose data is not a PlayListData are
        /// ignored.
        /// </summary>
        private void OnDeviceReadProgram(object sender, MessageEventArgs message)
        {
            object data = message.Data;
            if (data is PlayListData selectPro)
            {
                // 将终端类型转换为字符串
                var terminalType = OperationTypeConverter.ToTerminalTypeString(TerminalType.HostComputer);
                TrackingPointManager.Instance.TryTrackProgramManagement(
                    ProgramManagementOperationType.ReadProgram,
                    () => TrackingPointBuilder.BuildReadProgramProperties(
                        terminalType,
                        DeviceModel?.Sn ?? "",
                        selectPro.Name,
                        true, // isSuccess
                        "", // errorMessage
                        "" // packageSignCode
                    )
                );
                this.PlayListModel = selectPro;
            }
        }
        /// <summary>
        /// External enable requests are ignored while a publish is running, so they cannot unlock
        /// the button mid-publish. The batch handler below follows the same rule.
        /// </summary>
        private void OnPublishBtnIsEnableAction(object sender, MessageEventArgs message)
        {
            object data = message.Data;
            if (data is bool btnIsEnableData)
            {
                if (!IsShowTaskRunning)
                {
                    IsPublishButtonEnabled = btnIsEnableData;
                }
            }
        }
        private void OnBatchPublishBtnIsEnableAction(object sender, MessageEventArgs message)
        {
            object data = message.Data;
            if (data is bool btnIsEnableData)
            {
                if (!IsShowTaskRunning)
                {
                    IsBatchPublishButtonEnabled = btnIsEnableData;
                }
            }
        }
        /// <summary>
        /// After a drop changes the audio list, the items are renumbered before saving, so the
        /// saved data holds the new order.
        /// </summary>
        private void DeviceDropHandler_DataChanged(object sender, EventArgs e)
        {
            UpdateIndex();
            SaveData(true);
        }

        /// <summary>
        /// Numbers the selected scene's audio items from 1 in list order; for three items this
        /// gives 1, 2, 3. It does nothing when there is no scene or no audio list.
        /// </summary>
        private void UpdateIndex()
        {
            AudioListData audioListData = SelectedSceneListItem?.Page.Border.AudioListData;
            if (audioListData == null) return;
            int index = 1;
            foreach (var item in audioListData.audioList)
            {
                item.Index = index++;
            }
        }

        public int MouseSeletedCount { get; set; }

        public bool IsSuperWideProgram
        {
            get { return _isSuperWideProgram; }
            set
            {
                _isSuperWideProgram = value;
                this.RaisePropertyChanged(nameof(IsSuperWideProgram));
            }
        }

        /// <summary>
        /// A new model rebinds the import task, re-evaluates the super-wide flag and resizes the
        /// container selection. The cascade start point and the drag handler's program size are
        /// recomputed on every assignment, even the same instance. A null model leaves the last
        /// position unchanged and gives the drag handler 0 by 0.
        /// </summary>
        public PlayListData PlayListModel
        {
            get { return playListModel; }
            set
            {
                if (playListModel != value)
                {
                    playListModel = value;
                    this.RaisePropertyChanged(nameof(PlayListModel));

                    // 更新绑定的任务
                    UpdateImportTask();
                    CheckIsSuperWideProgram(DeviceModel);
                    // 播放列表变化时更新容器选择大小
                    UpdateContainerSelectedScreenSize();
                }

                // This runs outside the change check, so re-assigning the same model also resets
                // the cascade to its starting point.
                UpdateLastPosition();
                if (this.MediumDragHandler != null)
                {
                    this.MediumDragHandler.ProgramWidth = (int)(this.PlayListModel?.Width ?? 0);
                    this.MediumDragHandler.ProgramHeight = (int)(this.PlayListModel?.Height ?? 0);
                }
            }
        }
        /// <summary>
        /// A program counts as super-wide when it is wider than the device's MaxWidth and the
        /// device does not support protocol debugging. For example, a program 3840 wide on a device
        /// with MaxWidth 1920 gives true. If either the device or the program is null, the flag is
        /// left unchanged.
        /// </summary>
        private void CheckIsSuperWideProgram(brireria.Core.Device.Model.Device.DeviceModel deviceModel)
        {
            if (deviceModel != null && PlayListModel != null)
            {
                IsSuperWideProgram = !deviceModel.GetIsSupportProtocolDebugging() && PlayListModel.Width > deviceModel.MaxWidth; // 是否是超宽屏节目
            }
        }
        public bool Importing
        {
            get { return _importing; }
            set
            {
                _importing = value;
                RaisePropertyChanged(nameof(Importing));
            }
        }
        /// <summary>
        /// Moves the import-task listener from the previous task to the one found for the current
        /// program's Uuid. A task that already succeeded is removed and reported at once instead of
        /// being shown.
        /// </summary>
        private void UpdateImportTask()
        {
            if (ImportTask != null)
            {
                ProgramImportFromDeviceTaskManager.Instance.RemoveTaskEventHandler(ImportTask.TaskId, OnTaskChangedHandler);
            }
            // FindTask is called even when PlayListModel is null, in which case it receives a null
            // Uuid.
            var exsitTask = ProgramImportFromDeviceTaskManager.Instance.FindTask(PlayListModel?.Uuid);
            if (exsitTask != null && exsitTask.Status == ProgramImportFromDeviceTaskStatus.ImportSuccess)
            {
                // 如果任务存在且已成功，则移除任务并提示导入成功
                ImportTask = null;
                ProgramImportFromDeviceTaskManager.Instance.RemoveTask(exsitTask);
                ResultBox.Instance.ShowResult(string.Format(ResourceDictionaryManager.GetResource("Program_Import_Success"), PlayListModel?.Name ?? ""), ResultType.Success);
                Importing = false;
                return;
            }
            else
            {
                // 如果任务存在且未完成，则显示任务
                ImportTask = exsitTask;
                // 监听任务状态
                if (exsitTask != null)
                {
                    // Removing before adding avoids a second subscription when the same task is
                    // bound again.
                    ProgramImportFromDeviceTaskManager.Instance.RemoveTaskEventHandler(exsitTask.TaskId, OnTaskChangedHandler);
                    ProgramImportFromDeviceTaskManager.Instance.AddTaskEventHandler(exsitTask.TaskId, OnTaskChangedHandler);
                }
            }
            // This line is reached only when there is no task or the task has not succeeded, so
            // Importing is true exactly when a task is bound.
            this.Importing = exsitTask is not null and not { Status: ProgramImportFromDeviceTaskStatus.ImportSuccess };
        }

        /// <summary>
        /// On success, the task is cleared and removed, and success is reported. The scene is
        /// reloaded only when the imported program is still the one being edited. A failed task
        /// stays bound so its state can be shown, and other statuses change nothing here.
        /// </summary>
        private void OnTaskChangedHandler(object sender, ProgramImportFromDeviceTask e)
        {
            if (e.Status == ProgramImportFromDeviceTaskStatus.ImportSuccess)
            {
                // 如果任务已成功，则移除任务并提示导入成功
                ImportTask = null;
                ProgramImportFromDeviceTaskManager.Instance.RemoveTask(e);
                ResultBox.Instance.ShowResult(string.Format(ResourceDictionaryManager.GetResource("Program_Import_Success"), PlayListModel?.Name ?? ""), ResultType.Success);
                Importing = false;
                if (PlayListModel?.Uuid == e.ProgramListData?.Uuid)
                {
                    LoadParams(PlayListModel, _selectSceneIndex, sceneDataQtChanged: InitQtAction);
                }
            }
            else if (e.Status == ProgramImportFromDeviceTaskStatus.ImportFailed)
            {
                // 如果任务存在且已失败，则显示任务
                ImportTask = e;
            }
        }

        public ProgramImportFromDeviceTask ImportTask
        {
            get { return this._importTask; }
            set
            {
                this.SetProperty(ref this._importTask, value);
            }
        }

        /// <summary>
        /// The setter always raises PropertyChanged and refreshes the border, even when the same
        /// container is assigned again.
        /// </summary>
        public WidgetContainerData ContainerSelected
        {
            get { return containerSelected; }
            set
            {
                containerSelected = value;
                this.RaisePropertyChanged(nameof(ContainerSelected));
                RefreshBorder();
            }
        }

        public Core.Program.Model.Data.SceneData SelectedSceneListItem
        {
            get { return this._selectedSceneListItem; }
            set
            {
                this.SetProperty(ref this._selectedSceneListItem, value);
            }
        }

        public Brireria.UI.Program.ViewModel.BottomTab.WidContainerSettingControlViewModel
            WidContainerSettingControlViewModel
        {
            get { return _widContainerSettingControlViewModel; }
            set
            {
                // SetProperty's result limits setup to an actual change to a non-null view model,
                // so a repeated assignment or a null does not run setup again.
                if (this.SetProperty(ref this._widContainerSettingControlViewModel, value) && (value != null))
                {
                    SetupWidContainerSettingControlViewModel(value);
                }
            }
        }
    }
}
