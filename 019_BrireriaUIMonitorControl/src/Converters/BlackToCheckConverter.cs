/*
 * WPF converter that binds a BlackScreen value to a checkbox or radio button chosen by an integer
 * converter parameter. It reports checked when the enum's integer value equals that parameter.
 * Converting back returns BlackScreen.BlackScreen only for parameter "0" with a true value; every
 * other combination, including an unchecked value, yields NomalScreen.
 */
using Brireria.UI.MonitorControl.Models;
using System;
using System.Windows.Data;

namespace Brireria.UI.MonitorControl.Converters
{
    public class BlackToCheckConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || parameter == null)
            {
                return false;
            }

            if (value is BlackScreen bs)
            {
                // The parameter must be integer text; it is parsed on every call and compared with
                // the enum's underlying integer.
                if ((int)bs == int.Parse(parameter.ToString()))
                {
                    return true;
                }
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (parameter.ToString() == "0")
            {
                if (value is bool boolValue && boolValue)
                {
                    return BlackScreen.BlackScreen;
                }
            }
            else
            {
                if (value is bool boolValue && boolValue)
                {
                    return BlackScreen.NomalScreen;
                }
            }
            return BlackScreen.NomalScreen;
        }
    }
}
