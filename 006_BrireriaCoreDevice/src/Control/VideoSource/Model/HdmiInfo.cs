using Newtonsoft.Json;

namespace brireria.Core.Device.Control.VideoSource.Model
{
    /// <summary>
    /// 视频源的 HDMI 能力，如 {"bandWidth":0,"pixelUpperLimit":153,"minWidth":512,"maxWidth":4096,"algorithmType":"cvt_rb"}
    /// </summary>
    public class HdmiInfo
    {
        [JsonProperty("bandWidth")]
        public int MaxBandWidth { get; set; }
        public int PixelUpperLimit { get; set; }
        public int MinWidth { get; set; }
        public int MaxWidth { get; set; }
        public int MinHeight { get; set; }
        public int MaxHeight { get; set; }
        public string AlgorithmType { get; set; }
    }
}
