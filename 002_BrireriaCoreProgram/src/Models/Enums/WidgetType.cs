using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Brireria.Core.Program.Models.Enums;

/// <summary>
/// 素材类型
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum WidgetType
{
    /// <summary>
    /// 视频素材
    /// </summary>
    [Description("视频素材")]
    VIDEO,

    /// <summary>
    /// 图片素材
    /// </summary>
    [Description("图片素材")]
    PICTURE,

    /// <summary>
    /// GIF动态图片素材
    /// </summary>
    [Description("GIF动态图片素材")]
    GIF,

    /// <summary>
    /// HTML素材
    /// </summary>
    [Description("HTML素材")]
    HTML,

    /// <summary>
    /// H5插件
    /// </summary>
    [Description("H5插件")]
    PLUGIN_H5,

    /// <summary>
    /// 富文本素材
    /// </summary>
    [Description("富文本素材")]
    RICH_TEXT,

    /// <summary>
    /// 跑播文字素材
    /// </summary>
    [Description("跑播文字素材")]
    ARCH_TEXT,

    /// <summary>
    /// 模拟时钟素材
    /// </summary>
    [Description("模拟时钟素材")]
    ANALOG_CLOCK,

    /// <summary>
    /// 数字时钟素材
    /// </summary>
    [Description("数字时钟素材")]
    DIGITAL_CLOCK,

    /// <summary>
    /// 简易RSS素材
    /// </summary>
    [Description("简易RSS素材")]
    SIMPLE_RSS,

    /// <summary>
    /// 简易天气素材
    /// </summary>
    [Description("简易天气素材")]
    SIMPLE_WEATHER
}
