namespace Brireria.Base.TrackingPoint.Models.Enums
{
    /// <summary>
    /// 设备标签页点击操作类型枚举
    /// </summary>
    public enum DeviceTabClickOperationType
    {
        /// <summary>监控控制</summary>
        MonitorControl,
        /// <summary>节目制作</summary>
        ProgramProduction,
        /// <summary>排期计划</summary>
        SchedulePlan,
        /// <summary>协议调试</summary>
        ProtocolDebug,
        /// <summary>实时调试</summary>
        RealtimeDebug
    }
}
