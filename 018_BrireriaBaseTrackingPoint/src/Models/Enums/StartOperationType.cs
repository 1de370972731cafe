namespace Brireria.Base.TrackingPoint.Models.Enums
{
    /// <summary>
    /// 启动操作类型枚举
    /// </summary>
    public enum StartOperationType
    {
        /// <summary>启动</summary>
        Start,
    }
}
