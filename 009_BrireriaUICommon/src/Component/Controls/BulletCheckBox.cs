using System.Windows;
using System.Windows.Controls;

namespace Brireria.UI.Common.Component.Controls;

/// <summary>
/// Switch-style check box; its look comes from the style.
/// </summary>
public class BulletCheckBox : CheckBox
{
    /// <summary>
    /// Text shown beside the box (as its content).
    /// </summary>
    public static readonly DependencyProperty DescriptionProperty =
        DependencyProperty.Register("Description", typeof(object), typeof(BulletCheckBox),
            new PropertyMetadata(null, (d, e) => ((BulletCheckBox)d).Content = e.NewValue));

    public object Description
    {
        get => GetValue(DescriptionProperty);
        set => SetValue(DescriptionProperty, value);
    }
}
