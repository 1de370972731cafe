/*
 * Shared enums and the Source type describe where a request comes from and which modules and modes
 * it concerns. ModuleType, AdjustModel and StatusModel carry StringEnumConverter, so Json.NET
 * writes them by member name; for example, ModuleType.SCREEN_BRIGHTNESS becomes
 * "SCREEN_BRIGHTNESS". PlatForm and PlatFormType have no converter attached here.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace brireria.Core.Device.Control.CommonModel;

public class CommonEnum
{
    public CommonEnum() { }
    /// <summary>
    /// Members are numbered explicitly from 1 to match the codes in the Source constructor docs.
    /// default(PlatForm) is therefore 0, which is not a named member.
    /// </summary>
    public enum PlatForm
    {
        MobileTerminal = 1,
        ComputerTerminal = 2,
        TabletPCTerminal = 3,
        WebTerminal = 4,
        Care = 5,
        LCT = 6
    }

    /// <summary>
    /// 第三方平台 ， 自有平台
    /// </summary>
    public enum PlatFormType
    {
        ThirdParty_PlatForm = 0,
        Nova_PlatForm = 1
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum ModuleType
    {
        SCREENPOWER,
        SCREEN_BRIGHTNESS,
        REBOOT,
        VIDEO_CONTROL,
        BRIGHTNESS
    }

    /// <summary>
    /// 亮度调节方式
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum AdjustModel
    {
        MANUALLY,
        TIMES,
        AUTO,
        CONDITION
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum StatusModel
    {
        OPEN,
        CLOSE,
        LOCK,
    }
}

/// <summary>
/// Source pairs a platform type with a platform. Its two properties are mapped to the JSON keys
/// "type" and "platform".
/// </summary>
[DataContract]
public class Source
{
    [JsonProperty("type")]
    public CommonEnum.PlatFormType Type { get; set; }

    [JsonProperty("platform")]
    public CommonEnum.PlatForm PlatForm { get; set; }

    /// <summary>
    /// 构造方法  
    /// </summary>
    /// <param name="type">0 第三方平台 ， 1 自有平台</param>
    /// <param name="platform">所在域  1 : MobileTerminal、2 : ComputerTerminal、3 : TabletPCTerminal、4 : WebTerminal、5 : Care、6 : LCT</param>
    public Source(CommonEnum.PlatFormType type, CommonEnum.PlatForm platform)
    {
        Type = type;
        PlatForm = platform;
    }
    /// <summary>
    /// 构造方法  
    /// </summary>
    public Source()
    { }
}
