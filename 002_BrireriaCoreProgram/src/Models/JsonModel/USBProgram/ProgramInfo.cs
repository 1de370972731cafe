using Newtonsoft.Json;

namespace Brireria.Core.Program.Models.JsonModel.USBProgram
{
    /// <summary>
    /// One program entry of the USB manifest; JSON names are fixed by the manifest format, so
    /// renaming a property must keep its JsonProperty name.
    /// </summary>
    public class ProgramInfo
    {
        /// <summary>
        /// 节目名称(ProgramFile)
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }


        /// <summary>
        /// 替换播放的URL(自定义播放器文件)
        /// </summary>
        [JsonProperty("url")]
        public string Url { get; set; }


        /// <summary>
        /// 是否播放
        /// </summary>
        [JsonProperty("isPlay")]
        public bool IsPlay { get; set; }


        /// <summary>
        /// 是否导入
        /// </summary>
        [JsonProperty("isImport")]
        public bool IsImport { get; set; }


        /// <summary>
        /// 节目封面名称
        /// </summary>
        [JsonProperty("thumbnailName")]
        public string ThumbnailName { get; set; }


        /// <summary>
        /// 文件标识(ProgramFile-MD5 AuthenticUser-MD5(username+password)
        /// </summary>
        [JsonProperty("identifier")]
        public string Identifier { get; set; }


        /// <summary>
        /// 版本
        /// </summary>
        [JsonProperty("version")]
        public string Version { get; set; }


        /// <summary>
        /// 文件大小
        /// </summary>
        [JsonProperty("size")]
        public long Size { get; set; }


        /// <summary>
        /// 是否覆盖指定PID的文件
        /// </summary>
        [JsonProperty("isOverride")]
        public bool IsOverride { get; set; }
    }
}
