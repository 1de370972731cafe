using Newtonsoft.Json;

namespace Brireria.Base.TrackingPoint.Models.Properties
{
    /// <summary>
    /// 下发属性
    /// </summary>
    public class PublishProperties : BaseTrackingProperties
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
        /// 节目名称
        /// </summary>
        [JsonProperty("program_name")]
        public string ProgramName { get; set; } = string.Empty;

        /// <summary>
        /// 节目MD5
        /// </summary>
        [JsonProperty("program_md5")]
        public string ProgramMd5 { get; set; } = string.Empty;

        /// <summary>
        /// 节目ID
        /// </summary>
        [JsonProperty("program_id")]
        public string ProgramId { get; set; } = string.Empty;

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
        /// 节目类型
        /// </summary>
        [JsonProperty("program_type")]
        public string ProgramType { get; set; } = string.Empty;
    }
}
