/*
 * Current output resolution as reported by GetResolution, holding a custom flag, an interface,
 * width, height and refresh numbers, and the combined resolution text.
 */
namespace brireria.Core.Device.Control.VideoSource.Model
{
    /// <summary>
    /// 返回
    /// </summary>
    public class ResolutionRatio
    {
        public int IsCustom { get; set; }
        public int Interface { get; set; }
        public int WidthValue { get; set; }
        public int HeightValue { get; set; }
        public int RefreshValue { get; set; }
        /// <summary>
        /// 分辨率文本，如 "1920x1080p-60"
        /// </summary>
        [Newtonsoft.Json.JsonProperty("value")]
        public string Resolution { get; set; }

      
    }
}
