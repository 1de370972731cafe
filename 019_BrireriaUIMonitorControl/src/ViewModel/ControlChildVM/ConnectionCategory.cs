namespace Brireria.UI.MonitorControl.ViewModel.ControlChildVM
{
    /// <summary>
    /// 当前与设备的连接方式（IsSpecificConnection 的参数）：0 有线，2 WIFI
    /// </summary>
    public enum ConnectionCategory
    {
        WiredSettings = 0,
        WifiSettings = 2,
    }
}
