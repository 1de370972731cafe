/*
 * Property panel view model for an HTML widget. When data is assigned, it strips CRLF pairs from
 * the selected widget's data source and subscribes to property changes. A duration change updates
 * the live preview, and every change is saved. A data source change also runs the program check
 * callback after the save.
 */
using Brireria.Base.Utils.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Program.qt;
using Brireria.UI.Program.qt.widgets;
using System;
using System.ComponentModel;
using System.Timers;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.UI.Program.View;
using Brireria.Base.Uitls;

namespace Brireria.UI.Program.ViewModel.RightProperty.HTML
{
    public class HtmlPropertyViewModel : WidgetPropertyBaseViewModel
    {
        protected override void OnSetWidgetData(WidgetData value)
        {
            if (value == null)
            {
                return;
            }

            // The cleanup reads SelectWidget rather than the value argument, so it relies on
            // SelectWidget being set before this override runs.
            if (SelectWidget.DataSource.Contains("\r\n"))
            {
                SelectWidget.DataSource = SelectWidget.DataSource.Replace("\r\n", "");
            }
            // The remove-then-add pair keeps one handler per data object when the same data is set
            // again.
            value.PropertyChanged -= WidgetModel_PropertyChanged;
            value.PropertyChanged += WidgetModel_PropertyChanged;

            WidgetOrderName = string.Format(ResourceDictionaryManager.GetResource("Program_Html"), value.ZOrder);
        }

        private void WidgetModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (SelectWidget == null) return;
            // The preview is null when no preview with this Uuid exists or when it is not an
            // HtmlWidgetPreview, and the ?. calls then skip it.
            HtmlWidgetPreview htmlPreviewWidget = null;
            if (SelectWidget != null)
            {
                htmlPreviewWidget = PreviewManager.Instance.GetWidgetPreview(SelectWidget.Uuid.ToString()) as HtmlWidgetPreview;
            }
            var isCheck = false;
            switch (e.PropertyName)
            {
                case "duration":
                    htmlPreviewWidget?.SetWidgetDuration(SelectWidget.Duration);
                    break;
                case "DataSource":
                    isCheck = true;
                    break;
            }
            // The check is deferred until after SaveWidgetData, so the callback sees the saved
            // data source.
            SaveWidgetData();
            if (isCheck)
            {
                ProgramCheckAction?.Invoke();
            }
        }
    }
}
