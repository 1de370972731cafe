/*
 * Reduces a video widget to a bare file name and a repeat count, then writes them on one "video"
 * line after the container's Z, X, Y, W and H. ToTrafficModel checks the source before the repeat
 * count and returns a distinct code for each failure. Because VideoName is assigned before the
 * repeat count is checked, a RepeatCount failure still leaves VideoName updated.
 */
using Brireria.Base.Log;
using Brireria.Core.Program.Model.Data;
using System.IO;

namespace Brireria.Core.Program.JtProgram.MediaWidget
{
    public class JtVideoWidget : JtWidgetContainer
    {
        public string VideoName { get; set; }
        public int RepeatCount { get; set; }
        public override JtTranslatorCode ToTrafficModel<T>(T translateData)
        {
            if (translateData is WidgetData widgetData)
            {
                if (string.IsNullOrWhiteSpace(widgetData.OriginalDataSource))
                {
                    NLogHelper.LogInfo("JtVideoWidget ToTrafficModel OriginalDataSource is null");
                    return JtTranslatorCode.OriginalDataSourceIsNull;
                }
                // Only the file name is kept and the directory is dropped, e.g.
                // "C:\media\clip.mp4" becomes "clip.mp4".
                VideoName = Path.GetFileName(widgetData.OriginalDataSource);
                if (widgetData.RepeatCount == null)
                {
                    NLogHelper.LogInfo("JtVideoWidget ToTrafficModel RepeatCount is null");
                    return JtTranslatorCode.RepeatCountIsNull;
                }
                RepeatCount = widgetData.RepeatCount.Value;
                return JtTranslatorCode.Success;
            }
            NLogHelper.LogInfo("JtVideoWidget ToTrafficModel is not");
            return JtTranslatorCode.IsNotWidgetData;
        }
        public override string ToTrafficProtocol()
        {
            // ToTrafficProtocol reads the values set by ToTrafficModel and adds nothing else.
            return $"video{Z}={X},{Y},{W},{H},{VideoName},{RepeatCount}\r\n";
        }
    }
}
