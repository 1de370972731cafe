using Newtonsoft.Json;

namespace Brireria.Core.Device.Model.Upgrade
{
    /// <summary>
    /// ota 升级状态结果
    /// </summary>
    public class OtaUpgradeStateResult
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
        /// <summary>
        /// ota状态
        /// </summary>
        [JsonProperty("data")]
        public OtaUpgradeState OtaUpgradeState { get; set; }
    }
}
