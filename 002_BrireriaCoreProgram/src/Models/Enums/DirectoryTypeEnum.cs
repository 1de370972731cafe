namespace Brireria.Core.Program.Models.Enums;

/// <summary>
/// 文件夹类型枚举
/// </summary>
public enum DirectoryTypeEnum
{
    /// <summary>
    /// 驱动器
    /// </summary>
        Driver,

        /// <summary>
        /// 文件夹
        /// </summary>
        Folder,

        /// <summary>
        /// 文件
        /// </summary>
        File
}
