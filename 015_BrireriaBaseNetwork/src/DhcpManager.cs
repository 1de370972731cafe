using System.Net.NetworkInformation;
using System.Net.Sockets;
using Brireria.Base.Log;
using Brireria.Base.Network.Dhcp;

namespace Brireria.Base.Network
{
    public class DhcpManager
    {
        private Timer? _timer;

        /// <summary>
        /// A non-null value means a server was started, and while it is set, ticks skip the start
        /// attempt.
        /// </summary>
        private DhcpServer? _dhcpServerManager = null;

        public void StartTracking()
        {
            // 启动定时器，每2秒检查一次网络变化
            _timer = new Timer(CheckNetworkChanges, null, 0, 2000);
        }

        public void StopTracking()
        {
            _timer?.Dispose();
            _dhcpServerManager?.Stop();
        }

        private void CheckNetworkChanges(object? state)
        {
            PrintCurrentNetworkInfo();
        }

        private void PrintCurrentNetworkInfo()
        {
            bool hasActiveEthernet = false;
            NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface ni in interfaces)
            {
                // Only wired adapters that are up count, so wireless or down adapters neither
                // start a server nor keep one alive.
                if (ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet && ni.OperationalStatus == OperationalStatus.Up)
                {
                    // Once a server is held, no adapter is passed on to start another, but every
                    // wired adapter that is up still sets hasActiveEthernet.
                    if (this._dhcpServerManager == null)
                    {
                        GetFirstIPv4Address(ni);
                    }
                    hasActiveEthernet = true;
                }
            }

            // If no wired adapter is up, the held server is stopped and cleared, so a later tick
            // can start a fresh one when a wired adapter is up again.
            if (!hasActiveEthernet && this._dhcpServerManager != null)
            {
                _dhcpServerManager.Stop();
                NLogHelper.LogInfo($"dhcp stop {_dhcpServerManager.Ip}");
                this._dhcpServerManager = null;
                return;
            }
        }

        /// <summary>
        /// Despite the name, this tries the non-loopback IPv4 addresses of the adapter in turn and
        /// stops at the first successful start.
        /// </summary>
        private void GetFirstIPv4Address(NetworkInterface ni)
        {
            IPInterfaceProperties properties = ni.GetIPProperties();

            if (properties.UnicastAddresses == null) return;

            foreach (UnicastIPAddressInformation ip in properties.UnicastAddresses)
            {
                if (ip.Address.AddressFamily == AddressFamily.InterNetwork && !Equals("127.0.0.1", ip.Address.ToString()))
                {
                    if (properties.GatewayAddresses != null)
                    {
                        bool hasCorrectGateway = false;
                        foreach (GatewayIPAddressInformation gateway in properties.GatewayAddresses)
                        {
                            if (!Equals("0.0.0.0", gateway.Address.ToString()))
                            {
                                hasCorrectGateway = true;
                                break;
                            }
                        }
                        if (!hasCorrectGateway)
                        {
                            NLogHelper.LogInfo($"dhcp start {ip.Address}");
                            var newDhcpServerManager = new DhcpServer
                            {
                                Ip = ip.Address,
                                NetworkInterface = ni
                            };
                            try
                            {
                                // The field is assigned only after Start returns, so a throwing
                                // Start leaves it null and the loop moves on to the adapter's next
                                // IPv4 address.
                                newDhcpServerManager.Start();
                                this._dhcpServerManager = newDhcpServerManager;
                                NLogHelper.LogInfo($"dhcp start end {ip.Address}");
                                return;
                            }
                            catch(Exception e)
                            {
                                NLogHelper.LogError($"dhcp Exception {ip.Address}", e);
                                this._dhcpServerManager = null;
                            }
                        }
                    }
                }
            }
        }
    }
}
