/*
 * Reads font and time-zone settings out of widget metadata. The font method picks a metadata model
 * by the widget's Type string, which is compared with MediaTypeEnum names, and reads it with
 * GetMetadata. It then appends the first family name of each font slot to the caller's list,
 * without clearing or deduplicating it, so a name repeated across widgets or slots appears more
 * than once. The clock method recomputes Gmt from TimeZone. In both methods a null metadata result
 * is logged and ends the call, and unmatched types are left untouched.
 */
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel.AnalogClockMedia;
using Brireria.Core.Program.Models.JsonModel.ColorfulText;
using Brireria.Core.Program.Models.JsonModel.CountdownMedia;
using Brireria.Core.Program.Models.JsonModel.DigitalClockMedia;
using Brireria.Core.Program.Models.JsonModel.RichText;
using Brireria.Core.Program.Models.JsonModel.RSS;
using Brireria.Core.Program.Models.JsonModel.Table;
using Brireria.Core.Program.Models.JsonModel.TimerMedia;
using Brireria.Core.Program.Models.JsonModel.WeatherMedia;
using Brireria.Core.Program.Models.JsonModel.WeatherMedia.RealTimeMedia;

namespace Brireria.Core.Program.Helper
{
    public static class WidgetHelper
    {
        /// <summary>
        /// fontFamilyList is appended to in place. WidgetItem is only read.
        /// </summary>
        public static void GetFontsByWidget(List<string> fontFamilyList, WidgetData WidgetItem)
        {
            // A picture group whose OriginalType is COLORFUL_TEXT carries colorful-text metadata,
            // so it is read the same way. Only the text property's first family is taken.
            if (WidgetItem.Type == MediaTypeEnum.COLORFUL_TEXT.ToString() || (
                WidgetItem.Type == MediaTypeEnum.PICTURE_GROUP.ToString() && WidgetItem.OriginalType == MediaTypeEnum.COLORFUL_TEXT.ToString()))
                {
                var ColorfulTextInfo = WidgetItem.GetMetadata<ColorfulTextMediaInfo>();
                if (ColorfulTextInfo == null)
                {
                    NLogHelper.LogInfo(LogModuleType.Program, WidgetItem.Type + " GetMetadata == null");
                    return;
                }
                // An empty Family list adds nothing. Otherwise only element 0 is used, a rule
                // every branch below follows.
                if (ColorfulTextInfo.ContentInfo.TextProperty.Font.Family.Count > 0)
                {
                    fontFamilyList.Add(ColorfulTextInfo.ContentInfo.TextProperty.Font.Family[0]);
                }
            }
            else if (WidgetItem.Type == MediaTypeEnum.ARCH_TEXT.ToString() || (
                WidgetItem.Type == MediaTypeEnum.PICTURE_GROUP.ToString() && WidgetItem.OriginalType == MediaTypeEnum.ARCH_TEXT.ToString()))
            {
                // Arch text, whether direct or inside a picture group, can set a different font on
                // each text attribute. Each attribute adds its first family, so three runs in
                // fonts A, B and A append A, B, A.
                var RichTextInfo = WidgetItem.GetMetadata<RichTextInfo>();
                if (RichTextInfo == null)
                {
                    NLogHelper.LogInfo(LogModuleType.Program, WidgetItem.Type + " GetMetadata == null");
                    return;
                }
                if (RichTextInfo.Content.TextAttributes != null)
                {
                    foreach (var item in RichTextInfo.Content.TextAttributes)
                    {
                        // If an attribute lacks TextInfo, Font or Family, it is skipped rather
                        // than throwing.
                        var fontFamilyName = item?.TextInfo?.Font?.Family?.FirstOrDefault();
                        if (!string.IsNullOrEmpty(fontFamilyName))
                        {
                            fontFamilyList.Add(fontFamilyName);
                        }
                    }
                }
            }
            else if (WidgetItem.Type == MediaTypeEnum.TABLE.ToString())
            {
                var TableInfo = WidgetItem.GetMetadata<TableInfo>();
                if (TableInfo == null)
                {
                    NLogHelper.LogInfo(LogModuleType.Program, WidgetItem.Type + " GetMetadata == null");
                    return;
                }
                if (TableInfo.Content.TextAttributes != null)
                {
                    foreach (var item in TableInfo.Content.TextAttributes)
                    {
                        // Table attributes hold Font directly, without the TextInfo level that
                        // rich text uses.
                        var fontFamilyName = item?.Font?.Family?.FirstOrDefault();
                        if (!string.IsNullOrEmpty(fontFamilyName))
                        {
                            fontFamilyList.Add(fontFamilyName);
                        }
                    }
                }
            }
            else if (WidgetItem.Type == MediaTypeEnum.SIMPLE_WEATHER.ToString())
            {
                // Weather widgets have a single font slot under TextInfo.
                var WeatherMediaInfo = WidgetItem.GetMetadata<WeatherMediaInfo>();
                if (WeatherMediaInfo == null)
                {
                    NLogHelper.LogInfo(LogModuleType.Program, WidgetItem.Type + " GetMetadata == null");
                    return;
                }
                if (WeatherMediaInfo.TextInfo.Font.Family.Count > 0)
                {
                    fontFamilyList.Add(WeatherMediaInfo.TextInfo.Font.Family[0]);
                }
            }
            else if (WidgetItem.Type == MediaTypeEnum.ANALOG_CLOCK.ToString())
            {
                var AnalogClock = WidgetItem.GetMetadata<AnalogClock>();
                if (AnalogClock == null)
                {
                    NLogHelper.LogInfo(LogModuleType.Program, WidgetItem.Type + " GetMetadata == null");
                    return;
                }
                // Analog clocks add up to two names: one for the clock text, then one for the
                // date.
                if (AnalogClock.Text.TextAttributes.Font.Family.Count > 0)
                {
                    fontFamilyList.Add(AnalogClock.Text.TextAttributes.Font.Family[0]);
                }
                if (AnalogClock.Date.TextAttributes.Font.Family.Count > 0)
                {
                    fontFamilyList.Add(AnalogClock.Date.TextAttributes.Font.Family[0]);
                }
            }
            else if (WidgetItem.Type == MediaTypeEnum.DIGITAL_CLOCK.ToString())
            {
                var DigitalClockMedia = WidgetItem.GetMetadata<DigitalClock>();
                if (DigitalClockMedia == null)
                {
                    NLogHelper.LogInfo(LogModuleType.Program, WidgetItem.Type + " GetMetadata == null");
                    return;
                }
                // Digital clocks keep their single font under TextAttributes.
                if (DigitalClockMedia.TextAttributes.Font.Family.Count > 0)
                {
                    fontFamilyList.Add(DigitalClockMedia.TextAttributes.Font.Family[0]);
                }
            }
            else if (WidgetItem.Type == MediaTypeEnum.RT_MEDIA.ToString())
            {
                // Real-time media is read as RealTimeMediaInfo, whose one font also sits under
                // TextInfo.
                var WeatherMediaInfo = WidgetItem.GetMetadata<RealTimeMediaInfo>();
                if (WeatherMediaInfo == null)
                {
                    NLogHelper.LogInfo(LogModuleType.Program, WidgetItem.Type + " GetMetadata == null");
                    return;
                }
                if (WeatherMediaInfo.TextInfo.Font.Family.Count > 0)
                {
                    fontFamilyList.Add(WeatherMediaInfo.TextInfo.Font.Family[0]);
                }
            }
            else if (WidgetItem.Type == MediaTypeEnum.COUNT_TIMER.ToString())
            {
                // COUNT_TIMER widgets are read as TimerMedia, with one font under TextInfo.
                var TimerMedia = WidgetItem.GetMetadata<TimerMedia>();
                if (TimerMedia == null)
                {
                    NLogHelper.LogInfo(LogModuleType.Program, WidgetItem.Type + " GetMetadata == null");
                    return;
                }
                if (TimerMedia.TextInfo.Font.Family.Count > 0)
                {
                    fontFamilyList.Add(TimerMedia.TextInfo.Font.Family[0]);
                }
            }
            else if (WidgetItem.Type == MediaTypeEnum.COUNT_DOWNER.ToString())
            {
                // COUNT_DOWNER widgets are read as Countdown, with one font under TextAttributes.
                var Countdown = WidgetItem.GetMetadata<Countdown>();
                if (Countdown == null)
                {
                    NLogHelper.LogInfo(LogModuleType.Program, WidgetItem.Type + " GetMetadata == null");
                    return;
                }
                if (Countdown.TextAttributes.Font.Family.Count > 0)
                {
                    fontFamilyList.Add(Countdown.TextAttributes.Font.Family[0]);
                }
            }
            else if (WidgetItem.Type == MediaTypeEnum.SIMPLE_RSS.ToString())
            {
                var RssMediaInfo = WidgetItem.GetMetadata<RssMediaInfo>();
                if (RssMediaInfo == null)
                {
                    NLogHelper.LogInfo(LogModuleType.Program, WidgetItem.Type + " GetMetadata == null");
                    return;
                }
                // RSS widgets add up to three names, in order: title, publish time and body. A
                // feed using one font for all three adds that name three times.
                if (RssMediaInfo.TextAttributes.Title.Font.Family.Count > 0)
                {
                    fontFamilyList.Add(RssMediaInfo.TextAttributes.Title.Font.Family[0]);
                }
                if (RssMediaInfo.TextAttributes.PubTime.Font.Family.Count > 0)
                {
                    fontFamilyList.Add(RssMediaInfo.TextAttributes.PubTime.Font.Family[0]);
                }
                if (RssMediaInfo.TextAttributes.Body.Font.Family.Count > 0)
                {
                    fontFamilyList.Add(RssMediaInfo.TextAttributes.Body.Font.Family[0]);
                }
            }
        }

        /// <summary>
        /// Replaces a clock's Gmt with TimeZoneTool.GetOffset(TimeZone, "GMT", Gmt), so the
        /// previous Gmt is an input to the new value.
        /// </summary>
        public static void SummerTimeConversion(WidgetData widgetItem)
        {
            if (widgetItem.Type == MediaTypeEnum.ANALOG_CLOCK.ToString())
            {
                var AnalogClock = widgetItem.GetMetadata<AnalogClock>();
                if (AnalogClock == null)
                {
                    NLogHelper.LogInfo(LogModuleType.Program, $"{widgetItem.Type} GetMetadata == null");
                    return;
                }
                // The result is assigned to the metadata object that GetMetadata returned. This
                // method writes nothing else back to widgetItem.
                AnalogClock.Gmt = TimeZoneTool.GetOffset(AnalogClock.TimeZone, "GMT", AnalogClock.Gmt);
            }
            else if (widgetItem.Type == MediaTypeEnum.DIGITAL_CLOCK.ToString())
            {
                var DigitalClock = widgetItem.GetMetadata<DigitalClock>();
                if (DigitalClock == null)
                {
                    NLogHelper.LogInfo(LogModuleType.Program, $"{widgetItem.Type} GetMetadata == null");
                    return;
                }
                // Same conversion as the analog branch, applied to the digital clock's own
                // TimeZone and Gmt.
                DigitalClock.Gmt = TimeZoneTool.GetOffset(DigitalClock.TimeZone, "GMT", DigitalClock.Gmt);
            }
        }
    }
}
