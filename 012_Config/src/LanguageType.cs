/*
 * Lists the supported languages; the attribute makes Newtonsoft.Json write and read them by name,
 * such as "EN", not by number.
 */
using Newtonsoft.Json;

namespace Config
{
    /// <summary>
    /// 语言类型
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum LanguageType
    {
        ZH = 0,
        EN = 1,
        FR = 2,
        ES = 3,
        JP = 4,
        KO = 5,
        AR = 6,
        IT = 7,
        PT = 8
    }
}
