namespace Brireria.Core.TaskCenter
{
    /// <summary>
    /// 任务状态
    /// Completed and Failed are the only final states. The lower-case, upper-case and
    /// publish/download names below are other names the callers use for the same states, so
    /// an executor reporting CompletePublish or success ends the task like Completed.
    /// </summary>
    public enum CustomTaskStatus
    {
        /// <summary>
        /// 排队中
        /// </summary>
        Pending = 0,

        /// <summary>
        /// 执行中（下发到设备）
        /// </summary>
        TaskDistributionWaiting = 1,

        /// <summary>
        /// 等待转码
        /// </summary>
        TransCodeWaiting = 2,

        /// <summary>
        /// 转码中
        /// </summary>
        TransCoding = 3,

        /// <summary>
        /// 转码完成
        /// </summary>
        TaskTransCodeCompleted = 4,

        /// <summary>
        /// 失败
        /// </summary>
        Failed = 5,

        /// <summary>
        /// 完成
        /// </summary>
        Completed = 6,

        /// <summary>
        /// 取消中
        /// </summary>
        Cancelling = 7,

        /// <summary>
        /// 已创建
        /// </summary>
        CREATE = 8,

        /// <summary>
        /// 已暂停
        /// </summary>
        PAUSE = 9,

        PENDING = Pending,
        pending = Pending,

        Running = TaskDistributionWaiting,
        RUNNING = Running,
        Ongoing = Running,
        StartPublish = Running,
        preparing = Running,

        Starting = TransCodeWaiting,
        executing = TransCodeWaiting,
        StartConvertPublish = TransCodeWaiting,
        waiting = TransCodeWaiting,
        WAITTING = TransCodeWaiting,
        // A publish transcoding its videos: still running.
        video_transcoding = TransCodeWaiting,
        // A publish restarting from 0 before its upload: running, with no transcoding label.
        Retrying = Running,

        ConvertPublish = TransCoding,

        CompleteConvertPublish = TaskTransCodeCompleted,
        // A log download's download phase, after the terminal has packed the log (Running).
        Download = TaskTransCodeCompleted,
        running = Download,

        Error = Failed,
        ErrorPublish = Failed,
        FAIL = Failed,
        fail = Failed,
        TaskStatus_Failure = Failed,

        Succeeded = Completed,
        SUCCESS = Completed,
        success = Completed,
        CompletePublish = Completed,
        DetectedUpdate = Completed,
        TaskStatus_End = Completed
    }
}
