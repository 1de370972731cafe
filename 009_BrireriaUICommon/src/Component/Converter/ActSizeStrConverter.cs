using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Brireria.UI.Common.Component.Converter
{
    /// <summary>
    /// Actual size less the number given as parameter, e.g. ActualWidth with ConverterParameter=40.
    /// </summary>
    public class ActSizeStrConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double size = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            double less = parameter == null ? 0 : System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
            return Math.Max(0, size - less);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider) => this;
    }
}
