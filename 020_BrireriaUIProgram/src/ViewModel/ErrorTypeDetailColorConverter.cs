/*
 * Picks the brush for a publish-check error's detail text by looking up named brushes through
 * ResourceDictionaryManager. The conversion runs one way only: ConvertBack throws, so a binding
 * that uses this converter must not write values back to its source.
 */
using System;

namespace Brireria.UI.Program.ViewModel;

using System;
using System.Globalization;
using System.Windows.Data;
using Brireria.Core.Program.ProgramCheck.Models;
using Brireria.Base.Utils.Helper;
using System.Windows.Media;

/// <summary>
/// UnSupportHDMI errors are shown in a text colour; every other type, and any non-enum value, gets the
/// danger colour.
/// </summary>
public class ErrorTypeDetailColorConverter : IValueConverter
{
    /// <summary>
    /// Only the value is read; targetType, parameter and culture are ignored.
    /// </summary>
    public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is PublishErrorType type)
        {
            if (type == PublishErrorType.UnSupportHDMI)
            {
                return ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("TextColor7");
            }
            
            return ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("DangerColor1");
        }
        
        return ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("DangerColor1");
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
