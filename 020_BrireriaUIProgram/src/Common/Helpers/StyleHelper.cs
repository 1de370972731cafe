using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Brireria.UI.Program.Common.Helpers
{
    /// <summary>
    /// 属性栏控件样式用到的转换器
    /// </summary>
    public static class StyleHelper
    {
        private const string ImageFolder = "pack://application:,,,/UI.Resource;component/Image/Common/";

        /// <summary>
        /// true 显示，false 折叠
        /// </summary>
        public static IValueConverter BoolToVisibilityConvertor { get; } = new BooleanToVisibilityConverter();

        /// <summary>
        /// 固定显示按钮：选中/未选中的图片
        /// </summary>
        public static IValueConverter IsFixedButtonSelectConvertor { get; } =
            new BoolConverter(isChecked => new BitmapImage(new Uri(ImageFolder + (isChecked ? "Button_Fixed_Select.png" : "Button_Fixed_UnSelect.png"))));

        /// <summary>
        /// 滚动显示按钮：选中/未选中的图片
        /// </summary>
        public static IValueConverter IsScrollingButtonSelectConvertor { get; } =
            new BoolConverter(isChecked => new BitmapImage(new Uri(ImageFolder + (isChecked ? "Button_Scrolling_Select.png" : "Button_Scrolling_UnSelect.png"))));

        /// <summary>
        /// 选中时的文字颜色与未选中时不同
        /// </summary>
        public static IValueConverter IsMediaChangeEnableForegroundConvertor { get; } =
            new BoolConverter(isChecked => new SolidColorBrush(isChecked ? Color.FromRgb(0x5C, 0x6B, 0xC0) : Color.FromRgb(0x66, 0x66, 0x66)));

        private sealed class BoolConverter : IValueConverter
        {
            private readonly Func<bool, object> _convert;

            public BoolConverter(Func<bool, object> convert)
            {
                _convert = convert;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => _convert(value is true);

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
        }
    }
}
