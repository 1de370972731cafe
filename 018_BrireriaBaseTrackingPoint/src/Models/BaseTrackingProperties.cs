using Newtonsoft.Json;
using System.Collections.Generic;

namespace Brireria.Base.TrackingPoint.Models
{
    /// <summary>
    /// 埋点属性基类
    /// </summary>
    public class BaseTrackingProperties
    {
        /// <summary>
        /// 平台类型
        /// </summary>
        [JsonProperty("platform_type")]
        public string PlatformType { get; set; } = "PC软件";

        /// <summary>
        /// 应用名称
        /// </summary>
        [JsonProperty("app_name")]
        public string AppName { get; set; } = "TalleDex";

        /// <summary>
        /// 操作类型变量
        /// </summary>
        [JsonProperty("operation_type_var")]
        public string OperationTypeVar { get; set; } = string.Empty;

        /// <summary>
        /// MAC地址变量
        /// </summary>
        [JsonProperty("mac_var")]
        public List<string> MacVar { get; set; } = new List<string>();

        /// <summary>
        /// IP地址变量
        /// </summary>
        [JsonProperty("ip_var")]
        public string IpVar { get; set; } = string.Empty;

        /// <summary>
        /// 操作系统变量
        /// </summary>
        [JsonProperty("os_var")]
        public string OsVar { get; set; } = string.Empty;

        /// <summary>
        /// 应用版本号
        /// </summary>
        [JsonProperty("express_version_code")]
        public string ExpressVersionCode { get; set; } = string.Empty;

        /// <summary>
        /// 应用工作模式
        /// </summary>
        [JsonProperty("express_work_mode")]
        public string ExpressWorkMode { get; set; } = string.Empty;

        /// <summary>
        /// 是否是演示模式
        /// </summary>
        [JsonProperty("is_demo_var")]
        public string IsDemoVar { get; set; } = string.Empty;
    }
}
