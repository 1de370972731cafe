/*
 * Previews RSS widgets without any native calls of its own. It reports the SIMPLE_RSS media type
 * and the Rss widget type, and it makes the default content point at the bundled rss.svg
 * placeholder.
 */
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using System;
using System.Collections.Generic;

namespace Brireria.UI.Program.qt.widgets
{
    class RssWidgetPreview : WidgetPreviewBase
    {
        public RssWidgetPreview(IntPtr containerId, WidgetData widgetData, bool isCreate = true) : 
            base(containerId, widgetData, isCreate) 
        { }

        /// <summary>
        /// 返回原始媒体类型
        /// </summary>
        /// <param name="widgetData"></param>
        /// <returns></returns>
        protected override string GetWidgetPreviewType(WidgetData widgetData)
        {
            // Ignores widgetData, so every RSS widget reports SIMPLE_RSS as its preview type.
            return MediaTypeEnum.SIMPLE_RSS.ToString();
        }

        protected override int GetWidgetType()
        {
            return (int)WidgetTypeEnum.Rss;
        }

        protected override string GetDefaultContent(WidgetData widgetData)
        {
            // The placeholder path is written to the object CopyObject returns, not to widgetData,
            // and that object is what the base method builds content from.
            WidgetData data = Base.Utils.Helper.iJsonConvert.CopyObject<WidgetData>(widgetData);
            data.OriginalDataSource = "qrc:/preview/qml/svg/rss.svg";
            return base.GetDefaultContent(data);
        }

        protected override Dictionary<string, object> GetDefaultContentDic(WidgetData widgetData)
        {
            Dictionary<string, object> dic = base.GetDefaultContentDic(widgetData);
            // The base dictionary's originalDataSource entry is overwritten, or added if it is
            // absent.
            dic["originalDataSource"] = "qrc:/preview/qml/svg/rss.svg";
            return dic;
        }
    }
}
