using Newtonsoft.Json;

namespace Brireria.Base.TrackingPoint.Models.Properties
{
    /// <summary>
    /// 设置属性
    /// </summary>
    public class SettingsProperties : BaseTrackingProperties
    {

        /// <summary>
        /// 设置时间
        /// </summary>
        [JsonProperty("value")]
        public string Value { get; set; } = string.Empty;
    }
}
