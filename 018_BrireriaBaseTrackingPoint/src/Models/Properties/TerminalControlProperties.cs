using Newtonsoft.Json;

namespace Brireria.Base.TrackingPoint.Models.Properties
{
    /// <summary>
    /// 终端控制属性
    /// </summary>
    public class TerminalControlProperties : BaseTrackingProperties
    {
        /// <summary>
        /// 页面名称
        /// </summary>
        [JsonProperty("page_name")]
        public string PageName { get; set; } = string.Empty;
        /// <summary>
        /// 终端类型
        /// </summary>
        [JsonProperty("terminal_type")]
        public string TerminalType { get; set; } = string.Empty;

        /// <summary>
        /// 终端型号
        /// </summary>
        [JsonProperty("model_id")]
        public string ModelId { get; set; } = string.Empty;

        /// <summary>
        /// SN变量
        /// </summary>
        [JsonProperty("sn_var")]
        public string SnVar { get; set; } = string.Empty;

        /// <summary>
        /// 结果变量
        /// </summary>
        [JsonProperty("result_var")]
        public string ResultVar { get; set; } = string.Empty;

        /// <summary>
        /// 原因变量
        /// </summary>
        [JsonProperty("reason_var")]
        public string ReasonVar { get; set; } = string.Empty;

        /// <summary>
        /// 节点
        /// </summary>
        [JsonProperty("node_var")]
        public string NodeVar { get; set; } = string.Empty;

        /// <summary>
        /// 用户名
        /// </summary>
        [JsonProperty("username_var")]
        public string UsernameVar { get; set; } = string.Empty;

        /// <summary>
        /// 控制类型
        /// </summary>
        [JsonProperty("value")]
        public string Value { get; set; } = string.Empty;
    }
}
