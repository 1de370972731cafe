/*
 * Translates between language identifiers in three ways: a lowercase culture-style code to a short
 * upper-case code, a LanguageType to a lowercase culture-style code, and a LanguageType to an IETF
 * tag. Each method is a plain switch with no shared state, and unmatched input falls to a fixed
 * default instead of throwing.
 */
using Config;

namespace Brireria.Base.Utils.Helper;

public static class LanguageHelper
{
    public static string GetLanguageConversion(string lanuage)
    {
        // Matching is exact and case-sensitive, so "ZH-CN" or "zh-CN" reaches the default branch.
        // An unknown code gets a fixed error text rather than an exception, so callers must check
        // the result.
        switch (lanuage)
        {
            case "zh-cn":
                return "ZH";
            case "en-us":
                return "EN";
            case "ja-jp":
                return "JP";
            // The key "pt-br" maps to "PT", and "kr-kr" maps to "KR". These pairs do not
            // round-trip with the LanguageType overload below.
            case "pt-br":
                return "PT";
            case "fr-fr":
                return "FR";
            case "kr-kr":
                return "KR";
            default:
                return "语言不正确";
        }
    }

    public static string GetLanguageConversion(LanguageType lanuage)
    {
        switch (lanuage)
        {
            case LanguageType.ZH:
                return "zh-cn";
            case LanguageType.EN:
                return "en-us";
            case LanguageType.JP:
                return "ja-jp";
            case LanguageType.ES:
                return "es-es";
            case LanguageType.FR:
                return "fr-fr";
            case LanguageType.KO:
                return "ko-kr";
            case LanguageType.IT:
                return "it-it";
            case LanguageType.AR:
                return "ar-sa";
            case LanguageType.PT:
                return "pt-pt";
            // Any value not listed, including an undefined cast integer, yields "zh-cn".
            default:
                return "zh-cn";
        }
    }


    public static string GetIetfLanguageTag(LanguageType lanuage)
    {
        switch (lanuage)
        {
            case LanguageType.ZH:
                return "zh-CN";
            case LanguageType.EN:
                return "en-US";
            case LanguageType.JP:
                return "ja";
            case LanguageType.ES:
                return "es";
            case LanguageType.FR:
                return "fr";
            case LanguageType.KO:
                return "ko";
            case LanguageType.IT:
                return "it";
            case LanguageType.AR:
                return "ar";
            case LanguageType.PT:
                return "pt";
            // Unlisted values fall back to "en-US", while the overload above falls back to
            // Chinese.
            default:
                return "en-US";
        }
    }
}
