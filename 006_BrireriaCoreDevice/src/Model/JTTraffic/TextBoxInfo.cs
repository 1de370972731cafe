/*
 * Describes three on/off text box options and decodes them from the first three bytes of a byte
 * array.
 */
using System;

namespace Brireria.Core.Device.Model.JTTraffic
{
    /// <summary>
    /// 文本框信息
    /// </summary>
    [Serializable]
    public class TextBoxInfo
    {
        /// <summary>
        /// 是否文本抗锯齿0：关闭 1：开启
        /// </summary>
        public bool IsTextAntiAliasing { get; set; }

        /// <summary>
        /// 是否文本自适应（dvb用） 0：关闭 1：开启
        /// </summary>
        public bool IsTextAdaptation { get; set; }

        /// <summary>
        /// 是否连播 0：关闭 1：开启
        /// </summary>
        public bool IsStreamingPlayback { get; set; }

        /// <summary>
        /// 将字节数组转换为TextBoxInfo对象
        /// </summary>
        public static TextBoxInfo ByteArrayToObject(byte[] bytes)
        {
            // 验证输入   
            if (bytes == null || bytes.Length < 3)
            {
                // Input that is null or has fewer than three bytes is logged and returns null.
                Base.Log.NLogHelper.LogError("字节数组长度小于3，无法转换为TextBoxInfo对象", null);
                return null;
            }

            // 创建新对象
            TextBoxInfo info = new TextBoxInfo
            {
                // 直接读取对应字节值
                IsTextAntiAliasing = (bytes[0] & 0xFF) != 0,
                IsTextAdaptation = (bytes[1] & 0xFF) != 0,
                IsStreamingPlayback = (bytes[2] & 0xFF) != 0
            };

            // Each option is true for any nonzero byte, so {0,2,1} gives anti-aliasing off,
            // adaptation on and streaming playback on; bytes after the third are ignored.
            return info;
        }
    }
}
