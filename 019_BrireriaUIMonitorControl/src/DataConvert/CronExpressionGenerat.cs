/*
 * Builds and reads seven-field cron strings laid out as seconds, minutes, hours, day of month,
 * month, day of week and year. The two GeneratCronExpression overloads build them from a time of
 * day plus day, month and weekday fields. The other public methods split a cron through
 * IsCronValid and test or read single fields; IsWeekCheck and IsMonthCheck turn the weekday or day
 * lists into bool arrays. Weekdays are numbered 1 for Sunday to 7 for Saturday, and names such as
 * MON map to the same numbers.
 */
using Brireria.Base.Log;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brireria.UI.MonitorControl.DataConvert
{
    public  class CronExpressionGenerat
    {
        /// <summary>
        /// 生成Cron格式字符串
        /// </summary>
        /// <param name="time">时分秒</param>
        /// <param name="day">日；任意为* 指定日为x 可多个选择x,y,z <br/>1-31(每月1号 n月1号 n月1,5号)</param>
        /// <param name="month">月；任意为* 指定月为x 可多个选择x,y,z <br/>1-12</param>
        /// <param name="weekDays">星期模式</param>
        /// <param name="year">年</param>
        /// <returns></returns>
        public static string GeneratCronExpression(string time, string day = "*", string month = "*", string weekDays = "?", string year = "*")
        {
            // Null or empty time falls back to "0 0 0 * * ? *", midnight every day, as does a time
            // without exactly three colon-separated parts. Non-numeric parts make Convert.ToInt32
            // throw.
            if (string.IsNullOrEmpty(time))
            {
                return "0 0 0 * * ? *";
            }
            string[] timevalue = time.Split(':');
            if (timevalue.Length == 3)
            {
                int h = Convert.ToInt32(timevalue[0]);
                int m = Convert.ToInt32(timevalue[1]);
                int s = Convert.ToInt32(timevalue[2]);
                // "08:30:00" with the default fields becomes "0 30 8 * * ? *". "24:00:00" fails
                // this range test and returns the midnight default.
                if (h < 24 && m < 60 && s < 60)
                {
                    return $"{s.ToString()} {m.ToString()} {h.ToString()} {day} {month} {weekDays} {year}";
                }
            }
            return "0 0 0 * * ? *";
        }

        /// <summary>
        /// Uses only the Hours, Minutes and Seconds components, so days are dropped: 1.02:03:04
        /// gives "4 3 2 * * ? *". The year field is always *.
        /// </summary>
        public static string GeneratCronExpression(TimeSpan time,string day="*", string month = "*",string weekDays ="?")
        {
            return time.Seconds.ToString() + " " + time.Minutes.ToString() + " " + time.Hours.ToString() + " " + day + " " + month + " " + weekDays+" *";
        }

        /// <summary>
        /// Corn字符转timeSpan类型
        /// </summary>
        /// <returns></returns>
        public static TimeSpan GetGetTimeSpan(string cron)
        {
            // TimeSpan(days, hours, minutes, seconds) takes fields 2, 1 and 0, so "0 30 8 * * ? *"
            // gives 08:30:00. Fewer than three fields, or non-numeric values, throw.
            return new TimeSpan(0,Convert.ToInt32(cron.Split(' ')[2]), Convert.ToInt32(cron.Split(' ')[1]), Convert.ToInt32(cron.Split(' ')[0]));
        }
        /// <summary>
        /// 获取cron字段返回时间字符串
        /// </summary>
        /// <param name="cron"></param>
        /// <returns></returns>
        public static string GetTimeString(string cron)
        {
            List<string> corns = new List<string>();
            IsCronValid(cron, ref corns);
            // Pads seconds, minutes and hours to two digits and joins them as hh:mm:ss; "5 7 14 *
            // * ? *" gives "14:07:05". A cron that IsCronValid rejects gives an empty string.
            if (corns != null)
            {
                if (corns[0] == "0")
                {
                    corns[0] = "00";
                }
                else if (Convert.ToInt32(corns[0]) < 10)
                {
                    corns[0] = "0" + corns[0];
                }
                if (corns[1] == "0")
                {
                    corns[1] = "00";
                }
                else if (Convert.ToInt32(corns[1]) < 10)
                {
                    corns[1] = "0" + corns[1];
                }
                if (corns[2] == "0")
                {
                    corns[2] = "00";
                }
                else if (Convert.ToInt32(corns[2]) < 10)
                {
                    corns[2] = "0" + corns[2];
                }
                return corns[2] + ":" + corns[1] + ":" + corns[0];
            }
            return "";
        }
        /// <summary>
        /// next fire time:单次
        /// </summary>
        public static bool IsOnce(string cron)
        {
            List<string> corns = new List<string>();
            IsCronValid(cron, ref  corns);
            // Only a full seven-field cron whose year is not * counts as once, which is how
            // BrightConvert writes NoRepeat schedules.
            if (corns != null && corns.Count == 7 && corns[6] != "*")
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 判断是否是每天执行
        /// </summary>
        /// <param name="cron"></param>
        /// <returns></returns>
        public static bool IsEveryDay(string cron)
        {
            List<string> corns = new List<string>();
            IsCronValid(cron, ref corns);
            // Both day of month and month must be *; a weekly cron has ? as its day and fails this
            // test.
            if (corns != null && corns[3] == "*" && corns[4] == "*")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 周检查->是否为每周;周几被选中
        /// </summary>
        /// <param name="cron"></param>
        /// <param name="weekdays"></param>
        /// <returns></returns>
        public static bool IsWeekCheck(string cron, ref bool[] weekdays)
        {
            // Always allocated fresh, so when the method returns false the caller still gets seven
            // false entries.
            weekdays = new bool[7];
            List<string> corns = new List<string>();
            IsCronValid(cron, ref corns);
            // "*" sets all seven days. A range "a-b" is read as numbers or day names on either
            // side of the dash, like "2-6" or "MON-FRI".
            if (corns != null && corns[5] != "?")
            {
                if (corns[5] == "*")
                {
                    for (int i = 0; i < 7; i++)
                    {
                        weekdays[i] = true;
                    }
                }
                if (corns[5].Contains('-'))
                {
                    string head = corns[5].Split('-')[0];
                    string tail = corns[5].Split('-')[1];
                    int t;
                    int m;
                    if (!int.TryParse(head, out t))
                    {
                        t = WeekConvertInt(head);
                    }
                    if (!int.TryParse(tail, out m))
                    {
                        m = WeekConvertInt(tail);
                    }
                    // A range marks indices t-1 through m-1. MON-FRI gives t=2 and m=6, which sets
                    // indices 1 to 5, Monday to Friday.
                    for (int i = t - 1; i < m; i++)
                    {
                        weekdays[i] = true;
                    }
                }
                // The whole field is also read as a comma list. A range, * or day names make the
                // numeric parse throw, and GetSelectDayOfWeek then falls back to name lookup and
                // logs the exception.
                string[] tempdayofweek = corns[5].Split(',');
                GetSelectDayOfWeek(tempdayofweek, weekdays);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 月检查->月任务中 几号被选中
        /// </summary>
        /// <param name="cron"></param>
        /// <param name="monthdays"></param>
        /// <returns></returns>
        public static bool IsMonthCheck(string cron, ref bool[] monthdays)
        {
            // Only a cron whose day of month is a list and whose month is * qualifies; "1,15" sets
            // indices 0 and 14.
            monthdays = new bool[31];
            List<string> corns = new List<string>();
            IsCronValid(cron, ref corns);
            if (corns != null && corns[3] != "*" && corns[3] != "?" && corns[4] == "*")
            {
                string[] tempdayofmonth = corns[3].Split(',');
                GetSelectValue(tempdayofmonth, monthdays);
                return true;
            }
            return false;
        }


        #region private method
        /// <summary>
        /// Cron表达式规则验证
        /// </summary>
        /// <param name="cron"></param>
        /// <returns></returns>
        private static void IsCronValid(string cron, ref List<string> cronlist)
        {
            // Returns null for empty input, input with no space, or fewer than six fields;
            // otherwise returns every space-separated field. Callers must therefore check for null
            // and, as IsOnce does, count fields before reading the year.
            if (string.IsNullOrEmpty(cron) || !cron.Contains(' '))
            {
                cronlist = null;
                return;
            }
            cronlist = cron.Split(' ').ToList();
            if (cronlist.Count < 6)
            {
                cronlist = null;
            }
        }
        /// <summary>
        /// 获取一个月中被设定在哪几天执行
        /// </summary>
        /// <param name="valueList"></param>
        /// <param name="monthdays"></param>
        private static void GetSelectValue(string[] valueList, bool[] monthdays)
        {
            int length = valueList.Length;
            // A non-numeric or out-of-range entry throws and is logged; entries before it stay set
            // and later ones are skipped.
            try
            {
                for (int i = 0; i < length; i++)
                {
                    monthdays[Convert.ToInt32(valueList[i]) - 1] = true;
                }
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("GetSelectValue", ex);
            }
        }
        /// <summary>
        /// 获取一周中被定在哪几天进行调度
        /// </summary>
        /// <returns></returns>
        private static void GetSelectDayOfWeek(string[] tempWeekday, bool[] weekdays)
        {
            int length = tempWeekday.Length;
            // On the first entry that fails, the whole list is redone through WeekConvertInt.
            try
            {
                for (int i = 0; i < length; i++)
                {
                    weekdays[Convert.ToInt32(tempWeekday[i]) - 1] = true;
                }
            }
            catch (Exception ex)
            {//该种情况是存储的方式是按照 SUN TUE MON 存储的 而非1,2 所以写该异常处理判断
                // Ranges are marked by the caller, so entries holding a dash are skipped here.
                for (int i = 0; i < length; i++)
                {
                    if (tempWeekday[i].Contains('-'))
                    {
                        continue;
                    }
                    weekdays[WeekConvertInt(tempWeekday[i]) - 1] = true;
                }
                NLogHelper.LogError("GetSelectDayOfWeek", ex);
            }
        }

        /// <summary>
        /// Matches only upper-case three-letter names; any other string, including lower-case
        /// names, maps to 1, Sunday.
        /// </summary>
        private static int WeekConvertInt(string str)
        {
            if (str == "SUN")
            {
                return 1;
            }
            else if (str == "MON")
            {
                return 2;
            }
            else if (str == "TUE")
            {
                return 3;
            }
            else if (str == "WED")
            {
                return 4;
            }
            else if (str == "THU")
            {
                return 5;
            }
            else if (str == "FRI")
            {
                return 6;
            }
            else if (str == "SAT")
            {
                return 7;
            }
            return 1;
        }
        #endregion
    }
}
