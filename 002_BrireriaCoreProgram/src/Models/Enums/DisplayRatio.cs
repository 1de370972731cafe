using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using System.ComponentModel;

namespace Brireria.Core.Program.Models.Enums;

/// <summary>
/// DisplayRatio
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum DisplayRatio
{
    /// <summary>
    /// FULL
    /// </summary>
    [Description("铺满")] FULL = 0,

    /// <summary>
    /// ORIGINAL_SIZE
    /// </summary>
    [Description("原始大小")] ORIGINAL_SIZE = 1,

    /// <summary>
    /// ORIGINAL_RATIO
    /// </summary>
    [Description("原始比例")] ORIGINAL_RATIO = 2,

    /// <summary>
    /// R16_9
    /// </summary>
    [Description("16:9")] R16_9 = 3,

    /// <summary>
    /// R4_3
    /// </summary>
    [Description("4:3")] R4_3 = 4,

    /// <summary>
    /// CUSTOM
    /// </summary>
    [Description("自定义")] CUSTOM = 5
}
