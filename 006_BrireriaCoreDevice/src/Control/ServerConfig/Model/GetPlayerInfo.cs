/*
 * Carries the login that GetPlayerToken sends as the POST body, serialised with the keys username,
 * password and playerType; the constructor sets all three, using playerType 2 when the caller
 * passes none.
 */
using Newtonsoft.Json;

namespace Brireria.Core.Device.Control.ServerConfig.Model
{
    public class GetPlayerInfo
    {
        public GetPlayerInfo(string userName, string password, int playerType = 2)
        {
            UserName = userName;
            Password = password;
            PlayerType = playerType;
        }

        private string _userName;
        [JsonProperty("username")]
        public string UserName { get => _userName; set => _userName = value; }
        private string _password;
        [JsonProperty("password")]
        public string Password { get => _password; set => _password = value; }
        private int _playerType;
        [JsonProperty("playerType")]
        public int PlayerType { get => _playerType; set => _playerType = value; }
    }
}
