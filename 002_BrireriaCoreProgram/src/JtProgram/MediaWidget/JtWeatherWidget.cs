/*
 * Copies weather metadata into nullable properties and then hand-builds a JSON object that is sent
 * on one "weather" line. ToTrafficModel reads the city code, the scroll effects, the display
 * switches, the units, the refresh period, the format pattern, the font and the duration.
 * ToTrafficProtocol combines those properties with the container geometry and the current app
 * language. The two must be called in that order; otherwise the properties are null and print as
 * empty values inside the JSON.
 */
using Config;
using Newtonsoft.Json;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel.WeatherMedia;

namespace Brireria.Core.Program.JtProgram.MediaWidget
{
    public class JtWeatherWidget : JtWidgetContainer
    {
        public string? CityNewCode { get; set; }
        public string? HeadTailSpacing { get; set; }
        public bool? IsHeadTail { get; set; }
        public int? Speed { get; set; }
        public bool? IsShowInOneLine { get; set; }
        public bool? IsShowUnit { get; set; }
        public string? AnimationName { get; set; }
        public string? TemperatureUnit { get; set; }
        public long? RefreshPeriod { get; set; }
        public string? Family { get; set; }
        public int? Size { get; set; }
        public long? MediaDuration { get; set; }
        public string? Style { get; set; }
        public string? TextColor { get; set; }
        public string? WindSpeedUnit { get; set; }
        public bool? IsUnderline { get; set; }
        public string? Regular { get; set; }
        public string? WindType { get; set; }
        public override JtTranslatorCode ToTrafficModel<T>(T translateData)
        {
            if (translateData is not WidgetData widgetData || widgetData.Metadata == null)
            {
                NLogHelper.LogInfo("JtEnvironmentWidget translateData is not WidgetData widgetData");
                return JtTranslatorCode.IsNotWidgetData;
            }
            // The metadata is first used directly if it is a WeatherMediaInfo, and otherwise
            // converted through GetMetadata; if both fail, the method returns IsNotWidgetData.
            WeatherMediaInfo? weatherMediaInfo = widgetData.Metadata as WeatherMediaInfo ?? widgetData.GetMetadata<WeatherMediaInfo>();
            if (weatherMediaInfo == null)
            {
                NLogHelper.LogInfo("JtEnvironmentWidget is not JtEnvironmentWidget");
                return JtTranslatorCode.IsNotWidgetData;
            }
            CityNewCode = weatherMediaInfo.CityNewCode;
            HeadTailSpacing = weatherMediaInfo.Effects.HeadTailSpacing;
            IsHeadTail = weatherMediaInfo.Effects.IsHeadTail;
            // The int cast drops any fractional part of the effect speed.
            Speed = (int)weatherMediaInfo.Effects.Speed;
            IsShowInOneLine = weatherMediaInfo.IsShowInOneLine;
            IsShowUnit = weatherMediaInfo.IsShowUnit;
            // Enum values are sent as their member names through ToString, which is also how Style
            // and TemperatureUnit are written.
            AnimationName = weatherMediaInfo.Effects.MoveType.ToString();
            TemperatureUnit = weatherMediaInfo.TemperatureUnit.ToString();
            RefreshPeriod = weatherMediaInfo.RefreshPeriod;
            // The format string is JSON-escaped (newlines, carriage returns, quotes, backslashes)
            // so it remains valid inside the JSON string literal.
            string escapedRegular = JsonConvert.ToString(weatherMediaInfo.Regular);
            // JsonConvert.ToString returns a quoted literal, and the substring removes its first
            // and last characters, the quotes, because the output template adds its own. For
            // example, a pattern holding a real line break comes out as the two characters
            // backslash and n.
            Regular = escapedRegular.Substring(1, escapedRegular.Length - 2);
            // Only the first font family is used, and the list must not be empty.
            Family = weatherMediaInfo.TextInfo.Font.Family[0];
            IsUnderline = weatherMediaInfo.TextInfo.Font.IsUnderline;
            Size = weatherMediaInfo.TextInfo.Font.Size;
            Style = weatherMediaInfo.TextInfo.Font.Style.ToString();
            TextColor = weatherMediaInfo.TextInfo.TextColor;
            WindSpeedUnit = weatherMediaInfo.WindSpeedUnit;
            WindType = weatherMediaInfo.WindType;
            // Integer division by 100 truncates, e.g. a Duration of 1550 becomes 15.
            MediaDuration = widgetData.Duration / 100;
            return JtTranslatorCode.Success;
        }
        /// <summary>
        /// The language value is resolved from CommonAppConfig.AppCurrentLanguage at the time of
        /// the call, and speedByPixelEnable is always false. The nesting is: an outer object, then
        /// metaDataWeather, then effects and textAttributes, then font.
        /// </summary>
        public override string ToTrafficProtocol()
        {
            // Doubled braces produce literal JSON braces. Values other than Regular are inserted
            // without JSON escaping, so a quote or backslash in them would break the JSON. Nullable
            // booleans default to false and are lower-cased to match JSON syntax.
            return $"weather{Z}={{\"duration\":{MediaDuration},\"x\":{X},\"y\":{Y},\"width\":{W},\"height\":{H},\"metaDataWeather\":{{\"cityNewCode\":\"{CityNewCode}\"" +
            $",\"effects\":{{\"animation\":\"{AnimationName}\",\"headTailSpacing\":\"{HeadTailSpacing}\",\"isHeadTail\":{IsHeadTail.GetValueOrDefault().ToString().ToLower()},\"speed\":{Speed},\"speedByPixelEnable\":false}}" +
            $",\"isShowInOneLine\":{IsShowInOneLine.GetValueOrDefault().ToString().ToLower()},\"isShowUnit\":{IsShowUnit.GetValueOrDefault().ToString().ToLower()},\"language\":\"{LanguageHelper.GetLanguageConversion(CommonAppConfig.AppCurrentLanguage)}\",\"refreshPeriod\":{RefreshPeriod},\"regular\":\"{Regular}\"" +
            $",\"temperatureUnit\":\"{TemperatureUnit}\",\"textAttributes\":{{\"font\":{{\"family\":[\"{Family}\"]" +
            $",\"isUnderline\":{IsUnderline.GetValueOrDefault().ToString().ToLower()},\"size\":{Size},\"style\":\"{Style}\"}},\"textColor\":\"{TextColor}\"}}" +
            $",\"windSpeedUnit\":\"{WindSpeedUnit}\",\"windType\":\"{WindType}\"}}}}\r\n";
        }
    }
}
