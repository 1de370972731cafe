/*
 * A plain Button that carries an image, an info string and two commands for its visuals, plus a
 * nested ToolTip subclass. The properties have no callbacks and default to null. Nothing here
 * executes EditCommand or DeleteCommand, so they act only where something binds to them and
 * invokes them.
 */
using System.Windows;
using WPF.UI.Toolkit.Controls.Buttons;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Brireria.UI.Common.Component.Buttons;

public class SelectChangedButton : Button
{
    public static readonly DependencyProperty ImagePathProperty = DependencyProperty.Register(
        nameof(ImagePath),
        typeof(ImageSource),
        typeof(ImageButton),
        new PropertyMetadata(null));

    public ImageSource ImagePath
    {
        get => (ImageSource)base.GetValue(ImagePathProperty);
        set => base.SetValue(ImagePathProperty, value);
    }

    public static readonly DependencyProperty InfoStrProperty = DependencyProperty.Register(
        nameof(InfoStr),
        typeof(string),
        typeof(ImageButton),
        new PropertyMetadata(null));

    public string InfoStr
    {
        get => (string)base.GetValue(InfoStrProperty);
        set => base.SetValue(InfoStrProperty, value);
    }

    /// <summary>
    /// Separate from the Button's own Command, which still runs on a normal click.
    /// </summary>
    public static readonly DependencyProperty EditCommandProperty = DependencyProperty.Register(
        nameof(EditCommand),
        typeof(ICommand),
        typeof(ImageButton),
        new PropertyMetadata(null));

    public ICommand EditCommand
    {
        get => (ICommand)base.GetValue(EditCommandProperty);
        set => base.SetValue(EditCommandProperty, value);
    }

    public static readonly DependencyProperty DeleteCommandProperty = DependencyProperty.Register(
        nameof(DeleteCommand),
        typeof(ICommand), typeof(ImageButton),
        new PropertyMetadata(null));

    public ICommand DeleteCommand
    {
        get => (ICommand)base.GetValue(DeleteCommandProperty);
        set => base.SetValue(DeleteCommandProperty, value);
    }

    /// <summary>
    /// ToolTip subclass whose wheel and left-button overrides each call the base handler and add
    /// nothing, so it handles that input exactly as ToolTip does.
    /// </summary>
    public class CustomToolTip : ToolTip
    {
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            base.OnPreviewMouseWheel(e);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
        }
    }
}
