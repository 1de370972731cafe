/*
 * Models styled, paged text content and the style records it points to, for Newtonsoft.Json
 * serialization and UI binding. RichTextInfo owns a RichTextContent whose Paragraphs hold Lines
 * made of Seg pieces. Each Seg names a TextAttribute by AttributeKey, and that attribute carries a
 * TextProperty with font, colours, shadow and stroke. The constructor builds a minimal, consistent
 * tree: one attribute with key 0 and one seg that points at key 0 and holds the given text.
 * LineSpacing and LetterSpacing are views over the paragraphs rather than stored values, and
 * ScrollAttributes, TabScrollEffect and TwinkleAttributes hold animation settings.
 */
using MediaToolkit.Model;
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Helper;
using Brireria.Core.Program.Models.Enums;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Brireria.Core.Program.Models.JsonModel.RichText
{
    public class RichTextInfo : ViewModelBase
    {
        public const double AutoSizeScale = 0.72;

        /// <summary>
        /// Chains to the main constructor with an empty string, so a parameterless instance,
        /// including one Newtonsoft.Json creates before filling in values, starts with the full
        /// default tree.
        /// </summary>
        public RichTextInfo() : this("")
        {

        }

        /// <summary>
        /// 构造函数1
        /// </summary>
        /// <param name="Text">默认文本</param>
        /// <param name="fontSize">字体大小</param>
        public RichTextInfo(string Text, int fontSize = 20)
        {
            // ItemSource starts null, and fontSize reaches only the font of the single default
            // attribute; it is 20 when the argument is omitted.
            this.ItemSource = null;

            Content = new RichTextContent();
            // The default style table has exactly one entry, built with the default family from
            // CustomFontManager, normal style, no underline, an eight-digit hex background string
            // and a six-digit hex text colour string.
            Content.TextAttributes = new ObservableCollection<TextAttribute>(){
                new TextAttribute()
                {
                    // Key 0 must match the AttributeKey of the seg built below; renumbering one
                    // without the other leaves the seg pointing at no attribute.
                    Key = 0,
                    TextInfo = new TextProperty()
                    {
                        Font = new CustomFont(){
                            Family = new ObservableCollection<string>(){
                                CustomFontManager.DefaultFontName
                            },
                            Style = CustomFontStyle.NORMAL,
                            Size = fontSize,
                            IsUnderline = false
                        },
                        BackgroundColor = "#00000000",
                        TextColor = "#FF0000"
                    }
                },
            };
            // New content starts with AutoPaging switched on.
            Content.AutoPaging = true;
            // Builds one paragraph, centred both ways with zero letter and line spacing, holding
            // one line with one seg; the LineSpacing and LetterSpacing getters below read this
            // first paragraph.
            Content.Paragraphs = new ObservableCollection<Paragraph>()
            {
                new Paragraph()
                {
                    BackgroundColor = "#00000000",
                    HorizontalAlignment = "CENTER",
                    LetterSpacing = 0,
                    LineSpacing = 0,
                    VerticalAlignment = "CENTER",
                    Lines = new ObservableCollection<Line>()
                    {
                        new Line()
                        {
                            // The seg's Content replaces the resource default that Seg looks up on
                            // construction, so an empty Text gives an empty seg rather than the
                            // localized default text.
                            Segs = new ObservableCollection<Seg>(){ new Seg(){
                                AttributeKey = 0,
                                Content = Text
                            } }
                        }
                    }
                },
            };
            //滚动效果
            Content.DisplayStyle = new DisplayStyle()
            {
                //逐行切换
                Type = SwitchingType.STATIC,
                //文本以单行呈现
                SingleLine = true,
                ScrollAttributes = new ScrollAttributes()
                {
                    Effect = new ScrollEffect()
                    {
                        //向左滚动
                        MoveType = MoveType.MARQUEE_LEFT,
                        //速度:3
                        Speed = 3
                    }
                },
                PageSwitchAttributes = new PageSwitchAttributes()
                {
                    RemainDuration = 5000,
                    InAnimation = new Animation()
                    {
                        Type = 0,
                        Duration = 1000
                    }
                }
            };
        }

        /// <summary>
        /// 多语言字符
        /// </summary>
        private string itemSource;
        /// <summary>
        /// 多语言属性
        /// </summary>
        public string ItemSource
        {
            get { return itemSource; }
            set
            {
                SetProperty(ref itemSource, value, true);
            }
        }

        /// <summary>
        /// Content is replaced as a whole through SetProperty; the LineSpacing and LetterSpacing
        /// setters dereference it without a null check, so it must be non-null whenever they are
        /// used.
        /// </summary>
        [JsonProperty("content")]
        public RichTextContent Content
        {
            get { return _content; }
            set
            {
                SetProperty(ref _content, value, true);
            }
        }
        private RichTextContent _content;

        /// <summary>
        /// A public field rather than a property, starting true; JsonIgnore keeps it out of the
        /// JSON, and nothing in this class changes it.
        /// </summary>
        [JsonIgnore]
        public bool IsLoadingInfo = true;

        [JsonProperty("textAntialiasing")]
        public bool TextAntialiasing
        {
            set
            {
                SetProperty(ref this.textAntialiasing, value, true);
            }
            get
            {
                return this.textAntialiasing;
            }
        }
        private bool textAntialiasing;

        private string _richText = "";
        /// <summary>
        /// RichText has no JsonProperty attribute and passes its own name to SetProperty
        /// explicitly; it is not tied to Content, so setting it does not rebuild any segs.
        /// </summary>
        public string RichText
        {
            get
            {
                return _richText;
            }
            set
            {
                SetProperty(ref _richText, value, true, "RichText");
            }
        }

        /// <summary>
        /// Serialized as "type" and separate from Content.DisplayStyle.Type, which the constructor
        /// sets to STATIC; nothing here keeps the two equal.
        /// </summary>
        private SwitchingType _type;
        [JsonProperty("type")]
        public SwitchingType Type
        {
            set
            {
                SetProperty(ref _type, value, true);
            }
            get
            {
                return _type;
            }
        }

        /// <summary>
        /// Has no initial value, so PictureListSource stays null until it is assigned or read from
        /// "pictureList".
        /// </summary>
        private ObservableCollection<PictureItem> _pictureList;
        /// <summary>
        /// 图库数据源
        /// </summary>
        [JsonProperty("pictureList")]
        public ObservableCollection<PictureItem> PictureListSource
        {
            set
            {
                SetProperty(ref _pictureList, value, true);
            }
            get
            {
                return _pictureList;
            }
        }

        /// <summary>
        /// 选择轮播时长项
        /// </summary>
        public int _duritionType = 0;

        /// <summary>
        /// 自动调整字号
        /// </summary>
        [JsonProperty("IsAutoFontSize")]
        public bool IsAutoFontSize
        {
            // A plain auto-property that does not go through SetProperty, unlike most members
            // here; its JSON key keeps the capitalized name "IsAutoFontSize".
            get;
            set;
        }

        /// <summary>
        /// 时长类型
        /// </summary>
        [JsonProperty("duritionType")]
        public int DuritionType
        {
            // Reads and writes the public field _duritionType directly, bypassing SetProperty; the
            // field and the property are two routes to the same value, which starts at 0.
            get { return _duritionType; }
            set { _duritionType = value; }
        }

        /// <summary>
        /// Enum ToString yields the member name, so the default is the string "TOP"; the alignment
        /// is stored as text, not as the enum.
        /// </summary>
        private string _verTextAlignment = VTextAlignment.TOP.ToString();


        public string VerTextAlignment
        {
            get
            {
                return _verTextAlignment;
            }
            set
            {
                SetProperty(ref _verTextAlignment, value, true);
            }
        }

        /// <summary>
        /// Defaults to "LEFT" while the constructor's paragraph uses "CENTER"; these two alignment
        /// properties are independent of the Paragraph alignments, and nothing here copies one into
        /// the other.
        /// </summary>
        private string _horTextAlignment = "LEFT";

        public string HorTextAlignment
        {
            get
            {
                return _horTextAlignment;
            }
            set
            {
                SetProperty(ref _horTextAlignment, value, true);
            }
        }

        /// <summary>
        /// 第一段的行间距
        /// </summary>
        [JsonIgnore]
        public float LineSpacing
        {
            get
            {
                // Returns the first paragraph's spacing, or 0 when Content, Paragraphs or the
                // first paragraph is missing; with spacings 1.5 and 2.0 in two paragraphs, the
                // getter gives 1.5.
                return Content?.Paragraphs?.FirstOrDefault()?.LineSpacing ?? default;
            }
            set
            {
                // Writes every paragraph, not only the first, so setting 3 in that example leaves
                // both paragraphs at 3. A null Paragraphs list is skipped, but a null Content
                // throws NullReferenceException, and no SetProperty call is made for LineSpacing
                // itself.
                if (Content.Paragraphs == null)
                    return;
                foreach (var par in Content.Paragraphs)
                    par.LineSpacing = value;
            }
        }

        /// <summary>
        /// 第一段的字间距
        /// </summary>
        [JsonIgnore]
        public int LetterSpacing
        {
            get
            {
                // Follows the same rule as LineSpacing: the value is read from the first
                // paragraph, is 0 when absent, and is written to all paragraphs by the setter
                // below.
                return Content?.Paragraphs?.FirstOrDefault()?.LetterSpacing ?? default;
            }
            set
            {
                if (Content.Paragraphs == null)
                    return;
                foreach (var par in Content.Paragraphs)
                    par.LetterSpacing = value;
            }
        }

    }

    /// <summary>
    /// 滚动动画设置
    /// </summary>
    [Serializable]
    public class ScrollAttributes : ViewModelBase
    {
        /// <summary>
        /// Defaults to CLOCK_WISE at speed 60 and a TabEffects ScrollPixel of 1; the RichTextInfo
        /// constructor replaces the effect with MARQUEE_LEFT at speed 3 but keeps this TabEffects
        /// default.
        /// </summary>
        public ScrollAttributes()
        {
            // Assigns the backing field directly, so this initial effect does not pass through
            // SetProperty; TabEffects below does, because it is set through its property.
            effecs = new ScrollEffect()
            {
                MoveType = MoveType.CLOCK_WISE,
                Speed = 60
            };

            TabEffects = new TabScrollEffect()
            {
                ScrollPixel = 1
            };
        }

        /// <summary>
        /// 滚动效果
        /// </summary>
        private ScrollEffect effecs;
        /// <summary>
        /// The field is spelled effecs, but the JSON key is "effects", and that key is the name
        /// readers of the JSON must match.
        /// </summary>
        [JsonProperty("effects")]
        public ScrollEffect Effect
        {
            get { return effecs; }
            set
            {
                SetProperty(ref effecs, value, true);
            }
        }

        private TabScrollEffect _tabEffects;
        [JsonProperty("tabEffects")]
        public TabScrollEffect TabEffects
        {
            get { return _tabEffects; }
            set
            {
                SetProperty(ref _tabEffects, value, true);
            }
        }
    }

    /// <summary>
    /// A plain class outside ViewModelBase, so ScrollPixel and RemainDuration are stored without
    /// SetProperty; RemainDuration stays 0 unless set.
    /// </summary>
    public class TabScrollEffect
    {
        /// <summary>
        /// 滚动步长
        /// </summary>
        [JsonProperty("scrollPixel")]
        public float ScrollPixel { get; set; }

        /// <summary>
        /// 滚动停留时间
        /// </summary>
        [JsonProperty("remainDuration")]
        public int RemainDuration { get; set; }
    }

    [Serializable]
    public class Seg : ViewModelBase
    {
        /// <summary>
        /// Indexes into the owning content's TextAttributes by Key; 0 selects the default style
        /// that the RichTextInfo constructor creates.
        /// </summary>
        private int _attributeKey;
        /// <summary>
        /// 属性集合索引
        ///  0:默认风格
        ///  1-255 自定义关键字段
        /// </summary>
        [JsonProperty("attributeKey")]
        public int AttributeKey
        {
            get { return _attributeKey; }
            set
            {
                SetProperty(ref _attributeKey, value, true);
            }
        }

        /// <summary>
        /// Every new Seg looks up the "UC_CTextDefault" resource at construction, before any
        /// initializer or JSON value replaces it.
        /// </summary>
        private string _content = ResourceDictionaryManager.GetResource("UC_CTextDefault");

        [JsonProperty("content")]
        public string Content
        {
            get { return _content; }
            set
            {
                SetProperty(ref _content, value, true);
            }
        }
    }

    /// <summary>
    /// 关键字属性
    /// </summary>
    public class TextAttribute : ViewModelBase
    {
        private int key;

        private TextProperty textInfo;

        public TextAttribute()
        {
            // Fills textInfo so that a new attribute always has a style object; a null
            // "attributes" value in the JSON can still replace it.
            textInfo = new TextProperty();
        }

        /// <summary>
        /// 关键字属性索引（0：默认、1-128：关键字）默认1
        /// </summary>
        [JsonProperty("key")]
        public int Key
        {
            // This Key is the value a Seg.AttributeKey must equal in order to use this style.
            get { return key; }
            set { SetProperty(ref key, value, true); }
        }

        /// <summary>
        /// 关键字属性
        /// </summary>
        [JsonProperty("attributes")]
        public TextProperty TextInfo
        {
            get { return textInfo; }
            set
            {
                SetProperty(ref textInfo, value, true);
            }
        }
    }

    /// <summary>
    /// 文字样式
    /// </summary>
    [Serializable]
    public class TextProperty : ViewModelBase
    {
        public TextProperty()
        {
            // Subscribes to its own PropertyChanged so that colour changes can be forwarded to
            // PropertyChangedAction; this depends on SetProperty raising PropertyChanged with the
            // property's name.
            PropertyChanged += TextProperty_PropertyChanged;
        }

        private void TextProperty_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only TextColor is forwarded, and the callback receives the new colour string;
            // changes to font, background, shadow or stroke, or to fields inside Font, never
            // invoke it.
            if (e.PropertyName == "TextColor")
            {
                PropertyChangedAction?.Invoke(TextColor);
            }
        }

        /// <summary>
        /// Holds a single delegate set by the owner and is not serialized; assigning a new one
        /// replaces the earlier callback, and a null value means the call is skipped.
        /// </summary>
        [JsonIgnore]
        public Action<object> PropertyChangedAction { get; set; }

        private string _backgroundColor = "#00000000";
        /// <summary>
        /// 背景颜色
        /// </summary>
        [JsonProperty("backgroundColor")]
        public string BackgroundColor
        {
            get
            {
                // A null or empty stored background reads back as "#00000000", so the getter never
                // returns an empty string, though the field keeps what was set.
                if (!string.IsNullOrEmpty(_backgroundColor))
                    return _backgroundColor;
                else
                    return "#00000000";
            }
            set
            {
                SetProperty(ref _backgroundColor, value, true);
            }
        }

        /// <summary>
        /// The default here is an eight-digit string, while the RichTextInfo constructor assigns a
        /// six-digit one, so code reading TextColor has to accept both forms.
        /// </summary>
        private string _textColor = "#FFFF0000";
        /// <summary>
        /// 文字颜色
        /// </summary>
        [JsonProperty("textColor")]
        public string TextColor
        {
            get { return _textColor; }
            set
            {
                SetProperty(ref _textColor, value, true);
            }
        }

        /// <summary>
        /// Starts as a new CustomFont, so Font is non-null until it is replaced.
        /// </summary>
        private CustomFont _font = new CustomFont();
        [JsonProperty("font")]
        public CustomFont Font
        {
            get { return _font; }
            set
            {
                SetProperty(ref _font, value, true);
            }
        }

        private int _letterSpacing;
        /// <summary>
        /// 字间距
        /// </summary>
        [JsonProperty("letterSpacing")]
        public int LetterSpacing
        {
            get { return _letterSpacing; }
            set
            {
                SetProperty(ref _letterSpacing, value, true);
            }
        }

        private bool _shadowEnable;
        /// <summary>
        /// 阴影使能
        /// </summary>
        [JsonProperty("shadowEnable")]
        public bool ShadowEnable
        {
            get { return _shadowEnable; }
            set
            {
                SetProperty(ref _shadowEnable, value, true);
            }
        }

        private int _shadowRadius;
        /// <summary>
        /// 阴影半径
        /// </summary>
        [JsonProperty("shadowRadius")]
        public int ShadowRadius
        {
            get { return _shadowRadius; }
            set
            {
                SetProperty(ref _shadowRadius, value, true);
            }
        }

        private int _shadowDx;
        /// <summary>
        /// 阴影X轴偏移百分比
        /// </summary>
        [JsonProperty("shadowDx")]
        public int ShadowDx
        {
            get { return _shadowDx; }
            set
            {
                SetProperty(ref _shadowDx, value, true);
            }
        }

        private int _shadowDy;
        /// <summary>
        /// 阴影Y轴偏移百分比
        /// </summary>
        [JsonProperty("shadowDy")]
        public int ShadowDy
        {
            get { return _shadowDy; }
            set
            {
                SetProperty(ref _shadowDy, value, true);
            }
        }

        private string _shadowColor = "#00000000";
        /// <summary>
        /// 阴影颜色
        /// </summary>
        [JsonProperty("shadowColor")]
        public string ShadowColor
        {
            // Unlike BackgroundColor and StrokeColor, a null shadow colour reads as an empty
            // string rather than "#00000000", and an empty value is returned unchanged.
            get { return _shadowColor ?? ""; }
            set
            {
                SetProperty(ref _shadowColor, value, true);
            }
        }

        private bool _strokeEnable;
        /// <summary>
        /// 描边使能
        /// </summary>
        [JsonProperty("strokeEnable")]
        public bool StrokeEnable
        {
            get { return _strokeEnable; }
            set
            {
                SetProperty(ref _strokeEnable, value, true);
            }
        }

        private int _strokeWidth;
        /// <summary>
        /// 描边宽度
        /// </summary>
        [JsonProperty("strokeWidth")]
        public int StrokeWidth
        {
            get { return _strokeWidth; }
            set
            {
                SetProperty(ref _strokeWidth, value, true);
            }
        }

        private string _strokeColor = "#00000000";
        /// <summary>
        /// 描边颜色
        /// </summary>
        [JsonProperty("strokeColor")]
        public string StrokeColor
        {
            get
            {
                // Uses the same fallback as BackgroundColor: a null or empty stroke colour reads
                // as "#00000000".
                if (!string.IsNullOrEmpty(_strokeColor))
                    return _strokeColor;
                else
                    return "#00000000";
            }
            set
            {
                SetProperty(ref _strokeColor, value, true);
            }
        }
    }

    [Serializable]
    public class TwinkleAttributes : ViewModelBase
    {
        /// <summary>
        /// Enable starts false and Speed starts 0 until set; both go through SetProperty and are
        /// serialized as "enable" and "speed".
        /// </summary>
        public TwinkleAttributes()
        {
        }

        /// <summary>
        /// 使能
        /// </summary>
        private bool enable;

        [JsonProperty("enable")]
        public bool Enable
        {
            get { return enable; }
            set { SetProperty(ref enable, value, true); }
        }

        /// <summary>
        /// 闪烁速度
        /// </summary>
        private int speed;

        [JsonProperty("speed")]
        public int Speed
        {
            get { return speed; }
            set { SetProperty(ref speed, value, true); }
        }
    }
}
