using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Brireria.Core.Device.Model.Upgrade;

namespace Brireria.Core.Device.Program.Model
{
    /// <summary>
    /// Values skip 2, and All is -1, so a check such as value &gt;= 0 excludes only All.
    /// </summary>
    public enum ProgramSource
    {
        /// <summary>
        /// 全部
        /// </summary>
        All = -1,
        /// <summary>
        /// (终端本地导入)
        /// </summary>
        Local = 0,
        /// <summary>
        /// (云端下发)
        /// </summary>
        Cloud = 1,
        /// <summary>
        /// (即时紧急插播)
        /// </summary>
        InsertPlay = 3,
        /// <summary>
        /// (U盘导入)
        /// </summary>
        UDisk = 4,
        /// <summary>
        /// (APP)
        /// </summary>
        App = 5,
        /// <summary>
        /// (TU)
        /// </summary>
        TU= 6,
        /// <summary>
        /// (系统方案)
        /// </summary>
        System = 7
    }

    /// <summary>
    /// 查询节目列表的类型
    /// 全部/定时/插播节目
    /// </summary>
    public enum DeviceProgramType
    {
        /// <summary>
        /// Lowercase member names; if they are sent as strings, renaming them changes the query
        /// value.
        /// </summary>
        all,
        program,
        schedule,
        /// <summary>
        /// partialUpdate goes beyond the three kinds the summary names.
        /// </summary>
        partialUpdate,
        /// <summary>
        /// 图片（断网图片等）列表
        /// </summary>
        Image,
        /// <summary>
        /// 教育屏截图节目
        /// </summary>
        EduScreenSnapshot
    }
}
