/*
 * Previews a database-bound table widget through the native preview library. It reports the
 * DataBase widget type and DATABASE preview type, and otherwise reuses the table preview it
 * inherits. Metadata arrives either as a DataBaseInfos object or as its JSON text. Both
 * ProcessWidgetDataMetadata and SetSource work on a CopyObject result and adjust its scroll speed
 * with GetSpeedByPix. They then pass it on, to the base metadata path or to the native
 * NTable_setSource call.
 */
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Models.JsonModel.DataBase;
using Brireria.Core.Program.Models.JsonModel.Table;
using System;
using System.Runtime.InteropServices;

namespace Brireria.UI.Program.qt.widgets
{
    public class DataBaseWidgetPreview : TableWidgetPreview
    {
        #region Dll methods
        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int NTable_setSource(IntPtr id, IntPtr source);
        #endregion

        protected override int GetWidgetType()
        {
            return (int)WidgetTypeEnum.DataBase;
        }

        /// <summary>
        /// Variant with no container handle (IntPtr.Zero) that always asks for the widget to be
        /// created.
        /// </summary>
        public DataBaseWidgetPreview(WidgetData widgetData) : this(IntPtr.Zero, widgetData, true)
        {
        }

        public DataBaseWidgetPreview(IntPtr containerId, WidgetData widgetData, bool isCreate = true) : base(containerId, widgetData, isCreate)
        {
        }

        protected override string GetWidgetPreviewType(WidgetData widgetData)
        {
            return MediaTypeEnum.DATABASE.ToString();
        }

        protected override object ProcessWidgetDataMetadata(object metadata)
        {
            DataBaseInfos dataBaseInfos = null;

            if (metadata is DataBaseInfos)
            {
                dataBaseInfos = (DataBaseInfos)metadata;
            }
            else
            {
                // Anything other than a DataBaseInfos instance is parsed from its string form, and
                // null metadata passes a null string along.
                dataBaseInfos = Base.Utils.Helper.iJsonConvert.DeserializeObject<DataBaseInfos>(metadata?.ToString());
            }

            if (dataBaseInfos == null)
            {
                // When no DataBaseInfos was obtained, the original metadata goes unchanged to the
                // base handling.
                return base.ProcessWidgetDataMetadata(metadata);
            }

            var copyDataBaseInfos = Base.Utils.Helper.iJsonConvert.CopyObject<DataBaseInfos>(dataBaseInfos);

            copyDataBaseInfos.Content.DisplayStyle.ScrollAttributes.Effect.Speed = GetSpeedByPix(copyDataBaseInfos.Content.DisplayStyle.ScrollAttributes.Effect.SpeedByPixelEnable, copyDataBaseInfos.Content.DisplayStyle.ScrollAttributes.Effect.Speed);
            // QueryDB is cleared on the copy only, so the metadata handed to the base carries no
            // query settings.
            copyDataBaseInfos.Content.QueryDB = null;

            return base.ProcessWidgetDataMetadata(copyDataBaseInfos);

        }


        public void SetSource(DataBaseInfos dbInfos)
        {
            try
            {
                var newDbInfo = Base.Utils.Helper.iJsonConvert.CopyObject<DataBaseInfos>(dbInfos);
                newDbInfo.Content.DisplayStyle.ScrollAttributes.Effect.Speed = GetSpeedByPix(newDbInfo.Content.DisplayStyle.ScrollAttributes.Effect.SpeedByPixelEnable, newDbInfo.Content.DisplayStyle.ScrollAttributes.Effect.Speed);
                // The flag is cleared only after the conversion, so the object sent to
                // NTable_setSource carries the converted Speed with SpeedByPixelEnable false.
                // ProcessWidgetDataMetadata instead keeps the flag as it was.
                newDbInfo.Content.DisplayStyle.ScrollAttributes.Effect.SpeedByPixelEnable = false;

                ConvertJsonAndExecute<DataBaseInfos, int>(WidgetId, newDbInfo, NTable_setSource);
            }
            catch (Exception ex)
            {
                // Failures are only written to the console and are not rethrown to the caller.
                Console.WriteLine(ex);
            }
        }
    }
}
