/*
 * Reports whether the FPGA is running, as a single boolean under the JSON key state.
 */
using Brireria.Base.Network.WebSocket;
using Newtonsoft.Json;

namespace Brireria.Core.Device.WebSocketChannel.Model.Sending;

/// <summary>
/// fpga运行状态
/// </summary>
public class WSFpgaState : WSBaseData {

    /// <summary>
    /// There is no parameterless constructor, so the flag must be given.
    /// </summary>
    public WSFpgaState(bool state) {
        State = state;
    }

    /// <summary>
    /// true:FPGA正在运行，false:FPGA运行失败
    /// </summary>
    [JsonProperty("state")]
    public bool State { get; set; }
}
