/*
 * Extension methods that collect the fonts used by a RichTextContent. Font names come from the
 * first family of each text attribute. Those names are then turned into TerminalFontInfo entries
 * whose font file exists on disk, using CustomFontManager's default list and its path lookup.
 */
using Brireria.Base.Uitls;
using Brireria.Core.Program.Models.JsonModel.RichText;
using Brireria.UI.Program.Models;

namespace Brireria.Core.Program.Helper;

using System;
using System.Collections.Generic;
using System.Linq;

public static class RichTextContentHelper
{
    /// <summary>
    /// 获取 TextAttributes 中字体的 Family（首选）列表，去重并过滤空值
    /// </summary>
    public static List<string> GetAllFontNames(this RichTextContent? richTextContent)
    {
        if (richTextContent?.TextAttributes == null)
        {
            return new List<string>();
        }

        // A null at any step from attribute to TextInfo to Font to Family yields null. The Where
        // below then drops it, along with empty names.
        var allFonts = richTextContent.TextAttributes
            .Select(attr =>
            {
                if (attr == null)
                {
                    return null;
                }
                var textInfo = attr.TextInfo;
                if (textInfo == null)
                {
                    return null;
                }
                var font = textInfo.Font;
                if (font == null)
                {
                    return null;
                }
                var families = font.Family;
                if (families == null)
                {
                    return null;
                }
                return families.FirstOrDefault();
            })
            .Where(x => !string.IsNullOrEmpty(x))
            .ToList();

        // 排重
        var distinctFonts = new List<string>();
        // Keeps first-seen order and compares case-sensitively, so the names A, B, A become A, B.
        foreach (var font in allFonts)
        {
            if (!string.IsNullOrEmpty(font) && !distinctFonts.Contains(font!))
            {
                distinctFonts.Add(font!);
            }
        }

        return distinctFonts;
    }

    /// <summary>
    /// 获取富文本中所有存在且路径有效的字体路径列表
    /// </summary>
    public static List<TerminalFontInfo> GetAllExistFontPath(this RichTextContent? richTextContent)
    {
        var fontNames = GetAllFontNames(richTextContent);
        var result = new List<TerminalFontInfo>();

        foreach (var family in fontNames)
        {
            // A default font entry is used only if its file exists. Otherwise the name is resolved
            // through GetFontPath, and names that neither source resolves are left out of the
            // result.
            var fontInfo = CustomFontManager.Instance.DefaultFontInfoList.FirstOrDefault(x => x.FontFamilyName == family);
            if (fontInfo != null && FileHelper.IsExistFile(fontInfo.FontPath))
            {
                result.Add(fontInfo);
            }
            else
            {
                var path = CustomFontManager.Instance.GetFontPath(family);

                if (!string.IsNullOrEmpty(path) && FileHelper.IsExistFile(path))
                {
                    // Fonts found only through GetFontPath are returned as new entries marked
                    // IsLocalAdd.
                    result.Add(new TerminalFontInfo { FontFamilyName = family, FontPath = path, IsLocalAdd = true });
                }
            }
        }
        return result;
    }
}
