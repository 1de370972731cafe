/*
 * Previews stream media widgets and relies mostly on WidgetPreviewBase. It reports STREAM_MEDIA as
 * the preview type and StreamMedia as the widget type, and it points the default content, in both
 * string and dictionary form, at the bundled stream.svg image.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel;

namespace Brireria.UI.Program.qt.widgets
{
    public class StreamMediaWidgetPreview : WidgetPreviewBase
    {

        /// <summary>
        /// This create function takes an int id and a name pointer, unlike the parameterless create
        /// functions declared by the real-time, weather and table previews.
        /// </summary>
        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr NStreamMedia_createWidget(int id, IntPtr name);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NStreamMedia_setName(IntPtr id, IntPtr name);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NStreamMedia_setPic(IntPtr id, IntPtr path);

        /// <summary>
        /// The container handle defaults to IntPtr.Zero, with isCreate left at true.
        /// </summary>
        public StreamMediaWidgetPreview(WidgetData widgetData) : this(IntPtr.Zero, widgetData)
        {
        }

        public StreamMediaWidgetPreview(IntPtr containerId, WidgetData widgetData, bool isCreate = true) : base(containerId, widgetData, isCreate)
        {

        }

        protected override string GetWidgetPreviewType(WidgetData widgetData)
        {
            // The preview type does not depend on widgetData.
            return MediaTypeEnum.STREAM_MEDIA.ToString();
        }

        protected override int GetWidgetType()
        {
            return (int)WidgetTypeEnum.StreamMedia;
        }

        protected override string GetDefaultContent(WidgetData widgetData)
        {
            // OriginalDataSource is replaced on the object CopyObject returns, not on widgetData,
            // before the base builds the default content from it.
            WidgetData data = Base.Utils.Helper.iJsonConvert.CopyObject<WidgetData>(widgetData);
            data.OriginalDataSource = "qrc:/preview/qml/svg/stream.svg";
            return base.GetDefaultContent(data);
        }

        protected override Dictionary<string, object> GetDefaultContentDic(WidgetData widgetData)
        {
            Dictionary<string, object> dic = base.GetDefaultContentDic(widgetData);
            // Whatever originalDataSource the base dictionary holds is replaced by the stream
            // placeholder, so the dictionary and string forms of the default content name the same
            // image.
            dic["originalDataSource"] = "qrc:/preview/qml/svg/stream.svg";
            return dic;
        }
    }
}
