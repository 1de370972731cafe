/*
 * Extends RadioButton with one image dependency property, ConfigSourceStateImage, that has no
 * default and no change callback; without a default style override, it shows only where a style
 * binds it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Brireria.UI.Common.Component.Controls;

public class StateTipRadioButton : RadioButton
{
    public static readonly DependencyProperty ConfigSourceStateImageProperty = DependencyProperty.Register("ConfigSourceStateImage", typeof(ImageSource), typeof(StateTipRadioButton), new PropertyMetadata());
    public ImageSource ConfigSourceStateImage
    {
        get { return (ImageSource)GetValue(ConfigSourceStateImageProperty); }
        set { SetValue(ConfigSourceStateImageProperty, value); }
    }
}
