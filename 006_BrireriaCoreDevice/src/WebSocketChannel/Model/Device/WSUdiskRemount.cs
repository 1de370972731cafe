/*
 * WebSocket message body for a USB drive remount, holding one state string serialized under the
 * state key.
 */
using Newtonsoft.Json;
using Brireria.Base.Network.WebSocket;

namespace Brireria.Core.Device.WebSocketChannel.Model.Device
{
    /// <summary>
    /// socket通信U盘重新挂载消息
    /// </summary>
    public class WSUdiskRemount : WSBaseData
    {
        /// <summary>
        /// s通信U盘重新挂载消息构造函数
        /// </summary>
        /// <param name="state">重新挂载状态；开始请求（start），错误（error）--完成（complete）只有此状态表示成功</param>
        public WSUdiskRemount(string state)
        {
            // Stored as given; no check restricts it to the start, error or complete values.
            State = state;
        }

        /// <summary>
        /// 重新挂载状态；开始请求（start），错误（error）--完成（complete）只有此状态表示成功
        /// </summary>
        [JsonProperty("state")]
        public string State { get; set; }
    }
}
