/*
 * Builds a rounded-rectangle geometry from a width and height supplied by a multi-binding, with a
 * corner radius of 8 on both axes, typically for use as a clip. Input that is not two positive
 * doubles gets a fixed 800 by 450 fallback rectangle instead, and converting back returns null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Brireria.UI.Common.View
{
    public class RectMultiValueConverter : IMultiValueConverter
    {
        // 圆角半径
        private const double _cornerRadius = 8.0;

        public object Convert(object[] values, Type targetType,
                            object parameter, CultureInfo culture)
        {
            double containerWidth, containerHeight;

            // 获取Width和Height值
            if (values.Length >= 2)
            {
                // Both values must be boxed doubles. An integer, or DependencyProperty.UnsetValue
                // from a binding that has not resolved yet, fails this pattern and gets the
                // fallback.
                if (values[0] is double width && values[1] is double height)
                {
                    containerWidth = width;
                    containerHeight = height;

                    // 检查宽高是否为有效数值
                    if (containerWidth <= 0 || containerHeight <= 0)
                    {
                        // 使用默认值确保避免异常
                        return new RectangleGeometry(new Rect(0, 0, 800, 450), _cornerRadius, _cornerRadius);
                    }
                }
                else
                {
                    // 使用默认值确保避免异常
                    return new RectangleGeometry(new Rect(0, 0, 800, 450), _cornerRadius, _cornerRadius);
                }
            }
            else
            {
                // 使用默认值确保避免异常
                return new RectangleGeometry(new Rect(0, 0, 800, 450), _cornerRadius, _cornerRadius);
            }
            // Example: 1920 and 1080 give the rectangle (0,0,1920,1080) with its corners rounded
            // by 8.
            return new RectangleGeometry(
                new Rect(0, 0, containerWidth, containerHeight),
                _cornerRadius, // 水平圆角半径
                _cornerRadius  // 垂直圆角半径
            );
        }

        public object[] ConvertBack(object value, Type[] targetTypes,
                                  object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
