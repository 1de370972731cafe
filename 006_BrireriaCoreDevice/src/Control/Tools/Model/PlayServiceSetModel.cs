/*
 * Names one service to act on; ServiceName starts empty, and PLAYSERVICE_NAME holds the player
 * service's identifier.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;

namespace Brireria.Core.Device.Control.Tools.Model
{
    public class PlayServiceSetModel : ViewModelBase
    {
        public static readonly string PLAYSERVICE_NAME = "nova.priv.terminal.player.PlayService";

        [JsonProperty("serviceName")]
        public string ServiceName { get; set; } = string.Empty;
    }
}
