using Brireria.Base.Network.WebSocket;
using Newtonsoft.Json;

namespace Brireria.Core.Device.WebSocketChannel.Model.Network;

/// <summary>
/// 网络状态
/// </summary>
public class WSNetworkState : WSBaseData {

    /// <summary>
    /// NetworkType values: 1 wifi, 2 to 5 mobile generations, 6 Ethernet, 7 hotspot.
    /// </summary>
    public WSNetworkState(string ip, int networkType) {
        Ip = ip;
        NetworkType = networkType;
    }

    /// <summary>
    /// ip
    /// </summary>
    [JsonProperty("ip")]
    public string Ip { get; set; }

    /// <summary>
    ///网络类型  1wifi 2|3|4|5 GPRS/3G/4G/5G  6以太网  7热点
    /// </summary>
    [JsonProperty("networkType")]
    public int NetworkType { get; set; }
}
