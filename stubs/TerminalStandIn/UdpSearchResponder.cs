// Stand-in for the LED display terminal, not the real host: its answer to the UDP device search.
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace TerminalStandIn;

/// <summary>
/// Listens on the terminal search port (16601, DeviceDiscovery.TERMINAL_LISTEN_PORT) and answers each
/// search packet to its sender. Packet layout as in 006 Discovery/UdpPackageConvert.cs: a 24-byte
/// little-endian header (flag 0x4E4F5641, sequence, type 0x8855, arg1, arg2, data length, data
/// checksum, header checksum over bytes 0-21) then UTF-8 JSON. Searches carry arg1 0x0081 and no
/// data; the reply carries arg1 0x0001 and a SearchResultDeviceModel.
/// </summary>
public sealed class UdpSearchResponder : IDisposable
{
    private const int PACKET_FLAG = 0x4E4F5641;
    private const short MATCHING_CODE = unchecked((short)0x8855);
    private const short WHAT_SEARCH_ALL = 0x0081;
    private const short WHAT_SEARCH_INFO = 0x0001;
    private const int HEADER_SIZE = 24;

    private readonly UdpClient _udpClient;
    private readonly Func<string> _reply;
    private readonly CancellationTokenSource _cts = new();

    public UdpSearchResponder(IPEndPoint endPoint, Func<string> reply)
    {
        _reply = reply;
        _udpClient = new UdpClient(endPoint) { EnableBroadcast = true };
        _ = ReceiveLoopAsync();
    }

    public void Dispose()
    {
        _cts.Cancel();
        _udpClient.Dispose();
    }

    private async Task ReceiveLoopAsync()
    {
        while (!_cts.IsCancellationRequested)
        {
            UdpReceiveResult received;
            try
            {
                received = await _udpClient.ReceiveAsync(_cts.Token);
            }
            catch (Exception ex) when (ex is OperationCanceledException or ObjectDisposedException)
            {
                return;
            }
            catch (SocketException)
            {
                continue;
            }
            string reply = IsSearch(received.Buffer) ? _reply() : null;
            if (reply != null)
            {
                byte[] packet = CreatePacket(Encoding.UTF8.GetBytes(reply));
                await _udpClient.SendAsync(packet, received.RemoteEndPoint);
            }
        }
    }

    private static bool IsSearch(byte[] buffer)
    {
        return buffer.Length >= HEADER_SIZE
               && BinaryPrimitives.ReadInt32LittleEndian(buffer) == PACKET_FLAG
               && BinaryPrimitives.ReadInt16LittleEndian(buffer.AsSpan(22)) == CheckSum(buffer, 0, 22)
               && BinaryPrimitives.ReadInt16LittleEndian(buffer.AsSpan(8)) == MATCHING_CODE
               && BinaryPrimitives.ReadInt16LittleEndian(buffer.AsSpan(10)) == WHAT_SEARCH_ALL;
    }

    private static byte[] CreatePacket(byte[] data)
    {
        byte[] packet = new byte[HEADER_SIZE + data.Length];
        data.CopyTo(packet, HEADER_SIZE);
        BinaryPrimitives.WriteInt32LittleEndian(packet, PACKET_FLAG);
        BinaryPrimitives.WriteInt32LittleEndian(packet.AsSpan(4), -1);
        BinaryPrimitives.WriteInt16LittleEndian(packet.AsSpan(8), MATCHING_CODE);
        BinaryPrimitives.WriteInt16LittleEndian(packet.AsSpan(10), WHAT_SEARCH_INFO);
        BinaryPrimitives.WriteInt32LittleEndian(packet.AsSpan(12), 0x0001);
        BinaryPrimitives.WriteInt32LittleEndian(packet.AsSpan(16), data.Length);
        BinaryPrimitives.WriteInt16LittleEndian(packet.AsSpan(20), CheckSum(packet, HEADER_SIZE, data.Length));
        BinaryPrimitives.WriteInt16LittleEndian(packet.AsSpan(22), CheckSum(packet, 0, 22));
        return packet;
    }

    /// <summary>
    /// Sum of the bytes taken as signed, wrapping in 16 bits (MiscHelper.CheckSum in 014).
    /// </summary>
    private static short CheckSum(byte[] buffer, int offset, int count)
    {
        short sum = 0;
        for (int i = offset; i < offset + count; i++)
        {
            sum += (sbyte)buffer[i];
        }
        return sum;
    }
}
