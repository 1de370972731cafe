/*
 * Defines TCP connection result codes and login types. Neither has a string converter, so Json.NET
 * writes numbers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using brireria.Core.Device.Protocol;
using Brireria.Base.Network.Tcp;

namespace Brireria.Core.Device.Util
{
    public enum TcpConnectErrorCode
    {
        Success,
        Failed,
        Disconnect,
        Default
    }

    public enum LoginType
    {
        Screen,
        Setting
    }
}
