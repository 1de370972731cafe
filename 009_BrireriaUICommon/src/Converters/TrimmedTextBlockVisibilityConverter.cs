using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Brireria.UI.Common.Converters
{
    public class TrimmedTextBlockVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return Visibility.Collapsed;

            if (value is TextBlock textBlock)
            {
                // Measures a fresh TextBlock with the same text and default font at unlimited
                // width; comparing its width with the laid-out width tells whether the text was
                // cut off.
                var testBlock = new TextBlock { Text = textBlock.Text };
                testBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

                // Returns Hidden, not Collapsed, when not trimmed, so the element keeps its layout
                // space.
                if (textBlock.ActualWidth < testBlock.DesiredSize.Width)
                    return Visibility.Visible;
                else
                    return Visibility.Hidden;
            }
            else
            {
                // A bare FrameworkElement measures to zero width, so this branch yields Visible
                // only when ActualWidth is negative, which does not happen.
                var testBlock = new FrameworkElement();
                testBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                if (testBlock.ActualWidth < testBlock.DesiredSize.Width)
                    return Visibility.Visible;
                else
                    return Visibility.Hidden;
            }
          
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
