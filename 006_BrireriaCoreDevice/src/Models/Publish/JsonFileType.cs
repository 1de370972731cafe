namespace Brireria.Core.Device.Models.Publish
{
    /// <summary>
    /// json文件类型
    /// </summary>
    public enum JsonFileType
    {
        /// <summary>
        /// 播放列表文件
        /// </summary>
        PlaylistFile = 1,
        /// <summary>
        /// 单方案播放
        /// </summary>
        PlaySolutionFile,
        /// <summary>
        /// 多方案播放
        /// </summary>
        PlanListFile,
        /// <summary>
        /// 方案映射文件
        /// </summary>
        PlaySolutionRelationFile,
        /// <summary>
        /// 节目排期文件
        /// </summary>
        ScheduleFile,
        /// <summary>
        /// 声音文件
        /// </summary>
        AudioFile
    }
}
