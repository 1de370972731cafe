/*
 * Wi-Fi connection report that pairs an SSID with a WifiConnectState, read from the JSON keys ssid
 * and state.
 */
using Brireria.Base.Network.WebSocket;
using Newtonsoft.Json;

namespace Brireria.Core.Device.WebSocketChannel.Model.Network;

/// <summary>
/// ws连接 设置状态（2094）
/// </summary>
public class WSNetworkWifiState : WSBaseData {

    [JsonProperty("ssid")]
    public string Ssid { get; set; } = null!;

    [JsonProperty("state")]
    public WifiConnectState State { get; set; }
}
