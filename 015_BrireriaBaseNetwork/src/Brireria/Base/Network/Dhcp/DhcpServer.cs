using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Brireria.Base.Log;

namespace Brireria.Base.Network.Dhcp
{
    /// <summary>
    /// Minimal DHCP server for a terminal cabled straight to this PC: DISCOVER gets an OFFER and
    /// REQUEST an ACK, each client MAC keeping one address from Ip's subnet. No router is handed
    /// out, since the server only runs on an adapter without a gateway.
    /// </summary>
    public class DhcpServer
    {
        private const int ServerPort = 67;
        private const int ClientPort = 68;
        private const int OptionsOffset = 240;
        private const uint LeaseSeconds = 86400;
        private static readonly byte[] MagicCookie = { 99, 130, 83, 99 };

        private readonly Dictionary<string, uint> _leases = new();
        private UdpClient _udpClient;

        public IPAddress Ip { get; set; }

        public NetworkInterface NetworkInterface { get; set; }

        /// <summary>
        /// Binds port 67 on Ip; throws when the port cannot be bound.
        /// </summary>
        public void Start()
        {
            var udpClient = new UdpClient(new IPEndPoint(Ip, ServerPort)) { EnableBroadcast = true };
            _udpClient = udpClient;
            _ = Task.Run(() => ReceiveAsync(udpClient));
        }

        public void Stop()
        {
            UdpClient udpClient = _udpClient;
            _udpClient = null;
            udpClient?.Close();
        }

        private async Task ReceiveAsync(UdpClient udpClient)
        {
            while (_udpClient == udpClient)
            {
                try
                {
                    UdpReceiveResult received = await udpClient.ReceiveAsync();
                    byte[] reply = CreateReply(received.Buffer);
                    if (reply != null)
                    {
                        await udpClient.SendAsync(reply, reply.Length, new IPEndPoint(IPAddress.Broadcast, ClientPort));
                    }
                }
                catch (Exception ex)
                {
                    if (_udpClient == udpClient)
                    {
                        NLogHelper.LogError($"dhcp {Ip} receive Exception", ex);
                    }
                }
            }
        }

        /// <summary>
        /// The OFFER or ACK for a DISCOVER or REQUEST; null for anything else.
        /// </summary>
        private byte[] CreateReply(byte[] request)
        {
            if (request.Length < OptionsOffset || request[0] != 1 || !request.AsSpan(236, 4).SequenceEqual(MagicCookie))
            {
                return null;
            }
            byte messageType = 0;
            for (int i = OptionsOffset; i < request.Length && request[i] != 255;)
            {
                if (request[i] == 0)
                {
                    i++;
                    continue;
                }
                if (i + 2 < request.Length && request[i] == 53)
                {
                    messageType = request[i + 2];
                }
                i += 2 + (i + 1 < request.Length ? request[i + 1] : 0);
            }
            byte replyType = messageType switch { 1 => (byte)2, 3 => (byte)5, _ => (byte)0 };
            if (replyType == 0)
            {
                return null;
            }
            uint mask = ToUInt(GetMask());
            uint server = ToUInt(Ip);
            string mac = Convert.ToHexString(request, 28, Math.Min((int)request[2], 16));
            uint lease;
            lock (_leases)
            {
                if (!_leases.TryGetValue(mac, out lease))
                {
                    lease = (server & mask) + 1;
                    while (lease == server || _leases.ContainsValue(lease))
                    {
                        lease++;
                    }
                    if ((lease & ~mask) == ~mask)
                    {
                        NLogHelper.LogError($"dhcp {Ip} no free address for {mac}");
                        return null;
                    }
                    _leases[mac] = lease;
                }
            }

            byte[] reply = new byte[OptionsOffset + 22];
            reply[0] = 2;
            Array.Copy(request, 1, reply, 1, 2);
            Array.Copy(request, 4, reply, 4, 4);
            Array.Copy(request, 10, reply, 10, 2);
            FromUInt(lease).CopyTo(reply, 16);
            FromUInt(server).CopyTo(reply, 20);
            Array.Copy(request, 24, reply, 24, 20);
            MagicCookie.CopyTo(reply, 236);
            byte[] leaseTime = BitConverter.GetBytes(LeaseSeconds);
            Array.Reverse(leaseTime);
            int o = OptionsOffset;
            reply[o++] = 53; reply[o++] = 1; reply[o++] = replyType;
            reply[o++] = 54; reply[o++] = 4; FromUInt(server).CopyTo(reply, o); o += 4;
            reply[o++] = 51; reply[o++] = 4; leaseTime.CopyTo(reply, o); o += 4;
            reply[o++] = 1; reply[o++] = 4; FromUInt(mask).CopyTo(reply, o); o += 4;
            reply[o] = 255;
            return reply;
        }

        private IPAddress GetMask()
        {
            UnicastIPAddressInformation address = NetworkInterface?.GetIPProperties().UnicastAddresses.FirstOrDefault(a => a.Address.Equals(Ip));
            return address?.IPv4Mask ?? IPAddress.Parse("255.255.255.0");
        }

        private static uint ToUInt(IPAddress address)
        {
            byte[] bytes = address.GetAddressBytes();
            return (uint)(bytes[0] << 24 | bytes[1] << 16 | bytes[2] << 8 | bytes[3]);
        }

        private static byte[] FromUInt(uint value)
        {
            return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }
    }
}
