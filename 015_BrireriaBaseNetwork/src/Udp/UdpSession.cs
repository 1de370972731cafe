/*
 * Runs a UDP endpoint that listens on one port and sends broadcast or unicast packets. Start or
 * Restart binds a UdpClient and wraps it with a background receive thread running Run, which polls
 * the socket and passes each datagram of at least 24 bytes to the overridable OnDataReceived. The
 * send methods mostly use that same client and the port held in _listenPort, and they take bplock
 * so their sends do not interleave. Close disposes the wrapper and clears it, after which
 * AddUDPListenerServer can build a new one. The constructor only records the port, so nothing is
 * received or sent until Start or Restart runs.
 */
using Brireria.Base.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;

namespace Brireria.Base.Network.Udp
{
	/// <summary>
	/// UDP会话
	/// 用于UDP网络数据交互
    /// </summary>
    public class UdpSession
    {

        /// <summary>
        /// Holds the port passed to Start. It is then replaced by the port the socket actually
        /// bound, so a requested 0 becomes the system-chosen port, and it is set to 0 when the
        /// requested port is in use.
        /// </summary>
        private int _listenPort { get; set; }
        /// <summary>
        /// Taken by BroadcastPacket and BroadcastPacketToSingleIPs so only one of them sends at a
        /// time; Start, Restart and Close do not take it.
        /// </summary>
        private readonly object bplock;
        public UdpSession(int port) 
        {
            _listenPort = port; 
            bplock = new object();
        }


        /// <summary>
        /// Body of the receive thread; obj is the SessionWrapper passed to Recvthread.Start, and
        /// any other argument ends the thread at once.
        /// </summary>
        private void Run(object obj)
        {
            if (!(obj is SessionWrapper))
            {
                NLogHelper.LogError(LogModuleType.NETWORK, $"UdpSession run obj null");
                return;
            }
            SessionWrapper? session = obj as SessionWrapper;
            if (session?.UdpClient?.Client == null)
            {
                NLogHelper.LogError(LogModuleType.NETWORK, $"session?.UdpClient?.Client == null");
                    return;
            }
            // Enlarges the receive buffer to 150000 bytes so datagrams arriving during the 100 ms
            // sleeps have room to queue.
            session.UdpClient.Client.ReceiveBufferSize = 150000;
            // The loop ends only through the null-Client check below; every exception is logged
            // and the next poll follows.
            while (true)
            {
                try
                {
                    IPEndPoint iPEndPoint = new( IPAddress.Any,0);
                    if (session.UdpClient?.Client == null)
                    {
                        NLogHelper.LogError(LogModuleType.NETWORK, $"while session?.UdpClient?.Client == null");
                        break;
                    }
                    // Polling Available instead of blocking in Receive means an idle socket costs
                    // one check every 100 ms.
                    if (session.UdpClient.Available <= 0)
                    {
                        Thread.Sleep(100);
                        continue;
                    }

                    // iPEndPoint is recreated on each pass and filled by Receive with the sender's
                    // address and port.
                    byte[] data = session.UdpClient.Receive(ref iPEndPoint);

                    // Datagrams shorter than 24 bytes, including empty ones, are logged and
                    // dropped; for example, a 10-byte packet never reaches OnDataReceived.
                    if (data != null && data.Length >= 24)
                    {
                        string host = iPEndPoint.Address.ToString();
                        int port = iPEndPoint.Port;
                        OnDataReceived(data, host, port);
                    }
                    else
                    {
                        NLogHelper.LogError(LogModuleType.NETWORK, $"session.Port run receive data packet null. {data?.Length}");
                    }
                }
                catch (Exception ex)
                {
                    NLogHelper.LogError(LogModuleType.NETWORK, $"UdpSession run Exception", ex);
                }
            }

        }
        /// <summary>
        /// Session 占用端口刷新
        /// </summary>
        /// <param name="port"></param>
        public int Restart(int port)
        {
            // Restarting on the same port while a listener exists is a no-op, so the listener and
            // its thread are left running.
            if (_listenPort != port || _sessionWrapper == null)
            {
                // Close must come first because AddUDPListenerServer returns early while a wrapper
                // exists. With the same port but no wrapper, Close does nothing and Start simply
                // rebuilds the listener.
                Close();
                Start(port);
            }
            else
            {
                NLogHelper.LogInfo(LogModuleType.NETWORK, $"Restart 端口 {port} 已存在监听");
            }
           // Returns the port actually bound, which can differ from the argument when that was 0
           // or already in use.
           return _listenPort;
        }

        public int Start(int port)
        {
            _listenPort = port;
            AddUDPListenerServer(_listenPort);
            return _listenPort;
        }

        /// <summary>
        /// Builds the listener at most once; a call while _sessionWrapper is set returns without
        /// change.
        /// </summary>
        private void AddUDPListenerServer(int port)
        {
            try
            {
                if (_sessionWrapper != null)
                {
                    return;
                }

                
                Thread Recvthread = new(Run) { IsBackground = true};
                // Binding to port 0 lets the system choose a free port, which the next lines copy
                // into _listenPort.
                UdpClient sendClient = new(port) { EnableBroadcast = true };
                if (sendClient.Client.LocalEndPoint is IPEndPoint localIp)
                {
                    _listenPort = localIp.Port;
                }
               //Windos 解决10054端口不可达问题
                int SIO_UDP_CONNRESET = unchecked((int)0x9800000c);
                uint IOC_IN = 0x80000000;
                uint IOC_VENDOR = 0x18000000;
                uint tmp = (uint)SIO_UDP_CONNRESET | IOC_IN | IOC_VENDOR;
                // The control code exists only on Windows; elsewhere IOControl throws
                // PlatformNotSupportedException and the listener would never start.
                if (OperatingSystem.IsWindows())
                    sendClient.Client.IOControl((int)tmp, new byte[] { Convert.ToByte(false) }, null);
                _sessionWrapper = new SessionWrapper(Recvthread, sendClient);
                // The thread is handed the wrapper itself, so Run keeps using this client even if
                // _sessionWrapper is later replaced.
                Recvthread.Start(_sessionWrapper);
            }
            catch (SocketException ex)
            {
                // When the port is taken, the method retries once with port 0; the retry cannot
                // recurse again because the port != 0 test then fails. Other socket errors leave
                // _sessionWrapper null and nothing listening.
                if (ex.SocketErrorCode == SocketError.AddressAlreadyInUse)
                {
                    NLogHelper.LogError(LogModuleType.NETWORK, $"Port {port} 端口被占用.");
                    // 重新分配端口号
                    if (port != 0)
                    {
                        _listenPort = 0;
                        AddUDPListenerServer(_listenPort);
                    }
                }
                else
                {
                    NLogHelper.LogError(LogModuleType.NETWORK, "An error occurred: " + ex.Message);
                }
            }
            catch (Exception ex)
            {
                NLogHelper.LogError(LogModuleType.NETWORK, $"{port} AddUDPListenerServer Udp start Exception", ex);
                // Clearing the wrapper lets a later Start, Restart or BroadcastPacket try again
                // from scratch.
                _sessionWrapper = null;
            }
        
    }
        /// <summary>
        /// Disposes the socket, then waits at most 500 ms on WaitEvent before dropping the wrapper
        /// so a later Start can build a fresh one.
        /// </summary>
        public void Close()
        {
            if (_sessionWrapper != null)
            {
                _sessionWrapper.Dispose();
                _sessionWrapper.WaitEvent.WaitOne(500);
                _sessionWrapper = null;
            }
        }


        /// <summary>
        /// <br>子类可处理</br>
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="hostName"></param>
        /// <param name="port"></param>
        protected virtual void OnDataReceived(byte[] buffer, string hostName, int port)
        {

        }

        private SessionWrapper _sessionWrapper;

        /// <summary>
        /// 所有网卡udp广播会重复，优化为仅发送局域网地址
        /// </summary>
        /// <param name="port"></param>
        /// <param name="sendBuffer"></param>
        /// <returns></returns>
        public int BroadcastPacket(int port, byte[] sendBuffer)
        {
            lock (bplock)
            {
                int length = -1;
                if (sendBuffer != null && _sessionWrapper != null)
                {
                    try
                    {
                        // Failures here are logged and do not stop the directed broadcasts that
                        // follow.
                        BroadcastPacketToAllNetworkInterfaces(port, sendBuffer);
                    }
                    catch (Exception ex)
                    {
                        NLogHelper.LogError($"{port} BroadcastPacket Exception", ex);
                    }
                    // The dictionary is keyed by network type, so it holds at most one Wi-Fi
                    // address.
                    Dictionary<NetworkType, UnicastIPAddressInformation> networkTypeAndIp = NetworkHelper.GetNetworkTypeAndIp();
                    if (networkTypeAndIp == null)
                    {
                        return length;
                    }
                    foreach (UnicastIPAddressInformation item in from key in networkTypeAndIp
                                                                 select key.Value)
                    {
                        try
                        {
                            string broadcast = NetworkHelper.GetLiveBroadcastAddress(item.Address.ToString(), item.IPv4Mask.ToString());
                            NLogHelper.LogDebug($"BroadcastPacket {broadcast}:{port}");
                            length = _sessionWrapper.UdpClient.Send(sendBuffer, sendBuffer.Length, new IPEndPoint(IPAddress.Parse(broadcast), port));
                        }
                        catch (Exception ex)
                        {
                            NLogHelper.LogError($"{port} BroadcastPacket Exception", ex);
                        }
                    }
                }
                else
                {
                    NLogHelper.LogError($"{port} BroadcastPacket sendBuffer _sessionWrapper null");
                    // A missing listener is rebuilt on _listenPort, but this call still returns -1
                    // without sending, so the caller must send again.
                    if (_sessionWrapper == null)
                    {
                        NLogHelper.LogError($"{port} 通讯对象已关闭，重新添加监听");
                        AddUDPListenerServer(_listenPort);
                    }
                }
                return length;
            }
        }

        /// <summary>
        /// Sends through a fresh client for each IPv4 address of every interface that is up, so
        /// each copy leaves with that adapter's own source address.
        /// </summary>
        private void BroadcastPacketToAllNetworkInterfaces(int port, byte[] sendBuffer)
        {
            NetworkInterface[] all = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface networkInterface in all)
            {
                //判断是否为可用网络，如果是则继续
                if (networkInterface.OperationalStatus == OperationalStatus.Up)
                {
                    IPInterfaceProperties ipProperties = networkInterface.GetIPProperties();
                    UnicastIPAddressInformationCollection unicastAddresses = ipProperties.UnicastAddresses;
                    if (unicastAddresses != null)
                    {

                        BroadcastPacketToUnicastAddresses(unicastAddresses, port, sendBuffer);
                    }
                }
            }
        }

        // 提取广播到单播地址的逻辑
        private void BroadcastPacketToUnicastAddresses(UnicastIPAddressInformationCollection unicastAddresses, int port, byte[] sendBuffer)
        {
            foreach (IPAddress unicastAddress in unicastAddresses
                .Select(x => x.Address))
            {
                if (unicastAddress.AddressFamily == AddressFamily.InterNetwork)
                {

                    using (UdpClient udpClient = new UdpClient())
                    {
                        udpClient.EnableBroadcast = true;

                        // 绑定本地端点时使用监听端口
                        udpClient.Client.Bind(new IPEndPoint(unicastAddress, _listenPort));

                        try
                        {
                            NLogHelper.LogDebug(LogModuleType.NETWORK, $"{unicastAddress}:{_listenPort} => {IPAddress.Broadcast}:{port} udp send");
                            udpClient.Send(sendBuffer, sendBuffer.Length, new IPEndPoint(IPAddress.Broadcast, port));
                        }
                        catch (Exception ex)
                        {
                            NLogHelper.LogError(LogModuleType.NETWORK, $"{unicastAddress}:{port} send error", ex);
                            continue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 上传文件大于4k cmd_stop无法送达
        /// </summary>
        /// <param name="port"></param>
        /// <param name="sendBuffer"></param>
        /// <param name="ips"></param>
        /// <returns></returns>
        public int BroadcastPacketToSingleIPs(int port, byte[] sendBuffer, List<string> ips)
        {
            // Sends one unicast copy to each address through the listening client and returns the
            // byte count of the last successful send, or -1. Unlike BroadcastPacket, a missing
            // listener is only logged, not rebuilt.
            lock (bplock)
            {
                int length = -1;
                if (sendBuffer != null && _sessionWrapper != null)
                {
                    foreach (string item in ips)
                    {
                        // IPAddress.Parse runs outside the try, so a malformed address throws out
                        // of the method and the remaining addresses are not sent.
                        IPEndPoint iPEndPoint = new(IPAddress.Parse(item), port);
                        try
                        {
                            length = _sessionWrapper.UdpClient.Send(sendBuffer, sendBuffer.Length, iPEndPoint);
                        }
                        catch (Exception ex)
                        {
                            NLogHelper.LogError($"{port} BroadcastPacketToSingleIPs Exception to {item}", ex);
                            // Each failed send adds a snapshot of the local interfaces to the log
                            // for that target.
                            LogNetworkInterfacesInfo(item);
                        }
                    }
                }
                else
                {
                    NLogHelper.LogError($"{port} BroadcastPacketToSingleIPs sendBuffer _sessionWrapper null");
                }
                return length;
            }
        }


        /// <summary>
        /// 记录当前所有网络接口信息用于诊断
        /// </summary>
        private static void LogNetworkInterfacesInfo(string targetIp)
        {
            // Collects the IPv4 addresses, masks and gateways of every interface that is up into a
            // single debug entry; its own failures are only logged.
            try
            {
                var sb = new System.Text.StringBuilder();
                sb.AppendLine($"=== Network Diagnostics for target: {targetIp} ===");

                foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (nic.OperationalStatus == OperationalStatus.Up)
                    {
                        var ipProps = nic.GetIPProperties();

                        foreach (var ipInfo in ipProps.UnicastAddresses)
                        {
                            if (ipInfo.Address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                sb.AppendLine($"Interface: {nic.Name}, Type: {nic.NetworkInterfaceType}, IP: {ipInfo.Address}, Mask: {ipInfo.IPv4Mask}");
                            }
                        }

                        // 记录网关地址
                        foreach (var gateway in ipProps.GatewayAddresses)
                        {
                            if (gateway.Address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                sb.AppendLine($"  Gateway: {gateway.Address}");
                            }
                        }
                    }
                }

                NLogHelper.LogDebug(LogModuleType.NETWORK, sb.ToString());
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("LogNetworkInterfacesInfo failed", ex);
            }
        }

        /// <summary>
        /// Ties together the receive thread, the client it reads and a wait event so Close can
        /// dispose and drop them as one unit.
        /// </summary>
        private sealed class SessionWrapper : IDisposable
        {
            public readonly UdpClient UdpClient;
            public readonly Thread RecvThread;
            public readonly AutoResetEvent WaitEvent;
            public SessionWrapper(Thread recvThread, UdpClient client)
            {
                UdpClient = client;
                RecvThread = recvThread;
                WaitEvent = new AutoResetEvent(false);

            }


            public void Dispose()
            {
                RecvThread?.DisableComObjectEagerCleanup();

                // Socket errors while closing are logged so Close still finishes and clears the
                // wrapper.
                if (UdpClient != null)
                {
                    try
                    {
                        UdpClient.Close();
                    }
                    catch (SocketException ex)
                    {
                        NLogHelper.LogError(LogModuleType.NETWORK, "SessionWrapper Dispose Exception", ex);
                    }
                }
            }
        }
    }
}
