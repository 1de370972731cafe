/*
 * Adds a checked-state image property to ImageToggleButton and inherits its hover brushes,
 * commands, corner radius and the IsLoading rule that disables the button.
 */
using System.Windows;
using System.Windows.Media;

namespace WPF.UI.Toolkit.Controls.Buttons
{
    public class LayoutImageToggleButton : ImageToggleButton
    {
        public ImageSource LayoutImageToggleIsCheckedPath
        {
            get { return (ImageSource)GetValue(LayoutToggleImageIsCheckedPathProperty); }
            set { SetValue(LayoutToggleImageIsCheckedPathProperty, value); }
        }

        /// <summary>
        /// Registered under the name LayoutImageToggleIsCheckedPath, which is the name XAML setters
        /// and bindings must use.
        /// </summary>
        public static readonly DependencyProperty LayoutToggleImageIsCheckedPathProperty = DependencyProperty.Register("LayoutImageToggleIsCheckedPath", typeof(ImageSource), typeof(ImageToggleButton), new PropertyMetadata(null));

    }
}
