/*
 * Maps a widget that carries stream metadata to a stream line of the traffic protocol.
 * ToTrafficModel reads the URL from the SteamMediaData metadata. ToTrafficProtocol writes that URL
 * with the inherited placement and _repeatCount, which stays at 1 because nothing here changes it.
 */
using Brireria.Base.Log;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel;

namespace Brireria.Core.Program.JtProgram.MediaWidget
{
    /// <summary>
    /// 流媒体类型，用于播放音视频流
    /// </summary>
    public class JtStreamMediaWidget : JtWidgetContainer
    {
        private string _url { get; set; } = string.Empty;
        private int _repeatCount { get; set; } = 1;
        public override JtTranslatorCode ToTrafficModel<T>(T translateData)
        {
            if (translateData is WidgetData widgetData)
            {
                // The metadata is read only through GetMetadata; there is no direct cast of
                // Metadata first.
                var steamMedia = widgetData?.GetMetadata<SteamMediaData>();
                
                if (steamMedia != null)
                {
                    // On either failure path _url keeps its earlier value, which is empty if it
                    // was never set.
                    _url = steamMedia.ModelData.Url;
                    return JtTranslatorCode.Success;
                }
                
                NLogHelper.LogInfo("JtStreamMediaWidget ToTrafficModel is not");
                return JtTranslatorCode.IsNotWidgetData;
            }

            NLogHelper.LogInfo("JtStreamMediaWidget ToTrafficModel is not");
            return JtTranslatorCode.IsNotWidgetData;
        }

        public override string ToTrafficProtocol()
        {
            // The URL is written as it is, followed by the repeat count and CRLF.
            return $"stream{Z}={X},{Y},{W},{H},{_url},{_repeatCount}{"\r\n"}";
        }
    }
}
