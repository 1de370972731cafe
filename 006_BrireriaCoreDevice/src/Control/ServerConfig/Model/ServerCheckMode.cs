/*
 * Reply of the Host request; CheckServerEnable treats the server as usable only when the first
 * status equals RequestOk.
 */
using Newtonsoft.Json;
using System.Collections.Generic;


namespace Brireria.Core.Device.Control.ServerConfig.Model
{
    public class ServerCheckMode
    {
        private List<int> _status;
        [JsonProperty("status")]
        public List<int> Status { get => _status; set => _status = value; }
    }
}
