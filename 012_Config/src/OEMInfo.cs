using Newtonsoft.Json;

namespace Config
{
    /// <summary>
    /// OEM的配置文件
    /// </summary>
    public class OEMInfo
    {
        /// <summary>
        /// Property names are fixed by these attributes, so renaming the C# members keeps the JSON
        /// file format intact.
        /// </summary>
        [JsonProperty("IsOEM")]
        public bool IsOEM { get; set; }

        /// <summary>
        /// 关闭应用商店
        /// </summary>
        
        [JsonProperty("IsCloseAPPStore")]
        public bool IsCloseAPPStore { get; set; }

        /// <summary>
        /// OEM 的自定义数据目录
        /// </summary>
        [JsonProperty("DataFolderName")]
        public string DataFolderName { get; set; }
    }
}
