/*
 * An ImageButton whose clicks are dropped unless IsNormal is true; IsNormal has no metadata, so it
 * defaults to false and clicks do nothing until it is set.
 */
using System.Windows;
using WPF.UI.Toolkit.Controls.Buttons;

namespace Brireria.UI.Common.Component.Buttons;

public class PublishImageButton : ImageButton
{
    public static readonly DependencyProperty IsNormalProperty =
         DependencyProperty.Register(
             nameof(IsNormal),
             typeof(bool),
             typeof(PublishImageButton));

    public bool IsNormal
    {
        get => (bool)GetValue(IsNormalProperty);
        set => SetValue(IsNormalProperty, value);
    }

    protected override void OnClick()
    {
        if (IsNormal)
        {
            base.OnClick();
        }
    }
}
