/*
 * Wraps the native real-time media preview widget in apppreviewcore.dll. Each public setter
 * forwards one property to its matching NRtMedia_ export, keyed by the WidgetId handle that
 * WidgetPreviewBase holds. String values go through the base helper ConvertStringAndExecute, while
 * numbers and flags are passed straight through, and the native int status is returned unchanged.
 * Metadata given to the preview is normalised by ProcessWidgetDataMetadata, which converts the
 * scroll speed with GetSpeedByPix. SetScrollSpeed applies the same conversion to single updates.
 */
using System;
using System.Runtime.InteropServices;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel.WeatherMedia.RealTimeMedia;

namespace Brireria.UI.Program.qt.widgets
{
    public class RealTimeWidgetPreview : WidgetPreviewBase
    {

        /// <summary>
        /// All imports share one library, the cdecl convention and the Unicode charset, and the
        /// first argument of every setter is the native widget handle that is passed in as
        /// WidgetId.
        /// </summary>
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern IntPtr NRtMedia_createWidget();

        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NRtMedia_setFontFamily(IntPtr id, IntPtr font);

        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NRtMedia_setTextColor(IntPtr id, IntPtr color);

        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NRtMedia_setBold(IntPtr id, bool flag);

        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NRtMedia_setItalic(IntPtr id, bool flag);

        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NRtMedia_setUnderLine(IntPtr id, bool flag);

        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NRtMedia_setLabelPixelSize(IntPtr id, int pixelSize);

        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NRtMedia_setValuePixelSize(IntPtr id, int pixelSize);

        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NRtMedia_setUnitPixelSize(IntPtr id, int pixelSize);

        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NRtMedia_setAlignStyles(IntPtr id, int style);

        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NRtMedia_setDisplayStyle(IntPtr id, int style);

        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NRtMedia_setScrollType(IntPtr id, int type);

        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NRtMedia_setScrollSpeed(IntPtr id, int speed);

        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NRtMedia_setPlayTime(IntPtr id, int duration);

        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NRtMedia_setRegular(IntPtr id, IntPtr regular);

        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NRtMedia_setRegularContents(IntPtr id, IntPtr content);

        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NRtMedia_setTemperatureUnit(IntPtr id, int unit);

        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NRtMedia_setTemperatureCompensation(IntPtr id, int com);

        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NRtMedia_setPageSwitchAnimation(IntPtr id, int type);

        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NRtMedia_setPageSwitchAnimationTime(IntPtr id, int time);

        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NRtMedia_setPageSwitchTime(IntPtr id, int time);

        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NRtMedia_setUpdateDuration(IntPtr id, int duration);

        /// <summary>
        /// Passes IntPtr.Zero as the container handle and keeps the base default of isCreate =
        /// true.
        /// </summary>
        public RealTimeWidgetPreview(WidgetData widgetData) : this(IntPtr.Zero, widgetData)
        {

        }

        /// <summary>
        /// containerId, widgetData and isCreate go unchanged to WidgetPreviewBase, and this class
        /// keeps no state of its own.
        /// </summary>
        public RealTimeWidgetPreview(IntPtr containerId, WidgetData widgetData, bool isCreate = true) : base(containerId, widgetData, isCreate)
        {

        }

        /// <summary>
        /// Accepts either a RealTimeMediaInfo instance or any other object whose ToString() text is
        /// deserialized as RealTimeMediaInfo.
        /// </summary>
        protected override object ProcessWidgetDataMetadata(object metadata)
        {

            RealTimeMediaInfo realTimeMedia = null;
            // 判断是否是同类型对象
            if (metadata is RealTimeMediaInfo metadataRTM)
            {
                realTimeMedia = metadataRTM;
            }
            else
            {
                realTimeMedia = Base.Utils.Helper.iJsonConvert.DeserializeObject<RealTimeMediaInfo>(metadata.ToString());
            }
            // When neither path yields an object, the original metadata goes to the base
            // implementation untouched.
            if (realTimeMedia == null) return base.ProcessWidgetDataMetadata(metadata);

            // The speed rewrite is applied to the object CopyObject returns rather than to
            // realTimeMedia. That object is returned directly, without going through the base
            // method as the fallback above does.
            RealTimeMediaInfo info = Base.Utils.Helper.iJsonConvert.CopyObject<RealTimeMediaInfo>(realTimeMedia);
            // Speed becomes GetSpeedByPix(SpeedByPixelEnable, Speed), and SpeedByPixelEnable
            // itself keeps the value it had.
            info.DisplayStyle.ScrollAttributes.Effect.Speed = GetSpeedByPix(info.DisplayStyle.ScrollAttributes.Effect.SpeedByPixelEnable, info.DisplayStyle.ScrollAttributes.Effect.Speed);
            return info;
        }

        public int SetFontFamily(String font)
        {
            // ConvertStringAndExecute receives the handle, the text and the native setter, and its
            // int result is returned as is. The colour, regular and regular-content setters follow
            // the same pattern.
            return ConvertStringAndExecute<int>(WidgetId, font, NRtMedia_setFontFamily);
        }

        public int SetTextColor(String color)
        {
            return ConvertStringAndExecute<int>(WidgetId, color, NRtMedia_setTextColor);
        }

        public int SetBold(bool flag)
        {
            // The bool goes straight to the native call, and bold, italic and underline each
            // return the native status code without interpreting it.
            return NRtMedia_setBold(WidgetId, flag);
        }

        public int SetItalic(bool flag)
        {
            return NRtMedia_setItalic(WidgetId, flag);
        }

        public int SetUnderLine(bool flag)
        {
            return NRtMedia_setUnderLine(WidgetId, flag);
        }

        public int SetLabelPixelSize(int pixelSize)
        {
            // Label, value and unit sizes each map to their own native setter, so each is set on
            // its own call.
            return NRtMedia_setLabelPixelSize(WidgetId, pixelSize);
        }

        public int SetValuePixelSize(int pixelSize)
        {
            return NRtMedia_setValuePixelSize(WidgetId, pixelSize);
        }

        public int SetUnitPixelSize(int pixelSize)
        {
            return NRtMedia_setUnitPixelSize(WidgetId, pixelSize);
        }

        public int SetAlignStyles(int style)
        {
            // Style, type and similar ints are forwarded as raw numbers with no range check here,
            // and their meaning is decided on the native side.
            return NRtMedia_setAlignStyles(WidgetId, style);
        }

        public int SetDisplayStyle(int style)
        {
            return NRtMedia_setDisplayStyle(WidgetId, style);
        }

        public int SetScrollType(int type)
        {
            return NRtMedia_setScrollType(WidgetId, type);
        }

        /// <summary>
        /// Applies the same GetSpeedByPix conversion as ProcessWidgetDataMetadata before the native
        /// call, so a speed set here and one taken from metadata are handled alike. Callers pass
        /// the stored speed together with its speedByPixelEnable flag.
        /// </summary>
        public int SetScrollSpeed(bool speedByPixelEnable, int speed)
        {
            // 通过两点对应关系先进行计算一下新的speed
            speed = GetSpeedByPix(speedByPixelEnable, speed);
            return NRtMedia_setScrollSpeed(WidgetId, speed);
        }

        public int SetPlayTime(int duration)
        {
            // duration is forwarded as given, and no unit conversion happens in this class.
            return NRtMedia_setPlayTime(WidgetId, duration);
        }

        public int SetRegular(String regular)
        {
            return ConvertStringAndExecute<int>(WidgetId, regular, NRtMedia_setRegular);
        }

        public int SetRegularContents(String content)
        {
            return ConvertStringAndExecute<int>(WidgetId, content, NRtMedia_setRegularContents);
        }

        public int SetTemperatureUnit(int unit)
        {
            // unit and com reach the native side as plain ints, and the compensation value is not
            // clamped here.
            return NRtMedia_setTemperatureUnit(WidgetId, unit);
        }

        public int SetTemperatureCompensation(int com)
        {
            return NRtMedia_setTemperatureCompensation(WidgetId, com);
        }

        public int SetPageSwitchAnimation(int type)
        {
            // Animation type, animation time and switch time are three independent native
            // settings, each a plain int forwarded unchanged.
            return NRtMedia_setPageSwitchAnimation(WidgetId, type);
        }

        public int SetPageSwitchAnimationTime(int time)
        {
            return NRtMedia_setPageSwitchAnimationTime(WidgetId, time);
        }

        public int SetPageSwitchTime(int time)
        {
            return NRtMedia_setPageSwitchTime(WidgetId, time);
        }

        public int SetUpdateDuration(int duration)
        {
            return NRtMedia_setUpdateDuration(WidgetId, duration);
        }

        protected override int GetWidgetType()
        {
            // Returns the numeric value of WidgetTypeEnum.RealTime, which is the type identity
            // this override supplies.
            return (int)Core.Program.Models.Enums.WidgetTypeEnum.RealTime;
        }
    }
}
