using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Brireria.Core.Device.Control.ScreenConfig.Model
{
    /// <summary>
    /// One entry per LED port as reported by the link state query.
    /// </summary>
    [DataContract]
public class PortLinkInfo
{
    /// <summary>
    /// 端口索引
    /// </summary>
    [JsonProperty("index")]
    public int PortIndex { get; set; }
    /// <summary>
    /// 连接状态
    /// </summary>
    [JsonProperty("status")]
    public int Status { get; set; }

    /// <summary>
    /// 是否主端口
    /// </summary>
    [JsonProperty("isMasterPort")]
    public bool IsMasterPort { get; set; }

    /// <summary>
    /// 属于主端口
    /// </summary>
    [JsonProperty("belongPort")]
    public int BelongPort { get; set; }

    /// <summary>
    /// 端口负载
    /// </summary>
    [JsonProperty("loadRate")]
    public float LoadRate { get; set; }

    /// <summary>
    /// 类型
    /// </summary>
    [JsonProperty("type")]
    public int Type { get; set; }
}
}
