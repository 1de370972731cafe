namespace Brireria.Core.TaskCenter
{
    /// <summary>
    /// 任务类型
    /// Play, Schedule, DownLoad and DownLoadLog are other names the callers use for the same
    /// types, so an executor registered under one name runs tasks created under the other.
    /// </summary>
    public enum TaskType
    {
        /// <summary>
        /// 发布节目
        /// </summary>
        PublishPlaylist = 0,

        /// <summary>
        /// 发布小程序
        /// </summary>
        PublishMiniProgram = 1,

        /// <summary>
        /// 发布排期
        /// </summary>
        PublishSchedule = 2,

        /// <summary>
        /// 下载
        /// </summary>
        Download = 3,

        /// <summary>
        /// 发布绘制
        /// </summary>
        PublishDrawing = 4,

        /// <summary>
        /// 批量发布绘制
        /// </summary>
        BatchPublishDrawing = 5,

        Play = PublishPlaylist,
        Schedule = PublishSchedule,
        DownLoad = Download,
        DownLoadLog = Download
    }
}
