using Newtonsoft.Json;

namespace Brireria.Core.Device.Model.Upgrade
{
    /// <summary>
    /// 发送Ota 升级 请求结果
    /// </summary>
    public class SendOtaUpgradeResult
    {
        /// <summary>
        /// 代码
        /// </summary>
        [JsonProperty("code")]
        public int Code { get; set; }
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
    }
}
