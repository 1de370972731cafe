using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using System.ComponentModel;

namespace Brireria.Core.Program.Models.Enums;

/// <summary>
/// 播放策略 //标准协议传输值
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum PickPolicy
{
    /// <summary>
    /// 顺序
    /// </summary>
    [Description("顺序")]
    ORDER,

    /// <summary>
    /// 顺序依次播放n次
    /// </summary>
    [Description("顺序依次播放n次")]
    ORDER_n,

    /// <summary>
    /// 随机+顺序
    /// </summary>
    [Description("随机+顺序")]
    RANDOM_ORDER,

    /// <summary>
    /// 随机+顺序n次
    /// </summary>
    [Description("随机+顺序n次")]
    RANDOM_ORDER_n,

    /// <summary>
    /// 随机
    /// </summary>
    [Description("随机")]
    RANDOM,

    /// <summary>
    /// 随机播放n次
    /// </summary>
    [Description("随机播放n次")]
    RANDOM_n,

    /// <summary>
    /// 随机播放n次（避重）
    /// </summary>
    [Description("随机播放n次（避重）")]
    RANDOM_ESCAPE_n
}
