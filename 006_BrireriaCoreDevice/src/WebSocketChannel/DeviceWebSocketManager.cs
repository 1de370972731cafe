/*
 * Keeps the WebSocket clients used to talk to devices: one current client, plus a lookup keyed by
 * device id. CreateWebSocket builds a client from a DeviceModel without registering it, so a
 * caller passes the result to AddWebSocket, which stores it under the id and also makes it
 * current. SetCurrentWebSocketClient swaps the current client on its own and disposes the one it
 * replaces.
 */
using Brireria.Base.Network.WebSocket;
using Brireria.Base.Utils.Helper;
using brireria.Core.Device.Model.Device;
using Brireria.Base.Log;

namespace Brireria.Core.Device.WebSocketChannel
{
    /// <summary>
    /// 设备WebSocket管理类
    /// </summary>
    public class DeviceWebSocketManager
    {
        /// <summary>
        /// 当前WebSocket客户端(终端WebScoket)
        /// </summary>
        private BrireriaWebSocketClient? _currentWebSocket;
        /// <summary>
        /// websocket
        /// </summary>
        private readonly WeakReferenceCache<string, BrireriaWebSocketClient> _webSockets;
        /// <summary>
        /// 构造方法
        /// </summary>
        public DeviceWebSocketManager()
        {
            _webSockets = new WeakReferenceCache<string, BrireriaWebSocketClient>();
        }

        /// <summary>
        /// 获取当前终端WebSocket客户端
        /// </summary>
        /// <returns>当前终端WebSocket客户端</returns>
        public BrireriaWebSocketClient? GetCurrentWebSocketClient()
        {
            return _currentWebSocket;
        }

        /// <summary>
        /// 设置当前终端WebSocket客户端
        /// </summary>
        /// <param name="brireriaWebSocket">websocket连接</param>
        public void SetCurrentWebSocketClient(BrireriaWebSocketClient brireriaWebSocket)
        {
            // Only a different, non-null predecessor is disposed; setting the same instance again
            // keeps it open.
            if (_currentWebSocket != null && _currentWebSocket != brireriaWebSocket)
            {
                // Disposal is started but not awaited, so the setter returns at once and any
                // failure in that task is not observed here.
                _ = _currentWebSocket.DisposeAsync();
            }
            _currentWebSocket = brireriaWebSocket;
        }

        /// <summary>
        /// 添加websocket链接实例
        /// </summary>
        /// <param name="deviceId">设备id</param>
        /// <param name="brireriaWebSocket">设备链接实例</param>
        public void AddWebSocket(string deviceId, BrireriaWebSocketClient brireriaWebSocket)
        {
            // Makes the new client current directly, without the disposal step that
            // SetCurrentWebSocketClient performs on the previous one.
            _currentWebSocket = brireriaWebSocket;
            // Any earlier entry for this id is removed first, so the new client takes its place.
            _webSockets.TryRemove(deviceId);
            _webSockets.Add(deviceId, brireriaWebSocket);
        }

        /// <summary>
        /// 移除websocket链接实例
        /// </summary>
        /// <param name="deviceId">设备id</param>
        public void RemoveWebSocket(string deviceId)
        {
            // Only the lookup entry goes; the current client field is left as it is, even when it
            // holds this device's client.
            _webSockets.TryRemove(deviceId);
        }

        /// <summary>
        /// 获取websocket链接
        /// </summary>
        /// <param name="deviceId">设备id</param>
        /// <returns>websocket链接</returns>
        public BrireriaWebSocketClient? GetWebSocket(string deviceId)
        {
            _webSockets.TryGetValue(deviceId, out BrireriaWebSocketClient? brireriaWebSocket);
            return brireriaWebSocket;
        }

        /// <summary>
        /// 创建设备连接
        /// </summary>
        /// <param name="deviceModel">设备连接</param>
        /// <returns>连接</returns>
        public static BrireriaWebSocketClient CreateWebSocket(DeviceModel deviceModel)
        {
            int terminalEntrancePortWebSocket = 16675;

            if (deviceModel.TerminalEntrancePortWebSocket > 0)
            {
                terminalEntrancePortWebSocket = deviceModel.TerminalEntrancePortWebSocket;
            }

            string wsAddress = $"ws://{deviceModel.IpAddress}:{terminalEntrancePortWebSocket}";
            BrireriaWebSocketClient ret = new BrireriaWebSocketClient(deviceModel.Sn, wsAddress, 5);

            NLogHelper.LogInfo(LogModuleType.Device, $"DeviceWebSocketManager.CreateWebSocket {deviceModel.Sn},{deviceModel.IpAddress}");

            return ret;
        }
    }
}
