namespace Brireria.Base.TrackingPoint.Models.Enums
{
    /// <summary>
    /// 发布操作类型枚举
    /// </summary>
    public enum PublishOperationType
    {
        /// <summary>
        /// 单个发布
        /// </summary>
        PublishSingle,

        /// <summary>
        /// 批量发布
        /// </summary>
        PublishBatch
    }
}
