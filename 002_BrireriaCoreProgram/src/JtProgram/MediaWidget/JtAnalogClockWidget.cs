/*
 * Fills an analog clock widget from the WidgetData metadata and renders it as one clock line of
 * the protocol, keyed by its Z value.
 */
using System;
using Brireria.Base.Log;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models;
using Brireria.Core.Program.Models.JsonModel.AnalogClockMedia;
using Brireria.Core.Program.Models.JsonModel.RichText;
using Brireria.Core.Program.Models.JsonModel.TimerMedia;

namespace Brireria.Core.Program.JtProgram.MediaWidget
{
    public class JtAnalogClockWidget : JtWidgetContainer
    {
        public string BackgroundColor { get; set; }
        public string TimeZone { get; set; }
        public string Gmt { get; set; }
        public int? IsSecondHandVisible { get; set; }
        public string DialImageName { get; set; }

        public override JtTranslatorCode ToTrafficModel<T>(T translateData)
        {
            if (translateData is not WidgetData widgetData)
            {
                NLogHelper.LogInfo("JtAnalogClockWidget translateData is not WidgetData widgetData");
                return JtTranslatorCode.IsNotWidgetData;
            }

            // Uses Metadata directly when it already is an AnalogClock, and otherwise asks
            // GetMetadata to produce one; null from both gives IsNotWidgetData.
            AnalogClock analogClockInfo = widgetData.Metadata as AnalogClock ?? widgetData.GetMetadata<AnalogClock>();
            if (analogClockInfo == null)
            {
                NLogHelper.LogInfo("JtAnalogClockWidget is not AnalogClock analogClockInfo");
                return JtTranslatorCode.IsNotWidgetData;
            }

            // Strips every "#" from the color, so "#1A2B3C" becomes "1A2B3C".
            BackgroundColor = widgetData.BackgroundColor.Replace("#", "");
            TimeZone = analogClockInfo.TimeZone;
            Gmt = analogClockInfo.Gmt;
            // A missing IsEnable counts as enabled and gives 1; only an explicit false gives 0.
            IsSecondHandVisible = analogClockInfo.SecondHand.IsEnable.GetValueOrDefault(true) ? 1 : 0;
            DialImageName = analogClockInfo.Background.Drawable;
            return JtTranslatorCode.Success;
        }

        public override string ToTrafficProtocol()
        {
            // BackgroundColor is written twice in the line, and the key is formed from "clock"
            // plus the Z value.
            return $"clock{Z}={X},{Y},{W},{H},{BackgroundColor},{Duration},{TimeZone},{Gmt},5,0,{BackgroundColor},0,0,0,0,0,1,{IsSecondHandVisible},{DialImageName},hHand.png,mHand.png,sHand.png\r\n";
        }
    }
}
