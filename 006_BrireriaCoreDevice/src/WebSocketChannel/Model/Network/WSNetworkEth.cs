/*
 * Ethernet status payload: a list of interfaces, each carrying its DHCP flag, DNS servers,
 * gateway, address, mask, name and scope under the matching lower-camel JSON keys.
 */
using Brireria.Base.Network.WebSocket;
using Newtonsoft.Json;

namespace Brireria.Core.Device.WebSocketChannel.Model.Network;

/// <summary>
/// 以太网状态
/// </summary>
public class WSNetworkEth : WSBaseData {

    /// <summary>
    /// The list reference is stored as passed in, while the property itself is nullable.
    /// </summary>
    public WSNetworkEth(List<WSNetworkEthItem> ethernets) {
        Ethernets = ethernets;
    }

    /// <summary>
    /// 详情
    /// </summary>
    [JsonProperty("ethernets")]
    public List<WSNetworkEthItem>? Ethernets { get; set; }
}

/// <summary>
/// 以太网信息
/// </summary>
public class WSNetworkEthItem {

    /// <summary>
    /// Ip, Mask and Name are non-nullable parameters here, while the properties they fill accept
    /// null.
    /// </summary>
    public WSNetworkEthItem(bool dhcp, List<string>? dns, string? gateWay, string ip, string mask, string name, int scope) {
        Dhcp = dhcp;
        Dns = dns;
        GateWay = gateWay;
        Ip = ip;
        Mask = mask;
        Name = name;
        Scope = scope;
    }

    [JsonProperty("dhcp")]
    public bool Dhcp { get; set; }


    [JsonProperty("dns")]
    public List<string>? Dns { get; set; }


    [JsonProperty("gateWay")]
    public string? GateWay { get; set; }


    [JsonProperty("ip")]
    public string? Ip { get; set; }


    [JsonProperty("mask")]
    public string? Mask { get; set; }


    [JsonProperty("name")]
    public string? Name { get; set; }


    [JsonProperty("scope")]
    public int Scope { get; set; }
}
