using Brireria.Base.Log;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel.DigitalClockMedia;
using System.Drawing.Imaging;

namespace Brireria.Core.Program.JtProgram.MediaWidget
{
    /// <summary>
    /// 数字时钟组件，用于显示数字时钟
    /// </summary>
    public class JtDigitalClockWidget : JtWidgetContainer
    {
        /// <summary>
        /// 字体颜色(color的 RGB 值, 格式同第4节中图片参数说明)
        /// </summary>
        public string? FontColor { get; set; }

        /// <summary>
        /// 背景颜色(color的 RGB 值, 格式同第4节中图片参数说明)
        /// </summary>
        public string? BackgroundColor { get; set; }

        /// <summary>
        /// 字体名称
        /// </summary>
        public string? FontName { get; set; }

        /// <summary>
        /// 字体大小
        /// </summary>
        public int? FontSize { get; set; }

        /// <summary>
        /// 字体样式, 这里依旧指定字体样式的值就好了, 但就好像 在一种情况下指定了 INSERT 会开启选项窗口, 
        /// 指定了 MAXIMIZE 就会最大化窗口，但二者不能冲突 ...
        /// 所以协议中区分该参数，0-字体名称、字体大小、字体类型, 1-字体下划线
        /// 为0时取字体名称、字体大小、字体类型（1   绘制粗体, 2  绘制斜体, 4 绘制下划线）， 如果需要一种样式的不同表现形式请参考下面
        /// 字体样式和字体类型之间的关系：
        /// 常规(0)               参数1 = 常规(0)       参数2 = 0
        /// 加粗(1)               参数1 = 加粗(1)       参数2 = 0
        /// 斜(2)                 参数1 = 斜(2)         参数2= 0
        /// 加粗&斜(3)            参数1 = 加粗(1)       参数2 = 1  两个注入style属性构造字体对象
        /// 下划线(4)             参数1 = 下划线(4)     参数2 = 0
        /// 加粗&下划线(5)        参数1 = 加粗(1)       参数2 = 1  两个注入style属性构造字体对象
        /// 斜&下划线(6)          参数1 = 斜(2)         参数2 = 1  两个注入style属性构造字体对象
        /// 下划线&加粗&斜(7)     系统目前不支持该效果
        /// </summary>
        public int? FontStyle { get; set; }

        /// <summary>
        /// 是否显示四位的年
        /// </summary>
        public int? IsShowFourDigitYear { get; set; }

        /// <summary>
        /// 是否显示年
        /// </summary>
        public int? IsShowYear { get; set; }

        /// <summary>
        /// 日期格式
        /// </summary>
        public int? DateFormat { get; set; }

        /// <summary>
        /// 是否显示月份
        /// </summary>
        public int? IsShowMonth { get; set; }

        /// <summary>
        /// 是否显示日
        /// </summary>
        public int? IsShowDay { get; set; }

        /// <summary>
        /// 是否显示时
        /// </summary>
        public int? IsShowHour { get; set; }

        /// <summary>
        /// 是否显示分
        /// </summary>
        public int? IsShowMinute { get; set; }

        /// <summary>
        /// 是否显示秒
        /// </summary>
        public int? IsShowSecond { get; set; }

        /// <summary>
        /// 是否显示周
        /// </summary>
        public int? IsShowWeek { get; set; }

        /// <summary>
        /// 是否单行显示 
        /// </summary>
        public int? IsSingleLine { get; set; }

        /// <summary>
        /// 播放次数
        /// </summary>
        public int? PlayCount { get; set; }

        /// <summary>
        /// 时区
        /// </summary>
        public string? TimeZone { get; set; }

        /// <summary>
        /// 偏离格林尼治时间
        /// </summary>
        public string? TimeZoneOffset { get; set; }

        /// <summary>
        /// I周标签
        /// </summary>
        public string? WeekLable { get; set; }

        /// <summary>
        /// 自定义格式
        /// </summary>
        public string? DisplayFormat { get; set; }

        /// <summary>
        /// 月份标签
        /// </summary>
        public string? MonthLable { get; set; }

        /// <summary>
        /// 时间节点标签
        /// </summary>
        public string? MeridiemLable { get; set; }

        /// <summary>
        /// 转换成交通部协议数据模型
        /// </summary>
        /// <typeparam name="T">需要转换的数据类型</typeparam>
        /// <param name="translateData">需要转换的数据</param>
        /// <returns>转换结果</returns>
        public override JtTranslatorCode ToTrafficModel<T>(T translateData)
        {
            // The guard also rejects WidgetData whose Metadata is null, so the lookups below can
            // assume metadata exists and never reach a null Metadata.
            if (translateData is not WidgetData widgetData || widgetData.Metadata == null)
            {
                NLogHelper.LogInfo("JtDigitalClockWidget translateData is not WidgetData widgetData");
                return JtTranslatorCode.IsNotWidgetData;
            }

            // Metadata may already be a typed DigitalClock; otherwise GetMetadata builds one, so
            // both stored shapes are accepted.
            DigitalClock? digitalClock = widgetData.Metadata as DigitalClock
                                         ?? widgetData.GetMetadata<DigitalClock>();
            if (digitalClock == null)
            {
                NLogHelper.LogInfo("JtDigitalClockWidget is not DigitalClock digitalClock");
                return JtTranslatorCode.IsNotWidgetData;
            }

            // 设置颜色属性
            FontColor = digitalClock.TextAttributes.TextColor.Replace("#", "");
            // Colors are emitted without the leading "#", so "#FF0000" becomes "FF0000" in the
            // protocol line.
            BackgroundColor = widgetData.BackgroundColor.Replace("#", "");

            FontSize = digitalClock.TextAttributes.Font.Size;
            // Only the first family is used; an empty Family list throws here rather than
            // returning a translator code.
            FontName = digitalClock.TextAttributes.Font.Family[0];
            // The style enum value becomes the protocol number and underline adds 4, so bold (1)
            // with underline gives 5.
            FontStyle = (int)digitalClock.TextAttributes.Font.Style;
            if (digitalClock.TextAttributes.Font.IsUnderline)
            {
                FontStyle += 4;
            }

            // Year is hidden and month, day, hour, minute, second and week are shown regardless of
            // the stored clock settings; only DisplayFormat carries the layout.
            IsShowFourDigitYear = 0;
            IsShowYear = 0;
            DateFormat = 0;
            IsShowMonth = 1;
            IsShowDay = 1;
            IsShowHour = 1;
            IsShowMinute = 1;
            IsShowSecond = 1;
            IsShowWeek = 1;

            IsSingleLine = 1;
            PlayCount = 1;

            // Newlines become "_n_" and "&#160;" becomes a plain space, so "HH:mm\nyyyy" turns
            // into "HH:mm_n_yyyy".
            DisplayFormat = digitalClock.Regular.Replace("\n", "_n_")
                .Replace("&#160;", " "); // 内置模板字符串转换为布局定义的格式，换行符转成_n_，&#160; 转成空格
            TimeZone = digitalClock.TimeZone;
            TimeZoneOffset = digitalClock.Gmt;

            // Labels are emitted empty so their slots in the comma-separated line stay in place.
            WeekLable = "";
            MonthLable = "";
            MeridiemLable = "";


            return JtTranslatorCode.Success;
        }

        /// <summary>
        /// 转换成交通部协议数据
        /// </summary>
        /// <returns>转换结果</returns>
        public override string ToTrafficProtocol()
        {
            // Field order is positional in the protocol: IsShowFourDigitYear is written before
            // DateFormat and IsShowYear, and empty slots are kept by the doubled commas, so
            // reordering shifts every later field.
            return
                $"time{Z}={X},{Y},{W},{H},{Duration},{FontColor},{BackgroundColor},{FontSize},{FontName},{FontStyle},{IsShowFourDigitYear},{DateFormat},{IsShowYear},{IsShowMonth},{IsShowDay},{IsShowHour},{IsShowMinute},{IsShowSecond},{IsShowWeek},{IsSingleLine},{PlayCount},{TimeZone},{TimeZoneOffset},,{DisplayFormat},,{"\r\n"}";
        }
    }
}
