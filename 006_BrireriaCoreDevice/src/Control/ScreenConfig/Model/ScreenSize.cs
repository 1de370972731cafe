/*
 * A width and height pair, read back by GetRealScreenResolution from the real-resolution endpoint.
 */
using Newtonsoft.Json;


namespace Brireria.Core.Device.Control.ScreenConfig.Model
{
    /// <summary>
    /// 组合网点信息
    /// </summary>
    public class ScreenSize
    {
        [JsonProperty("width")]
        public int Width { get; set; }
        [JsonProperty("height")]
        public int Height { get; set; }
    }
}
