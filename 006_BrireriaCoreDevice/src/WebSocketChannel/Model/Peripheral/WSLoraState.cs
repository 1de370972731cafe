using Brireria.Base.Network.WebSocket;
using Newtonsoft.Json;
using System.Windows.Media;

namespace Brireria.Core.Device.WebSocketChannel.Model.Peripheral;

/// <summary>
/// lora 开启状态，生效状态2枚举
/// </summary>
public class WSLoraState : WSBaseData {

    /// <summary>
    /// Values of Mode: 1 is master, 2 is slave.
    /// </summary>
    public const int LoraMode_Master = 1;

    public const int LoraMode_Slave = 2;

    /// <summary>
    /// 生效状态 1主机 2子机
    /// </summary>
    [JsonProperty("mode")]
    public int Mode { get; set; }

    /// <summary>
    /// 最近握手时间
    /// </summary>
    [JsonProperty("dataTime")]
    public long DataTime { get; set; }

    /// <summary>
    /// 同步图标
    /// </summary>
    [JsonIgnore]
    public ImageSource? SyncIcon { get; set; }

    /// <summary>
    /// 最近握手时间
    /// </summary>
    [JsonIgnore]
    public string? LastSyncTime { get; set; }

    /// <summary>
    /// 最近握手时间颜色
    /// </summary>
    [JsonIgnore]
    public SolidColorBrush? SyncTimeColor { get; set; }
}
