using Newtonsoft.Json;

namespace Brireria.Base.TrackingPoint.Models.Properties
{
    /// <summary>
    /// 快捷开启属性
    /// </summary>
    public class ExpressStartProperties : BaseTrackingProperties
    {
        /// <summary>
        /// 快捷开启时间（毫秒）（会自动设置）
        /// </summary>
        [JsonProperty("express_time")]
        public long? ExpressTime { get; set; }

        /// <summary>
        /// 快捷开启用户标识
        /// </summary>
        [JsonProperty("express_user_key")]
        public string ExpressUserKey { get; set; } = string.Empty;

        /// <summary>
        /// 快捷开启终端状态列表
        /// </summary>
        [JsonProperty("terminal_status_list_var")]
        public string TerminalStatusListVar { get; set; } = string.Empty;

        /// <summary>
        /// 快捷开启内置终端实际高度
        /// </summary>
        [JsonProperty("terminal_height_list_var")]
        public string TerminalHeightListVar { get; set; } = string.Empty;

        /// <summary>
        /// 快捷开启内置终端实际宽度
        /// </summary>
        [JsonProperty("terminal_width_list_var")]
        public string TerminalWidthListVar { get; set; } = string.Empty;

        /// <summary>
        /// 快捷开启方案入参
        /// </summary>
        [JsonProperty("express_preference_set")]
        public string ExpressPreferenceSet { get; set; } = string.Empty;

        /// <summary>
        /// 快捷开启方案是否为空
        /// </summary>
        [JsonProperty("value")]
        public string Value { get; set; } = string.Empty;
    }
}
