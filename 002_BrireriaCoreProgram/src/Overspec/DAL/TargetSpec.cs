/*
 * JSON contracts for checking and transcoding program media against a target platform's limits.
 * TargetSpec lists a platform's allowed codecs and ranges, and TargetSpecInfoList wraps several of
 * them. ProgramData describes a program as pages, and each PageInfo holds windows whose WindowInfo
 * lists MediaInfo entries plus the entries that exceed the limits. MediaInfo also serves as the
 * target in a transcoding request and, wrapped in MediaInfoJson, as a single-file payload. Sizes,
 * rates and limits travel as strings, so callers must parse them before comparing.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Brireria.Core.Program.Overspec.DAL
{
    /// <summary>
    /// Each limit arrives as a string, for example "1920" rather than 1920, and a missing key
    /// leaves the property null. The capactity_* keys bind only when spelled exactly as written
    /// here.
    /// </summary>
    public class TargetSpec
    {
        /// <summary>
        /// 平台名称
        /// </summary>
        [JsonProperty("platform")]
        public string Platform { get; set; }
        /// <summary>
        /// 节目文件编码方式
        /// </summary>
        [JsonProperty("codec")]
        public List<string> Codec { get; set; }
        /// <summary>
        /// 视频数据范围
        /// </summary>
        [JsonProperty("range")]
        public string Range { get; set; }
        /// <summary>
        /// 节目文件最大宽度
        /// </summary>
        [JsonProperty("maxWidth")]
        public string MaxWidth { get; set; }
        /// <summary>
        /// 节目文件最小宽度
        /// </summary>
        [JsonProperty("minWidth")]
        public string MinWidth { get; set; }
        /// <summary>
        /// 节目文件最大高度
        /// </summary>
        [JsonProperty("maxHeight")]
        public string MaxHeight { get; set; }
        /// <summary>
        /// 节目文件最小高度
        /// </summary>
        [JsonProperty("minHeight")]
        public string MinHeight { get; set; }
        /// <summary>
        /// 节目文件最大帧速率
        /// </summary>
        [JsonProperty("maxFPS")]
        public string MaxFPS { get; set; }
        /// <summary>
        /// 节目文件最小帧速率
        /// </summary>
        [JsonProperty("minFPS")]
        public string MinFPS { get; set; }
        /// <summary>
        /// 节目文件最大比特率
        /// </summary>
        [JsonProperty("maxByteRate")]
        public string MaxByteRate { get; set; }
        /// <summary>
        /// 节目文件最小比特率
        /// </summary>
        [JsonProperty("minByteRate")]
        public string MinByteRate { get; set; }
        /// <summary>
        /// 节目文件后缀（扩展名）
        /// </summary>
        [JsonProperty("postfix")]
        public string Postfix { get; set; }
        /// <summary>
        /// 4k分辨率支持的视频时长
        /// </summary>
        [JsonProperty("capactity_4k")]
        public string Capacity4K { get; set; }
        /// <summary>
        /// 1080P分辨率支持的视频时长
        /// </summary>
        [JsonProperty("capactity_1080p")]
        public string Capacity1080p { get; set; }
        /// <summary>
        /// 720p分辨率支持的视频时长
        /// </summary>
        [JsonProperty("capactity_720p")]
        public string Capacity720p { get; set; }
        /// <summary>
        /// 480p分辨率支持的视频时长
        /// </summary>
        [JsonProperty("capactity_480p")]
        public string Capacity480p { get; set; }
        /// <summary>
        /// 360p分辨率支持的视频时长
        /// </summary>
        [JsonProperty("capactity_360p")]
        public string Capacity360p { get; set; }
    }
    /// <summary>
    /// Wraps the spec array under "targetSpecInfo"; the list stays null when that key is absent.
    /// </summary>
    public class TargetSpecInfoList
    {
        [JsonProperty("targetSpecInfo")]
        public List<TargetSpec> TargetSpecInfos { get; set; }
    }


    /// <summary>
    /// Holds reported media details and, inside SpecMediaTranscodingReJson, target values where any
    /// field may be left out. The frame-rate key is the uppercase "FPS", unlike the camel-case keys
    /// around it.
    /// </summary>
    public class MediaInfo
    {
        /// <summary>
        /// 媒体文件ID
        /// </summary>
        [JsonProperty("mediaId")]
        public int MediaId { get; set; }

        /// <summary>
        /// 媒体文件路径
        /// </summary>
        [JsonProperty("mediaPath")]
        public string MediaPath { get; set; }

        /// <summary>
        /// 媒体文件的宽度
        /// </summary>
        [JsonProperty("width")]
        public string Width { get; set; }

        /// <summary>
        /// 媒体文件的高度
        /// </summary>
        [JsonProperty("height")]
        public string Height { get; set; }

        /// <summary>
        /// 媒体文件的帧速率
        /// </summary>
        [JsonProperty("FPS")]
        public string FramesPerSecond { get; set; }

        /// <summary>
        /// 媒体文件的比特率
        /// </summary>
        [JsonProperty("byteRate")]
        public string ByteRate { get; set; }

        /// <summary>
        /// 媒体文件编码
        /// </summary>
        [JsonProperty("codec")]
        public string Codec { get; set; }

        /// <summary>
        /// 媒体文件后缀
        /// </summary>
        [JsonProperty("postfix")]
        public string Postfix { get; set; }

        /// <summary>
        /// 节目文件是否超规格信息列表
        /// </summary>
        [JsonProperty("overSpecErrorCode")]
        public List<int> overSpecErrorCode { get; set; }

        [JsonProperty("mediaExtend")]
        public string mediaExtend { get; set; }

        /// <summary>
        /// 预留
        /// </summary>
        [JsonProperty("mediaReserve")]
        public string mediaReserve { get; set; }
    }

    /// <summary>
    /// Wraps one MediaInfo under the key "mediaInfo".
    /// </summary>
    public class MediaInfoJson
    {
        [JsonProperty("mediaInfo")]
        public MediaInfo mediaInfo { get; set; }
    }

    /// <summary>
    /// Single-field payload that carries one path under "filePath".
    /// </summary>
    public class FilePathJson
    {
        /// <summary>
        /// 文件的路径
        /// </summary>
        [JsonProperty("filePath")]
        public string FilePath { get; set; }
    }
    /// <summary>
    /// 执行节目媒体超规格转码异步接口的请求JSON实体类
    /// </summary>
    public class SpecMediaTranscodingReJson
    {
        /// <summary>
        /// 输入媒体文件路径
        /// </summary>
        [JsonProperty("inputFilePath")]
        public string InputFilePath { get; set; }

        /// <summary>
        /// 输出媒体文件路径
        /// </summary>
        [JsonProperty("outputFilePath")]
        public string OutputFilePath { get; set; }

        /// <summary>
        /// 目标规格信息，该对象中参数都可选
        /// </summary>
        [JsonProperty("mediaInfo")]
        public MediaInfo mediaInfo { get; set; }
    }


    /// <summary>
    /// MediaInfos and OverSpecInfos share the MediaInfo type, so an entry can move from the first
    /// list to the second unchanged. ActualWindowScore is an int and reads 0 when it is missing.
    /// </summary>
    public class WindowInfo
    {
        /// <summary>
        /// 窗口Id
        /// </summary>
        [JsonProperty("windowId")]
        public int WindowId { get; set; }

        /// <summary>
        /// 窗口优先级
        /// </summary>
        [JsonProperty("windowPriority")]
        public int WindowPriority { get; set; }

        /// <summary>
        /// 窗口包含的多媒体文件信息列表
        /// </summary>
        [JsonProperty("mediaInfos")]
        public List<MediaInfo> MediaInfos { get; set; }

        /// <summary>
        /// 窗口实际吞吐量和字体超规格信息
        /// </summary>
        [JsonProperty("actualWindowScore")]
        public int ActualWindowScore { get; set; }

        /// <summary>
        /// 窗口包含的多媒体文件超规格信息列表
        /// </summary>
        [JsonProperty("overSpecInfo")]
        public List<MediaInfo> OverSpecInfos { get; set; }
    }
    /// <summary>
    /// Uuid is typed int, so the "uuid" value must be numeric to bind.
    /// </summary>
    public class PageInfo
    {
        /// <summary>
        /// 页面Id
        /// </summary>
        [JsonProperty("pageId")]
        public int PageId { get; set; }
        /// <summary>
        /// 页面UUID
        /// </summary>
        [JsonProperty("uuid")]
        public int Uuid { get; set; }
        [JsonProperty("pageName")]
        public string pageName { get; set; }

        /// <summary>
        /// 页面包含的窗口信息列表
        /// </summary>
        [JsonProperty("windowInfo")]
        public List<WindowInfo> WindowInfoList { get; set; }

        /// <summary>
        /// 页面吞吐量信息
        /// </summary>
        [JsonProperty("overSpecThroughput")]
        public OverSpecThroughput overSpecThroughput { get; set; }
    }

    /// <summary>
    /// Pages arrive as an array of objects, each holding a PageInfo under the single key
    /// "pageInfo".
    /// </summary>
    public class PageItem
    {
        [JsonProperty("pageInfo")]
        public PageInfo PageInfo { get; set; }
    }
    /// <summary>
    /// Root of a program report: PageItems leads on to pages, windows and media. PageCount is a
    /// string, while Memory and programId are ints.
    /// </summary>
    public class ProgramData
    {
        [JsonProperty("programName")]
        public string ProgramName { get; set; }

        /// <summary>
        /// This is the only string in the class with a default, so it is empty rather than null
        /// when the JSON omits it.
        /// </summary>
        [JsonProperty("programUuid")]
        public string programUuid { get; set; } = string.Empty;

        [JsonProperty("platform")]
        public string Platform { get; set; }

        [JsonProperty("memory")]
        public int Memory { get; set; }

        [JsonProperty("modelId")]
        public string ModelId { get; set; }

        [JsonProperty("pageCount")]
        public string PageCount { get; set; }

        [JsonProperty("source")]
        public string Source { get; set; }

        /// <summary>
        /// OverSpec is the yes-or-no result, and OverSpecType holds an integer code whose values
        /// are not defined here.
        /// </summary>
        [JsonProperty("overSpec")]
        public bool OverSpec { get; set; }

        [JsonProperty("overSpecType")]
        public int OverSpecType { get; set; }

        [JsonProperty("pageItems")]
        public List<PageItem> PageItems { get; set; }
        /// <summary>
        /// synchrPlay and superScreen keep lowercase names in both C# and JSON, and both read false
        /// when missing.
        /// </summary>
        [JsonProperty("synchrPlay")]
        public bool synchrPlay { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("programId")]
        public int programId { get; set; }

        [JsonProperty("superScreen")]
        public bool superScreen { get; set; }
    }

    /// <summary>
    /// Page-level throughput and window counts; all four are ints and read 0 when the JSON omits
    /// them.
    /// </summary>
    public class OverSpecThroughput
    {
        /// <summary>
        /// 页面文本超规格信息
        /// </summary>
        [JsonProperty("pageTotalThroughput")]
        public int pageTotalThroughput { get; set; }

        /// <summary>
        /// 窗口最大吞吐量
        /// </summary>
        [JsonProperty("maxThroughput")]
        public int maxThroughput { get; set; }

        /// <summary>
        /// 窗口最大数量
        /// </summary>
        [JsonProperty("maxWindowCount")]
        public int maxWindowCount { get; set; }

        /// <summary>
        /// 窗口实际数量
        /// </summary>
        [JsonProperty("actualWindowCount")]
        public int ActualWindowCount { get; set; }
    }

    /// <summary>
    /// 超规格信息
    /// </summary>
    public class OverShowInfo
    {
        /// <summary>
        /// OverShowInfo has no JsonProperty attributes, so its JSON names are the property names as
        /// written, such as "FPS" and "byteRate". It carries a subset of MediaInfo's values, keyed
        /// by pageId instead of a media id or path.
        /// </summary>
        public int pageId { get; set; }
        public string FPS { get; set; }
        public string byteRate { get; set; }
        public string codec { get; set; }
        public string height { get; set; }
        public string width { get; set; }
        /// <summary>
        /// A list of integer codes, like MediaInfo.overSpecErrorCode; it is null until it is
        /// assigned.
        /// </summary>
        public List<int> overSpecErrorCode { get; set; }
        public string postfix { get; set; }

    }
}
