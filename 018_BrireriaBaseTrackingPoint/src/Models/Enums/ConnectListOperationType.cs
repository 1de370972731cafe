namespace Brireria.Base.TrackingPoint.Models.Enums
{
    /// <summary>
    /// 连接列表操作类型枚举
    /// </summary>
    public enum ConnectListOperationType
    {
        /// <summary>
        /// 设备状态上报
        /// </summary>
        DeviceStatusReport
    }
}
