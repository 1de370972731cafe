using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using System.ComponentModel;

namespace Brireria.Core.Program.Models.Enums;

/// <summary>
/// 渐变特效类型
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum ColorfulTextEffectType
{
    /// <summary>
    /// 水平渐变效果
    /// </summary> 
    [Description("水平渐变效果")]
    GRADIENT_HORIZONTAL = 0b0000_0000,

    /// <summary>
    /// 垂直渐变效果
    /// </summary>
    [Description("垂直渐变效果")]
    GRADIENT_VERTICAL = 0b0000_0001,

    /// <summary>
    /// 倾斜渐变效果
    /// </summary>
    [Description("倾斜渐变效果")]
    GRADIENT_OBLIQUE = 0b0000_0010,

    /// <summary>
    /// 渐隐渐现
    /// </summary>
    [Description("渐隐渐现")]
    FADE_IN_FADE_OUT = 0b0000_0011,

    /// <summary>
    /// 纹理
    /// </summary>
    [Description("纹理")]
    TEXTURE = 0b0000_0100
}
