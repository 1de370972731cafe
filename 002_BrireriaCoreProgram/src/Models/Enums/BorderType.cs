/*
 * NoneBorder is 0, ColorBorder 1 and PatternBorder 2. With no StringEnumConverter attribute, the
 * values serialize as numbers.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Brireria.Core.Program.Models.Enums;

/// <summary>
///边框样式
/// </summary>
public enum BorderType
{
    [Description("表示无边框")] NoneBorder = 0,
    [Description("表示颜色(颜色值)")] ColorBorder = 1,
    [Description("表示图案(图片)")] PatternBorder = 2,
}
