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

        // The two-letter code is checked first. The three-letter code is used only when no
        // two-letter code matches. Cultures that match neither, including the invariant culture,
        // give null.
        return twoLetter switch
        {
            "ZH" or "CH" => LanguageType.Ch,     // 中文
            "EN" => LanguageType.En,             // 英语
            "FR" => LanguageType.Fre,            // 法语
            "ES" => LanguageType.Sp,             // 西班牙语
            "JA" => LanguageType.Ja,             // 日语
            "KO" => LanguageType.Kor,            // 韩语
            "AR" => LanguageType.Arabic,         // 阿拉伯语
            "IT" => LanguageType.Ita,            // 意大利语
            "PT" => LanguageType.Port,           // 葡萄牙语
            _ => threeLetter switch // 兼容三字母格式（Windows 10+原生支持）
            {
                "ZHO" or "CHI" => LanguageType.Ch,
                "ENG" => LanguageType.En,
                "FRA" or "FRE" => LanguageType.Fre,
                "SPA" => LanguageType.Sp,
                "JPN" => LanguageType.Ja,
                "KOR" => LanguageType.Kor,
                "ARA" => LanguageType.Arabic,
                "ITA" => LanguageType.Ita,
                "POR" => LanguageType.Port,
                _ => null
            }
        };
    }
}
