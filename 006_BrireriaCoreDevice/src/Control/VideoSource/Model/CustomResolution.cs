namespace brireria.Core.Device.Control.VideoSource.Model
{
    /// <summary>
    /// Custom resolution given as one numeric code, unlike RecCustomResolution, which gives
    /// explicit dimensions.
    /// </summary>
    public class CustomResolution
    {    
        /// <summary>
        /// 为自定义分辨率值，取值见自定义分辨率定义？？
        /// </summary>
        public int DataValue { get; set; }
        /// <summary>
        /// 输出接口 DISPLAY_INTERFACE_VGA(3)
        /// </summary>
        public int Intervace { get; set; }     
    }

    /// <summary>
    /// Width and height are in pixels and RefreshRate is in Hz, for example 1920, 1080 and 60.
    /// Intervace refers to interface 3, and IsCustom is 1.
    /// </summary>
    public class RecCustomResolution
    {
        /// <summary>
        /// 宽度 单位像素
        /// </summary>
        public int WidthValue { get; set; }
        /// <summary>
        /// 高度 单位像素
        /// </summary>
        public int HeightValue { get; set; }
        /// <summary>
        /// 帧率 单位HZ
        /// </summary>
        public int RefreshRate { get; set; }
        /// <summary>
        ///  输出接口 DISPLAY_INTERFACE_VGA(3)
        /// </summary>
        public int Intervace { get; set; }
        /// <summary>
        /// 是否自定义 1
        /// </summary>
        public int IsCustom { get; set; }
        /// <summary>
        /// true：立即生效；false：重启生效，设备回复实际将用的分辨率
        /// </summary>
        public bool ImmediatelySetUp { get; set; }
        /// <summary>
        /// 宽度 单位像素
        /// </summary>
        public int Width { get; set; }
        /// <summary>
        /// 高度 单位像素
        /// </summary>
        public int Height { get; set; }
        /// <summary>
        /// 帧率 单位HZ
        /// </summary>
        public int Rate { get; set; }
    }
}
