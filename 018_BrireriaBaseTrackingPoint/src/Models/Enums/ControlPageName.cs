namespace Brireria.Base.TrackingPoint.Models.Enums
{
    /// <summary>
    /// 控制页面名称枚举
    /// </summary>
    public enum ControlPageName
    {
        /// <summary>
        /// 分组控制
        /// </summary>
        GroupControl,

        /// <summary>
        /// 设备控制
        /// </summary>
        DeviceControl
    }
}
