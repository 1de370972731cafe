using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace Brireria.Core.Program.Models.Enums;

/// <summary>
/// 轮播列表ContentType类型（副本）
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum CopyOfContentType
{
    /// <summary>
    /// Page
    /// </summary>
    PAGE,

    /// <summary>
    /// PlayList
    /// </summary>
    PLAYLIST
}
