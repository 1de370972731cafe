/*
 * Describes one time zone with names in several languages. Offset and UTCOffset are computed on
 * each read from the NodaTime TZDB rules for TimeZoneID at the current instant, so they follow
 * daylight saving. Their setters only store a fallback used when the id is unknown. Name picks the
 * translation for the app's current language by reflection and prefixes it with the UTC offset.
 */
using NodaTime;
using NodaTime.Extensions;
using NodaTime.TimeZones;
using Config;
using Brireria.Base.Log;

namespace Brireria.Base.Utils.Models
{
    /// <summary>
    /// 自定义时区,带翻译版
    /// </summary>
    public class CustomeTimeZone
    {
        /// <summary>
        /// Maps a language code to the name of the property holding that translation; nameof keeps
        /// the entries in step with property renames.
        /// </summary>
        private static readonly Dictionary<string, string> languageToNameFieldMap = new()
        {
            { "ZH", nameof(ChineseName) },
            { "JP", nameof(JPName) },
            { "ES", nameof(ESName) },
            { "FR", nameof(FRName) },
            { "KR", nameof(KRName) },
            { "EN", nameof(ENName) },
            { "AR", nameof(ArabicName) },
            { "IT", nameof(ItalianName) },
            { "PT", nameof(PTName) },
        };

        public string TimeZoneID { get; set; }
        public string ChineseName { get; set; }

        private string offSet;
        public string Offset
        {
            get => GetOffset("GMT");
            set => offSet = value;
        }
        
        private string GetOffset(string prefix)
        {
            DateTimeZone timeZone = DateTimeZoneProviders.Tzdb.GetZoneOrNull(TimeZoneID);
            if (timeZone is null) 
            {
                NLogHelper.LogDebug("获取时区失败:" + TimeZoneID);
                // An unknown id returns the stored offSet without any prefix, for both Offset and
                // UTCOffset.
                return offSet; 
            }
            Instant now = SystemClock.Instance.GetCurrentInstant();
            ZoneInterval interval = timeZone.GetZoneInterval(now);
            // WallOffset includes daylight saving, and the + in the pattern forces a sign, so a
            // zone at +8 hours gives "GMT+08:00" or "UTC+08:00".
            return prefix + interval.WallOffset.ToString("+HH:mm", null);
        }

        public string NormalOffset => offSet;

        private string uctOffset;
        public string UTCOffset
        {
            get => GetOffset("UTC");
            set => uctOffset = value;
        }
        public bool SupportDaylightTime { get; set; }

        public string JPName { get; set; }
        public string ESName { get; set; }
        public string FRName { get; set; }
        public string KRName { get; set; }
        public string ENName { get; set; }
        public string ItalianName { get; set; }

        public string ArabicName { get; set; }

        public string PTName { get; set; }

        public string Name
        {
            get
            {
                string fieldName = languageToNameFieldMap.GetValueOrDefault(CommonAppConfig.AppCurrentLanguage.ToString(), "TimeZoneID");
                // Unmapped languages look up TimeZoneID itself, and a null translation also falls
                // back to it, giving for example "(UTC+08:00) " followed by the name.
                string translated = (string)GetType().GetProperty(fieldName)?.GetValue(this) ?? TimeZoneID;
                return $"({UTCOffset}) {translated}";
            }
        }
    }
}
