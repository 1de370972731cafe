namespace brireria.Core.Device.Control.VideoSource.Model
{
    /// <summary>
    /// 非自定义参数
    /// </summary>
    public class ResulutionData
    {
        public ResulutionData()
        {
        }

        /// <summary>
        /// 以分辨率字符串构造，如 "1920x1080p-60"
        /// </summary>
        public ResulutionData(string resolution)
        {
            Resolution = resolution;
        }

        /// <summary>
        /// 分辨率字符串，与 ResolutionRatio.Resolution 同为 "value" 字段
        /// </summary>
        [Newtonsoft.Json.JsonProperty("value")]
        public string Resolution { get; set; }

        /// <summary>
        /// 输出接口  取值见输出接口
        /// </summary>
        public DisplayModelEnum OutputInterface { get; set; }
        /// <summary>
        /// 分辨率值(101:480i…..18:1920X1080p60(4K@60))  见分辨率定义
        /// </summary>
        public int ResulotionValue { get; set; }
    }
}
