using Newtonsoft.Json;

namespace Brireria.Base.TrackingPoint.Models.Properties
{
    /// <summary>
    /// 节目管理属性
    /// </summary>
    public class ProgramManagementProperties : BaseTrackingProperties
    {
        /// <summary>
        /// 解决方案高度变量
        /// </summary>
        [JsonProperty("solution_height_var")]
        public int SolutionHeightVar { get; set; }

        /// <summary>
        /// 解决方案宽度变量
        /// </summary>
        [JsonProperty("solution_width_var")]
        public int SolutionWidthVar { get; set; }

        /// <summary>
        /// 终端类型
        /// </summary>
        [JsonProperty("terminal_type")]
        public string TerminalType { get; set; } = string.Empty;

        /// <summary>
        /// 设备型号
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
        /// 节目名称
        /// </summary>
        [JsonProperty("program_name")]
        public string ProgramName { get; set; } = string.Empty;

        /// <summary>
        /// 分辨率类型
        /// </summary>
        [JsonProperty("solution_size_type")]
        public string SolutionSizeType { get; set; } = "自定义";

        /// <summary>
        /// 保存或保存并设置为默认
        /// </summary>
        [JsonProperty("value")]
        public string Value { get; set; } = string.Empty;
    }
}
