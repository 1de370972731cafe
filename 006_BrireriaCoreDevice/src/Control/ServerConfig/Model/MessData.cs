/*
 * Input to BindServer, giving a server address, credentials and a player list with its token. The
 * nested PlayerListData is also BindServer's result type, and the demo repository copies
 * data.playerList into it.
 */
using System.Collections.Generic;

namespace Brireria.Core.Device.Control.ServerConfig.Model
{
    public class MessData
    {

        public class PlayerListData
        {
            public string token;
            public List<PlayerData> playerList = new List<PlayerData>();
        }

        public class PlayerData
        {
            public string identifier;
            public bool isUsed;
            public string name;
            public string playerIdentifier;
        }

        public string baseUrl;
        public string password;
        public string username;
        public PlayerListData data;
    }
}
