/*
 * Holds the text and display settings of a colorful caption in the shape written to JSON, as a
 * change-notifying view model whose setters all go through SetProperty. The constructor fills in
 * the defaults: static type, a right-moving marquee at speed 3, zero offset, twinkle off, a
 * centered paragraph and a fresh ColorfulTextProperty. ColorfulTextMediaInfo creates one of these
 * and listens to its TextProperty, that property's Font and its EffectTypeInfo, but not to this
 * object itself.
 */
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel.RichText;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Newtonsoft.Json;
using System.Windows;

namespace Brireria.Core.Program.Models.JsonModel.ColorfulText
{
    /// <summary>
    /// 彩色字幕MediaContent信息
    /// </summary>
    public class ColorfulTextMediaContentInfo : ViewModelBase
    {
        /// <summary>
        /// 字幕内容节目内容
        /// </summary>
        private string _content = ResourceDictionaryManager.GetResource("UC_CTextDefault");

        /// <summary>
        /// 媒体类型有动态（滚动）和静（不滚动）态
        /// </summary>
        private string type;

        /// <summary>
        /// 分页属性
        /// </summary>
        private PageSwitchAttributes pageSwitchAttributes;

        /// <summary>
        /// 字幕闪烁属性
        /// </summary>
        private TwinkleAttributes twinkleAttributes;

        /// <summary>
        /// 滚动属性
        /// </summary>
        private ScrollAttributes scrollAttributes;

        /// <summary>
        /// 偏移量属性
        /// </summary>
        private OffsetAttributes offset;

        /// <summary>
        /// 字幕文字属性
        /// </summary>
        private ColorfulTextProperty _textProperty;

        /// <summary>
        /// 字幕段落属性
        /// </summary>
        private Paragraph paragraphAttributes;

        /// <summary>
        /// PageSwitchAttributes is not set here and stays null until it is assigned or read from
        /// JSON.
        /// </summary>
        public ColorfulTextMediaContentInfo()
        {
            // Scroll settings are filled in even though Type starts as "STATIC", so
            // ScrollAttributes and its Effect are non-null from construction.
            this.ScrollAttributes = new ScrollAttributes()
            {
                Effect = new ScrollEffect()
                {
                    MoveType = MoveType.MARQUEE_RIGHT,
                    Speed = 3,
                    IsHeadTail = false
                }
            };
            this.TextProperty = new ColorfulTextProperty();
            // Type is a free string. The documented values are "STATIC" and "DYNAMIC", and nothing
            // here checks the value.
            this.Type = "STATIC";
            this.Offset = new OffsetAttributes()
            {
                XOffset = 0,
                YOffset = 0
            };
            this.TwinkleAttributes = new TwinkleAttributes()
            {
                Enable = false,
                Speed = 0
            };
            // Alignment values are upper-case strings, not WPF enums, and are written to JSON as
            // these strings. A LineSpacing of 0 means no extra space between lines.
            this.ParagraphAttributes = new Paragraph()
            {
                VerticalAlignment = "CENTER",
                HorizontalAlignment = "CENTER",
                LineSpacing = 0
            };
        }

        /// <summary>
        /// 字幕内容节目内容
        /// </summary>
        [JsonProperty("content")]
        public string Content
        {
            get { return _content; }
            set
            {
                // A content change does not make the owning ColorfulTextMediaInfo redraw, because
                // its handlers watch only TextProperty, its Font and EffectTypeInfo.
                SetProperty(ref _content, value);
            }
        }
        /// <summary>
        /// 媒体类型
        /// STATIC--静态
        /// DYNAMIC--动态
        /// </summary>
        [JsonProperty("type")]
        public string Type
        {
            get { return type; }
            set
            {
                SetProperty(ref type, value);
            }
        }
        /// <summary>
        /// 文本视频翻页属性
        /// </summary>
        [JsonProperty("pageSwitchAttribute")]
        public PageSwitchAttributes PageSwitchAttributes
        {
            get { return pageSwitchAttributes; }
            set
            {
                SetProperty(ref pageSwitchAttributes, value);
            }
        }
        /// <summary>
        /// 字幕闪烁属性
        /// </summary>
        [JsonProperty("twinkleAttributes")]
        public TwinkleAttributes TwinkleAttributes
        {
            get { return twinkleAttributes; }
            set
            {
                SetProperty(ref twinkleAttributes, value);
            }
        }
        /// <summary>
        /// 字幕滚动属性
        /// </summary>
        [JsonProperty("scrollAttributes")]
        public ScrollAttributes ScrollAttributes
        {
            get { return scrollAttributes; }
            set
            {
                SetProperty(ref scrollAttributes, value);
            }
        }
        /// <summary>
        /// 字幕中每行文本的偏移量
        /// </summary>
        [JsonProperty("offset")]
        public OffsetAttributes Offset
        {
            get { return offset; }
            set
            {
                SetProperty(ref offset, value);
            }
        }
        /// <summary>
        /// 字幕文字属性
        /// </summary>
        [JsonProperty("textAttributes")]
        public ColorfulTextProperty TextProperty
        {
            get { return _textProperty; }
            set
            {
                // Replacing TextProperty does not move ColorfulTextMediaInfo's handlers, which
                // stay attached to the object that existed when its constructor ran.
                SetProperty(ref _textProperty, value);
            }
        }
        /// <summary>
        /// 字幕段落属性
        /// </summary>
        [JsonProperty("paragraphAttributes")]
        public Paragraph ParagraphAttributes
        {
            get { return paragraphAttributes; }
            set
            {
                SetProperty(ref paragraphAttributes, value);
            }
        }
    }
}
