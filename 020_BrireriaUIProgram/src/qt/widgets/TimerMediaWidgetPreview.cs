using Brireria.Core.Program.Model.Data;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Brireria.UI.Program.qt.widgets
{
    /// <summary>
    /// Count-up / count-down timer preview; each setter hands its values to the native engine as
    /// JSON.
    /// </summary>
    public class TimerMediaWidgetPreview : WidgetPreviewBase
    {
        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NTimer_setFontStyle(IntPtr widgetId, IntPtr style);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NTimer_setDateTimeStyle(IntPtr widgetId, IntPtr style);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NTimer_setContent(IntPtr widgetId, IntPtr content);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NTimer_setDisplayStyle(IntPtr widgetId, IntPtr style);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NTimer_setBackground(IntPtr widgetId, IntPtr color);

        public TimerMediaWidgetPreview(IntPtr containerId, WidgetData widgetData, bool isCreate = true) : base(containerId, widgetData, isCreate)
        {
        }

        protected override int GetWidgetType()
        {
            return (int)Core.Program.Models.Enums.WidgetTypeEnum.Timer;
        }

        public int SetFontStyle(object textInfo)
        {
            return ConvertJsonAndExecute<object, int>(textInfo, NTimer_setFontStyle);
        }

        public int SetDataTimeStyle(object date, object time)
        {
            return ConvertJsonAndExecute<object, int>(new Dictionary<string, object> { { "date", date }, { "time", time } }, NTimer_setDateTimeStyle);
        }

        public int SetContent(string content)
        {
            return ConvertJsonAndExecute<string, int>(content, NTimer_setContent);
        }

        public int SetDisplayStyle(bool isMultiLine, object regularNew, object regular, object units)
        {
            return ConvertJsonAndExecute<object, int>(new Dictionary<string, object>
            {
                { "isMultiLine", isMultiLine }, { "regularNew", regularNew }, { "regular", regular }, { "units", units }
            }, NTimer_setDisplayStyle);
        }

        public int SetBackground(string color)
        {
            return ConvertJsonAndExecute<string, int>(color, NTimer_setBackground);
        }
    }
}
