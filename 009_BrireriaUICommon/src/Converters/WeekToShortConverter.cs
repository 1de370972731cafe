/*
 * Turns a bound DateTime into the localised short weekday name looked up from resources, passes
 * other values through as their ToString text, and leaves null as null; it cannot convert back.
 */
using Brireria.Base.Utils.Helper;
using System;
using System.Windows;
using System.Windows.Data;

namespace Brireria.UI.Common.Converters
{
    public class WeekToShortConverter : IValueConverter
    {
        /// <summary>
        /// 日期转换为星期简称
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A nullable DateTime that has a value also matches here, because it is boxed as a
            // plain DateTime.
            if (value is DateTime dateTime)
            {
                switch (dateTime.DayOfWeek)
                {
                    // Each day maps to its own resource key, and the looked-up resource is turned
                    // into a string with ToString.
                    case DayOfWeek.Sunday:
                        return ResourceDictionaryManager.GetResource("Simple_Sunday").ToString();
                    case DayOfWeek.Monday:
                        return ResourceDictionaryManager.GetResource("Simple_Monday").ToString();
                    case DayOfWeek.Tuesday:
                        return ResourceDictionaryManager.GetResource("Simple_Tuesday").ToString();

                    case DayOfWeek.Wednesday:
                        return ResourceDictionaryManager.GetResource("Simple_Wednesday").ToString();
                    case DayOfWeek.Thursday:
                        return ResourceDictionaryManager.GetResource("Simple_Thursday").ToString();
                    case DayOfWeek.Friday:
                        return ResourceDictionaryManager.GetResource("Simple_Friday").ToString();
                    case DayOfWeek.Saturday:
                        return ResourceDictionaryManager.GetResource("Simple_Saturday").ToString();
                    default:
                        return "";
                }
            }
            else if (value == null)
            {
                return null;
            }
            // Non-date values such as strings come back as their own text rather than a weekday.
            return value.ToString();


        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
