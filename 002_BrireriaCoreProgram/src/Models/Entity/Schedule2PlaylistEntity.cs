using Brireria.Base.DB.DAL.DBModels;
using System;
using System.ComponentModel.DataAnnotations;

namespace Brireria.Core.Program.Models.Entity
{
    /// <summary>
    /// Links a schedule to a playlist, together with the play constraints for that playlist. The
    /// Uuid key is empty by default and has to be assigned by the caller.
    /// </summary>
    [Serializable]
    public class Schedule2PlaylistEntity : DBBaseEntity
    {
        [Key]
        public string Uuid { get; set; } = string.Empty;
        /// <summary>
        /// 节目单uuid
        /// </summary>
        public string ScheduleUuid { get; set; } = string.Empty;

        /// <summary>
        /// 播放列表uuid
        /// </summary>
        public string PlaylistUuid { get; set; } = string.Empty;

        /// <summary>
        /// 播放计划名称
        /// </summary>
        public string ConstraintName { get; set; } = string.Empty;

        /// <summary>
        /// 最小播放时长;单位：秒
        /// </summary>
        public long ConstraintDuration { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public string ConstraintStartTime { get; set; } = string.Empty;

        /// <summary>
        /// 秒 分 时  每月/周几 月 年 如： 59  59  23  L 12？ 2021
        /// </summary>
        public string ConstraintCron { get; set; } = string.Empty;

        /// <summary>
        /// 结束时间
        /// </summary>
        public string ConstraintEndTime { get; set; } = string.Empty;

        /// <summary>
        /// 最大播放次数
        /// </summary>
        public int ConstraintRepeatCount { get; set; }


        /// <summary>
        /// 是否全天播放
        /// </summary>
        public int ConstraintIsCheckAllDay { get; set; }

        /// <summary>
        /// 播放优先级:0-9
        /// </summary>
        public int ConstraintPriority { get; set; }

        /// <summary>
        /// 播放规则
        /// </summary>
        public string ConstraintRules { get; set; } = string.Empty;

        /// <summary>
        /// 编辑tag-控制控制窗口只创建一次
        /// </summary>
        public int ConstraintEditTag { get; set; }
    }
}
