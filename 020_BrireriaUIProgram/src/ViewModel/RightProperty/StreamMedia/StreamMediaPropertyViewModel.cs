/*
 * Property panel for a stream-media widget that exposes the stream URL and keeps it in the
 * widget's metadata. On selection it reads SteamMediaData from the metadata, parsing it from text
 * when needed. One handler then listens to both the widget and the stream item: URL changes update
 * the bound Url and trigger the program check, and duration changes reach the preview. Writing Url
 * goes the other way, into the metadata's item.
 */
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.UI.Program.qt;
using Brireria.UI.Program.qt.widgets;

namespace Brireria.UI.Program.ViewModel.RightProperty.StreamMedia
{
    public class StreamMediaPropertyViewModel : WidgetPropertyBaseViewModel
    {
        private SteamMediaData _steamMediaData;

        protected override void OnSetWidgetData(WidgetData value)
        {
            if (value != null)
            {
                // The handler is detached while InitViewData runs and reattached afterwards, so
                // changes raised during loading, such as replacing the metadata, are not handled
                // as edits.
                value.PropertyChanged -= ModelPropertyChanged;
                WidgetOrderName = string.Format(ResourceDictionaryManager.GetResource("Program_StreamMedia"),
                    value.ZOrder);
                InitViewData();
                value.PropertyChanged += ModelPropertyChanged;
            }
        }

        private void InitViewData()
        {
            if (SelectWidget == null || SelectWidget.Metadata == null)
            {
                return;
            }

            if (SelectWidget.Metadata is SteamMediaData data)
            {
                SteamMediaData = data;
            }
            else
            {
                // A failed parse leaves SteamMediaData null and the metadata untouched.
                var saveData =
                    iJsonConvert
                        .DeserializeObject<SteamMediaData>(SelectWidget.Metadata.ToString());
                SteamMediaData = saveData;
                if (saveData != null)
                {
                    SelectWidget.Metadata = saveData;
                }
            }

            // If metadata was neither SteamMediaData nor parsable, SteamMediaData is null and no
            // handler is attached.
            if (SteamMediaData != null)
            {
                SteamMediaData.ModelData.PropertyChanged -= ModelPropertyChanged;
                SteamMediaData.ModelData.PropertyChanged += ModelPropertyChanged;
            }

            var widgetMetadata = SelectWidget?.Metadata as SteamMediaData;
            Url = widgetMetadata != null ? widgetMetadata.ModelData.Url : "";
        }

        private void ModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            bool isChangeUrl = false;
            // Handles events from both the stream item (Url) and the widget (duration). Every
            // event is saved, and the program check follows only a Url change.
            switch (e.PropertyName)
            {
                case "Url":
                    Url = ((SteamMediaData.SteamMediaItem)sender).Url;
                    isChangeUrl = true;
                    break;
                case "duration" :
                    StreamMediaWidgetPreview video =(StreamMediaWidgetPreview)PreviewManager.Instance.GetWidgetPreview(SelectWidget.Uuid.ToString());
                    video?.SetWidgetDuration(SelectWidget.Duration);
                    break;
            }

            SaveWidgetData();
            if (isChangeUrl)
            {
                ProgramCheckAction?.Invoke();
            }
        }

        public SteamMediaData SteamMediaData
        {
            get { return _steamMediaData; }
            set { SetProperty(ref _steamMediaData, value); }
        }

        private string _url = "";

        public string Url
        {
            get { return _url; }
            set
            {
                SetProperty(ref _url, value);
                // Only metadata of type SteamMediaData receives the value. A null Url is stored as
                // an empty string, and IsLoadingInfo is left true afterwards.
                if (SelectWidget?.Metadata is SteamMediaData)
                {
                    var item = (SteamMediaData)SelectWidget?.Metadata;
                    if (item == null) return;
                    item.IsLoadingInfo = false;
                    item.ModelData.Url = Url ?? "";
                    item.IsLoadingInfo = true;
                }
            }
        }
    }
}
