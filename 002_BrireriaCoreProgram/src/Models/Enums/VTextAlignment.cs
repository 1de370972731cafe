using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Brireria.Core.Program.Models.Enums;

/// <summary>
/// 垂直对齐方式
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum VTextAlignment
{
    /// <summary>
    /// 底部停靠
    /// </summary>
    BOTTOM,

    /// <summary>
    /// 垂直居中
    /// </summary>
    CENTER,

    /// <summary>
    /// 顶部停靠
    /// </summary>
    TOP,
}
