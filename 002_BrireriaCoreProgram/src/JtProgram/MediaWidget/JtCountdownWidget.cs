/*
 * Fills a countdown widget from the WidgetData's Countdown metadata, converting font, colors and
 * twinkle timing into the fields that ToTrafficProtocol writes as one countdown line keyed by Z.
 */
using System;
using Brireria.Base.Log;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel.CountdownMedia;
using Brireria.Core.Program.Models.JsonModel.TimerMedia;

namespace Brireria.Core.Program.JtProgram.MediaWidget
{
    public class JtCountdownWidget : JtWidgetContainer
    {
        public string FontName { get; set; }

        public int? FontSize { get; set; }

        public string FontColor { get; set; }

        public string BackgroundColor { get; set; }

        public int? StartNumber { get; set; }

        public int? LightTime { get; set; }

        public int? BlackTime { get; set; }

        public int? TwinkleNum { get; set; }

        public int? IsTwoNum { get; set; }
        
        public int? FontStyle { get; set; }

        public override JtTranslatorCode ToTrafficModel<T>(T translateData)
        {
            // Unlike the clock widget, this one rejects a null Metadata before any conversion is
            // tried.
            if (translateData is not WidgetData widgetData || widgetData.Metadata == null)
            {
                NLogHelper.LogInfo("JtCountdownWidget translateData is not WidgetData widgetData");
                return JtTranslatorCode.IsNotWidgetData;
            }

            Countdown countdown = widgetData.Metadata as Countdown ?? widgetData.GetMetadata<Countdown>();
            if (countdown == null)
            {
                NLogHelper.LogInfo("JtCountdownWidget countdown == null");
                return JtTranslatorCode.IsNotWidgetData;
            }

           var textAttributes = countdown.TextAttributes;
            // Only the first font family is used.
            FontName = textAttributes.Font.Family[0];
            FontSize = textAttributes.Font.Size;
            FontColor = textAttributes.TextColor.Replace("#", "");
            BackgroundColor = widgetData.BackgroundColor.Replace("#", "");
            StartNumber = countdown.StartNumber;
            // Twinkle times are divided by 100 as integers, so 500 becomes 5 and 150 becomes 1.
            LightTime = countdown.Twinkle.LightTime / 100;
            BlackTime = countdown.Twinkle.BlackTime / 100;
            TwinkleNum = countdown.Twinkle.TwinkleNum;
            // The flag is inverted on output: IsTwoNum true writes 0, and false writes 1.
            IsTwoNum = countdown.IsTwoNum ? 0 : 1;
            // The style enum's numeric value is used, and underline adds 4, so a style valued 1
            // with underline gives 5.
            FontStyle = (int) textAttributes.Font.Style;
            if (textAttributes.Font.IsUnderline)
                FontStyle += 4;
            // Without twinkling, both times are zeroed, but TwinkleNum still carries the source
            // value.
            if (!countdown.Twinkle.IsTwinkle)
            {
                LightTime = 0;
                BlackTime = 0;
            }

            return JtTranslatorCode.Success;
        }

        public override string ToTrafficProtocol()
        {
            return $"countdown{Z}={X},{Y},{W},{H},{FontName},{FontSize},{FontStyle},{FontColor}," +
                   $"{BackgroundColor},{StartNumber},{LightTime},{BlackTime},{IsTwoNum},{TwinkleNum}\r\n";
        }
    }
}
