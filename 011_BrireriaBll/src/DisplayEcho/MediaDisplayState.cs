namespace Brireria.Bll.DisplayEcho
{
    /// <summary>
    /// Where a media echo is shown; ordinal values follow declaration order.
    /// </summary>
    public enum MediaDisplayState
    {
        /// <summary>
        /// 主显示
        /// </summary>
        MainDisplay,
        /// <summary>
        /// 小窗口显示
        /// </summary>
        SmallDisplay,
        /// <summary>
        /// 设备控制中显示
        /// </summary>
        DisplayInDeviceControl,
        /// <summary>
        /// 加载中
        /// </summary>
        Loading
    }
}
