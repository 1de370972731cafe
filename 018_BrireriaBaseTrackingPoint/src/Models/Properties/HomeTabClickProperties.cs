using Newtonsoft.Json;

namespace Brireria.Base.TrackingPoint.Models.Properties
{
    /// <summary>
    /// 首页标签页点击属性
    /// </summary>
    public class HomeTabClickProperties : BaseTrackingProperties
    {
        /// <summary>
        /// 首页tab是否为自定义
        /// </summary>
        [JsonProperty("value")]
        public string Value { get; set; } = string.Empty;
    }
}
