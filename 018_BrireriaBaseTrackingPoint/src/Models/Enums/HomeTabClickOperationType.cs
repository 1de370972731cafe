namespace Brireria.Base.TrackingPoint.Models.Enums
{
    /// <summary>
    /// 首页标签页点击操作类型枚举
    /// </summary>
    public enum HomeTabClickOperationType
    {
        /// <summary>全部</summary>
        All,
        /// <summary>在线</summary>
        Online,
        /// <summary>离线</summary>
        Offline
    }
}
