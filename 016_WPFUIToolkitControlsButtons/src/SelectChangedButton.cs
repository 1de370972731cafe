/*
 * A Button with an image, an info string, and edit and delete commands as dependency properties.
 * All default to null and have no callbacks, so the button only stores values for bindings. It
 * also nests CustomToolTip, a ToolTip subclass whose three mouse overrides each pass the event
 * straight to the base handler, so it acts like a plain ToolTip.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WPF.UI.Toolkit.Controls.Buttons
{
    public class SelectChangedButton : Button
    {
        public ImageSource ImagePath
        {
            get { return (ImageSource)GetValue(ImagePathProperty); }
            set { SetValue(ImagePathProperty, value); }
        }

        public static readonly DependencyProperty ImagePathProperty = DependencyProperty.Register("ImagePath", typeof(ImageSource), typeof(SelectChangedButton), new PropertyMetadata(null));




        public string InfoStr
        {
            get { return (string)GetValue(InfoStrProperty); }
            set { SetValue(InfoStrProperty, value); }
        }

        public static readonly DependencyProperty InfoStrProperty = DependencyProperty.Register("InfoStr", typeof(string), typeof(SelectChangedButton), new PropertyMetadata(null));

        /// <summary>
        /// EditCommand and DeleteCommand are separate from the inherited Command that a click runs,
        /// and this class never executes them.
        /// </summary>
        public ICommand EditCommand
        {
            get { return (ICommand)GetValue(EditCommandProperty); }
            set { SetValue(EditCommandProperty, value); }
        }

        public static readonly DependencyProperty EditCommandProperty = DependencyProperty.Register("EditCommand", typeof(ICommand), typeof(SelectChangedButton), new PropertyMetadata(null));

        public ICommand DeleteCommand
        {
            get { return (ICommand)GetValue(DeleteCommandProperty); }
            set { SetValue(DeleteCommandProperty, value); }
        }
        public static readonly DependencyProperty DeleteCommandProperty = DependencyProperty.Register("DeleteCommand", typeof(ICommand), typeof(SelectChangedButton), new PropertyMetadata(null));

        /// <summary>
        /// A public nested type, referenced from outside as SelectChangedButton.CustomToolTip.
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
}
