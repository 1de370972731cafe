/*
 * The same eleven names in the same order as WidgetType, VIDEO 0 to SIMPLE_WEATHER 10, serialized
 * as strings.
 */
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace Brireria.Core.Program.Models.Enums;

/// <summary>
/// 素材类型（副本）
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum CopyOfWidgetType
{
    VIDEO,
    PICTURE,
    GIF,
    HTML,
    PLUGIN_H5,
    RICH_TEXT,
    ARCH_TEXT,
    ANALOG_CLOCK,
    DIGITAL_CLOCK,
    SIMPLE_RSS,
    SIMPLE_WEATHER
}
