/*
 * Converts an image-source widget into one gif line of the traffic protocol. ToTrafficModel keeps
 * only the file name of the widget's original source path. ToTrafficProtocol then prints that name
 * with the inherited Z, X, Y, W, H and Duration, so ToTrafficModel must succeed first or the name
 * field prints empty.
 */
using Brireria.Base.Log;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel;
using System.IO;

namespace Brireria.Core.Program.JtProgram.MediaWidget
{
    /// <summary>
    /// Gif小组件
    /// </summary>
    public class JtGifWidget: JtWidgetContainer
    {
        /// <summary>
        /// 动图名称
        /// </summary>
        public string? GifName { get; set; }
        
        /// <summary>
        /// 转换成交通部协议数据模型
        /// </summary>
        /// <typeparam name="T">需要转换的数据类型</typeparam>
        /// <param name="translateData">需要转换的数据</param>
        /// <returns>转换结果</returns>
        public override JtTranslatorCode ToTrafficModel<T>(T translateData)
        {
            if (translateData is WidgetData widgetData)
            {
                // Null, empty or whitespace sources return OriginalDataSourceIsNull before
                // Path.GetFileName runs, and GifName is left unchanged.
                if (string.IsNullOrWhiteSpace(widgetData.OriginalDataSource))
                {
                    NLogHelper.LogInfo("JtGifWidget ToTrafficModel OriginalDataSource is null");
                    return JtTranslatorCode.OriginalDataSourceIsNull;
                }

                // Only the name part is kept, so a source of "media/a.gif" becomes "a.gif".
                GifName = Path.GetFileName(widgetData.OriginalDataSource);
                return JtTranslatorCode.Success;
            }
            NLogHelper.LogInfo("JtGifWidget ToTrafficModel IsNotWidgetData");
            return JtTranslatorCode.IsNotWidgetData;
        }

        /// <summary>
        /// 转换成交通部协议数据
        /// </summary>
        /// <returns>转换结果</returns>
        public override string ToTrafficProtocol()
        {
            // Duration is followed by two fixed fields, 1 and 00000000, and the line ends with
            // CRLF.
            return $"gif{Z}={X},{Y},{W},{H},{GifName},{Duration},1,00000000{"\r\n"}";
        }
    }
}
