/*
 * Picks an up icon or a delete icon from resources by building a numbered resource key from an
 * integer value. Both converters fall back to image 1 when the value is null or doesn't parse as
 * an integer.
 */
using Brireria.Base.Utils.Helper;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Brireria.UI.Common.Converters
{
    public class ScheduleInt2UpImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return ResourceDictionaryManager.GetResourceObj<DrawingImage>("Schedule_Edit_UpDrawingImage1", null);
            }
            int type = -1;
            if (Int32.TryParse(value.ToString(), out type))
            {
                // The value wraps modulo 6, so non-negative input lands on images 1 to 6. For
                // example, 7 gives 7 % 6 + 1 = 2.
                return ResourceDictionaryManager.GetResourceObj<DrawingImage>($"Schedule_Edit_UpDrawingImage{type % 6 + 1}", null);
            }
            return ResourceDictionaryManager.GetResourceObj<DrawingImage>("Schedule_Edit_UpDrawingImage1", null);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class ScheduleInt2DelImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return ResourceDictionaryManager.GetResourceObj<DrawingImage>("Schedule_Edit_DeleteDrawingImage1", null);
            }
            int type = -1;
            if (Int32.TryParse(value.ToString(), out type))
            {
                // Unlike the up icon, this number is not wrapped: 0 gives image 1, 5 gives image
                // 6, and larger values give keys further up.
                return ResourceDictionaryManager.GetResourceObj<DrawingImage>($"Schedule_Edit_DeleteDrawingImage{type + 1}", null);
            }
            return ResourceDictionaryManager.GetResourceObj<DrawingImage>("Schedule_Edit_DeleteDrawingImage1", null);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
