namespace Brireria.Bll.ProgramScheduleCommon
{
    /// <summary>
    /// 节目单导出错误码
    /// </summary>
    public enum ExportErrorCode
    {
        /// <summary>
        /// 成功
        /// </summary>
        Success = 0,
        /// <summary>
        /// 空间不足
        /// </summary>
        SpaceNotEnough = 1,
        /// <summary>
        /// 取消
        /// </summary>
        Cancel = 2
    }

    /// <summary>
    /// 节目单导入的错误码
    /// </summary>
    public enum ImportErrorCode
    {
        /// <summary>
        /// 成功
        /// </summary>
        Success = 0,
        /// <summary>
        /// 没有永久有效的节目单
        /// </summary>
        NotPermanentlyValid = 1,
        /// <summary>
        /// 空间不足
        /// </summary>
        SpaceNotEnough = 2,
    }

    /// <summary>
    /// 进度状态
    /// </summary>
    public enum ProgressStatus
    {
        /// <summary>
        /// 协议处理中
        /// </summary>
        ProtocolProcessing,
        /// <summary>
        /// 媒体拷贝处理中
        /// </summary>
        MediaCopy,
        /// <summary>
        /// 完成
        /// </summary>
        Finish,
        /// <summary>
        /// 失败
        /// </summary>
        Failed
    }
}
