namespace Brireria.Base.TrackingPoint.Models.Enums
{
    /// <summary>
    /// 屏幕状态枚举
    /// </summary>
    public enum ScreenStatus
    {
        /// <summary>
        /// 开
        /// </summary>
        On,

        /// <summary>
        /// 关
        /// </summary>
        Off
    }
}
