/*
 * Holds the settings and on-screen state of a real-time measurement display as a bindable view
 * model. JSON-mapped members carry text attributes, display style, layout styles, the Regular
 * template and RegularContents, while JsonIgnore members hold editor-only state such as font
 * pickers and per-measure visibility. The constructor sets default text attributes, clones them,
 * builds the default Regular template, selects a layout style and then calls ConvertStyle, so
 * SelectedStyle must already be set by then. HeightChange passes the panel height to
 * CalcRTVisible, which uses CalcRowCount and CalcFontHeight to decide which of eleven
 * RTVisibleList slots fit. SetRegular, initRegularContents and getRegularContents turn item lists
 * into the Regular text and the serialized RegularContents.
 */
using Config;
using Newtonsoft.Json;
using Brireria.Base.Log;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Models.JsonModel.RealTimeMedia;
using Brireria.Core.Program.Models.JsonModel.RichText;
using Brireria.Core.Program.Helper;
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;

namespace Brireria.Core.Program.Models.JsonModel.WeatherMedia.RealTimeMedia
{
    /// <summary>
    /// Bindable model whose change notifications come from ViewModelBase through SetProperty and
    /// RaisePropertyChanged; most properties are plain wrappers, and the logic lives in the
    /// constructor, CalcRTVisible, the Regular and RegularContents builders and ConvertStyle.
    /// </summary>
    public class RealTimeMediaInfo : ViewModelBase
    {
        /// <summary>
        /// Available height used by CalcRTVisible; it stays 0 until HeightChange supplies a value,
        /// and a height of 0 still yields one row because CalcRowCount raises a zero quotient to 1.
        /// </summary>
        public int _height = 0;

        /// <summary>
        /// Accepts a height only when the key is exactly "H" (case-sensitive); any other key is
        /// ignored, and the stored height and RTVisibleList are left as they were.
        /// </summary>
        public void HeightChange(string str, int height)
        {
            if (str == "H")
            {
                _height = height;
                // Recomputes slot visibility right away, so the new height takes effect without
                // waiting for another visibility change.
                CalcRTVisible();
            }
        }

        /// <summary>
        /// Handler for CommonAppConfig.AppLanguageChanged, attached in the constructor; it hands
        /// the current style entries to MemberValue.UpdateMember and then raises change
        /// notifications so bindings re-read StyleList and SelectedStyle.
        /// </summary>
        private void LangChanged(object sender, LanguageType e)
        {
            try
            {
                NLogHelper.LogDebug($"RealTimeMediaInfo LangChanged {e}");
                // If StyleList is still null, tmp.Count throws; the catch block below logs that
                // instead of letting it reach the event source.
                var tmp = StyleList;
                var list = new List<MemberValue>();
                // SetCount sizes the list to the collection's count without adding items, and
                // AsSpan gives direct access to its backing array, so the loop below fills slot i
                // for i from 0 to Count - 1.
                CollectionsMarshal.SetCount(list, tmp.Count);
                var span = CollectionsMarshal.AsSpan(list);
                int i = 0;
                foreach (var item in tmp)
                {
                    span[i] = item;
                    i++;
                }

                // The list holds the same entries as StyleList in the same order, so whatever
                // UpdateMember applies is reported to the UI by the two notifications that follow.
                MemberValue.UpdateMember(list);
                this.RaisePropertyChanged("StyleList");
                this.RaisePropertyChanged("SelectedStyle");

            }
            catch (Exception ex)
            {
                NLogHelper.LogError("多语言异常", ex);
            }
        }


        /// <summary>
        /// The optional program type only changes which layout style is picked by default; every
        /// other default is the same for all program types.
        /// </summary>
        public RealTimeMediaInfo(ProgramType programType = ProgramType.Common)
        {
            // Subscribes this instance to a static event; the event keeps a reference to the
            // instance from then on, since no matching unsubscribe appears in this class.
            CommonAppConfig.AppLanguageChanged += LangChanged;
            // Base text attributes: transparent background (alpha 00 in "#00FFFFFF"), red text,
            // size 20, normal style, and the shadow switched off with zero radius and offsets.
            TextInfo = new TextProperty
            {
                BackgroundColor = "#00FFFFFF",
                TextColor = "#FF0000",
                Font = new CustomFont()
                {
                    Style = CustomFontStyle.NORMAL,
                    Size = 20,
                    IsUnderline = false
                },

                ShadowColor = "#00ff00",
                ShadowEnable = false,
                ShadowRadius = 0,
                ShadowDx = 0,
                ShadowDy = 0
            };
            // A JSON round trip turns one template into independent TextProperty objects, so
            // changing a font size or colour on the value, unit or fixed text later does not
            // change TextInfo or the other copies.
            string clone = iJsonConvert.SerializeObject(TextInfo);
            ValueTextInfo = iJsonConvert.DeserializeObject<TextProperty>(clone);
            UnitTextInfo = iJsonConvert.DeserializeObject<TextProperty>(clone);
            FixedTextInfo = new FixedTextInfo();
            FixedTextInfo.TextInfo = iJsonConvert.DeserializeObject<TextProperty>(clone);
           
            // Starts in static mode. The scroll and page-switch settings are filled in anyway, so
            // switching DisplayStyle.Type later already has usable values.
            DisplayStyle = new DisplayStyle()
            {
                Type = SwitchingType.STATIC,
                SingleLine = true,
                ScrollAttributes = new ScrollAttributes()
                {
                    Effect = new ScrollEffect
                    {
                        MoveType = MoveType.MARQUEE_UP,
                        Speed = 3
                    }
                },
                PageSwitchAttributes = new PageSwitchAttributes
                {
                    RemainDuration = 10000,
                    InAnimation = new Animation()
                    {
                        Type = 0,
                        Duration = 1000
                    }
                }
            };
            // Regular is still "" at this point, so this call always builds the default template
            // from WeatherRTdataItems and sets DisItems.
            SetRegular();
            // The refresh period is 1000 × 60 = 60000 in whatever unit UpdatePeriod uses.
            UpdatePeriod = 1000 * 60;
            // StyleList is JsonIgnore, so it is rebuilt from GetStyleRT on every construction,
            // including when an instance is deserialized.
            StyleList = new ObservableCollection<MemberValue>(new MemberValue().GetStyleRT());
            // StyleIndex is kept one above the list position of SelectedStyle: index 1 goes with
            // StyleList[0] and index 2 with StyleList[1].
            StyleIndex = 1;
            SelectedStyle = StyleList[0];
            // This branch reads StyleList[1], so GetStyleRT must return at least two entries for
            // these program types.
            if (programType.IsJtProgram())
            {
                //交通类型默认画面布局选择 居中
                StyleIndex = 2;
                SelectedStyle = StyleList[1];
            }
            // LayoutStyleList is still null here, so ConvertStyle uses "CENTER" as the vertical
            // alignment and builds the layout for SelectedStyle.Svalue.
            ConvertStyle();
        }

        /// <summary>
        /// Newtonsoft serializes public fields by default, and this attribute keeps this loading
        /// flag out of the JSON.
        /// </summary>
        [JsonIgnore]
        public bool IsLoadingInfo = true;
        /// <summary>
        /// Each of these strings joins a localized label looked up once at construction with a $
        /// placeholder token and a trailing newline; &amp;#160; is the non-breaking space entity
        /// placed between the longitude and latitude tokens.
        /// </summary>
        private string position = $"{ResourceDictionaryManager.GetResource("Position")}$longitude&#160;$latitude\n";
        private string altitude = $"{ResourceDictionaryManager.GetResource("Altitude")}$altitude\n";
        private string temperature = $"{ResourceDictionaryManager.GetResource("PLMWeather_Temperature")}$t\n";
        private string noise = $"{ResourceDictionaryManager.GetResource("Label_Noise")}$n\n";
        private string windSpeed = $"{ResourceDictionaryManager.GetResource("Label_WindSpeed")}$WS\n";
        private string windDirection = $"{ResourceDictionaryManager.GetResource("Label_WindDirection")}$WD\n";
        private string airTemperature = $"{ResourceDictionaryManager.GetResource("Label_AirTemperature")}$AT\n";
        private string airPressure = $"{ResourceDictionaryManager.GetResource("Label_AirPressure")}$AP\n";
        private string humidity = $"{ResourceDictionaryManager.GetResource("PLMWeather_Humidity")}$AH\n";
        private string pm25 = $"{ResourceDictionaryManager.GetResource("Label_PM25")}$PM2.5\n";
        private string pm10 = $"{ResourceDictionaryManager.GetResource("Label_PM10")}$PM10\n";
        private string co2 = $"{ResourceDictionaryManager.GetResource("Label_CO2")}$CO2\n";





        /// <summary>
        /// Item list behind the default Regular template; only the parameterless SetRegular assigns
        /// it, and only when Regular was blank.
        /// </summary>
        public List<EnvironmentDataItem> DisItems { get; set; }

        private int _speedLevel = 3;
        public int SpeedLevel
        {
            get { return _speedLevel; }
            set
            {
                SetProperty(ref _speedLevel, value);
            }
        }

        private int _speedPx = 160;
        public int SpeedPx
        {
            get { return _speedPx; }
            set
            {
                SetProperty(ref _speedPx, value);
            }
        }

        private MemberValue _selectedStyle;
        public MemberValue SelectedStyle
        {
            get { return _selectedStyle; }
            set
            {
                SetProperty(ref _selectedStyle, value);
            }
        }


        /// <summary>
        /// JsonIgnore keeps the localized style entries out of the saved JSON; the constructor and
        /// LangChanged keep them current instead.
        /// </summary>
        private ObservableCollection<MemberValue> _styleList;
        [Newtonsoft.Json.JsonIgnore]
        public ObservableCollection<MemberValue> StyleList
        {
            get { return _styleList; }
            set
            {
                SetProperty(ref _styleList, value);
            }
        }
        private MemberValue _selectedDisplay;
        public MemberValue SelectedDisplay
        {
            get { return _selectedDisplay; }
            set
            {
                SetProperty(ref _selectedDisplay, value);
            }
        }

        private ObservableCollection<MemberValue> _displayList;
        public ObservableCollection<MemberValue> DisplayList
        {
            get { return _displayList; }
            set
            {
                SetProperty(ref _displayList, value);
            }
        }

        private MemberValue _selectedTempProbeUnit;
        public MemberValue SelectedTempProbeUnit
        {
            get { return _selectedTempProbeUnit; }
            set
            {
                SetProperty(ref _selectedTempProbeUnit, value);
            }
        }


        private string _selectedFontName = CustomFontManager.DefaultFontName;
        public string SelectedFontName
        {
            get { return _selectedFontName; }
            set
            {
                SetProperty(ref _selectedFontName, value);
            }
        }
        private string _selectedWidgetFontName;
        [Newtonsoft.Json.JsonIgnore]
        public string SelectedWidgetFontName
        {
            get { return _selectedWidgetFontName; }
            set
            {
                SetProperty(ref _selectedWidgetFontName, value);
            }
        }

        /// <summary>
        /// Only one of the three mode flags is meant to be true at a time; each setter clears the
        /// other two when it receives true, while setting false leaves all three false.
        /// </summary>
        private bool _isStatic = true;
        private bool _isScroll;
        private bool _isPageSwitch;
        public bool IsStatic
        {
            get { return _isStatic; }
            set
            {
                // The other two backing fields are changed directly, so only IsStatic raises a
                // notification; bindings to IsScroll and IsPageSwitch show the cleared value when
                // they next read it.
                _isStatic = value;
                if (value)
                {
                    _isScroll = false;
                    _isPageSwitch = false;
                }
                this.RaisePropertyChanged("IsStatic");
            }
        }
        public bool IsScroll
        {
            get { return _isScroll; }
            set
            {
                // Same exclusion as IsStatic: a true value clears the page-switch and static
                // fields, and only IsScroll is announced.
                _isScroll = value;
                if (value)
                {
                    _isPageSwitch = false;
                    _isStatic = false;
                }
                this.RaisePropertyChanged("IsScroll");
            }
        }
        public bool IsPageSwitch
        {
            get { return _isPageSwitch; }
            set
            {
                // Same exclusion as IsStatic: a true value clears the scroll and static fields,
                // and only IsPageSwitch is announced.
                _isPageSwitch = value;
                if (value)
                {
                    _isScroll = false;
                    _isStatic = false;
                }
                this.RaisePropertyChanged("IsPageSwitch");
            }
        }

        private string _selectedValueFontName;
        [Newtonsoft.Json.JsonIgnore]
        public string SelectedValueFontName
        {
            get { return _selectedValueFontName; }
            set
            {
                SetProperty(ref _selectedValueFontName, value);
            }
        }
        private string _selectedUnitFontName;
        [Newtonsoft.Json.JsonIgnore]
        public string SelectedUnitFontName
        {
            get { return _selectedUnitFontName; }
            set
            {
                SetProperty(ref _selectedUnitFontName, value);
            }
        }
        private string _selectedFixedTextFontName;
        [Newtonsoft.Json.JsonIgnore]

        public string SelectedFixedTextFontName
        {
            get { return _selectedFixedTextFontName; }
            set
            {
                SetProperty(ref _selectedFixedTextFontName, value);
            }
        }

        private bool _isBoldChecked;
        [Newtonsoft.Json.JsonIgnore]
        public bool IsBoldChecked
        {
            get { return _isBoldChecked; }
            set
            {
                SetProperty(ref _isBoldChecked, value);
            }
        }
        private bool _isItalicChecked;
        [Newtonsoft.Json.JsonIgnore]
        public bool IsItalicChecked
        {
            get { return _isItalicChecked; }
            set
            {
                SetProperty(ref _isItalicChecked, value);
            }
        }
        private bool _isVerticalUp;
        [Newtonsoft.Json.JsonIgnore]
        public bool IsVerticalUp
        {
            get { return _isVerticalUp; }
            set
            {
                SetProperty(ref _isVerticalUp, value);
            }
        }
        private bool _isVerticalCenter;
        [Newtonsoft.Json.JsonIgnore]
        public bool IsVerticalCenter
        {
            get { return _isVerticalCenter; }
            set
            {
                SetProperty(ref _isVerticalCenter, value);
            }
        }
        private bool _isVerticalDown;
        [Newtonsoft.Json.JsonIgnore]
        public bool IsVerticalDown
        {
            get { return _isVerticalDown; }
            set
            {
                SetProperty(ref _isVerticalDown, value);
            }
        }

        private long _updatePeriod;
        /// <summary>
        /// 温度探头 刷新周期
        /// </summary>
        [JsonProperty("updatePeriod")]
        public long UpdatePeriod
        {
            get { return _updatePeriod; }
            set
            {
                SetProperty(ref _updatePeriod, value);
            }
        }

        private TemperatureUnit _temperatureUnit = Enums.TemperatureUnit.Celsius;
        [JsonProperty("temperatureUnit")]
        public TemperatureUnit TemperatureUnit
        {
            get { return _temperatureUnit; }
            set
            {
                SetProperty(ref _temperatureUnit, value);
            }
        }
        /// <summary>
        /// The Regular template is one line per selected item in the form "name:key" followed by a
        /// newline; it is written by the two SetRegular overloads.
        /// </summary>
        private string _regular = "";



        [JsonProperty("regular")]
        public string Regular
        {
            get { return _regular; }
            set
            {
                SetProperty(ref _regular, value);
            }
        }


        private FixedTextInfo _fixedTextInfo;
        [JsonProperty("solidText")]
        public FixedTextInfo FixedTextInfo
        {
            get { return _fixedTextInfo; }
            set
            {
                SetProperty(ref _fixedTextInfo, value);
            }
        }
        private TextProperty _textInfo;
        [JsonProperty("textAttributes")]
        public TextProperty TextInfo
        {
            get { return _textInfo; }
            set
            {
                SetProperty(ref _textInfo, value);
            }
        }
        private TextProperty _valueTextInfo;
        [JsonProperty("valueTextAttributes")]
        public TextProperty ValueTextInfo
        {
            get { return _valueTextInfo; }
            set
            {
                SetProperty(ref _valueTextInfo, value);
            }
        }
        private TextProperty _unitTextInfo;
        [JsonProperty("unitTextAttributes")]

        public TextProperty UnitTextInfo
        {
            get { return _unitTextInfo; }
            set
            {
                SetProperty(ref _unitTextInfo, value);
            }
        }
        private int _temperatureCompensation = 0;
        [JsonProperty("temperatureCompensation")]
        public int TemperatureCompensation
        {
            get { return _temperatureCompensation; }
            set
            {
                SetProperty(ref _temperatureCompensation, value);
            }
        }
        private DisplayStyle _displayStyle;
        [JsonProperty("displayStyle")]
        public DisplayStyle DisplayStyle
        {
            get { return _displayStyle; }
            set
            {
                SetProperty(ref _displayStyle, value);
            }
        }

        private ObservableCollection<LayoutStyleItem> _layoutStyleList;
        [JsonProperty("layoutStyles")]
        public ObservableCollection<LayoutStyleItem> LayoutStyleList
        {
            get { return _layoutStyleList; }
            set
            {
                SetProperty(ref _layoutStyleList, value);
            }
        }

        private ObservableCollection<RegularContentItem> _regularContents;
        [JsonProperty("regularContents")]
        public ObservableCollection<RegularContentItem> RegularContents
        {
            get { return _regularContents; }
            set
            {
                SetProperty(ref _regularContents, value);
            }
        }



        private string _fixedText = "";
        [Newtonsoft.Json.JsonIgnore]
        public string FixedText
        {
            get { return _fixedText; }
            set
            {
                // Removes every CR LF pair, so "a\r\nb" becomes "ab", while a lone "\n" is kept; a
                // null value throws because Replace is called on it.
                SetProperty(ref _fixedText, value.Replace("\r\n", ""));
            }
        }
        /// <summary>
        /// Visibility.Visible is the zero value of the enum, so the fixed text counts as visible
        /// until set otherwise, and CalcRTVisible then reserves a row for it.
        /// </summary>
        private Visibility _fixedTextVisibility;
        [Newtonsoft.Json.JsonIgnore]
        public Visibility FixedTextVisibility
        {
            get { return _fixedTextVisibility; }
            set
            {
                SetProperty(ref _fixedTextVisibility, value);
            }
        }

        /// <summary>
        /// Only the temperature slot starts collapsed explicitly; the other nine measure
        /// visibilities below default to Visible because that is the zero enum value.
        /// </summary>
        private Visibility _tempVisibility = Visibility.Collapsed;
        private Visibility _noiseVisibility;
        private Visibility _wSVisibility;
        private Visibility _wDVisibility;
        private Visibility _airTempVisibility;
        private Visibility _airPressureVisibility;
        private Visibility _humidityVisibility;
        private Visibility _pm25Visibiliyt;
        private Visibility _pm10Visibiliyt;
        private Visibility _co2Visibiliyt;
        [Newtonsoft.Json.JsonIgnore]
        public Visibility TempVisibility
        {
            get { return _tempVisibility; }
            set
            {
                SetProperty(ref _tempVisibility, value);
            }
        }
        [Newtonsoft.Json.JsonIgnore]
        public Visibility NoiseVisibility
        {
            get { return _noiseVisibility; }
            set
            {
                SetProperty(ref _noiseVisibility, value);
            }
        }
        [Newtonsoft.Json.JsonIgnore]
        public Visibility WSVisibility
        {
            get { return _wSVisibility; }
            set
            {
                SetProperty(ref _wSVisibility, value);
            }
        }
        [Newtonsoft.Json.JsonIgnore]
        public Visibility WDVisibility
        {
            get { return _wDVisibility; }
            set
            {
                SetProperty(ref _wDVisibility, value);
            }
        }
        [Newtonsoft.Json.JsonIgnore]
        public Visibility AirTempVisibility
        {
            get { return _airTempVisibility; }
            set
            {
                SetProperty(ref _airTempVisibility, value);
            }
        }
        [Newtonsoft.Json.JsonIgnore]
        public Visibility AirPressureVisibility
        {
            get { return _airPressureVisibility; }
            set
            {
                SetProperty(ref _airPressureVisibility, value);
            }
        }
        [Newtonsoft.Json.JsonIgnore]
        public Visibility HumidityVisibility
        {
            get { return _humidityVisibility; }
            set
            {
                SetProperty(ref _humidityVisibility, value);
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public Visibility PM25Visibility
        {
            get { return _pm25Visibiliyt; }
            set
            {
                SetProperty(ref _pm25Visibiliyt, value);
            }
        }
        [Newtonsoft.Json.JsonIgnore]
        public Visibility PM10Visibility
        {
            get { return _pm10Visibiliyt; }
            set
            {
                SetProperty(ref _pm10Visibiliyt, value);
            }
        }
        [Newtonsoft.Json.JsonIgnore]
        public Visibility CO2Visibility
        {
            get { return _co2Visibiliyt; }
            set
            {
                SetProperty(ref _co2Visibiliyt, value);
            }
        }

        /// <summary>
        /// Eleven slots in this order: 0 fixed text, 1 temperature, 2 noise, 3 wind speed, 4 wind
        /// direction, 5 air temperature, 6 humidity, 7 air pressure, 8 PM2.5, 9 PM10 and 10 CO2.
        /// </summary>
        private ObservableCollection<Visibility> _rtVisibleList;
        public ObservableCollection<Visibility> RTVisibleList
        {
            get { return _rtVisibleList; }
            set
            {
                SetProperty(ref _rtVisibleList, value);
            }
        }
        /// <summary>
        /// 计算各个实况显示框控件是否展示
        /// </summary>
        public void CalcRTVisible()
        {
            // The list is created on first use with eleven Collapsed entries, so the index writes
            // below never run past its end.
            if (RTVisibleList == null)
            {
                RTVisibleList = new ObservableCollection<Visibility>();
                for (int i = 0; i < 11; i++)
                {
                    RTVisibleList.Add(Visibility.Collapsed);
                }
            }

            // Every slot is reset to Collapsed before rows are handed out, so a measure hidden
            // since the last call does not stay shown.
            for (int i = 0; i < 11; i++)
            {
                RTVisibleList[i] = Visibility.Collapsed;
            }
            // Example: with rowCount 3, visible fixed text, noise and air temperature, and a
            // collapsed temperature, slots 0, 2 and 5 turn Visible and the method returns before
            // reaching humidity.
            int rowCount = CalcRowCount(_height, FixedTextInfo.TextInfo.Font.Size, TextInfo.Font.Size, ValueTextInfo.Font.Size, UnitTextInfo.Font.Size);
            if (rowCount == 0)
            {

                return;
            }
            // Rows are handed out in a fixed priority that differs from slot order: fixed text,
            // noise, temperature, air temperature, humidity, air pressure, wind speed, wind
            // direction, PM2.5, PM10 and CO2; each shown item uses one row.
            if (FixedTextVisibility == Visibility.Visible)
            {
                RTVisibleList[0] = Visibility.Visible;
                rowCount--;
                if (rowCount == 0)
                {
                    return;
                }
            }
            // Noise is checked before temperature, so on a one-row panel without fixed text, noise
            // wins over the temperature probe.
            if (NoiseVisibility == Visibility.Visible)
            {
                RTVisibleList[2] = Visibility.Visible;
                rowCount--;
                if (rowCount == 0)
                {
                    return;
                }
            }
            if (TempVisibility == Visibility.Visible)
            {
                RTVisibleList[1] = Visibility.Visible;
                rowCount--;
                if (rowCount == 0)
                {
                    return;
                }
            }
            if (AirTempVisibility == Visibility.Visible)
            {
                RTVisibleList[5] = Visibility.Visible;
                rowCount--;
                if (rowCount == 0)
                {
                    return;
                }
            }
            if (HumidityVisibility == Visibility.Visible)
            {
                RTVisibleList[6] = Visibility.Visible;
                rowCount--;
                if (rowCount == 0)
                {
                    return;
                }
            }
            if (AirPressureVisibility == Visibility.Visible)
            {
                RTVisibleList[7] = Visibility.Visible;
                rowCount--;
                if (rowCount == 0)
                {
                    return;
                }
            }
            // Wind speed and wind direction come after the three air readings in priority even
            // though they use the lower slots 3 and 4.
            if (WSVisibility == Visibility.Visible)
            {
                RTVisibleList[3] = Visibility.Visible;
                rowCount--;
                if (rowCount == 0)
                {
                    return;
                }
            }
            if (WDVisibility == Visibility.Visible)
            {
                RTVisibleList[4] = Visibility.Visible;
                rowCount--;
                if (rowCount == 0)
                {
                    return;
                }
            }

            if (PM25Visibility == Visibility.Visible)
            {
                RTVisibleList[8] = Visibility.Visible;
                rowCount--;
                if (rowCount == 0)
                {
                    return;
                }
            }
            if (PM10Visibility == Visibility.Visible)
            {
                RTVisibleList[9] = Visibility.Visible;
                rowCount--;
                if (rowCount == 0)
                {
                    return;
                }

            }
            // CO2 is checked last, so it is the first measure to drop out when rows run short.
            if (CO2Visibility == Visibility.Visible)
            {
                RTVisibleList[10] = Visibility.Visible;
                rowCount--;
                if (rowCount == 0)
                {
                    return;
                }
            }
        }


        /// <summary>
        /// Divides the available height by the pixel height of the tallest text in use. Example:
        /// label 20, value 24 and unit 16 with the fixed text hidden give 24; if that measures 37
        /// px, a height of 120 gives 120 / 37 = 3 rows by integer division.
        /// </summary>
        private int CalcRowCount(int height, int fixedTextSize, int labelSize, int valueSize, int unitSize)
        {
            int max = labelSize > valueSize ? labelSize : valueSize;
            max = max > unitSize ? max : unitSize;
            int count = 0;
            // The fixed-text size only counts toward the row height when the fixed text is
            // visible, matching its row being reserved first in CalcRTVisible.
            if (FixedTextVisibility == Visibility.Visible)
            {
                max = max > fixedTextSize ? max : fixedTextSize;
            }
            count = height / CalcFontHeight(max);
            // A height smaller than one text line, including the default 0, still gets one row, so
            // at least the top-priority visible item is shown.
            if (count == 0)
            {
                count = count + 1;
            }
            return count;
        }
        /// <summary>
        /// Measures the line height in pixels with System.Drawing, where the size is in points,
        /// using the main label font family for every size; value, unit and fixed-text families are
        /// not taken into account.
        /// </summary>
        private int CalcFontHeight(int fontSize)
        {
            System.Drawing.Font font = new System.Drawing.Font(this.FontFamily.Source, fontSize);
            return font.Height;
        }
        private Visibility _positionVisibility = Visibility.Collapsed;
        private Visibility _altitudeVisibility = Visibility.Collapsed;
        [Newtonsoft.Json.JsonIgnore]
        public Visibility PositionVisibility
        {
            get { return _positionVisibility; }
            set
            {
                SetProperty(ref _positionVisibility, value);
            }
        }
        [Newtonsoft.Json.JsonIgnore]
        public Visibility AltitudeVisibility
        {
            get { return _altitudeVisibility; }
            set
            {
                SetProperty(ref _altitudeVisibility, value);
            }
        }





        private FontFamily _valueFontFamily = new FontFamily(CustomFontManager.DefaultFontName);

        /// <summary>
        /// Besides notifying, the setter writes the chosen family name into ValueTextInfo, so the
        /// serialized value text follows the picker; a null Family collection there would make
        /// Clear throw.
        /// </summary>
        public FontFamily ValueFontFamily
        {
            get { return _valueFontFamily; }
            set
            {
                SetProperty(ref _valueFontFamily, value);
                // The existing collection is emptied in place before being replaced with a new one
                // holding only the new family name, read back through the property after
                // SetProperty.
                ValueTextInfo.Font.Family.Clear();
                ValueTextInfo.Font.Family = new ObservableCollection<string>() { ValueFontFamily.Source };
            }
        }

        private FontFamily _unitFontFamily = new FontFamily(CustomFontManager.DefaultFontName);
        public FontFamily UnitFontFamily
        {
            get { return _unitFontFamily; }
            set
            {
                SetProperty(ref _unitFontFamily, value);
                UnitTextInfo.Font.Family.Clear();
                UnitTextInfo.Font.Family = new ObservableCollection<string>() { UnitFontFamily.Source };
            }
        }
        private FontFamily _fixedTextFontFamily = new FontFamily(CustomFontManager.DefaultFontName);
        public FontFamily FixedTextFontFamily
        {
            get { return _fixedTextFontFamily; }
            set
            {
                SetProperty(ref _fixedTextFontFamily, value);
                FixedTextInfo.TextInfo.Font.Family.Clear();
                FixedTextInfo.TextInfo.Font.Family = new ObservableCollection<string>() { FixedTextFontFamily.Source };
            }
        
        }

        private FontFamily _fontFamily = new FontFamily(CustomFontManager.DefaultFontName);

        /// <summary>
        /// Same pattern as ValueFontFamily for the main label text, and it also copies the family
        /// name into SelectedFontName.
        /// </summary>
        public FontFamily FontFamily
        {
            get { return _fontFamily; }
            set
            {
                SetProperty(ref _fontFamily, value);
                SelectedFontName = value.Source;
                TextInfo.Font.Family.Clear();
                TextInfo.Font.Family = new ObservableCollection<string>() { FontFamily.Source };
            }
        }
        private System.Windows.FontStyle _fontStyle = System.Windows.FontStyles.Normal;
        [Newtonsoft.Json.JsonIgnore]
        public System.Windows.FontStyle FontStyle
        {
            get { return _fontStyle; }
            set
            {
                SetProperty(ref _fontStyle, value);
            }
        }

        private FontWeight _fontWeight = System.Windows.FontWeights.Normal;
        [Newtonsoft.Json.JsonIgnore]
        public FontWeight FontWeight
        {
            get { return _fontWeight; }
            set
            {
                SetProperty(ref _fontWeight, value);
            }
        }

        private bool _isTextUnderLine;
        [Newtonsoft.Json.JsonIgnore]
        public bool IsTextUnderLine
        {
            get { return _isTextUnderLine; }
            set
            {
                SetProperty(ref _isTextUnderLine, value);
            }
        }

        /// <summary>
        /// One-based position of SelectedStyle within StyleList, as set in the constructor.
        /// </summary>
        private int _styleIndex;
        public int StyleIndex
        {
            get { return _styleIndex; }
            set
            {
                SetProperty(ref _styleIndex, value);
            }
        }

        /// <summary>
        /// Label text is looked up once when the instance is created; LangChanged refreshes only
        /// the style list, so these labels keep the language they were created with.
        /// </summary>
        private string _temperatureLable = ResourceDictionaryManager.GetResource("Label_TemperatureProbe");
        public string TemperatureLable
        {
            get { return _temperatureLable; }
            set
            {
                SetProperty(ref _temperatureLable, value);
            }
        }
        private string _noiseLable = ResourceDictionaryManager.GetResource("Label_Noise");
        public string NoiseLable
        {
            get { return _noiseLable; }
            set
            {
                SetProperty(ref _noiseLable, value);
            }
        }

        private string _windSpeedLable = ResourceDictionaryManager.GetResource("Label_WindSpeed");
        public string WindSpeedLable
        {
            get { return _windSpeedLable; }
            set
            {
                SetProperty(ref _windSpeedLable, value);
            }
        }
        private string _windDirectionLable = ResourceDictionaryManager.GetResource("Label_WindDirection");
        public string WindDirectionLable
        {
            get { return _windDirectionLable; }
            set
            {
                SetProperty(ref _windDirectionLable, value);
            }
        }
        private string _airTemperatureLable = ResourceDictionaryManager.GetResource("Label_AirTemperature");
        public string AirTemperatureLable
        {
            get { return _airTemperatureLable; }
            set
            {
                SetProperty(ref _airTemperatureLable, value);
            }
        }
        private string _airPressureLable = ResourceDictionaryManager.GetResource("Label_AirPressure");
        public string AirPressureLable
        {
            get { return _airPressureLable; }
            set
            {
                SetProperty(ref _airPressureLable, value);
            }
        }

        private string _airHumiLable = ResourceDictionaryManager.GetResource("Label_AirHumi");
        public string AirHumiLable
        {
            get { return _airHumiLable; }
            set
            {
                SetProperty(ref _airHumiLable, value);
            }
        }
        private string _pm25Lable = ResourceDictionaryManager.GetResource("Label_PM25");
        public string PM25Lable
        {
            get { return _pm25Lable; }
            set
            {
                SetProperty(ref _pm25Lable, value);
            }
        }
        private string _pm10Lable = ResourceDictionaryManager.GetResource("Label_PM10");
        public string PM10Lable
        {
            get { return _pm10Lable; }
            set
            {
                SetProperty(ref _pm10Lable, value);
            }
        }

        private string _co2Lable = ResourceDictionaryManager.GetResource("Label_CO2");
        public string CO2Lable
        {
            get { return _co2Lable; }
            set
            {
                SetProperty(ref _co2Lable, value);
            }
        }


        #region Methods
        /// <summary>
        /// Fills Regular from the default item set only when it is null, empty or whitespace; a
        /// Regular already loaded or set is left alone and DisItems is not touched.
        /// </summary>
        public void SetRegular()
        {
            List<EnvironmentDataItem> list = new List<EnvironmentDataItem>();
            if (string.IsNullOrWhiteSpace(Regular))
            {
                list = WeatherRTdataItems.SetRTDefault().ToList();
                StringBuilder reg = new StringBuilder();
                this.DisItems = list;
                foreach (var item in list)
                {
                    // Only selected items produce a line. Example: a selected item with Name
                    // "Noise" and Key "$n" adds "Noise:$n" plus a newline, and unselected items
                    // add nothing.
                    if (item.IsSelected)
                    {
                        reg.Append(item.Name);
                        reg.Append(":");
                        reg.Append(item.Key);
                        reg.Append("\n");
                    }
                }
                Regular = reg.ToString();
            }
        }
        /// <summary>
        /// Rebuilds Regular from a caller-supplied item list, preferring each item's NewName over
        /// Name when NewName is not blank; DisItems is not updated here.
        /// </summary>
        public void SetRegular(List<EnvironmentDataItem> lists)
        {
            // A null or empty list returns early and keeps the current Regular, whereas a
            // non-empty list with nothing selected sets Regular to "".
            if (lists == null || lists.Count == 0)
            {
                return;
            }
            StringBuilder reg = new StringBuilder();
            foreach (var item in lists)
            {

                if (item.IsSelected)
                {
                    reg.Append(string.IsNullOrWhiteSpace(item.NewName) ? item.Name : item.NewName);
                    reg.Append(":");
                    reg.Append(item.Key);
                    reg.Append("\n");
                }
            }
            Regular = reg.ToString();
        }
        /// <summary>
        /// Builds the default RegularContents: ten entries in a fixed order, each pairing a
        /// placeholder token with its default unit. Only the temperature entry passes the extra
        /// trailing "1", the argument filled from the item's DisplayBit in the overload below.
        /// </summary>
        public void initRegularContents()
        {
            RegularContents = new ObservableCollection<RegularContentItem>();
            RegularContents.Add(new RegularContentItem("$t", 0, "℃", 0, null, "1")); // 温度探头
            RegularContents.Add(new RegularContentItem("$n", 0, "dB", 0, null));// 噪声
            RegularContents.Add(new RegularContentItem("$WS", 0, "km/h", 0, null));// 风速

            // Eight localized wind-direction names in clockwise order from north; they are
            // attached to the "$WD" entry, which has no unit.
            List<string> ws = new List<string>()
            {
               ResourceDictionaryManager.GetResource("Wind_N"),
                ResourceDictionaryManager.GetResource("Wind_NE"),
                ResourceDictionaryManager.GetResource("Wind_E"),
                ResourceDictionaryManager.GetResource("Wind_SE"),
                ResourceDictionaryManager.GetResource("Wind_S"),
                ResourceDictionaryManager.GetResource("Wind_SW"),
                ResourceDictionaryManager.GetResource("Wind_W"),
                ResourceDictionaryManager.GetResource("Wind_NW"),
            };
            RegularContents.Add(new RegularContentItem("$WD", 0, "", 0, ws));// 风向
            RegularContents.Add(new RegularContentItem("$AT", 0, "℃", 0, null));// 气温
            RegularContents.Add(new RegularContentItem("$AP", 0, "kPa", 0, null));// 气压
            RegularContents.Add(new RegularContentItem("$AH", 0, "%RH", 0, null));// 湿度
            RegularContents.Add(new RegularContentItem("$PM2.5", 0, "μg/m³", 0, null));// PM2.5
            RegularContents.Add(new RegularContentItem("$PM10", 0, "μg/m³", 0, null));// PM10
            RegularContents.Add(new RegularContentItem("$CO2", 0, "ppm", 0, null));// CO2

        }

        /// <summary>
        /// Rebuilds RegularContents from the given items in their order, with one entry per
        /// recognized key; a duplicate key gives a duplicate entry.
        /// </summary>
        public void initRegularContents(ObservableCollection<EnvironmentDataItem> items)
        {
            // A null collection leaves the current RegularContents as is, while an empty one
            // replaces it with an empty collection.
            if (items == null)
            {
                return;
            }
            RegularContents = new ObservableCollection<RegularContentItem>();
            foreach (var item in items)
            {
                // The chosen unit is the item's UnitList entry at UnitIndex; when UnitList is null
                // the result is null and the default units below apply.
                string unit = item.UnitList?[item.UnitIndex];
                switch (item.Key)
                {
                    case "$t":
                        {
                            // Only the temperature entry takes the item's compensation and
                            // DisplayBit; every other entry passes 0 and leaves the trailing
                            // argument out.
                            RegularContents.Add(new RegularContentItem("$t", 0, string.IsNullOrWhiteSpace(unit) ? "℃" : unit, item.Compensation, null, item.DisplayBit)); // 温度探头
                        }
                        break;
                    case "$n":
                        {
                            RegularContents.Add(new RegularContentItem("$n", 0, "dB", 0, null));// 噪声
                        }
                        break;
                    case "$WS":
                        {
                            // Only temperature, wind speed and air pressure use the chosen unit,
                            // falling back to "℃", "km/h" or "kPa" when it is blank; the other
                            // measures always use their fixed units.
                            RegularContents.Add(new RegularContentItem("$WS", 0, string.IsNullOrWhiteSpace(unit) ? "km/h" : unit, 0, null));// 风速
                        }
                        break;
                    case "$WD":
                        {
                            List<string> ws = new List<string>()
                            {
                               ResourceDictionaryManager.GetResource("Wind_N"),
                                ResourceDictionaryManager.GetResource("Wind_NE"),
                                ResourceDictionaryManager.GetResource("Wind_E"),
                                ResourceDictionaryManager.GetResource("Wind_SE"),
                                ResourceDictionaryManager.GetResource("Wind_S"),
                                ResourceDictionaryManager.GetResource("Wind_SW"),
                                ResourceDictionaryManager.GetResource("Wind_W"),
                                ResourceDictionaryManager.GetResource("Wind_NW"),
                            };
                            RegularContents.Add(new RegularContentItem("$WD", 0, "", 0, ws));// 风向
                        }
                        break;
                    case "$AT":
                        {
                            RegularContents.Add(new RegularContentItem("$AT", 0, "℃", 0, null));// 气温
                        }
                        break;
                    case "$AP":
                        {
                            RegularContents.Add(new RegularContentItem("$AP", 0, string.IsNullOrWhiteSpace(unit) ? "kPa" : unit, 0, null));// 气压
                        }
                        break;
                    case "$AH":
                        {
                            RegularContents.Add(new RegularContentItem("$AH", 0, "%RH", 0, null));// 湿度
                        }
                        break;
                    case "$PM2.5":
                        {
                            RegularContents.Add(new RegularContentItem("$PM2.5", 0, "μg/m³", 0, null));// PM2.5
                        }
                        break;
                    case "$PM10":
                        {
                            RegularContents.Add(new RegularContentItem("$PM10", 0, "μg/m³", 0, null));// PM10
                        }
                        break;
                    case "$CO2":
                        {
                            RegularContents.Add(new RegularContentItem("$CO2", 0, "ppm", 0, null));// CO2
                        }
                        break;
                    // Items with any other key are skipped, so they produce no entry in
                    // RegularContents.
                    default:

                        break;
                }
            }


        }




        /// <summary>
        /// Sets the same five-entry layout that ConvertStyle builds for style "1", with the
        /// vertical alignment fixed to "CENTER".
        /// </summary>
        public void SetLayoutStyle()
        {
            // The last numbers add up to 100 (45 + 1 + 35 + 1 + 18), as they do in every layout
            // ConvertStyle builds.
            LayoutStyleList = new ObservableCollection<LayoutStyleItem>()
            {
                new LayoutStyleItem(1,"RIGHT","CENTER",45),
                new LayoutStyleItem(0,"CENTER","CENTER",1),
                new LayoutStyleItem(2,"LEFT","CENTER",35),
                new LayoutStyleItem(0,"CENTER","CENTER",1),
                new LayoutStyleItem(3,"LEFT","CENTER",18)
            };
        }

        /// <summary>
        /// Wraps RegularContents under the single key "regularContents" and serializes without
        /// indentation, giving {"regularContents":[...]}; a null collection is written as that
        /// key's value.
        /// </summary>
        public string getRegularContents()
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["regularContents"] = RegularContents;
            return iJsonConvert.SerializeObject(dic, Formatting.None);
        }

        /// <summary>
        /// Rebuilds LayoutStyleList for the selected style and keeps the vertical alignment of the
        /// current first entry. SelectedStyle must not be null, because its Svalue is read
        /// unconditionally.
        /// </summary>
        public void ConvertStyle()
        {
            string align = "";
            // A null or empty list has no alignment to carry over, so "CENTER" is used; otherwise
            // the first entry's VerticalAlignment is applied to every new entry.
            if (LayoutStyleList == null)
            {
                align = "CENTER";
            }
            else if (LayoutStyleList.Count > 0)
            {
                align = LayoutStyleList[0].VerticalAlignment;
            }
            else
            {
                align = "CENTER";
            }

            // The list is replaced before the switch, so an unrecognized Svalue leaves an empty
            // layout instead of the previous one.
            LayoutStyleList = new ObservableCollection<LayoutStyleItem>();

            switch (SelectedStyle.Svalue)
            {
                // Style "1" has five entries: items 1, 2 and 3 aligned right, left and left,
                // separated by two "CENTER" entries of 1, with widths 45 + 1 + 35 + 1 + 18 = 100.
                case "1":
                    LayoutStyleItem item1 = new LayoutStyleItem(1, "RIGHT", align, 45);
                    LayoutStyleItem item2 = new LayoutStyleItem(0, "CENTER", align, 1);
                    LayoutStyleItem item3 = new LayoutStyleItem(2, "LEFT", align, 35);
                    LayoutStyleItem item4 = new LayoutStyleItem(0, "CENTER", align, 1);
                    LayoutStyleItem item5 = new LayoutStyleItem(3, "LEFT", align, 18);
                    LayoutStyleList.Add(item1);
                    LayoutStyleList.Add(item2);
                    LayoutStyleList.Add(item3);
                    LayoutStyleList.Add(item4);
                    LayoutStyleList.Add(item5);
                    break;


                // Style "2" has three entries: item 1 right-aligned at 50, a "CENTER" entry of 1,
                // and item 4 left-aligned at 49.
                case "2":
                    LayoutStyleItem item6 = new LayoutStyleItem(1, "RIGHT", align, 50);
                    LayoutStyleItem item7 = new LayoutStyleItem(0, "CENTER", align, 1);
                    LayoutStyleItem item8 = new LayoutStyleItem(4, "LEFT", align, 49);
                    LayoutStyleList.Add(item6);
                    LayoutStyleList.Add(item7);
                    LayoutStyleList.Add(item8);
                    break;

                // Style "3" matches style "2" except that item 4 is centred instead of
                // left-aligned.
                case "3":
                    LayoutStyleItem item9 = new LayoutStyleItem(1, "RIGHT", align, 50);
                    LayoutStyleItem item10 = new LayoutStyleItem(0, "CENTER", align, 1);
                    LayoutStyleItem item11 = new LayoutStyleItem(4, "CENTER", align, 49);
                    LayoutStyleList.Add(item9);
                    LayoutStyleList.Add(item10);
                    LayoutStyleList.Add(item11);
                    break;
                // Style "4" has a "CENTER" entry of 1 followed by item 2 left-aligned at 99.
                case "4":
                    LayoutStyleItem item12 = new LayoutStyleItem(0, "CENTER", align, 1);
                    LayoutStyleItem item13 = new LayoutStyleItem(2, "LEFT", align, 99);
                    LayoutStyleList.Add(item12);
                    LayoutStyleList.Add(item13);
                    break;

                default:
                    break;
            }


        }



        #endregion
    }
}
