using Brireria.Base.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;

namespace Brireria.Base.Network.Udp
{
    /// <summary>
    /// Provides helper methods related to network operations and configurations.
    /// This static class contains utilities for network communication and IP address management.
    /// </summary>
    internal  static class NetworkHelper
    {
        /// <summary>
        /// Retrieves the network type (Wi-Fi) and its corresponding IP address from active, operational network interfaces.
        /// </summary>
        /// <returns>
        /// A dictionary where the key is the <see cref="NetworkType"/> (e.g. Wi-Fi) and 
        /// the value is the <see cref="UnicastIPAddressInformation"/> containing the IP address details.
        /// Returns an empty dictionary if no matching networks are found.
        /// </returns>
        /// <remarks>
        /// This method filters for operational network interfaces that are configured for Wi-Fi (802.11) connections
        /// with IPv4 support, excluding virtual adapters. Loopback IP addresses are also excluded from the results.
        /// </remarks>
        public static Dictionary<NetworkType, UnicastIPAddressInformation> GetNetworkTypeAndIp() 
        {
            // Keyed by network type, so a second Wi-Fi IPv4 address makes Add throw; the catch
            // then returns the entries added so far.
            Dictionary<NetworkType, UnicastIPAddressInformation> networkTypeAndIp = new();
            try
            {
                // Adapters whose description contains "Virtual" are skipped, which is a
                // case-sensitive match.
                IEnumerable<NetworkInterface> wlan = from o in NetworkInterface.GetAllNetworkInterfaces()
                                                     where o.OperationalStatus == OperationalStatus.Up && o.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 && o.Supports(NetworkInterfaceComponent.IPv4) && !o.Description.Contains("Virtual")
                                                     select o;
                foreach (NetworkInterface item in wlan)
                {
                    foreach (UnicastIPAddressInformation address in from o in item.GetIPProperties().UnicastAddresses
                                                        where o.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(o.Address)
                                                        select o)
                    {
                        networkTypeAndIp.Add(NetworkType.Wifi, address);
                    }
                }
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("NetworkHelper GetNetworkTypeAndIp Exception", ex);
            }
            return networkTypeAndIp;
        }

        /// <summary>
        /// Calculates the broadcast address for a live network given its IP address and subnet mask.
        /// </summary>
        /// <param name="ip">The IP address as a string (e.g., "192.168.1.10").</param>
        /// <param name="subnet">The subnet mask as a string (e.g., "255.255.255.0").</param>
        /// <returns>
        /// A string representing the calculated broadcast address of the network.
        /// </returns>
        /// <remarks>
        /// This method performs bitwise AND between the IP address and subnet mask to determine the network address,
        /// then sets all host bits to 1 to obtain the broadcast address.
        /// </remarks>
        public static string GetLiveBroadcastAddress(string ip, string subnet)
        {
            StringBuilder octetBits = new StringBuilder();
            StringBuilder sb = new StringBuilder();
            string[] ips = ip.Split('.');
            string[] subnets = subnet.Split('.');
            for (int i = 0; i < ips.Length; i++)
            {
                ips[i] = Convert.ToString(Convert.ToInt64(ips[i]), 2).PadLeft(8, '0');
                subnets[i] = Convert.ToString(Convert.ToInt64(subnets[i]), 2).PadLeft(8, '0');
                for (int j = 0; j < 8; j++)
                {
                    int live = int.Parse(ips[i][j].ToString()) & int.Parse(subnets[i][j].ToString());
                    octetBits.Append((subnets[i][j] == '0') ? 1 : live);
                }
                sb.Append(Convert.ToInt32(octetBits.ToString(), 2));
                // The separator and buffer reset happen only for the first three octets, so input
                // with more than four parts runs the bits of later octets together.
                if (i < 3)
                {
                    sb.Append('.');
                    octetBits.Clear();
                }
            }
            return sb.ToString();
        }
    }
}
