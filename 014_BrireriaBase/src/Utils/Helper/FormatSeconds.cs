using System;

namespace Brireria.Base.Utils.Helper
{
    public static class FormatSeconds
    {
        /// <summary>
        /// Examples: 3725 gives "01:02:05" and 59 gives "00:59". The hh field holds only hours
        /// within a day, so 90000 seconds gives "01:00:00".
        /// </summary>
        public static string FormatSecondsConvert(long seconds)
        {
            TimeSpan timeSpan = TimeSpan.FromSeconds(seconds);

            if (timeSpan.TotalHours >= 1)
            {
                return timeSpan.ToString(@"hh\:mm\:ss");
            }
            else if (timeSpan.TotalMinutes >= 1)
            {
                return timeSpan.ToString(@"mm\:ss");
            }
            else
            {
                return timeSpan.ToString(@"mm\:ss");
            }
        }
    }
}
