/*
 * Holds the settings and live display state of a weather media element. Members marked for JSON
 * make up the saved configuration: area, temperature unit, the Regular template text, effects,
 * refresh period, text attributes, source, language, city code and wind settings. JsonIgnore
 * members carry runtime values, resource-based labels and Visibility flags for the view. The
 * constructor creates the area, effects and text defaults, then takes the language from the app
 * config; SetCodeValue picks a default city for that language and fills Regular. Regular holds one
 * line per selected item, built from the default list only while blank, or rebuilt from an edited
 * list by the overload.
 */
using Brireria.Base.Utils.Helper;
using Brireria.Base.Uitls.Models;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel.RichText;
using System.Text;
using System.Windows;
using Newtonsoft.Json;
using Brireria.Core.Program.Models.JsonModel.WeatherMedia.RealTimeMedia;

namespace Brireria.Core.Program.Models.JsonModel.WeatherMedia;

public class WeatherMediaInfo : ViewModelBase
{
    public event Action<object, EventArgs>? FontStyleChanged;

    /// <summary>
    /// 加载数据
    /// </summary>
    [JsonIgnore]
    public bool IsLoadingInfo = true;

    /// <summary>
    /// 显示列表
    /// </summary>
    public List<EnvironmentDataItem> DisItems { get; set; }

    /// <summary>
    /// 滚动速度等级
    /// </summary>
    private int _speedLevel = 3;

    /// <summary>
    /// Defaults to 160 and is not tied to SpeedLevel here, so changing one does not change the
    /// other.
    /// </summary>
    private int _speedPx = 160;

    /// <summary>
    /// 加粗
    /// </summary>
    private bool _isBoldChecked;

    /// <summary>
    /// Bold and italic flags are not saved; the saved font style lives in TextInfo.Font.Style.
    /// </summary>
    [JsonIgnore]
    public bool IsBoldChecked
    {
        get { return _isBoldChecked; }
        set { SetProperty(ref _isBoldChecked, value); }
    }

    /// <summary>
    /// 斜体
    /// </summary>
    private bool _isItalicChecked;

    [JsonIgnore]
    public bool IsItalicChecked
    {
        get { return _isItalicChecked; }
        set { SetProperty(ref _isItalicChecked, value); }
    }

    /// <summary>
    /// 滚动速度 
    /// </summary>
    public int SpeedLevel
    {
        get { return _speedLevel; }
        set { SetProperty(ref _speedLevel, value); }
    }

    /// <summary>
    /// 滚动速度 
    /// </summary>
    public int SpeedPx
    {
        get { return _speedPx; }
        set { SetProperty(ref _speedPx, value); }
    }

    /// <summary>
    /// 区域信息
    /// </summary>
    private AreaAttribute _areaAttribute;

    [JsonProperty("area")]
    public AreaAttribute AreaAttribute
    {
        get { return _areaAttribute; }
        set { SetProperty(ref _areaAttribute, value); }
    }

    /// <summary>
    /// 温度单位
    /// </summary>
    private TemperatureUnit _temperatureUnit;

    [JsonProperty("temperatureUnit")]
    public TemperatureUnit TemperatureUnit
    {
        get { return _temperatureUnit; }
        set { SetProperty(ref _temperatureUnit, value); }
    }

    /// <summary>
    /// 正则表达式
    /// </summary>
    private string _regular = "";

    /// <summary>
    /// Written by both SetRegular methods; the parameterless one fills it only when it is blank, so
    /// a saved template survives construction and language changes.
    /// </summary>
    [JsonProperty("regular")]
    public string Regular
    {
        get { return _regular; }
        set { SetProperty(ref _regular, value); }
    }

    /// <summary>
    /// 是否单行展示
    /// </summary>
    private bool _isShowInOneLine;

    [JsonProperty("isShowInOneLine")]
    public bool IsShowInOneLine
    {
        get { return _isShowInOneLine; }
        set { SetProperty(ref _isShowInOneLine, value); }
    }

    /// <summary>
    /// 动画效果
    /// </summary>
    private CopyOfScrollEffect _effects;

    [JsonProperty("effects")]
    public CopyOfScrollEffect Effects
    {
        get { return _effects; }
        set { SetProperty(ref _effects, value); }
    }

    /// <summary>
    /// 刷新频率
    /// </summary>
    private long _refreshPeriod;

    /// <summary>
    /// The constructor default is 60000, which its comment marks as one minute, so the value is in
    /// milliseconds.
    /// </summary>
    [JsonProperty("refreshPeriod")]
    public long RefreshPeriod
    {
        get { return _refreshPeriod; }
        set { SetProperty(ref _refreshPeriod, value); }
    }

    /// <summary>
    /// 文字属性
    /// </summary>
    private TextProperty _textInfo;

    [JsonProperty("textAttributes")]
    public TextProperty TextInfo
    {
        get { return _textInfo; }
        set { SetProperty(ref _textInfo, value); }
    }

    /// <summary>
    /// 是否显示单位
    /// </summary>
    private bool _isShowUnit;

    [JsonProperty("isShowUnit")]
    public bool IsShowUnit
    {
        get { return _isShowUnit; }
        set { SetProperty(ref _isShowUnit, value); }
    }

    /// <summary>
    /// 信息源分类
    /// </summary>
    private int _weatherSource = 1;

    /// <summary>
    /// Every branch of SetCodeValue sets this to 1.
    /// </summary>
    [JsonProperty("weatherSource")]
    public int WeatherSource
    {
        get { return _weatherSource; }
        set { SetProperty(ref _weatherSource, value); }
    }

    /// <summary>
    /// 语言
    /// </summary>
    private string _language;

    [JsonProperty("language")]
    public string Language
    {
        get { return _language; }
        set { SetProperty(ref _language, value); }
    }

    private string _cityNewCode;

    [JsonProperty("cityNewCode")]
    public string CityNewCode
    {
        get { return _cityNewCode; }
        set { SetProperty(ref _cityNewCode, value); }
    }

    /// <summary>
    /// 风力 大小 单位m/s
    /// </summary>
    private string _windSpeedUnit = "m";

    /// <summary>
    /// Default wind settings are "m" and "wind_sc"; they are stored and serialized as given.
    /// </summary>
    [JsonProperty("windSpeedUnit")]
    public string WindSpeedUnit
    {
        get { return _windSpeedUnit; }
        set { SetProperty(ref _windSpeedUnit, value); }
    }

    /// <summary>
    /// 风力 等级
    /// </summary>
    private string _windType = "wind_sc";

    [JsonProperty("windType")]
    public string WindType
    {
        get { return _windType; }
        set { SetProperty(ref _windType, value); }
    }

    /// <summary>
    /// 文字平滑
    /// </summary>
    private bool _textAntialiasing;

    [JsonProperty("textAntialiasing")]
    public bool TextAntialiasing
    {
        get { return _textAntialiasing; }
        set { SetProperty(ref _textAntialiasing, value); }
    }

    /// <summary>
    /// 固定文本
    /// </summary>
    private string _fixedText = "";

    [JsonIgnore]
    public string FixedText
    {
        get { return _fixedText; }
        set
        {
            SetProperty(ref _fixedText, value);

            // Reads the stored value after SetProperty, so the assigned string must not be null;
            // "" gives Collapsed and any non-empty text gives Visible.
            FixedTextVisibility = FixedText.Length > 0
                ? Visibility.Visible
                : Visibility.Collapsed;
        }
    }

    /// <summary>
    /// 天气
    /// </summary>
    private string _weather;

    [JsonIgnore]
    public string Weather
    {
        get { return _weather; }
        set
        {
            SetProperty(ref _weather, value);
        }
    }

    /// <summary>
    /// 温度
    /// </summary>
    private string _temperature;

    [JsonIgnore]
    public string Temperature
    {
        get { return _temperature; }
        set
        {
            SetProperty(ref _temperature, value);
        }
    }

    /// <summary>
    /// 实时温度
    /// </summary>
    private string _curTemperature;

    [JsonIgnore]
    public string CurTemperature
    {
        get { return _curTemperature; }
        set
        {
            SetProperty(ref _curTemperature, value);
        }
    }

    /// <summary>
    /// 湿度
    /// </summary>
    private string _humidity;

    [JsonIgnore]
    public string Humidity
    {
        get { return _humidity; }
        set
        {
            SetProperty(ref _humidity, value);
        }
    }

    /// <summary>
    /// 风力
    /// </summary>
    private string _windPower;

    [JsonIgnore]
    public string WindPower
    {
        get { return _windPower; }
        set
        {
            SetProperty(ref _windPower, value);
        }
    }

    /// <summary>
    /// 天气ItemName
    /// </summary>
    private string _weatherLable = ResourceDictionaryManager.GetResource("PLMWeather_Weather");

    [JsonIgnore]
    public string WeatherLable
    {
        get { return _weatherLable; }
        set
        {
            SetProperty(ref _weatherLable, value);
        }
    }

    /// <summary>
    /// 温度ItemName
    /// </summary>
    private string _temperatureLable = ResourceDictionaryManager.GetResource("PLMWeather_Temperature");

    [JsonIgnore]
    public string TemperatureLable
    {
        get { return _temperatureLable; }
        set
        {
            SetProperty(ref _temperatureLable, value);
        }
    }

    /// <summary>
    /// 风力ItemName
    /// </summary>
    private string _windPowerLable = ResourceDictionaryManager.GetResource("PLMWeather_WindPower");

    [JsonIgnore]
    public string WindPowerLable
    {
        get { return _windPowerLable; }
        set
        {
            SetProperty(ref _windPowerLable, value);
        }
    }

    /// <summary>
    /// 实时温度ItemName
    /// </summary>
    private string _curTempLable = ResourceDictionaryManager.GetResource("PLMWeather_CurTemperature");

    [JsonIgnore]
    public string CurTempLable
    {
        get { return _curTempLable; }
        set
        {
            SetProperty(ref _curTempLable, value);
        }
    }

    /// <summary>
    /// 湿度ItemName
    /// </summary>
    private string _humidityLable = ResourceDictionaryManager.GetResource("PLMWeather_Humidity");

    [JsonIgnore]
    public string HumidityLable
    {
        get { return _humidityLable; }
        set
        {
            SetProperty(ref _humidityLable, value);
        }
    }

    /// <summary>
    /// 单行模式
    /// </summary>
    private string _singleLineText;

    [JsonIgnore]
    public string SingleLineText
    {
        get { return _singleLineText; }
        set { SetProperty(ref _singleLineText, value); }
    }

    private Visibility _fixedTextVisibility = Visibility.Collapsed;

    [JsonIgnore]
    public Visibility FixedTextVisibility
    {
        get { return _fixedTextVisibility; }
        set { SetProperty(ref _fixedTextVisibility, value); }
    }

    /// <summary>
    /// Weather, temperature and wind visibilities start at Visibility.Visible, the enum's zero
    /// value, while current temperature, humidity, single-line and fixed-text visibilities start
    /// Collapsed.
    /// </summary>
    private Visibility _weatherVisibility;

    [JsonIgnore]
    public Visibility WeatherVisibility
    {
        get { return _weatherVisibility; }
        set { SetProperty(ref _weatherVisibility, value); }
    }

    private Visibility _tempVisibility;

    [JsonIgnore]
    public Visibility TempVisibility
    {
        get { return _tempVisibility; }
        set { SetProperty(ref _tempVisibility, value); }
    }

    private Visibility _curTempVisibility = Visibility.Collapsed;

    [JsonIgnore]
    public Visibility CurTempVisibility
    {
        get { return _curTempVisibility; }
        set { SetProperty(ref _curTempVisibility, value); }
    }

    private Visibility _humidityVisibility = Visibility.Collapsed;

    [JsonIgnore]
    public Visibility HumidityVisibility
    {
        get { return _humidityVisibility; }
        set { SetProperty(ref _humidityVisibility, value); }
    }

    private Visibility _windPowerVisibility;

    [JsonIgnore]
    public Visibility WindPowerVisibility
    {
        get { return _windPowerVisibility; }
        set { SetProperty(ref _windPowerVisibility, value); }
    }

    private Visibility _singleLineVisibility = Visibility.Collapsed;

    [JsonIgnore]
    public Visibility SingleLineVisibility
    {
        get { return _singleLineVisibility; }
        set { SetProperty(ref _singleLineVisibility, value); }
    }

    public WeatherMediaInfo()
    {
        // Must come before SetCodeValue, which writes AreaAttribute.City.
        AreaAttribute = new AreaAttribute();
        // Area and effects share the same handler, and the font gets FontPropertyChanged; both
        // handlers have empty bodies.
        AreaAttribute.PropertyChangedAction = AreaAttributePropertyChanged;

        Effects = new CopyOfScrollEffect
        {
            Speed = 0,
            MoveType = MoveType.MARQUEE_LEFT,

        };
        Effects.PropertyChangedAction = AreaAttributePropertyChanged;
        TextInfo = new TextProperty
        {
            TextColor = "#FF0000",
            Font = new CustomFont
            {
                Style = CustomFontStyle.NORMAL,
                Size = 20,
                IsUnderline = false,
                PropertyChangedAction = FontPropertyChanged
            },
            ShadowColor = "#00ff00",
            ShadowEnable = false,
            ShadowRadius = 0,
            ShadowDx = 0,
            ShadowDy = 0
        };

        // Language stores the config value as a string, but SetCodeValue reads the config again
        // rather than this property.
        Language = Config.CommonAppConfig.AppCurrentLanguage.ToString();
        // SetCodeValue ends by calling SetRegular, so the later SetRegular call normally finds
        // Regular already filled and leaves it alone.
        SetCodeValue();

        RefreshPeriod = 60000; //1分钟
        SetRegular();
        IsShowUnit = true;
    }

    private void AreaAttributePropertyChanged()
    {

    }

    private void FontPropertyChanged()
    {
    }

    /// <summary>
    /// 根据配置语言设置城市统一编码
    /// </summary>
    public void SetCodeValue()
    {
        string language = Config.CommonAppConfig.AppCurrentLanguage.ToString();

        // Switches on the enum's name; any value not listed falls back to the same city and code
        // as "ZH", and FR, KO, AR, IT and PT set an empty CityNewCode with only the city name.
        switch (language)
        {
            case "ZH":
                CityNewCode = "CN101010100";
                WeatherSource = 1;
                AreaAttribute.City = "北京";
                break;
            case "EN":
                CityNewCode = "US3290117";
                WeatherSource = 1;
                AreaAttribute.City = "New York";
                break;
            case "JP":
                CityNewCode = "JP1850147";
                WeatherSource = 1;
                AreaAttribute.City = "東京";
                break;
            case "ES":
                CityNewCode = "ES3117735";
                WeatherSource = 1;
                AreaAttribute.City = "Madrid";
                break;
            case "FR":
                CityNewCode = string.Empty;
                WeatherSource = 1;
                AreaAttribute.City = "Paris";
                break;
            case "KO":
                CityNewCode = string.Empty;
                WeatherSource = 1;
                AreaAttribute.City = "서울";
                break;
            case "AR":
                CityNewCode = string.Empty;
                WeatherSource = 1;
                AreaAttribute.City = "الرياض";
                break;
            case "IT":
                CityNewCode = string.Empty;
                WeatherSource = 1;
                AreaAttribute.City = "Roma";
                break;
            case "PT":
                CityNewCode = string.Empty;
                WeatherSource = 1;
                AreaAttribute.City = "Lisboa, Portugal";
                break;
            default:
                CityNewCode = "CN101010100";
                WeatherSource = 1;
                AreaAttribute.City = "北京";
                break;
        }
        // Refills Regular only if it is blank, so changing the language does not rebuild an
        // existing template.
        SetRegular();
    }

    /// <summary>
    /// 组装正则表达式的默认值
    /// </summary>
    public void SetRegular()
    {
        // Whitespace counts as blank here, so a template of only spaces is replaced.
        if (string.IsNullOrWhiteSpace(Regular))
        {
            // Only selected items from the default list are written; each line is Name, an ASCII
            // colon and Key, and key "$b" also gets the RT_Level resource text. For example,
            // selected items "Temp"/"$t" and "Wind"/"$b" give "Temp:$t\n" followed by "Wind:$b",
            // the level text and "\n".
            List<EnvironmentDataItem>? wtData = WeatherRTdataItems.SetWeatherDefault(false).ToList();
            StringBuilder sb1 = new StringBuilder();
            foreach (var item in wtData)
            {
                if (item.IsSelected)
                {
                    sb1.Append(item.Name);
                    sb1.Append(":");
                    sb1.Append(item.Key);
                    if (item.Key.Equals("$b"))
                    {
                        sb1.Append(ResourceDictionaryManager.GetResource("RT_Level"));
                    }
                    sb1.Append("\n");
                }
            }
            Regular = sb1.ToString();
        }
    }

    /// <summary>
    /// 组装正则表达式
    /// </summary>
    public void SetRegular(List<EnvironmentDataItem> lists, bool isJtProgram = false)
    {
        // A null or empty list leaves Regular unchanged rather than clearing it.
        if (lists == null || lists.Count == 0)
        {
            return;
        }
        var sb = new StringBuilder();
        foreach (var item in lists)
        {
            if (item.IsSelected)
            {
                // A non-blank NewName takes the place of the default Name.
                sb.Append(string.IsNullOrWhiteSpace(item.NewName) ? item.Name : item.NewName);
                // Uses the full-width colon '：', unlike the ASCII ':' in the parameterless
                // overload.
                sb.Append('：');
                sb.Append(item.Key);
                // The unit text is appended only for key "$b" when isJtProgram is true and a
                // UnitList exists; UnitIndex must then be a valid index into UnitList.
                if (item.Key.Equals("$b") & isJtProgram && item.UnitList != null)
                {
                    sb.Append(item.UnitList[item.UnitIndex]);
                }
                sb.Append('\n');
            }
        }
        // Always replaces the previous template; a list with no selected items yields an empty
        // string.
        Regular = sb.ToString();
    }
}
