/*
 * Same four names and order as PickType, DEFAULT 0 through ABS_TEMPORARILY_PLAY 3.
 */
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace Brireria.Core.Program.Models.Enums;

/// <summary>
/// 插播时顺序（副本）
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum CopyOfPickType
{
    DEFAULT,
    TEMPORARILY_REPLACE,
    RELATIVE_TEMPORARILY_PLAY,
    ABS_TEMPORARILY_PLAY
}
