using Brireria.Base.Network.WebSocket;
using Newtonsoft.Json;

namespace Brireria.Core.Device.WebSocketChannel.Model.Device;

/// <summary>
/// cpu温度
/// </summary>
public class WsCpuTemperature : WSBaseData {

    /// <summary>
    /// true:温度不正常，false:温度正常
    /// </summary>
    [JsonProperty("isAbnormality")]
    public bool IsAbnormality { get; set; }

    /// <summary>
    /// range温度正常值区间
    /// </summary>
    [JsonProperty("range")]
    public WsCpuTemperatureRange Range { get; set; } = null!;

    /// <summary>
    /// 当前温度大小
    /// </summary>
    [JsonProperty("value")]
    public float Value { get; set; }
}

/// <summary>
/// Normal range bounds: the temperature counts as normal between First and Last, for example 0 to
/// 85.
/// </summary>
public class WsCpuTemperatureRange {

    /// <summary>
    /// 正常值区间左边界
    /// </summary>
    [JsonProperty("first")]
    public float First { get; set; }

    /// <summary>
    /// 正常值区间右边界
    /// </summary>
    [JsonProperty("last")]
    public float Last { get; set; }
}
