/*
 * Maps a JSON path field onto the Path property.
 */
using Newtonsoft.Json;

namespace brireria.Core.Device.Protocol;

public class GatewayFilePath
{
    /// <summary>
    /// 文件地址
    /// </summary>
    [JsonProperty("path")]
    public string? Path { get; set; }
}
