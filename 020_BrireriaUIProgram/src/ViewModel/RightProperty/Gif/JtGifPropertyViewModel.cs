/*
 * Property panel view model for the Jt GIF widget. It sets IsJt and, unlike the non-Jt panel, only
 * saves on any change of the assigned widget's data, with no preview updates.
 */
using Brireria.Core.Program.Model.Data;
using System.ComponentModel;
using Brireria.Base.Utils.Helper;

namespace Brireria.UI.Program.ViewModel.RightProperty.Gif
{
    public class JtGifPropertyViewModel : GifPropertyBaseViewModel
    {
        public JtGifPropertyViewModel()
        {
            IsJt = true;
        }

        private void SelectWidgetPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            SaveWidgetData();
        }

        protected override void OnSetWidgetData(WidgetData value)
        {
            if (value == null) return;


            // Unsubscribing first keeps a reassigned data object from being subscribed twice.
            value.PropertyChanged -= SelectWidgetPropertyChanged;
            value.PropertyChanged += SelectWidgetPropertyChanged;
            WidgetOrderName = string.Format(ResourceDictionaryManager.GetResource("Program_gif"), value.ZOrder);
        }
    }
}
