/*
 * Describes the state of one screen source: signal status, resolution, frame rates, HDR and colour
 * data, HDCP and interface details, and an optional EDID block. WSSourceSwitchStep wraps it in a
 * switch-step report that names the step and where it came from, and it can optionally carry the
 * source state itself.
 */
using brireria.Core.Device.Control.VideoSource.Model;
using Brireria.Base.Network.WebSocket;
using Newtonsoft.Json;

namespace Brireria.Core.Device.WebSocketChannel.Model.ScreenSource;

/// <summary>
/// 屏幕源状态修改事件
/// </summary>
/// <remarks>
/// id 342
/// </remarks>
public class WSScreenSourceStateChange : WSBaseData {

    /// <summary>
    /// Sets every serialized field except EdidInfo, which has to be assigned separately. Since
    /// there is no parameterless constructor, Newtonsoft.Json builds the object through this one
    /// when deserializing.
    /// </summary>
    public WSScreenSourceStateChange(float colorSpaceType, float colourGamut, float hdcpStats, string hdmiType, float height, int id, string inputId, float interfaceId, float interlacedFlag, float internalStatue, bool isCurrent, float isHDRInfo, bool isInternalSource, string name, float parentId, float range, float rate, float realSourceType, float sourceDepth, List<float> sourceFPS, int sourceStatus, bool supportCustomResolution, bool supportPreview, float width) {
        ColorSpaceType = colorSpaceType;
        ColourGamut = colourGamut;
        HdcpStats = hdcpStats;
        HdmiType = hdmiType;
        Height = height;
        Id = id;
        InputId = inputId;
        InterfaceId = interfaceId;
        InterlacedFlag = interlacedFlag;
        InternalStatue = internalStatue;
        IsCurrent = isCurrent;
        IsHDRInfo = isHDRInfo;
        IsInternalSource = isInternalSource;
        Name = name;
        ParentId = parentId;
        Range = range;
        Rate = rate;
        RealSourceType = realSourceType;
        SourceDepth = sourceDepth;
        SourceFPS = sourceFPS;
        SourceStatus = sourceStatus;
        SupportCustomResolution = supportCustomResolution;
        SupportPreview = supportPreview;
        Width = width;
    }

    [JsonProperty("colorSpaceType")]
    public float ColorSpaceType { get; set; }

    [JsonProperty("colourGamut")]
    public float ColourGamut { get; set; }

    /// <summary>
    /// Nullable and outside the constructor, so it stays null unless the payload or the caller
    /// fills it.
    /// </summary>
    [JsonProperty("edidInfo")]
    public EdidInfo? EdidInfo { get; set; }

    [JsonProperty("hdcpStats")]
    public float HdcpStats { get; set; }

    [JsonProperty("hdmiType")]
    public string HdmiType { get; set; }

    [JsonProperty("height")]
    public float Height { get; set; }

    /// <summary>
    /// Id is an int, while ParentId and InterfaceId are floats, as are most numeric fields here.
    /// </summary>
    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("inputId")]
    public string InputId { get; set; }

    [JsonProperty("interfaceId")]
    public float InterfaceId { get; set; }

    [JsonProperty("interlacedFlag")]
    public float InterlacedFlag { get; set; }

    [JsonProperty("internalStatue")]
    public float InternalStatue { get; set; }

    [JsonProperty("isCurrent")]
    public bool IsCurrent { get; set; }

    [JsonProperty("isHDRInfo")]
    public float IsHDRInfo { get; set; }

    [JsonProperty("isInternalSource")]
    public bool IsInternalSource { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("parentId")]
    public float ParentId { get; set; }

    /// <summary>
    /// Bound to the JSON key spelled rage, which differs from the property name; the wire name is
    /// the one used in both directions.
    /// </summary>
    [JsonProperty("rage")]
    public float Range { get; set; }

    [JsonProperty("rate")]
    public float Rate { get; set; }

    [JsonProperty("realSourceType")]
    public float RealSourceType { get; set; }

    [JsonProperty("sourceDepth")]
    public float SourceDepth { get; set; }

    /// <summary>
    /// A list of frame rates rather than a single number; the constructor stores the list it is
    /// given.
    /// </summary>
    [JsonProperty("sourceFPS")]
    public List<float> SourceFPS { get; set; }

    /// <summary>
    /// 屏幕源状态
    /// <list type="number">
    /// <item>SIGNAL_LOST = -1;//信号丢失,还没有有收到锁频的msg</item>
    /// <item>SIGNAL_READAY = 0;//信号正常</item>
    /// <item>SIGNAL_UNSTABLE = 1;// 信号不稳定16</item>
    /// <item>SIGNAL_NOT_SUPPORT = 2;//屏幕不支持该分辨率</item>
    /// <item>SIGNAL_PROTECTED=3; //当前内容受到HDCP保护，请关闭HDCP</item>
    /// <item>SIGNAL_PROHIBITED=4; //当前信号禁止输出</item>
    /// <item>SIGNAL_NOT_SUPPORTED_BANDWIDTH=5;//当前线材不支带宽</item>
    /// </list>
    /// </summary>
    [JsonProperty("sourceStatus")]
    public int SourceStatus { get; set; }

    /// <summary>
    /// true：支持自定义分辨率，false：不支持自定义分辨率
    /// </summary>
    [JsonProperty("supportCustomResolution")]
    public bool SupportCustomResolution { get; set; }

    /// <summary>
    /// 是否支持预览
    /// </summary>
    [JsonProperty("supportPreview")]
    public bool SupportPreview { get; set; }

    [JsonProperty("width")]
    public float Width { get; set; }
}

/// <summary>
/// A plain class with public fields instead of properties; Newtonsoft.Json still reads and writes
/// them under the given keys.
/// </summary>
public class WSSourceSwitchStep {
    [JsonProperty("step")]
    public SourceSwitchStep Step;

    [JsonProperty("from")]
    public string From;

    /// <summary>
    /// Null when the step report carries no source state.
    /// </summary>
    [JsonProperty("data")]
    public WSScreenSourceStateChange? Data;
}
