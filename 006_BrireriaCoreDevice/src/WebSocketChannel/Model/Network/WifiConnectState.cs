/*
 * Lists Wi-Fi connect and disconnect results with fixed values 0 to 5. A wrong password is
 * reported separately as 5.
 */
namespace Brireria.Core.Device.WebSocketChannel.Model.Network
{
    /// <summary>
    /// wifi 连接状态
    /// </summary>
    public enum WifiConnectState
    {
        WIFI_CONNECT_STATE = 0,
        WIFI_CONNECT_STATE_SUCCESS = 1,
        WIFI_CONNECT_STATE_FAILED  = 2,
        WIFI_DISCONNECT_STATE_SUCCESS = 3,
        WIFI_DISCONNECT_STATE_FAILED = 4,
        WIFI_CONNECT_PWD_ERROR = 5
    }
}
