/*
 * Shows an HTML page in the native preview as a fixed web.svg placeholder from the Qt resources,
 * reporting the Html type and HTML preview type. Both default-content paths substitute that image
 * as the original data source.
 */
using Brireria.Core.Program.Model.Data;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Brireria.UI.Program.qt.widgets
{
    public class HtmlWidgetPreview : WidgetPreviewBase
    {
        #region Dll methods

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr NHtml_createWidget();

        /// <summary>
        /// EntryPoint binds this managed name to the native export NHtml_setName, so the two names
        /// differ only on the managed side.
        /// </summary>
        [DllImport("apppreviewcore.dll", EntryPoint = "NHtml_setName", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NHtml_setNamet(IntPtr widgetId, IntPtr name);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NHtml_setPic(IntPtr widgetId, IntPtr name);
        #endregion


        #region Constructor

        public HtmlWidgetPreview(IntPtr containerId, WidgetData widgetData, bool isCreate = true) : base(containerId, widgetData, isCreate)
        {

        }

        #endregion

        protected override string GetWidgetPreviewType(WidgetData widgetData)
        {
            return Core.Program.Models.Enums.MediaTypeEnum.HTML.ToString();
        }

        protected override int GetWidgetType()
        {
            return (int)Core.Program.Models.Enums.WidgetTypeEnum.Html;
        }

        protected override string GetDefaultContent(WidgetData widgetData)
        {
            var handleWidgetData = Base.Utils.Helper.iJsonConvert.CopyObject<WidgetData>(widgetData);
            // The resource is set on the CopyObject result rather than on the widgetData passed
            // in.
            handleWidgetData.OriginalDataSource = "qrc:/preview/qml/svg/web.svg";
            return base.GetDefaultContent(handleWidgetData);
        }

        protected override Dictionary<string, object> GetDefaultContentDic(WidgetData widgetData)
        {
            var contentDic = base.GetDefaultContentDic(widgetData);
            // Same substitution for the dictionary form. The originalDataSource key is set whether
            // or not the base produced it.
            contentDic["originalDataSource"] = "qrc:/preview/qml/svg/web.svg";
            return contentDic;
        }

    }
}
