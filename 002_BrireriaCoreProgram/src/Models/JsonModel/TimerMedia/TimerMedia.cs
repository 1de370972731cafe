/*
 * Builds the settings of a timer widget that counts down to, or up from, a target instant. The
 * constructor picks a start date and time based on the count type and turns them into Unix
 * milliseconds with GetTargetDateTime. It then fills two display templates: Regular has fixed unit
 * words, and RegularNew has the placeholders $Ud, $UH, $Um and $Us, which match the Name of each
 * unit that SetUnit builds from resources. GetShowPic chooses the preview image based on the count
 * type.
 */
using Newtonsoft.Json;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel.RealTimeMedia;
using Brireria.Core.Program.Models.JsonModel.RichText;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Brireria.Core.Program.Models.JsonModel.TimerMedia
{
    public class TimerMedia
    {

        [JsonProperty("solidText")]
        public FixedTextInfo FixedTextInfo { get; set; } = new FixedTextInfo();

        [JsonProperty("textAttributes")]
        public TextProperty TextInfo { get; set; } = new TextProperty();

        /// <summary>
        /// DateTime, TimeStr and IsMultiLine have no JsonProperty, so they serialize under their C#
        /// names. Their initializers run before the constructor body, which may overwrite them.
        /// </summary>
        public DateTime DateTime { get; set; } = DateTime.Now;

        public string TimeStr { get; set; } = DateTime.Now.ToString("HH:mm:ss");

        public TimerMedia(CountdownType countdownType, bool isJtProgram = false)
        {
            CountdownType = countdownType;
            if (countdownType == CountdownType.COUNT_DOWN)
            {
                // A countdown targets the next local midnight: a timer created at 15:20 gets
                // tomorrow's date at 00:00:00, about 8 hours 40 minutes away. A count-up keeps the
                // current date and time to the second.
                DateTime = DateTime.Now.AddDays(1);
                TimeStr = "00:00:00";
            }
            TargetDateTime = GetTargetDateTime(DateTime, TimeStr);

            if (isJtProgram)
            {
                // The two templates differ only in the day unit; &#160; is a non-breaking space so
                // units stay on the same line as their numbers.
                Regular = "$d&#160;日&#160;$H&#160;时&#160;$m&#160;分&#160;$s&#160;秒";
            }
            else
            {
                Regular = "$d&#160;天&#160;$H&#160;时&#160;$m&#160;分&#160;$s&#160;秒";
            }

            // The same flag chooses the resource set for the day unit, so the placeholder template
            // and the fixed one are built for the same kind of program.
            Units = SetUnit(isJtProgram);

            RegularNew = "$d&#160;$Ud&#160;$H&#160;$UH&#160;$m&#160;$Um&#160;$s&#160;$Us";
        }

        [JsonProperty("regularNew")]
        public string RegularNew { get; set; }
        [JsonProperty("units")]
        public List<TimerMediaUnit> Units { get; set; }

        [JsonProperty("regular")]
        public string Regular { get; set; }

        [JsonProperty("targetDateTime")]
        public long TargetDateTime { get; set; }

        /// <summary>
        /// 倒计时样式,0:减少 1:累计(正计时)
        /// </summary>
        [JsonProperty("countType")]
        public CountdownType CountdownType { get; set; }

        public bool IsMultiLine { get; set; }


        /// <summary>
        /// Returns four units in the order days, hours, minutes, seconds, each with plural,
        /// singular and zero forms read from resources. When the flag is set, only the day entry at
        /// index 0 is replaced with the Jt resource variants.
        /// </summary>
        public static List<TimerMediaUnit> SetUnit(bool isJtProgram = false)
        {
            var units = new List<TimerMediaUnit>(4)
    {
        new() { Name = "$Ud", Plural = ResourceDictionaryManager.GetResource("UnitDays"), Singular = ResourceDictionaryManager.GetResource("UnitDay"),Zero = ResourceDictionaryManager.GetResource("UnitDayZero") },
        new() { Name = "$UH", Plural = ResourceDictionaryManager.GetResource("UnitHours"), Singular = ResourceDictionaryManager.GetResource("UnitHour"),Zero = ResourceDictionaryManager.GetResource("UnitHourZero") },
        new() { Name = "$Um", Plural = ResourceDictionaryManager.GetResource("UnitMins"), Singular = ResourceDictionaryManager.GetResource("UnitMin") ,Zero = ResourceDictionaryManager.GetResource("UnitMinZero")},
        new() { Name = "$Us", Plural = ResourceDictionaryManager.GetResource("UnitSecs"), Singular = ResourceDictionaryManager.GetResource("UnitSec") ,Zero = ResourceDictionaryManager.GetResource("UnitSecZero")}
    };

            if (isJtProgram)
            {
                units[0] = new TimerMediaUnit { Name = "$Ud", Plural = ResourceDictionaryManager.GetResource("JtUnitDays"), Singular = ResourceDictionaryManager.GetResource("JtUnitDay"), Zero = ResourceDictionaryManager.GetResource("JtUnitDayZero") };
            }


            return units;
        }

        /// <summary>
        /// 获取输入时间的Unix时间戳（以毫秒为单位）
        /// </summary>
        /// <param name="date">输入的日期对象</param>
        /// <param name="time">时间字符串，格式为HH:mm:ss（24小时制）</param>
        /// <returns>自1970-1-1 00:00:00:000 UTC以来的毫秒数</returns>

        public static long GetTargetDateTime(DateTime date, string time)
        {
            TimeSpan timeSpan;
            // 尝试按"时:分:秒"格式解析时间字符串
            try
            {
                // Only the exact HH:mm:ss layout parses. A FormatException is logged, and the
                // method returns 0 instead of a timestamp.
                DateTime dateTimeParsed = DateTime.ParseExact(time, "HH:mm:ss", CultureInfo.InvariantCulture);
                timeSpan = dateTimeParsed.TimeOfDay; // 提取时间部分
            }
            catch (FormatException ex)
            {
                NLogHelper.LogError("时间格式无效，预期格式为HH:mm:ss", ex);
                return 0;
            }


            DateTime datePart = date.Date; // 仅保留日期部分（忽略时间）
            // ToUniversalTime treats a Local or Unspecified date as local time, so local midnight
            // shifts by the zone offset before the time of day is added. In a UTC+8 zone, date D
            // with 12:30:00 gives 16:00 UTC on the previous day plus 12.5 hours, which is 04:30
            // UTC on D, or 12:30 local. A date of kind Utc is not shifted.
            datePart = datePart.ToUniversalTime(); // 将日期转换为UTC时间

            // 计算与Unix纪元的时间差（单位毫秒）
            return (long)(datePart.Add(timeSpan) - DateTime.UnixEpoch).TotalMilliseconds;
        }

        public string GetShowPic()
        {
            // Only COUNT_UP gets the count-up image; every other value falls back to the countdown
            // image.
            if (this.CountdownType == CountdownType.COUNT_UP)
            {
                return "pack://application:,,,/UI.Resource;component/Image/Common/Widget_Timer_CountUp.png";
            }
            return "pack://application:,,,/UI.Resource;component/Image/Common/Widget_Timer_CountDown.png";
        }
    }

    /// <summary>
    /// 时间单位
    /// </summary>
    public class TimerMediaUnit
    {
        /// <summary>
        /// 中文资源文件中配置
        /// </summary>
        [JsonProperty("zero")]
        public string Zero { get; set; } = "";

        /// <summary>
        /// 复数
        /// </summary>
        [JsonProperty("plural")]
        public string Plural { get; set; } = "";

        /// <summary>
        /// 单数
        /// </summary>
        [JsonProperty("singular")]
        public string Singular { get; set; } = "";

        /// <summary>
        /// The placeholder that RegularNew uses for this unit.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; } = "";
    }
}
