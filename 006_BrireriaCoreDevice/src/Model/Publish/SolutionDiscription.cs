/*
 * BaseSolutionDiscription carries a name and an identifier; SolutionDiscription adds a thumbnail
 * and play state, and AppliedSolutionItem adds whether the item already exists and an upload URL.
 */
using brireria.Core.Device.Model.Publish.Enum;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace brireria.Core.Device.Model.Publish;

public class BaseSolutionDiscription
{
    public string? Name { get; set; }

    /// <summary>
    /// Identifier is a public field, not a property, yet Newtonsoft still serializes it by default.
    /// </summary>
    public string? Identifier;
}

public class SolutionDiscription : BaseSolutionDiscription
{
    public string? ThumbnailUrl { get; set; }        //节目图片

    public PlayState PlayState { get; set; }//播放状态
}

public class AppliedSolutionItem : BaseSolutionDiscription
{
    public bool AlreadyExisted { get; set; }

    public string? UploadUrl { get; set; }
}

public class ConfirmedSolutionItem
{
    public string? Identifier;

    public string? Name { get; set; }

    /// <summary>
    /// Writes Type as its enum member name rather than its number.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public SolutionType Type { get; set; }

    public string? PlanListUrl { get; set; }

    public string? ThumbnailUrl { get; set; }
}
