using System;
using Brireria.Core.Program.Models.JsonModel.RichText;
using Newtonsoft.Json;



namespace Brireria.Core.Program.Models.JsonModel.CountdownMedia;

/// <summary>
/// Countdown starting at 5 and shown as two digits by default.
/// </summary>
[Serializable]
public class Countdown
{
    /// <summary>
    /// The initializer repeats this constant's value rather than using it; change both together.
    /// </summary>
    private const int DEFAULT_STARTNUMBER = 5;

    /// <summary>
    /// 获取或设置 开始数字
    /// </summary>
    [JsonProperty("startNumber")]
    public int StartNumber { set; get; } = 5;

    /// <summary>
    /// 获取或设置 是否两位数
    /// </summary>
    [JsonProperty("isTwoNum")]
    public bool IsTwoNum { set; get; } = true;

    /// <summary>
    /// 获取或设置 内容格式
    /// </summary>
    [JsonProperty("textAttributes")]
    public TextProperty TextAttributes { set; get; } = new();

    /// <summary>
    /// 获取或设置 闪烁
    /// </summary>
    [JsonProperty("twinkle")]
    public Twinkle Twinkle { set; get; } = new();
}

[Serializable]
public class Twinkle
{
    /// <summary>
    /// These constants are repeated as literals in the initializers below.
    /// </summary>
    private const int DEFAULT_TWINKLENUM = 5;
    private const int DEFAULT_LIGHTTIME = 500;
    private const int DEFAULT_BLACKTIME = 500;

    /// <summary>
    /// 获取或设置 是否闪烁
    /// </summary>
    [JsonProperty("isTwinkle")]
    public bool IsTwinkle { set; get; }

    /// <summary>
    /// 获取或设置 闪烁次数
    /// </summary>
    [JsonProperty("twinkleNum")]
    public int TwinkleNum { set; get; } = 5;

    /// <summary>
    /// 获取或设置 亮屏时间
    /// </summary>
    [JsonProperty("lightTime")]
    public int LightTime { set; get; } = 500;

    /// <summary>
    /// 获取或设置 黑屏时间
    /// </summary>
    [JsonProperty("blackTime")]
    public int BlackTime { set; get; } = 500;
}
