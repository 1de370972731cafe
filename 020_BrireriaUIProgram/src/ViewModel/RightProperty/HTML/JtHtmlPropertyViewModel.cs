/*
 * Jt variant of the HTML property panel. It replaces the base class's data hook: it strips CRLF
 * pairs from the data source and subscribes its own handler. That handler saves on any change and
 * runs the program check only when the data source changes.
 */
using Brireria.Core.Program.Model.Data;
using System;
using Brireria.Base.Utils.Helper;

namespace Brireria.UI.Program.ViewModel.RightProperty.HTML
{
    public class JtHtmlPropertyViewModel : HtmlPropertyViewModel
    {
        public JtHtmlPropertyViewModel()
        {
            IsJt = true;
        }

        protected override void OnSetWidgetData(WidgetData value)
        {
            if (value == null) return;
            if (SelectWidget != null)
            {
                // Unlike the base class, this replaces CRLF pairs without first checking for them,
                // which leaves a data source without them unchanged.
                SelectWidget.DataSource = SelectWidget.DataSource.Replace("\r\n", "");
            }

            value.PropertyChanged -= SelectWidgetPropertyChanged;
            value.PropertyChanged += SelectWidgetPropertyChanged;
            WidgetOrderName = string.Format(ResourceDictionaryManager.GetResource("Program_Html"), value.ZOrder);
        }

        private void SelectWidgetPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var isCheck = false;
            if (e.PropertyName == "DataSource")
            {
                isCheck = true;
            }

            // The program check runs after SaveWidgetData, so it works on the saved data source.
            SaveWidgetData();
            if (isCheck)
            {
                ProgramCheckAction?.Invoke();
            }
        }
    }
}
