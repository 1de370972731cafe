/*
 * Declares a templated control whose whole look comes from the default style keyed to its type. It
 * exposes only a Fill brush, lime green by default, and a DropShadowColor, green by default, for
 * that template to bind.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Brireria.UI.Common.Component.Controls;

public class LightEllipse : Control
{
    public static readonly DependencyProperty FillProperty =
        DependencyProperty.Register(
            "Fill", typeof(Brush), typeof(LightEllipse),
            new PropertyMetadata(Brushes.LimeGreen));

    public static readonly DependencyProperty DropShadowColorProperty =
        DependencyProperty.Register(
            "DropShadowColor", typeof(Color), typeof(LightEllipse),
            new PropertyMetadata(Colors.Green));

    static LightEllipse()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(LightEllipse),
            new FrameworkPropertyMetadata(typeof(LightEllipse)));
    }

    public Brush Fill
    {
        get => (Brush)GetValue(FillProperty);
        set => SetValue(FillProperty, value);
    }

    public Color DropShadowColor
    {
        get => (Color)GetValue(DropShadowColorProperty);
        set => SetValue(DropShadowColorProperty, value);
    }
}
