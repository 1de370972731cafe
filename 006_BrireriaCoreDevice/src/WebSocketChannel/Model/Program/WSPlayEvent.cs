using Brireria.Base.Network.WebSocket;
using Newtonsoft.Json;

namespace Brireria.Core.Device.WebSocketChannel.Model.Program;

/// <summary>
/// 终端播放事件
/// </summary>
/// <remarks>
/// id 5123
/// </remarks>
public class WSPlayEvent : WSBaseData {

    /// <summary>
    /// 设备序列号
    /// </summary>
    [JsonProperty("sn")]
    public string Sn { get; set; } = null!;

    /// <summary>
    /// 文件ID
    /// </summary>
    [JsonProperty("id")]
    public string Id { get; set; } = null!;

    /// <summary>
    /// 名称
    /// </summary>
    [JsonProperty("name")]
    public string Name { get; set; } = null!;

    /// <summary>
    /// 播放路径
    /// </summary>
    [JsonProperty("playPath")]
    public string PlayPath { get; set; } = null!;

    /// <summary>
    /// 0：视频，1：图片
    /// </summary>
    [JsonProperty("type")]
    public int Type { get; set; }

    /// <summary>
    /// 播放方式
    /// </summary>
    [JsonProperty("playType")]
    public int PlayType { get; set; } = -1;

    /// <summary>
    /// 素材播放时长
    /// </summary>
    [JsonProperty("duration")]
    public int Duration { get; set; }

    /// <summary>
    ///唯一身份标识 由 mac+name+id组成 5131 5132需要
    /// </summary>
    [JsonProperty("identifier")]
    public string Identifier { get; set; } = null!;
}
