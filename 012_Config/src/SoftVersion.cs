/*
 * Models the version JSON: the version name and a string version code under their JSON keys, a
 * numeric code whose default equals the string default, and a customer code defaulting to zero.
 */
using Newtonsoft.Json;
using System;

namespace Config
{
    /// <summary>
    /// 软件的版本管理配置文件
    /// </summary>
    public class SoftVersion
    {

        /// <summary>
        /// 版本名称
        /// </summary>
        [JsonProperty("Version")]
        public string VersionName { get; set; } = @"V4.0.0.0101";

        [JsonProperty("VersionCode")]
        public string VersionCode { get; set; } = @"4000000101";
        public long VersionCodeInt { get; set; } = 4000000101;
        public long CTMCodeInt { get; set; }
    }
}
