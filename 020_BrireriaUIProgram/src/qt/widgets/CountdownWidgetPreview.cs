/*
 * Drives a native countdown preview widget exported by apppreviewcore.dll. Private P/Invoke
 * declarations for each NCountDown_ export are wrapped by public setters that forward the
 * inherited WidgetId and a single value. These setters make no WidgetId check and discard the
 * native int results. Metadata is normalized into a Countdown model and falls back to the base
 * handling when it cannot be read.
 */
using System;
using System.Runtime.InteropServices;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel.CountdownMedia;
using Brireria.Core.Program.Models.JsonModel.RichText;

namespace Brireria.UI.Program.qt.widgets
{
    public class CountdownWidgetPreview : WidgetPreviewBase
    {
        #region 声明函数
        //设置前景色
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NCountDown_setFontColor(IntPtr id, IntPtr color);

        //设置字体大小
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NCountDown_setFontSize(IntPtr id, int size);

        //粗体
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NCountDown_setBold(IntPtr id, bool flag);

        //设置背景颜色
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NCountDown_setBackgroundColor(IntPtr id, IntPtr color);

        //设置开始数字
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NCountDown_setStartNumber(IntPtr id, int number);

        //是否最大两位数显示
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NCountDown_setMaxTwoNumber(IntPtr id, bool isTwoNumber);

        //闪烁开始数字
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NCountDown_setTwinkStartNumber(IntPtr id, int number);

        //闪烁开关
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NCountDown_setTwinkEnable(IntPtr id, bool isTwinkEnable);

        //亮持续时间
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NCountDown_setTwinkLightTime(IntPtr id, int time);

        //灭持续时间
        [DllImport("apppreviewcore.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int NCountDown_setTwinkBlackTime(IntPtr id, int time);
        #endregion

        /// <summary>
        /// isCreate defaults to true and is passed straight to the base constructor.
        /// </summary>
        public CountdownWidgetPreview(IntPtr containerId, WidgetData widgetData, bool isCreate = true)
            : base(containerId, widgetData, isCreate)
        {
        }

        protected override int GetWidgetType()
        {
            return (int)Core.Program.Models.Enums.WidgetTypeEnum.Countdown;
        }

        /// <summary>
        /// Returns the metadata unchanged when it is already a Countdown. Otherwise it deserializes
        /// the metadata's ToString text, which for a string is the string itself.
        /// </summary>
        protected override object ProcessWidgetDataMetadata(object metadata)
        {
            Countdown originModel;
            if (metadata is Countdown)
            {
                originModel = (Countdown)metadata;
            }
            else
            {
                originModel = iJsonConvert.DeserializeObject<Countdown>(metadata.ToString());
            }

            if (originModel == null)
            {
                // A null deserialization result hands the raw metadata to the base class.
                return base.ProcessWidgetDataMetadata(metadata);
            }

            return originModel;
        }

        //设置文本属性 字体 前景色 大小 粗体 格式->属性->文本样式->字体
        public void SetTextFontStyle(TextProperty textProperty)
        {
            // The text color goes through ConvertStringAndExecute, while size and bold are sent to
            // the native widget directly.
            ConvertStringAndExecute(WidgetId, textProperty.TextColor, NCountDown_setFontColor);
            NCountDown_setFontSize(WidgetId, textProperty.Font.Size);
            // Bold is on only for exactly BOLD, so BOLD_ITALIC sends false here.
            NCountDown_setBold(WidgetId, textProperty.Font.Style == Brireria.Core.Program.Models.Enums.CustomFontStyle.BOLD);
        }

        //设置背景色 属性->背景色
        public void SetBackgroundColor(string backgroundColor)
        {

            // The color string is forwarded as given, without the empty-to-transparent
            // substitution that the colorful-text widget applies.
            ConvertStringAndExecute(WidgetId, backgroundColor, NCountDown_setBackgroundColor);
        }

        //设置起始数字 属性->设置起始数字
        public void SetStartNumber(int startNumber)
        {

            NCountDown_setStartNumber(WidgetId, startNumber);
        }

        //设置最大两位数倒计时:默认多选框是打上钩的 属性->最大两位数显示
        public void SetMaxTwoNumber(bool isTwoNumber)
        {

            NCountDown_setMaxTwoNumber(WidgetId, isTwoNumber);
        }

        //设置提示闪烁数字 属性->闪烁开始数字
        public void SetTwinkStartNumber(int number)
        {

            // Sets the countdown number from which the blinking starts.
            NCountDown_setTwinkStartNumber(WidgetId, number);
        }

        //设置闪烁开启:默认多选框是打上钩的 属性->闪烁
        public void SetTwinkEnable(bool enable)
        {

            NCountDown_setTwinkEnable(WidgetId, enable);
        }

        //设置闪烁亮持续时间 属性->闪烁_编辑框_亮_中文_持续时间
        public void SetTwinkLightTime(int time)
        {

            // The light and dark durations are sent by separate calls, and neither depends on the
            // blink switch being on.
            NCountDown_setTwinkLightTime(WidgetId, time);
        }

        //设置闪烁灭持续时间 属性->闪烁_编辑框_灭_中文_持续时间
        public void SetTwinkBlackTime(int time)
        {

            NCountDown_setTwinkBlackTime(WidgetId, time);
        }
    }
}
