/*
 * Playback states of a terminal, for use in tracking data.
 */
namespace Brireria.Base.TrackingPoint.Models.Enums
{
    /// <summary>
    /// 播放状态枚举
    /// </summary>
    public enum PlayStatus
    {
        Playing,
        Paused,
        Stopped
    }
}
