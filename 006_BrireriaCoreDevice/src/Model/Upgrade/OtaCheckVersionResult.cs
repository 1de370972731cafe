using Newtonsoft.Json;

namespace Brireria.Core.Device.Model.Upgrade
{
    /// <summary>
    /// ota 检查版本结果
    /// </summary>
    public class OtaCheckVersionResult
    {
        /// <summary>
        /// 代码
        /// </summary>
        [JsonProperty("code")]
        public int Code { get; set; }
        /// <summary>
        /// 数据
        /// </summary>
        [JsonProperty("data")]
        public VersionResult? Data { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        [JsonProperty("des")]
        public string Des { get; set; }
        /// <summary>
        /// 消息
        /// </summary>
        [JsonProperty("msg")]
        public string Msg { get; set; }
        /// <summary>
        /// 消息
        /// </summary>
        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
