using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;

namespace Brireria.Core.Device.Control.TimeManager.Model
{
    /// <summary>
    /// Tells whether a LoRa module is present on the terminal.
    /// </summary>
    public class LoraInfo
    {
        /// <summary>
        /// lora是否存在
        /// </summary>
        [JsonProperty("exist")]
        public bool IsExisted { get; set; }
    }
}
