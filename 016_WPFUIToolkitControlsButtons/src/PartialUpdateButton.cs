/*
 * A RadioButton with two image slots and a flag for whether an image is shown, all dependency
 * properties without callbacks, so the class only stores values for a style to read. Inherited
 * RadioButton grouping still applies.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Media;

namespace WPF.UI.Toolkit.Controls.Buttons
{
    public class PartialUpdateButton : RadioButton
    {
        public ImageSource SourceStateImage
        {
            get { return (ImageSource)GetValue(SourceStateImageProperty); }
            set { SetValue(SourceStateImageProperty, value); }
        }

        public static readonly DependencyProperty SourceStateImageProperty = DependencyProperty.Register("SourceStateImage", typeof(ImageSource), typeof(PartialUpdateButton), new PropertyMetadata(null));


        public bool IsShowImage
        {
            get { return (bool)GetValue(IsShowImageProperty); }
            set { SetValue(IsShowImageProperty, value); }
        }

        /// <summary>
        /// Defaults to false. Nothing in this class shows or hides an image based on it.
        /// </summary>
        public static readonly DependencyProperty IsShowImageProperty = DependencyProperty.Register("IsShowImage", typeof(bool), typeof(PartialUpdateButton), new PropertyMetadata(false));


        public ImageSource SourceSelectStateImage
        {
            get { return (ImageSource)GetValue(SourceSelectStateImageProperty); }
            set { SetValue(SourceSelectStateImageProperty, value); }
        }

        /// <summary>
        /// Defaults to null and is stored independently of IsChecked; the class never switches
        /// between this and SourceStateImage.
        /// </summary>
        public static readonly DependencyProperty SourceSelectStateImageProperty = DependencyProperty.Register("SourceSelectStateImage", typeof(ImageSource), typeof(PartialUpdateButton), new PropertyMetadata(null));
    }
}
