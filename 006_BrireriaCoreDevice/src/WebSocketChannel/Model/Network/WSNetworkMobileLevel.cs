/*
 * Carries a single integer mobile signal strength under the JSON key value.
 */
using Brireria.Base.Network.WebSocket;
using Newtonsoft.Json;

namespace Brireria.Core.Device.WebSocketChannel.Model.Network;

/// <summary>
/// 4g信号(强度（这个强度是0-5）)
/// </summary>
public class WSNetworkMobileLevel : WSBaseData {

    /// <summary>
    /// The strength is stored without a range check.
    /// </summary>
    public WSNetworkMobileLevel(int value) {
        Value = value;
    }

    /// <summary>
    /// 强度（这个强度是0-5）
    /// </summary>
    [JsonProperty("value")]
    public int Value { get; set; }
}
