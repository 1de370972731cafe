using System.ComponentModel;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace Brireria.Core.Program.Models.JsonModel.AnalogClockMedia;

/// <summary>
/// 刻度形状
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum ScaleShape
{
    /// <summary>
    /// 方形
    /// </summary>
    [Description("方形")]
    RECTANGLE,

    /// <summary>
    /// 椭圆形
    /// </summary>
    [Description("椭圆形")]
    OVAL,

    /// <summary>
    /// 数字
    /// </summary>
    [Description("数字")]
    DIGITAL
}
