/*
 * Request body posted by SetConfigFileInfo. ResolveType defaults to 1 and SolidityRequired to
 * true. RcParamBackUpList holds parameter files, each tied to a board by port and connected index
 * and carrying its path, MD5 and optional calibration files. Because the classes carry
 * [DataContract], Json.NET writes only members with a JsonProperty.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Brireria.Core.Device.Control.ScreenConfig.Model
{
    /// <summary>
    /// 扫描板配置
    /// </summary>
    [DataContract]
    public class ScanBoardConfig
    {
        /// <summary>
        /// 是否强制解析
        /// </summary>
        [JsonProperty("resolveType")]
        public int ResolveType { get; set; } = 1;
        /// <summary>
        /// 是否解析校正系数
        /// </summary>
        [JsonProperty("solidityRequired")]
        public bool SolidityRequired { get; set; } = true;

        /// <summary>
        /// 配屏参数文件列表
        /// </summary>
        [JsonProperty("rcParamBackUpList")]
        public List<ConfigFileInfo> RcParamBackUpList { get; set; } = new List<ConfigFileInfo>();
    }

    /// <summary>
    /// 配屏参数文件
    /// </summary>
    [DataContract]
    public class ConfigFileInfo
    {
        /// <summary>
        /// 端口号
        /// </summary>
        [JsonProperty("portIndex")]
        public int PortIndex { get; set; }
        /// <summary>
        /// Together with PortIndex, this identifies which scan board on the port the file belongs
        /// to.
        /// </summary>
        [JsonProperty("connectedIndex")]
        public int ConnectedIndex { get; set; }
        /// <summary>
        /// 文件地址
        /// </summary>
        [JsonProperty("filePath")]
        public string FilePath { get; set; } = string.Empty;
        /// <summary>
        /// 文件MD5
        /// </summary>
        [JsonProperty("md5")]
        public string MD5 { get; set; } = string.Empty;

        /// <summary>
        /// Unlike the other members, this list has no initializer, so it is null unless set or
        /// present in the JSON; check it before iterating.
        /// </summary>
        [JsonProperty("calranoConfigInfo")]
        public List<CalranoConfigInfo> CalranoConfigInfo { get; set; }
    }

    /// <summary>
    /// Each entry pairs a file URL with its MD5, and both are empty by default.
    /// </summary>
    [DataContract]
    public class CalranoConfigInfo
    {
        /// <summary>
        /// 文件地址
        /// </summary>
        [JsonProperty("fileUrl")]
        public string FileUrl { get; set; } = string.Empty;
        /// <summary>
        /// 文件MD5
        /// </summary>
        [JsonProperty("fileMd5")]
        public string FileMd5 { get; set; } = string.Empty;
    }
}
