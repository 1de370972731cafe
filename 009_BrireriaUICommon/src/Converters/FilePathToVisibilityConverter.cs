/*
 * Shows or hides an element on whether a file path contains the
 * CommonFolderHelper.TableMediaFolderCreate folder text, ignoring case. The parameter "-1" selects
 * table-creation mode, shown only for such paths. Any other parameter gives the opposite.
 */
using System;
using System.Globalization;
using System.Windows;

using System.Windows.Data;
using Config;

namespace Brireria.UI.Common.Converters;

/// <summary>
/// 是否显示表格or媒拷
/// </summary>
public class FilePathToVisibilityConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var param = parameter != null ? parameter.ToString() : "";
        var filePath = value != null ? value.ToString() : "";
        //创建表格模式
        if ("-1" == param)
        {
            // A null or empty path never counts as containing the folder. It is therefore
            // Collapsed in this mode and Visible in the other.
            return !string.IsNullOrEmpty(filePath) && filePath.Contains(CommonFolderHelper.TableMediaFolderCreate,
                StringComparison.OrdinalIgnoreCase)
                ? Visibility.Visible
                : Visibility.Collapsed;
        }
        //媒拷模式
        else
        {
            return !string.IsNullOrEmpty(filePath) && filePath.Contains(CommonFolderHelper.TableMediaFolderCreate,
                StringComparison.OrdinalIgnoreCase)
                ? Visibility.Collapsed
                : Visibility.Visible;
        }
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // The result is a bool, true only for Visible. The value must be a boxed Visibility for
        // the cast to succeed.
        return (Visibility)value == Visibility.Visible;
    }
}
