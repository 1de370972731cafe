/*
 * Holds one integer power mode, serialized by Json.NET under the key "mode".
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Brireria.Core.Device.Control.Power.Model
{
    [DataContract]
    public class PowerMode
    {
        [JsonProperty("mode")]
        public int Mode { get; set; }
    }
}
