/*
 * A RadioButton, so checking it unchecks the others in its group. It adds storage for two images
 * and an IsShowImage flag that defaults to false. Nothing here reads them or switches between the
 * two images, so whatever displays the button makes that choice.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Brireria.UI.Common.Component.Buttons;

public class PartialUpdateButton : RadioButton
{
    public static readonly DependencyProperty SourceStateImageProperty =
        DependencyProperty.Register("SourceStateImage", typeof(ImageSource), typeof(PartialUpdateButton), new PropertyMetadata(null));

    public ImageSource SourceStateImage
    {
        get => (ImageSource)GetValue(SourceStateImageProperty);
        set => SetValue(SourceStateImageProperty, value);
    }

    public static readonly DependencyProperty IsShowImageProperty =
        DependencyProperty.Register("IsShowImage", typeof(bool), typeof(PartialUpdateButton), new PropertyMetadata(false));

    public bool IsShowImage
    {
        get => (bool)GetValue(IsShowImageProperty);
        set => SetValue(IsShowImageProperty, value);
    }

    public static readonly DependencyProperty SourceSelectStateImageProperty =
        DependencyProperty.Register("SourceSelectStateImage", typeof(ImageSource), typeof(PartialUpdateButton), new PropertyMetadata(null));

    public ImageSource SourceSelectStateImage
    {
        get => (ImageSource)GetValue(SourceSelectStateImageProperty);
        set => SetValue(SourceSelectStateImageProperty, value);
    }
}
