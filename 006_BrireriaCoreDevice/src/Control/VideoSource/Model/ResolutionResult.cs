using Newtonsoft.Json;

namespace brireria.Core.Device.Control.VideoSource.Model
{
    /// <summary>
    /// 支持的输出视频分辨率列表，终端以 {"result":[{"value":"1920x1080p-60"}]} 返回
    /// </summary>
    public class ResolutionResult
    {
        [JsonProperty("result")]
        public List<ResolutionRatio> Resolutions { get; set; } = new List<ResolutionRatio>();
    }
}
