using Brireria.Base.Network.WebSocket;
using Newtonsoft.Json;

namespace Brireria.Core.Device.WebSocketChannel.Model.Play;

/// <summary>
/// 缓存自动同步状态
/// </summary>
public class WSSyncPlayState : WSBaseData {
    /// <summary>
    /// 同步状态
    /// true开同步，false关闭同步
    /// </summary>
    [JsonProperty("state")]
    public bool State { get; set; }

    /// <summary>
    /// 构造方法
    /// </summary>
    /// <param name="state"></param>
    public WSSyncPlayState(bool state) {
        // true turns on automatic cache sync, false turns it off.
        State = state;
    }
}
