/*
 * Plain holder for a server address, credentials and the server's player list. ServerMessage
 * starts as an empty ServerPlayerList, so it is non-null until a caller assigns null.
 */
namespace Brireria.Core.Device.Control.ServerConfig.Model
{
    public class ServerInfo
    {
        private string baseUrl;

        public string BaseUrl { get => baseUrl; set => baseUrl = value; }
        private string password;

        public string Password { get => password; set => password = value; }
        private string username;

        public string Username { get => username; set => username = value; }
        private ServerPlayerList _serverMessage = new ServerPlayerList();

        public ServerPlayerList ServerMessage { get => _serverMessage; set => _serverMessage = value; }
    }


}
