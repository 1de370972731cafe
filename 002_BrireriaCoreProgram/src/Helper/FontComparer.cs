/*
 * Sorts TerminalFontInfo objects through the non-generic IComparer. The order is FontType first,
 * then names that contain a CJK ideograph before names that don't, then ordinal name order. If
 * either argument is not a TerminalFontInfo, the pair is reported as equal.
 */
using Brireria.UI.Program.Models;
using System.Collections;

namespace Brireria.Core.Program.Helper
{
    public class FontComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            var info1 = x as TerminalFontInfo;
            var info2 = y as TerminalFontInfo;
            if (info1 == null || info2 == null)
                return 0;

            // 优先按 FontType 排序
            int typeCompare = info1.FontType.CompareTo(info2.FontType);
            if (typeCompare != 0)
                return typeCompare;

            // 再按中文优先：含中文的排到英文前面
            bool isChinese1 = IsChinese(info1.FontDisplayName);
            bool isChinese2 = IsChinese(info2.FontDisplayName);
            if (isChinese1 && !isChinese2)
                return -1;
            if (!isChinese1 && isChinese2)
                return 1;

            // 最后按名称字符串比较
            return string.Compare(info1.FontDisplayName, info2.FontDisplayName, StringComparison.Ordinal);
        }

        /// <summary>
        /// 判断字符串是否包含中文字符
        /// </summary>
        private static bool IsChinese(string text)
        {
            // U+4E00 to U+9FFF is the CJK Unified Ideographs block. Null or empty text counts as
            // not Chinese.
            return !string.IsNullOrEmpty(text) &&
                   text.Any(c => c >= 0x4E00 && c <= 0x9FFF);
        }
    }
}
