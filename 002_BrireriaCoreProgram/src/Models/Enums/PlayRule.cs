using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace Brireria.Core.Program.Models.Enums;

/// <summary>
/// 播放规则
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum PlayRule
{
    /// <summary>
    /// 按时长
    /// </summary>
    DURATION,

    /// <summary>
    /// 按次数
    /// </summary>
    TIMES
}
