/*
 * Same seven names in the same order as PickPolicy, serialized as names by StringEnumConverter.
 */
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace Brireria.Core.Program.Models.Enums;

/// <summary>
/// 播放策略（副本）
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum CopyOfPickPolicy
{
    ORDER,
    ORDER_n,
    RANDOM_ORDER,
    RANDOM_ORDER_n,
    RANDOM,
    RANDOM_n,
    RANDOM_ESCAPE_n
}
