/*
 * Runs download tasks through the shared queue and five-slot limit of AbstractTaskManager as one
 * lazily created instance. It loads only Download records, stores its tip under its own key and
 * prefixes every message key with "DownLoad". Unlike the base class, execution takes no per-device
 * permit, so several downloads for one device can run at once within the slot limit.
 */
using Base.MessageCenter;
using Brireria.Base.Log;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Brireria.Core.TaskCenter.Models.Entity;
using Brireria.Base.Utils.Helper;

namespace Brireria.Core.TaskCenter
{
    public sealed class DownloadTaskManager : AbstractTaskManager
    {
        // 任务管理类单例
        private static DownloadTaskManager _instance;

        // 配置文件相关
        private const string ConfigKey_TaskCenterTip = "DownLoadTaskCenter_Tip";

        //获取单例
        public static DownloadTaskManager GetInstance()
        {
            // The instance is created on the first call. Its construction runs the base
            // constructor, which loads download records and starts the consumer loop.
            if (_instance is null)
            {
                _instance = new DownloadTaskManager();
            }

            return _instance;
        }

        /// <summary>
        /// Private, so GetInstance is the only way to create the instance.
        /// </summary>
        private DownloadTaskManager()
        {
        }

        /// <summary>
        /// Called from the base constructor, before this class's constructor body runs.
        /// </summary>
        protected override void LoadTasksFromDatabase()
        {
            lock (lockObj)
            {
                _allTasks.Clear();
                var hasNonCompletedTasks = false;
                // Uses the download-specific database call, and a false result is only logged.
                var ret = _taskCenterDB.UpdateDownLoadNonCompletedTasksToFailed(ref hasNonCompletedTasks);
                if (ret == false)
                {
                    NLogHelper.LogError($"UpdateNonCompletedTasksToFailed Failed");
                }

                if (hasNonCompletedTasks)
                {
                    SaveTaskCenterTipConfig(TaskCenterTipType.UnRead_Failed);
                }

                // Only Download records are loaded, the complement of what the base class loads.
                var entityTasks = _taskCenterDB.QueryTaskLists(r => r.TaskType == TaskType.Download);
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
        /// 保存任务中心提示配置
        /// </summary>
        protected override void SaveTaskCenterTipConfig(TaskCenterTipType tipType)
        {
            // The const key here hides the base one, so download tips are stored separately in the
            // same preference file.
            SharePreference.GetInstance("EvtavoSharePreference.json").SetValue(ConfigKey_TaskCenterTip, tipType.ToString());
        }

        /// <summary>
        /// Every key gets a "DownLoad" prefix, for example "TaskCenterTipMessage" becomes
        /// "DownLoadTaskCenterTipMessage". Messages sent by base methods go through this override
        /// too, so listeners of the base keys do not receive download messages.
        /// </summary>
        protected override void PublishMessage(string argsKey, object obj)
        {
            MessageCenter.Instance.Publish(this,
                new MessageEventArgs("DownLoad" + argsKey, obj),
                DispatcherPriority.DataBind);
        }
        
        /// <summary>
        /// Runs with only the global slot held. The base loop passes deviceSemaphore in, but it is
        /// neither awaited nor released here.
        /// </summary>
        protected override async Task ExecuteTaskAsync(TaskMetadata task, SemaphoreSlim deviceSemaphore)
        {
            try
            {
                task.IsExecuting = true;

                if (_executors.TryGetValue(task.TaskType, out var executor))
                {
                    executor.ExecuteAsync(task, (updateInfo) =>
                    {
                        var (taskStatus, progress, failedReason) = updateInfo;
                        if (taskStatus == CustomTaskStatus.Completed || taskStatus == CustomTaskStatus.Failed)
                        {
                            NLogHelper.LogDebug($"任务{task.TaskId}完成，任务状态{taskStatus}，任务进度{progress}，失败原因{failedReason}");
                            UpdateTaskStatusProgressToUI(task, taskStatus, progress, failedReason);

                            var result = taskStatus == CustomTaskStatus.Completed;
                            PublishMessage("TaskCenterTipMessage", result);
                            
                            task.IsExecuting = false;
                            // Only the global slot is released, matching the one permit the base
                            // loop took for this task.
                            _semaphore.Release(); // 释放并发控制信号量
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
                    throw new InvalidOperationException($"No executor found for task type {task.TaskType}");
                }
            }
            catch (Exception e)
            {
                // Any exception, including a missing executor, marks the task Failed at 0 progress
                // and returns its slot.
                NLogHelper.LogError("任务 " + task.TaskId + " 执行失败-捕获异常", e);
                UpdateTaskStatusProgressToUI(task, CustomTaskStatus.Failed, 0);
                PublishMessage("TaskCenterTipMessage", false);
                
                task.IsExecuting = false;
                _semaphore.Release(); // 释放并发控制信号量
            }
        }
    }
}
