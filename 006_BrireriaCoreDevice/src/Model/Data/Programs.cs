using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using brireria.Core.Device.Model.Publish;
using System.Runtime.Serialization;
using System.Threading.Channels;

namespace Brireria.Core.Device.Model.Data
{
    /// <summary>
    /// 视频状态
    /// </summary>
    public enum NormalProgramStatus
    {
        /// <summary>
        /// 暂停
        /// </summary>
        PAUSE,
        /// <summary>
        /// 停止
        /// </summary>
        STOP,
        /// <summary>
        /// 正常
        /// </summary>
        NORMAL,
    }
    /// <summary>
    /// 插播方案触发方式:即时插播、定时插播、延时插播
    /// </summary>
    public enum SpotsType
    {
        /// <summary>
        /// EnumMember values take effect only with a converter that honours them, such as
        /// StringEnumConverter; no converter attribute is applied here.
        /// </summary>
        [EnumMember(Value = "immediately")]
        IMMEDIATELY = 0,
        /// <summary>
        /// IMMEDIATELY is pinned to 0, and later members count up, so TIMING is 1.
        /// </summary>
        [EnumMember(Value = "timing")]
        TIMING,
        /// <summary>
        /// DELAYED is 2 by implicit numbering; inserting a member before it shifts its number.
        /// </summary>
        [EnumMember(Value = "delayed")]
        DELAYED,
    }
}
