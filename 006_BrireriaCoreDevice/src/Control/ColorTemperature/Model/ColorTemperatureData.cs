/*
 * Carries a single color temperature value, which Json.NET reads and writes under the JSON name
 * colorTemperature.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace brireria.Core.Device.Control.ColorTemperature.Model
{
    [DataContract]
    public class ColorTemperatureData
    {
        [JsonProperty("colorTemperature")]
        public int Value { get; set; } 
    }
}
