using System;
using Brireria.Core.Program.Model.Data;

namespace Brireria.UI.Schedule.Helper
{
    /// <summary>
    /// 排期页面之间共用的通知
    /// </summary>
    public static class ScheduleConst
    {
        /// <summary>
        /// 编辑区保存排期后通知排期列表（如文件大小变化）
        /// </summary>
        public static Action<ScheduleData> ScheduleDataChanged { get; set; }
    }
}
