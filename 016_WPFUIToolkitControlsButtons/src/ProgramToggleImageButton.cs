/*
 * A ToggleButton holding a quick-play image and command, a name, resolution values, a resolution
 * foreground brush and a duration as dependency properties. There are no callbacks or overrides,
 * so it only stores values for bindings, and the inherited toggle and Command behavior are
 * unchanged. QuickPlayBtnClickCommand is a second command that this class never runs itself.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace WPF.UI.Toolkit.Controls.Buttons
{
    public class ProgramToggleImageButton : ToggleButton
    {
        public ImageSource QuickPlayImagePath
        {
            get { return (ImageSource)GetValue(QuickPlayImagePathProperty); }
            set { SetValue(QuickPlayImagePathProperty, value); }
        }

        public static readonly DependencyProperty QuickPlayImagePathProperty = DependencyProperty.Register("QuickPlayImagePath", typeof(ImageSource), typeof(ProgramToggleImageButton), new PropertyMetadata(null));



        public string ProgramName
        {
            get { return (string)GetValue(ProgramNameProperty); }
            set { SetValue(ProgramNameProperty, value); }
        }

        public static readonly DependencyProperty ProgramNameProperty = DependencyProperty.Register("ProgramName", typeof(string), typeof(ProgramToggleImageButton), new PropertyMetadata(null));



        /// <summary>
        /// ResolutionWidth is text with a null default, while ResolutionHeight is a double
        /// defaulting to 0, so each must be bound with its own type.
        /// </summary>
        public string ResolutionWidth
        {
            get { return (string)GetValue(ResolutionWidthProperty); }
            set { SetValue(ResolutionWidthProperty, value); }
        }

        public static readonly DependencyProperty ResolutionWidthProperty = DependencyProperty.Register("ResolutionWidth", typeof(string), typeof(ProgramToggleImageButton), new PropertyMetadata(null));



        public double ResolutionHeight
        {
            get { return (double)GetValue(ResolutionHeightProperty); }
            set { SetValue(ResolutionHeightProperty, value); }
        }

        /// <summary>
        /// The default is written as 0d so the boxed default is a double. An int 0 would not match
        /// the registered type, and registration would throw.
        /// </summary>
        public static readonly DependencyProperty ResolutionHeightProperty = DependencyProperty.Register("ResolutionHeight", typeof(double), typeof(ProgramToggleImageButton), new PropertyMetadata(0d));


        public Brush ResolutionForeground
        {
            get { return (Brush)GetValue(ResolutionForegroundProperty); }
            set { SetValue(ResolutionForegroundProperty, value); }
        }

        public static readonly DependencyProperty ResolutionForegroundProperty = DependencyProperty.Register("ResolutionForeground", typeof(Brush), typeof(ProgramToggleImageButton), new PropertyMetadata(null));


        /// <summary>
        /// A number defaulting to 0, unlike the string Duration on MediumToggleImageButton.
        /// </summary>
        public double Duration
        {
            get { return (double)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }

        public static readonly DependencyProperty DurationProperty = DependencyProperty.Register("Duration", typeof(double), typeof(ProgramToggleImageButton), new PropertyMetadata(0d));


        public ICommand QuickPlayBtnClickCommand
        {
            get { return (ICommand)GetValue(QuickPlayBtnClickCommandProperty); }
            set { SetValue(QuickPlayBtnClickCommandProperty, value); }
        }

        public static readonly DependencyProperty QuickPlayBtnClickCommandProperty = DependencyProperty.Register("QuickPlayBtnClickCommand", typeof(ICommand), typeof(ProgramToggleImageButton), new PropertyMetadata(null));


    }
}
