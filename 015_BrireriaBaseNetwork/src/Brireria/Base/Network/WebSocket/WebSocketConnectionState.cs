namespace Brireria.Base.Network.WebSocket
{
    /// <summary>
    /// Reported by name through BrireriaWebSocketClient.ConnectionStatusChanged.
    /// </summary>
    public enum WebSocketConnectionState
    {
        Connecting,
        Connected,
        Disconnected,
        Closed
    }
}
