using Brireria.Base.Log;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel.WeatherMedia.RealTimeMedia;

namespace Brireria.Core.Program.JtProgram.MediaWidget
{
    /// <summary>
    /// Writes the environment readings as a single JSON object on an "environment1" line instead of
    /// a comma-separated list.
    /// </summary>
    public class JtEnvironmentWidget : JtWidgetContainer
    {
        /// <summary>
        /// 温度单位
        /// </summary>
        public string? TemperatureUnit { get; set; }

        /// <summary>
        /// 温度格式
        /// </summary>
        public int? TemperatureType { get; set; }

        /// <summary>
        /// 温度补偿
        /// </summary>
        public double? TemperatureCompensation { get; set; }

        /// <summary>
        /// 气压单位
        /// </summary>
        public string? AirPressureUnit { get; set; }

        /// <summary>
        /// 风速单位
        /// </summary>
        public string? WindSpeedUnit { get; set; }

        /// <summary>
        /// 背景颜色
        /// </summary>
        public string? BackgroundColor { get; set; }

        /// <summary>
        /// 文字颜色
        /// </summary>
        public string? TextColor { get; set; }

        /// <summary>
        /// 字号
        /// </summary>
        public int? Size { get; set; }

        /// <summary>
        /// 字体
        /// </summary>
        public string? Family { get; set; }

        /// <summary>
        /// 字体样式
        /// </summary>
        public string? Style { get; set; }

        /// <summary>
        /// 是否加下划线
        /// </summary>
        public bool? IsUnderline { get; set; }

        /// <summary>
        /// 模板
        /// </summary>
        public string? Regular { get; set; }

        /// <summary>
        /// 显示位
        /// </summary>
        public int? TemperatureScale { get; set; }

        /// <summary>
        /// 持续时间
        /// </summary>
        public long? MediaDuration { get; set; }

        public override JtTranslatorCode ToTrafficModel<T>(T translateData)
        {
            if (translateData is not WidgetData widgetData || widgetData.Metadata == null)
            {
                NLogHelper.LogInfo("JtEnvironmentWidget translateData is not WidgetData widgetData");
                return JtTranslatorCode.IsNotWidgetData;
            }

            RealTimeMediaInfo? environmentWidget = widgetData.Metadata as RealTimeMediaInfo ??
                                                   widgetData.GetMetadata<RealTimeMediaInfo>()
                ;
            if (environmentWidget == null)
            {
                NLogHelper.LogInfo("JtEnvironmentWidget is not JtEnvironmentWidget");
                return JtTranslatorCode.IsNotWidgetData;
            }

            // Temperature settings come from the "$t" entry, and each missing entry leaves its
            // property null, which prints as an empty value (a null temperature type prints as null).
            TemperatureUnit = environmentWidget.RegularContents.FirstOrDefault(item => item.Key == "$t")?.Unit;
            TemperatureType = environmentWidget.RegularContents.FirstOrDefault(item => item.Key == "$t")?.Type;
            TemperatureCompensation = environmentWidget.RegularContents.FirstOrDefault(item => item.Key == "$t")
                ?.Compensation;
            var displayBit = environmentWidget.RegularContents.FirstOrDefault(item => item.Key == "$t")?.DisplayBit;
            // A missing or empty display bit counts as 0; any other non-numeric text makes
            // int.Parse throw.
            TemperatureScale = int.Parse(string.IsNullOrEmpty(displayBit) ? "0" : displayBit);

            // Air pressure and wind speed take only their unit from the "$AP" and "$WS" entries.
            AirPressureUnit = environmentWidget.RegularContents.FirstOrDefault(item => item.Key == "$AP")?.Unit;
            WindSpeedUnit = environmentWidget.RegularContents.FirstOrDefault(item => item.Key == "$WS")?.Unit;

            BackgroundColor = widgetData.BackgroundColor;
            TextColor = environmentWidget.TextInfo.TextColor;
            Size = environmentWidget.TextInfo.Font.Size;
            Family = environmentWidget.TextInfo.Font.Family[0];
            Style = environmentWidget.TextInfo.Font.Style.ToString();
            IsUnderline = environmentWidget.TextInfo.Font.IsUnderline;
            // Backslashes and quotes are escaped, and newlines become the two characters backslash
            // and n so the template stays valid on one JSON line.
            Regular = JsonEscape(environmentWidget.Regular)?.Replace("\n", "\\n");
            // Duration is divided by 100 with integer division, so 1050 becomes 10.
            MediaDuration = widgetData.Duration / 100;
            return JtTranslatorCode.Success;
        }

        public override string ToTrafficProtocol()
        {
            // Quotes and backslashes in the template, font and units are escaped; isUnderline is
            // lowered to the JSON literal true or false.
            return
                $"environment1={{\"airPressureUnit\":\"{JsonEscape(AirPressureUnit)}\",\"duration\":{MediaDuration},\"height\":{H},\"regular\":\"{Regular}\",\"temperatureCompensation\":\"{TemperatureCompensation}\",\"temperatureScale\":{TemperatureScale},\"temperatureType\":{TemperatureType?.ToString() ?? "null"},\"temperatureUnit\":\"{JsonEscape(TemperatureUnit)}\",\"textAttributes\":{{\"font\":{{\"family\":[\"{JsonEscape(Family)}\"],\"isUnderline\":{IsUnderline.GetValueOrDefault().ToString().ToLower()},\"size\":{Size},\"style\":\"{Style}\"}},\"textColor\":\"{TextColor}\"}},\"width\":{W},\"windSpeedUnit\":\"{JsonEscape(WindSpeedUnit)}\",\"x\":{X},\"y\":{Y}}}\r\n";
        }

        private static string? JsonEscape(string? value)
        {
            return value?.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }
    }
}
