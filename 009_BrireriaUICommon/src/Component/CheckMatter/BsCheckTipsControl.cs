using System.Windows;
using System.Windows.Controls;

namespace Brireria.UI.Common.Component.CheckMatter
{
    /// <summary>
    /// Check tip: shows the Format text while IsTipsShow is true.
    /// </summary>
    public class BsCheckTipsControl : Control
    {
        static BsCheckTipsControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BsCheckTipsControl), new FrameworkPropertyMetadata(typeof(BsCheckTipsControl)));
        }

        public static readonly DependencyProperty FormatProperty =
            DependencyProperty.Register("Format", typeof(string), typeof(BsCheckTipsControl), new PropertyMetadata(null));
        public static readonly DependencyProperty IsTipsShowProperty =
            DependencyProperty.Register("IsTipsShow", typeof(bool), typeof(BsCheckTipsControl),
                new PropertyMetadata(false, (d, e) => ((UIElement)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed));

        public BsCheckTipsControl()
        {
            Visibility = Visibility.Collapsed;
        }

        public string Format { get => (string)GetValue(FormatProperty); set => SetValue(FormatProperty, value); }
        public bool IsTipsShow { get => (bool)GetValue(IsTipsShowProperty); set => SetValue(IsTipsShowProperty, value); }
    }
}
