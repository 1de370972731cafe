/*
 * Turns a byte count, given as a number or numeric text, into a readable size. Sizes below 1024 KB
 * show as whole KB, larger ones as MB with two decimals, and sizes above 1024 MB as GB. Failures
 * are logged and shown as "0KB".
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Brireria.Base.Log;

namespace Brireria.UI.Common.Converters;

/// <summary>
/// 素材文件容量大小
/// </summary>
public class FileSizeConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        try
        {
            const int conversionFactor = 1024;
            // A null value parses as "0", which gives "0KB".
            float fileSize = float.Parse(value?.ToString() ?? "0");
            fileSize = fileSize / conversionFactor;
            // For example, 2048 bytes becomes 2 KB and returns "2KB". 5,242,880 bytes becomes 5120
            // KB, then 5 MB, and returns "5.00MB".
            if (fileSize < conversionFactor) return $"{fileSize:F0}KB";
            fileSize = fileSize / conversionFactor;
            // The check is strict, so exactly 1024 MB still prints as "1024.00MB".
            if (fileSize > conversionFactor) return $"{fileSize / conversionFactor:F2}GB";
            return $"{fileSize:F2}MB";
        }
        catch (Exception e)
        {
            // Non-numeric text makes float.Parse throw and ends up here.
            NLogHelper.LogError(LogModuleType.Edit, "文件大小转换失败!", e);
            return "0KB";
        }
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
