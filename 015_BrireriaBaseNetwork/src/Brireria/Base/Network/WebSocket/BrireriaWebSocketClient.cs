using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;

namespace Brireria.Base.Network.WebSocket
{
    /// <summary>
    /// WebSocket channel to one terminal. Messages are JSON text {"topic": ..., "data": ...}; each
    /// one received is handed whole to OnMessageReceived with the serial number and its topic.
    /// When an open connection drops, it reconnects every reconnect interval until closed, with
    /// IsTryReConnect set, so the owner can subscribe again when Connected is reported.
    /// </summary>
    public class BrireriaWebSocketClient : IAsyncDisposable
    {
        private readonly Uri _uri;
        private readonly TimeSpan _reconnectInterval;
        private readonly SemaphoreSlim _sendLock = new(1, 1);
        private readonly CancellationTokenSource _closeCts = new();
        private volatile bool _closed;
        private ClientWebSocket _webSocket;

        /// <param name="sn">终端序列号</param>
        /// <param name="url">ws://ip:port</param>
        /// <param name="reconnectIntervalSeconds">连接失败或断开后的重连间隔（秒）</param>
        public BrireriaWebSocketClient(string sn, string url, int reconnectIntervalSeconds)
        {
            Sn = sn;
            _uri = new Uri(url);
            _reconnectInterval = TimeSpan.FromSeconds(reconnectIntervalSeconds);
        }

        public string Sn { get; }

        public WebSocketState State => _webSocket?.State ?? WebSocketState.None;

        public bool IsConnected => State == WebSocketState.Open;

        /// <summary>
        /// Set while a dropped connection is restored; the owner clears it after resubscribing.
        /// </summary>
        public bool IsTryReConnect { get; set; }

        /// <summary>
        /// (sn, topic, message as UTF-8 JSON), called on the receiving thread.
        /// </summary>
        public Action<string, string, ReadOnlyMemory<byte>> OnMessageReceived { get; set; }

        /// <summary>
        /// The status is a WebSocketConnectionState name.
        /// </summary>
        public Action<BrireriaWebSocketClient, string> ConnectionStatusChanged { get; set; }

        /// <summary>
        /// Tries up to retryCount times, one reconnect interval apart; true once connected.
        /// </summary>
        public async Task<bool> AutoConnectAsync(int retryCount = 3)
        {
            for (int i = 0; i < retryCount && !_closed; i++)
            {
                if (i > 0 && !await DelayAsync())
                {
                    break;
                }
                if (await ConnectAsync())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A string is sent as it is, anything else as JSON; false when not connected or the send
        /// fails.
        /// </summary>
        public async Task<bool> SendMessageAsync(string topic, object message)
        {
            ClientWebSocket webSocket = _webSocket;
            if (webSocket?.State != WebSocketState.Open)
            {
                NLogHelper.LogInfo(LogModuleType.SocketClient, $"{Sn} websocket not open, {topic} not sent");
                return false;
            }
            byte[] data = Encoding.UTF8.GetBytes(message as string ?? iJsonConvert.SerializeObject(message, 0));
            await _sendLock.WaitAsync();
            try
            {
                await webSocket.SendAsync(data, WebSocketMessageType.Text, true, _closeCts.Token);
                return true;
            }
            catch (Exception ex)
            {
                NLogHelper.LogError(LogModuleType.SocketClient, $"{Sn} websocket send {topic} failed", ex);
                return false;
            }
            finally
            {
                _sendLock.Release();
            }
        }

        /// <summary>
        /// Closes the connection and stops any reconnecting; the client is not used again.
        /// </summary>
        public async Task CloseAsync()
        {
            _closed = true;
            ClientWebSocket webSocket = _webSocket;
            if (webSocket?.State == WebSocketState.Open)
            {
                try
                {
                    using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(2));
                    await webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, timeout.Token);
                }
                catch (Exception ex)
                {
                    NLogHelper.LogError(LogModuleType.SocketClient, $"{Sn} websocket close failed", ex);
                }
            }
            _closeCts.Cancel();
            OnStatusChanged(WebSocketConnectionState.Closed);
        }

        public async ValueTask DisposeAsync()
        {
            await CloseAsync();
            _webSocket?.Dispose();
        }

        private async Task<bool> ConnectAsync()
        {
            var webSocket = new ClientWebSocket();
            _webSocket = webSocket;
            OnStatusChanged(WebSocketConnectionState.Connecting);
            try
            {
                await webSocket.ConnectAsync(_uri, _closeCts.Token);
            }
            catch (Exception ex)
            {
                NLogHelper.LogError(LogModuleType.SocketClient, $"{Sn} websocket connect {_uri} failed", ex);
                webSocket.Dispose();
                OnStatusChanged(WebSocketConnectionState.Disconnected);
                return false;
            }
            NLogHelper.LogInfo(LogModuleType.SocketClient, $"{Sn} websocket connected {_uri}");
            OnStatusChanged(WebSocketConnectionState.Connected);
            _ = Task.Run(() => ReceiveAsync(webSocket));
            return true;
        }

        private async Task ReceiveAsync(ClientWebSocket webSocket)
        {
            byte[] buffer = new byte[8192];
            using var message = new MemoryStream();
            try
            {
                while (webSocket.State == WebSocketState.Open)
                {
                    WebSocketReceiveResult result = await webSocket.ReceiveAsync(buffer, _closeCts.Token);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        if (!_closed)
                        {
                            await webSocket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, _closeCts.Token);
                        }
                        break;
                    }
                    message.Write(buffer, 0, result.Count);
                    if (result.EndOfMessage)
                    {
                        Dispatch(message.ToArray());
                        message.SetLength(0);
                    }
                }
            }
            catch (Exception ex)
            {
                if (!_closed)
                {
                    NLogHelper.LogError(LogModuleType.SocketClient, $"{Sn} websocket receive failed", ex);
                }
            }
            if (_closed)
            {
                return;
            }
            webSocket.Dispose();
            OnStatusChanged(WebSocketConnectionState.Disconnected);
            IsTryReConnect = true;
            while (await DelayAsync() && !await ConnectAsync())
            {
            }
        }

        /// <summary>
        /// A message without a topic is logged and dropped.
        /// </summary>
        private void Dispatch(byte[] data)
        {
            try
            {
                string topic = null;
                using (JsonDocument document = JsonDocument.Parse(data))
                {
                    if (document.RootElement.ValueKind == JsonValueKind.Object && document.RootElement.TryGetProperty("topic", out JsonElement element))
                    {
                        topic = element.GetString();
                    }
                }
                if (string.IsNullOrEmpty(topic))
                {
                    NLogHelper.LogError(LogModuleType.SocketClient, $"{Sn} websocket message without topic: {Encoding.UTF8.GetString(data)}");
                    return;
                }
                OnMessageReceived?.Invoke(Sn, topic, data);
            }
            catch (Exception ex)
            {
                NLogHelper.LogError(LogModuleType.SocketClient, $"{Sn} websocket message not handled", ex);
            }
        }

        /// <summary>
        /// Waits one reconnect interval; false when the client was closed meanwhile.
        /// </summary>
        private async Task<bool> DelayAsync()
        {
            try
            {
                await Task.Delay(_reconnectInterval, _closeCts.Token);
                return !_closed;
            }
            catch (OperationCanceledException)
            {
                return false;
            }
        }

        private void OnStatusChanged(WebSocketConnectionState state)
        {
            ConnectionStatusChanged?.Invoke(this, state.ToString());
        }
    }
}
