/*
 * Reply of the playerIdentifier request: a status array and a data object whose identifierList
 * holds identifier strings. Neither property has a default, so both are null unless the reply sets
 * them.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Brireria.Core.Device.Control.ServerConfig.Model
{
    public class PlayerIdentifierData
    {
        [JsonProperty("status")]
        public List<int> Status { get; set; }
        [JsonProperty("data")]
        public DataClass Data { get; set; }
    }

    public class DataClass
    {
        [JsonProperty("identifierList")]
        public List<string> IdentifierList { get; set; }
    }
}
