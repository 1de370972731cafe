using System.ComponentModel;

namespace Brireria.Core.Program.Models.Enums;

/// <summary>
/// 页面的宽高比
/// </summary>
public enum AspectRatioEnum
{
    /// <summary>
    /// 按照初始化状态的宽高 
    /// </summary>
    [Description("按照初始化状态的宽高")]
    AsInit = 0,

    /// <summary>
    /// 4：3比例
    /// </summary>
    [Description("4:3")]
    As4_3 = 2,

    /// <summary>
    /// 16：9比例
    /// </summary>
    [Description("16:9")]
    As16_9 = 3,

    /// <summary>
    /// 自定义比例
    /// </summary>
    [Description("自定义比例")]
    AsCustom = 4,
}
