/*
 * Keeps one WebSocket client per logged-in physical device, keyed by its serial number (sn), and
 * routes each incoming message through a shared router to handlers registered per topic and sn.
 * AddDeviceModel stores the device, opens its client and listens for that device's status
 * notifications. OnDeviceStatusChanged then reconnects or closes the client as the device comes
 * online or goes offline. When a new client reports Connected, every topic registered for that sn
 * is sent again in one subscription message. The sn-less Subscribe and UnSubscribe calls act on
 * the device chosen by SetCurrentDeviceModel, so that method must run first.
 */
using System;
using Base.MessageCenter;
using Brireria.Base.Network.WebSocket;
using Brireria.Bll.Model.Device;
using Brireria.Base.Log;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using brireria.Core.Device.Model.Device;
using Brireria.Core.Device.WebSocketChannel;
using static Brireria.Core.Device.WebSocketChannel.WebSocketMessageRouter;
using Brireria.Core.Device.WebSocketChannel.Model;

namespace Brireria.Bll.Device.Monitor
{
    /// <summary>
    /// 批量设备数据监控的WebSocket服务类
    /// 用于管理&监控多个设备的WebSocket连接，实现实时数据推送和命令交互
    /// </summary>
    public class BatchDeviceWebSocketService
    {
        #region 属性
        /// <summary>
        /// 单例实例
        /// </summary>
        private static readonly Lazy<BatchDeviceWebSocketService> _instance =
            new Lazy<BatchDeviceWebSocketService>(() => new BatchDeviceWebSocketService());
        /// <summary>
        /// The default thread-safety mode of Lazy runs the private constructor once, even when the
        /// first accesses happen concurrently.
        /// </summary>
        public static BatchDeviceWebSocketService Instance => _instance.Value;

        /// <summary>
        /// Holds the client for each sn and the current client. This class reads it through
        /// GetWebSocket, which can return null for an sn with no client.
        /// </summary>
        private readonly DeviceWebSocketManager _websocketManager;
        /// <summary>
        /// Shared by all devices: handlers are keyed by topic, sn and tag, and incoming messages
        /// are dispatched with their sn.
        /// </summary>
        private readonly WebSocketMessageRouter _messageRouter;
        /// <summary>
        /// 设备SN与设备模型的映射
        /// </summary>
        private readonly ConcurrentDictionary<string, DeviceModel> _deviceModels;

        /// <summary>
        /// 当前选中设备的SN
        /// </summary>
        private string _currentDeviceSn = string.Empty;

        #endregion

        /// <summary>
        /// 私有构造函数，防止外部直接实例化
        /// </summary>
        private BatchDeviceWebSocketService()
        {
            // 初始化WebSocket管理器
            _websocketManager = new DeviceWebSocketManager();
            // 初始化消息分发器
            _messageRouter = new WebSocketMessageRouter();
            // 初始化设备WebSocket映射字典
            _deviceModels = new ConcurrentDictionary<string, DeviceModel>();
        }

        /// <summary>
        /// 设置当前选中的设备WebSocket
        /// </summary>
        /// <param name="treeItemModel">设备树节点</param>
        /// <param name="deviceModel">设备</param>
        public async Task SetCurrentDeviceModel(TreeItemModel treeItemModel = null, DeviceModel deviceModel = null)
        {
            // A tree node that is a device node overrides any deviceModel argument. Any other node
            // leaves the argument in use.
            if (treeItemModel is TreeDeviceItemModel treeStreamerItemModel)
                deviceModel = treeStreamerItemModel.DeviceModel;
            if (deviceModel == null)
                return;
            // The sn is recorded before the add attempt, so it becomes current even when
            // AddDeviceModel declines the device. In that case GetWebSocket may have no client for
            // it.
            _currentDeviceSn = deviceModel.Sn;
            if (!_deviceModels.ContainsKey(deviceModel.Sn))
            {
                // Only unknown sns are added, so choosing an already added device again does not
                // reconnect it or register a second status listener.
                await AddDeviceModel(deviceModel);
            }
            var webSocket = _websocketManager.GetWebSocket(deviceModel.Sn);
            _websocketManager.SetCurrentWebSocketClient(webSocket);
        }

        /// <summary>
        /// 添加设备模型并建立WebSocket连接
        /// </summary>
        /// <param name="deviceModel">设备</param>
        public async Task AddDeviceModel(DeviceModel deviceModel)
        {
            // Each filter below returns before anything is stored. A declined device is therefore
            // not in _deviceModels, and its later status changes are ignored.
            if (deviceModel == null)
                return;
            if (deviceModel.DeviceType == DeviceType.VirtualDevice)
            {
                NLogHelper.LogInfo(Brireria.Base.Log.LogModuleType.DEVICE, "BatchDeviceWebSocketService 虚拟设备，无需连接：" + deviceModel.Sn);
                return;
            }

            if (!deviceModel.IsSupport())
            {
                NLogHelper.LogInfo(Brireria.Base.Log.LogModuleType.DEVICE, "BatchDeviceWebSocketService 不支持的设备，无需连接：" + deviceModel.Sn);
                return;
            }

            if (deviceModel.Status != DeviceStatus.OnlineLogged)
            {
                NLogHelper.LogInfo(Brireria.Base.Log.LogModuleType.DEVICE, "BatchDeviceWebSocketService 设备未登录，无需连接：" + deviceModel.Sn);
                return;
            }
            // The indexer replaces an existing entry with the same sn. The device is stored before
            // connecting, so it already counts as added while the connect is awaited.
            _deviceModels[deviceModel.Sn] = deviceModel;
            // 建立WebSocket连接
            await ConnectWebsocket(deviceModel);

            // 注册设备状态变化监听
            RegisterDeviceStateListener(deviceModel);
        }

        /// <summary>
        /// 移除设备模型并关闭相关连接
        /// </summary>
        /// <param name="sn">设备SN</param>
        public void RemoveDeviceModel(string sn)
        {
            // The status listener is removed before the client is closed, so a late status
            // notification cannot reconnect the device that is being removed.
            if (string.IsNullOrEmpty(sn))
                return;

            // 取消注册设备状态监听
            if (_deviceModels.TryGetValue(sn, out var deviceModel))
            {
                UnRegisterDeviceStateListener(deviceModel);
            }

            // 关闭WebSocket连接
            CloseWebSocket(sn);

            // 移除设备模型
            _deviceModels.TryRemove(sn, out _);

            // 如果当前选中的设备被移除，重置当前设备
            if (_currentDeviceSn == sn)
            {
                // Clearing the current sn makes Subscribe, UnSubscribe and
                // GetCurrentWebSocketState no-ops or Closed until another device is chosen.
                _currentDeviceSn = string.Empty;
                _websocketManager.SetCurrentWebSocketClient(null);
            }
        }

        /// <summary>
        /// 获取当前已连接的设备SN列表
        /// </summary>
        /// <returns>已连接设备SN列表</returns>
        public List<string> GetConnectedDeviceSns()
        {
            // Lists the sns that were added and not yet removed, whatever state their clients are
            // in. The list is a snapshot, so later changes do not alter it.
            return _deviceModels.Keys.ToList();
        }
        
        /// <summary>
        /// 建立WebSocket连接
        /// </summary>
        /// <param name="deviceModel">设备</param>
        private async Task ConnectWebsocket(DeviceModel deviceModel)
        {
            if (deviceModel == null)
                return;

            var webSocket = _websocketManager.GetWebSocket(deviceModel.Sn);
            if (webSocket != null)
            {
                // A client that is connected or still connecting is kept, so repeated calls do not
                // open duplicate connections.
                if (webSocket.IsConnected || webSocket.State == System.Net.WebSockets.WebSocketState.Connecting)
                {
                    return;
                }
            }
            // Reached only when there is no client or a stale one. A stale client is closed before
            // it is replaced under the same sn.
            webSocket?.CloseAsync();
            webSocket = DeviceWebSocketManager.CreateWebSocket(deviceModel);
            // The client is registered before connecting, so GetWebSocket and the status callback
            // can find it by sn during the connect.
            _websocketManager.AddWebSocket(deviceModel.Sn, webSocket);
            // A fresh client starts with no subscriptions on the device, so the registered topics
            // are sent again once it reports Connected.
            webSocket.IsTryReConnect = true;
            // Assigning the handler, rather than adding it, leaves this handler as the only status
            // callback on the client.
            webSocket.ConnectionStatusChanged = OnWebSocketConnectStatusChanged;
            // 添加状态检查
            if (webSocket.State != System.Net.WebSockets.WebSocketState.Open &&
                webSocket.State != System.Net.WebSockets.WebSocketState.Connecting)
            {
                // The client is newly created here, so this check normally passes and the connect
                // is awaited before the message callback is set.
                await webSocket.AutoConnectAsync();
            }
            // 设置消息接收回调
            webSocket.OnMessageReceived = (sn, topic, data) =>
            {
                NLogHelper.LogDebug(Brireria.Base.Log.LogModuleType.DEVICE, $"收到消息 top: {topic}, sn: {sn}");
                // The sn passed by the client, together with the topic, selects which registered
                // handlers the router calls.
                _messageRouter.DispatchMessage(sn, topic, data);
            };
            // The message callback is attached after the connect call, so whatever the connect
            // call raises itself is not seen by this handler.
        }

        /// <summary>
        /// Reacts only to a status string equal to the name of WebSocketConnectionState.Connected.
        /// Every other status is ignored.
        /// </summary>
        private void OnWebSocketConnectStatusChanged(BrireriaWebSocketClient webSocket, string status)
        {
            if (status == WebSocketConnectionState.Connected.ToString())
            {
                // 连接成功后，订阅已注册的Topic
                if (webSocket.IsTryReConnect)
                {
                    SubscribeAllRegisteredTopics(webSocket.Sn);
                    // Clearing the flag makes the resubscription happen once per client created in
                    // ConnectWebsocket, not on every later Connected report.
                    webSocket.IsTryReConnect = false;
                }
            }
        }

        /// <summary>
        /// 订阅所有已注册的Topic
        /// </summary>
        /// <param name="sn">设备SN</param>
        private void SubscribeAllRegisteredTopics(string sn)
        {
            // Bundles every topic the router returns for this sn into one message, always marked
            // sticky, whatever each topic's original isSticky value was.
            SubcriptionData data = new SubcriptionData(_messageRouter.GetTopicsBySn(sn), true);
            WSMessage<SubcriptionData> subcriptionData = new WSMessage<SubcriptionData>
            {
                topic = MessageTopic.subscriptions_topic.ToString(),
                data = data
            };
            var webSocket = _websocketManager.GetWebSocket(sn);
            // The request goes out only if a client exists for the sn at this moment.
            webSocket?.SendMessageAsync(MessageTopic.subscriptions_topic.ToString(), subcriptionData);
            NLogHelper.LogInfo(Brireria.Base.Log.LogModuleType.DEVICE, $"BatchDeviceWebSocketService.SubscribeAllRegisteredTopics：{sn}");
        }

        /// <summary>
        /// 关闭WebSocket连接
        /// </summary>
        /// <param name="sn">设备SN</param>
        private void CloseWebSocket(string sn)
        {
            if (string.IsNullOrEmpty(sn))
                return;

            var webSocket = _websocketManager.GetWebSocket(sn);
            webSocket?.CloseAsync();
            // The client is dropped from the manager right after the close is started, so
            // GetWebSocket no longer returns it. A later ConnectWebsocket will then build a fresh
            // client.
            _websocketManager.RemoveWebSocket(sn);
        }

        /// <summary>
        /// 获取指定设备WebSocket的连接状态
        /// </summary>
        /// <param name="sn">设备SN</param>
        /// <returns>连接状态</returns>
        public System.Net.WebSockets.WebSocketState GetWebSocketState(string sn)
        {
            // An sn with no client reports Closed rather than failing.
            return _websocketManager.GetWebSocket(sn)?.State ?? System.Net.WebSockets.WebSocketState.Closed;
        }

        /// <summary>
        /// 获取当前设备WebSocket的连接状态
        /// </summary>
        /// <returns>连接状态</returns>
        public System.Net.WebSockets.WebSocketState GetCurrentWebSocketState()
        {
            if (string.IsNullOrEmpty(_currentDeviceSn))
                return System.Net.WebSockets.WebSocketState.Closed;

            return GetWebSocketState(_currentDeviceSn);
        }

        /// <summary>
        /// 注册消息处理回调
        /// </summary>
        /// <param name="topic">消息Topic</param>
        /// <param name="callback">消息处理回调</param>
        public void Subscribe(MessageTopic topic,bool isSticky,MessageHandler callback,string tag="")
        {
            // With no device chosen, the callback is not registered at all.
            if (string.IsNullOrEmpty(_currentDeviceSn) )
                return;

            SubscribeForDevice(_currentDeviceSn,topic,isSticky,callback, tag);
        }

        /// <summary>
        /// 为指定设备注册消息处理回调
        /// </summary>
        /// <param name="sn">设备SN</param>
        /// <param name="topic">消息Topic</param>
        /// <param name="callback">消息处理回调</param>
        public void SubscribeForDevice(string sn,MessageTopic topic, bool isSticky, MessageHandler callback, string tag = "")
        {
            if (string.IsNullOrEmpty(sn))
                return;

            // The handler is registered in the router first. It is kept even when no client exists
            // for this sn and nothing is sent.
            _messageRouter.RegisterHandler(topic, sn, callback, tag);

            List<string> topicList = new List<string> {
                topic.ToString()
            };
            // This path sends only the single topic, with the caller's isSticky value.
            SubcriptionData data = new SubcriptionData(topicList, isSticky);
            WSMessage<SubcriptionData> subcriptionData = new WSMessage<SubcriptionData>
            {
                topic = MessageTopic.subscriptions_topic.ToString(),
                data = data
            };
            var webSocket = _websocketManager.GetWebSocket(sn);
            webSocket?.SendMessageAsync(MessageTopic.subscriptions_topic.ToString(), subcriptionData);
        }

        /// <summary>
        /// 取消注册消息处理回调
        /// </summary>
        /// <param name="topic">消息Topic</param>
        public void UnSubscribe(MessageTopic topic, string tag = "")
        {
            if (string.IsNullOrEmpty(_currentDeviceSn))
                return;

            UnSubscribeForDevice(_currentDeviceSn, topic, tag);
        }

        /// <summary>
        /// 为指定设备取消注册消息处理回调
        /// </summary>
        /// <param name="sn">设备SN</param>
        /// <param name="topic">消息Topic</param>
        public void UnSubscribeForDevice(string sn, MessageTopic topic, string tag = "")
        {
            if (string.IsNullOrEmpty(sn))
                return;

            // Only the router registration for this topic, sn and tag is removed.
            _messageRouter.UnregisterHandler(topic, sn, tag);
        }

        /// <summary>
        /// 注册设备状态变化监听
        /// </summary>
        /// <param name="deviceModel">设备模型</param>
        private void RegisterDeviceStateListener(DeviceModel deviceModel)
        {
            if (deviceModel == null)
                return;

            // The key is the prefix followed directly by the sn, for example sn "A1" gives
            // "DeviceStatusChangedA1". UnRegisterDeviceStateListener must build the same key so it
            // removes this subscription.
            var notificationKey = "DeviceStatusChanged" + deviceModel.Sn;
            MessageCenter.Instance.Subscribe(notificationKey, OnDeviceStatusChanged, false);
            NLogHelper.LogInfo(Brireria.Base.Log.LogModuleType.DEVICE, "BatchDeviceWebSocketService.RegisterDeviceStateListener "+ deviceModel.Sn);
        }

        /// <summary>
        /// 取消注册设备状态变化监听
        /// </summary>
        /// <param name="deviceModel">设备模型</param>
        private void UnRegisterDeviceStateListener(DeviceModel deviceModel)
        {
            if (deviceModel == null)
                return;

            var notificationKey = "DeviceStatusChanged" + deviceModel.Sn;
            MessageCenter.Instance.Unsubscribe(notificationKey, OnDeviceStatusChanged);
            NLogHelper.LogInfo(Brireria.Base.Log.LogModuleType.DEVICE, "BatchDeviceWebSocketService.UnRegisterDeviceStateListener " + deviceModel.Sn);
        }

        /// <summary>
        /// 设备状态变化处理
        /// </summary>
        private void OnDeviceStatusChanged(object? sender, MessageEventArgs e)
        {
            // Notifications whose data is not a DeviceModel are ignored. OldData is optional, and
            // a missing old model is handled as a first report.
            if (e.Data is not DeviceModel newDeviceModel)
                return;
            DeviceModel? oldDeviceModel = null;
            if(e.OldData is DeviceModel oldDeviceMode)
                oldDeviceModel = oldDeviceMode;
            NLogHelper.LogInfo(Brireria.Base.Log.LogModuleType.DEVICE,
                $"BatchDeviceWebSocketService.OnDeviceStatusChanged {newDeviceModel.Sn},{newDeviceModel.IpAddress},{newDeviceModel.Status} old ip {oldDeviceModel?.IpAddress} {oldDeviceModel?.Status} " );
            // 只处理已添加的设备
            if (!_deviceModels.ContainsKey(newDeviceModel.Sn))
                return;

            // 如果设备上线，重新建立WebSocket连接
            if (newDeviceModel.Status == DeviceStatus.OnlineLogged)
            {
                // Acts only on a transition into OnlineLogged. For example, Offline changing to
                // OnlineLogged reconnects, while OnlineLogged changing to OnlineLogged does
                // nothing, because the else-if below is skipped.
                if (oldDeviceModel is null || oldDeviceModel.Status != DeviceStatus.OnlineLogged)
                {
                    // 如果设备IP发生变化，需要关闭之前的WebSocket连接
                    if (oldDeviceModel != null && newDeviceModel.IpAddress != oldDeviceModel.IpAddress)
                    {
                        NLogHelper.LogInfo(Brireria.Base.Log.LogModuleType.DEVICE, "BatchDeviceWebSocketService.OnDeviceStatusChanged ipChanged CloseWebSocket");
                        // Closing first removes the client from the manager, so ConnectWebsocket
                        // builds a new client, presumably for the new address, instead of
                        // returning early on an old one.
                        CloseWebSocket(newDeviceModel.Sn);
                    }
                    // When the IP is unchanged, ConnectWebsocket keeps an existing client that is
                    // connected or connecting and replaces any other.
                    ConnectWebsocket(newDeviceModel);
                    return;
                }
            }
            // 如果设备下线，关闭WebSocket连接
            else if (newDeviceModel.Status == DeviceStatus.Offline)
            {
                // Only Offline closes the client. Statuses other than Offline and OnlineLogged
                // leave it as it is. The device stays in _deviceModels, so a later OnlineLogged
                // notification reconnects it.
                CloseWebSocket(newDeviceModel.Sn);
                NLogHelper.LogInfo(Brireria.Base.Log.LogModuleType.DEVICE, "BatchDeviceWebSocketService.OnDeviceStatusChanged StateChanged CloseWebSocket" );
            }
        }
    }
}
