using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Brireria.UI.Common.Component.Controls
{
    /// <summary>
    /// 选择按钮的外观：左侧图片（Image，宽 ImageWidth），右侧文字（Username）
    /// </summary>
    public class BaseButtonWithSelectCpt : ContentControl
    {
        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.Register("Image", typeof(ImageSource), typeof(BaseButtonWithSelectCpt));

        public static readonly DependencyProperty UsernameProperty =
            DependencyProperty.Register("Username", typeof(string), typeof(BaseButtonWithSelectCpt));

        public static readonly DependencyProperty ImageWidthProperty =
            DependencyProperty.Register("ImageWidth", typeof(double), typeof(BaseButtonWithSelectCpt), new PropertyMetadata(double.NaN));

        public ImageSource Image
        {
            get => (ImageSource)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        public string Username
        {
            get => (string)GetValue(UsernameProperty);
            set => SetValue(UsernameProperty, value);
        }

        public double ImageWidth
        {
            get => (double)GetValue(ImageWidthProperty);
            set => SetValue(ImageWidthProperty, value);
        }

        public BaseButtonWithSelectCpt()
        {
            var image = new System.Windows.Controls.Image();
            image.SetBinding(System.Windows.Controls.Image.SourceProperty, new Binding(nameof(Image)) { Source = this });
            image.SetBinding(WidthProperty, new Binding(nameof(ImageWidth)) { Source = this });
            var text = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 0, 0) };
            text.SetBinding(TextBlock.TextProperty, new Binding(nameof(Username)) { Source = this });
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(image);
            panel.Children.Add(text);
            Content = panel;
        }
    }
}
