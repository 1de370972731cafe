using System;

namespace Brireria.Core.TaskCenter
{
    /// <summary>
    /// 任务模型
    /// </summary>
    public class CustomTask
    {
        /// <summary>
        /// 任务ID
        /// </summary>
        public string TaskId { get; set; }

        /// <summary>
        /// 任务类型
        /// </summary>
        public TaskType TaskType { get; set; }

        /// <summary>
        /// 任务内容（序列化后的任务参数）
        /// </summary>
        public string TaskContent { get; set; }

        /// <summary>
        /// 设备序列号
        /// </summary>
        public string DeviceSn { get; set; }

        /// <summary>
        /// 设备名称
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        /// 任务名称
        /// </summary>
        public string TaskName { get; set; }

        /// <summary>
        /// 任务时间
        /// </summary>
        public DateTime TaskTime { get; set; }

        /// <summary>
        /// 任务状态
        /// </summary>
        public CustomTaskStatus TaskStatus { get; set; }

        /// <summary>
        /// 失败原因
        /// </summary>
        public string TaskFailedReason { get; set; }

        /// <summary>
        /// 任务进度
        /// </summary>
        public int Progress { get; set; }

        /// <summary>
        /// 批次ID
        /// </summary>
        public string BatchId { get; set; }

        /// <summary>
        /// 更新任务状态和进度
        /// </summary>
        public virtual void UpdateStatusProgress(CustomTaskStatus taskStatus, int progress, string failedReason = "")
        {
            TaskStatus = taskStatus;
            Progress = progress;
            TaskFailedReason = failedReason;
        }
    }
}
