/*
 * Port status payloads: WSOutNetPortState names a single port, while PortInfos carries a list of
 * PortInfo entries, each with its index, owning port, master and abnormality flags, status and
 * type. PortInfos.Ports has no JsonProperty attribute, so it is keyed by its C# name.
 */
using Brireria.Base.Network.WebSocket;
using Newtonsoft.Json;

namespace Brireria.Core.Device.WebSocketChannel.Model.Sending;

/// <summary>
/// 指定端口状态 协议id 25 
/// </summary>
public class WSOutNetPortState : WSBaseData {
    /// <summary>
    /// Only the port number is set, and there is no parameterless constructor.
    /// </summary>
    public WSOutNetPortState(int port) {
        Port = port;
    }

    /// <summary>
    /// 端口号
    /// <remarks>outPut==1的value</remarks>
    /// </summary>
    [JsonProperty("port")]
    public int Port { get; set; }
}

/// <summary>
/// 指定端口状态列表
/// </summary>
public class PortInfos : WSBaseData {
    /// <summary>
    /// 端口列表
    /// </summary>
    public List<PortInfo>? Ports { get; set; }
}

/// <summary>
/// 指定端口状态
/// </summary>
public class PortInfo {
    [JsonProperty("belongPort")]
    public int BelongPort { get; set; }

    [JsonProperty("index")]
    public int Index { get; set; }

    [JsonProperty("isAbnormality")]
    public bool IsAbnormality { get; set; }

    [JsonProperty("isMasterPort")]
    public bool IsMasterPort { get; set; }

    [JsonProperty("status")]
    public int Status { get; set; }

    [JsonProperty("type")]
    public int Type { get; set; }
}
