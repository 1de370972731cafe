/*
 * Defines how a rich-text item switches content: its switching type, a single-line flag,
 * page-switch and scroll sub-settings, and a text offset, all serialized to JSON. The
 * parameterless constructor, which Newtonsoft uses, delegates to the bool? overload with false and
 * so produces a static layout. Passing true produces a scrolling layout. Both branches create
 * fresh PageSwitchAttributes, ScrollAttributes and OffsetAttributes, so none of the three is null
 * after construction. The object subscribes to its own PropertyChanged and forwards only Type
 * changes to PropertyChangedAction, which an owner assigns after construction.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;
using Brireria.Core.Program.Models.Enums;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Brireria.Core.Program.Models.JsonModel.RichText
{
    /// <summary>
    /// 富文本一级属性-节目静态数据主题数据属性
    /// </summary>
    [Serializable]
    public class DisplayStyle : ViewModelBase
    {
        /// <summary>
        /// 属性变更处理方法
        /// </summary>
        [JsonIgnore]
        public Action PropertyChangedAction;

        /// <summary>
        /// 默认构造函数(使用文件转换需要提供默认构造函数)
        /// </summary>
        public DisplayStyle() : this(false) { }

        /// <summary>
        /// 构造函数，表格默认向上滚动，其他默认静态显示
        /// </summary>
        public DisplayStyle(bool? isTable)
        {
            // Because the comparison is `== true`, both false and null fall into the else branch.
            // DisplayStyle(null) therefore gives the same STATIC setup as DisplayStyle(false).
            if (isTable == true)
            {
                Type = SwitchingType.SCROLL;
                PageSwitchAttributes = new PageSwitchAttributes();
                ScrollAttributes = new ScrollAttributes();
                TextOffset = new OffsetAttributes();

                // The marquee direction is set only if the freshly created ScrollAttributes
                // already has an Effect. Otherwise the table layout keeps SCROLL without a move
                // type being set here.
                if (ScrollAttributes?.Effect != null)
                {
                    ScrollAttributes.Effect.MoveType = MoveType.MARQUEE_UP;
                }
            }
            else
            {
                // Static display still gets page-switch, scroll and offset objects, so callers can
                // switch Type later without creating the sub-objects themselves.
                Type = SwitchingType.STATIC;
                PageSwitchAttributes = new PageSwitchAttributes();
                ScrollAttributes = new ScrollAttributes();
                TextOffset = new OffsetAttributes();
            }

            // Subscribing after all the assignments means the constructor's own property sets are
            // not forwarded. PropertyChangedAction is null at this point in any case.
            PropertyChanged += DisplayStyle_PropertyChanged;
        }

        /// <summary>
        /// 析构函数
        /// </summary>
        ~DisplayStyle()
        {
            // Runs only during garbage-collector finalization. It removes the self-subscription
            // and clears the callback.
            PropertyChanged -= DisplayStyle_PropertyChanged;
            if (PropertyChangedAction != null)
            {
                PropertyChangedAction = null;
            }
        }

        private SwitchingType type;

        /// <summary>
        /// 翻页方式类型
        /// </summary>
        [JsonProperty("type")]
        public SwitchingType Type
        {
            get => type;
            set => SetProperty(ref type, value);
        }

        private bool singleLine;

        /// <summary>
        /// 是否单行显示
        /// </summary>
        [JsonProperty("singleLine")]
        public bool SingleLine
        {
            get => singleLine;
            set => SetProperty(ref singleLine, value);
        }

        private PageSwitchAttributes pageSwitchAttributes;

        /// <summary>
        /// 翻页属性
        /// </summary>
        [JsonProperty("pageSwitchAttributes")]
        public PageSwitchAttributes PageSwitchAttributes
        {
            get => pageSwitchAttributes;
            set => SetProperty(ref pageSwitchAttributes, value);
        }

        private ScrollAttributes scrollAttributes;

        /// <summary>
        /// 滚动属性
        /// </summary>
        [JsonProperty("scrollAttributes")]
        public ScrollAttributes ScrollAttributes
        {
            get => scrollAttributes;
            set => SetProperty(ref scrollAttributes, value);
        }

        /// <summary>
        /// 偏移量
        /// </summary>
        private OffsetAttributes _offset;

        /// <summary>
        /// 偏移量
        /// </summary>
        [JsonProperty("offset")]
        public OffsetAttributes TextOffset
        {
            // The property is named TextOffset, but the JSON key is offset.
            get => _offset;
            set => SetProperty(ref _offset, value);
        }

        private void DisplayStyle_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Type changes reach the owner's callback. Changes to SingleLine, the
            // sub-attribute objects or the offset do not invoke it.
            if (e.PropertyName == nameof(Type) && PropertyChangedAction != null)
            {
                PropertyChangedAction();
            }
        }
    }
}
