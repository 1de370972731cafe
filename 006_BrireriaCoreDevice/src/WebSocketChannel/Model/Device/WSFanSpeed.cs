using Brireria.Base.Network.WebSocket;
using Newtonsoft.Json;

namespace Brireria.Core.Device.WebSocketChannel.Model.Device;

/// <summary>
/// 风扇转速
/// </summary>
public class WSFanSpeed : WSBaseData {

    /// <summary>
    /// 是否异常 true：异常，false：正常
    /// </summary>
    [JsonProperty("isAbnormality")]
    public bool IsAbnormality { get; set; }

    /// <summary>
    /// 风扇转速 -1风扇拔出
    /// </summary>
    [JsonProperty("value")]
    public int Value { get; set; }
}
