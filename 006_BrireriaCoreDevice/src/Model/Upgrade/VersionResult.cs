using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace Brireria.Core.Device.Model.Upgrade
{
    /// <summary>
    /// 升级控制类
    /// </summary>
    public class VersionResult
    {
        /// <summary>
        /// 安装文件地址
        /// </summary>
        [JsonProperty("url")]
        public string? Url { get; set; }

        /// <summary>
        /// 版本号
        /// </summary>
        [JsonProperty("version")]
        public string? Version { get; set; }

        /// <summary>
        /// 安装文件大小
        /// </summary>
        [JsonProperty("size")]
        public int Size { get; set; }

        /// <summary>
        /// 下载包类型
        /// </summary>
        [JsonProperty("pkgType")]
        public string PkgType { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        [JsonProperty("description")]
        public string Description { get; set; }
    }
}
