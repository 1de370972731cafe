/*
 * Puts the widget's DataSource into a webview line of the protocol, printing whatever the last
 * successful ToTrafficModel stored.
 */
using Brireria.Base.Log;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel;

namespace Brireria.Core.Program.JtProgram.MediaWidget
{
    public class JtHtmlWidget: JtWidgetContainer
    {
        
        /// <summary>
        /// This default is printed when ToTrafficModel has not succeeded.
        /// </summary>
        private string _url { get; set; } = "https://www.baidu.com/";
        public override JtTranslatorCode ToTrafficModel<T>(T translateData)
        {
            if (translateData is WidgetData widgetData)
            {
                _url = widgetData.DataSource;
                return JtTranslatorCode.Success;
            }
            NLogHelper.LogInfo("JtHtmlWidget ToTrafficModel is not");
            return JtTranslatorCode.IsNotWidgetData;
        }

        public override string ToTrafficProtocol()
        {
            // The field after the URL is a fixed 0.
            return $"webview{Z}={X},{Y},{_url},{0},{W},{H}{"\r\n"}";
        }
    }
}
