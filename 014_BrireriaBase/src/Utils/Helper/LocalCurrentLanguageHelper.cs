/*
 * Maps the current thread's culture to a LanguageType by its ISO language code alone, so region is
 * ignored and "pt-BR" and "pt-PT" both give PT.
 */
using System.Globalization;
using Config;

namespace Brireria.Base.Utils.Helper;

public static class LocalCurrentLanguageHelper
{
    /// <summary>
    /// 获取本地当前语言枚举值（自动处理两/三字母格式兼容）
    /// </summary>
    /// <returns>匹配的LanguageType枚举值 或 null（无支持语言）</returns>
    public static LanguageType? GetLocalLanguageType()
    {
        CultureInfo currentCulture = CultureInfo.CurrentCulture;
        string twoLetter = currentCulture.TwoLetterISOLanguageName.ToUpper();
        string threeLetter = currentCulture.ThreeLetterISOLanguageName.ToUpper();

        // The two-letter code is tried first; the three-letter code is consulted only when it
        // matches none of the listed values, and null comes back when neither matches. Example: a
        // "ja-JP" culture gives "JA", which maps to LanguageType.JP even though the enum name
        // differs from the ISO code.
        return twoLetter switch
        {
            "ZH" or "CH" => LanguageType.ZH,     // 中文
            "EN" => LanguageType.EN,             // 英语
            "FR" => LanguageType.FR,            // 法语
            "ES" => LanguageType.ES,             // 西班牙语
            "JA" => LanguageType.JP,             // 日语
            "KO" => LanguageType.KO,            // 韩语
            "AR" => LanguageType.AR,         // 阿拉伯语
            "IT" => LanguageType.IT,            // 意大利语
            "PT" => LanguageType.PT,           // 葡萄牙语
            _ => threeLetter switch // 兼容三字母格式（Windows 10+原生支持）
            {
                "ZHO" or "CHI" => LanguageType.ZH,
                "ENG" => LanguageType.EN,
                "FRA" or "FRE" => LanguageType.FR,
                "SPA" => LanguageType.ES,
                "JPN" => LanguageType.JP,
                "KOR" => LanguageType.KO,
                "ARA" => LanguageType.AR,
                "ITA" => LanguageType.IT,
                "POR" => LanguageType.PT,
                _ => null
            }
        };
    }
}
