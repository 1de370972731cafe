/*
 * Extension methods convert a WPF Color to an "#AARRGGBB" string and parse 6- or 8-digit hex
 * strings back, mapping blank or short input to Transparent.
 */
using System;
using System.Windows.Media;

namespace Brireria.Base.Utils.Helper
{
    public static class ColorHelper
    {
        /// <summary>
        /// 将Color(#FFFFFF) 颜色数据转成Hex(#FFFFFFFF)字符串
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static string ColorToHex(this System.Windows.Media.Color color)
        {
            // Alpha comes first, so opaque red gives "#FFFF0000".
            return $"#{color.A:X2}{color.R:X2}{color.G:X2}{color.B:X2}";
        }

        /// <summary>
        ///  将 Hex(#FFFFFFFF)字符串转成Color(#FFFFFF) 颜色数据
        /// </summary>
        /// <param name="hex"></param>
        /// <returns></returns>
        public static System.Windows.Media.Color HexToColor(this string hex)
        {
            if (string.IsNullOrEmpty(hex)) return System.Windows.Media.Colors.Transparent;
            // The length test runs before the leading # is removed, so "#FFF" is rejected while
            // "#FFFFFF" passes.
            if (hex.Length < 6) return System.Windows.Media.Colors.Transparent;

            if (hex.StartsWith("#"))
            {
                hex = hex.Substring(1);
            }

            // 支持 #FFFFFF 和 #AARRGGBB
            if (hex.Length == 6)
            {
                // Six digits get opaque alpha: "#336699" becomes FF336699, giving A 255, R 51, G
                // 102, B 153.
                hex = "FF" + hex;
            }

            // Non-hex digits make byte.Parse throw, and characters beyond the eighth are ignored.
            return System.Windows.Media.Color.FromArgb(
                byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber),
                byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber),
                byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber),
                byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber)
            );
        }
    };
}
