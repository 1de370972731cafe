/*
 * Variant of the stream-media panel that marks itself with IsJt and loads the URL from the
 * widget's metadata. It does not subscribe to the widget's own change events. Only changes on the
 * stream item are watched; each is saved, and a Url change is followed by the program check.
 */
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;
namespace Brireria.UI.Program.ViewModel.RightProperty.StreamMedia
{
    public class JtStreamMediaPropertyViewModel : StreamMediaPropertyViewModel
    {
        public JtStreamMediaPropertyViewModel()
        {
            IsJt = true;
        }

        protected override void OnSetWidgetData(WidgetData value)
        {
            if (value != null)
            {
                WidgetOrderName = string.Format(ResourceDictionaryManager.GetResource("Program_StreamMedia"),
                    value.ZOrder);
                initValue();
            }
        }
        
        private void initValue()
        {
            if (SelectWidget == null || SelectWidget.Metadata == null)
            {
                return;
            }

            // Metadata is either already a SteamMediaData or text that is parsed into one. A
            // parsed result replaces the metadata, so later reads skip parsing. If parsing yields
            // null, Url is cleared and no handler is attached.
            if (SelectWidget.Metadata is Core.Program.Models.JsonModel.SteamMediaData data)
            {
                SteamMediaData = data;
            }
            else
            {
                var saveData =
                    iJsonConvert
                        .DeserializeObject<Core.Program.Models.JsonModel.SteamMediaData>(
                            SelectWidget.Metadata.ToString());
                if (saveData == null)
                {
                    Url = "";
                    return;
                }

                SteamMediaData = saveData;
                SelectWidget.Metadata = saveData;
            }

            SteamMediaData.ModelData.PropertyChanged -= ModelPropertyChanged;
            SteamMediaData.ModelData.PropertyChanged += ModelPropertyChanged;

            var widgetMetadata = SelectWidget?.Metadata as Core.Program.Models.JsonModel.SteamMediaData;
            Url = widgetMetadata != null ? widgetMetadata.ModelData.Url : "";
        }
        /// <summary>
        /// Saves on any item change; the program check runs only after a Url change, and only after
        /// the save.
        /// </summary>
        private void ModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            bool isChangeUrl = false;
            if(e.PropertyName== "Url")
            {
                if (sender is Core.Program.Models.JsonModel.SteamMediaData.SteamMediaItem data)
                {
                    Url = data.Url;
                }

                isChangeUrl = true;
            }

            SaveWidgetData();
            if (isChangeUrl)
            {
                ProgramCheckAction?.Invoke();
            }
        }
    }
}
