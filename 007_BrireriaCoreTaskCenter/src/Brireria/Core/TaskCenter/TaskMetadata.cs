using System.ComponentModel;
using System.Threading;

namespace Brireria.Core.TaskCenter
{
    /// <summary>
    /// 任务列表中的任务：任务模型加上执行状态和取消令牌，状态变化会通知界面。
    /// The task content is not copied; executors read it from the database by TaskId.
    /// </summary>
    public class TaskMetadata : CustomTask, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 是否正在执行
        /// </summary>
        public bool IsExecuting { get; set; }

        /// <summary>
        /// 任务取消令牌
        /// </summary>
        public CancellationTokenSource Cts { get; } = new CancellationTokenSource();

        public TaskMetadata(CustomTask task)
        {
            TaskId = task.TaskId;
            TaskType = task.TaskType;
            DeviceSn = task.DeviceSn;
            DeviceName = task.DeviceName;
            TaskName = task.TaskName;
            TaskTime = task.TaskTime;
            TaskStatus = task.TaskStatus;
            TaskFailedReason = task.TaskFailedReason;
            Progress = task.Progress;
            BatchId = task.BatchId;
        }

        public override void UpdateStatusProgress(CustomTaskStatus taskStatus, int progress, string failedReason = "")
        {
            base.UpdateStatusProgress(taskStatus, progress, failedReason);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TaskStatus)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Progress)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TaskFailedReason)));
        }

        /// <summary>
        /// 取消任务
        /// </summary>
        public void CtsCancel()
        {
            Cts.Cancel();
        }

        /// <summary>
        /// 释放取消令牌
        /// </summary>
        public void CtsDispose()
        {
            Cts.Dispose();
        }
    }
}
