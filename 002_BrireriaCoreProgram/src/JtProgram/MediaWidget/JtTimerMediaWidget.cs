/*
 * Flattens timer metadata into nullable properties and then writes them as one comma-separated
 * "counttimer" line. ToTrafficModel fills every property from the font, the colors, the fixed
 * text, the count direction, the target value and the display pattern. ToTrafficProtocol only
 * formats those fields together with the container's Z, X, Y, W and H, so it must run after a
 * successful ToTrafficModel; before that, the fields are null and print as empty.
 */
using Config;
using Newtonsoft.Json;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel.TimerMedia;

namespace Brireria.Core.Program.JtProgram.MediaWidget
{
    public class JtTimerMediaWidget : JtWidgetContainer
    {
        public string? FontName { get; set; }
        public int? FontSize { get; set; }
        public string? FontColor { get; set; }
        public string? BackgroundColor { get; set; }
        public string? FixedText { get; set; }
        public int? FontStyle { get; set; }
        public int? TimerMode { get; set; }
        public long? TimerDuration { get; set; }
        public string? TimeUnitLabel { get; set; }
        public int? IsShowDay { get; set; }
        public int? IsShowHour { get; set; }
        public int? IsShowMinute { get; set; }
        public int? IsShowSecond { get; set; }
        public int? IsSingleLine { get; set; }
        public override JtTranslatorCode ToTrafficModel<T>(T translateData)
        {
            // The metadata is first used directly if it already is a TimerMedia, and otherwise
            // converted through GetMetadata.
            if (translateData is not WidgetData widgetData || widgetData.Metadata == null)
            {
                NLogHelper.LogInfo("JtTimerMediaWidget translateData is not WidgetData widgetData");
                return JtTranslatorCode.IsNotWidgetData;
            }
            TimerMedia? timerMedia = widgetData.Metadata as TimerMedia ?? widgetData.GetMetadata<TimerMedia>();
            if (timerMedia == null)
            {
                NLogHelper.LogInfo("JtTimerMediaWidget timerMedia == null");
                return JtTranslatorCode.IsNotWidgetData;
            }
            // The font family list must have at least one entry, and the colors only have "#"
            // removed.
            FontName = timerMedia!.TextInfo.Font.Family[0];
            FontSize = timerMedia.TextInfo.Font.Size;
            FontColor = timerMedia.TextInfo.TextColor.Replace("#", "");
            BackgroundColor = widgetData.BackgroundColor.Replace("#", "");
            FixedText = timerMedia.FixedTextInfo.FixedText;
            // The numeric style enum value is the base, and underline adds 4, so style 1 with
            // underline is sent as 5.
            FontStyle = (int)timerMedia.TextInfo.Font.Style;
            if (timerMedia.TextInfo.Font.IsUnderline)
            {
                FontStyle += 4;
            }
            // Four localized labels are joined with '|' in day, hour, minute, second order.
            TimeUnitLabel = $"{ResourceDictionaryManager.GetResource("Day")}|{ResourceDictionaryManager.GetResource("Hour")}|{ResourceDictionaryManager.GetResource("MinuteL")}|{ResourceDictionaryManager.GetResource("Second")}";
            // COUNT_UP is sent as 1, and every other countdown type is sent as 0.
            TimerMode = timerMedia.CountdownType == Models.Enums.CountdownType.COUNT_UP ? 1 : 0;
            // Integer division by 1000 truncates, e.g. 90500 becomes 90.
            TimerDuration = timerMedia.TargetDateTime / 1000;
            // Each unit flag is 1 only when its token appears in RegularNew; a newline in the
            // pattern switches IsSingleLine to 0.
            IsShowDay = timerMedia.RegularNew.Contains("$d") ? 1 : 0;
            IsShowHour = timerMedia.RegularNew.Contains("$H") ? 1 : 0;
            IsShowMinute = timerMedia.RegularNew.Contains("$m") ? 1 : 0;
            IsShowSecond = timerMedia.RegularNew.Contains("$s") ? 1 : 0;
            IsSingleLine =  timerMedia.RegularNew.Contains("\n") ? 0 : 1;
            return JtTranslatorCode.Success;
        }
        public override string ToTrafficProtocol()
        {
            // Field order is positional; the constant 1 after H is always sent, and any comma
            // inside a value would shift the fields that follow it.
            return $"counttimer{Z}={X},{Y},{W},{H},1,{FontName},{FontSize},{FontColor},{BackgroundColor},{FixedText},{FontStyle},{TimerMode},{TimerDuration},{TimeUnitLabel},{IsShowDay},{IsShowHour},{IsShowMinute},{IsShowSecond},{IsSingleLine}\r\n";
        }
    }
}
