using System.Windows;
using System.Windows.Controls;

namespace Brireria.UI.Common.Component.Controls;

/// <summary>
/// Selector of three buttons; Value is the index of the chosen one and RelativeControllar the
/// object that owns it. Its look comes from the style.
/// </summary>
public class ThreeButtonSelector : Control
{
    static ThreeButtonSelector()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(ThreeButtonSelector), new FrameworkPropertyMetadata(typeof(ThreeButtonSelector)));
    }

    public static readonly DependencyProperty ValueProperty =
        DependencyProperty.Register("Value", typeof(int), typeof(ThreeButtonSelector),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
    public static readonly DependencyProperty RelativeControllarProperty =
        DependencyProperty.Register("RelativeControllar", typeof(object), typeof(ThreeButtonSelector), new PropertyMetadata(null));

    public int Value { get => (int)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
    public object RelativeControllar { get => GetValue(RelativeControllarProperty); set => SetValue(RelativeControllarProperty, value); }
}
