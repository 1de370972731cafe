/*
 * Pairs a token with a list of PlayerInfo. The parameterless constructor leaves an empty list, and
 * the other stores the given list as is, so passing null leaves PlayerList null.
 */
using System.Collections.Generic;

namespace Brireria.Core.Device.Control.ServerConfig.Model
{
    public class ServerPlayerList
    {
        public ServerPlayerList() { }
        public ServerPlayerList(string token, List<PlayerInfo> playerList)
        {
            Token = token;
            PlayerList = playerList;
        }

        private string _token;
        public string Token {  get => _token; set => _token = value; }
        private List<PlayerInfo> _playerList = new List<PlayerInfo>();
        public List<PlayerInfo> PlayerList { get => _playerList; set => _playerList = value; }

    }
}
