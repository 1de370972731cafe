/*
 * Models an analog clock module in the shape it is written to JSON. AnalogClock owns the scale,
 * hand, background, date and text objects and sets their defaults in its constructor. Each class
 * maps its properties to lowercase JSON keys through JsonProperty, so renaming a C# property
 * leaves the output unchanged, but changing an attribute name changes it. For program types that
 * pass IsJtProgram, the constructor switches the face and hands to bundled image file names and
 * sets Useimg. AnalogClockScale ties its height and text font size to its width, and
 * AnalogClockDate fills its weekday names from the resource dictionary.
 */
using System;
using Newtonsoft.Json.Linq;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel.ColorfulText;
using Brireria.Core.Program.Models.JsonModel.RichText;
using System.Collections.ObjectModel;
using Brireria.Base.Utils.Helper;

namespace Brireria.Core.Program.Models.JsonModel.AnalogClockMedia
{
    /// <summary>
    /// Time zone and GMT offset are kept as two separate strings, defaulting to the Shanghai zone
    /// and +08:00. Colors are eight-digit hex strings with the alpha byte first, so the
    /// background's leading 00 makes it fully transparent.
    /// </summary>
    public class AnalogClock
    {
        /// <summary>
        /// 默认时区
        /// </summary>
        public const string DEFAULT_TIME_ZONE = "Asia/Shanghai";

        /// <summary>
        /// 默认时差
        /// </summary>
        public const string DEFAULT_GMT = "GMT+08:00";

        /// <summary>
        /// 默认小时标尺颜色
        /// </summary>
        public const string DEFAULT_HOURSCALE_COLOR = "#FF25BA00";

        /// <summary>
        /// 默认分钟标尺颜色
        /// </summary>
        public const string DEFAULT_MINUTESCALE_COLOR = "#FF0082F4";

        /// <summary>
        /// 默认小时针颜色
        /// </summary>
        public const string DEFAULT_HOURHAND_COLOR = "#FFF4EC00";

        /// <summary>
        /// 默认分钟针颜色
        /// </summary>
        public const string DEFAULT_MINUTEHAND_COLOR = "#FF25BA00";

        /// <summary>
        /// 默认秒针颜色
        /// </summary>
        public const string DEFAULT_SECONDHAND_COLOR = "#FFFF2828";
        /// <summary>
        /// 默认背景
        /// </summary>
        public const string DEFAULT_BACKGROUND_COLOR = "#00000000";

        /// <summary>
        /// 小时标尺大小
        /// </summary>
        public const int DEFAULT_HOURSCALE_SIZE = 8;

        /// <summary>
        /// 默认分钟标尺
        /// </summary>
        public const int DEFAULT_MINUTESCALE_SIZE = 5;


        #region 图片目录+文件名
        /// <summary>
        /// 表盘底图文件名
        /// </summary>
        private const string BACKGROUND_IMG = "clock01.png";

        /// <summary>
        /// 时针图文件名
        /// </summary>
        private const string H_HAND_IMG = "hHand.png";

        /// <summary>
        /// 分针图文件名
        /// </summary>
        private const string M_HAND_IMG = "mHand.png";

        /// <summary>
        /// 秒针图文件名
        /// </summary>
        private const string S_HAND_IMG = "sHand.png";

        /// <summary>
        /// 表盘默认图片目录
        /// </summary>
        public static string BackgroundImgPath => AppContext.BaseDirectory + "Images\\AnalogClock";
        #endregion

        /// <summary>
        /// Every hand and scale object must be created before the branch below, because that branch
        /// overwrites their Drawable and IsEnable values.
        /// </summary>
        public AnalogClock(ProgramType programType = ProgramType.Common)
        {
            this.Text = new AnalogClockText();
            this.Date = new AnalogClockDate();
            // The object initializer runs after the AnalogClockScale constructor, so
            // TextAttributes already exists when Width is set. Setting Width to 8 also makes
            // Height 8 and the scale text font size 8; for the minute scale all three become 5.
            this.HourScale = new AnalogClockScale(DEFAULT_HOURSCALE_COLOR) { Width = DEFAULT_HOURSCALE_SIZE };
            this.MinuteScale = new AnalogClockScale(DEFAULT_MINUTESCALE_COLOR) { Width = DEFAULT_MINUTESCALE_SIZE };
            this.HourHand = new AnalogClockHand(DEFAULT_HOURHAND_COLOR);
            this.MinuteHand = new AnalogClockHand(DEFAULT_MINUTEHAND_COLOR);
            // Only the second hand is switched on by default. The hour, minute and background
            // objects leave IsEnable null.
            this.SecondHand = new AnalogClockHand(DEFAULT_SECONDHAND_COLOR) { IsEnable = true };
            this.Background = new AnalogClockHand(DEFAULT_BACKGROUND_COLOR);
            this.TimeZone = DEFAULT_TIME_ZONE;
            this.Gmt = DEFAULT_GMT;
            // In the image-based variant, the dial and all three hands get bundled file names, the
            // second hand is hidden again, and Useimg becomes true. Outside this branch, every
            // Drawable stays an empty string and Useimg stays false.
            if (programType.IsJtProgram())
            {
                this.Background.Drawable = BACKGROUND_IMG;
                this.SecondHand.IsEnable = false;
                this.SecondHand.Drawable = S_HAND_IMG;
                this.HourHand.Drawable = H_HAND_IMG;
                this.MinuteHand.Drawable = M_HAND_IMG;
                this.Useimg = true;
            }
        }

        /// <summary>
        /// 节目模块时区，字符串（dsp java互通）
        /// </summary>
        [Newtonsoft.Json.JsonProperty("zone")]
        public string TimeZone { get; set; }

        /// <summary>
        /// 节目模块区域id
        /// </summary>
        [Newtonsoft.Json.JsonProperty("gmt")]
        public string Gmt { get; set; }

        /// <summary>
        /// 小时标尺。
        /// </summary>
        [Newtonsoft.Json.JsonProperty("hourScale")]
        public AnalogClockScale HourScale { get; set; }

        /// <summary>
        /// 分钟标尺。
        /// </summary>
        [Newtonsoft.Json.JsonProperty("minuteScale")]
        public AnalogClockScale MinuteScale { get; set; }

        /// <summary>
        /// 小时针。
        /// </summary>
        [Newtonsoft.Json.JsonProperty("hourHand")]
        public AnalogClockHand HourHand { get; set; }

        /// <summary>
        /// 分钟针。
        /// </summary>
        [Newtonsoft.Json.JsonProperty("minuteHand")]
        public AnalogClockHand MinuteHand { get; set; }

        /// <summary>
        /// 秒针。
        /// </summary>
        [Newtonsoft.Json.JsonProperty("secondHand")]
        public AnalogClockHand SecondHand { get; set; }

        /// <summary>
        /// 表盘背景。
        /// </summary>
        [Newtonsoft.Json.JsonProperty("background")]
        public AnalogClockHand Background { get; set; }

        /// <summary>
        /// 日期文本
        /// </summary>
        [Newtonsoft.Json.JsonProperty("date")]
        public AnalogClockDate Date { get; set; }

        /// <summary>
        /// 时钟文字
        /// </summary>
        [Newtonsoft.Json.JsonProperty("text")]
        public AnalogClockText Text { get; set; }

        /// <summary>
        /// Serialized as "useimg". It becomes true only in the constructor's IsJtProgram branch,
        /// unless a caller or incoming JSON sets it.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("useimg")]
        public bool Useimg { get; set; } = false;
    }

    /// <summary>
    /// Date text shown with the clock. It is off by default because IsEnable is a plain bool that
    /// starts false. The default Regular pattern gives a two-digit day, a two-digit month and a
    /// four-digit year separated by slashes, then a newline and the weekday label taken from
    /// WeekTemplates.
    /// </summary>
    public class AnalogClockDate
    {
        public AnalogClockDate()
        {
            // Holds seven labels indexed from Sunday (0) to Saturday (6), read from the resource
            // dictionary at construction time, so they reflect whatever resources are loaded at
            // that moment. When JSON is read, ObjectCreationHandling.Replace makes an incoming
            // weekTemplates list replace these seven entries instead of being appended to them.
            this.WeekTemplates = new ObservableCollection<string>()
            {
                ResourceDictionaryManager.GetResource("Sunday"),
                ResourceDictionaryManager.GetResource("Monday"),
                ResourceDictionaryManager.GetResource("Tuesday"),
                ResourceDictionaryManager.GetResource("Wednesday"),
                ResourceDictionaryManager.GetResource("Thursday"),
                ResourceDictionaryManager.GetResource("Friday"),
                ResourceDictionaryManager.GetResource("Saturday"),
            };
        }

        /// <summary>
        /// 是否启用
        /// </summary>
        [Newtonsoft.Json.JsonProperty("enable")]
        public bool IsEnable { get; set; }

        /// <summary>
        /// 日期格式
        /// </summary>
        [Newtonsoft.Json.JsonProperty("regular")]
        public string Regular { get; set; } = "$dd/$MM/$yyyy\n$E";

        /// <summary>
        /// 星期几文本参数
        /// </summary>
        [Newtonsoft.Json.JsonProperty("weekTemplates", ObjectCreationHandling = Newtonsoft.Json.ObjectCreationHandling.Replace)]
        public ObservableCollection<string> WeekTemplates { get; set; }

        /// <summary>
        /// 时钟文字属性
        /// </summary>
        [Newtonsoft.Json.JsonProperty("textAttributes")]
        public TextProperty TextAttributes { get; set; } = new TextProperty();
    }

    /// <summary>
    /// 节目模块时针，分针，秒针，表盘背景
    /// </summary>
    public class AnalogClockHand
    {
        /// <summary>
        /// Also used for the dial background, where Color fills the face and Drawable names an
        /// image. Drawable starts as an empty string, not null, and IsEnable stays null unless set.
        /// </summary>
        public AnalogClockHand(string color)
        {
            this.Color = color;
            this.Drawable = string.Empty;
        }


        /// <summary>
        /// 指针是否可见
        /// </summary>
        [Newtonsoft.Json.JsonProperty("enable")]
        public bool? IsEnable { get; set; }

        /// <summary>
        /// 指针颜色
        /// </summary>
        [Newtonsoft.Json.JsonProperty("color")]
        public string Color { get; set; }

        /// <summary>
        /// 自定义指针的图片
        /// </summary>
        [Newtonsoft.Json.JsonProperty("drawable")]
        public string Drawable { get; set; }
    }

    /// <summary>
    /// 节目模块时针，分针，秒针的图片
    /// </summary>
    public class AnalogClockHandImage
    {
        /// <summary>
        /// Each image name starts as an empty string, never null.
        /// </summary>
        public string HourHandImg { get; set; } = string.Empty;
        public string MinuteHandImg { get; set; } = string.Empty;
        public string SecondHandImg { get; set; } = string.Empty;

    }

    /// <summary>
    /// 节目模块时针分针秒针小时参考线分钟参考线表盘
    /// </summary>
    public class AnalogClockScale
    {
        /// <summary>
        /// Backing value for Width only. Height and the font size are copied from it on every set
        /// and are not derived from it afterwards.
        /// </summary>
        private int _width;
        /// <summary>
        /// TextAttributes is created here because the Width setter writes into its font. Newtonsoft
        /// builds this class through this single parameterized constructor, passing the JSON
        /// "color" value as the color argument, and then sets the remaining properties.
        /// </summary>
        public AnalogClockScale(string color)
        {
            this.IsEnable = true;
            this.Color = color;
            this.TextAttributes = new TextProperty();
        }

        /// <summary>
        /// 是否可见
        /// </summary>
        [Newtonsoft.Json.JsonProperty("enable")]
        public bool IsEnable { get; set; }

        /// <summary>
        /// 指针形状
        /// </summary>
        [Newtonsoft.Json.JsonProperty("shape")]
        public ScaleShape ShapeType { get; set; }

        /// <summary>
        /// 宽度
        /// </summary>
        [Newtonsoft.Json.JsonProperty("width")]
        public int Width
        {
            get
            {
                return _width;
            }
            set
            {
                // For example, Width = 8 gives Height 8 and font size 8. Height can still be set
                // on its own afterwards, and a JSON "height" or "textAttributes" value read after
                // "width" overrides what this setter wrote. TextAttributes and its Font must be
                // non-null here, or the set throws.
                this._width = value;
                this.Height = value;
                this.TextAttributes.Font.Size = value;
            }
        }

        /// <summary>
        /// 高度
        /// </summary>
        [Newtonsoft.Json.JsonProperty("height")]
        public int Height { get; set; }

        /// <summary>
        /// 颜色
        /// </summary>
        [Newtonsoft.Json.JsonProperty("color")]
        public string Color { get; set; }

        /// <summary>
        /// 标尺上文本的属性
        /// </summary>
        [Newtonsoft.Json.JsonProperty("textAttributes")]
        public TextProperty TextAttributes { get; set; }
    }

    /// <summary>
    /// 时钟文字
    /// </summary>
    public class AnalogClockText
    {

        /// <summary>
        /// 是否启用
        /// </summary>
        [Newtonsoft.Json.JsonProperty("enable")]
        public bool IsEnable { get; set; }

        /// <summary>
        /// 支持以下：
        /// $dd->两位日
        /// $yyyy->四位年
        /// $MM->两位月
        /// $y->一位年
        /// $yy->两位年
        /// $M->一位月
        /// $d->一位日
        /// $H->一位时
        /// $h->一位时（12制）
        /// $m->一位分钟
        /// $s->一位秒
        /// $E->星期几（对应模板）
        /// </summary>
        [Newtonsoft.Json.JsonProperty("text")]
        public string TextInfo { get; set; } = string.Empty;

        /// <summary>
        /// 数字文本参数
        /// </summary>
        [Newtonsoft.Json.JsonProperty("textAttributes")]
        public TextProperty TextAttributes { get; set; } = new TextProperty();
    }
}
