/*
 * Builds and reads date-time strings made of a date, a literal T, a time, a literal Z and then a
 * zone text, and sets a time of day from a count of seconds. When no zone is passed, each of the
 * three formatting methods takes the local offset from the current DateTimeOffset text.
 * GetTimeFromString reverses the format by cutting the string at the last Z and ignoring the zone.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brireria.Base.Utils.Helper
{
    public static class DateTimeHelper
    {
        /// <summary>
        /// 获取日期和时间字符串
        /// </summary>
        /// <param name="date">yyyy-MM-dd</param>
        /// <param name="time">HH:mm:ss</param>
        /// <param name="zone">时区,不填从当前时间字符串中获取</param>
        /// <returns>返回的 yyyy-MM-ddTHH:mm:ssZ+08:00</returns>
        public static string GetDateTime(string date,string time, string zone = null)
        {
            // The last space-separated token of DateTimeOffset's default text is its offset, e.g.
            // +08:00; a zone that is passed in is inserted exactly as given.
            if (zone == null)
            {
                List<string> list = DateTimeOffset.Now.ToString().Split(' ').ToList();
                zone = list[list.Count - 1];
            }
            return $"{date}T{time}Z{zone}";
        }

        /// <summary>
        /// 获取日期和时间
        /// </summary>
        /// <returns>yyyy-MM-ddTHH:mm:ssZ+08:00</returns>
        public static string GetDateTime(DateTime dt, string zone = null)
        {
            if (zone == null)
            {
                List<string> list = DateTimeOffset.Now.ToString().Split(' ').ToList();
                zone = list[list.Count - 1];
            }
            return $"{dt.ToString("yyyy-MM-ddTHH:mm:ss")}Z{zone}";
        }

        /// <summary>
        /// 获取日期和时间 ， 时间为24:00:00
        /// </summary>
        /// <returns>yyyy-MM-ddT24:00:00Z+08:00</returns>
        public static string GetDate24Time(DateTime dt, string zone = null)
        {
            if (zone == null)
            {
                List<string> list = DateTimeOffset.Now.ToString().Split(' ').ToList();
                zone = list[list.Count - 1];
            }
            return $"{dt.ToString("yyyy-MM-ddT24:00:00")}Z{zone}";
        }

        /// <summary>
        /// 从带时区的时间字符串获取时间
        /// </summary>
        public static DateTime GetTimeFromString(string dateTimeStr)
        {
            // Input without a Z makes LastIndexOf return -1, and Substring then throws
            // ArgumentOutOfRangeException.
            return DateTime.Parse(dateTimeStr.Substring(0, dateTimeStr.LastIndexOf('Z')));
        }

        /// <summary>
        /// 以秒的形式修改时间
        /// </summary>
        public static DateTime GetFullDateTime(DateTime dateTime, long TotalSecondsOfDay)
        {
            TimeSpan maxTotalSeconds = new TimeSpan(23, 59, 59);

            // Accepts 0 through 86399 seconds; e.g. 3661 gives 01:01:01 on dateTime's date, while
            // any value out of range returns dateTime unchanged, time part included.
            if (TotalSecondsOfDay < 0 || TotalSecondsOfDay > maxTotalSeconds.TotalSeconds)
            {
                return dateTime;
            }
              
            TimeSpan timeOfDay = TimeSpan.FromSeconds(TotalSecondsOfDay);
            return dateTime.Date + timeOfDay;
        }

    }
}
