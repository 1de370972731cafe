/*
 * Builds the image entries of the traffic protocol. ToTrafficModel reduces the widget's original
 * source path to a bare file name. ToTrafficProtocol writes that name with the inherited placement
 * into an img line, and writes Duration into a separate imgparam line. If the model call is
 * skipped or fails, ImageName stays null and prints as an empty field.
 */
using Brireria.Base.Log;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel;
using System.IO;

namespace Brireria.Core.Program.JtProgram.MediaWidget
{
    /// <summary>
    /// 图片组件
    /// </summary>
    public class JtImageWidget: JtWidgetContainer
    {
        /// <summary>
        /// 图片名称
        /// </summary>
        public string? ImageName { get; set; }
        
        /// <summary>
        /// 转换成交通部协议数据
        /// </summary>
        /// <returns>转换结果</returns>
        public override string ToTrafficProtocol()
        {
            // Both CRLF-terminated lines share the Z suffix: Z=3 gives an img3= line followed by
            // imgparam3=Duration.
            return $"img{Z}={X},{Y},{ImageName},0,{W},{H}{"\r\n"}imgparam{Z}={Duration}{"\r\n"}";
        }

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
                // Blank source paths return OriginalDataSourceIsNull without touching ImageName.
                if (string.IsNullOrWhiteSpace(widgetData.OriginalDataSource))
                {
                    NLogHelper.LogInfo("JtImageWidget ToTrafficModel OriginalDataSource is null");
                    return JtTranslatorCode.OriginalDataSourceIsNull;
                }
                ImageName = Path.GetFileName(widgetData.OriginalDataSource);
                return JtTranslatorCode.Success;
            }
            NLogHelper.LogInfo("JtImageWidget ToTrafficModel IsNotWidgetData");
            return JtTranslatorCode.IsNotWidgetData;
        }
    }
}
