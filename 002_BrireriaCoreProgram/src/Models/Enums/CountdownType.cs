using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using System.ComponentModel;

namespace Brireria.Core.Program.Models.Enums;

/// <summary>
/// 倒计时样式
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum CountdownType
{
    /// <summary>
    /// 倒计时
    /// </summary>
    [Description("倒计时")]
    COUNT_DOWN = 0,

    /// <summary>
    /// 正计时
    /// </summary>
    [Description("正计时")]
    COUNT_UP = 1
}
