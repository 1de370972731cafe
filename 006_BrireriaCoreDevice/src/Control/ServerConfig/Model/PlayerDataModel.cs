/*
 * Holds a server token and its player list, both stored through SetProperty and mapped to the keys
 * token and playerList. It is the data part of PlayerToken, whose Token GetPlayerToken returns,
 * and of CalranoConfigModel. The parameterless constructor keeps the empty list, while the other
 * assigns whatever list it is given.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Brireria.Base.Uitls.Models;

namespace Brireria.Core.Device.Control.ServerConfig.Model
{
 
    public class PlayerDataModel : ViewModelBase
    {
        private string _token;
        [JsonProperty("token")]
        public string Token { get => _token; set => SetProperty(ref _token, value); }
        private List<PlayerModel> _playerList = new List<PlayerModel>();
        [JsonProperty("playerList")]
        public List<PlayerModel> PlayerList { get => _playerList; set => SetProperty(ref _playerList, value); }

        public PlayerDataModel()
        {

        }

        public PlayerDataModel(string token, List<PlayerModel> playerList)
        {
            Token = token;
            PlayerList = playerList;
        }
    }
}
