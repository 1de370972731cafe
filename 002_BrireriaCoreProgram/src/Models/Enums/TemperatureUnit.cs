using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using System.ComponentModel;

namespace Brireria.Core.Program.Models.Enums;

/// <summary>
/// 温度显示的单位
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum TemperatureUnit
{
    /// <summary>
    /// 摄氏度
    /// </summary>
    [Description("摄氏度")]
    Celsius,

    /// <summary>
    /// 华氏度
    /// </summary>
    [Description("华氏度")]
    Fahrenheit
}
