using Newtonsoft.Json;
using System.Collections.Generic;

namespace brireria.Core.Device.Model.Publish;

/// <summary>
/// 资源预加载的传输协议 返回体
/// </summary>
public struct StartTransferResponseData
{
    #region 错误内容

    /// <summary>
    /// 错误字段
    /// </summary>
    public string? error;

    /// <summary>
    /// 是否支持本次资源传输
    /// </summary>
    public bool canTranster;

    /// <summary>
    /// 错误类型
    /// </summary>
    public int errorCode;

    /// <summary>
    /// 上传媒体地址
    /// </summary>
    public string? uploadMediaUrl;

    #endregion

    /// <summary>
    /// 设备已申请内容
    /// </summary>
    public AppliedInfos appliedInfos;

    /// <summary>
    /// 存储设备信息
    /// </summary>
    public List<DirectoryInfo> directoryInfos;

    /// <summary>
    /// 服务器已存储的文件
    /// </summary>
    public List<string> checkFiles;
    /// <summary>
    /// Only this member has an explicit JSON key; the fields use their own lowercase names.
    /// </summary>
    [JsonProperty("mediaInfo")]
    public MediaInfo? MediaInfo { get; set; }
}

public class MediaInfo
{
    /// <summary>
    /// 类型
    /// </summary>
    public string? type { get; set; }

    /// <summary>
    /// 资源预加载接口上传媒体内容 url 地址
    /// </summary>
    public string? uploadMediaUrl { get; set; }
}
