/*
 * Holds the metadata of an upgrade package as read with Newtonsoft. Properties with JsonProperty
 * map to the package JSON keys, while the JsonIgnore ones (content, path, MD5 and the derived
 * values) are left out of serialization and only set or computed in memory.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Brireria.UI.Device.Models.Upgrade
{
    /// <summary>
    /// VPlayer升级包信息
    /// </summary>
    public class PkgVersionInfoModel
    {
        /// <summary>
        /// 升级包版本
        /// </summary>
        [JsonProperty("version")] public string PkgVersion { get; set; } = string.Empty;

        /// <summary>
        /// 升级包总大小
        /// </summary>
        [JsonProperty("totalSize")] public long Size { get; set; }

        /// <summary>
        /// 升级包支持所有产品
        /// </summary>
        [JsonProperty("commonSupportedProducts")]
        public List<string> CommonSupportProducts { get; set; } = new List<string>();

        /// <summary>
        /// Joins the product names with "/", so ["A", "B", "C"] gives "A/B/C" and an empty list
        /// gives an empty string; because the separator is skipped while the text is still empty,
        /// ["", "B"] gives "B".
        /// </summary>
        [JsonIgnore]
        public string CommonSupportProductsStr
        {
            get
            {
                var supportProducts = string.Empty;
                CommonSupportProducts.ForEach(item =>
                {
                    if (supportProducts == string.Empty)
                    {
                        supportProducts += item;
                    }
                    else
                    {
                        supportProducts += "/" + item;
                    }
                });
                return supportProducts;
            }
        }

        /// <summary>
        /// 升级包内容
        /// </summary>
        [JsonProperty("packages")] public List<PackageModel> Package { get; set; } = new List<PackageModel>();

        /// <summary>
        /// 忽略的升级包描述信息
        /// </summary>
        [JsonIgnore] public string Content { get; set; } = string.Empty;

        /// <summary>
        /// 升级包路径
        /// </summary>
        [JsonIgnore] public string Path { get; set; } = string.Empty;

        /// <summary>
        /// 升级包MD5
        /// </summary>
        [JsonIgnore] public string Md5 { get; set; } = string.Empty;

        /// <summary>
        /// The Type value that marks an OS package; IsSystemPackage compares against it
        /// case-sensitively.
        /// </summary>
        [JsonIgnore] public const string OS = "OS";

        [JsonIgnore]
        public bool IsSystemPackage
        {
            get
            {
                // True as soon as any package's Type equals "OS" exactly, so "os" or an empty
                // package list gives false.
                foreach (var package in this.Package)
                {
                    if (package.Type == OS)
                    {
                        return true;
                    }
                }

                return false;
            }
        }
    }

    /// <summary>
    /// 升级包类型
    /// </summary>
    public class PackageModel
    {
        /// <summary>
        /// 升级包类型（OS、APP）
        /// </summary>
        [JsonProperty("type")] public string Type { get; set; } = string.Empty;
    }
}
