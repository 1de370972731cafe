/*
 * Runs tracking calls off the caller's thread. A process-wide singleton wraps each call in an
 * action, puts it on one blocking queue, and a single background consumer thread runs the actions
 * in order against the current ITrackingPointServices implementation. TryTrack* methods build
 * properties inside SafeTrack, so a throwing builder is logged and ignored. Track*Async methods
 * build or stamp properties directly on the caller's thread. Both feed EnqueueTask, which rebuilds
 * the queue and thread through RestartQueue when the queue is null or closed for adding.
 * _queueLock guards every replacement of the queue, token source and thread; Dispose stops the
 * thread and makes later enqueues give up.
 */
using Brireria.Base.Log;
using Brireria.Base.TrackingPoint.Helper;
using Brireria.Base.TrackingPoint.Models.Enums;
using Brireria.Base.TrackingPoint.Models.Properties;
using Brireria.Base.TrackingPoint.Services;
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Brireria.Base.TrackingPoint
{
    /// <summary>
    /// 埋点管理器 - 单例模式
    /// </summary>
    public class TrackingPointManager : IDisposable
    {
        /// <summary>
        /// Created lazily by Instance. Nothing in this class sets it back to null, so after Dispose
        /// the same disposed instance keeps being returned.
        /// </summary>
        private static TrackingPointManager _instance;
        /// <summary>
        /// Guards only the creation of the singleton; queue and thread changes use _queueLock
        /// instead.
        /// </summary>
        private static readonly object _lock = new object();
        /// <summary>
        /// Each queued lambda reads this field when it runs, not when it is queued, so a service
        /// swapped in by SetService also handles actions already waiting in the queue.
        /// </summary>
        private ITrackingPointServices _service;
        /// <summary>
        /// Created with no capacity, so Add never blocks. RestartQueue replaces the whole
        /// collection rather than reusing it.
        /// </summary>
        private BlockingCollection<Action> _taskQueue;
        private Thread _consumerThread;
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Set only at the end of Dispose(bool). EnqueueTask reads it without the lock, while
        /// RestartQueue reads it inside the lock.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Monitor locks are reentrant, so EnqueueTask can call RestartQueue while already holding
        /// this lock.
        /// </summary>
        private readonly object _queueLock = new object();

        /// <summary>
        /// 私有构造函数
        /// </summary>
        private TrackingPointManager()
        {
            // Default implementation; SetService can replace it at any time after construction.
            _service = new TrackingPointServices();
            _taskQueue = new BlockingCollection<Action>();
            _cancellationTokenSource = new CancellationTokenSource();
            
            // 启动消费者线程
            _consumerThread = new Thread(ConsumerThreadProc)
            {
                Name = "TrackingPointConsumer",
                IsBackground = true
            };
            // The consumer starts inside the constructor, so the first read of Instance also
            // starts the thread. Being a background thread, it does not keep the process alive at
            // exit.
            _consumerThread.Start();
        }

        /// <summary>
        /// 获取单例实例
        /// </summary>
        public static TrackingPointManager Instance
        {
            get
            {
                // The first check skips the lock once the instance exists, so later reads cost
                // nothing extra.
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        // Second check inside the lock stops two threads that both saw null from
                        // creating two managers, each with its own consumer thread.
                        if (_instance == null)
                        {
                            _instance = new TrackingPointManager();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// 设置服务实现（用于测试或自定义实现）
        /// </summary>
        public void SetService(ITrackingPointServices service)
        {
            if (service == null)
            {
                throw new ArgumentNullException(nameof(service));
            }
            // Not locked. Replacing the service does not touch the queue or the thread.
            _service = service;
        }

        /// <summary>
        /// 消费者线程处理方法
        /// </summary>
        private void ConsumerThreadProc()
        {
            try
            {
                NLogHelper.LogInfo(LogModuleType.Tracking, "埋点消费者线程已启动");

                // 安全获取CancellationToken
                var cancellationToken = _cancellationTokenSource?.Token ?? CancellationToken.None;
                // Queue and token are copied into locals once, so a thread started before a
                // RestartQueue keeps working on its old pair until that old token is cancelled.
                var taskQueue = _taskQueue;
                
                // A token taken from a real source never equals CancellationToken.None, so this
                // branch fires only when the source or the queue field was null.
                if (taskQueue == null || cancellationToken == CancellationToken.None)
                {
                    NLogHelper.LogError(LogModuleType.Tracking, "埋点消费者线程启动失败：队列或取消令牌为空");
                    return;
                }

                // TryTake with Timeout.Infinite blocks until an action arrives or the token is
                // cancelled. Cancellation surfaces as OperationCanceledException rather than as a
                // false result.
                while (!cancellationToken.IsCancellationRequested)
                {
                    // Per-action try: a Track call that throws is logged, and the loop moves on to
                    // the next action instead of ending the thread.
                    try
                    {
                        // 等待并获取任务
                        if (taskQueue.TryTake(out Action task, Timeout.Infinite, cancellationToken))
                        {
                            // 执行任务
                            task();
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        // 正常取消，退出循环
                        NLogHelper.LogInfo(LogModuleType.Tracking, "埋点任务正常取消，退出循环");
                        // Leaving here is the normal shutdown path, used both by Dispose and by
                        // RestartQueue.
                        break;
                    }
                    catch (Exception ex)
                    {
                        // 记录任务执行异常，不抛出
                        NLogHelper.LogError(LogModuleType.Tracking, "埋点任务执行异常", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                // 记录消费线程异常
                NLogHelper.LogError(LogModuleType.Tracking, "埋点消费者线程异常", ex);
            }
            finally
            {
                // Logged on every exit, including the early return when the queue or token was
                // missing.
                NLogHelper.LogInfo(LogModuleType.Tracking, "埋点消费者线程已停止");
            }
        }

        /// <summary>
        /// 重新启动埋点队列和消费者线程
        /// </summary>
        private void RestartQueue()
        {
            // When called from EnqueueTask this lock is already held, and re-entering it is
            // allowed.
            lock (_queueLock)
            {
                // 如果已释放，不重启
                if (_disposed)
                {
                    // A disposed manager is never rebuilt, so EnqueueTask's re-check then finds
                    // the queue still unusable and drops the action.
                    NLogHelper.LogWarn(LogModuleType.Tracking, "TrackingPointManager已释放，无法重启队列");
                    return;
                }

                // 如果队列和线程都正常，不需要重启
                if (_taskQueue != null && !_taskQueue.IsAddingCompleted && 
                    _consumerThread != null && _consumerThread.IsAlive)
                {
                    // Nothing is rebuilt while the queue accepts adds and the consumer is alive.
                    return;
                }

                NLogHelper.LogInfo(LogModuleType.Tracking, "开始重新启动埋点队列和消费者线程");

                try
                {
                    // 1. 取消旧的取消令牌源（如果存在）
                    if (_cancellationTokenSource != null && !_cancellationTokenSource.Token.IsCancellationRequested)
                    {
                        // Cancelling wakes the old consumer out of TryTake so it can leave its
                        // loop.
                        _cancellationTokenSource.Cancel();
                    }

                    // 2. 等待旧的消费者线程退出（最多等待2秒）
                    if (_consumerThread != null && _consumerThread.IsAlive)
                    {
                        // The wait is capped at two seconds. A thread still inside a long Track
                        // call is not stopped, and the restart goes ahead anyway.
                        _consumerThread.Join(TimeSpan.FromSeconds(2));
                    }

                    // 3. 释放旧的队列和取消令牌源
                    _taskQueue?.Dispose();
                    // Any actions still in the old queue are discarded together with it.
                    _cancellationTokenSource?.Dispose();

                    // 4. 重新创建队列和取消令牌源
                    _taskQueue = new BlockingCollection<Action>();
                    // The new source and queue are assigned before the new thread starts, so
                    // ConsumerThreadProc copies these new instances into its locals.
                    _cancellationTokenSource = new CancellationTokenSource();

                    // 5. 重新启动消费者线程
                    _consumerThread = new Thread(ConsumerThreadProc)
                    {
                        Name = "TrackingPointConsumer",
                        IsBackground = true
                    };
                    _consumerThread.Start();

                    NLogHelper.LogInfo(LogModuleType.Tracking, "埋点队列和消费者线程重启成功");
                }
                catch (Exception ex)
                {
                    // Failure is only logged. The caller's own re-check of _taskQueue decides
                    // whether the action can still be added.
                    NLogHelper.LogError(LogModuleType.Tracking, "重启埋点队列和消费者线程失败", ex);
                    // 即使重启失败，也不影响主流程
                }
            }
        }

        /// <summary>
        /// 添加任务到队列（自动处理队列关闭的情况）
        /// </summary>
        private void EnqueueTask(Action action)
        {
            // 检查是否已释放
            if (_disposed)
            {
                // Checked outside the lock, so the action is simply dropped with a warning.
                NLogHelper.LogWarn(LogModuleType.Tracking, "TrackingPointManager已释放，无法添加新任务");
                return;
            }

            lock (_queueLock)
            {
                // 检查队列是否已关闭或为空
                if (_taskQueue == null || _taskQueue.IsAddingCompleted)
                {
                    // 队列已关闭，尝试重新启动
                    NLogHelper.LogWarn(LogModuleType.Tracking, "埋点任务队列已关闭，尝试重新启动");
                    // Only a null or closed queue triggers a rebuild here. An open queue is used
                    // as it is, whether or not its consumer is alive.
                    RestartQueue();
                    
                    // 如果重启后仍然有问题，直接返回（不添加任务）
                    if (_taskQueue == null || _taskQueue.IsAddingCompleted)
                    {
                        NLogHelper.LogError(LogModuleType.Tracking, "埋点任务队列重启失败，无法添加新任务");
                        return;
                    }
                }

                // 添加任务到队列
                try
                {
                    // With an unbounded collection this returns immediately. It throws
                    // InvalidOperationException once CompleteAdding has been called.
                    _taskQueue.Add(action);
                }
                catch (InvalidOperationException ex)
                {
                    // 队列已关闭（可能在检查后被关闭），尝试重新启动并重试一次
                    NLogHelper.LogError(LogModuleType.Tracking, "添加任务时队列已关闭，尝试重新启动并重试", ex);
                    // Exactly one rebuild and one retry. A second failure is logged and the action
                    // is lost.
                    RestartQueue();
                    
                    // 重试一次
                    if (_taskQueue != null && !_taskQueue.IsAddingCompleted)
                    {
                        try
                        {
                            _taskQueue.Add(action);
                            NLogHelper.LogInfo(LogModuleType.Tracking, "任务添加成功（重启后重试）");
                        }
                        catch (Exception retryEx)
                        {
                            NLogHelper.LogError(LogModuleType.Tracking, "重启后重试添加任务仍然失败", retryEx);
                            // 不抛出异常，只记录日志
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 安全执行埋点任务（构建+入队）
        /// </summary>
        private void SafeTrack(string trackName, Action action)
        {
            // The action covers both building the properties and enqueuing. Exceptions thrown here
            // are caught, but exceptions from Track itself happen later on the consumer thread and
            // are logged there.
            try
            {
                // 构建属性并入队
                action();
            }
            catch (Exception ex)
            {
                // 构建属性阶段的异常，记录日志但不影响业务
                NLogHelper.LogError(LogModuleType.Tracking, "埋点异常（已忽略）：" + trackName, ex);
            }
        }

        /// <summary>
        /// 尝试追埋点启动（通用安全方法）
        /// 内部完成属性构建 + 入队，业务层只需传入构建函数
        /// </summary>
        public void TryTrackStart(Func<ExpressStartProperties> buildProperties)
        {
            // The builder runs synchronously on the caller's thread. Only the Track call is
            // deferred to the consumer.
            SafeTrack("pjlpc_start", () =>
            {
                var properties = buildProperties();
                // The lambda captures the built properties object, so Track receives exactly what
                // the builder returned.
                EnqueueTask(() => _service.Track(TrackingEventName.pjlpc_start, properties));
            });
        }

        /// <summary>
        /// 尝试追埋点首页标签页点击（通用安全方法）
        /// </summary>
        public void TryTrackHomeTabClick(HomeTabClickOperationType operationType, int allCount, int onlineCount, int offlineCount)
        {
            SafeTrack("pjlpc_home_tab_click", () =>
            {
                // The counts are passed straight to the builder; no separate builder function is
                // needed for this event.
                var properties = TrackingPointBuilder.BuildHomeTabClickProperties(operationType, allCount, onlineCount, offlineCount);
                EnqueueTask(() => _service.Track(TrackingEventName.pjlpc_home_tab_click, properties));
            });
        }

        /// <summary>
        /// 尝试追埋点连接终端（通用安全方法）
        /// </summary>
        public void TryTrackConnectTerminal(ConnectTerminalOperationType operationType, Func<ConnectTerminalProperties> buildProperties)
        {
            SafeTrack("pjlpc_connect_terminal", () =>
            {
                var properties = buildProperties();
                // The operation type is written after the builder runs, so it overrides any
                // OperationTypeVar the builder set.
                properties.OperationTypeVar = OperationTypeConverter.ToChineseString(operationType);
                EnqueueTask(() => _service.Track(TrackingEventName.pjlpc_connect_terminal, properties));
            });
        }

        /// <summary>
        /// 尝试追埋点终端控制（通用安全方法）
        /// </summary>
        public void TryTrackTerminalControl(TerminalControlOperationType operationType, Func<TerminalControlProperties> buildProperties)
        {
            SafeTrack("pjlpc_terminal_control", () =>
            {
                var properties = buildProperties();
                // Same order as the other TryTrack methods: build, stamp the operation type, then
                // enqueue.
                properties.OperationTypeVar = OperationTypeConverter.ToChineseString(operationType);
                EnqueueTask(() => _service.Track(TrackingEventName.pjlpc_terminal_control, properties));
            });
        }

        /// <summary>
        /// 尝试追埋点发布（通用安全方法）
        /// </summary>
        public void TryTrackPublish(PublishOperationType operationType, Func<PublishProperties> buildProperties)
        {
            SafeTrack("pjlpc_publish", () =>
            {
                var properties = buildProperties();
                properties.OperationTypeVar = OperationTypeConverter.ToChineseString(operationType);
                EnqueueTask(() => _service.Track(TrackingEventName.pjlpc_publish, properties));
            });
        }

        /// <summary>
        /// 尝试追埋点超级节目（通用安全方法）
        /// </summary>
        public void TryTrackSuperProgram(SuperProgramOperationType operationType, Func<SuperProgramProperties> buildProperties)
        {
            SafeTrack("pjlpc_super_program", () =>
            {
                var properties = buildProperties();
                // If buildProperties is null or returns null, the resulting exception is logged by
                // SafeTrack, and nothing is queued.
                properties.OperationTypeVar = OperationTypeConverter.ToChineseString(operationType);
                EnqueueTask(() => _service.Track(TrackingEventName.pjlpc_super_program, properties));
            });
        }

        /// <summary>
        /// 尝试追埋点节目管理（通用安全方法）
        /// </summary>
        public void TryTrackProgramManagement(ProgramManagementOperationType operationType, Func<ProgramManagementProperties> buildProperties)
        {
            SafeTrack("pjlpc_program_management", () =>
            {
                var properties = buildProperties();
                properties.OperationTypeVar = OperationTypeConverter.ToChineseString(operationType);
                EnqueueTask(() => _service.Track(TrackingEventName.pjlpc_program_management, properties));
            });
        }

        /// <summary>
        /// 尝试追埋点设置（通用安全方法）
        /// </summary>
        public void TryTrackSettings(SettingsOperationType operationType, Func<SettingsProperties> buildProperties)
        {
            SafeTrack("pjlpc_settings", () =>
            {
                var properties = buildProperties();
                properties.OperationTypeVar = OperationTypeConverter.ToChineseString(operationType);
                EnqueueTask(() => _service.Track(TrackingEventName.pjlpc_settings, properties));
            });
        }

        /// <summary>
        /// 尝试追埋点设备标签页点击（通用安全方法）
        /// </summary>
        public void TryTrackDeviceTabClick(DeviceTabClickOperationType operationType, Func<DeviceTabClickProperties> buildProperties)
        {
            SafeTrack("pjlpc_device_tab_click", () =>
            {
                var properties = buildProperties();
                // The converted string is computed now on the caller's thread, not later on the
                // consumer.
                properties.OperationTypeVar = OperationTypeConverter.ToChineseString(operationType);
                EnqueueTask(() => _service.Track(TrackingEventName.pjlpc_device_tab_click, properties));
            });
        }

        /// <summary>
        /// 尝试追埋点连接列表及快捷操作（通用安全方法）
        /// </summary>
        public void TryTrackConnectList(ConnectListOperationType operationType, Func<ConnectListProperties> buildProperties)
        {
            SafeTrack("pjlpc_connect_list", () =>
            {
                var properties = buildProperties();
                properties.OperationTypeVar = OperationTypeConverter.ToChineseString(operationType);
                EnqueueTask(() => _service.Track(TrackingEventName.pjlpc_connect_list, properties));
            });
        }

        // ----------------------------
        // 埋点启动
        // ----------------------------
        public void TrackStartAsync(ExpressStartProperties properties)
        {
            // Despite the Async suffix, nothing is returned or awaited; the method enqueues and
            // returns at once. Unlike TryTrack*, exceptions from this step reach the caller.
            EnqueueTask(() => _service.Track(TrackingEventName.pjlpc_start, properties));
        }

        // ----------------------------
        // 埋点首页标签页点击
        // ----------------------------
        public void TrackHomeTabClickAsync(HomeTabClickOperationType operationType, int allCount, int onlineCount, int offlineCount)
        {
            // Building happens on the caller's thread without SafeTrack, so a builder exception
            // propagates.
            var properties = TrackingPointBuilder.BuildHomeTabClickProperties(operationType, allCount, onlineCount, offlineCount);
            EnqueueTask(() => _service.Track(TrackingEventName.pjlpc_home_tab_click, properties));
        }

        // ----------------------------
        // 埋点连接终端
        // ----------------------------
        public void TrackConnectTerminalAsync(ConnectTerminalOperationType operationType, ConnectTerminalProperties properties)
        {
            // A null properties argument throws here, before anything is queued.
            properties.OperationTypeVar = OperationTypeConverter.ToChineseString(operationType);
            EnqueueTask(() => _service.Track(TrackingEventName.pjlpc_connect_terminal, properties));
        }

        // ----------------------------
        // 埋点终端控制
        // ----------------------------
        public void TrackTerminalControlAsync(TerminalControlOperationType operationType, TerminalControlProperties properties)
        {
            properties.OperationTypeVar = OperationTypeConverter.ToChineseString(operationType);
            EnqueueTask(() => _service.Track(TrackingEventName.pjlpc_terminal_control, properties));
        }

        // ----------------------------
        // 埋点发布
        // ----------------------------
        public void TrackPublishAsync(PublishOperationType operationType, PublishProperties properties)
        {
            // Mutates the caller's object. Changes the caller makes before the consumer runs Track
            // are seen by Track.
            properties.OperationTypeVar = OperationTypeConverter.ToChineseString(operationType);
            EnqueueTask(() => _service.Track(TrackingEventName.pjlpc_publish, properties));
        }

        // ----------------------------
        // 埋点超级节目
        // ----------------------------
        public void TrackSuperProgramAsync(SuperProgramOperationType operationType, SuperProgramProperties properties)
        {
            properties.OperationTypeVar = OperationTypeConverter.ToChineseString(operationType);
            EnqueueTask(() => _service.Track(TrackingEventName.pjlpc_super_program, properties));
        }

        // ----------------------------
        // 埋点节目管理
        // ----------------------------
        public void TrackProgramManagementAsync(ProgramManagementOperationType operationType, ProgramManagementProperties properties)
        {
            properties.OperationTypeVar = OperationTypeConverter.ToChineseString(operationType);
            EnqueueTask(() => _service.Track(TrackingEventName.pjlpc_program_management, properties));
        }

        // ----------------------------
        // 埋点设置
        // ----------------------------
        public void TrackSettingsAsync(SettingsOperationType operationType, SettingsProperties properties)
        {
            // Same stamp-then-enqueue pattern as the methods above.
            properties.OperationTypeVar = OperationTypeConverter.ToChineseString(operationType);
            EnqueueTask(() => _service.Track(TrackingEventName.pjlpc_settings, properties));
        }

        // ----------------------------
        // 埋点设备标签页点击
        // ----------------------------
        public void TrackDeviceTabClickAsync(DeviceTabClickOperationType operationType, DeviceTabClickProperties properties)
        {
            properties.OperationTypeVar = OperationTypeConverter.ToChineseString(operationType);
            EnqueueTask(() => _service.Track(TrackingEventName.pjlpc_device_tab_click, properties));
        }

        // ----------------------------
        // 埋点连接列表及快捷操作
        // ----------------------------
        public void TrackConnectListAsync(ConnectListOperationType operationType, ConnectListProperties properties)
        {
            // The last event type follows the same pattern; the event name constant must match the
            // properties type passed to Track.
            properties.OperationTypeVar = OperationTypeConverter.ToChineseString(operationType);
            EnqueueTask(() => _service.Track(TrackingEventName.pjlpc_connect_list, properties));
        }

        // ----------------------------
        // 释放资源
        // ----------------------------
        public void Dispose()
        {
            // All shutdown work happens in Dispose(true).
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // A repeated Dispose returns immediately.
            if (_disposed) return;

            // With disposing false only the flag is set; the queue, token and thread are left
            // untouched.
            if (disposing)
            {
                lock (_queueLock)
                {
                    try
                    {
                        // 停止接收新任务
                        if (_taskQueue != null && !_taskQueue.IsAddingCompleted)
                        {
                            // Closing the queue first makes any Add that runs now fail, rather
                            // than adding to a collection that is about to be disposed.
                            _taskQueue.CompleteAdding();
                        }

                        // 取消消费者线程
                        if (_cancellationTokenSource != null && !_cancellationTokenSource.Token.IsCancellationRequested)
                        {
                            // Cancellation is what actually wakes the consumer blocked in TryTake.
                            _cancellationTokenSource.Cancel();
                        }

                        // 等待线程结束（最多5秒）
                        if (_consumerThread != null && _consumerThread.IsAlive)
                        {
                            // Capped at five seconds, longer than RestartQueue's two. A thread
                            // still running a task past that is left running.
                            _consumerThread.Join(TimeSpan.FromSeconds(5));
                        }

                        // 释放资源
                        _taskQueue?.Dispose();
                        _cancellationTokenSource?.Dispose();

                        NLogHelper.LogInfo(LogModuleType.Tracking, "TrackingPointManager已释放");
                    }
                    catch (Exception ex)
                    {
                        NLogHelper.LogError(LogModuleType.Tracking, "释放TrackingPointManager时发生异常", ex);
                    }
                }
            }

            // Set after the lock is released, and also when disposing is false.
            _disposed = true;
        }
    }
}
