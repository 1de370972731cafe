/*
 * Checks whether any active UDP listener on this machine already holds a given port, logging the
 * holder's address when one is found.
 */
using System.Net.NetworkInformation;
using Brireria.Base.Log;

namespace Brireria.Base.Utils.Helper;

public static class NetworkHelper
{
    /// <summary>
    /// 是否端口已经被占用
    /// </summary>
    /// <param name="port"></param>
    /// <returns></returns>
    public static bool IsUdpPortInUse(int port)
    {
        if (port == 0)
        {
            // 表示任意端口, 可以使用多个协议
            return false;
        }

        try
        {
            // The port is compared across every local address, so a listener bound to one
            // interface still counts.
            var isInUse = IPGlobalProperties.GetIPGlobalProperties()
                .GetActiveUdpListeners()
                .FirstOrDefault(endpoint => endpoint.Port == port);
            if (isInUse is not null)
            {
                NLogHelper.LogInfo(LogModuleType.Network, $"IsUdpPortInUse 端口 {isInUse.Address}:{port} 已被占用");
                return true;
            }

            return false;
        }
        catch (Exception exception)
        {
            // 报错了直接认为冲突算了
            NLogHelper.LogError(LogModuleType.Network, "IsUdpPortInUse Exception", exception);
        }

        // Reached only after an exception, so a failed query reports the port as in use.
        return true;
    }
}
