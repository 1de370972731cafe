namespace Brireria.Core.Program.Models.Enums;

/// <summary>
/// 终端边框样式（Border.Style 的规格值）
/// </summary>
public enum BorderCornerStyle
{
    /// <summary>
    /// 纯色
    /// </summary>
    FILL_SQUARE = 0,

    /// <summary>
    /// 素材边框-素材填充
    /// </summary>
    IMAGE = 3
}
