/*
 * Builds and checks the binary packets of the UDP device search. Each packet is a 24-byte header
 * followed by an optional payload, holding flag, sequence, type, arg1, arg2, payload length,
 * payload checksum and header checksum in that order. OnCreatePackage fills the header for an
 * outgoing search; OnParsePackage accepts a reply only if its flag, both checksums, length, type
 * and arg1 all match, and returns the payload as UTF-8 text or an empty string otherwise.
 */
using System.Text;
using Brireria.Base.Network;
using Brireria.Base.Uitls;
using Brireria.Base.Utils.Helper;

namespace brireria.Core.Device.Discovery;

public class UdpPackageConvert : IUdpPackageConvert
{
    private readonly ushort MATCHING_CODE = 0x8855; //Device.Network.Config.CustomerId 定制服务端定制客户端文件此值要一致
    private readonly ushort WHAT_SEARCH_ALL = 0x0081;
    private readonly ushort WHAT_SEARCH_INFO = 0x0001;

    private const int PACKET_DATA_OFFSET = 24;

    //4+4+2+2+4+4+2+2.
    private const int PACKET_HEADER_SIZE = 24;
    private const int PACKET_FLAG = 0x4E4F5641;
    private const int PACKET_SEQUENCE_OFFSET = 4;
    private const int PACKET_TYPE_OFFSET = 8;
    private const int PACKET_ARG1_OFFSET = 10;
    private const int PACKET_ARG2_OFFSET = 12;
    private const int PACKET_DATA_LEN_OFFSET = 16;
    private const int PACKET_HRESEVD_OFFSET = 20;
    private const int PACKET_HCHECK_SUM_OFFSET = 22;

    /// <summary>
    /// Sums the bytes as signed values into a short, wrapping on overflow: bytes 0xFF and 0x02 give
    /// -1 + 2 = 1.
    /// </summary>
    private short CheckSum(byte[] buffer, int offset, int count)
    {
        sbyte[] byt = XBitConverter.BytesToSBytes(buffer, offset, count);

        short sck = 0;

        if (byt != null)
            for (int i = 0; i < count; i++)
                sck += byt[i];

        return sck;
    }

    public byte[] OnCreatePackage(byte[] buffer = null, int offset = 0, int count = 0)
    {
        byte[] res;

        if (buffer != null)
        {
            // The payload is copied after the 24-byte header; with no buffer only the header is
            // built, and count should stay 0 because it is written as the payload length.
            res = new byte[count + PACKET_DATA_OFFSET];
            Array.Copy(buffer, offset, res, PACKET_DATA_OFFSET, count);
        }
        else
        {
            res = new byte[PACKET_DATA_OFFSET];
        }

        XBitConverter.IntToBytes(res, 0, PACKET_FLAG);
        XBitConverter.IntToBytes(res, PACKET_SEQUENCE_OFFSET, -1);
        XBitConverter.ShortToBytes(res, PACKET_TYPE_OFFSET, (short)MATCHING_CODE);
        //所有in(out)-pjl客户端搜索
        XBitConverter.ShortToBytes(res, PACKET_ARG1_OFFSET, (short)WHAT_SEARCH_ALL);
        // arg2 is written as a four-byte int, filling offsets 12 to 15 before the length at 16.
        XBitConverter.IntToBytes(res, PACKET_ARG2_OFFSET, 0x0001);
        XBitConverter.IntToBytes(res, PACKET_DATA_LEN_OFFSET, count);

        if (count > 0)
        {
            short sck = CheckSum(res, PACKET_DATA_OFFSET, count);
            XBitConverter.ShortToBytes(res, PACKET_HRESEVD_OFFSET, sck);
        }

        // The header checksum covers bytes 0 to 21, including the payload checksum at 20, so it
        // must be computed last.
        short cksum = CheckSum(res, 0, PACKET_HCHECK_SUM_OFFSET);

        XBitConverter.ShortToBytes(res, PACKET_HCHECK_SUM_OFFSET, cksum);

        return res;
    }

    public string OnParsePackage(byte[] buffer)
    {
        if (!MiscHelper.IsFlagValid(buffer))
        {
            return "";
        }

        int buflen = buffer.Length;
        short Hsck = BitConverter.ToInt16(buffer, PACKET_HCHECK_SUM_OFFSET);
        short hsck = MiscHelper.CheckSum(buffer, 0, PACKET_HCHECK_SUM_OFFSET);
        if (Hsck != hsck)
        {
            return "";
        }

        //判断校验类型
        short typecode = BitConverter.ToInt16(buffer, PACKET_TYPE_OFFSET);
        short args1 = BitConverter.ToInt16(buffer, PACKET_ARG1_OFFSET);
        int args2 = BitConverter.ToInt32(buffer, PACKET_ARG2_OFFSET);
        int len = BitConverter.ToInt32(buffer, PACKET_DATA_LEN_OFFSET);

        // The declared length must match the bytes received exactly: a 100-byte payload needs a
        // 124-byte packet.
        if (len <= 0 || len + PACKET_DATA_OFFSET != buflen) //错误校验 如果校验不一致 包数据有问题
        {
            return "";
        }

        //src check value
        short hresevd = BitConverter.ToInt16(buffer, PACKET_HRESEVD_OFFSET);
        //recive check value
        short dcksum = MiscHelper.CheckSum(buffer, PACKET_DATA_OFFSET, len);

        // Replies must carry WHAT_SEARCH_INFO in arg1, not the WHAT_SEARCH_ALL that requests send.
        if (hresevd == dcksum && typecode == (short)MATCHING_CODE && args1 == WHAT_SEARCH_INFO)
        {
            return Encoding.UTF8.GetString(buffer, PACKET_DATA_OFFSET, len);
        }

        return "";
    }
}
