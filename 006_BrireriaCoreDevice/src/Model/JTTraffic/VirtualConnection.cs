/*
 * Parses a byte record into a virtual-connection flag, a 16-bit time threshold and a program
 * number.
 */
using Brireria.Base.Log;
using System;

namespace Brireria.Core.Device.Model.JTTraffic
{
    public class VirtualConnection
    {
        public bool IsVirtualConnection { get; set; }

        public int TimeThreshold { get; set; }

        public int PlayProgramNumber { get; set; }

        public static VirtualConnection ByteArrayToObject(byte[] bytes)
        {
            // Null or fewer than four bytes logs an error and returns null; bytes past index 3 are
            // ignored.
            if (bytes == null || bytes.Length < 4)
            {
                NLogHelper.LogError("字节数组长度小于4，无法转换为VirtualConnection对象");
                return null;
            }

            VirtualConnection connection = new VirtualConnection();
            connection.IsVirtualConnection = bytes[0] != 0;
            // Signed, in BitConverter's platform order: on little-endian, 0x2C then 0x01 gives
            // 300.
            connection.TimeThreshold = BitConverter.ToInt16(new byte[] { bytes[1], bytes[2] }, 0);
            connection.PlayProgramNumber = bytes[3];

            return connection;
        }
    }
}
