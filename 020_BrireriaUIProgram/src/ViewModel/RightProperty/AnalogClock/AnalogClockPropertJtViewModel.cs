/*
 * Property panel for the JT analog clock widget: dial style, second hand, time zone and background
 * colour. Each change is written to the widget's metadata, pushed to the live preview and then
 * saved. OnSetWidgetData detaches both change handlers, loads the view state from the widget's
 * metadata through InitViewData, then reattaches them, so loading does not trigger preview updates
 * or saves. ModelPropertyChanged dispatches on the property name, while
 * SelectWidgetPropertyChanged saves on any change of the widget itself.
 */
using Brireria.Base.Log;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Models.JsonModel.AnalogClockMedia;
using Brireria.UI.Program.qt;
using Brireria.UI.Program.qt.widgets;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;

namespace Brireria.UI.Program.ViewModel.RightProperty.AnalogClock
{
    public class AnalogClockPropertJtViewModel : AnalogClockPropertBaseViewModel
    {
        private ObservableCollection<MemberValue> _dialStyleList;
        private MemberValue _selectedDialStyle;
        private bool _secondHandIsEnable;
        /// <summary>
        /// Stays transparent when the widget's colour string cannot be converted to a brush.
        /// </summary>
        private SolidColorBrush _backgroundColor = new SolidColorBrush(Colors.Transparent);

        public AnalogClockPropertJtViewModel()
        {
            IsJt = true;

            _dialStyleList = MemberValue.GetDialStyleList();

            // The first dial style is both the starting value and the fallback in
            // UpdateSelectedDialStyle; both index [0], so the list must not be empty.
            _selectedDialStyle = _dialStyleList[0];

            // Subscribed here once; OnSetWidgetData removes and re-adds the handler, so it stays
            // attached a single time.
            PropertyChanged += ModelPropertyChanged;
        }

        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Without a selected widget or its preview, a change is neither applied nor saved.
                if (SelectWidget == null)
                {
                    return;
                }

                AnalogClockWidgetPreview preview = PreviewManager.Instance.GetWidgetPreview(SelectWidget.Uuid.ToString()) as AnalogClockWidgetPreview;
                if (preview == null)
                {
                    return;
                }

                // Property names without a case still fall through to SaveWidgetData; only the two
                // selection properties return early.
                switch (e.PropertyName)
                {
                    case nameof(SelectedTimeZone):
                        UpdateTimeZone(preview);
                        break;
                    case nameof(BackgroundColor):
                        // The colour is stored as the brush's string form, and the preview is
                        // given that stored string.
                        SelectWidget.BackgroundColor = BackgroundColor.ToString();
                        preview.SetBackgroundColor(SelectWidget.BackgroundColor);
                        break;
                    case nameof(SelectedDialStyle):
                        {
                            // The dial style sets the background drawable. The hand images are
                            // rebuilt from the current hand drawables, each joined to
                            // BackgroundImgPath with a backslash, so the preview reloads the hands
                            // together with the face.
                            AnalogClockInfo.Background.Drawable = SelectedDialStyle.Svalue;
                            preview.SetBackgroundImage(Brireria.Core.Program.Models.JsonModel.AnalogClockMedia.AnalogClock.BackgroundImgPath + "\\" + AnalogClockInfo.Background.Drawable);
                            var analogClockImgPath = new AnalogClockHandImage();
                            analogClockImgPath.HourHandImg = Brireria.Core.Program.Models.JsonModel.AnalogClockMedia.AnalogClock.BackgroundImgPath + "\\" + AnalogClockInfo.HourHand.Drawable;
                            analogClockImgPath.MinuteHandImg = Brireria.Core.Program.Models.JsonModel.AnalogClockMedia.AnalogClock.BackgroundImgPath + "\\" + AnalogClockInfo.MinuteHand.Drawable;
                            analogClockImgPath.SecondHandImg = Brireria.Core.Program.Models.JsonModel.AnalogClockMedia.AnalogClock.BackgroundImgPath + "\\" + AnalogClockInfo.SecondHand.Drawable;
                            preview.SetClockHandImage(analogClockImgPath);
                        }
                        break;
                    case nameof(SecondHandIsEnable):
                        AnalogClockInfo.SecondHand.IsEnable = SecondHandIsEnable;
                        preview.SetSecondsEnable(SecondHandIsEnable);
                        break;
                    case nameof(SelectWidget):
                    // Changing the selected widget or container returns before saving, so
                    // switching widgets writes nothing.
                    case nameof(SelectWidgetContainer):
                        return;
                }

                SaveWidgetData();
            }
            catch (System.Exception ex)
            {
                NLogHelper.LogError("AnalogClockPropertJtViewModel ModelPropertyChanged", ex);
            }
        }

        private void SelectWidgetPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (SelectWidget == null)
            {
                return;
            }

            SaveWidgetData();
        }

        protected override void OnSetWidgetData(WidgetData widgetData)
        {
            if (widgetData == null)
            {
                return;
            }

            // Unsubscribing first keeps InitViewData's property assignments from running
            // ModelPropertyChanged, which would update the preview and save while loading.
            // Removing before adding also avoids a double subscription when the same widget is set
            // again.
            widgetData.PropertyChanged -= SelectWidgetPropertyChanged;
            PropertyChanged -= ModelPropertyChanged;

            // The display name is the localized clock text followed by the widget's index.
            WidgetOrderName = ResourceDictionaryManager.GetResource("AnalogClock_Text") + GetWidgetIndex();

            InitViewData();

            widgetData.PropertyChanged += SelectWidgetPropertyChanged;
            PropertyChanged += ModelPropertyChanged;
        }

        public ObservableCollection<MemberValue> DialStyleList
        {
            get
            {
                return _dialStyleList;
            }
            set
            {
                SetProperty(ref _dialStyleList, value);
            }
        }

        public MemberValue SelectedDialStyle
        {
            get
            {
                return _selectedDialStyle;
            }
            set
            {
                SetProperty(ref _selectedDialStyle, value);
            }
        }

        private MemberValue UpdateSelectedDialStyle(string dialStyle)
        {
            // An unknown or null drawable falls back to the first dial style.
            var item = DialStyleList.FirstOrDefault(x => x.Svalue == dialStyle);
            if (item != null)
            {
                return item;
            }

            return DialStyleList[0];
        }

        public bool SecondHandIsEnable
        {
            get
            {
                return _secondHandIsEnable;
            }
            set
            {
                SetProperty(ref _secondHandIsEnable, value);
            }
        }

        public SolidColorBrush BackgroundColor
        {
            get
            {
                return _backgroundColor;
            }
            set
            {
                SetProperty(ref _backgroundColor, value);
            }
        }

        private void InitViewData()
        {
            if (SelectWidget == null || SelectWidget.Metadata == null)
            {
                return;
            }

            // Metadata may already be the typed clock object or something whose ToString gives its
            // JSON. A deserialized result replaces Metadata, so later loads take the cast path; if
            // both fail, AnalogClockInfo is left as it was.
            var metaDataConvert = SelectWidget.Metadata as Brireria.Core.Program.Models.JsonModel.AnalogClockMedia.AnalogClock;
            if (metaDataConvert != null)
            {
                AnalogClockInfo = metaDataConvert;
            }
            else
            {
                var deserialize = iJsonConvert.DeserializeObject<Brireria.Core.Program.Models.JsonModel.AnalogClockMedia.AnalogClock>(SelectWidget.Metadata.ToString());
                if (deserialize != null)
                {
                    AnalogClockInfo = deserialize;
                    SelectWidget.Metadata = deserialize;
                }
            }

            SelectedTimeZone = InitTimeZone(AnalogClockInfo.TimeZone);

            // A null IsEnable is shown as off.
            SecondHandIsEnable = AnalogClockInfo.SecondHand.IsEnable ?? false;

            // If conversion fails, BackgroundColor keeps its previous brush.
            if (ConvertStringToSolidColorBrush(SelectWidget.BackgroundColor, out SolidColorBrush colorBrush))
            {
                BackgroundColor = colorBrush;
            }

            SelectedDialStyle = UpdateSelectedDialStyle(AnalogClockInfo.Background.Drawable);
        }
    }
}
