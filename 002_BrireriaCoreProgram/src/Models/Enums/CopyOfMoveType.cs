/*
 * Unlike MoveType, there is no NONE member, so CLOCK_WISE is 4 here but 5 there. The names
 * serialize as strings.
 */
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace Brireria.Core.Program.Models.Enums;

/// <summary>
/// 滚动方式（副本）
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum CopyOfMoveType
{
    MARQUEE_LEFT,
    MARQUEE_RIGHT,
    MARQUEE_DOWN,
    MARQUEE_UP,
    CLOCK_WISE,
    ANTI_CLOCK_WISE,
    PAN_LEFT
}
