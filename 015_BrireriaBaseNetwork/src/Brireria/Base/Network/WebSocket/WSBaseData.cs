namespace Brireria.Base.Network.WebSocket
{
    /// <summary>
    /// Base of the data models carried in a WSMessage.
    /// </summary>
    public class WSBaseData
    {
    }
}
