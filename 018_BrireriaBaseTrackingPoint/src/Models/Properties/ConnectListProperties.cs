using Newtonsoft.Json;

namespace Brireria.Base.TrackingPoint.Models.Properties
{
    /// <summary>
    /// 连接列表属性
    /// </summary>
    public class ConnectListProperties : BaseTrackingProperties
    {
        /// <summary>
        /// IP地址列表
        /// </summary>
        [JsonProperty("sn_var")]
        public string SnVar { get; set; } = string.Empty;

        /// <summary>
        /// IP地址列表-是我的设备
        /// </summary>
        [JsonProperty("value")]
        public string Value { get; set; } = string.Empty;
    }
}
