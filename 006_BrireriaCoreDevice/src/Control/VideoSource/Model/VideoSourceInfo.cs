namespace brireria.Core.Device.Control.VideoSource.Model
{
    /// <summary>
    /// 视频源列表中的一个视频源
    /// </summary>
    public class VideoSourceInfo
    {
        /// <summary>
        /// 视频源编号，与 AllVideoSourceInfo.CurrentSource 对应
        /// </summary>
        public int SourceNum { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// 是否内部源（Android）
        /// </summary>
        public bool IsInternalSource { get; set; }
        public bool LinkStatus { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public double Rate { get; set; }
        /// <summary>
        /// 父源编号，-1 表示没有父源
        /// </summary>
        public int ParentId { get; set; }
        public int SourceDepth { get; set; }
        public int HDRMode { get; set; }
        public int ColorSpace { get; set; }
        public List<Resolutions> SupportResolutions { get; set; }
        public List<double> SourceFPS { get; set; }
        public HdmiInfo HdmiInfo { get; set; }
        public bool SupportCustomResolution { get; set; }
        /// <summary>
        /// 设置给信号源的 EDID 分辨率，没有时为 null
        /// </summary>
        public EdidInfo EdidInfo { get; set; }

        /// <summary>
        /// 设置的分辨率：有 EDID 时取 EDID，否则取当前分辨率
        /// </summary>
        public int GetSettingWidth() => EdidInfo?.Width > 0 ? EdidInfo.Width : Width;
        public int GetSettingHeight() => EdidInfo?.Height > 0 ? EdidInfo.Height : Height;
        public double GetSettingRate() => EdidInfo?.Rate > 0 ? EdidInfo.Rate : Rate;
    }
}
