using Brireria.Core.Program.Model.Data;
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

        public TextWidgetPreview(IntPtr containerId, WidgetData widgetData, bool isCreate = true) : base(containerId, widgetData, isCreate)
        {
        }

        protected override int GetWidgetType()
        {
            return (int)Core.Program.Models.Enums.WidgetTypeEnum.Text;
        }

        public int setSource(string source)
        {
            return ConvertJsonAndExecute<string, int>(source, NText_setSource);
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
