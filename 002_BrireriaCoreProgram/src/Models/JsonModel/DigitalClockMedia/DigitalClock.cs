/*
 * JSON model for a digital clock widget. Its constructor fills in a fixed time zone, a display
 * template, weekday and morning/afternoon names read from the resource dictionary, and the current
 * application language.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Models.JsonModel.RichText;
using Config;
namespace Brireria.Core.Program.Models.JsonModel.DigitalClockMedia;

public class DigitalClock
{
    /// <summary>
    /// Three lines separated by \n. &amp;#160; is the HTML entity for a non-breaking space, kept as
    /// literal text in the string.
    /// </summary>
    private const string DEFAULT_REGULAR = "$yyyy/$MM/$dd\n$E\n$hh:$mm:$ss&#160;$N";
    /// <summary>
    /// An interpolated string with no holes, so it equals the plain literal.
    /// </summary>
    private const string DEFAULT_DATE_DISPLAY_FORMAT = $"$yyyy/$MM/$dd";
    [JsonProperty("textAttributes")]
    public TextProperty TextAttributes { set; get; } = new();

    [JsonProperty("isFull")]
    public bool IsFull { set; get; } = true;

    public DigitalClock()
    {
        TimeZone = "Asia/Shanghai";
        Gmt = "GMT+08:00";
        Regular = DEFAULT_REGULAR;
        DateDisplayFormat = DEFAULT_DATE_DISPLAY_FORMAT;
        // Seven names ordered Sunday first, so index 0 is Sunday.
        WeekTemplates =
        [
            ResourceDictionaryManager.GetResource("Sunday"),
            ResourceDictionaryManager.GetResource("Monday"),
            ResourceDictionaryManager.GetResource("Tuesday"),
            ResourceDictionaryManager.GetResource("Wednesday"),
            ResourceDictionaryManager.GetResource("Thursday"),
            ResourceDictionaryManager.GetResource("Friday"),
            ResourceDictionaryManager.GetResource("Saturday")
        ];

        SuffixTemplates =
        [
            ResourceDictionaryManager.GetResource("DigitalClock_Morning"),
            ResourceDictionaryManager.GetResource("DigitalClock_Afternoon")
        ];
        // Captured once at construction, so later language changes do not update an existing
        // instance.
        Language = CommonAppConfig.AppCurrentLanguage;
    }

    /// <summary>
    /// 获取或设置 时区
    /// </summary>
    [JsonProperty("zone")]
    public string TimeZone { set; get; }

    /// <summary>
    ///获取或设置 GMT 格式
    /// </summary>
    [JsonProperty("gmt")]
    public string Gmt { set; get; }

    /// <summary>
    ///获取或设置 "常规"的显示内容格式
    /// </summary>
    [JsonProperty("regular")]
    public string Regular { set; get; }

    /// <summary>
    /// Replace makes lists read from JSON take the place of these constructor defaults. Without it
    /// they would be appended, giving fourteen weekday entries.
    /// </summary>
    [JsonProperty("weekTemplates", ObjectCreationHandling = ObjectCreationHandling.Replace)]
    public List<string> WeekTemplates { set; get; }

    [JsonProperty("suffixTemplates", ObjectCreationHandling = ObjectCreationHandling.Replace)]
    public List<string> SuffixTemplates { set; get; }

    [JsonProperty("language")]
    public LanguageType Language { set; get; }

    [JsonProperty("dateDisplayFormat")]
    public string DateDisplayFormat { set; get; }
}
