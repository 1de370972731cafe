using Brireria.Base.Network.WebSocket;
using Newtonsoft.Json;

namespace Brireria.Core.Device.WebSocketChannel.Model.Network;

/// <summary>
/// 组件错误信息
/// </summary>
public class WSWidgetErrInfo : WSBaseData {
    /// <summary>
    /// 错误类型（0：正常、1：空页面、2：有内容无组件等情况、3：播放错误、4：读取错误、5：状态错误）
    /// </summary>
    [JsonProperty("type")]
    public string ErrType { get; set; } = "";
    /// <summary>
    /// 界面id
    /// </summary>
    [JsonProperty("pageId")]
    public string PageId { get; set; } = "";

    /// <summary>
    /// 界面名字
    /// </summary>
    [JsonProperty("pageName")]
    public string PageName { get; set; } = "";

    /// <summary>
    /// 节目Id
    /// </summary>
    [JsonProperty("programId")]
    public string ProgramId { get; set; } = "";

    /// <summary>
    /// 错误码
    /// </summary>
    [JsonProperty("errorCode")]
    public int ErrorCode { get; set; }

}
