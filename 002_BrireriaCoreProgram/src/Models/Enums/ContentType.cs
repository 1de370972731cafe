using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace Brireria.Core.Program.Models.Enums;

/// <summary>
/// 轮播列表ContentType类型
/// </summary>   
[JsonConverter(typeof(StringEnumConverter))]
public enum ContentType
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
