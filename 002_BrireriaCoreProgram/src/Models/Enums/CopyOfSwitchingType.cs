/*
 * Holds only the first two SwitchingType members, PAGE_SWITCH 0 and SCROLL 1.
 */
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace Brireria.Core.Program.Models.Enums;

/// <summary>
/// 文本切换动画（副本）
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum CopyOfSwitchingType
{
    PAGE_SWITCH,
    SCROLL
}
