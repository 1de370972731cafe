/*
 * Keeps one WebSocket link to the currently selected device and routes that device's messages to
 * handlers registered per topic. SetDeviceModel is the entry point. It closes the previous
 * device's socket when the serial number changes and moves the device-status listener to the new
 * device. It then reuses or creates a client through DeviceWebSocketManager and connects it.
 * Subscribe records a handler in WebSocketMessageRouter and sends a subscription over the current
 * client, and after a reconnect every registered topic is sent again in one message. Device-status
 * events from MessageCenter reconnect the socket when the device logs in and close it when the
 * device goes offline.
 */
using Base.MessageCenter;

using Brireria.Base.Log;
using Brireria.Base.Network.WebSocket;
using Brireria.Bll.Model.Device;
using Brireria.Core.Device;
using brireria.Core.Device.Model.Device;
using Brireria.Core.Device.WebSocketChannel;
using Brireria.Core.Device.WebSocketChannel.Model;

using System.Net.WebSockets;

namespace Brireria.Bll.Device.Monitor
{
    public class DeviceWebSocketService
    {
        /// <summary>
        /// Lazy defers construction until Instance is first read and, in its default mode, builds a
        /// single instance even under concurrent first access.
        /// </summary>
        private static readonly Lazy<DeviceWebSocketService> _instance = new(() => new DeviceWebSocketService());

        public static DeviceWebSocketService Instance => _instance.Value;

        private readonly DeviceWebSocketManager _websocketManager;
        private readonly WebSocketMessageRouter _messageRouter;
        /// <summary>
        /// The selected device; subscriptions, dispatch and status checks are all keyed by its Sn,
        /// and it stays null until SetDeviceModel is given a device.
        /// </summary>
        private DeviceModel _deviceModel;

        private DeviceWebSocketService()
        {
            _websocketManager = new();
            _messageRouter = new();
        }

        /// <summary>
        /// A TreeDeviceItemModel node overrides the deviceModel argument, and any other node leaves
        /// the argument as passed. Passing nothing closes the old socket, removes its listener and
        /// connects nothing.
        /// </summary>
        public async Task SetDeviceModel(TreeItemModel? treeItemModel = null, DeviceModel? deviceModel = null)
        {
            if (treeItemModel is TreeDeviceItemModel treeDeviceItemModel)
            {
                deviceModel = treeDeviceItemModel.DeviceModel;
            }

            if (_deviceModel != null)
            {
                // Reselecting the same Sn keeps its socket open so ConnectWebsocket can reuse it;
                // only a different or null device closes the old one.
                if (_deviceModel.Sn != deviceModel?.Sn)
                {
                    CloseWebSocket(_deviceModel.Sn);
                }
            }

            // The listener is removed before _deviceModel is replaced because its channel name is
            // built from the old Sn; a virtual device returns early below and so gets no listener.
            UnRegisterDeviceStateListener(_deviceModel);
            NLogHelper.LogInfo(LogModuleType.SocketClient, $"DeviceWebSocketService 切换设备到：{deviceModel?.Sn}");
            _deviceModel = deviceModel;
            if (_deviceModel?.DeviceType == DeviceType.VirtualDevice)
            {
                NLogHelper.LogInfo(LogModuleType.SocketClient, $"DeviceWebSocketService 虚拟设备，无需连接：{deviceModel?.Sn}");
                return;
            }
            // The first connect attempt is awaited before the listener is registered, so status
            // events for the new device are handled only after it finishes.
            await ConnectWebsocket();

            RegisterDeviceStateListener(_deviceModel);
        }

        private async Task ConnectWebsocket()
        {
            if (_deviceModel == null)
            {
                return;
            }
            // A stored client for this Sn is reused only while connected or connecting; in any
            // other state it is closed and replaced by a new client stored under the same Sn.
            var webSocketClient = _websocketManager.GetWebSocket(_deviceModel.Sn);
            if (webSocketClient != null)
            {
                if (webSocketClient.IsConnected || webSocketClient.State == WebSocketState.Connecting)
                {
                    _websocketManager.SetCurrentWebSocketClient(webSocketClient);
                }
                else
                {
                    webSocketClient?.CloseAsync();
                    webSocketClient = DeviceWebSocketManager.CreateWebSocket(_deviceModel);
                    _websocketManager.AddWebSocket(_deviceModel.Sn, webSocketClient);
                }
            }
            else
            {
                webSocketClient = DeviceWebSocketManager.CreateWebSocket(_deviceModel);
                _websocketManager.AddWebSocket(_deviceModel.Sn, webSocketClient);
            }

            // Assigned on every call so that a freshly created client also reports its status
            // changes here.
            webSocketClient.ConnectionStatusChanged = OnWebSocketConnectStatusChanged;
            if (webSocketClient.State != WebSocketState.Open && webSocketClient.State != WebSocketState.Connecting)
            {
                // A fresh client starts with no subscriptions on the device, so the registered
                // topics are sent again once it reports Connected.
                webSocketClient.IsTryReConnect = true;
                await webSocketClient.AutoConnectAsync(3);
            }

            // Replaced on each call, and the handler reads _deviceModel when a message arrives, so
            // a message whose sn differs from the currently selected device is dropped rather than
            // routed.
            webSocketClient.OnMessageReceived = (sn, topic, data) =>
            {
                if (_deviceModel.Sn == sn)
                {
                    NLogHelper.LogDebug(LogModuleType.SocketClient, $"分发消息top: {topic},sn:{sn}  ,curSN:{_deviceModel.Sn}:,");
                    _messageRouter.DispatchMessage(sn, topic, data);
                }
            };
        }

        /// <summary>
        /// Runs on every status report, but only the first Connected after a connect attempt
        /// resubscribes, because the flag is cleared right after. For example, a reconnecting
        /// client reports Connected with the flag true, sends all topics and clears the flag, so a
        /// later Connected report sends nothing.
        /// </summary>
        private void OnWebSocketConnectStatusChanged(BrireriaWebSocketClient webSocket, string status)
        {
            if (status == WebSocketConnectionState.Connected.ToString() && webSocket.IsTryReConnect)
            {
                SubscribeAllRegisteredTopics();
                webSocket.IsTryReConnect = false;
            }
        }

        /// <summary>
        /// A null or empty Sn is ignored; otherwise the client is closed and removed from the
        /// manager, so the next ConnectWebsocket builds a new one.
        /// </summary>
        private void CloseWebSocket(string sn)
        {
            if (string.IsNullOrEmpty(sn))
            {
                return;
            }
            var webSocket = _websocketManager.GetWebSocket(sn);
            webSocket?.CloseAsync();
            _websocketManager.RemoveWebSocket(sn);
        }

        /// <summary>
        /// 获取当前连接Client的websock 状态
        /// </summary>
        /// <returns></returns>
        public WebSocketState GetCurrentWebscoketClientState()
        {
            // With no current client the state reads as Closed, the same value as a client that
            // was closed.
            var webSocket = _websocketManager.GetCurrentWebSocketClient();
            if (webSocket != null)
            {
                return webSocket.State;
            }
            return WebSocketState.Closed;
        }

        /// <summary>
        /// The handler is registered even when there is no current client, so the topic still
        /// reaches the device through SubscribeAllRegisteredTopics after a reconnect. isSticky
        /// applies only to this single-topic message, because the bulk resubscription always sends
        /// true.
        /// </summary>
        public void Subscribe(MessageTopic topic, bool isSticky, WebSocketMessageRouter.MessageHandler callback, string tag = "")
        {
            if (_deviceModel == null)
            {
                return;
            }
            _messageRouter.RegisterHandler(topic, _deviceModel.Sn, callback, tag);

            List<string> topics = [topic.ToString()];
            var subcriptionData = new SubcriptionData(topics, isSticky);
            var wsMessage = new WSMessage<SubcriptionData>()
            {
                topic = MessageTopic.subscriptions_topic.ToString(),
                data = subcriptionData,
            };
            _websocketManager.GetCurrentWebSocketClient()?.SendMessageAsync(MessageTopic.subscriptions_topic.ToString(), wsMessage);
        }

        /// <summary>
        /// Only removes the local handler and sends nothing to the device, unlike
        /// UnsubscribeAllTopics.
        /// </summary>
        public void UnSubscribe(MessageTopic topic, string tag = "")
        {
            if (_deviceModel == null)
            {
                return;
            }
            _messageRouter.UnregisterHandler(topic, _deviceModel.Sn, tag);
        }

        /// <summary>
        /// 订阅注册的所有主题
        /// </summary>
        private void SubscribeAllRegisteredTopics()
        {
            if (_deviceModel == null)
            {
                return;
            }

            // Every topic returned by the router goes out in one message, always marked sticky.
            var subcriptionData = new SubcriptionData(_messageRouter.GetTopics(), true);
            var wsMessage = new WSMessage<SubcriptionData>()
            {
                topic = MessageTopic.subscriptions_topic.ToString(),
                data = subcriptionData,
            };
            _websocketManager.GetCurrentWebSocketClient()?.SendMessageAsync(MessageTopic.subscriptions_topic.ToString(), wsMessage);
            NLogHelper.LogInfo(LogModuleType.SocketClient, $"DeviceWebSocketService.SubscribeAllRegisteredTopics：");
        }

        /// <summary>
        /// 取消订阅主题列表存储中的主题
        /// </summary>
        public void UnsubscribeAllTopics()
        {
            if (_deviceModel == null)
            {
                return;
            }

            // The handlers stay registered, so a later reconnect subscribes these same topics
            // again.
            var subcriptionData = new UnsubscriptionData(_messageRouter.GetTopics());
            var wsMessage = new WSMessage<UnsubscriptionData>()
            {
                topic = MessageTopic.unsubscriptions_topic.ToString(),
                data = subcriptionData,
            };
            _websocketManager.GetCurrentWebSocketClient()?.SendMessageAsync(MessageTopic.unsubscriptions_topic.ToString(), wsMessage);
        }

        /// <summary>
        /// The channel name embeds the Sn, so this handler listens only on the channel of the
        /// device passed in.
        /// </summary>
        private void RegisterDeviceStateListener(DeviceModel deviceModel)
        {
            if (deviceModel == null)
            {
                return;
            }

            // 订阅事件
            MessageCenter.Instance.Subscribe($"DeviceStatusChanged{deviceModel.Sn}", OnDeviceStatusChanged);
            NLogHelper.LogInfo(LogModuleType.SocketClient, $"DeviceWebSocketService.RegisterDeviceStateListener {deviceModel.Sn}");
        }
        private void UnRegisterDeviceStateListener(DeviceModel deviceModel)
        {
            if (deviceModel == null)
            {
                return;
            }
            // Must receive the same model used for subscribing, since the channel name is rebuilt
            // from its Sn.
            MessageCenter.Instance.Unsubscribe($"DeviceStatusChanged{deviceModel.Sn}", OnDeviceStatusChanged);
            NLogHelper.LogInfo(LogModuleType.SocketClient, $"DeviceWebSocketService.UnRegisterDeviceStateListener {deviceModel.Sn}");
        }

        /// <summary>
        /// Events whose Data is not a DeviceModel are ignored; a missing OldData counts as a
        /// transition into OnlineLogged.
        /// </summary>
        private void OnDeviceStatusChanged(object sender, MessageEventArgs e)
        {
            if (e.Data is not DeviceModel deviceModel)
            {
                return;
            }
            DeviceModel? oldDeviceModel = null;
            if (e.OldData is DeviceModel oldDevice)
            {
                oldDeviceModel = oldDevice;
            }
            NLogHelper.LogInfo(LogModuleType.SocketClient, $"DeviceWebSocketService.OnDeviceStatusChanged {deviceModel.Sn},{deviceModel.IpAddress},{deviceModel.Status} old ip {oldDeviceModel?.IpAddress} {oldDeviceModel?.Status} ");
            if (deviceModel.Sn == _deviceModel?.Sn && deviceModel.Status == DeviceStatus.OnlineLogged)
            {
                // Reconnects only on a transition into OnlineLogged, not on repeated OnlineLogged
                // reports. If the old status was Offline and the IP changed, the socket is closed
                // and a new client is created. If the IP is unchanged, ConnectWebsocket reuses the
                // client when it is still connected or connecting.
                if (oldDeviceModel == null || oldDeviceModel.Status != DeviceStatus.OnlineLogged)
                {
                    if (oldDeviceModel != null && deviceModel.IpAddress != oldDeviceModel.IpAddress)
                    {//重连ws
                        NLogHelper.LogInfo(LogModuleType.SocketClient, $"DeviceWebSocketService.OnDeviceStatusChanged ipChanged CloseWebSocket");

                        CloseWebSocket(deviceModel.Sn);
                    }
                    // The connect attempt is started without waiting for it to finish.
                    ConnectWebsocket();
                }
            }
            else if (deviceModel.Sn == _deviceModel?.Sn && deviceModel.Status == DeviceStatus.Offline)
            {//断线，关闭regsiter中ws 链路
                // Closing also removes the client from the manager, so when the device logs in
                // again a fresh client is created and resubscribes.
                CloseWebSocket(deviceModel.Sn);
                NLogHelper.LogInfo(LogModuleType.SocketClient, $"DeviceWebSocketService.OnDeviceStatusChanged StateChanged CloseWebSocket");
            }
        }
    }
}
