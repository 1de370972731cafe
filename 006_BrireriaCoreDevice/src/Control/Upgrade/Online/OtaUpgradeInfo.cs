using Newtonsoft.Json;

using Brireria.Core.Device.Model.Upgrade;

namespace Brireria.Core.Device.Control.Upgrade.Online;

/// <summary>
/// Model names as reported for an upgrade package.
/// </summary>
public class DeviceModels
{
    /// <summary>
    /// 设备显示型号
    /// </summary>
    [JsonProperty("deviceModel")]
    public string DeviceModel { get; set; } = string.Empty;

    /// <summary>
    /// 设备系统型号
    /// </summary>
    [JsonProperty("deviceSubModel")]
    public string DeviceSubModel { get; set; } = string.Empty;
}

/// <summary>
/// Package digests; both default to empty when absent from the JSON.
/// </summary>
public class Checksum
{
    /// <summary>
    /// md5
    /// </summary>
    [JsonProperty("md5")]
    public string Md5 { get; set; } = string.Empty;

    /// <summary>
    /// sha256
    /// </summary>
    [JsonProperty("sha256")]
    public string Sha256 { get; set; } = string.Empty;
}

/// <summary>
/// Localised release notes; the JSON keys differ from the property names, so keep the JsonProperty
/// names.
/// </summary>
public class UGDescription
{
    /// <summary>
    /// 简体中文
    /// </summary>
    [JsonProperty("zhCN")]
    public string Zh { get; set; } = string.Empty;

    /// <summary>
    /// 英文
    /// </summary>
    [JsonProperty("en")]
    public string En { get; set; } = string.Empty;
    /// <summary>
    /// 日文
    /// </summary>
    [JsonProperty("jp")]
    public string Jp { get; set; } = string.Empty;
    /// <summary>
    /// 繁体中文
    /// </summary>
    [JsonProperty("zhTW")]
    public string Zt { get; set; } = string.Empty;
    /// <summary>
    /// 简体中文
    /// </summary>
    [JsonProperty("zh")]
    public string ZhSelf { get; set; } = string.Empty;
    /// <summary>
    /// 西班牙
    /// </summary>
    [JsonProperty("es")]
    public string Es { get; set; } = string.Empty;
    /// <summary>
    /// 韩文
    /// </summary>
    [JsonProperty("kp")]
    public string Kp { get; set; } = string.Empty;
}
