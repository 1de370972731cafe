/*
 * Mirrors PlayRule: DURATION is 0 and TIMES is 1, serialized as names.
 */
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace Brireria.Core.Program.Models.Enums;

/// <summary>
/// 播放规则（副本）
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum CopyOfPlayRule
{
    DURATION,
    TIMES
}
