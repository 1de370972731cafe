/*
 * Program-management actions a tracking event can carry, from creating, importing and copying
 * programs to previewing, exporting and saving them.
 */
namespace Brireria.Base.TrackingPoint.Models.Enums
{
    /// <summary>
    /// 节目管理操作类型枚举
    /// </summary>
    public enum ProgramManagementOperationType
    {
        NewProgram,
        UsbPlay,
        ImportProgram,
        CopyProgram,
        GenerateProgram,
        DeleteProgram,
        EditProgram,
        PreviewProgram,
        ExportProgram,
        ReadProgram,
        DeviceImportProgram,
        /// <summary>
        /// 保存节目
        /// </summary>
        SaveProgramData
    }
}
