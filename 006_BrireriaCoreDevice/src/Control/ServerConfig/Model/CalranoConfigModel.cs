/*
 * Holds the device's bind state with a player-management server, together with the login fields,
 * the server's player list and the player the user picked. Each property stores its value through
 * the base class's SetProperty. The JsonProperty names map the first seven properties to the
 * camel-case keys read by GetBindStatus, while SelectedPlayer, IsComplete and IsFailed carry no
 * such name. DataReset returns everything to its starting state so the same instance can serve
 * another bind attempt.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;

namespace Brireria.Core.Device.Control.ServerConfig.Model
{
    public class CalranoConfigModel:ViewModelBase
    {
        private bool _isBind;

        [JsonProperty("isBind")]
        public bool IsBind { get => _isBind; set => SetProperty(ref _isBind, value); }

        private string _errorDescription;
        [JsonProperty("errorDescription")]
        public string ErrorDescription { get => _errorDescription; set => SetProperty(ref _errorDescription, value); }

        private string _baseUrl;
        [JsonProperty("baseUrl")]
        public string BaseUrl { get => _baseUrl; set => SetProperty(ref _baseUrl, value); }

        private string _serverPlayerName;
        [JsonProperty("serverPlayerName")]
        public string ServerPlayerName { get => _serverPlayerName; set => SetProperty(ref _serverPlayerName, value); }
        private string _password;
        [JsonProperty("password")]
        public string Password { get => _password; set => SetProperty(ref _password, value); }
        private string _username;
        [JsonProperty("username")]
        public string UserName { get => _username; set => SetProperty(ref _username, value); }
        /// <summary>
        /// Starts as an empty model, so DataModel.PlayerList can be read before any reply arrives.
        /// </summary>
        private PlayerDataModel _dataModel = new PlayerDataModel();
        [JsonProperty("data")]
        public PlayerDataModel DataModel { get => _dataModel; set => SetProperty(ref _dataModel, value); }

        private PlayerModel _selectedPlayer = new PlayerModel();
        public PlayerModel SelectedPlayer { get => _selectedPlayer; set => SetProperty(ref _selectedPlayer, value); }

        private bool _isComplete;
        public bool IsComplete { get => _isComplete; set => SetProperty(ref _isComplete, value); }

        private bool _isFailed;
        public bool IsFailed { get => _isFailed; set => SetProperty(ref _isFailed, value); }

        /// <summary>
        /// Strings become empty rather than null, and both nested models are replaced by new
        /// instances, so code still holding the old DataModel or SelectedPlayer keeps the old
        /// objects, not the reset ones; every assignment goes through SetProperty.
        /// </summary>
        public void DataReset()
        {
            IsBind = false;
            ErrorDescription = "";
            BaseUrl = "";
            ServerPlayerName = "";
            UserName = "";
            Password = "";
            DataModel = new PlayerDataModel();
            SelectedPlayer = new PlayerModel();
            IsComplete = false;
            IsFailed = false;
        }
    }

}
