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
    }
}
