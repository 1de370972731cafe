/*
 * Helpers for a binary packet protocol and for looking up local addresses. The constants give byte
 * offsets for a 24-byte header and for a Beta header whose body starts at byte 31. CheckSum adds
 * up a byte range as signed values, IsFlagValid compares the leading int with PACKET_FLAG, and
 * JointArgument packs three values into one int.
 */
using Brireria.Base.Utils.Helper;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Buffers.Binary;

namespace Brireria.Base.Uitls
{
    public static class MiscHelper
    {
        private const string TAG = "Misc";

        public const byte RESERVED = 0;
        public const short TYPE = 0;

        public const int PACKET_FLAG = 0x4E4F5641;

        /// <summary>
        /// Field widths follow from consecutive offsets: flag and sequence take 4 bytes, type and
        /// arg1 take 2, arg2 and data length take 4, and reserved and checksum take 2, so data
        /// starts at 24.
        /// </summary>
        public const int PACKET_HEADER_SIZE = 24;
        public const int PACKET_FLAG_OFFSET = 0;
        public const int PACKET_SEQUENCE_OFFSET = 4;
        public const int PACKET_TYPE_OFFSET = 8;
        public const int PACKET_ARG1_OFFSET = 10;
        public const int PACKET_ARG2_OFFSET = 12;
        public const int PACKET_DATA_LEN_OFFSET = 16;
        public const int PACKET_HRESEVD_OFFSET = 20;
        public const int PACKET_HCHECK_SUM_OFFSET = 22;
        public const int PACKET_DATA_OFFSET = 24; // 协议数据偏移
        public const int PACKET_MIN_SIZE = 24;    // PACKET_HEADER_SIZE

        public const int DEFAULT_RECV_BUFFER_SIZE = 2 * 1024; //2K
        public const int PACKET_DATA_MAX_SIZE = 10 * 1024 * 1024;

        public const short BETA_PACKET_FLAG = 20054;
        public const short BETA_PACKET_HEAD_SIZE = 11;
        public const short BETA_PACKET_OTHER_LENGTH = 11 + 20;

        /// <summary>
        /// Read the same way: flag 2, total length 4, header length 2, header type 1, destination
        /// and source 4 each, type 2, reserved 1, sequence 4, ptype 1, what 2 and arg 4, so the
        /// body starts at 31, which equals BETA_PACKET_OTHER_LENGTH.
        /// </summary>
        public const int BETA_PACKET_FLAG_OFFSET = 0;
        public const int BETA_PACKET_TOTALLENGTH_OFFSET = 2;
        public const int BETA_PACKET_HEADERLENGTH_OFFSET = 6;
        public const int BETA_PACKET_HEADERTYPE_OFFSET = 8;
        public const int BETA_PACKET_DESTINATION_OFFSET = 9;
        public const int BETA_PACKET_SOURCE_OFFSET = 13;
        public const int BETA_PACKET_TYPE_OFFSET = 17;
        public const int BETA_PACKET_RESERVED_OFFSET = 19;
        public const int BETA_PACKET_SEQUENCE_OFFSET = 20;
        public const int BETA_PACKET_PTYPE_OFFSET = 24; // 后为旧版body数据        
        public const int BETA_PACKET_WHAT_OFFSET = 25;
        public const int BETA_PACKET_ARG_OFFSET = 27;
        public const int BETA_PACKET_BODY_OFFSET = 31;

        public const byte BETA_PACKET_TYPE_COMMON = 0x01;


        public static short CheckSum(byte[] buffer, int offset, int count)
        {
            sbyte[] arr = XBitConverter.BytesToSBytes(buffer, offset, count);
            short sum = 0;

            if (arr != null)
            {
                // The loop runs to count rather than arr.Length, and += narrows back to short, so
                // large totals wrap around. A null arr gives 0. For example, the signed values -1
                // and 2 give 1.
                for (int i = 0; i < count; i++)
                {
                    sum += arr[i];
                }
            }

            return sum;
        }

        public static bool IsFlagValid(byte[] data)
        {
            // Reads bytes 0 to 3 in the host's byte order, so on a little-endian machine the
            // flag's lowest byte must come first. Data shorter than four bytes throws.
            int flag = BitConverter.ToInt32(data, PACKET_FLAG_OFFSET);
            if (flag == PACKET_FLAG)
            {
                return true;
            }

            return false;
        }

        public static int GetAvaliableIPv4Address(List<string> ipArray)
        {
            if (ipArray != null)
            {
                ipArray.Clear();
            }

            int ipCount = 0;
            try
            {
                IPAddress[] ipAddressArray = Dns.GetHostAddresses(Dns.GetHostName());

                if (ipAddressArray != null && ipAddressArray.Length > 0)
                {
                    string ip;
                    // skip ipv6 address
                    foreach (IPAddress ipAddress in ipAddressArray)
                    {
                        ip = ipAddress.ToString();
                        // IPv6 text uses colons, not dots, so it fails the four-numeric-field test
                        // below.
                        string[] ipFilds = ip.Split('.');

                        if (ipFilds.Length == 4 &&
                            int.TryParse(ipFilds[0], out _) && int.TryParse(ipFilds[1], out _) &&
                            int.TryParse(ipFilds[2], out _) && int.TryParse(ipFilds[3], out _))
                        {
                            ipCount++;
                            if (ipArray != null)
                            {
                                ipArray.Add(ip);
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            // A null list is allowed and only the count is kept. Any lookup exception is
            // swallowed, so the count and the list hold only addresses added before it.
            return ipCount;
        }

        public static int JointArgument(byte action, byte type, short param)
        {
            // Puts action in bits 0 to 7, type in bits 8 to 15 and param in bits 16 to 31, since
            // the shift reuses the value 16. For example, 1, 2 and 3 give 0x00030201, and a
            // negative param sets the sign bit.
            return (action & 0xFF) | ((type & 0xFF) << 8) | ((param & 0xFFFF) << PACKET_DATA_LEN_OFFSET);
        }
    }
}
