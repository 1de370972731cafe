using Newtonsoft.Json;
using System;
using System.IO;

namespace Brireria.Core.Program.Models.JsonModel
{
    /// <summary>
    /// SEDT文件解析下载Model源文件
    /// </summary>
    public class DesUnit
    {
        /// <summary>
        /// 文件名
        /// </summary>
        [JsonProperty("fileName")]
        public string FileName { get; set; }

        /// <summary>
        /// 文件MD5
        /// </summary>
        [JsonProperty("md5")]
        public string Md5 { get; set; }

        /// <summary>
        /// 带后缀的MD5
        /// </summary>
        public string Md5Suffixes => $"{Md5}{Path.GetExtension(FileName)}";

        /// <summary>
        /// 文件URL
        /// </summary>
        [JsonProperty("url")]
        public string Url { get; set; }

        /// <summary>
        /// 唯一标识
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        [JsonProperty("size")]
        public long? Size { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Marked JsonIgnore, so the unit type is never read from or written to the JSON and must
        /// be set in code after parsing.
        /// </summary>
        [JsonIgnore]
        public DesUnitType DesType { get; set; }

        /// <summary>
        /// Also excluded from JSON; it starts as an empty string rather than null, so string
        /// operations on it are fine before it is assigned.
        /// </summary>
        [JsonIgnore]
        public string ProgramName { get; set; } = string.Empty;

        /// <summary>
        /// 通信模型 http/https
        /// </summary>
        [JsonIgnore]
        public string Protocol { get; set; }
    }
}
