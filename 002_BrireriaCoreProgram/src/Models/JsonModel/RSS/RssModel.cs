/*
 * Holds the RSS media settings for a program item in two forms. RssMediaInfo and its nested
 * RssTextAttribute are the JSON-serialized configuration: display switches, an update period in
 * milliseconds, a DisplayStyle, and one TextProperty each for title, publish time and body.
 * RssBindingInfo is a separate view-model in which every property is JsonIgnore. It carries the
 * text, visibility, font, decoration and color values for title, publish time and summary that a
 * view binds to. All three classes derive from ViewModelBase and route each setter through
 * SetProperty, and the constructors of RssMediaInfo and RssTextAttribute fill their nested objects
 * so neither starts with null sub-objects.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;
using Brireria.Core.Program.Helper;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel.RichText;
using System.Windows;
using System.Windows.Media;

namespace Brireria.Core.Program.Models.JsonModel.RSS
{
    /// <summary>
    /// RSS媒体信息数据绑定类
    /// </summary>
    public class RssBindingInfo : ViewModelBase
    {

        #region RSS标题
        /// <summary>
        /// RSS标题文字visibility
        /// </summary>
        private Visibility _titleVisible;
        /// <summary>
        /// Every property of RssBindingInfo carries JsonIgnore, so Newtonsoft neither writes nor
        /// reads any of them, and the class exists only for binding. This field has no initializer,
        /// so it starts as Visibility.Visible, the enum's zero value, unlike the publish time,
        /// which starts Collapsed.
        /// </summary>
        [JsonIgnore]
        public Visibility TitleVisible
        {
            get => _titleVisible;
            // Like every setter in this file, this one goes through ViewModelBase.SetProperty
            // instead of assigning the field directly, so whatever change handling SetProperty
            // performs applies to each property the same way.
            set => SetProperty(ref _titleVisible, value);
        }
        /// <summary>
        /// RSS标题文字内容
        /// </summary>
        private string _title;
        [JsonIgnore]
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }
        /// <summary>
        /// RSS标题文字大小
        /// </summary>
        private int _titleFontSize = 16;
        /// <summary>
        /// The title starts at size 16, while the publish time and summary start at 12, so the
        /// title renders larger until a caller sets another size.
        /// </summary>
        [JsonIgnore]
        public int TitleFontSize
        {
            get => _titleFontSize;
            set => SetProperty(ref _titleFontSize, value);
        }
        /// <summary>
        /// RSS标题字体
        /// </summary>
        private FontFamily _titleFontFamily = new FontFamily(CustomFontManager.DefaultFontName);
        /// <summary>
        /// Each RssBindingInfo instance builds its own FontFamily from
        /// CustomFontManager.DefaultFontName when it is constructed. The title, publish-time and
        /// summary fonts are therefore three separate objects, even though they name the same font.
        /// </summary>
        [JsonIgnore]
        public FontFamily TitleFontFamily
        {
            get => _titleFontFamily;
            set => SetProperty(ref _titleFontFamily, value);
        }
        /// <summary>
        /// RSS标题字体样式
        /// </summary>
        private FontStyle _titleFontStyle = FontStyles.Normal;
        [JsonIgnore]
        public FontStyle TitleFontStyle
        {
            get => _titleFontStyle;
            set => SetProperty(ref _titleFontStyle, value);
        }
        /// <summary>
        /// RSS标题字体粗细
        /// </summary>
        private FontWeight _titleFontWeight = FontWeights.Normal;
        [JsonIgnore]
        public FontWeight TitleFontWeight
        {
            get => _titleFontWeight;
            set => SetProperty(ref _titleFontWeight, value);
        }
        /// <summary>
        /// RSS标题字体格式
        /// </summary>
        private TextDecorationCollection _titleDC;
        /// <summary>
        /// Left null by default; in WPF a null TextDecorations value means no underline or
        /// strike-through is drawn.
        /// </summary>
        [JsonIgnore]
        public TextDecorationCollection TitleDC
        {
            get => _titleDC;
            set => SetProperty(ref _titleDC, value);
        }
        /// <summary>
        /// RSS标题字颜色
        /// </summary>
        private string _titleForColor = "#FF0000";
        /// <summary>
        /// Colors are held as #RRGGBB hex strings rather than brushes, and each of the three text
        /// parts starts with a different default string.
        /// </summary>
        [JsonIgnore]
        public string TitleForColor
        {
            get => _titleForColor;
            set => SetProperty(ref _titleForColor, value);
        }
        #endregion

        #region RSS发表时间
        /// <summary>
        /// RSS发表时间visibility
        /// </summary>
        private Visibility _pubTimeVisible = Visibility.Collapsed;
        /// <summary>
        /// Unlike the title, the publish time starts Collapsed, so it takes no layout space until
        /// something sets it to Visible.
        /// </summary>
        [JsonIgnore]
        public Visibility PubTimeVisible
        {
            get => _pubTimeVisible;
            set => SetProperty(ref _pubTimeVisible, value);
        }
        /// <summary>
        /// RSS发表时间文字内容
        /// </summary>
        private string _pubTime;
        /// <summary>
        /// The publish time is stored as already formatted text rather than as a DateTime, so any
        /// date formatting must happen before assignment.
        /// </summary>
        [JsonIgnore]
        public string PubTime
        {
            get => _pubTime;
            set => SetProperty(ref _pubTime, value);
        }
        /// <summary>
        /// RSS发表时间文字大小
        /// </summary>
        private int _pubTimeFontSize = 12;
        [JsonIgnore]
        public int PubTimeFontSize
        {
            get => _pubTimeFontSize;
            set => SetProperty(ref _pubTimeFontSize, value);
        }
        /// <summary>
        /// RSS发表时间字体
        /// </summary>
        private FontFamily _pubTimeFontFamily = new FontFamily(CustomFontManager.DefaultFontName);
        [JsonIgnore]
        public FontFamily PubTimeFontFamily
        {
            get => _pubTimeFontFamily;
            set => SetProperty(ref _pubTimeFontFamily, value);
        }
        /// <summary>
        /// RSS发表时间字体样式
        /// </summary>
        private FontStyle _pubTimeFontStyle = FontStyles.Normal;
        [JsonIgnore]
        public FontStyle PubTimeFontStyle
        {
            get => _pubTimeFontStyle;
            set => SetProperty(ref _pubTimeFontStyle, value);
        }
        /// <summary>
        /// RSS发表时间字体粗细
        /// </summary>
        private FontWeight _pubTimeFontWeight = FontWeights.Normal;
        [JsonIgnore]
        public FontWeight PubTimeFontWeight
        {
            get => _pubTimeFontWeight;
            set => SetProperty(ref _pubTimeFontWeight, value);
        }
        /// <summary>
        /// RSS发表时间字体格式
        /// </summary>
        private TextDecorationCollection _pubTimeDC;
        [JsonIgnore]
        public TextDecorationCollection PubTimeDC
        {
            get => _pubTimeDC;
            set => SetProperty(ref _pubTimeDC, value);
        }
        /// <summary>
        /// RSS发表时间字体颜色
        /// </summary>
        private string _pubTimeForColor = "#FFFF00";
        [JsonIgnore]
        public string PubTimeForColor
        {
            get => _pubTimeForColor;
            set => SetProperty(ref _pubTimeForColor, value);
        }
        #endregion

        #region RSS简述
        /// <summary>
        /// RSS简述文字内容
        /// </summary>
        private string _content;
        /// <summary>
        /// The summary region has no visibility property of its own, unlike the title and the
        /// publish time.
        /// </summary>
        [JsonIgnore]
        public string Content
        {
            get => _content;
            set => SetProperty(ref _content, value);
        }
        /// <summary>
        /// RSS简述文字大小
        /// </summary>
        private int _contentFontSize = 12;
        [JsonIgnore]
        public int ContentFontSize
        {
            get => _contentFontSize;
            set => SetProperty(ref _contentFontSize, value);
        }
        /// <summary>
        /// RSS简述字体
        /// </summary>
        private FontFamily _contentFontFamily = new FontFamily(CustomFontManager.DefaultFontName);
        [JsonIgnore]
        public FontFamily ContentFontFamily
        {
            get => _contentFontFamily;
            set => SetProperty(ref _contentFontFamily, value);
        }
        /// <summary>
        /// RSS简述字体样式
        /// </summary>
        private FontStyle _contentFontStyle = FontStyles.Normal;
        [JsonIgnore]
        public FontStyle ContentFontStyle
        {
            get => _contentFontStyle;
            set => SetProperty(ref _contentFontStyle, value);
        }
        /// <summary>
        /// RSS简述字体粗细
        /// </summary>
        private FontWeight _contentFontWeight = FontWeights.Normal;
        [JsonIgnore]
        public FontWeight ContentFontWeight
        {
            get => _contentFontWeight;
            set => SetProperty(ref _contentFontWeight, value);
        }

        /// <summary>
        /// RSS简述字体格式
        /// </summary>
        private TextDecorationCollection _contentDC;
        /// <summary>
        /// Null by default, like the title and publish-time decorations, meaning no decoration.
        /// </summary>
        [JsonIgnore]
        public TextDecorationCollection ContentDC
        {
            get => _contentDC;
            set => SetProperty(ref _contentDC, value);
        }
        /// <summary>
        /// RSS简述字体颜色
        /// </summary>
        private string _contentForColor = "#00FF00";
        /// <summary>
        /// The default summary color differs from both the title and the publish-time defaults.
        /// </summary>
        [JsonIgnore]
        public string ContentForColor
        {
            get => _contentForColor;
            set => SetProperty(ref _contentForColor, value);
        }
        #endregion
    }

    /// <summary>
    /// RSS媒体信息类（序列化）
    /// </summary>
    public class RssMediaInfo : ViewModelBase
    {

        /// <summary>
        /// 更新周期（单位：ms）
        /// </summary>
        private long _updatePeriod;
        /// <summary>
        /// The unit is milliseconds. The constructor sets 600000, which is 600 seconds, or ten
        /// minutes, between updates.
        /// </summary>
        [JsonProperty("updatePeriod")]
        public long UpdatePeriod
        {
            get => _updatePeriod;
            set => SetProperty(ref _updatePeriod, value);
        }

        /// <summary>
        /// 是否显示标题
        /// </summary>
        private bool _titleEnable = true;
        /// <summary>
        /// Only this flag defaults to true through its field initializer. BodyEnable is set to true
        /// in the constructor, while PubTimeEnable and BodyImageEnable stay false.
        /// </summary>
        [JsonProperty("titleEnable")]
        public bool TitleEnable
        {
            get => _titleEnable;
            set => SetProperty(ref _titleEnable, value);
        }

        /// <summary>
        /// 是否显示RSS发表时间
        /// </summary>
        private bool _pubTimeEnable;
        [JsonProperty("pubTimeEnable")]
        public bool PubTimeEnable
        {
            get => _pubTimeEnable;
            set => SetProperty(ref _pubTimeEnable, value);
        }

        /// <summary>
        /// 是否显示正文
        /// </summary>
        private bool _bodyEnable;
        [JsonProperty("bodyEnable")]
        public bool BodyEnable
        {
            get => _bodyEnable;
            set => SetProperty(ref _bodyEnable, value);
        }

        /// <summary>
        /// 是否显示正文中的图片
        /// </summary>
        private bool _bodyImageEnable;
        [JsonProperty("bodyImageEnable")]
        public bool BodyImageEnable
        {
            get => _bodyImageEnable;
            set => SetProperty(ref _bodyImageEnable, value);
        }

        /// <summary>
        /// RSS数据项显示样式
        /// </summary>
        private DisplayStyle _displayStyle;
        /// <summary>
        /// Assigned in the constructor with a page-switch setup, so a new RssMediaInfo never starts
        /// with a null DisplayStyle.
        /// </summary>
        [JsonProperty("displayStyle")]
        public DisplayStyle DisplayStyle
        {
            get => _displayStyle;
            set => SetProperty(ref _displayStyle, value);
        }

        /// <summary>
        /// 字符属性
        /// </summary>
        private RssTextAttribute _textAttributes;
        /// <summary>
        /// Serialized as textAttributes; it carries the per-part TextProperty settings, as opposed
        /// to the runtime values in RssBindingInfo.
        /// </summary>
        [JsonProperty("textAttributes")]
        public RssTextAttribute TextAttributes
        {
            get => _textAttributes;
            set => SetProperty(ref _textAttributes, value);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public RssMediaInfo()
        {
            // Body display is switched on here, and the title is switched on by its field
            // initializer, so a new item shows title and body but not the publish time or body
            // images.
            BodyEnable = true;

            // DisplayStyle's parameterless constructor already creates PageSwitchAttributes and
            // ScrollAttributes. This object initializer runs afterwards and replaces both. The
            // scroll attributes get an explicit ScrollEffect, and the page-switch attributes get a
            // fresh Animation in place of the one with Type 0 and Duration 1000 that
            // PageSwitchAttributes' own constructor makes.
            DisplayStyle = new DisplayStyle()
            {
                SingleLine = true,
                ScrollAttributes = new ScrollAttributes() { Effect = new ScrollEffect() },
                PageSwitchAttributes = new PageSwitchAttributes() { InAnimation = new Animation() }
            };

            // Overrides the STATIC type chosen by DisplayStyle's parameterless constructor. No
            // PropertyChangedAction is attached yet, so DisplayStyle's Type handler invokes
            // nothing at this point.
            DisplayStyle.Type = SwitchingType.PAGE_SWITCH;

            // 600000 ms is ten minutes.
            UpdatePeriod = 600000;

            // RssTextAttribute's constructor creates all three TextProperty objects, so Title,
            // PubTime and Body are non-null on a new RssMediaInfo.
            TextAttributes = new RssTextAttribute();
        }
    }


    /// <summary>
    /// RSS链接文件中的字符属性
    /// </summary>
    public class RssTextAttribute : ViewModelBase
    {
        /// <summary>
        /// predef/RichText/RssLink.txt 方案
        /// </summary>
        public RssTextAttribute()
        {
            // If the JSON omits title, pubTime or body, the instance created here is kept after
            // deserialization, so a missing key leaves a default TextProperty rather than null.
            Title = new TextProperty();
            PubTime = new TextProperty();
            Body = new TextProperty();
        }

        /// <summary>
        /// RSS标题
        /// </summary>
        private TextProperty _title;
        [JsonProperty("title")]
        public TextProperty Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        /// <summary>
        /// RSS发表时间
        /// </summary>
        private TextProperty _pubTime;
        [JsonProperty("pubTime")]
        public TextProperty PubTime
        {
            get => _pubTime;
            set => SetProperty(ref _pubTime, value);
        }

        /// <summary>
        /// RSS简述
        /// </summary>
        private TextProperty _body;
        [JsonProperty("body")]
        public TextProperty Body
        {
            get => _body;
            set => SetProperty(ref _body, value);
        }
    }
}
