using brireria.Core.Device.Model.Publish.Enum;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;

namespace brireria.Core.Device.Model.Publish
{
    /// <summary>
    /// Field names are lower-case and become the JSON keys, so renaming them changes the wire
    /// format.
    /// </summary>
    public struct AppliedInfos
    {
        /// <summary>
        /// 二维码网址
        /// </summary>
        public string uploadUrl;
        /// <summary>
        /// ConvertConstans.ConvertStatusCode
        /// </summary>
        public int statusCode;
        /// <summary>
        /// 名称
        /// </summary>
        public string name;
        /// <summary>
        /// 内容唯一标识
        /// </summary>
        public string identifier;
    }

    /// <summary>
    /// Request that starts moving a plan's files to a device. totalSize covers all files, while
    /// totalMediaSize covers only the media share of it.
    /// </summary>
    public struct StartTransferRequestData
    {
        /// <summary>
        /// 设备唯一标识
        /// </summary>
        public string deviceIdentifier;
        /// <summary>
        /// 文件总大小
        /// </summary>
        public long totalSize;

        /// <summary>
        /// 方案类型
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public SolutionType type;

        /// <summary>
        /// Raw flag passed through as given.
        /// </summary>
        public bool local;

        public int source;

        public SolutionData solutions;

        /// <summary>
        /// 文件校验
        /// </summary>
        public List<string> checkFiles;

        /// <summary>
        /// 媒体文件总大小
        /// </summary>
        public long totalMediaSize;

        /// <summary>
        /// When true, the device is told to fetch files only after the gateway's busy check reports
        /// that publishing is possible.
        /// </summary>
        public bool judgeForDevice;//是否通关网关协议的JudgeForDeviceBusy接口，当返回为可发布的状态（ConvertCanPublish为true，SD也正常）时，通知板子来获取文件进行发布。
    }

    /// <summary>
    /// Describes a plan to transfer. The StringEnumConverter writes type as its name, such as
    /// "PRESET", rather than a number.
    /// </summary>
    public struct TransferSolutionlData
    {
        /// <summary>
        /// 内容全局唯一标识
        /// </summary>
        public string identifier;
        /// <summary>
        /// 内容名称
        /// </summary>
        public string name ;
        /// <summary>
        /// 节目单下载路径（网关侧的资源地址）
        /// </summary>
        public string planListUrl ;
        /// <summary>
        /// 内容预览图url
        /// </summary>
        public string thumbnailUrl ;
        /// <summary>
        /// 内容类型
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public SolutionType type;

        /// <summary>
        /// Type is defined outside these files.
        /// </summary>
        public programInfoData programBaseInfo;
    }
}
