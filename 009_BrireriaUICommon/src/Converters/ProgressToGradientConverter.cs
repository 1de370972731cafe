/*
 * Turns a progress value into a horizontal brush, filled with the theme color up to the progress
 * ratio and transparent beyond it. The first converter takes a long progress, with the total
 * passed as the converter parameter, and falls back to a plain light-gray brush. The V1 variant
 * takes an integer percentage and falls back to a brush read from resources.
 */
using Brireria.Base.Utils.Helper;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Brireria.UI.Common.Converters
{
    public class ProgressToGradientConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is long progress && parameter != null && long.TryParse(parameter.ToString(), out long totalProgress))
            {
                // Negative progress, or progress above the total, goes to the light-gray fallback
                // instead of a gradient.
                if (progress >= 0 && progress <= totalProgress)
                {
                    LinearGradientBrush gradientBrush = new LinearGradientBrush
                    {
                        StartPoint = new Point(0, 0),
                        EndPoint = new Point(1, 0)
                    };

                    // If the ThemeColor6 lookup yields null, LightGray is used as the fill color.
                    Color color = ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("ThemeColor6", null)?.Color ?? Colors.LightGray;

                    // Example: progress 30 of a total 120 gives a ratio of 0.25, so the fill
                    // covers the first quarter of the width.
                    double progressRatio = (double)progress / totalProgress;

                    gradientBrush.GradientStops.Add(new GradientStop(color, 0));
                    // Two stops share the same offset, one colored and one transparent. This makes
                    // a hard edge at the ratio instead of a fade.
                    gradientBrush.GradientStops.Add(new GradientStop(color, progressRatio));
                    gradientBrush.GradientStops.Add(new GradientStop(Colors.Transparent, progressRatio));
                    gradientBrush.GradientStops.Add(new GradientStop(Colors.Transparent, 1));

                    return gradientBrush;
                }
            }

            return new SolidColorBrush(Colors.LightGray);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class ProgressToGradientConverterV1 : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Zero is excluded along with values outside 1 to 100, so a value of 0 shows the
            // PublishRowBackground brush rather than an empty gradient.
            if (value is int progress && progress > 0 && progress <= 100)
            {
                LinearGradientBrush gradientBrush = new LinearGradientBrush
                {
                    StartPoint = new Point(0, 0),
                    EndPoint = new Point(1, 0)
                };

                Color color = ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("ThemeColor6", null)?.Color ?? Colors.LightGray;

                // Example: 40 gives a ratio of 0.4, so the color stops at 40% of the width.
                double progressRatio = (double)progress / 100;

                gradientBrush.GradientStops.Add(new GradientStop(color, 0));
                gradientBrush.GradientStops.Add(new GradientStop(color, progressRatio));
                gradientBrush.GradientStops.Add(new GradientStop(Colors.Transparent, progressRatio));
                gradientBrush.GradientStops.Add(new GradientStop(Colors.Transparent, 1));

                return gradientBrush;
            }

            return ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("PublishRowBackground", null);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
