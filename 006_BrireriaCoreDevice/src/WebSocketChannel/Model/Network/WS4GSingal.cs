using Brireria.Base.Network.WebSocket;
using Newtonsoft.Json;

namespace Brireria.Core.Device.WebSocketChannel.Model.Network;

/// <summary>
/// 4g信号   (强度（这个强度是0-5大于5为正常值。先计算漫游和预装卡信号加起来的值）)
/// </summary>
public class WS4GSingal : WSBaseData {

    /// <summary>
    /// 强度  有效值为5
    /// </summary>
    [JsonProperty("value")]
    public int Value { get; set; }
}
