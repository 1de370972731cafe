/*
 * Drives the analog clock preview in the native apppreviewcore library. Each public setter
 * forwards one value to one exported function, passing the WidgetId held by the base class. Plain
 * strings such as colors, content, image paths and the time zone go through
 * ConvertStringAndExecute. Objects such as scale styles, text properties and hand images go
 * through ConvertJsonAndExecute. ProcessWidgetDataMetadata builds an adjusted AnalogClock from
 * incoming metadata: it fills font and color defaults, resolves the time zone offset and turns
 * image file names into paths under AnalogClock.BackgroundImgPath.
 */
using Brireria.Core.Program.Enum;
using Brireria.Core.Program.Helper;
using Brireria.Core.Program.Models.JsonModel.AnalogClockMedia;
using Brireria.Core.Program.Models.JsonModel.RichText;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models;
using Brireria.Core.Program.Model.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;

namespace Brireria.UI.Program.qt.widgets
{
    /// <summary>
    /// 模拟时钟控件图片
    /// </summary>
    public class AnalogClockWidgetPreview : WidgetPreviewBase
    {
        #region APPPREVIEWCORE_DLL_METHOD_IMPORT

        /// <summary>
        /// 创建时钟控件
        /// </summary>
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern nint NAnalogClock_createWidget();

        /// <summary>
        /// 设置控件名称
        /// </summary>
        /// <param name="id">控件id</param>
        /// <param name="name">控件名称</param>
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NAnalogClock_setName(nint id, nint name);

        /// <summary>
        /// 设置时区
        /// </summary>
        /// <param name="id">控件id</param>
        /// <param name="timeZone">时区</param>
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NAnalogClock_setTimeZone(nint id, nint timeZone);

        /// <summary>
        /// 设置时钟控件小时标记样式
        /// </summary>
        /// <param name="id">控件Id</param>
        /// <param name="hourMarkerStyle">小时标记样式</param>
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NAnalogClock_setHourMarkerStyle(nint id, nint hourMarkerStyle);

        /// <summary>
        ///  设置时钟控件分钟标记样式
        /// </summary>
        /// <param name="id">控件Id</param>
        /// <param name="minMarkerStyle">分钟标记样式</param>
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NAnalogClock_setMinMarkerStyle(nint id, nint minMarkerStyle);

        /// <summary>
        /// 设置小时标记颜色
        /// </summary>
        /// <param name="id">控件id</param>
        /// <param name="hourMarkerColor">小时标记颜色</param>
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NAnalogClock_setHourMarkerColor(nint id, nint hourMarkerColor);

        /// <summary>
        /// 设置分钟标记颜色
        /// </summary>
        /// <param name="id">空间Id</param>
        /// <param name="minMarkerColor">分钟标记颜色</param>
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NAnalogClock_setMinMarkerColor(nint id, nint minMarkerColor);

        /// <summary>
        /// 设置秒标记颜色
        /// </summary>
        /// <param name="id">空间Id</param>
        /// <param name="secMarkerColor">秒标记颜色</param>
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NAnalogClock_setSecMarkerColor(nint id, nint secMarkerColor);

        /// <summary>
        /// 设置日期是否可见
        /// </summary>
        /// <param name="id">控件ID</param>
        /// <param name="visible">是否开启日期</param>
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NAnalogClock_setDateVisible(nint id, int visible);

        /// <summary>
        /// 设置日期字体样式
        /// </summary>
        /// <param name="id">控件ID</param>
        /// <param name="avFormat">平台通用属性数据结构</param>
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NAnalogClock_setDateFontStyle(nint id, nint avFormat);

        /// <summary>
        /// 设置文本字体样式
        /// </summary>
        /// <param name="id">控件ID</param>
        /// <param name="avFormat">平台通用属性数据结构</param>
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NAnalogClock_setFontStyle(nint id, nint avFormat);

        /// <summary>
        /// 设置控件文本
        /// </summary>
        /// <param name="id">控件ID</param>
        /// <param name="content">文本</param>
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NAnalogClock_setContent(nint id, nint content);

        /// <summary>
        /// 设置背景图片
        /// </summary>
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NAnalogClock_setBackgroundImage(nint id, nint path);

        /// <summary>
        /// 设置用图片风格
        /// </summary>
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NAnalogClock_setClockHandImage(nint id, nint path);

        /// <summary>
        /// 设置秒是否显示
        /// </summary>
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NAnalogClock_setSecondsEnable(nint id, bool enable);

        /// <summary>
        /// 设置背景颜色
        /// </summary>
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NAnalogClock_setBackgroundColor(nint id, nint color);

        #endregion

        /// <summary>
        /// Passes the container handle, widget data and isCreate straight to the base class; this
        /// type adds no setup of its own.
        /// </summary>
        public AnalogClockWidgetPreview(nint containerId, WidgetData widgetData, bool isCreate = true) : base(containerId, widgetData, isCreate)
        {
        }

        /// <summary>
        /// Chains to the main constructor with nint.Zero as the container, so isCreate takes its
        /// default of true.
        /// </summary>
        public AnalogClockWidgetPreview(WidgetData widgetData) : this(nint.Zero, widgetData)
        {

        }

        /// <summary>
        /// Accepts either an AnalogClock instance or any value whose ToString gives AnalogClock
        /// JSON. It returns the adjusted object built from the result of CopyObject, or the base
        /// result when parsing or copying yields null.
        /// </summary>
        protected override object ProcessWidgetDataMetadata(object metadata)
        {
            AnalogClock json = null;
            // When the pattern match fails, the value is treated as JSON text; a value whose text
            // does not deserialize leads to the base fallback below.
            if (metadata is not AnalogClock analogClock)
            {
                //因为在自动刷新的时候，传的数据的类型是 string
                json = Base.Utils.Helper.iJsonConvert.DeserializeObject<AnalogClock>(metadata.ToString());
            }
            else
            {
                json = analogClock;
            }

            // Null here means the text deserialized to nothing, so none of the clock-specific
            // adjustments are applied.
            if (json == null)
            {
                return base.ProcessWidgetDataMetadata(metadata);
            }

            // All edits from here on go to the object CopyObject returns, not to json, which is
            // still read once below for the hour scale color.
            var analogClockCopy = Base.Utils.Helper.iJsonConvert.CopyObject(json);

            if (analogClockCopy == null)
            {
                return base.ProcessWidgetDataMetadata(metadata);
            }

            //2025-5-14:字体默认值处理
            if (analogClockCopy.HourScale.TextAttributes.Font.Family == null)
            {
                // With no family set, the hour labels get a one-item list holding
                // CustomFontManager.DefaultFontName.
                analogClockCopy.HourScale.TextAttributes.Font.Family = new ObservableCollection<string>(new List<string>() { CustomFontManager.DefaultFontName });
            }

            if (analogClockCopy.HourScale.TextAttributes.TextColor == null)
            {
                // Missing hour label text color falls back to the hour scale's own Color, read
                // from json rather than from the object being edited.
                analogClockCopy.HourScale.TextAttributes.TextColor = json.HourScale.Color;
            }

            //2025-8-29 时区
            var timeZone = TimeZoneTool.GetTimeZoneList(TimeZoneTool.DeviceTimeZoneType.Win, true)?.FirstOrDefault(r => r.TimeZoneID == analogClockCopy.TimeZone);
            // The lookup above matches TimeZoneID in the Windows zone list. On a match, the zone
            // ID is written back and Gmt is replaced by that zone's Offset. With no match, Gmt
            // keeps whatever value it already held.
            if (timeZone != null)
            {
                analogClockCopy.TimeZone = timeZone.TimeZoneID;
                analogClockCopy.Gmt = timeZone.Offset;
            }
            
            // Reached with an empty Gmt only when no zone matched and the metadata carried no
            // offset.
            if (string.IsNullOrEmpty(analogClockCopy.Gmt))
            {
                // The fixed offset string used in that case.
                analogClockCopy.Gmt = "GMT+08:00";
            }

            // Only in image mode are the four drawable names rewritten. For example, a hour hand
            // Drawable of "h.png" becomes BackgroundImgPath, a backslash, then "h.png". The same
            // applies to the minute hand, second hand and background.
            if (analogClockCopy.Useimg)
            {
                //2025-5-20:将文件名拼接成一个绝对路径
                analogClockCopy.HourHand.Drawable =
                    $"{AnalogClock.BackgroundImgPath}\\{analogClockCopy.HourHand.Drawable}";
                // Same prefixing as the hour hand, applied to the minute hand image name.
                analogClockCopy.MinuteHand.Drawable =
                    $"{AnalogClock.BackgroundImgPath}\\{analogClockCopy.MinuteHand.Drawable}";
                // Same prefixing, applied to the second hand image name.
                analogClockCopy.SecondHand.Drawable =
                    $"{AnalogClock.BackgroundImgPath}\\{analogClockCopy.SecondHand.Drawable}";
                // Same prefixing, applied to the background image name.
                analogClockCopy.Background.Drawable =
                    $"{AnalogClock.BackgroundImgPath}\\{analogClockCopy.Background.Drawable}";
            }

            // The caller receives the adjusted object, not the metadata it passed in.
            return analogClockCopy;
        }

        protected override int GetWidgetType()
        {
            // The base class receives the clock's ControlType value as an int.
            return (int)ControlType.NAnalogClock;
        }

        public int SetTimeZone(string timeZone, string gmt)
        {
            // Both parts travel as one string joined by a semicolon. For example, timeZone "X" and
            // gmt "GMT+08:00" are sent as "X;GMT+08:00".
            return SetZoneOrColorOrContent($"{timeZone};{gmt}", NAnalogClock_setTimeZone);
        }

        /// <summary>
        /// 设置小时标记样式
        /// </summary>
        /// <param name="scale">样式</param>
        public int SetHourMarkerStyle(AnalogClockScale scale)
        {
            // The scale object is sent as JSON through SetStyle to the hour marker style export.
            return SetStyle(scale, NAnalogClock_setHourMarkerStyle);
        }

        /// <summary>
        /// 设置分钟标记样式
        /// </summary>
        /// <param name="scale">样式</param>
        public int SetMinuteMarkerStyle(AnalogClockScale scale)
        {
            // Same JSON path as the hour markers, but aimed at the minute marker style export.
            return SetStyle(scale, NAnalogClock_setMinMarkerStyle);
        }

        /// <summary>
        /// 设置小时标记颜色
        /// </summary>
        /// <param name="color">颜色</param>
        public int SetHourMarkerColor(string color)
        {
            // The color string is passed unchanged to the native hour marker color function.
            return SetZoneOrColorOrContent(color, NAnalogClock_setHourMarkerColor);
        }

        /// <summary>
        /// 设置分钟标记颜色
        /// </summary>
        /// <param name="color">颜色</param>
        public int SetMinuteMarkerColor(string color)
        {
            // The color string is passed unchanged to the minute marker color export.
            return SetZoneOrColorOrContent(color, NAnalogClock_setMinMarkerColor);
        }

        /// <summary>
        /// 设置秒标记颜色
        /// </summary>
        /// <param name="color">颜色</param>
        public int SetSecondMarkerColor(string color)
        {
            // The color string is passed unchanged to the second marker color export.
            return SetZoneOrColorOrContent(color, NAnalogClock_setSecMarkerColor);
        }

        /// <summary>
        /// 设置时钟文本
        /// </summary>
        /// <param name="content">文本</param>
        public int SetContent(string content)
        {
            // The text is marshalled as a string to the native content setter.
            return SetZoneOrColorOrContent(content, NAnalogClock_setContent);
        }

        /// <summary>
        /// 设置日期面板是否可见 
        /// </summary>
        /// <param name="visible">是否开启</param>
        public int SetDateVisible(bool visible)
        {
            // The native date visibility function takes an int, so true maps to 1 and false to 0.
            var visibleInt = visible ? 1 : 0;
            // The native result code is returned as is.
            return NAnalogClock_setDateVisible(WidgetId, visibleInt);
        }

        /// <summary>
        /// 设置日期面板字体属性
        /// </summary>
        /// <param name="textProperty">字体属性</param>
        public int SetDateFontStyle(TextProperty textProperty)
        {
            // Date panel font settings are serialized to JSON and sent to the date font export.
            return SetFontStyle(textProperty, NAnalogClock_setDateFontStyle);
        }

        /// <summary>
        /// 设置文本字体属性
        /// </summary>
        /// <param name="textProperty">字体属性</param>
        public int SetTextFontStyle(TextProperty textProperty)
        {
            // The same JSON path as the date font, but targeting the clock's main text font
            // export.
            return SetFontStyle(textProperty, NAnalogClock_setFontStyle);
        }

        /// <summary>
        /// 设置字体样式
        /// </summary>
        /// <param name="textProperty">通用数据结构</param>
        /// <param name="func">回调方法</param>
        private int SetFontStyle(TextProperty textProperty, Func<nint, nint, int> func)
        {
            // Shared by both font setters. It returns whatever ConvertJsonAndExecute returns after
            // converting textProperty and calling func with WidgetId.
            return ConvertJsonAndExecute(WidgetId, textProperty,func);
        }

        /// <summary>
        /// 设置字符串
        /// </summary>
        /// <param name="text">字符串</param>
        /// <param name="func">回调方法</param>
        private int SetZoneOrColorOrContent(string text, Func<nint, nint, int> func)
        {
            // One path for every plain-string setter: time zone, marker colors, content,
            // background image and background color.
            return ConvertStringAndExecute(WidgetId, text, func);
        }

        /// <summary>
        /// 设置时钟刻度样式
        /// </summary>
        /// <param name="scale">样式</param>
        /// <param name="func">回调方法</param>
        private int SetStyle(AnalogClockScale scale, Func<nint, nint, int> func)
        {
            // Both marker style setters come through here, differing only in the native function
            // passed as func.
            return ConvertJsonAndExecute(WidgetId, scale, func);
        }

        /// <summary>
        /// 设置背景图片
        /// </summary>
        /// <param name="path">图片存储路径</param>
        public int SetBackgroundImage(string path)
        {
            // The path string is handed unchanged to the native background image function.
            return SetZoneOrColorOrContent(path, NAnalogClock_setBackgroundImage);
        }

        /// <summary>
        /// 设置用图片风格
        /// </summary>
        public int SetClockHandImage(AnalogClockHandImage analogClockHandImage)
        {
            // Unlike the other JSON setters, this calls the ConvertJsonAndExecute overload that
            // takes no WidgetId argument.
            return ConvertJsonAndExecute(analogClockHandImage, NAnalogClock_setClockHandImage);
        }


        /// <summary>
        /// 设置模拟时钟是否显示秒
        /// </summary>
        /// <param name="enable">是否启用</param>
        /// <returns>返回值</returns>
        public int SetSecondsEnable(bool enable)
        {
            // Here the bool goes straight to the native call, unlike SetDateVisible, which
            // converts to an int first.
            return NAnalogClock_setSecondsEnable(WidgetId, enable);
        }

        /// <summary>
        /// 设置背景颜色
        /// </summary>
        /// <param name="backgroundColor">背景颜色</param>
        public int SetBackgroundColor(string backgroundColor)
        {
            // The color string reaches the native background color function through the shared
            // string path.
            return SetZoneOrColorOrContent(backgroundColor, NAnalogClock_setBackgroundColor);
        }
    }
}
