/*
 * An ImageToggleButton that adds one image property for the checked state, defaulting to null with
 * no callback, so whatever displays the button must show it on check.
 */
using System.Windows;
using WPF.UI.Toolkit.Controls.Buttons;
using System.Windows.Media;

namespace Brireria.UI.Common.Component.Buttons;

/// <summary>
/// 个性化设置两张图片模板切换按钮
/// </summary>
public class TwoImageToggleVerticalButton : ImageToggleButton
{
    public static readonly DependencyProperty ToggleImageIsCheckedPathProperty =
             DependencyProperty.Register(
                 nameof(ToggleImageIsCheckedPath),
                 typeof(ImageSource),
                 typeof(TwoImageToggleVerticalButton));

    /// <summary>
    /// 选中状态的图片(选中时显示的状态图片)
    /// </summary>
    public ImageSource ToggleImageIsCheckedPath
    {
        get => (ImageSource)GetValue(ToggleImageIsCheckedPathProperty);
        set => SetValue(ToggleImageIsCheckedPathProperty, value);
    }
}
