using Brireria.Base.Uitls.Models;
using Brireria.Core.Program.Models.Enums;

namespace Brireria.UI.Program.Models
{
    /// <summary>
    /// 可拖拽到编辑区的小部件数据（名称、提示、图标）
    /// </summary>
    public class DragItemData : ViewModelBase
    {
        private const string IconFolder = "pack://application:,,,/UI.Resource;component/Image/Common/";
        private string _widgetName;
        private string _toolTips;

        public DragItemData(MediaTypeEnum mediaType, string widgetName, bool isEnable = true, string toolTips = null, string langKey = null)
        {
            MediaType = mediaType;
            _widgetName = widgetName;
            IsEnable = isEnable;
            _toolTips = toolTips ?? widgetName;
            LangKey = langKey;
        }

        public MediaTypeEnum MediaType { get; set; }

        public bool IsEnable { get; set; }

        /// <summary>
        /// 多语言资源键
        /// </summary>
        public string LangKey { get; set; }

        public string WidgetName
        {
            get => _widgetName;
            set => SetProperty(ref _widgetName, value);
        }

        public string ToolTips
        {
            get => _toolTips;
            set => SetProperty(ref _toolTips, value);
        }

        /// <summary>
        /// 小部件图标
        /// </summary>
        public virtual string IconSource => IconFolder + (MediaType switch
        {
            MediaTypeEnum.TABLE => "Widget_Table.png",
            MediaTypeEnum.DATABASE => "Widget_DataBase.png",
            MediaTypeEnum.HTML => "widget_Html.png",
            MediaTypeEnum.STREAM_VIDEO => "widget_stream_video.png",
            MediaTypeEnum.SIMPLE_WEATHER => "widget_weather.png",
            MediaTypeEnum.ANALOG_CLOCK => "Widget_AnalogClock.png",
            MediaTypeEnum.DIGITAL_CLOCK => "Widget_DigitalClock.png",
            MediaTypeEnum.HDMI => "widget_HDMIIN.png",
            MediaTypeEnum.RT_MEDIA => "widget_realtime.png",
            MediaTypeEnum.TimerCountUp => "Widget_Timer_CountUp.png",
            MediaTypeEnum.TimerCountDown => "Widget_Timer_CountDown.png",
            MediaTypeEnum.COUNT_DOWNER => "Widget_Countdown.png",
            MediaTypeEnum.SIMPLE_RSS => "widget_RSS.png",
            MediaTypeEnum.SingleLineText => "SingleLineText.png",
            MediaTypeEnum.ARCH_TEXT => "MultilineText.png",
            MediaTypeEnum.SingleLineColorfulText => "SingleLineColorfulText.png",
            MediaTypeEnum.COLORFUL_TEXT => "MultilineColorfulText.png",
            _ => "widget_icon_none.png"
        });
    }
}
