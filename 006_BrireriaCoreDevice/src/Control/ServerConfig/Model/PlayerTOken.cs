/*
 * Reply of the Players request; GetPlayerToken accepts it only when the first status is RequestOk
 * and the data part is present, and then returns its token.
 */
using Newtonsoft.Json;

using System.Collections.Generic;


namespace Brireria.Core.Device.Control.ServerConfig.Model
{
    public class PlayerToken
    {
        private List<int> _status;
        [JsonProperty("status")]
        public List<int> Status { get => _status; set => _status = value; }
        private PlayerDataModel _dataModel;
        [JsonProperty("data")]
        public PlayerDataModel DataModel { get => _dataModel; set => _dataModel = value; }
    }
}
