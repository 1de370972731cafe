using Brireria.Base.Network.WebSocket;
using Newtonsoft.Json;

namespace Brireria.Core.Device.WebSocketChannel.Model.Network;

/// <summary>
/// 无线热点状态
/// </summary>
public class WSNetworkAP : WSBaseData {

    /// <summary>
    /// Info is nullable in the property even though the constructor takes a non-null value; code
    /// reading it must still check for null.
    /// </summary>
    public WSNetworkAP(bool state, ApInfo info) {
        State = state;
        Info = info;
    }

    /// <summary>
    /// 状态
    /// </summary>
    [JsonProperty("state")]
    public bool State { get; set; }

    /// <summary>
    /// AP详情
    /// </summary>
    [JsonProperty("info")]
    public ApInfo? Info { get; set; }
}

/// <summary>
/// AP详情
/// </summary>
public class ApInfo {

    /// <summary>
    /// 别名
    /// </summary>
    [JsonProperty("aliasName")]
    public string? AliasName { get; set; }

    /// <summary>
    /// 频段
    /// </summary>
    [JsonProperty("band")]
    public string? Band { get; set; }

    /// <summary>
    /// 频道
    /// </summary>
    [JsonProperty("channelId")]
    public int ChannelId { get; set; }

    /// <summary>
    /// 密码
    /// </summary>
    [JsonProperty("password")]
    public string? Password { get; set; }

    /// <summary>
    /// 后缀
    /// </summary>
    [JsonProperty("suffix")]
    public string? Suffix { get; set; }
}
