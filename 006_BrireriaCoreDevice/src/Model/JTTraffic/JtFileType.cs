/*
 * Lists file kinds with implicit values 0 to 4, from RegularPrograms to PlayLogs.
 */
namespace Brireria.Core.Device.Model.JTTraffic
{
    /// <summary>
    /// 话媒文件类型
    /// 常规节目文件、部分更新构建文件、
    /// 媒体文件、操作日志文件、播放日志文件
    /// </summary>
    public enum JtFileType
    {
        RegularPrograms,
        PartialUpdate,
        MediaFiles,
        OperationLog,
        PlayLogs,
    }
}
