/*
 * Shared base for video property panels. It loads the widget's volume from its VideoMediaData
 * metadata, writes volume edits back, and opens the replace-media dialog. OnSetWidgetData must
 * detach ModelPropertyChanged while it sets VideoVolume, or the load itself would write back and
 * save.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;

using Microsoft.Practices.Composite.Presentation.Commands;

using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.UI.Program.View;
using Brireria.UI.Program.ViewModel.RightProperty.Common;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models;

namespace Brireria.UI.Program.ViewModel.RightProperty.Video
{
    public abstract class VideoPropertyBaseViewModel : WidgetPropertyBaseViewModel
    {
        protected VideoPropertyBaseViewModel()
        {
            // The replace command can always execute; the handler ignores the call when no widget
            // is selected.
            ReplaceBtnCommand = new DelegateCommand<object>(OnReplaceBtnCommand, (arg) => { return true; });
        }

        private int _videoVolume;
        public int VideoVolume
        {
            get { return _videoVolume; }
            set
            {
                SetProperty(ref _videoVolume, value);
            }
        }
        /// <summary>
        /// A volume edit updates the metadata object and reassigns it to Metadata; with no widget
        /// or no VideoMediaData nothing is saved. SelectWidget and SelectWidgetContainer return
        /// without saving, and any other property saves.
        /// </summary>
        private void ModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(VideoVolume):
                    if (SelectWidget == null)
                        return;
                    VideoMediaData videoMediaData = SelectWidget.GetMetadata<VideoMediaData>();
                    if (videoMediaData == null)
                        return;
                    videoMediaData.Volume = VideoVolume;
                    SelectWidget.Metadata = videoMediaData!;
                    break;
                case nameof(SelectWidget):
                    return;
                case nameof(SelectWidgetContainer):
                    return;
                default:
                    break;
            }
            SaveWidgetData();
        }
        public ICommand ReplaceBtnCommand { set; get; }
        public void OnReplaceBtnCommand(Object obj)
        {
            if (this.SelectWidget == null)
                return;
            // Opens a modal replace dialog for video media, bound to the selected widget.
            ReplaceWindow replaceWindow = new ReplaceWindow(MediaTypeEnum.VIDEO, SelectWidget);
            replaceWindow.ShowDialog();
        }
        protected override void OnSetWidgetData(WidgetData widgetData)
        {
            if (widgetData == null)
                return;
            PropertyChanged -= ModelPropertyChanged;
            VideoMediaData videoMediaData = widgetData.GetMetadata<VideoMediaData>();
            // Without video metadata the volume shows 100.
            VideoVolume = videoMediaData?.Volume ?? 100;
            PropertyChanged += ModelPropertyChanged;
        }
    }
}
