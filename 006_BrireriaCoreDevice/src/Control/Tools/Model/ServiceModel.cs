/*
 * Reports one service's name and run state, where 0 is stopped and 1 is started; a new instance
 * defaults to 0, which reads as stopped.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;

namespace Brireria.Core.Device.Control.Tools.Model
{
    public class ServiceModel : ViewModelBase
    {
        public static readonly int SERVICE_STATE_STOP = 0;
        public static readonly int SERVICE_STATE_START = 1;

        [JsonProperty("state")]
        public int State { get; set; }

        [JsonProperty("serviceName")]
        public string ServiceName { get; set; } = string.Empty;
    }
}
