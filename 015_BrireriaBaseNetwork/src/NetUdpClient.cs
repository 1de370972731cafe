/*
 * A UDP session that sends a search request built by the supplied IUdpPackageConvert, either as a
 * broadcast or to a list of addresses. It passes each reply that the converter parses to a
 * non-empty string to the SearchListener, together with the sender's host name. Replies that parse
 * to null or empty are only logged.
 */
using System.Net.Sockets;
using Brireria.Base.Network.Udp;
using Brireria.Base.Log;

namespace Brireria.Base.Network
{
    public class NetUdpClient : UdpSession
    {
        private IUdpPackageConvert _udpPackageConvert;
        private SearchListener _searchListener;

        public NetUdpClient(IUdpPackageConvert _udpPackageConvert,
                            int port = 0,
                            SearchListener searchListener = null)
            : base(port)
        {
            this._udpPackageConvert = _udpPackageConvert;
            this._searchListener = searchListener;
        }

        public void RequestSearch(int remotePort)
        {
            byte[] bytes = _udpPackageConvert.OnCreatePackage();
            this.BroadcastPacket(remotePort, bytes);
        }

        /// <summary>
        /// Search for specific IP addresses only
        /// </summary>
        /// <param name="ips">List of IP addresses to search</param>
        /// <param name="remotePort">Remote port to search on</param>
        public void SearchSingleIPs(List<string> ips, int remotePort)
        {
            // An empty list returns before any package is built, so nothing is sent.
            if (ips.Count == 0)
            {
                return;
            }
            byte[] bytes = _udpPackageConvert.OnCreatePackage();
            this.BroadcastPacketToSingleIPs(remotePort, bytes, ips);
        }

        protected override void OnDataReceived(byte[] buffer, string hostName, int port)
        {
            // If the converter is null, ?. yields null and the reply goes to the log-only branch.
            string result = _udpPackageConvert?.OnParsePackage(buffer);
            if(!string.IsNullOrEmpty(result))
            {
                NLogHelper.LogDebug(LogModuleType.Net, $"搜索回包 {hostName}:{result} {_searchListener}");
                _searchListener?.Invoke(result, hostName);
            }
            else
            {
                NLogHelper.LogDebug(LogModuleType.Net, $"搜索回包 {hostName}:数据解析异常 {_udpPackageConvert}");
            }
        }
    }
}
