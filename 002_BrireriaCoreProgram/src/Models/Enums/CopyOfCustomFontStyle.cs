using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace Brireria.Core.Program.Models.Enums;

/// <summary>
/// CopyOfCustomFontStyle
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum CopyOfCustomFontStyle
{
    /// <summary>
    /// BOLD
    /// </summary>
    BOLD = 0,

    /// <summary>
    /// NORMAL
    /// </summary>
    NORMAL = 1,

    /// <summary>
    /// ITALIC
    /// </summary>
    ITALIC = 2,

    /// <summary>
    /// BOLD_ITALIC
    /// </summary>
    BOLD_ITALIC = 3
}
