/*
 * StringEnumConverter writes the names, numbered DEFAULT 0 through ABS_TEMPORARILY_PLAY 3.
 */
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace Brireria.Core.Program.Models.Enums;

/// <summary>
/// 插播时顺序
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum PickType
{
    DEFAULT,
    TEMPORARILY_REPLACE,
    RELATIVE_TEMPORARILY_PLAY,
    ABS_TEMPORARILY_PLAY
}
