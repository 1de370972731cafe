/*
 * Drives a native digital clock preview for the widget identified by WidgetId. Each setter
 * forwards one setting to its apppreviewcore export. Time zone, GMT offset, date-time pattern and
 * background color go as plain strings. The font style and the week and suffix template lists go
 * through the JSON helper. Before display, ProcessWidgetDataMetadata normalizes the clock
 * metadata: a known time zone ID also fixes its GMT offset, and the returned clock always has some
 * offset set.
 */
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Models.JsonModel.DigitalClockMedia;
using Brireria.Core.Program.Models.JsonModel.RichText;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Json.Nodes;
using Brireria.Base.Utils.Helper;

namespace Brireria.UI.Program.qt.widgets
{
    public class DigitalClockWidgetPreview : WidgetPreviewBase
    {
        #region Dll methods

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr NDigitalClock_createWidget();

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NDigitalClock_setDataTimeRegular(IntPtr id, IntPtr regular);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NDigitalClock_setFontStyle(IntPtr id, IntPtr fontStyle);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NDigitalClock_setZone(IntPtr id, IntPtr zone);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NDigitalClock_setGMT(IntPtr id, IntPtr gmt);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NDigitalClock_setWeekTemplates(IntPtr id, IntPtr templates);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NDigitalClock_setSuffixTemplates(IntPtr id, IntPtr templates);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NDigitalClock_setBackgroundColor(IntPtr id, IntPtr backgroundColor);


        #endregion

        #region Constructor

        public DigitalClockWidgetPreview(IntPtr containerId, WidgetData widgetData, bool isCreate = true) : base(containerId, widgetData, isCreate)
        {

        }

        #endregion

        #region Override

        protected override object ProcessWidgetDataMetadata(object metadata)
        {
            DigitalClock digitalClock = null;

            // A DigitalClock instance is used by reference, so the time zone and GMT edits below
            // change the caller's object. Any other input is parsed from its string form into a
            // new object.
            if (metadata is DigitalClock)
            {
                digitalClock = (DigitalClock)metadata;
            }
            else
            {
                digitalClock = Base.Utils.Helper.iJsonConvert.DeserializeObject<DigitalClock>(metadata.ToString());
            }

            if (digitalClock == null)
            {
                return base.ProcessWidgetDataMetadata(metadata);
            }

            // 转换时区
            var timeZoneList = TimeZoneTool.GetTimeZoneList(TimeZoneTool.DeviceTimeZoneType.QT, true);

            // Matching is by exact TimeZoneID against the list returned for the QT device time
            // zone type. An unknown or null zone finds nothing and leaves TimeZone and Gmt as they
            // were.
            var timezone = timeZoneList.FirstOrDefault(r => r.TimeZoneID == digitalClock.TimeZone);

            if (timezone != null)
            {
                digitalClock.TimeZone = timezone.TimeZoneID;
                // The entry's Offset replaces any stored Gmt, so an offset saved alongside a known
                // zone is overwritten by the list's value.
                digitalClock.Gmt = timezone.Offset;
            }

            // Reached when the zone was not found and no offset was saved, or when the found entry
            // had an empty Offset. In either case the literal fallback GMT+08:00 is stored.
            if (string.IsNullOrEmpty(digitalClock.Gmt))
            {
                digitalClock.Gmt = "GMT+08:00";
            }

            // The normalized clock is returned directly and does not go through the base
            // ProcessWidgetDataMetadata, which only the null path uses.
            return digitalClock;
        }

        protected override int GetWidgetType()
        {
            return (int)WidgetTypeEnum.Clock;
        }

        public void SetBackgroundColor(string backgroundColor)
        {
            // The native result is discarded here, while the other setters return it.
            ConvertStringAndExecute<Int32>(WidgetId, backgroundColor, NDigitalClock_setBackgroundColor);
        }

        public int SetFontStyle(TextProperty textProperty)
        {
            // The text property is passed as a whole object to the JSON helper, whereas zone, GMT
            // and pattern go through the string helper.
            return ConvertJsonAndExecute<TextProperty, int>(WidgetId, textProperty, NDigitalClock_setFontStyle);
        }

        public int SetTimeZone(string timeZone)
        {
            return ConvertStringAndExecute<Int32>(WidgetId, timeZone, NDigitalClock_setZone);
        }

        public int SetGMT(string gmt)
        {
            return ConvertStringAndExecute<Int32>(WidgetId, gmt, NDigitalClock_setGMT);
        }

        public int SetDataTimeRegular(string regular)
        {
            return ConvertStringAndExecute<Int32>(WidgetId, regular, NDigitalClock_setDataTimeRegular);
        }

        public int SetWeekTemplates(List<string> templates)
        {
            // Both template lists are handed to ConvertJsonAndExecute as whole lists rather than
            // one call per entry.
            return ConvertJsonAndExecute<List<string>, Int32>(WidgetId, templates, NDigitalClock_setWeekTemplates);
        }

        public int SetSuffixTemplates(List<string> templates)
        {
            return ConvertJsonAndExecute<List<string>, Int32>(WidgetId, templates, NDigitalClock_setSuffixTemplates);
        }
        #endregion



    }
}
