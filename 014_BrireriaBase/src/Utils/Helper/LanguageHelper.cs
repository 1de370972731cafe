using Config;

namespace Brireria.Base.Utils.Helper;

public static class LanguageHelper
{
    /// <summary>
    /// Input must be lower case and exact. Any other value returns a fixed error text instead of a
    /// code, so callers must check the result.
    /// </summary>
    public static string GetLanguageConversion(string lanuage)
    {
        switch (lanuage)
        {
            case "zh-cn":
                return "ZH";
            case "en-us":
                return "EN";
            case "ja-jp":
                return "JP";
            // The key "pt-br" maps to "ES", and "kr-kr" maps to "KR". These pairs do not
            // round-trip with the LanguageType overload below.
            case "pt-br":
                return "ES";
            case "fr-fr":
                return "FR";
            case "kr-kr":
                return "KR";
            default:
                return "语言不正确";
        }
    }

    /// <summary>
    /// Enum values not listed fall back to "zh-cn".
    /// </summary>
    public static string GetLanguageConversion(LanguageType lanuage)
    {
        switch (lanuage)
        {
            case LanguageType.Ch:
                return "zh-cn";
            case LanguageType.En:
                return "en-us";
            case LanguageType.Ja:
                return "ja-jp";
            case LanguageType.Sp:
                return "es-es";
            case LanguageType.Fre:
                return "fr-fr";
            case LanguageType.Kor:
                return "ko-kr";
            case LanguageType.Ita:
                return "it-it";
            case LanguageType.Arabic:
                return "ar-sa";
            case LanguageType.Port:
                return "pt-pt";
            default:
                return "zh-cn";
        }
    }


    /// <summary>
    /// Only Chinese and English carry a region. Unlisted values fall back to "en-US", unlike the
    /// Chinese fallback in GetLanguageConversion.
    /// </summary>
    public static string GetIetfLanguageTag(LanguageType lanuage)
    {
        switch (lanuage)
        {
            case LanguageType.Ch:
                return "zh-CN";
            case LanguageType.En:
                return "en-US";
            case LanguageType.Ja:
                return "ja";
            case LanguageType.Sp:
                return "es";
            case LanguageType.Fre:
                return "fr";
            case LanguageType.Kor:
                return "ko";
            case LanguageType.Ita:
                return "it";
            case LanguageType.Arabic:
                return "ar";
            case LanguageType.Port:
                return "pt";
            default:
                return "en-US";
        }
    }
}
