using System;
using System.ComponentModel.DataAnnotations;
using Brireria.Base.DB.DAL.DBModels;

namespace Brireria.Core.TaskCenter.Models.Entity
{
    /// <summary>
    /// 任务中心数据库实体
    /// </summary>
    public class TaskCenterEntity : DBBaseEntity
    {
        /// <summary>
        /// 任务ID（主键）
        /// </summary>
        [Key]
        public string Uuid { get; set; }

        /// <summary>
        /// 任务类型
        /// </summary>
        public TaskType TaskType { get; set; }

        /// <summary>
        /// 任务内容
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
        /// 任务状态（CustomTaskStatus 的值）
        /// </summary>
        public int TaskStatus { get; set; }

        /// <summary>
        /// 失败原因
        /// </summary>
        public string TaskFailedReason { get; set; }

        /// <summary>
        /// 任务进度
        /// </summary>
        public int TaskProgress { get; set; }

        /// <summary>
        /// 批次ID
        /// </summary>
        public string BatchId { get; set; }
    }
}
