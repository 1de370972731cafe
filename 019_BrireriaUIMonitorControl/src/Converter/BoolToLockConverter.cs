using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Brireria.UI.MonitorControl.Converter
{
    /// <summary>
    /// Checked (the blank screen is locked) shows the lock image, anything else the open lock, from
    /// the same toolbar image folder as the other screen buttons.
    /// </summary>
    public class BoolToLockConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var name = value is bool locked && locked ? "Lock.png" : "UnLock.png";
            return new BitmapImage(new Uri("pack://application:,,,/Resources/Images/screenbtns/" + name));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
