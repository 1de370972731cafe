/*
 * Builds the byte payload for a traffic-device command and keeps it in TrafficData, which is
 * serialized as trafficData. The payload is an instruction code encoded in one to four bytes,
 * followed by optional pre-parameters and then the request data. The parameterless constructor
 * leaves the payload empty.
 */
using System;
using System.Text;

namespace Brireria.Core.Device.Model.JTTraffic
{
    /// <summary>
    /// 交通数据类
    /// </summary>
    public class JTData
    {
        /// <summary>
        /// 交通事件
        /// </summary>
        public JTData()
        {
            TrafficData = Array.Empty<byte>();
        }
        /// <summary>
        /// 交通事件
        /// </summary>
        /// <param name="code"></param>
        /// <param name="data"></param>
        /// <param name="dataPreParams"></param>
        public JTData(InstructionCode code, byte[]? data = null, params byte[] dataPreParams)
        {
            // 1. 指令码转字节数组
            var codeBytes = InstructionCodeToBytes(code);
            // 2. 创建最终数组（长度=指令码长度+预参数长度+数据长度）
            var bytes = new byte[(data?.Length ?? 0) + (dataPreParams?.Length ?? 0) + codeBytes.Length];
            int offset = 0;
            // 3. 拼接指令码
            Array.Copy(codeBytes, 0, bytes, 0, codeBytes.Length);
            offset += codeBytes.Length;

            // 4. 拼预参数
            if (dataPreParams != null)
            {
                // A call with no trailing arguments passes an empty params array, so null only
                // arrives when it is passed explicitly; in either case nothing is copied.
                Array.Copy(dataPreParams, 0, bytes, offset, dataPreParams.Length);
                offset += dataPreParams.Length;
            }

            // 5. 拼接请求参数
            if (data != null)
                Array.Copy(data, 0, bytes, offset, data.Length);

            // Example: a two-byte code 0x0102 with pre-parameter 0xAA and data {0x01,0x02} yields
            // {0x02,0x01,0xAA,0x01,0x02}.
            TrafficData = bytes;
        }

        /// <summary>
        /// 交通数据
        /// </summary>
        [Newtonsoft.Json.JsonProperty("trafficData")]
        public byte[] TrafficData { get; set; }

        /// <summary>
        /// 核心编码转换逻辑
        /// </summary>
        private static byte[] InstructionCodeToBytes(InstructionCode code)
        {
            int value = (int)code;

            // Uses the fewest bytes that hold the value, low byte first: 0x12 gives {0x12} and
            // 0x1234 gives {0x34,0x12}. Above 0xFFFFFF, BitConverter supplies four bytes in the
            // host's byte order. A negative code also takes the one-byte branch and keeps only its
            // low byte.
            if (value <= 0xFF)
            {
                // 单字节：1-255
                return new byte[] { (byte)value };
            }
            else if (value <= 0xFFFF)
            {
                // 双字节：256-65535（小端序）
                return new byte[] {
            (byte)(value & 0xFF),
            (byte)((value >> 8) & 0xFF)
        };
            }
            else if (value <= 0xFFFFFF)
            {
                // 三字节：65536-16777215（小端序）
                return new byte[] {
            (byte)(value & 0xFF),
            (byte)((value >> 8) & 0xFF),
            (byte)((value >> 16) & 0xFF)
        };
            }
            else
            {
                // 四字节 原样返回
                return BitConverter.GetBytes(value);
            }
        }
    }
}
