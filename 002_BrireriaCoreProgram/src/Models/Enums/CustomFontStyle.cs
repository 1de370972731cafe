using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Brireria.Core.Program.Models.Enums;


/// <summary>
/// CustomFontStyle
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum CustomFontStyle
{
    /// <summary>
    /// NORMAL
    /// </summary>
    [Description("常规")]
    NORMAL = 0,

    /// <summary>
    /// BOLD
    /// </summary>
    [Description("粗体")] BOLD = 1,

    /// <summary>
    /// ITALIC
    /// </summary>
    [Description("斜体")] ITALIC = 2,

    /// <summary>
    /// BOLD_ITALIC
    /// </summary>
    [Description("粗斜体")] BOLD_ITALIC = 3

}
