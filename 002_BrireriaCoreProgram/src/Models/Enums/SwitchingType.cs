using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Brireria.Core.Program.Models.Enums;

/// <summary>
/// 文本切换动画
/// </summary>            
[JsonConverter(typeof(StringEnumConverter))]
public enum SwitchingType
{
    /// <summary>
    /// 页面翻转
    /// </summary>
    PAGE_SWITCH,

    /// <summary>
    /// 无线循环
    /// </summary>
    SCROLL,

    /// <summary>
    /// 固定
    /// </summary>
    STATIC,

    /// <summary>
    /// 表格翻滚
    /// </summary>
    SCROLL_TABLE,

    /// <summary>
    /// 表格页切
    /// </summary>
    PAGE_SWITCH_TABLE
}
