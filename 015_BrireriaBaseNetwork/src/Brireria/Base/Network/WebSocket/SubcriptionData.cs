using Newtonsoft.Json;

namespace Brireria.Base.Network.WebSocket
{
    /// <summary>
    /// Data of a subscribe message; a sticky topic also delivers its last value at once.
    /// </summary>
    public class SubcriptionData
    {
        public SubcriptionData(List<string> topics, bool isSticky)
        {
            Topics = topics;
            IsSticky = isSticky;
        }

        [JsonProperty("topics")]
        public List<string> Topics { get; set; }

        [JsonProperty("isSticky")]
        public bool IsSticky { get; set; }
    }
}
