namespace Brireria.Core.TaskCenter
{
    /// <summary>
    /// 任务中心提示类型
    /// Green and Red are the download task center's names for IsNew and Failed; UnRead_Failed is
    /// the failure left over from the previous run.
    /// </summary>
    public enum TaskCenterTipType
    {
        /// <summary>
        /// 无提示
        /// </summary>
        None = 0,

        /// <summary>
        /// 有新完成的任务
        /// </summary>
        IsNew = 1,

        /// <summary>
        /// 有失败的任务
        /// </summary>
        Failed = 2,

        UnRead_Failed = Failed,
        Green = IsNew,
        Red = Failed
    }
}
