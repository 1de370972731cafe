using Brireria.Base.DB.DAL.DBModels;
using System;
using System.ComponentModel.DataAnnotations;

namespace Brireria.Core.Program.Models.Entity
{
    /// <summary>
    /// 插播节目
    /// </summary>
    [Serializable]
    public class InsertPlayEntity : DBBaseEntity
    {
        /// <summary>
        /// uuid
        /// </summary>
        [Key]
        public string Uuid { get; set; }

        /// <summary>
        /// 图片节目单ID 1 普通节目 2 H5节目
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 节目单uuid
        /// </summary>
        public string PlaylistUuid { get; set; } = string.Empty;

        /// <summary>
        /// 播放计划名称
        /// </summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// 持续时长;单位：天_小时_分钟_秒
        /// </summary>
        public long Duration { get; set; } = 10;

        /// <summary>
        /// 间隔时长;单位：天_小时_分钟_秒
        /// </summary>
        public long Interval { get; set; } = 30;

        /// <summary>
        /// 开始时间
        /// </summary>
        public string StartTime { get; set; } = string.Empty;

        /// <summary>
        /// 秒 分 时  每月/周几 月 年 如： 59  59  23  L 12？ 2021
        /// </summary>
        public string Cron { get; set; } = string.Empty;

        /// <summary>
        /// 结束时间
        /// </summary>
        public string EndTime { get; set; } = string.Empty;

        /// <summary>
        /// 是否全天播放
        /// </summary>
        public int IsAllDay { get; set; } = 1;

        /// <summary>
        /// 是否长期有效
        /// </summary>
        public int IsPermanentlyValid { get; set; } = 1;

        /// <summary>
        /// Uuid has no initializer, so every new object gets a fresh GUID here. Duration defaults
        /// to 10 and Interval to 30, in the units named on those properties. IsAllDay and
        /// IsPermanentlyValid are int flags that default to 1.
        /// </summary>
        public InsertPlayEntity()
        {
            if (this.Uuid == null)
            {
                this.Uuid = System.Guid.NewGuid().ToString();
            }
        }
    }
}
