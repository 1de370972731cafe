/*
 * Maps a MediaTypeEnum value to a WPF pack URI for its icon. Every icon lives in the Image/Common
 * folder of the referenced UI.Resource assembly. Each value has its own case returning a literal
 * path, so adding a media type or renaming an icon file means editing the matching case. The paths
 * are plain strings and are not checked at build time, so a typo only shows up when the image
 * fails to load.
 */
using Brireria.Core.Program.Models.Enums;

namespace Brireria.Core.Program.Helper
{
    public class IconHelper
    {
        /// <summary>
        /// 根据媒体类型返回对应的图标路径
        /// </summary>
        /// <param name="mediaType">媒体类型枚举值</param>
        /// <returns>图标资源路径</returns>
        public static string GetIconPath(MediaTypeEnum mediaType)
        {
            // Text types pair up by layout. SingleLineText and ARCH_TEXT use the single-line and
            // multiline text icons, while SingleLineColorfulText and COLORFUL_TEXT use the
            // colorful versions of the same two.
            switch (mediaType)
            {
                case MediaTypeEnum.SingleLineText:
                    return "pack://application:,,,/UI.Resource;component/Image/Common/SingleLineText.png";

                case MediaTypeEnum.ARCH_TEXT:
                    return "pack://application:,,,/UI.Resource;component/Image/Common/MultilineText.png";

                case MediaTypeEnum.SingleLineColorfulText:
                    return "pack://application:,,,/UI.Resource;component/Image/Common/SingleLineColorfulText.png";

                case MediaTypeEnum.COLORFUL_TEXT:
                    return "pack://application:,,,/UI.Resource;component/Image/Common/MultilineColorfulText.png";

                case MediaTypeEnum.TABLE:
                    return "pack://application:,,,/UI.Resource;component/Image/Common/Widget_Table.png";

                case MediaTypeEnum.DATABASE:
                    return "pack://application:,,,/UI.Resource;component/Image/Common/Widget_DataBase.png";

                case MediaTypeEnum.RT_MEDIA:
                    return "pack://application:,,,/UI.Resource;component/Image/Common/widget_realtime.png";

                case MediaTypeEnum.SIMPLE_WEATHER:
                    return "pack://application:,,,/UI.Resource;component/Image/Common/widget_weather.png";

                case MediaTypeEnum.HTML:
                    return "pack://application:,,,/UI.Resource;component/Image/Common/widget_Html.png";

                case MediaTypeEnum.STREAM_MEDIA:
                    return "pack://application:,,,/UI.Resource;component/Image/Common/widget_stream_video.png";

                case MediaTypeEnum.HDMI:
                    return "pack://application:,,,/UI.Resource;component/Image/Common/widget_HDMIIN.png";

                case MediaTypeEnum.SIMPLE_RSS:
                    return "pack://application:,,,/UI.Resource;component/Image/Common/widget_RSS.png";

                case MediaTypeEnum.DIGITAL_CLOCK:
                    return "pack://application:,,,/UI.Resource;component/Image/Common/Widget_DigitalClock.png";

                case MediaTypeEnum.ANALOG_CLOCK:
                    return "pack://application:,,,/UI.Resource;component/Image/Common/Widget_AnalogClock.png";

                // The count-up and count-down timer modes get separate icons. COUNT_DOWNER uses a
                // third, distinct Countdown image.
                case MediaTypeEnum.TimerCountUp:
                    return "pack://application:,,,/UI.Resource;component/Image/Common/Widget_Timer_CountUp.png";

                case MediaTypeEnum.TimerCountDown:
                    return "pack://application:,,,/UI.Resource;component/Image/Common/Widget_Timer_CountDown.png";

                case MediaTypeEnum.COUNT_DOWNER:
                    return "pack://application:,,,/UI.Resource;component/Image/Common/Widget_Countdown.png";

                // Any value without its own case, such as PICTURE_GROUP or COUNT_TIMER, falls back
                // to the no-icon image, so the method never returns null.
                default:
                    return "pack://application:,,,/UI.Resource;component/Image/Common/widget_icon_none.png";
            }
        }
    }
}
