/*
 * Property panel for a picture widget with IsJt set. It saves the widget whenever one of the
 * widget's properties changes, and whenever a view-model property other than SelectWidget or
 * SelectWidgetContainer changes. OnSetWidgetData removes the widget handler before adding it, so
 * repeated calls for the same widget do not subscribe twice. A null widget is ignored.
 */
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;
using System.ComponentModel;

namespace Brireria.UI.Program.ViewModel.RightProperty.Image
{
    internal class JtImagePropertyViewModel : ImagePropertyBaseViewModel
    {
        public JtImagePropertyViewModel()
        {
            IsJt = true;
            PropertyChanged += ModelPropertyChanged;
        }

        private void SelectWidgetPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SaveWidgetData();
        }

        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(SelectWidget):
                case nameof(SelectWidgetContainer):
                    return;
            }
            SaveWidgetData();
        }
        protected override void OnSetWidgetData(WidgetData value)
        {
            if (value == null)
            {
                return;
            }
            value.PropertyChanged -= SelectWidgetPropertyChanged;
            value.PropertyChanged += SelectWidgetPropertyChanged;
            WidgetOrderName = string.Format(ResourceDictionaryManager.GetResource("Program_Picture"), value.ZOrder);
        }
    }
}
