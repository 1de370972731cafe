/*
 * Memory usage payload made of an abnormality flag and a nested WSMemoryInfoValue. The nested
 * object sits under the JSON key value and has its own value field inside, so the key repeats one
 * level down.
 */
using Brireria.Base.Network.WebSocket;
using Newtonsoft.Json;

namespace Brireria.Core.Device.WebSocketChannel.Model.Device;

/// <summary>
/// 内存信息
/// </summary>
public class WSMemoryInfo : WSBaseData {
    /// <summary>
    /// There is no parameterless constructor, so code that builds this object must supply both the
    /// flag and the nested value.
    /// </summary>
    public WSMemoryInfo(bool isAbnormality, WSMemoryInfoValue memoryUsage) {
        IsAbnormality = isAbnormality;
        MemoryUsage = memoryUsage;
    }

    /// <summary>
    /// true:异常，false:正常
    /// </summary>
    [JsonProperty("isAbnormality")]
    public bool IsAbnormality { get; set; }

    /// <summary>
    /// 值
    /// </summary>
    [JsonProperty("value")]
    public WSMemoryInfoValue MemoryUsage { get; set; } = null!;
}

/// <summary>
/// 内存信息值
/// </summary>
public class WSMemoryInfoValue {
    /// <summary>
    /// Every figure is required here; the four sizes are longs and Value is a float.
    /// </summary>
    public WSMemoryInfoValue(long availableMemory, long realTotalMemory, long totalMemory, long totalMemoryFormat, float value) {
        AvailableMemory = availableMemory;
        RealTotalMemory = realTotalMemory;
        TotalMemory = totalMemory;
        TotalMemoryFormat = totalMemoryFormat;
        Value = value;
    }

    /// <summary>
    /// 可用内存
    /// </summary>
    [JsonProperty("availableMemory")]
    public long AvailableMemory { get; set; }

    /// <summary>
    /// 真实内存值
    /// </summary>
    [JsonProperty("realTotalMemory")]
    public long RealTotalMemory { get; set; }

    /// <summary>
    /// 总内存
    /// </summary>
    [JsonProperty("totalMemory")]
    public long TotalMemory { get; set; }

    /// <summary>
    /// 总内存占比
    /// </summary>
    [JsonProperty("totalMemoryFormat")]
    public long TotalMemoryFormat { get; set; }

    /// <summary>
    /// 值
    /// </summary>
    [JsonProperty("value")]
    public float Value { get; set; }
}
