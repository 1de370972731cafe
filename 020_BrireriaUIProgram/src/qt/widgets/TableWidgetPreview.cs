/*
 * Previews table widgets backed by the native NTable_ functions. Metadata is normalised to
 * TableInfo with its scroll speed converted through GetSpeedByPix. SetSource sends a converted
 * TableInfo to the native widget as JSON.
 */
using System;
using System.Runtime.InteropServices;
using Config;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Models.JsonModel.Table;
using Brireria.Core.Program.Models.Enums;

namespace Brireria.UI.Program.qt.widgets
{
    // 基于原生表格，区别于ReoGrid 表格
    public class TableWidgetPreview : WidgetPreviewBase
    {
        /// <summary>
        /// These imports are public, and NTable_getName returns a raw IntPtr that is not turned
        /// into a string in this class.
        /// </summary>
        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr NTable_createWidget();

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int NTable_setSource(IntPtr id, IntPtr source);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr NTable_getName(IntPtr id);

        public TableWidgetPreview(WidgetData widgetData) : this(IntPtr.Zero, widgetData)
        {

        }

        public TableWidgetPreview(IntPtr containerId, WidgetData widgetData, bool isCreate = true) : base(containerId, widgetData, isCreate)
        {
        }

        protected override object ProcessWidgetDataMetadata(object metadata)
        {

            TableInfo tableInfo = null;
            // 判断是否是同类型对象
            if (metadata is TableInfo metadataTable)
            {
                tableInfo = metadataTable;
            }
            else
            {
                // The null-conditional call lets null metadata reach DeserializeObject instead of
                // throwing here. A null result then goes to the base method below.
                tableInfo = Base.Utils.Helper.iJsonConvert.DeserializeObject<TableInfo>(metadata?.ToString());
            }
            if (tableInfo == null) return base.ProcessWidgetDataMetadata(metadata);

            TableInfo info = Base.Utils.Helper.iJsonConvert.CopyObject<TableInfo>(tableInfo);
            // The scroll effect sits under Content.DisplayStyle, one level deeper than in the
            // real-time metadata.
            info.Content.DisplayStyle.ScrollAttributes.Effect.Speed = GetSpeedByPix(info.Content.DisplayStyle.ScrollAttributes.Effect.SpeedByPixelEnable, info.Content.DisplayStyle.ScrollAttributes.Effect.Speed);
            return base.ProcessWidgetDataMetadata(info);
        }

        protected override int GetWidgetType()
        {
            return (int)WidgetTypeEnum.Table;
        }

        public void SetSource(TableInfo tableInfo)
        {
            try
            {
                // Conversion is done on the object CopyObject returns rather than on tableInfo.
                TableInfo info = Base.Utils.Helper.iJsonConvert.CopyObject<TableInfo>(tableInfo);
                info.Content.DisplayStyle.ScrollAttributes.Effect.Speed = GetSpeedByPix(info.Content.DisplayStyle.ScrollAttributes.Effect.SpeedByPixelEnable, info.Content.DisplayStyle.ScrollAttributes.Effect.Speed);

                // The flag is cleared only after the speed has been converted, so the JSON sent to
                // NTable_setSource carries the converted speed with SpeedByPixelEnable false.
                info.Content.DisplayStyle.ScrollAttributes.Effect.SpeedByPixelEnable = false;
                // The native status code is discarded, and SetSource returns nothing.
                ConvertJsonAndExecute<TableInfo, int>(WidgetId, info, NTable_setSource);
            }
            catch (Exception ex)
            {
                // Any exception from copying, conversion or the native call is written to the
                // console and not rethrown, so callers cannot tell that the update failed.
                Console.WriteLine(ex);
            }

             
        }
    }

}
