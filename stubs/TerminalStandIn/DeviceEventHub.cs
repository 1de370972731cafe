// Stand-in for the LED display terminal, not the real host: its WebSocket event channel.
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace TerminalStandIn;

/// <summary>
/// WebSocket side of the stand-in (006 WebSocketChannel/DeviceWebSocketManager.cs connects to
/// ws://ip:terminalEntrancePortWebSocket). Messages both ways are text frames {"topic":..,"data":..}
/// (011 Device/Monitor/*WebSocketService.cs send WSMessage{topic, data}; the handlers read the whole
/// frame as WSMessage&lt;T&gt;). A frame whose data holds a "topics" list subscribes to them, or
/// unsubscribes when its topic names an unsubscription; a sticky subscription gets the last event of
/// each topic at once.
/// </summary>
public class DeviceEventHub
{
    private sealed class Client
    {
        public readonly WebSocket Socket;
        public readonly ConcurrentDictionary<string, byte> Topics = new();
        public readonly SemaphoreSlim SendGate = new(1, 1);

        public Client(WebSocket socket) { Socket = socket; }
    }

    private readonly ConcurrentDictionary<Client, byte> _clients = new();
    private readonly ConcurrentDictionary<string, string> _lastEvents = new();

    public async Task RunAsync(WebSocket socket, CancellationToken cancellationToken)
    {
        Client client = new(socket);
        _clients.TryAdd(client, 0);
        try
        {
            byte[] buffer = new byte[16 * 1024];
            while (socket.State == WebSocketState.Open)
            {
                using MemoryStream message = new();
                WebSocketReceiveResult result;
                do
                {
                    result = await socket.ReceiveAsync(buffer, cancellationToken);
                    message.Write(buffer, 0, result.Count);
                } while (!result.EndOfMessage && result.MessageType != WebSocketMessageType.Close);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
                    break;
                }
                await OnMessageAsync(client, Encoding.UTF8.GetString(message.ToArray()));
            }
        }
        catch (Exception ex) when (ex is WebSocketException or OperationCanceledException)
        {
            // The client went away; nothing to answer.
        }
        finally
        {
            _clients.TryRemove(client, out _);
        }
    }

    /// <summary>
    /// Sends the event to every client subscribed to the topic and keeps it for sticky subscribers.
    /// </summary>
    /// <summary>
    /// Cuts every connection, as a terminal that restarts does.
    /// </summary>
    public void DropAll()
    {
        foreach (Client client in _clients.Keys)
        {
            client.Socket.Abort();
        }
    }

    public void Publish(string topic, JsonNode data)
    {
        string text = new JsonObject { ["topic"] = topic, ["data"] = data?.DeepClone() }.ToJsonString();
        _lastEvents[topic] = text;
        foreach (Client client in _clients.Keys.Where(x => x.Topics.ContainsKey(topic)))
        {
            _ = SendAsync(client, text);
        }
    }

    private async Task OnMessageAsync(Client client, string text)
    {
        JsonObject message;
        try
        {
            message = JsonNode.Parse(text) as JsonObject;
        }
        catch (JsonException)
        {
            return;
        }
        JsonObject data = message?["data"] as JsonObject;
        if (data == null)
        {
            return;
        }
        JsonArray topics = data.FirstOrDefault(x => x.Key.Equals("topics", StringComparison.OrdinalIgnoreCase)).Value as JsonArray;
        if (topics == null)
        {
            return;
        }
        bool unsubscribe = (message["topic"]?.ToString() ?? "").Contains("unsub", StringComparison.OrdinalIgnoreCase);
        bool sticky = data.Any(x => x.Key.Contains("sticky", StringComparison.OrdinalIgnoreCase) && x.Value?.ToString() == "true");
        foreach (string topic in topics.Select(x => x?.ToString()).Where(x => !string.IsNullOrEmpty(x)))
        {
            if (unsubscribe)
            {
                client.Topics.TryRemove(topic, out _);
                continue;
            }
            client.Topics[topic] = 0;
            if (sticky && _lastEvents.TryGetValue(topic, out string last))
            {
                await SendAsync(client, last);
            }
        }
    }

    private static async Task SendAsync(Client client, string text)
    {
        await client.SendGate.WaitAsync();
        try
        {
            if (client.Socket.State == WebSocketState.Open)
            {
                await client.Socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None);
            }
        }
        catch (WebSocketException)
        {
            // Closed while sending; RunAsync drops the client.
        }
        finally
        {
            client.SendGate.Release();
        }
    }
}
