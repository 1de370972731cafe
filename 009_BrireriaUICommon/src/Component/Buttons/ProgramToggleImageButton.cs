/*
 * A ToggleButton that only carries data for its visuals: a quick-play image, a program name, a
 * resolution width and height, a resolution brush, a duration and a quick-play command. None of
 * these properties has a change callback and the class overrides nothing. Any behavior beyond
 * normal toggling therefore comes from whatever binds to these values.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Brireria.UI.Common.Component.Buttons;

/// <summary>
/// 节目播放的按钮
/// </summary>
public class ProgramToggleImageButton : ToggleButton
{
    #region 快速播放

    /// <summary>
    /// Image for the quick-play element; defaults to null.
    /// </summary>
    public static readonly DependencyProperty QuickPlayImagePathProperty =
            DependencyProperty.Register(
                "QuickPlayImagePath",
                typeof(ImageSource),
                typeof(ProgramToggleImageButton),
                new PropertyMetadata(null));

    public ImageSource QuickPlayImagePath
    {
        get => (ImageSource)GetValue(QuickPlayImagePathProperty);
        set => SetValue(QuickPlayImagePathProperty, value);
    }

    public static readonly DependencyProperty ProgramNameProperty =
            DependencyProperty.Register(
                "ProgramName",
                typeof(string),
                typeof(ProgramToggleImageButton),
                new PropertyMetadata(null));

    public string ProgramName
    {
        get => (string)GetValue(ProgramNameProperty);
        set => SetValue(ProgramNameProperty, value);
    }

    /// <summary>
    /// Width is typed string with a null default, while ResolutionHeight is a double that defaults
    /// to 0, so values bound to the two need different types.
    /// </summary>
    public static readonly DependencyProperty ResolutionWidthProperty =
            DependencyProperty.Register(
                "ResolutionWidth",
                typeof(string),
                typeof(ProgramToggleImageButton),
                new PropertyMetadata(null));

    public string ResolutionWidth
    {
        get => (string)GetValue(ResolutionWidthProperty);
        set => SetValue(ResolutionWidthProperty, value);
    }

    public static readonly DependencyProperty ResolutionHeightProperty =
            DependencyProperty.Register(
                "ResolutionHeight",
                typeof(double),
                typeof(ProgramToggleImageButton),
                new PropertyMetadata(0d));

    public double ResolutionHeight
    {
        get => (double)GetValue(ResolutionHeightProperty);
        set => SetValue(ResolutionHeightProperty, value);
    }

    public static readonly DependencyProperty ResolutionForegroundProperty =
            DependencyProperty.Register(
                "ResolutionForeground",
                typeof(Brush),
                typeof(ProgramToggleImageButton),
                new PropertyMetadata(null));

    public Brush ResolutionForeground
    {
        get => (Brush)GetValue(ResolutionForegroundProperty);
        set => SetValue(ResolutionForegroundProperty, value);
    }

    /// <summary>
    /// A plain double that defaults to 0; no unit or formatting is applied here, unlike the string
    /// Duration of MediumToggleImageButton.
    /// </summary>
    public static readonly DependencyProperty DurationProperty =
            DependencyProperty.Register(
                "Duration",
                typeof(double),
                typeof(ProgramToggleImageButton),
                new PropertyMetadata(0d));

    public double Duration
    {
        get => (double)GetValue(DurationProperty);
        set => SetValue(DurationProperty, value);
    }

    #endregion

    #region 快速播放点击事件

    /// <summary>
    /// Nothing in this class executes this command. It runs only where something binds to it and
    /// invokes it, apart from the Command and IsChecked handling the ToggleButton already has.
    /// </summary>
    public static readonly DependencyProperty QuickPlayBtnClickCommandProperty =
            DependencyProperty.Register(
                "QuickPlayBtnClickCommand",
                typeof(ICommand),
                typeof(ProgramToggleImageButton),
                new PropertyMetadata(null));

    public ICommand QuickPlayBtnClickCommand
    {
        get => (ICommand)GetValue(QuickPlayBtnClickCommandProperty);
        set => SetValue(QuickPlayBtnClickCommandProperty, value);
    }

    #endregion
}
