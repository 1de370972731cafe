using System.Windows;
using System.Windows.Controls;

namespace Brireria.UI.Common.Component.Controls;

/// <summary>
/// Flat button; IsSupportForbid tells whether it shows the forbidden look while disabled.
/// </summary>
public class FlatButton : Button
{
    public static readonly DependencyProperty IsSupportForbidProperty =
        DependencyProperty.Register("IsSupportForbid", typeof(bool), typeof(FlatButton), new PropertyMetadata(true));

    public bool IsSupportForbid
    {
        get => (bool)GetValue(IsSupportForbidProperty);
        set => SetValue(IsSupportForbidProperty, value);
    }
}
