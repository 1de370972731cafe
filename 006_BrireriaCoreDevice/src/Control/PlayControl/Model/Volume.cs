/*
 * Stores a volume ratio as a double under the JSON key ratio. The float constructor widens its
 * argument, and the parameterless one leaves Ratio at 0.
 */
using Newtonsoft.Json;

namespace brireria.Core.Device.Control.PlayControl.Model
{
    /// <summary>
    /// 音量
    /// </summary>
    public class Volume
    {
        [JsonProperty("ratio")]
        public double Ratio { get; set; }

        public Volume(float radio)
        {
            Ratio = radio;
        }

        public Volume()
        {

        }
    }
}
