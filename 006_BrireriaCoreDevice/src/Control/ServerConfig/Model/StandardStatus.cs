/*
 * Reply carrying only a status array; GetPlayerExist hands it back inside the raw HTTP response
 * for callers to inspect.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Brireria.Core.Device.Control.ServerConfig.Model
{
    public class StandardStatus
    {
         private List<int> _status;
         [JsonProperty("status")]
         public List<int> Status { get => _status; set => _status = value; }
    }
}
