/*
 * Edits the settings of a weather widget and keeps its live preview and stored data in step with
 * them. OnSetWidgetData loads the widget's WeatherMediaInfo metadata into MediaInfo and copies
 * parts of it into bindable properties: city, scroll mode, text colour, one-line flag and display
 * items. It attaches its handlers only after that, so loading does not start saves or preview
 * updates. Changes then come in through the PropertyChanged events of this view model, the widget,
 * MediaInfo, its Effects and its TextInfo.Font, and through the text-attribute child's callback.
 * Each handler updates MediaInfo, pushes the change to the preview that PreviewManager finds by
 * the widget's Uuid, and then saves. City suggestions come from an HTTP lookup whose callback
 * refills CityStringList on the UI dispatcher.
 */
using Config;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Win32;
using Newtonsoft.Json;
using Brireria.Base.Log;
using Brireria.Base.Network.Http;
using Brireria.Base.Network.Http.Interface;
using Brireria.Base.Uitls.Enums;
using Brireria.Base.Uitls.Models;
using Brireria.Core.Program.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Models.JsonModel.RichText;
using Brireria.Core.Program.Models.JsonModel.WeatherMedia;
using Brireria.Core.Program.Models.JsonModel.WeatherMedia.RealTimeMedia;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Program.Models;
using Brireria.UI.Program.qt;
using Brireria.UI.Program.qt.widgets;
using Brireria.UI.Program.View;
using Brireria.UI.Program.ViewModel.RightProperty.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Text;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Brireria.Base.Utils.Helper;

namespace Brireria.UI.Program.ViewModel.RightProperty.Weather
{
    public class WeatherPropertyControlViewModel : WidgetPropertyBaseViewModel
    {
        /// <summary>
        /// Backing field for MediaInfo. The setter only raises the change notification;
        /// OnSetWidgetData attaches the model's event handlers, not this setter.
        /// </summary>
        WeatherMediaInfo _realTimeMediaInfo;
        /// <summary>
        /// Cached preview that SetPreview fills in. Several handlers look the preview up again
        /// through PreviewManager rather than using this cache.
        /// </summary>
        [JsonIgnore]
        public SimpleWeatherWidgetPreview PreviewWidget { get; set; }
        public WeatherMediaInfo MediaInfo
        {
            get
            {
                return _realTimeMediaInfo;
            }
            set
            {
                _realTimeMediaInfo = value;
                RaisePropertyChanged(nameof(MediaInfo));
            }
        }

        /// <summary>
        ///  与控件绑定 用来获取ItemsControl的列表 获取指定Label
        /// </summary>
        [JsonIgnore]
        public ItemsControl DisListControl { get; set; }

        /// <summary>
        /// Assigning a new brush makes ModelPropertyChanged write its hex string into
        /// MediaInfo.TextInfo.TextColor and refresh the preview.
        /// </summary>
        SolidColorBrush _selectedBrush;
        public SolidColorBrush SelectedBrush
        {
            get
            {
                return _selectedBrush;
            }
            set
            {
                SetProperty(ref _selectedBrush, value);
            }
        }

        /// <summary>
        /// Holds a deep copy of MediaInfo.DisItems. Only assigning a whole new collection raises
        /// the DisplayItems change that writes the list back to the model, which is why the list
        /// editor replaces the collection instead of editing it in place.
        /// </summary>
        ObservableCollection<EnvironmentDataItem> _displayItems;
        public ObservableCollection<EnvironmentDataItem> DisplayItems
        {
            get
            {
                return _displayItems;
            }
            set
            {
                _displayItems = value;
                RaisePropertyChanged(nameof(DisplayItems));
            }
        }

        TerminalFontInfo _selectedFont;
        public TerminalFontInfo SelectedFont
        {
            get
            {
                return _selectedFont;
            }
            set
            {
                SetProperty(ref _selectedFont, value);
            }
        }

        /// <summary>
        /// Starts with CustomFontManager's default fonts. OnSelectFontCommand adds each new .ttf
        /// family that the user picks.
        /// </summary>
        ObservableCollection<TerminalFontInfo> _terminalFontInfoList;
        public ObservableCollection<TerminalFontInfo> TerminalFontInfoList
        {
            get
            {
                return _terminalFontInfoList;
            }
            set
            {
                SetProperty(ref _terminalFontInfoList, value);
            }
        }

        /// <summary>
        /// Each entry's Svalue is later given to Enum.Parse as a MoveType name, so each one must
        /// match a MoveType member.
        /// </summary>
        ObservableCollection<MemberValue> _scrollTypeList;
        public ObservableCollection<MemberValue> ScrollTypeList
        {
            get
            {
                return _scrollTypeList;
            }
            set
            {
                SetProperty(ref _scrollTypeList, value);
            }
        }

        /// <summary>
        /// When this changes, ModelPropertyChanged parses its Svalue into
        /// MediaInfo.Effects.MoveType and refreshes the preview.
        /// </summary>
        MemberValue _selectedScrollType;
        public MemberValue SelectedScrollType
        {
            get
            {
                return _selectedScrollType;
            }
            set
            {
                SetProperty(ref _selectedScrollType, value);
            }
        }
        /// <summary>
        /// Every non-empty change starts a new city lookup through GetCityStrListFromHrfeng. An
        /// empty string skips the lookup and the save.
        /// </summary>
        private string _cityName = "";
        public string CityName
        {
            get
            {
                return _cityName;
            }
            set
            {
                SetProperty(ref _cityName, value);
            }
        }

        /// <summary>
        /// Filled only by OnGetCityListFromhf, which clears it first, so it shows only the matches
        /// from the latest response.
        /// </summary>
        ObservableCollection<SelectedCityItem> _cityStringList = new ObservableCollection<SelectedCityItem>();
        public ObservableCollection<SelectedCityItem> CityStringList
        {
            get
            {
                return _cityStringList;
            }
            set
            {
                SetProperty(ref _cityStringList, value);
            }
        }
        /// <summary>
        /// Picking an item copies its code, source and city name into MediaInfo. Setting CityName
        /// that way also starts a fresh lookup for that name.
        /// </summary>
        private SelectedCityItem _selectedCityItem;
        public SelectedCityItem SelectedCityItem
        {
            get
            {
                return _selectedCityItem;
            }
            set
            {
                SetProperty(ref _selectedCityItem, value);
            }
        }
        /// <summary>
        /// Each instance gets a new Guid string, so two instances never share this value;
        /// GroupName2 and GroupName3 follow the same pattern.
        /// </summary>
        public string GroupName1 { get; set; } = Guid.NewGuid().ToString();
        /// <summary>
        /// IsStatic and IsScroll are set to opposite values on load. In ModelPropertyChanged each
        /// one acts only when it becomes true.
        /// </summary>
        private bool _isStatic = true;
        public bool IsStatic
        {
            get
            {
                return _isStatic;
            }
            set
            {
                SetProperty(ref _isStatic, value);
            }
        }
        public string GroupName2 { get; set; } = Guid.NewGuid().ToString();
        private bool _isScroll = false;
        public bool IsScroll
        {
            get
            {
                return _isScroll;
            }
            set
            {
                SetProperty(ref _isScroll, value);
            }
        }
        public string GroupName3 { get; set; } = Guid.NewGuid().ToString();
        /// <summary>
        /// Child view model for font, colour, stroke and shadow settings. It reports its edits
        /// through the PropertyChangedAction callback set in the constructor.
        /// </summary>
        TextAttributesBaseViewModel _textFontDataContext;
        /// <summary>
        /// True while OnSetWidgetData runs. SaveData and TextFontPropertyChangedAction return at
        /// once while it is set, so values assigned during loading are not written back.
        /// </summary>
        bool IsLoadingTextPropertyInfo { get; set; }
        public WeatherPropertyControlViewModel()
        {
            _textFontDataContext = new TextAttributesBaseViewModel();
            // Every edit made in the text-attribute panel then goes to
            // TextFontPropertyChangedAction, which pushes the whole TextInfo to the preview and
            // saves.
            _textFontDataContext.PropertyChangedAction = TextFontPropertyChangedAction;
            ScrollTypeList = new ObservableCollection<MemberValue>(new MemberValue().GetScrollType10(false));
            // If SelectWidget is not set yet, this leaves PreviewWidget null. OnSetWidgetData
            // calls SetPreview again once a widget is loaded.
            SetPreview();
            // The font file dialog opens on the Desktop at first and then on the folder of the
            // last font picked.
            _lastSelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            TerminalFontInfoList = new ObservableCollection<TerminalFontInfo>(CustomFontManager.Instance.DefaultFontInfoList);
            SelectFontCommand = new DelegateCommand<object>((e) => OnSelectFontCommand(e), (arg) => true);
        }

        /// <summary>
        /// Runs when a property of MediaInfo.TextInfo.Font changes. Size and underline changes only
        /// push the font to the cached preview. A Style change first updates the two checkbox
        /// flags.
        /// </summary>
        void MediaInfoTextInfoFont_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(CustomFont.Size))
            {
                SetFont(PreviewWidget);
            }
            else if (e.PropertyName == nameof(CustomFont.IsUnderline))
            {
                SetFont(PreviewWidget);
            }
            else if (e.PropertyName == nameof(CustomFont.Style))
            {
                // Turns the single Style value into the two checkbox flags; for example,
                // BOLD_ITALIC sets both flags to true. If MediaInfo raises changes for these
                // flags, WeatherMediaInfo_PropertyChanged rebuilds Style from them through
                // SetStyle. That gives back the same style, so the round trip settles.
                switch (MediaInfo.TextInfo.Font.Style)
                {
                    case Brireria.Core.Program.Models.Enums.CustomFontStyle.NORMAL:
                        MediaInfo.IsBoldChecked = false;
                        MediaInfo.IsItalicChecked = false;
                        break;
                    case Brireria.Core.Program.Models.Enums.CustomFontStyle.BOLD:
                        MediaInfo.IsBoldChecked = true;
                        MediaInfo.IsItalicChecked = false;
                        break;
                    case Brireria.Core.Program.Models.Enums.CustomFontStyle.ITALIC:
                        MediaInfo.IsBoldChecked = false;
                        MediaInfo.IsItalicChecked = true;
                        break;
                    case Brireria.Core.Program.Models.Enums.CustomFontStyle.BOLD_ITALIC:
                        MediaInfo.IsBoldChecked = true;
                        MediaInfo.IsItalicChecked = true;
                        break;
                }

                SetFont(PreviewWidget);
            }
        }

        /// <summary>
        /// Sends the preview a JSON FontProperty made from selected TextInfo fields, then the whole
        /// MediaInfo for layout and effects. It does nothing if either the preview or MediaInfo is
        /// null. The antialiasing flag is sent only by SetFontAntialiasing.
        /// </summary>
        public void SetFont(SimpleWeatherWidgetPreview weatherMediaInfo)
        {
            if (weatherMediaInfo == null || MediaInfo == null)
            {
                return;
            }
            // 字体
            string jsonString = JsonConvert.SerializeObject(new FontProperty
            {
                Font = MediaInfo.TextInfo.Font,
                TextColor = MediaInfo.TextInfo.TextColor,
                LetterSpacing = MediaInfo.TextInfo.LetterSpacing,
                ShadowColor = MediaInfo.TextInfo.ShadowColor,
                ShadowDx = MediaInfo.TextInfo.ShadowDx,
                ShadowDy = MediaInfo.TextInfo.ShadowDy,
                ShadowRadius = MediaInfo.TextInfo.ShadowRadius,
                StrokeEnable =MediaInfo.TextInfo.StrokeEnable,
                StrokeWidth = MediaInfo.TextInfo.StrokeWidth,
                ShadowEnable = MediaInfo.TextInfo.ShadowEnable,
                StrokeColor = MediaInfo.TextInfo.StrokeColor,
            });
            weatherMediaInfo.SetFontStyle(jsonString);
            weatherMediaInfo.SetDisplayStyle(MediaInfo);
        }

        // 城市改变 刷新预览图片
        private void WeatherMediaInfo_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Runs for each property change of the loaded WeatherMediaInfo. The switch below
            // updates the preview, and every property name, listed or not, ends in SaveData.
            if (MediaInfo == null)
            {
                return;
            }
            // 切换更新区域编码
            switch (e.PropertyName)
            {
                // A refresh-period change also resends the city. The JSON sent holds only the city
                // code and the area attributes.
                case nameof(WeatherMediaInfo.RefreshPeriod):
                case nameof(WeatherMediaInfo.CityNewCode):
                case nameof(WeatherMediaInfo.AreaAttribute):
                    CityProperty city = new CityProperty
                    {
                         CityNewCode = MediaInfo.CityNewCode,
                         AreaAttribute = MediaInfo.AreaAttribute
                    };
                    PreviewWidget?.SetCity(JsonConvert.SerializeObject(city));
                    break;

                // A change of weather source also goes through the antialiasing path, which
                // resends the font and layout together with the sharpening flag.
                case nameof(WeatherMediaInfo.WeatherSource):
                case nameof(WeatherMediaInfo.TextAntialiasing):
                    {
                        SetFontAntialiasing(this.PreviewWidget);
                    }
                    break;

                case nameof(WeatherMediaInfo.TemperatureUnit):
                case nameof(WeatherMediaInfo.IsShowUnit):
                    {
                        // UpdateSign edits Temperature, so with no temperature text there is
                        // nothing to relabel.
                        if (MediaInfo.Temperature == null)
                        {
                            break;
                        }
                        UpdateSign();
                    }
                    break;
                // The bold and italic flags are combined into one CustomFontStyle. Writing it to
                // Font.Style can fire MediaInfoTextInfoFont_PropertyChanged, which maps the style
                // back to the same two flags.
                case nameof(WeatherMediaInfo.IsBoldChecked):
                    {
                        CustomFontStyle style = SetStyle();
                        MediaInfo.TextInfo.Font.Style = style;
                        SetFont(PreviewWidget);
                    }
                    break;
                case nameof(WeatherMediaInfo.IsItalicChecked):
                    {
                        CustomFontStyle style = SetStyle();
                        MediaInfo.TextInfo.Font.Style = style;
                        SetFont(PreviewWidget);
                    }

                    break;
                // SpeedLevel and SpeedPx each copy their own value into Effects.Speed when they
                // change. EffectsPropertyChanged instead picks between them by SpeedByPixelEnable.
                case nameof(WeatherMediaInfo.SpeedLevel):
                    {
                        MediaInfo.Effects.Speed = (float)MediaInfo.SpeedLevel;
                        PreviewWidget?.SetDisplayStyle(MediaInfo);
                    }
                    break;
                case nameof(WeatherMediaInfo.SpeedPx):
                    {
                        MediaInfo.Effects.Speed = (float)MediaInfo.SpeedPx;
                        PreviewWidget?.SetDisplayStyle(MediaInfo);
                    }
                    break;
            }

            // Returns at once while loading is in progress. Otherwise it stores MediaInfo as the
            // widget's Metadata and saves.
            SaveData(null);
        }

        /// <summary>
        /// Switches the unit mark in both temperature strings. For example, with Celsius and
        /// IsShowUnit true, "20°" becomes "20℃"; with IsShowUnit false, "20℃" becomes "20°". Both
        /// strings must be non-null or nothing changes. Any exception is caught and ignored, so a
        /// failed relabel leaves the strings as they were.
        /// </summary>
        public void UpdateSign()
        {
            try
            {
                if (MediaInfo.Temperature == null)
                {
                    return;
                }
                if (MediaInfo.CurTemperature == null)
                {
                    return;
                }
                // The target symbol depends only on the current TemperatureUnit. Only the bare "°"
                // is replaced here, and only the matching ℉ or ℃ symbol is removed in the else
                // branch.
                if (MediaInfo.IsShowUnit)
                {
                    switch (MediaInfo.TemperatureUnit)
                    {
                        case TemperatureUnit.Fahrenheit:
                            {
                                MediaInfo.Temperature = MediaInfo.Temperature.Replace("°", "℉");
                                MediaInfo.CurTemperature = MediaInfo.CurTemperature.Replace("°", "℉");

                            }
                            break;
                        case TemperatureUnit.Celsius:
                            {
                                MediaInfo.Temperature = MediaInfo.Temperature.Replace("°", "℃");
                                MediaInfo.CurTemperature = MediaInfo.CurTemperature.Replace("°", "℃");

                            }
                            break;
                    }

                }
                else
                {
                    switch (MediaInfo.TemperatureUnit)
                    {
                        case TemperatureUnit.Fahrenheit:
                            {
                                MediaInfo.Temperature = MediaInfo.Temperature.Replace("℉", "°");
                                MediaInfo.CurTemperature = MediaInfo.CurTemperature.Replace("℉", "°");
                            }
                            break;
                        case TemperatureUnit.Celsius:
                            {
                                MediaInfo.Temperature = MediaInfo.Temperature.Replace("℃", "°");
                                MediaInfo.CurTemperature = MediaInfo.CurTemperature.Replace("℃", "°");
                            }
                            break;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Does the same as SetFont and also sends MediaInfo.TextAntialiasing to the preview's
        /// SetSharpened. Like SetFont, it does nothing if the preview or MediaInfo is null.
        /// </summary>
        public void SetFontAntialiasing(SimpleWeatherWidgetPreview weatherMediaInfo)
        {
            if (weatherMediaInfo == null || MediaInfo == null)
            {
                return;
            }
            // 字体
            string jsonString = JsonConvert.SerializeObject(new FontProperty
            {
                Font = MediaInfo.TextInfo.Font,
                TextColor = MediaInfo.TextInfo.TextColor,
                LetterSpacing = MediaInfo.TextInfo.LetterSpacing,
                ShadowColor = MediaInfo.TextInfo.ShadowColor,
                ShadowDx = MediaInfo.TextInfo.ShadowDx,
                ShadowDy = MediaInfo.TextInfo.ShadowDy,
                ShadowRadius = MediaInfo.TextInfo.ShadowRadius,
                StrokeEnable = MediaInfo.TextInfo.StrokeEnable,
                StrokeWidth = MediaInfo.TextInfo.StrokeWidth,
                ShadowEnable = MediaInfo.TextInfo.ShadowEnable,
                StrokeColor = MediaInfo.TextInfo.StrokeColor,
            });
            weatherMediaInfo?.SetFontStyle(jsonString);
            weatherMediaInfo?.SetDisplayStyle(MediaInfo);
            weatherMediaInfo?.SetSharpened(MediaInfo.TextAntialiasing);
        }

        /// <summary>
        /// Maps the two checkbox flags onto the four styles: neither flag gives NORMAL, bold only
        /// gives BOLD, italic only gives ITALIC, and both give BOLD_ITALIC. It reads state and
        /// changes nothing.
        /// </summary>
        private CustomFontStyle SetStyle()
        {
            CustomFontStyle style;
            if (MediaInfo.IsItalicChecked)
            {
                if (MediaInfo.IsBoldChecked)
                {
                    style = CustomFontStyle.BOLD_ITALIC;
                }
                else
                {
                    style = CustomFontStyle.ITALIC;
                }
            }
            else
            {
                if (MediaInfo.IsBoldChecked)
                {
                    style = CustomFontStyle.BOLD;
                }
                else
                {
                    style = CustomFontStyle.NORMAL;
                }
            }
            return style;

        }

        /// <summary>
        /// Runs for any Effects change. It picks the speed source by SpeedByPixelEnable; for
        /// example, with the flag true and SpeedPx at 30, Speed becomes 30f. It then calls
        /// SaveWidgetData directly, so neither the loading flag nor the Metadata reassignment in
        /// SaveData applies here.
        /// </summary>
        private void EffectsPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (MediaInfo == null)
            {
                return;
            }
            if (MediaInfo.Effects.SpeedByPixelEnable)
            {
                MediaInfo.Effects.Speed = (float)MediaInfo.SpeedPx;
            }
            else
            {
                MediaInfo.Effects.Speed = (float)MediaInfo.SpeedLevel;
            }
            // The preview is looked up again here instead of using the cached PreviewWidget.
            GetPreview()?.SetDisplayStyle(MediaInfo);
            SaveWidgetData();
        }
        public ICommand SelectFontCommand { get; set; }
        string _lastSelectedPath;
        /// <summary>
        /// Lets the user pick a .ttf file and installs it through CustomFontManager. If no font
        /// family comes back, it shows an error and stops. A family that is not yet listed is added
        /// to TerminalFontInfoList and registered with the preview library.
        /// </summary>
        public void OnSelectFontCommand(object obj)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "(*.ttf)|*.ttf";
            openFileDialog.InitialDirectory = _lastSelectedPath;
            var result = openFileDialog.ShowDialog();
            if (result == true)
            {
                string fontFile = openFileDialog.FileName;
                // The folder is remembered before the install is tried, so the next dialog reopens
                // there even if the install fails.
                _lastSelectedPath = Path.GetDirectoryName(fontFile);
                System.Drawing.FontFamily fontFamily = CustomFontManager.AddFontToSystem(fontFile);
                if (fontFamily == null)
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("FontAddFail"), ResultType.Error);
                    return;
                }
                TerminalFontInfo fontInfo = new TerminalFontInfo()
                {
                    FontPath = fontFile,
                    FontFamilyName = fontFamily.Name
                };
                // Duplicates are found by an exact, case-sensitive match on FontFamilyName.
                // Picking a second file of a family already listed registers nothing new.
                if (!TerminalFontInfoList.ToList().Exists((r) =>
                {
                    return r.FontFamilyName.Equals(fontInfo.FontFamilyName);
                }))
                {
                    TerminalFontInfoList.Add(fontInfo);
                    RtPreviewDll.AddSystemFont(fontInfo.FontPath, fontInfo.FontFamilyName);
                }


            }
        }

        /// <summary>
        /// Caches the preview only when the lookup finds a SimpleWeatherWidgetPreview. On any other
        /// result the earlier PreviewWidget stays in place.
        /// </summary>
        private void SetPreview()
        {
            if (SelectWidget != null)
            {
                if (PreviewManager.Instance.GetWidgetPreview(SelectWidget.Uuid.ToString()) is SimpleWeatherWidgetPreview widgetPreview)
                {
                    PreviewWidget = widgetPreview;
                }
            }
        }

        /// <summary>
        /// Does the same lookup as SetPreview but returns the result, or null, without caching it.
        /// </summary>
        private SimpleWeatherWidgetPreview GetPreview()
        {
            SimpleWeatherWidgetPreview preview = null;
            if (SelectWidget != null)
            {
                if (PreviewManager.Instance.GetWidgetPreview(SelectWidget.Uuid.ToString()) is SimpleWeatherWidgetPreview widgetPreview)
                {
                    preview = widgetPreview;
                }
            }
            return preview;
        }

        /// <summary>
        /// Loads a newly selected widget into the panel. It detaches the widget and self handlers,
        /// sets the loading flag, fills MediaInfo and the bound properties, and attaches the
        /// handlers again at the end. A null widgetData returns before anything changes.
        /// </summary>
        protected override void OnSetWidgetData(WidgetData widgetData)
        {
            if (widgetData == null)
            {
                return;
            }
            widgetData.PropertyChanged -= SelectWidgetPropertyChanged;
            PropertyChanged -= ModelPropertyChanged;

            IsLoadingTextPropertyInfo = true;

            // string.Format puts the widget's ZOrder into the localized format string named
            // "Program_weather".
            WidgetOrderName = string.Format(ResourceDictionaryManager.GetResource("Program_weather"), widgetData.ZOrder);
            if (SelectWidget == null || SelectWidget.Metadata == null)
            {
                return;
            }
            // Typed metadata is used directly, so edits made through MediaInfo change the same
            // object the widget holds.
            if (SelectWidget.Metadata is WeatherMediaInfo selctModel)
            {
                MediaInfo = selctModel;
            }
            else
            {
                // Metadata that is not yet a typed object is parsed from its string form, and the
                // typed result replaces it, so later loads take the direct path. A failed parse
                // leaves MediaInfo null, so the previous widget's data is not kept.
                var temp = iJsonConvert.DeserializeObject<WeatherMediaInfo>(SelectWidget.Metadata.ToString());
                MediaInfo = temp;
                if (temp != null)
                {
                    SelectWidget.Metadata = temp;
                }
            }

            if (MediaInfo == null)
            {
                return;
            }

            // When the area has no city name, SetCodeValue runs before CityName is copied from
            // AreaAttribute.City.
            if (string.IsNullOrWhiteSpace(MediaInfo.AreaAttribute.City))
            {
                MediaInfo.SetCodeValue();
            }
            CityName = MediaInfo.AreaAttribute.City;
            // Starts a city lookup for the loaded name. Its result arrives later through the
            // response callback.
            GetCityStrListFromHrfeng();
            // With MoveType NONE, SelectedScrollType is not touched and keeps whatever it held
            // before.
            if (MediaInfo.Effects.MoveType != MoveType.NONE)
            {
                SelectedScrollType = ScrollTypeList.FirstOrDefault(x => x.Svalue == MediaInfo.Effects.MoveType.ToString());
            }

            IsShowInOneLine = MediaInfo.IsShowInOneLine;

            if (MediaInfo.DisItems == null)
            {
                // 注意如果实例化的对象为天气7日预报 请初始化IsJt
                MediaInfo.DisItems = WeatherRTdataItems.SetWeatherDefault(IsJt).ToList();
            }


            // DisplayItems is built on the UI dispatcher from a deep copy of DisItems, so editing
            // the bound list leaves the model alone until ModelPropertyChanged writes it back.
            DisplayItems = null;
            Application.Current.Dispatcher.Invoke(() =>
            {
                DisplayItems = new ObservableCollection<EnvironmentDataItem>(iJsonConvert.CopyObject<System.Collections.Generic.List<EnvironmentDataItem>>(MediaInfo.DisItems));
            });

            UpdateTextInfo();

            // ConvertHexToSolidColorBrush throws on an empty or badly formed TextColor, and
            // nothing here catches that exception.
            SelectedBrush = ConvertHexToSolidColorBrush(MediaInfo.TextInfo.TextColor);

            IsStatic = (MediaInfo.Effects.MoveType == MoveType.NONE);
            IsScroll = !IsStatic;

            // The preview is looked up only now, after SelectWidget and MediaInfo are in place.
            SetPreview();

            // 注册事件需要在之前做一些赋值完成之后 为了避免无用调用
            widgetData.PropertyChanged += SelectWidgetPropertyChanged;
            this.PropertyChanged += ModelPropertyChanged;
            if (MediaInfo != null)
            {
                // Removing each handler before adding it keeps a single subscription if the same
                // MediaInfo object is loaded twice.
                MediaInfo.Effects.PropertyChanged -= EffectsPropertyChanged;
                MediaInfo.Effects.PropertyChanged += EffectsPropertyChanged;

                MediaInfo.TextInfo.Font.PropertyChanged -= MediaInfoTextInfoFont_PropertyChanged;
                MediaInfo.TextInfo.Font.PropertyChanged += MediaInfoTextInfoFont_PropertyChanged;

                MediaInfo.PropertyChanged -= WeatherMediaInfo_PropertyChanged;
                MediaInfo.PropertyChanged += WeatherMediaInfo_PropertyChanged;
            }

            // Cleared only after the handlers are attached, so saving starts again from here on.
            IsLoadingTextPropertyInfo = false;
        }

        /// <summary>
        /// Runs for any change on the selected widget. A Duration change is sent to the preview,
        /// and every change ends in SaveWidgetData.
        /// </summary>
        private void SelectWidgetPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (SelectWidget == null || MediaInfo == null)
            {
                return;
            }
            SimpleWeatherWidgetPreview preview = null;
            if (SelectWidget != null)
            {
                if (PreviewManager.Instance.GetWidgetPreview(SelectWidget.Uuid.ToString()) is SimpleWeatherWidgetPreview widgetPreview)
                {
                    preview = widgetPreview;
                }
            }

            if (e.PropertyName == nameof(WidgetData.Duration))
            {
                // The (int) cast drops any fractional part of Duration before it is sent to the
                // preview.
                preview?.SetWidgetDuration((int)(SelectWidget.Duration));
            }

            SaveWidgetData();
        }

        /// <summary>
        /// Sends this view model's own property changes into MediaInfo and the preview. Names not
        /// listed in the switch return without saving, and listed ones end in SaveData.
        /// </summary>
        private void ModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (MediaInfo == null)
            {
                return;
            }
            SimpleWeatherWidgetPreview preview = null;
            if (SelectWidget != null)
            {
                if (PreviewManager.Instance.GetWidgetPreview(SelectWidget.Uuid.ToString()) is SimpleWeatherWidgetPreview widgetPreview)
                {
                    preview = widgetPreview;
                }
            }
            switch (e.PropertyName)
            {
                // WPF's SolidColorBrush.ToString gives "#AARRGGBB", for example "#FF336699". That
                // form goes back through ConvertHexToSolidColorBrush's eight-digit branch on the
                // next load.
                case nameof(SelectedBrush):
                    SetWidgetFontColor();
                    SetFont(preview);
                    break;
                case nameof(DisplayItems):
                    {
                        if (DisplayItems == null || MediaInfo == null)
                        {
                            return;
                        }
                        // Rebuilds the model's Regular display pattern from the current items.
                        // IsJt changes how it is built.
                        MediaInfo.SetRegular(DisplayItems.ToList(), IsJt);
                        // 处理华氏和℃转换
                        EnvironmentDataItem tmp = DisplayItems.FirstOrDefault(r => (r.Key == "$c" || r.Key == "$t") && r.IsSelected);
                        if (tmp != null && tmp.UnitStr != null)
                        {
                            // 华氏 还是摄氏度
                            MediaInfo.TemperatureUnit = (tmp.UnitStr.Contains('℉')) || (tmp.UnitStr.Contains('F')) ? TemperatureUnit.Fahrenheit : TemperatureUnit.Celsius;
                            // 是否显示常数
                            MediaInfo.IsShowUnit = (tmp.UnitStr.Contains('℉')) || (tmp.UnitStr.Contains('℃'));
                        }

                        // The model now holds these same item objects, not a copy of them.
                        MediaInfo.DisItems = DisplayItems?.ToList();
                        // Sends the new pattern, the unit name and the show or hide setting to the
                        // preview.
                        SetDisplayItems();
                    }
                    break;
                case nameof(SelectedScrollType):
                    {
                        if (SelectedScrollType != null)
                        {
                            // Enum.Parse throws if Svalue is not a MoveType name.
                            MediaInfo.Effects.MoveType = (Core.Program.Models.Enums.MoveType)Enum.Parse(typeof(Core.Program.Models.Enums.MoveType), SelectedScrollType.Svalue);
                        }
                        preview?.SetDisplayStyle(MediaInfo);
                    }
                    break;
                // Only a change to true acts here. Unchecking static mode is handled by the
                // IsScroll branch.
                case nameof(IsStatic):
                    {
                        if (IsStatic)
                        {
                            MediaInfo.Effects.MoveType = Core.Program.Models.Enums.MoveType.NONE;
                            SetFont(preview);
                        }
                    }
                    break;

                case nameof(IsScroll):
                    {
                        if (IsScroll)
                        {
                            if (SelectedScrollType == null)
                            {
                                // Uses the first scroll type by default. Assigning it raises
                                // SelectedScrollType, which runs this handler again before the
                                // line below runs. An empty ScrollTypeList would throw here.
                                SelectedScrollType = ScrollTypeList[0];
                            }
                            MediaInfo.Effects.MoveType = (Core.Program.Models.Enums.MoveType)Enum.Parse(typeof(Core.Program.Models.Enums.MoveType), ScrollTypeList.FirstOrDefault(x => x.Svalue == SelectedScrollType?.Svalue)?.Svalue);
                            SetFont(preview);
                        }
                    }
                    break;
                case nameof(CityName):
                    {
                        // An empty name sends no request and is not saved.
                        if (CityName == "")
                        {
                            return;
                        }
                        GetCityStrListFromHrfeng();
                    }
                    break;
                case nameof(SelectedCityItem):
                    {
                        if (SelectedCityItem == null)
                        {
                            return;
                        }
                        // Copies the chosen match's code, source, current app language and city
                        // name into the model. Each of these can fire
                        // WeatherMediaInfo_PropertyChanged, which resends the city to the preview.
                        MediaInfo.CityNewCode = SelectedCityItem.CityCode;
                        MediaInfo.WeatherSource = SelectedCityItem.TypeSource;
                        MediaInfo.Language = CommonAppConfig.AppCurrentLanguage.ToString();
                        // Setting CityName here raises its own change, which starts another lookup
                        // for the chosen city's name.
                        MediaInfo.AreaAttribute.City = CityName = SelectedCityItem.City;
                    }
                    break;
                case nameof(IsShowInOneLine):
                    {
                        MediaInfo.IsShowInOneLine = IsShowInOneLine;
                        SetFont(preview);
                    }
                    break;
                // Properties not listed, such as SelectedFont or CityStringList, end here without
                // saving.
                default:
                    return;
            }
            SaveData(null);
        }

        public bool IsShowInOneLine
        {
            get
            {
                return _isShowInOneLine;
            }
            set
            {
                SetProperty(ref _isShowInOneLine, value);
            }
        }

        private bool _isShowInOneLine = false;


        /// <summary>
        /// Sends the display pattern to the preview, then the temperature unit as its enum name,
        /// such as "Celsius", and then "show" or "hide" for the unit symbol.
        /// </summary>
        private void SetDisplayItems()
        {
            SimpleWeatherWidgetPreview preview = null;
            if (SelectWidget != null)
            {
                if (PreviewManager.Instance.GetWidgetPreview(SelectWidget.Uuid.ToString()) is SimpleWeatherWidgetPreview widgetPreview)
                {
                    preview = widgetPreview;
                }
            }
            if (MediaInfo == null)
            {
                return;
            }
            preview?.SetCustomContent(MediaInfo.Regular);
            preview?.SetTmpUnit(MediaInfo.TemperatureUnit.ToString());
            preview?.SetTmpSymbol(MediaInfo.IsShowUnit ? "show" : "hide");
        }

        private void SetWidgetFontColor()
        {
            if (MediaInfo == null)
            {
                return;
            }
            // Stores the brush's "#AARRGGBB" text as the model's text colour.
            MediaInfo.TextInfo.TextColor = $"{SelectedBrush}";
        }

        /// <summary>
        /// Parses "#RRGGBB" or "#AARRGGBB", with or without the '#'. For example, "#336699" gives
        /// A=255, R=51, G=102, B=153, and "80FF0000" gives A=128, R=255, G=0, B=0. It throws
        /// ArgumentException on empty input or a wrong length, and byte.Parse throws
        /// FormatException on digits that are not hex.
        /// </summary>
        public static SolidColorBrush ConvertHexToSolidColorBrush(string hexColor)
        {
            if (string.IsNullOrEmpty(hexColor))
            {
                throw new ArgumentException("输入的十六进制颜色字符串不能为空。");
            }
            if (hexColor.StartsWith("#"))
            {
                hexColor = hexColor.Substring(1);
            }
            if (hexColor.Length != 6 && hexColor.Length != 8)
            {
                throw new ArgumentException("输入的十六进制颜色字符串格式不正确，应为 #RRGGBB 或 #AARRGGBB。");
            }
            // Alpha stays fully opaque unless the eight-digit form supplies it.
            byte a = 255;
            byte r, g, b;
            if (hexColor.Length == 6)
            {
                r = byte.Parse(hexColor.Substring(0, 2), NumberStyles.HexNumber);
                g = byte.Parse(hexColor.Substring(2, 2), NumberStyles.HexNumber);
                b = byte.Parse(hexColor.Substring(4, 2), NumberStyles.HexNumber);
            }
            else
            {
                a = byte.Parse(hexColor.Substring(0, 2), NumberStyles.HexNumber);
                r = byte.Parse(hexColor.Substring(2, 2), NumberStyles.HexNumber);
                g = byte.Parse(hexColor.Substring(4, 2), NumberStyles.HexNumber);
                b = byte.Parse(hexColor.Substring(6, 2), NumberStyles.HexNumber);
            }
            return new SolidColorBrush(Color.FromArgb(a, r, g, b));
        }

        /// <summary>
        /// The command is created on first use and then reused.
        /// </summary>
        ICommand _setDisplayList;
        public System.Windows.Input.ICommand SetDisplayListCommand
        {
            get
            {
                if (_setDisplayList == null)
                {
                    _setDisplayList = new DelegateCommand<object>((e) => SetDisplayList(e));
                }
                return _setDisplayList;
            }
        }

        /// <summary>
        /// 弹出列表管理界面
        /// </summary>
        private void SetDisplayList(object obj)
        {
            // Opens the list editor on a deep copy of DisplayItems, or on null when no MediaInfo
            // is loaded. It passes IsJt so the editor matches the program type.
            EnvironMentEdit environMentEdit = new EnvironMentEdit(MediaInfo == null ? null : iJsonConvert.CopyObject<ObservableCollection<EnvironmentDataItem>>(DisplayItems), Core.Program.Models.Enums.MediaTypeEnum.SIMPLE_WEATHER, true, isJtProgram: IsJt);
            // If the editor's DataContext is not the expected view model, the dialog is never
            // shown.
            if (environMentEdit.DataContext is EnviromentDataViewModel environMentEditVM)
            {
                // 绑定Action 将Copy过的物体再改写到实体上
                environMentEditVM.SetListAction = (flag, items) =>
                {
                    // 修改list  直接改写整个集合的索引顺序 这里直接赋值整个集合
                    if (flag == 1)
                    {
                        // Only flag 1 applies the edit. The items are copied again so the editor's
                        // collection is not shared, and assigning DisplayItems makes
                        // ModelPropertyChanged update the model and the preview.
                        DisplayItems = iJsonConvert.CopyObject<ObservableCollection<EnvironmentDataItem>>(items);
                    }
                    else
                    {
                        return;
                    }
                };
            }
            else
            {
                return;
            }
            // Blocks until the editor closes. SaveData then runs whether or not the list was
            // changed.
            environMentEdit.ShowDialog();
            SaveData(null);
        }

        /// <summary>
        /// 调用和风天气api获取城市名字列表
        /// </summary>
        void GetCityStrListFromHrfeng()
        {
            var urlModel = new Core.Program.Models.JsonModel.WeatherMedia.WeatherData.UrlModel();
            // Builds the query from the typed CityName, the current app language and number=50.
            string url = urlModel.WeatherUrlModel.WeatherCityList + "?location=" + CityName + "&lang=" + CommonAppConfig.AppCurrentLanguage.ToString() + "&number=50";
            var httpClient = new NetHttpClient(new HttpClient());
            // A new client is made for each lookup. The parsed reply goes to
            // HandleNodeResponseData, not back to this method.
            httpClient.GetAsync<CityProperty.WeatherCityResponse>(url, new Dictionary<string, string>(), null, null, HandleNodeResponseData);
        }

        private void HandleNodeResponseData(HttpResponseData<CityProperty.WeatherCityResponse> result)
        {
            // A missing reply or body is logged and the current suggestion list is kept.
            if (result == null || result.Data == null)
            {
                NLogHelper.LogError("weather HandleNodeResponseData resultData == null || resultData.Data == null");
                return;
            }
            var lstCity = result.Data.CityList;
            OnGetCityListFromhf(lstCity);
        }
        /// <summary>
        /// 从和风api获取的结果转化为城市列表
        /// </summary>
        /// <param name="data"></param>
        private void OnGetCityListFromhf(List<WeatherCityMatchItem> data)
        {

            // Dispatcher.Invoke makes the changes to the bound collection on the UI thread,
            // whatever thread delivers the callback.
            Application.Current.Dispatcher.Invoke(() =>
            {
                
                CityStringList.Clear();

                var result = new WeatherCityMatchListInfo();
                result.WeatherCityMatchList = new ObservableCollection<WeatherCityMatchItem> (data) ;
                if (result != null && result.StatusCode == 0 && result.WeatherCityMatchList != null)
                {
                    foreach (var item in result.WeatherCityMatchList)
                    {
                        // Matches are deduplicated by CityCode; if two results share a code, only
                        // the first is kept.
                        var cityItem = CityStringList.FirstOrDefault(x => x.CityCode == item.CityCode);
                        if (cityItem == null)
                        {
                            // An empty or null City falls back to ParentCity. Every item is tagged
                            // with the hefeng source, which later becomes MediaInfo.WeatherSource.
                            CityStringList.Add(new SelectedCityItem
                            {
                                City = item.City == "" || item.City == null ? item.ParentCity : item.City,
                                CityString = item.CityString,
                                CityCode = item.CityCode,
                                TypeSource = (int)WeatherSourceEnum.hefeng
                            });
                        }
                    }
                }
            });
        }


        /// <summary>
        /// Lets the view start a save through SaveData. The command is created on first use.
        /// </summary>
        ICommand _dataChangedCommand;
        public ICommand DataChangedCommand
        {
            get
            {
                if (_dataChangedCommand == null)
                {
                    _dataChangedCommand = new DelegateCommand<object>((e) => SaveData(e));
                }
                return _dataChangedCommand;
            }
        }

        /// <summary>
        /// 保存成功代表修改成功
        /// </summary>
        /// <param name="obj"></param>
        private void SaveData(object obj)
        {
            // This guard stops loading in OnSetWidgetData from writing half-filled data back to
            // the widget.
            if (IsLoadingTextPropertyInfo)
            {
                return;
            }
            if (SelectWidget == null || MediaInfo == null)
            {
                return;
            }
            // Puts the typed MediaInfo back on the widget before SaveWidgetData runs, replacing
            // any string form the metadata had.
            SelectWidget.Metadata = MediaInfo;
            SaveWidgetData();
        }

        // 所有字体/边框颜色/阴影颜色属性改变
        private void TextFontPropertyChangedAction()
        {
            if (IsLoadingTextPropertyInfo)
            {
                return;
            }
            if (SelectWidget == null || MediaInfo == null)
            {
                return;
            }
            // Saves nothing when the widget has no weather preview registered.
            if (!(PreviewManager.Instance.GetWidgetPreview(SelectWidget.Uuid.ToString()) is SimpleWeatherWidgetPreview widgetPreview))
            {
                return;
            }

            // Unlike SetFont, this sends the whole TextInfo object as JSON and does not call
            // SetDisplayStyle.
            string jsonString = JsonConvert.SerializeObject(MediaInfo.TextInfo);

            widgetPreview.SetFontStyle(jsonString);

            SaveData(null);
        }

        public TextAttributesBaseViewModel TextFontDataContext
        {
            get
            {
                return _textFontDataContext;
            }
            set
            {
                SetProperty(ref _textFontDataContext, value);
            }
        }

        /// <summary>
        /// 更新Model中的文字属性信息
        /// </summary>
        private void UpdateTextInfo()
        {
            if (MediaInfo == null)
            {
                return;
            }
            // Gives the text-attribute view model MediaInfo.TextInfo to edit. Its later edits come
            // back through TextFontPropertyChangedAction.
            TextFontDataContext.TextPropertyInfo = MediaInfo.TextInfo;
        }
    }
}
