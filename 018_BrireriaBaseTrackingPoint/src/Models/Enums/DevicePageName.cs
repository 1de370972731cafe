namespace Brireria.Base.TrackingPoint.Models.Enums
{
    /// <summary>
    /// 设备页面名称枚举
    /// </summary>
    public enum DevicePageName
    {
        /// <summary>分组</summary>
        Group,
        /// <summary>设备</summary>
        Device
    }
}
