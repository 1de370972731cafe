using Brireria.Base.Network.WebSocket;
using Newtonsoft.Json;

namespace Brireria.Core.Device.WebSocketChannel.Model.Network;

/// <summary>
/// gps状态信息
/// </summary>
public class WSGpsInfo : WSBaseData {

    /// <summary>
    /// 是否使用GPS模块，true：使用，false：不使用
    /// </summary>
    [JsonProperty("isGPSModuleInstall")]
    public bool IsGPSModuleInstall { get; set; }

    /// <summary>
    /// GPS信号状态 0：未定位 1:已锁定定位
    /// </summary>
    [JsonProperty("gpsSignalState")]
    public int GPSSignalState { get; set; }
}
