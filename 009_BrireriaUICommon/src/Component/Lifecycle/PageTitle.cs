using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Brireria.UI.Common.Component.Lifecycle
{
    /// <summary>
    /// Page title with an icon and a tip text.
    /// </summary>
    public class PageTitle : Control
    {
        static PageTitle()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PageTitle), new FrameworkPropertyMetadata(typeof(PageTitle)));
        }

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(PageTitle), new PropertyMetadata(null));
        public static readonly DependencyProperty ImageSizeProperty =
            DependencyProperty.Register("ImageSize", typeof(double), typeof(PageTitle), new PropertyMetadata(16d));
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(PageTitle), new PropertyMetadata(null));
        public static readonly DependencyProperty TooltipProperty =
            DependencyProperty.Register("Tooltip", typeof(string), typeof(PageTitle), new PropertyMetadata(null));
        public static readonly DependencyProperty TypeProperty =
            DependencyProperty.Register("Type", typeof(string), typeof(PageTitle), new PropertyMetadata(null));

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public double ImageSize { get => (double)GetValue(ImageSizeProperty); set => SetValue(ImageSizeProperty, value); }
        public ImageSource ImageSource { get => (ImageSource)GetValue(ImageSourceProperty); set => SetValue(ImageSourceProperty, value); }
        public string Tooltip { get => (string)GetValue(TooltipProperty); set => SetValue(TooltipProperty, value); }
        public string Type { get => (string)GetValue(TypeProperty); set => SetValue(TypeProperty, value); }
    }
}
