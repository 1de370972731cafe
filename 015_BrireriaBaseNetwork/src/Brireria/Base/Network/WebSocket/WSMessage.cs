namespace Brireria.Base.Network.WebSocket
{
    /// <summary>
    /// One WebSocket message in either direction: {"topic": "...", "data": {...}}.
    /// </summary>
    public class WSMessage<T>
    {
        public string topic { get; set; }

        public T data { get; set; }

        /// <summary>
        /// The payload, for readers that take it through a call.
        /// </summary>
        public T GetData()
        {
            return data;
        }
    }
}
