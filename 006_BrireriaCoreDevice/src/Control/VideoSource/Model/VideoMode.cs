/*
 * Payload for GetVideoMode and SetVideoMode, carrying the south switching method, the module type
 * text and a switching-mode number.
 */
namespace brireria.Core.Device.Control.VideoSource.Model
{
    public class VideoMode
    {

        /// <summary>
        /// 南向切换方式（取值见南向切换方式定义）
        /// </summary>
        public VideoSouthModes Southmode { get; set; }
        /// <summary>
        /// 模块类型，如 "VIDEO_SOURCE_SWITCH"
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 视频源切换模式
        /// </summary>
        public int VideoModeType { get; set; }
    }
    /// <summary>
    /// Only 1 (custom) and 2 (automatic) are named, and no member stands for 0.
    /// </summary>
    public enum VideoSouthModes
    {
        CUSTOMMODE = 1,
        AUTOMODE = 2,
    }
}
