using Newtonsoft.Json;

namespace Brireria.Base.TrackingPoint.Models.Properties
{
    /// <summary>
    /// 终端标签页点击属性
    /// </summary>
    public class DeviceTabClickProperties : BaseTrackingProperties
    {
        /// <summary>
        /// 页面名称
        /// </summary>
        [JsonProperty("page_name")]
        public string PageName { get; set; } = string.Empty;

        /// <summary>
        /// 设备SN变量
        /// </summary>
        [JsonProperty("sn_var")]
        public string SnVar { get; set; } = string.Empty;
    }
}
