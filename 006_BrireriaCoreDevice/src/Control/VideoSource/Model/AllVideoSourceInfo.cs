/*
 * Snapshot of the whole video-source state returned by GetALLVideoSourceInfo: playback conditions,
 * stitching and zoom values, configured and current south mode, the active source number and the
 * list of sources.
 */
namespace brireria.Core.Device.Control.VideoSource.Model
{
    public class AllVideoSourceInfo
    {
        public VideoConditions Conditions { get; set; }
        public int StitchingMode { get; set; }
        public int VideoZoom { get; set; }
        /// <summary>
        /// 0：关闭；1：单源直接播放；2：单源监听，自动播放
        /// </summary>
        public int SouthMode { get; set; }
      
        /// <summary>
        /// 当前南向模式，主要用来捕获自定义时钟致用户手动切换南向模式的情况，目前暂时只有5和7吋小板电视支持
        /// </summary>
        public int CurrentSouthMode { get; set; }

        /// <summary>
        /// 当前视频源编号
        /// </summary>
        public int CurrentSource { get; set; }
        public List<VideoSourceInfo> VideoSourceList { get; set; }
    }
}
