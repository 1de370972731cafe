using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using System;
using System.Runtime.InteropServices;

namespace Brireria.UI.Program.qt.widgets
{
    /// <summary>
    /// Rich text preview; the content is the rich text html handed to the native engine.
    /// </summary>
    public class TextWidgetPreview : WidgetPreviewBase
    {
        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NText_setSource(IntPtr widgetId, IntPtr source);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NText_setBackgroundColor(IntPtr widgetId, IntPtr value);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NText_setVerticalOffset(IntPtr widgetId, int value);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NText_setDisplayType(IntPtr widgetId, int value);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NText_setPageSwitchTime(IntPtr widgetId, int value);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NText_setPageSwitchAnimationType(IntPtr widgetId, int value);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NText_setPageSwitchAnimationTime(IntPtr widgetId, int value);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NText_setScrollSpeed(IntPtr widgetId, int value);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NText_setScrollSpeedByPixel(IntPtr widgetId, int value);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NText_setScrollDirection(IntPtr widgetId, int value);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NText_setScrollIsEndToEnd(IntPtr widgetId, bool value);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NText_setTextJagged(IntPtr widgetId, bool value);

        public TextWidgetPreview(IntPtr containerId, WidgetData widgetData, bool isCreate = true) : base(containerId, widgetData, isCreate)
        {
        }

        protected override int GetWidgetType()
        {
            return (int)Core.Program.Models.Enums.WidgetTypeEnum.Text;
        }

        /// <summary>
        /// The rich text content goes to the engine as JSON.
        /// </summary>
        public int setSource(object source)
        {
            return ConvertJsonAndExecute<object, int>(source, NText_setSource);
        }

        public int setBackgroundColor(string color)
        {
            return ConvertJsonAndExecute<string, int>(color, NText_setBackgroundColor);
        }

        public int setVerticalOffset(double offset)
        {
            return NText_setVerticalOffset(WidgetId, (int)offset);
        }

        public int setDisplayType(SwitchingType type)
        {
            return NText_setDisplayType(WidgetId, (int)type);
        }

        public int setPageSwitchTime(double milliseconds)
        {
            return NText_setPageSwitchTime(WidgetId, (int)milliseconds);
        }

        public int setPageSwitchAnimationType(double type)
        {
            return NText_setPageSwitchAnimationType(WidgetId, (int)type);
        }

        public int setPageSwitchAnimationTime(double milliseconds)
        {
            return NText_setPageSwitchAnimationTime(WidgetId, (int)milliseconds);
        }

        /// <summary>
        /// The speed is in pixels when speedByPixel is set, otherwise it is a speed level.
        /// </summary>
        public int setScrollSpeed(bool speedByPixel, double speed)
        {
            return speedByPixel ? NText_setScrollSpeedByPixel(WidgetId, (int)speed) : NText_setScrollSpeed(WidgetId, (int)speed);
        }

        public int setScrollDirection(MoveType moveType)
        {
            return NText_setScrollDirection(WidgetId, (int)moveType);
        }

        public int setScrollIsEndToEnd(bool isEndToEnd)
        {
            return NText_setScrollIsEndToEnd(WidgetId, isEndToEnd);
        }

        public int setTextJagged(bool antialiasing)
        {
            return NText_setTextJagged(WidgetId, antialiasing);
        }
    }

    /// <summary>
    /// Text preview of a JT (traffic) program.
    /// </summary>
    public class JtTextWidgetPreview : TextWidgetPreview
    {
        public JtTextWidgetPreview(IntPtr containerId, WidgetData widgetData, bool isCreate = true) : base(containerId, widgetData, isCreate)
        {
        }
    }

    /// <summary>
    /// Video preview in the editor: the video is shown by its thumbnail picture.
    /// </summary>
    internal class VideoThumbWidgetPreview : PictureWidgetPreview
    {
        public VideoThumbWidgetPreview(IntPtr containerId, WidgetData widgetData, bool isCreate = true) : base(containerId, widgetData, isCreate)
        {
        }
    }
}
