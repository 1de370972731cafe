using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Brireria.Core.Program.Models.Enums;

/// <summary>
/// 滚动方式
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum MoveType
{
    /// <summary>
    /// 向左移动 
    /// </summary>
    [Description("向左移动")]
    MARQUEE_LEFT,

    /// <summary>
    ///  向右移动
    /// </summary>
    [Description("向右移动")]
    MARQUEE_RIGHT,

    /// <summary>
    /// 向下移动
    /// </summary>
    [Description("向下移动")]
    MARQUEE_DOWN,

    /// <summary>
    /// 向上移动
    /// </summary>
    [Description("向上移动")]
    MARQUEE_UP,

    /// <summary>
    /// 无
    /// </summary>
    [Description("无")]
    NONE,

    /// <summary>
    /// 顺时针
    /// </summary>
    [Description("顺时针")]
    CLOCK_WISE,

    /// <summary>
    /// 逆时针
    /// </summary>
    [Description("逆时针")]
    ANTI_CLOCK_WISE,
    /// <summary>
    /// 平移
    /// </summary>
    [Description("平移")]
    PAN_LEFT
}
