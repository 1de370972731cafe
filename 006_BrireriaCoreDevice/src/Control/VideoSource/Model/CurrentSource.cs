/*
 * Request and reply payload for SwitchSource, which names the source to play as a VideoSourceType
 * number and says how switching is adjusted.
 */
namespace brireria.Core.Device.Control.VideoSource.Model
{
    public enum VideoAdjustMode
    {
        HDMIFrist = 0,
        Manual = 1,
        Timing = 2
    }

    public class CurrentSource
    {
        /// <summary>
        /// 取值见VideoSourceType
        /// </summary>
        public int VideoSourceType { get; set; }
        public VideoAdjustMode AdjustMode { get; set; }
    }
}
