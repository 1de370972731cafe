/*
 * An ImageToggleButton that adds a checked-state image and an IsShowImage flag defaulting to
 * false. Neither property has a change callback, so whatever displays the button must switch
 * images on IsChecked.
 */
using System.Windows;
using WPF.UI.Toolkit.Controls.Buttons;
using System.Windows.Media;

namespace Brireria.UI.Common.Component.Buttons;

/// <summary>
/// 个性化设置 场景
/// </summary>
public class TwoImageToggleButton : ImageToggleButton
{
    /// <summary>
    /// No metadata is given, so the image defaults to null.
    /// </summary>
    public static readonly DependencyProperty ToggleImageIsCheckedPathProperty =
             DependencyProperty.Register(
                 nameof(ToggleImageIsCheckedPath),
                 typeof(ImageSource),
                 typeof(ImageToggleButton));

    /// <summary>
    /// 选中状态的图片(选中时显示的状态图片)
    /// </summary>
    public ImageSource ToggleImageIsCheckedPath
    {
        get => (ImageSource)GetValue(ToggleImageIsCheckedPathProperty);
        set => SetValue(ToggleImageIsCheckedPathProperty, value);
    }

    public static readonly DependencyProperty IsShowImageProperty =
           DependencyProperty.Register(
               nameof(IsShowImage),
               typeof(bool),
               typeof(ImageToggleButton),
               new PropertyMetadata(false));

    public bool IsShowImage
    {
        get => (bool)GetValue(IsShowImageProperty);
        set => SetValue(IsShowImageProperty, value);
    }
}
