using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;

namespace Brireria.Core.Program.Models.JsonModel.RichText;

/// <summary>
/// Audio read-out settings saved with the rich text. Every numeric setting defaults to 1 except
/// Speaker, which defaults to 0.
/// </summary>
[Serializable]
public class AudioAttribute
{
    /// <summary>
    /// 语音播放开关
    /// </summary>
    [JsonProperty("enable")]
    public bool Enable { get; set; }

    /// <summary>
    /// 语音是否同步
    /// </summary>
    [JsonProperty("isTextSync")]
    public bool IsTextSync { get; set; }

    /// <summary>
    /// 说话人
    /// </summary>
    [JsonProperty("speaker")]
    public int Speaker { get; set; }

    /// <summary>
    /// 说话语调
    /// </summary>
    [JsonProperty("intonation")]
    public int Intonation { get; set; } = 1;

    /// <summary>
    /// 播放次数
    /// </summary>
    [JsonProperty("playCount")]
    public int PlayCount { get; set; } = 1;

    /// <summary>
    /// 说话语速
    /// </summary>
    [JsonProperty("speed")]
    public int Speed { get; set; } = 1;

    /// <summary>
    /// 播报音量
    /// </summary>
    [JsonProperty("volume")]
    public int Volume { get; set; } = 1;
}
