using Newtonsoft.Json;

namespace brireria.Core.Device.Control.VideoSource.Model
{
    /// <summary>
    /// 信号源的 EDID 分辨率，如 {"width":1920,"height":1080,"rate":60.0}
    /// </summary>
    public class EdidInfo
    {
        [JsonProperty("width")]
        public int Width { get; set; }

        [JsonProperty("height")]
        public int Height { get; set; }

        [JsonProperty("rate")]
        public float Rate { get; set; }
    }
}
