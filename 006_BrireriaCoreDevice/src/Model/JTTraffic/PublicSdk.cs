/*
 * Decodes a short byte block into a client flag, an IPv4 address and a port.
 */
using System;

namespace Brireria.Core.Device.Model.JTTraffic
{
    public class PublicSdk
    {
        public int IsClient { get; set; }
        public string IP { get; set; } = string.Empty;
        public int Port { get; set; }
        /// <summary>
        /// 将字节数组转换为PublicSDK对象
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static PublicSdk ByteArrayToObject(byte[] bytes)
        {
            // 验证输入
            if (bytes == null || bytes.Length < 9)
            {
                // Input that is null or shorter than 9 bytes is logged and returns null, so
                // callers must check the result.
                Base.Log.NLogHelper.LogError("字节数组长度小于4，无法转换为PublicSDK对象", null);
                return null;
            }

            // 创建结果对象
            PublicSdk result = new PublicSdk();

            // 解析IsClient字段（1字节）
            result.IsClient = bytes[0];

            // 解析IP字段（4字节转换为字符串格式）
            result.IP = string.Format("{0}.{1}.{2}.{3}",
                bytes[4], bytes[3], bytes[2], bytes[1]);

            // 解析Port字段（2字节转换为整数）
            result.Port = System.BitConverter.ToUInt16(
                new byte[] { bytes[5], bytes[6] },
                0);

            return result;
        }
    }
}
