using Newtonsoft.Json;

namespace Brireria.Core.Device.Model.Upgrade
{
    /// <summary>
    /// ota 升级状态
    /// </summary>
    public class OtaUpgradeState
    {
        /// <summary>
        /// 状态
        /// </summary>
        [JsonProperty("status")]
        public int Status { get; set; }
        /// <summary>
        /// 阶段
        /// </summary>
        [JsonProperty("stage")]
        public int Stage { get; set; }
        /// <summary>
        /// 进度
        /// </summary>
        [JsonProperty("progress")]
        public int Progress { get; set; }
        /// <summary>
        /// 升级方式
        /// </summary>
        [JsonProperty("updateType")]
        public string UpdateType { get; set; }
    }
}
