/*
 * Wraps the native single-image preview widget and reports the Picture widget type. It forwards
 * source, scale-keeping, effect and scroll settings to the NImage exports, and each setter returns
 * the native result. The GIF preview derives from it and changes only its in-animation answer and
 * preview type.
 */
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel;
using System;
using System.Runtime.InteropServices;

namespace Brireria.UI.Program.qt.widgets
{
    internal class PictureWidgetPreview : WidgetPreviewBase
    {
        #region Dll methods

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NImage_setSource(IntPtr widgetId, IntPtr source);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NImage_setKeepOriginalScale(IntPtr widgetId, bool originalScale);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NImage_setEffectType(IntPtr widgetId, int effectType);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NImage_setEffectDuration(IntPtr widgetId, int duration);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NImage_setScrollSpeed(IntPtr widgetId, int speed);

        [DllImport("apppreviewcore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NImage_setScrollDirection(IntPtr widgetId, int direction);

        #endregion

         
        #region Constructor

        public PictureWidgetPreview(IntPtr containerId, WidgetData widgetData, bool isCreate = true) : base(containerId, widgetData, isCreate)
        {

        }

        #endregion

        #region Overrides

        protected override bool HasInAnimation(InAnimation widgetDataInAnimation)
        {
            // Always reports an in-animation, ignoring the argument even when it is null.
            return true;
        }


        protected override int GetWidgetType()
        {
            return (int)Core.Program.Models.Enums.WidgetTypeEnum.Picture;
        }

        #endregion

        public int SetWidgetSource(string source)
        {
            // Uses the two-argument ConvertJsonAndExecute overload with no widget id, while the
            // other setters here pass WidgetId directly. The source string goes through the JSON
            // helper rather than the string helper.
            return ConvertJsonAndExecute<string, int>(source, NImage_setSource);
        }
        public int SetWidgetKeepOriginalScale(bool originalScale)
        {
            return  NImage_setKeepOriginalScale(WidgetId, originalScale);
        }
        public int SetWidgetEffectType(int effectType)
        {
            return NImage_setEffectType(WidgetId, effectType);
        }
        public int SetWidgetEffectDuration(Int64 duration)
        {
            // The 64-bit duration is narrowed with a cast, which in the default unchecked context
            // wraps values beyond int range: 3,000,000,000 arrives as -1,294,967,296.
            return NImage_setEffectDuration(WidgetId, (int)duration);
        }
        public int SetWidgetScrollSpeed(int speed)
        {
            return NImage_setScrollSpeed(WidgetId, speed);
        }
        public int SetWidgetScrollDirection(int direction)
        {
            return NImage_setScrollDirection(WidgetId, direction);
        }
    }
}
