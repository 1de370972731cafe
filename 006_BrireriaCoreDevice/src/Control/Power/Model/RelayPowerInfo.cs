/*
 * Wraps the relay power entries under the JSON key "relayStatus".
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Brireria.Core.Device.Control.Power.Model
{
    [DataContract]
    public class RelayPowerInfo
    {
        /// <summary>
        /// Starts as an empty list, so a new instance can be iterated or added to without a null
        /// check.
        /// </summary>
        [JsonProperty("relayStatus")]
        public List<RelayPower> RelayStatus { get; set; } = new List<RelayPower>();
    }
}
