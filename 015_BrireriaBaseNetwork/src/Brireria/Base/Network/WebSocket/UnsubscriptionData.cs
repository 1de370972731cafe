using Newtonsoft.Json;

namespace Brireria.Base.Network.WebSocket
{
    /// <summary>
    /// Data of an unsubscribe message.
    /// </summary>
    public class UnsubscriptionData
    {
        public UnsubscriptionData(List<string> topics)
        {
            Topics = topics;
        }

        [JsonProperty("topics")]
        public List<string> Topics { get; set; }
    }
}
