using brireria.Core.Device.Model.Publish.Enum;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace brireria.Core.Device.Model.Publish;

/// <summary>
/// 目录信息
/// </summary>
public class DirectoryInfo
{
    /// <summary>
    /// 目录类型
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public DirectoryInfoType type;
    /// <summary>
    /// 目录地址
    /// </summary>
    public string? directoryUrl;
    /// <summary>
    /// 该目录总容量
    /// </summary>
    public long totalSize;
    /// <summary>
    /// 该目录总可用容量
    /// </summary>
    public long availableSize;
    /// <summary>
    /// 该目录预留容量
    /// </summary>
    public long reserveSize;
    /// <summary>
    /// 该目录紧急容量
    /// </summary>
    public long criticalSize;

    /// <summary>
    /// 实际可用剩余容量
    /// </summary>
    public long ActuallyAvailableSize => availableSize - reserveSize - criticalSize;
}
