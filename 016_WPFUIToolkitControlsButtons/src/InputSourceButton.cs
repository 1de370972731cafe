/*
 * A RadioButton that carries three image slots, a selection flag and two text strings as
 * dependency properties for a style or template to bind to. It has no callbacks and no overrides,
 * so the values are only stored and change notification comes from the dependency property system.
 * It keeps the inherited RadioButton behavior: checking one button clears the others in the same
 * group.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WPF.UI.Toolkit.Controls.Buttons
{
    public class InputSourceButton : RadioButton
    {
        public ImageSource SourceStateImage
        {
            get { return (ImageSource)GetValue(SourceStateImageProperty); }
            set { SetValue(SourceStateImageProperty, value); }
        }

        public static readonly DependencyProperty SourceStateImageProperty = DependencyProperty.Register("SourceStateImage", typeof(ImageSource), typeof(InputSourceButton), new PropertyMetadata(null));


        public ImageSource SourceNoStateImage
        {
            get { return (ImageSource)GetValue(SourceNoStateImageProperty); }
            set { SetValue(SourceNoStateImageProperty, value); }
        }

        public static readonly DependencyProperty SourceNoStateImageProperty = DependencyProperty.Register("SourceNoStateImage", typeof(ImageSource), typeof(InputSourceButton), new PropertyMetadata(null));

        /// <summary>
        /// This image, IsChecked and IsSourceSelected are independent, and nothing in this class
        /// keeps them in step.
        /// </summary>
        public ImageSource SourceSelectedImage
        {
            get { return (ImageSource)GetValue(SourceSelectedImageProperty); }
            set { SetValue(SourceSelectedImageProperty, value); }
        }

        public static readonly DependencyProperty SourceSelectedImageProperty = DependencyProperty.Register("SourceSelectedImage", typeof(ImageSource), typeof(InputSourceButton), new PropertyMetadata(null));


        public bool IsSourceSelected
        {
            get { return (bool)GetValue(IsSourceSelectedProperty); }
            set { SetValue(IsSourceSelectedProperty, value); }
        }

        /// <summary>
        /// Defaults to false and has no callback, so setting it neither checks the button nor
        /// changes an image by itself.
        /// </summary>
        public static readonly DependencyProperty IsSourceSelectedProperty = DependencyProperty.Register("IsSourceSelected", typeof(bool), typeof(InputSourceButton), new PropertyMetadata(false));




        /// <summary>
        /// SourceInfoStr and ResolutionInfoStr default to null and only hold text for display.
        /// </summary>
        public string SourceInfoStr
        {
            get { return (string)GetValue(SourceInfoStrProperty); }
            set { SetValue(SourceInfoStrProperty, value); }
        }

        public static readonly DependencyProperty SourceInfoStrProperty = DependencyProperty.Register("SourceInfoStr", typeof(string), typeof(InputSourceButton), new PropertyMetadata(null));




        public string ResolutionInfoStr
        {
            get { return (string)GetValue(ResolutionInfoStrProperty); }
            set { SetValue(ResolutionInfoStrProperty, value); }
        }

        public static readonly DependencyProperty ResolutionInfoStrProperty = DependencyProperty.Register("ResolutionInfoStr", typeof(string), typeof(InputSourceButton), new PropertyMetadata(null));


    }
}
