using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace brireria.Core.Device.Control.DisplayEcho.Model;

/// <summary>
/// 显示回显状态和配置数据类
/// </summary>
[DataContract]
public class DisplayEchoStateAndConfigData
{
    /// <summary>
    /// These models are plain JSON carriers; JsonProperty names must match the terminal's lowercase
    /// field names exactly.
    /// </summary>
    public DisplayEchoStateAndConfigData(string state, DisplayEchoConfigData config)
    {
        State = state;
        Config = config;
    }

    /// <summary>
    /// 状态属性
    /// </summary>
    [JsonProperty("state")]
    public string State { get; set; }


    /// <summary>
    /// 配置属性
    /// </summary>
    [JsonProperty("config")]
    public DisplayEchoConfigData Config { get; set; }
}

/// <summary>
/// 显示回显配置数据类
/// </summary>
[DataContract]
public class DisplayEchoConfigData
{
    /// <summary>
    /// Port and path describe where the mirrored stream is served, alongside the capture size and
    /// frame rate.
    /// </summary>
    public DisplayEchoConfigData(int width, int height, int fps, int port,string path)
    {
        Width = width;
        Height = height;
        Fps = fps;
        Port = port;
        Path = path;
    }

    /// <summary>
    /// 宽度属性
    /// </summary>
    [JsonProperty("width")]
    public int Width { get; set; }

    /// <summary>
    /// 高度属性
    /// </summary>
    [JsonProperty("height")]
    public int Height { get; set; }

    /// <summary>
    /// 帧率属性
    /// </summary>
    [JsonProperty("fps")]
    public int Fps { get; set; }

    /// <summary>
    /// 端口属性
    /// </summary>
    [JsonProperty("port")]
    public int Port { get; set; }

    /// <summary>
    /// 路径属性
    /// </summary>
    [JsonProperty("path")]
    public string Path { get; set; }
}

/// <summary>
/// 基本显示回显配置数据类
/// </summary>
[DataContract]
public class BaseDisplayEchoConfigData
{
    /// <summary>
    /// Only size and fps are sent when starting mirroring; port and path come back from the
    /// terminal in the config data.
    /// </summary>
    public BaseDisplayEchoConfigData(int width, int height, int fps)
    {
        Width = width;
        Height = height;
        Fps = fps;
    }

    /// <summary>
    /// 宽度属性
    /// </summary>
    [JsonProperty("width")]
    public int Width { get; set; }

    /// <summary>
    /// 高度属性
    /// </summary>
    [JsonProperty("height")]
    public int Height { get; set; }

    /// <summary>
    /// 帧率属性
    /// </summary>
    [JsonProperty("fps")]
    public int Fps { get; set; }
}

/// <summary>
/// 显示回显结果数据类
/// </summary>
[DataContract]
public class DisplayEchoResult
{
    public DisplayEchoResult(bool result)
    {
        Result = result;
    }

    /// <summary>
    /// 结果属性
    /// </summary>
    [JsonProperty("result")]
    public bool Result { get; set; }
}

/// <summary>
/// 显示回显启用状态数据类
/// </summary>
[DataContract]
public class DisplayEchoEnableData
{
    public DisplayEchoEnableData(bool enable)
    {
        Enable = enable;
    }

    /// <summary>
    /// 启用属性
    /// </summary>
    [JsonProperty("enable")]
    public bool Enable { get; set; }
}

/// <summary>
/// 停止显示回显数据类
/// </summary>
[DataContract]
public class StopDisplayEchoData
{
    /// <summary>
    /// Force is passed straight through to the terminal, which decides what a forced stop means.
    /// </summary>
    public StopDisplayEchoData(bool force)
    {
        Force = force;
    }

    /// <summary>
    /// 强制停止属性
    /// </summary>
    [JsonProperty("force")]
    public bool Force { get; set; }
}

/// <summary>
/// 截图请求数据类
/// </summary>
[DataContract]
public class ScreenShotRequestData
{
    /// <summary>
    /// Type is free text sent as is; this class does not validate it.
    /// </summary>
    public ScreenShotRequestData(int width, int height, string type)
    {
        Width = width;
        Height = height;
        Type = type;
    }

    /// <summary>
    /// 宽度属性
    /// </summary>
    [JsonProperty("width")]
    public int Width { get; set; }

    /// <summary>
    /// 高度属性
    /// </summary>
    [JsonProperty("height")]
    public int Height { get; set; }

    /// <summary>
    /// 图像类型属性
    /// </summary>
    [JsonProperty("type")]
    public string Type { get; set; }
}

/// <summary>
/// 截图结果数据类
/// </summary>
[DataContract]
public class ScreenShotResultData
{
    /// <summary>
    /// Path is the location on the terminal to pass to the download call, not a local file path.
    /// </summary>
    public ScreenShotResultData(string path)
    {
        Path = path;
    }

    /// <summary>
    /// 截图路径属性
    /// </summary>
    [JsonProperty("path")]
    public string Path { get; set; }
}
