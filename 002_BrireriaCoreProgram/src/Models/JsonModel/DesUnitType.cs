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
}
