/*
 * Extends the WPF ToggleButton with bindable dependency properties that a style can read: an
 * image, hover brushes, an info string, edit and delete commands, a corner radius and a loading
 * image. IsLoading is the only property with logic. Its change callback drives IsEnabled, so the
 * button cannot be clicked or toggled while loading. All other properties default to null, except
 * CornerRadius, which defaults to a uniform radius of DEFAULT_CORNERRADIUS.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace WPF.UI.Toolkit.Controls.Buttons
{
    public class ImageToggleButton : ToggleButton
    {
        public ImageSource ToggleImagePath
        {
            get { return (ImageSource)GetValue(ToggleImagePathProperty); }
            set { SetValue(ToggleImagePathProperty, value); }
        }

        /// <summary>
        /// Defaults to null. The class never reads it, so whatever displays the image must bind to
        /// it.
        /// </summary>
        public static readonly DependencyProperty ToggleImagePathProperty = DependencyProperty.Register("ToggleImagePath", typeof(ImageSource), typeof(ImageToggleButton), new PropertyMetadata(null));


        /// <summary>
        /// Used as the default CornerRadius below; a value of 4 gives a radius of 4 on each of the
        /// four corners.
        /// </summary>
        public const int DEFAULT_CORNERRADIUS = 4;

        /// <summary>
        /// MouseOverColor, MouseOverBorderColor and MouseOverForegroundColor all default to null
        /// and are only stored; nothing in this class applies them on hover.
        /// </summary>
        public Brush MouseOverColor
        {
            get { return (Brush)GetValue(MouseOverColorProperty); }
            set { SetValue(MouseOverColorProperty, value); }
        }

        public static readonly DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor", typeof(Brush), typeof(ImageToggleButton), new PropertyMetadata(null));


        public Brush MouseOverBorderColor
        {
            get { return (Brush)GetValue(MouseOverBorderColorProperty); }
            set { SetValue(MouseOverBorderColorProperty, value); }
        }
        public static readonly DependencyProperty MouseOverBorderColorProperty = DependencyProperty.Register("MouseOverBorderColor", typeof(Brush), typeof(ImageToggleButton), new PropertyMetadata(null));


        public Brush MouseOverForegroundColor
        {
            get { return (Brush)GetValue(MouseOverForegroundColorProperty); }
            set { SetValue(MouseOverForegroundColorProperty, value); }
        }

        public static readonly DependencyProperty MouseOverForegroundColorProperty = DependencyProperty.Register("MouseOverForegroundColor", typeof(Brush), typeof(ImageToggleButton), new PropertyMetadata(null));

        public string InfoStr
        {
            get { return (string)GetValue(InfoStrProperty); }
            set { SetValue(InfoStrProperty, value); }
        }
        public static readonly DependencyProperty InfoStrProperty = DependencyProperty.Register("InfoStr", typeof(string), typeof(ImageToggleButton), new PropertyMetadata(null));

        /// <summary>
        /// EditCommand and DeleteCommand are separate from the inherited Command that a click runs,
        /// and this class never executes them itself.
        /// </summary>
        public ICommand EditCommand
        {
            get { return (ICommand)GetValue(EditCommandProperty); }
            set { SetValue(EditCommandProperty, value); }
        }

        public static readonly DependencyProperty EditCommandProperty = DependencyProperty.Register("EditCommand", typeof(ICommand), typeof(ImageToggleButton), new PropertyMetadata(null));

        public ICommand DeleteCommand
        {
            get { return (ICommand)GetValue(DeleteCommandProperty); }
            set { SetValue(DeleteCommandProperty, value); }
        }
        public static readonly DependencyProperty DeleteCommandProperty = DependencyProperty.Register("DeleteCommand", typeof(ICommand), typeof(ImageToggleButton), new PropertyMetadata(null));

        public CornerRadius CornerRadius
        {
            get { return  (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        /// <summary>
        /// Every instance that sets nothing else shares this default of 4 on every corner.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(ImageToggleButton), new PropertyMetadata(new CornerRadius(DEFAULT_CORNERRADIUS)));

        public bool IsLoading
        {
            get { return (bool)GetValue(IsLoadingProperty); }
            // Disabling happens in the property-changed callback, so a binding or style that
            // writes the dependency property directly also updates IsEnabled.
            set
            {
                SetValue(IsLoadingProperty, value);
            }
        }
        
        /// <summary>
        /// The default is false, so the callback does not run at construction and IsEnabled keeps
        /// its own value until IsLoading first changes.
        /// </summary>
        public static readonly DependencyProperty IsLoadingProperty = DependencyProperty.Register("IsLoading", typeof(bool), typeof(ImageToggleButton), new PropertyMetadata(false, OnIsLoadingChanged));

        /// <summary>
        /// Runs only when the value actually changes, and writes IsEnabled as its negation. Going
        /// from true back to false therefore sets IsEnabled to true even if it was false before
        /// loading began. For example, a button that was disabled, then loaded and finished, ends
        /// up enabled.
        /// </summary>
        private static void OnIsLoadingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ImageToggleButton)d).IsEnabled = !(bool)e.NewValue;
        }

        public ImageSource LoadingSource
        {
            get { return (ImageSource)GetValue(LoadingSourceProperty); }
            set { SetValue(LoadingSourceProperty, value); }
        }

        public static readonly DependencyProperty LoadingSourceProperty = DependencyProperty.Register("LoadingSource", typeof(ImageSource), typeof(ImageToggleButton), new PropertyMetadata(null));


        public ImageToggleButton()
        {

        }


    }
}
