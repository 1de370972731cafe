/*
 * Loads a bound absolute URL into a BitmapImage for display, and returns
 * DependencyProperty.UnsetValue for empty, relative, malformed or failing input; the conversion is
 * one-way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Brireria.UI.Common.Converters
{
    public class UrlToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string url = value?.ToString();
            if (!string.IsNullOrEmpty(url))
            {
                try
                {
                    // 确保 URL 格式正确
                    if (!Uri.IsWellFormedUriString(url, UriKind.Absolute))
                    {
                        return DependencyProperty.UnsetValue;
                    }

                    BitmapImage bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.UriSource = new Uri(url, UriKind.Absolute);
                    // OnLoad reads the whole image at load time, and IgnoreImageCache skips any
                    // previously cached copy of the same URI, so a changed image at that address
                    // is fetched again.
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    bitmap.EndInit();
                    // A bitmap that is still downloading cannot be frozen, so an image whose
                    // download is in progress is returned unfrozen and stays tied to the creating
                    // thread.
                    if (!bitmap.IsDownloading)
                        bitmap.Freeze(); // 优化性能，使 BitmapImage 线程安全
                    return bitmap;
                }
                catch
                {
                    return DependencyProperty.UnsetValue; // 防止异常导致 XAML 报错
                }
            }
            return DependencyProperty.UnsetValue; // 返回 `UnsetValue` 代替 null，防止 XAML 报错
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
