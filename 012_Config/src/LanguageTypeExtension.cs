/*
 * Maps a language to a region code: ZH gives CN, EN gives GB, and every other language returns its
 * own enum name.
 */
namespace Config
{
    public static class LanguageTypeExtension
    {
        public static string GetRegion(this LanguageType languageType)
        {
            switch (languageType)
            {
                case LanguageType.ZH:
                    return "CN";
                case LanguageType.EN:
                    return "GB";   
                default:
                    return languageType.ToString();
            }
        }
    }
}
