/*
 * Property panel for a non-Jt video widget. The base class handles volume; this class adds
 * handling of changes on the widget itself and sets the panel title.
 */
using System.ComponentModel;

using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.UI.Program.View;

namespace Brireria.UI.Program.ViewModel.RightProperty.Video
{
    public class CommonVideoPropertyViewModel : VideoPropertyBaseViewModel
    {
        public CommonVideoPropertyViewModel()
        {
            IsJt = false;
        }

        /// <summary>
        /// Forwards a Duration change to the preview (0 when there is no widget) and saves after
        /// any widget property change, RepeatCount included.
        /// </summary>
        private void SelectWidgetPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            var preview = qt.PreviewManager.Instance.GetWidgetPreview(SelectWidget?.Uuid.ToString());

            switch (e.PropertyName)
            {
                case nameof(SelectWidget.Duration):
                    preview?.SetWidgetDuration(SelectWidget?.Duration ?? 0);
                    break;
                case nameof(SelectWidget.RepeatCount):
                    break;
                default:
                    break;
            }
            SaveWidgetData();
        }

        /// <summary>
        /// Runs the base load first, then reattaches the widget handler with -= before +=, so
        /// reselecting the same widget does not double it. The title is the 'Program_video'
        /// resource formatted with the widget's ZOrder.
        /// </summary>
        protected override void OnSetWidgetData(WidgetData value)
        {
            if (value == null)
                return;
            base.OnSetWidgetData(value);
            value.PropertyChanged -= SelectWidgetPropertyChanged;
            value.PropertyChanged += SelectWidgetPropertyChanged;
            WidgetOrderName = string.Format(ResourceDictionaryManager.GetResource("Program_video"), value.ZOrder);
        }
    }
}
