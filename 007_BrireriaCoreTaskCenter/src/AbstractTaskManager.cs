/*
 * Manages a queue of background tasks. AddTask stores each task in the shared observable list, the
 * database and a blocking queue. A consumer loop, started by the constructor, takes tasks in queue
 * order and allows at most five to run at once and one at a time per device serial number. It then
 * hands each task to the executor registered for its type. The executor reports through a
 * callback, and a Completed or Failed report frees both limits, updates the UI and database, and,
 * for batched schedule publishing, sends a tracking event. Each status change also recomputes an
 * averaged progress for the newest batch of tasks with the same name.
 */
using Base.MessageCenter;
using Brireria.Base.Log;
using Brireria.Base.TrackingPoint;
using Brireria.Base.TrackingPoint.Helper;
using Brireria.Base.TrackingPoint.Models.Enums;
using Brireria.Core.TaskCenter.Models.Entity;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Brireria.Base.Utils.Helper;
using TaskStatus = System.Threading.Tasks.TaskStatus;

namespace Brireria.Core.TaskCenter
{
    /// <summary>
    /// 任务状态变更事件参数
    /// </summary>
    public class TaskStatusChangedEventArgs : EventArgs
    {
        public string TaskName { get; }
        public CustomTaskStatus NewStatus { get; }

        public TaskStatusChangedEventArgs(string taskName, CustomTaskStatus newStatus)
        {
            TaskName = taskName;
            NewStatus = newStatus;
        }
    }

    /// <summary>
    /// Aggregated progress for the newest batch of tasks sharing a name: TotalProgress is the
    /// truncated average with finished tasks counted as 100, and CompletedCount is how many of
    /// TaskCount are Completed or Failed.
    /// </summary>
    public class TaskGroupProgressInfo
    {
        public string TaskName { get; set; } = string.Empty;
        public int TotalProgress { get; set; }
        public int TaskCount { get; set; }
        public int CompletedCount { get; set; }
    }

    public abstract class AbstractTaskManager
    {
        /// <summary>
        /// Guards _allTasks and every database call. Monitor locks are reentrant, so RetryTask can
        /// call RemoveTask and AddTask while it already holds this lock.
        /// </summary>
        protected readonly object lockObj = new object();
        /// <summary>
        /// Initial count of _semaphore, so at most five tasks hold a global slot at once.
        /// </summary>
        protected readonly int _maxConcurrentTasks = 5; // 最大并发任务数

        protected readonly ObservableCollection<TaskMetadata> _allTasks =
            new ObservableCollection<TaskMetadata>(); // 任务列表
        // 任务队列
        protected readonly BlockingCollection<TaskMetadata> _taskQueue = new BlockingCollection<TaskMetadata>();
        // 用于设备间的并发控制
        protected readonly ConcurrentDictionary<string, SemaphoreSlim> _deviceSemaphores =
            new ConcurrentDictionary<string, SemaphoreSlim>();

        // 转码并发限制
        private readonly SemaphoreSlim _transcodingSemaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// One executor per task type, filled by AddTaskExecutor. A task whose type has no entry
        /// fails in ExecuteTaskAsync.
        /// </summary>
        protected readonly Dictionary<TaskType, ITaskExecutor> _executors = new Dictionary<TaskType, ITaskExecutor>();

        protected readonly TaskCenterDB _taskCenterDB = new TaskCenterDB();
        /// <summary>
        /// Shared slot counter created in the constructor. Each dequeued task takes one slot, and
        /// the final-status callback or an exception path gives it back.
        /// </summary>
        protected readonly SemaphoreSlim _semaphore;

        // 记录各任务组最后发布的进度值，用于进度变化阈值判断
        private readonly ConcurrentDictionary<string, int> _taskGroupLastProgress = new ConcurrentDictionary<string, int>();

        // 用于批量发布排期的结果判断（记录已触发的批量任务，避免重复触发）
        private readonly ConcurrentDictionary<string, bool> _batchPublishScheduleTracked = new ConcurrentDictionary<string, bool>();

        // 任务状态变更事件
        public event EventHandler<TaskStatusChangedEventArgs> TaskStatusChanged;

        // 配置文件相关
        private const string ConfigKey_TaskCenterTip = "TaskCenter_Tip";

        /// <summary>
        /// Loads saved tasks first and then starts the consumer loop. LoadTasksFromDatabase is
        /// virtual and runs before any derived constructor body.
        /// </summary>
        protected AbstractTaskManager()
        {
            // 初始化信号量
            _semaphore = new SemaphoreSlim(_maxConcurrentTasks);

            // 启动时从数据库加载任务
            LoadTasksFromDatabase();
           
            // The loop runs on a thread-pool thread for the manager's whole life, and the returned
            // task is not observed.
            Task.Run(() => ProcessTasks());
        }

        // 任务状态处理
        private async Task ProcessTasks()
        {
            // GetConsumingEnumerable blocks while the queue is empty and ends only after
            // CompleteAdding in Shutdown, so tasks are started in the order AddTask queued them.
            foreach (var task in _taskQueue.GetConsumingEnumerable())
            {
                // A task cancelled while queued is already Failed: it is skipped.
                if (task.TaskStatus == CustomTaskStatus.Failed)
                    continue;

                // Each device serial number gets one semaphore with a single permit, created on
                // first use and kept afterwards, so two tasks for the same device never run their
                // executors at the same time.
                var deviceSemaphore =
                    _deviceSemaphores.GetOrAdd(task.DeviceSn, _ => new SemaphoreSlim(1, 1)); // 获取设备的信号量

                // The task shows Pending with 0 progress while it waits for a free global slot.
                UpdateTaskStatusProgressToUI(task, CustomTaskStatus.Pending, 0);
                // Waiting here holds up the whole loop: while all five slots are taken, no later
                // task is dequeued, even one for an idle device.
                await _semaphore.WaitAsync(); // 等待并发控制信号量

                // A task cancelled while it waited for a slot gives the slot back and is skipped.
                if (task.TaskStatus == CustomTaskStatus.Failed)
                {
                    _semaphore.Release();
                    continue;
                }
                
                // The task shows Running once it has a global slot, although ExecuteTaskAsync may
                // still be waiting for its device permit.
                UpdateTaskStatusProgressToUI(task, CustomTaskStatus.Running, 0);
                // 处理任务
                _ = Task.Run(() => ExecuteTaskAsync(task, deviceSemaphore)); // 异步执行任务
            }
        }

        /// <summary>
        /// 执行任务的核心逻辑
        /// </summary>
        protected virtual async Task ExecuteTaskAsync(TaskMetadata task, SemaphoreSlim deviceSemaphore)
        {
            // Runs with a global slot already held. The slot and the device permit must each be
            // released once, either by the callback's final branch or by the catch block.
            try
            {
                await deviceSemaphore.WaitAsync();

                // A task cancelled while it waited for its device gives both back and is skipped.
                if (task.TaskStatus == CustomTaskStatus.Failed)
                {
                    _semaphore.Release();
                    deviceSemaphore.Release();
                    return;
                }
                
                // IsExecuting makes CancelTask cancel through the token instead of marking the
                // task Failed itself.
                task.IsExecuting = true;
               

                if (_executors.TryGetValue(task.TaskType, out var executor))
                {
                    // The call is not awaited, so this method returns once the executor has
                    // started. The callback may run many times with intermediate progress, and a
                    // Completed or Failed report finishes the task.
                    executor.ExecuteAsync(task, (updateInfo) =>
                    {
                        var (taskStatus, progress, failedReason) = updateInfo;
                        if (taskStatus == CustomTaskStatus.Completed || taskStatus == CustomTaskStatus.Failed)
                        {
                            NLogHelper.LogDebug($"任务{task.TaskId}完成，任务状态{taskStatus}，任务进度{progress}，失败原因{failedReason}");
                            UpdateTaskStatusProgressToUI(task, taskStatus, progress, failedReason);
                            
                            // 检查是否已无进行中的任务，如果是则触发批量结果判断
                             if (task.TaskType == TaskType.PublishSchedule && !string.IsNullOrEmpty(task.BatchId))
                             {
                                 // Each finishing schedule-publishing task with a batch id
                                 // triggers the batch check. The check itself waits until every
                                 // task of that batch is finished.
                                 CheckBatchPublishScheduleResult(task.BatchId, task.TaskName);
                             }

                            // Listeners receive true for Completed and false for Failed.
                            var result = taskStatus == CustomTaskStatus.Completed;
                            PublishMessage("TaskCenterTipMessage", result);
                            
                            task.IsExecuting = false;
                            // Released after the status, database write and messages, so the next
                            // queued task gets this slot only once this task's final state is
                            // stored.
                            _semaphore.Release(); 
                            deviceSemaphore.Release();
                            NLogHelper.LogDebug($"任务{task.TaskId}完成，任务状态{taskStatus}，任务进度{progress} clean end");
                        }
                        else
                        {
                            NLogHelper.LogDebug($"任务{task.TaskId}进行中，任务状态{taskStatus}，任务进度{progress}");
                            UpdateTaskStatusProgressToUI(task, taskStatus, progress, failedReason);
                        }
                    });
                }
                else
                {
                    // Thrown inside the try so that the catch below marks the task Failed and
                    // releases the slot and device permit it holds.
                    throw new InvalidOperationException($"No executor found for task type {task.TaskType}");
                }
            }
            catch (Exception e)
            {
                // Also reached when ExecuteAsync throws synchronously. Progress is reset to 0.
                NLogHelper.LogError("任务 " + task.TaskId + " 执行失败-捕获异常", e);
                UpdateTaskStatusProgressToUI(task, CustomTaskStatus.Failed, 0);
                PublishMessage("TaskCenterTipMessage", false);
                
                task.IsExecuting = false;
                _semaphore.Release(); // 释放并发控制信号量
                deviceSemaphore.Release(); // 释放设备信号量
            }
        }

        /// <summary>
        /// 检查发布排期任务的批量结果
        /// </summary>
        /// <param name="batchId">批量ID</param>
        private void CheckBatchPublishScheduleResult(string batchId, string taskName)
        {
            // 已 track 过的 batchId_taskName 组合，跳过
            string trackKey = batchId + "_" + taskName;
            // Checked once without the lock and again inside it, so two tasks of one batch
            // finishing together cannot both send the batch event.
            if (_batchPublishScheduleTracked.ContainsKey(trackKey))
                return;

            lock (lockObj)
            {
                if (_batchPublishScheduleTracked.ContainsKey(trackKey))
                    return;

                // A batch is the set of schedule-publishing tasks whose batch id and task name
                // both match, which is the same pair the tracking key combines.
                List<TaskMetadata> batchTasks = _allTasks.Where(t => t.TaskType == TaskType.PublishSchedule && t.BatchId == batchId && t.TaskName == taskName).ToList();
                if (batchTasks.Count == 0)
                    return;

                // The terminal type is always reported as Android.
                string terminalType = OperationTypeConverter.ToTerminalTypeString(TerminalType.Android);
                string failureReason = string.Empty;

                // 单个发布排期场景：直接取唯一任务结果
                // 已取消的任务状态：Failed，失败原因：取消发布
                if (batchTasks.Count == 1)
                {
                    // With a single task, the event is sent once it is finished, and the tracking
                    // key is not recorded.
                    var singleTask = batchTasks.First();
                    if (singleTask.TaskStatus == CustomTaskStatus.Completed || singleTask.TaskStatus == CustomTaskStatus.Failed)
                    {
                        bool isSuccess = singleTask.TaskStatus == CustomTaskStatus.Completed;
                        // A success reports an empty reason, and a null failure reason also
                        // becomes empty.
                        failureReason = isSuccess ? string.Empty : (singleTask.TaskFailedReason ?? string.Empty);
                        // 统一发送超级程序埋点 - 发布排期（单个设备）
                        TrackingPointManager.Instance.TryTrackSuperProgram(
                            SuperProgramOperationType.PublishSchedule,
                            () => TrackingPointBuilder.BuildPublishScheduleProperties(
                                terminalType: terminalType,
                                sn: singleTask.DeviceSn,
                                programName: taskName,
                                success: isSuccess,
                                reason: failureReason));

                        NLogHelper.LogDebug($"单个发布排期埋点，batchId={batchId}, taskName={taskName}, finalResult={isSuccess}");
                    }

                    return;
                }

                // 批量发布排期场景：检查是否全部完成
                bool allFinished = batchTasks.All(t => t.TaskStatus == CustomTaskStatus.Completed || t.TaskStatus == CustomTaskStatus.Failed);
                // Returns until every task of the batch is Completed or Failed, so the event waits
                // for the last task to finish.
                if (!allFinished)
                    return;

                // 判断最终结果：全部成功则为 true，有任何失败则为 false
                bool hasSuccess = batchTasks.All(t => t.TaskStatus == CustomTaskStatus.Completed);
                bool hasFailure = batchTasks.Any(t => t.TaskStatus == CustomTaskStatus.Failed);
                // finalResult is true only when every task Completed. For example, two Completed
                // tasks and one Failed with reason "timeout" give false with reason "timeout".
                // Distinct reasons are joined with "; ".
                bool finalResult = hasSuccess && !hasFailure;

                // 构建设备 SN 列表（逗号分隔）
                List<string> deviceSnList = batchTasks.Select(t => t.DeviceSn).Where(sn => !string.IsNullOrEmpty(sn)).Distinct().ToList();

                // 构建失败原因汇总
                if (hasFailure)
                {
                    List<string> failureReasons = batchTasks
                        .Where(t => t.TaskStatus == CustomTaskStatus.Failed)
                        .Where(t => !string.IsNullOrEmpty(t.TaskFailedReason))
                        .Select(t => t.TaskFailedReason)
                        .Distinct()
                        .ToList();
                    failureReason = string.Join("; ", failureReasons);
                }

                // 生成埋点并发送
                TrackingPointManager.Instance.TryTrackSuperProgram(
                    SuperProgramOperationType.BatchPublishSchedule,
                    () => TrackingPointBuilder.BuildBatchPublishScheduleProperties(
                        terminalType: terminalType,
                        sn: string.Join(",", deviceSnList),
                        programName: taskName,
                        success: finalResult,
                        reason: failureReason));
                // Recorded after the event is sent, so later calls for the same batch and name
                // return at the first check.
                _batchPublishScheduleTracked.TryAdd(trackKey, true);

                NLogHelper.LogDebug($"批量发布排期结果判断完成，batchId={batchId}, taskName={taskName}, finalResult={finalResult}, taskCount={batchTasks.Count}");
            }
        }

        /// <summary>
        /// Posts to the shared message center at DataBind priority. Overrides can change the key.
        /// </summary>
        protected virtual void PublishMessage(string argsKey, object isSuccess)
        {
            MessageCenter.Instance.Publish(this,
                new MessageEventArgs(argsKey, isSuccess),
                DispatcherPriority.DataBind);
        }

        /// <summary>
        /// 关闭
        /// </summary>
        public void Shutdown()
        {
            // CompleteAdding lets the consumer loop end once the queue is drained, and later
            // AddTask calls throw.
            _taskQueue.CompleteAdding(); // 完成队列
            _taskQueue.Dispose(); // 释放资源
        }

        /// <summary>
        /// 添加任务
        /// </summary>
        /// <param name="task">任务实体</param>
        public bool AddTask(CustomTask task)
        {
            // Status is set to Pending with 0 progress before the metadata is built, so the list,
            // queue and database record all start that way. Adding under lockObj keeps list order
            // and queue order the same.
            lock (lockObj)
            {
                task.UpdateStatusProgress(CustomTaskStatus.Pending, 0);
                var taskMetadata = new TaskMetadata(task); // 创建任务
                _allTasks.Add(taskMetadata);
                _taskQueue.Add(taskMetadata); // 添加任务到队列
                
                // 数据库操作：将任务保存到数据库
                 _taskCenterDB.AddTask(task);
                
                NLogHelper.LogDebug($"任务 {task.TaskId} 已经添加到队列");

                // Always returns true. Failures surface as exceptions instead.
                return true;
            }
        }

        /// <summary>
        /// 移除任务
        /// </summary>
        /// <param name="task">任务实体</param>
        public bool RemoveTask(TaskMetadata task)
        {
            lock (lockObj)
            {
                // Removes only the database record and the list entry. A task still queued or
                // running is not cancelled or dequeued.
                _taskCenterDB.DeleteTask(task);

                _allTasks.Remove(task);

                return true;
            }
        }

        /// <summary>
        /// 从数据库加载任务列表
        /// </summary>
        protected virtual void LoadTasksFromDatabase()
        {
            // Runs from the constructor before the consumer loop starts. A false result from the
            // database update is only logged, and loading continues.
            lock (lockObj)
            {
                _allTasks.Clear();
                var hasNonCompletedTasks = false;
                var ret = _taskCenterDB.UpdateNonCompletedTasksToFailed(ref hasNonCompletedTasks);
                if (ret == false)
                {
                    NLogHelper.LogError($"UpdateNonCompletedTasksToFailed Failed");
                }

                // The flag is filled through ref by the database call, and when it is set, the
                // unread-failed tip is saved.
                if (hasNonCompletedTasks)
                {
                    SaveTaskCenterTipConfig(TaskCenterTipType.UnRead_Failed);
                }

                // Download tasks are left out here. DownloadTaskManager loads only those, so each
                // record is loaded by one manager.
                var entityTasks = _taskCenterDB.QueryTaskLists(r => r.TaskType != TaskType.Download);
                if (entityTasks is not null)
                {
                    foreach (var task in entityTasks)
                    {
                        var model = new TaskMetadata(task);
                        _allTasks.Add(model);
                    }
                }
            }
        }

        /// <summary>
        /// 取消任务
        /// </summary>
        /// <param name="task">任务实体</param>
        public void CancelTask(TaskMetadata task)
        {
            lock (lockObj)
            {
                // A running task is stopped through its cancellation token, and its executor is
                // expected to report the final status. A task that has not started is marked
                // Failed right away, and the queue skips it when its turn comes.
                if (task.IsExecuting)
                {
                    // 正在执行中
                    task.CtsCancel();
                }
                else
                {
                    // Current progress is kept. The reason comes from the resource dictionary and
                    // is null when the key is missing.
                    UpdateTaskStatusProgressToUI(task, CustomTaskStatus.Failed, task.Progress, 
                        ResourceDictionaryManager.GetResource("TaskCenter_Failed_PublishCancel")?.ToString());
                }
            }
        }

        /// <summary>
        /// 重试任务
        /// </summary>
        /// <param name="task">任务数据</param>
        public void RetryTask(TaskMetadata task)
        {
            lock (lockObj)
            {
                // The old cancellation source is disposed before the task is re-created.
                task.CtsDispose();
                
                // 1. 根据任务ID从数据库中查询任务详细信息
                var taskDetail = _taskCenterDB.QueryTaskByGuid(task.TaskId);
                // An unknown id ends the retry with only a log entry, and the task stays in the
                // list unchanged.
                if (taskDetail is null)
                {
                    NLogHelper.LogError($"任务 {task.TaskId} 详细信息查询失败");
                    return;
                }
                
                // 修改任务时间为当前时间
                taskDetail.TaskTime = DateTime.Now;
                
                // 2. 在列表删除这条任务
                RemoveTask(task);
                
                // 通知刷新任务列表
                global::Base.MessageCenter.MessageCenter.Instance.Publish(this,
                    new global::Base.MessageCenter.MessageEventArgs("TaskCenterRetryMessage", true),
                    DispatcherPriority.DataBind);
                
                // 3. 把任务详细信息添加到列表，重新开始执行
                AddTask(taskDetail);
                
                // By this point the old entry and record are gone and AddTask has inserted a fresh
                // record, queued it as Pending and listed it. Because its TaskTime is now the
                // newest, its batch becomes the most recent for group progress.
                NLogHelper.LogDebug($"任务 {taskDetail.TaskId} 已经添加到队列");
            }
        }

        /// <summary>
        /// 保存任务中心提示配置
        /// </summary>
        protected virtual void SaveTaskCenterTipConfig(TaskCenterTipType tipType)
        {
            // Stores the tip type by its enum name under TaskCenter_Tip in the shared preference
            // file.
            SharePreference.GetInstance("EvtavoSharePreference.json").SetValue(ConfigKey_TaskCenterTip, tipType.ToString());
        }

        /// <summary>
        /// 获取任务列表
        /// </summary>
        /// <returns>任务列表</returns>
        public virtual ObservableCollection<TaskMetadata> GetAllTasks()
        {
            lock (lockObj)
            {
                // Returns the live collection, not a copy. The lock covers only reading the
                // reference, so callers iterating it are not under lockObj and see later changes.
                return _allTasks;
            }
        }
        
        /// <summary>
        /// 更新任务状态和进度到UI线程
        /// </summary>
        /// <param name="task">任务实体</param>
        /// <param name="taskStatus">任务状态</param>
        /// <param name="progress">任务进度</param>
        public void UpdateTaskStatusProgressToUI(TaskMetadata task, CustomTaskStatus taskStatus, int progress, string failedReason = "")
        {
            // The in-memory update, both notifications and the group progress run through the UI
            // dispatcher because the list is observable. The database write below runs on the
            // calling thread under lockObj.
            TaskAsyncHelper.ToUiDispatcher(() =>
            {
                task.UpdateStatusProgress(taskStatus, progress, failedReason);
                PublishMessage("TaskCenter_TaskStatusChanged", task);
                TaskStatusChanged?.Invoke(this, new TaskStatusChangedEventArgs(task.TaskName, taskStatus));
                
                // 计算并发布任务组聚合进度
                CalculateAndPublishTaskGroupProgress(task.TaskName);
            });
                
            // 数据库操作：更新任务状态和进度到数据库
            lock (lockObj)
            {
                _taskCenterDB.ModifyTask(task);
            }
        }

        private void CalculateAndPublishTaskGroupProgress(string taskName)
        {
            if (string.IsNullOrEmpty(taskName))
                return;

            // 获取该任务组的所有任务
            List<TaskMetadata> taskGroup;
            lock (lockObj)
            {
                // A snapshot taken under the lock, so later list changes do not affect this
                // calculation.
                taskGroup = _allTasks.Where(t => t.TaskName == taskName).ToList();
            }

            if (taskGroup.Count == 0)
                return;
            
            // 确定共同批次（视为一组）
            var batchTasks = GetRecentBatchTasks(taskGroup);
            if (batchTasks.Count == 0)
                return;

            // 计算平均进度（允许小数）
            int totalProgress = (int)batchTasks.Average(t => 
                t.TaskStatus == CustomTaskStatus.Failed || t.TaskStatus == CustomTaskStatus.Completed
                    ? 100
                    : t.Progress);
            
            // 计算已完成数量（failed 和 completed 都算完成）
            var completedCount = batchTasks.Count(t => t.TaskStatus == CustomTaskStatus.Failed || t.TaskStatus == CustomTaskStatus.Completed);
            if (totalProgress >= 100)
            {
                // Once the average reaches 100, every task in the batch is reported as completed.
                completedCount = batchTasks.Count;
            }

            // 获取上次发布的进度值
            int lastPublishedProgress = _taskGroupLastProgress.GetOrAdd(taskName, -1);

            // 进度变化阈值判断：无变化或变化不足1则返回
            if (Math.Abs(totalProgress - lastPublishedProgress) >= 1)
            {
                // 更新记录的进度值
                _taskGroupLastProgress.AddOrUpdate(taskName, totalProgress, (key, oldValue) => totalProgress);
                
                // 创建进度信息对象
                var progressInfo = new TaskGroupProgressInfo
                {
                    TaskName = taskName,
                    TotalProgress = totalProgress,
                    TaskCount = batchTasks.Count,
                    CompletedCount = completedCount
                };
                
                // 发布任务组聚合进度消息到UI线程（传递结构化对象）
                TaskAsyncHelper.ToUiDispatcher(() =>
                {
                    // Runs through the UI dispatcher like the per-task status messages.
                    PublishMessage("TaskCenter_TaskGroupProgressChanged", progressInfo);
                });
            }
        }

        /// <summary>
        /// 获取最近的任务批次
        /// </summary>
        /// <param name="allTasks">同名任务列表</param>
        /// <returns>最近批次的任务列表</returns>
        private List<TaskMetadata> GetRecentBatchTasks(List<TaskMetadata> allTasks)
        {
            if (allTasks.Count == 0)
                return new List<TaskMetadata>();

            // 按批次ID分组（批次ID为空视为一批）
            var batchGroups = allTasks.GroupBy(t => string.IsNullOrEmpty(t.BatchId) ? string.Empty : t.BatchId).ToList();
            if (batchGroups.Count == 0)
                return new List<TaskMetadata>();

            var latestBatch = batchGroups
                .Select(g => new
                {
                    Tasks = g.ToList(),
                    MaxTaskTime = g.Max(t => t.TaskTime)
                })
                .OrderByDescending(b => b.MaxTaskTime)
                .First();

            return latestBatch.Tasks;
        }

        /// <summary>
        /// For a plain CustomTask, this updates its fields and the database on the caller's thread,
        /// with no UI dispatch, messages or group progress.
        /// </summary>
        public void UpdateTaskStatusProgress(CustomTask task, CustomTaskStatus taskStatus, int progress, string failedReason = "")
        {
            task.UpdateStatusProgress(taskStatus, progress, failedReason);
            lock (lockObj)
            {
                _taskCenterDB.ModifyTask(task);
            }
        }

        public void WaitForTranscodingAsync(CancellationToken cancellationToken)
        {
            // Blocks the calling thread and allows one transcoding at a time. A cancelled token
            // throws OperationCanceledException, and each successful wait must be paired with
            // ReleaseTranscoding.
            _transcodingSemaphore.Wait(cancellationToken);
        }

        public void ReleaseTranscoding()
        {
            _transcodingSemaphore.Release();
        }

        public void AddTaskExecutor(TaskType taskType, ITaskExecutor executor)
        {
            // The first executor registered for a type is kept, and later ones are ignored without
            // error.
            if (_executors.ContainsKey(taskType))
            {
                return;
            }
            _executors.Add(taskType, executor);
        }
    }
}
