namespace Brireria.Core.Device.WebSocketChannel.Model.ScreenSource
{
    /// <summary>
    /// 切源步骤
    /// </summary>
    public enum SourceSwitchStep
    {
        /// <summary>
        /// 切换前
        /// </summary>
        BeforeSwitch = 1,

        /// <summary>
        /// 切换后
        /// </summary>
        AfterSwitch = 2
    }
}
