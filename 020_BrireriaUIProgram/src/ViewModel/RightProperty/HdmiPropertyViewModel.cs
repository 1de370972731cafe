/*
 * Keeps the HDMI property panel in step with the selected widget. When widget data is set, it
 * subscribes to that widget's property changes and builds the panel title from the widget's
 * ZOrder. Each later change saves the widget data and, for Duration, updates the HDMI preview.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.UI.Program.qt;
using Brireria.UI.Program.qt.widgets;
using Brireria.UI.Program.ViewModel;
using System.ComponentModel;
using System.Windows;

namespace Brireria.UI.Program.ViewModel.RightProperty
{
    public class HdmiPropertyViewModel : WidgetPropertyBaseViewModel
    {
        protected override void OnSetWidgetData(WidgetData value)
        {
            if (value == null)
            {
                return;
            }

            // Removing the handler before adding it keeps a single subscription when the same
            // widget is set more than once.
            value.PropertyChanged -= SelectWidgetPropertyChanged;
            value.PropertyChanged += SelectWidgetPropertyChanged;

            WidgetOrderName = string.Format(ResourceDictionaryManager.GetResource("Program_HDMIIN"), value.ZOrder);
        }


        /// <summary>
        /// Works on SelectWidget rather than on the sender; every property change is saved, and
        /// only a Duration change also reaches the preview, and only when that preview is an
        /// HdmiWidgetPreview.
        /// </summary>
        private void SelectWidgetPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (SelectWidget == null)
            {
                return;
            }


            HdmiWidgetPreview hdmiWidgetPreview = null;
            if (SelectWidget != null)
            {
                var widgetPreview = PreviewManager.Instance.GetWidgetPreview(SelectWidget.Uuid.ToString());
                if (widgetPreview is HdmiWidgetPreview hdmiPreview)
                {
                    hdmiWidgetPreview = hdmiPreview;
                }
            }
            switch (e.PropertyName)
            {
                case nameof(WidgetData.Duration):
                    hdmiWidgetPreview?.SetWidgetDuration((int)SelectWidget.Duration);
                    break;
            }

            SaveWidgetData();
        }
    }

}
