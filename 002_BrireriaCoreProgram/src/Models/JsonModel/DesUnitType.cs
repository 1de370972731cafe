namespace Brireria.Core.Program.Models.JsonModel;

/// <summary>
/// 媒体资源对象类型 标准协议传输值
/// </summary>
public enum DesUnitType
{
    /// <summary>
    /// 复制且导入
    /// </summary>
    CopyAndImport = 0,

    /// <summary>
    /// 仅导入
    /// </summary>
    OnlyImport = 1,

    /// <summary>
    /// 媒体文件
    /// </summary>
    Media = 2,

    /// <summary>
    /// 源文件（如办公文档）
    /// </summary>
    File = 3,

    /// <summary>
    /// 已在本地服务器，不需下载
    /// </summary>
    LocalServer = 4,

    /// <summary>
    /// RSS 资源
    /// </summary>
    Rss = 5,
}
