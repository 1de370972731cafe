/*
 * Shows an HDMI input source in the native preview as a placeholder image. Both default-content
 * paths substitute the hdmi_in.svg Qt resource as the original data source. The widget reports the
 * Hdmi type and HDMI preview type. SetWidgetPic forwards a picture path to the native NHdmi_setPic
 * export for the current widget.
 */
using Brireria.Core.Program.Model.Data;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Brireria.UI.Program.qt.widgets
{
    class HdmiWidgetPreview : WidgetPreviewBase
    {
        #region Dll methods

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr NHdmi_createWidget();
        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NHdmi_setName(IntPtr id, IntPtr name);
        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NHdmi_setPic(IntPtr id, IntPtr path);
        #endregion

        public void SetWidgetPic(string path)
        {
            ConvertStringAndExecute<int>(WidgetId, path, NHdmi_setPic);
        }

        public HdmiWidgetPreview(IntPtr containerId, WidgetData widgetData, bool isCreate = true) : base(containerId, widgetData, isCreate)
        {

        }

        protected override string GetWidgetPreviewType(WidgetData widgetData)
        {
            return Core.Program.Models.Enums.MediaTypeEnum.HDMI.ToString();
        }

        protected override int GetWidgetType()
        {
            return (int)Core.Program.Models.Enums.WidgetTypeEnum.Hdmi;
        }

        protected override string GetDefaultContent(WidgetData widgetData)
        {
            // The resource is set on the CopyObject result rather than on the widgetData passed
            // in.
            var handleWidgetData = Base.Utils.Helper.iJsonConvert.CopyObject<WidgetData>(widgetData);
            handleWidgetData.OriginalDataSource = "qrc:/preview/qml/svg/hdmi_in.svg";
            return base.GetDefaultContent(handleWidgetData);
        }

        protected override Dictionary<string, object> GetDefaultContentDic(WidgetData widgetData)
        {
            var contentDic = base.GetDefaultContentDic(widgetData);
            // The dictionary path sets the same resource as GetDefaultContent, so both forms of
            // default content agree. The key is overwritten whether or not the base filled it.
            contentDic["originalDataSource"] = "qrc:/preview/qml/svg/hdmi_in.svg";
            return contentDic;
        }

    }
}
