/*
 * Same names and values as DisplayRatio, 0 through 5. StringEnumConverter serializes them as their
 * names.
 */
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace Brireria.Core.Program.Models.Enums;

/// <summary>
/// CopyOfDisplayRatio
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum CopyOfDisplayRatio
{
    FULL = 0,
    ORIGINAL_SIZE = 1,
    ORIGINAL_RATIO = 2,
    R16_9 = 3,
    R4_3 = 4,
    CUSTOM = 5
}
