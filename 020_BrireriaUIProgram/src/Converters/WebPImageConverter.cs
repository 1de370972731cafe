/*
 * Loads an image for binding from a bound file path and yields null when the path is empty, the
 * file is missing or decoding fails; it is one-way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Brireria.Base.Uitls;
using Brireria.Base.Utils.Helper;

namespace Brireria.UI.Program.Converters;

public class WebPImageConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is string filePath && !string.IsNullOrEmpty(filePath)&&FileHelper.IsExistFile(filePath))
        {
            try
            {
                 Uri uri = new Uri(filePath, UriKind.RelativeOrAbsolute);
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                // OnLoad reads the whole image during EndInit, so the file is not held open
                // afterwards.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.UriSource = uri;
                bitmapImage.EndInit();
                return bitmapImage;
            }
            catch (Exception e)
            {
                // A failed load shows no image instead of surfacing the exception.
                return null;
            }
        }

        return null;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
