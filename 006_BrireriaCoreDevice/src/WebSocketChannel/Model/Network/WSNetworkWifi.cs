using Brireria.Base.Network.WebSocket;
using Newtonsoft.Json;

namespace Brireria.Core.Device.WebSocketChannel.Model.Network;

/// <summary>
/// wifi状态
/// </summary>
public class WSNetworkWifi : WSBaseData {

    /// <summary>
    /// wifi状态 0 关闭 1 开启
    /// </summary>
    [JsonProperty("state")]
    public int State { get; set; }
}
