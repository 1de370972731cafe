/*
 * Previews GIF content through the inherited picture widget, reporting the PICTURE preview type
 * and never applying an in-animation.
 */
using Brireria.Core.Program.Model.Data;
using System;

namespace Brireria.UI.Program.qt.widgets
{
    class GifWidgetPreview : PictureWidgetPreview
    {
        #region Constructor

        public GifWidgetPreview(IntPtr containerId, WidgetData widgetData, bool isCreate = true) : base(containerId, widgetData, isCreate)
        {

        }

        #endregion

        #region Override

        /// <summary>
        /// Returns false whatever animation data is passed, replacing the picture widget's answer
        /// of true.
        /// </summary>
        protected override bool HasInAnimation(Core.Program.Models.JsonModel.InAnimation widgetDataInAnimation)
        {
            return false;
        }


        protected override string GetWidgetPreviewType(WidgetData widgetData)
        {
            return "PICTURE";
        }


        #endregion
    }
}
