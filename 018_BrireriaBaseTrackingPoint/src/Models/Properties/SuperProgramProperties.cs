using Newtonsoft.Json;

namespace Brireria.Base.TrackingPoint.Models.Properties
{
    /// <summary>
    /// 超级节目属性
    /// </summary>
    public class SuperProgramProperties : BaseTrackingProperties
    {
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
        /// 下发结果
        /// </summary>
        [JsonProperty("result_var")]
        public string ResultVar { get; set; } = string.Empty;

        /// <summary>
        /// 下发原因
        /// </summary>
        [JsonProperty("reason_var")]
        public string ReasonVar { get; set; } = string.Empty;

        /// <summary>
        /// 节目名称
        /// </summary>
        [JsonProperty("program_name")]
        public string ProgramName { get; set; } = string.Empty;

        /// <summary>
        /// 超级节目入参
        /// </summary>
        [JsonProperty("value")]
        public string Value { get; set; } = string.Empty;
    }
}
