/*
 * A clickable user control showing an icon and a caption, with a built-in loading state. Setting
 * IsLoading to true disables the control through its own IsEnabled property and swaps the caption
 * to DisableText. Setting it back to false restores the caption saved in OriginalDisplayText.
 * OnDisplayTextChanged updates that saved caption only while the control is enabled and not
 * loading, so the loading caption is never saved as the one to restore. A left mouse press runs
 * ClickCommand while this IsEnabled is true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WPF.UI.Toolkit.Controls.Buttons
{
    /// <summary>
    /// ImageSearchButton.xaml 的交互逻辑
    /// </summary>
    public partial class ImageSearchButton : UserControl
    {
        public static readonly DependencyProperty BackgroundColorProperty =
            DependencyProperty.Register("BackgroundColor", typeof(Brush), typeof(ImageSearchButton), new PropertyMetadata(Brushes.Transparent));

        public static readonly DependencyProperty TextColorProperty =
            DependencyProperty.Register("TextColor", typeof(Brush), typeof(ImageSearchButton), new PropertyMetadata(Brushes.Black));


        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(ImageSource), typeof(ImageSearchButton), new PropertyMetadata(null));


        /// <summary>
        /// IconWidth and IconHeight both default to 0.0, so a caller must give a size if the icon
        /// needs one.
        /// </summary>
        public static readonly DependencyProperty IconWidthProperty =
            DependencyProperty.Register("IconWidth", typeof(double), typeof(ImageSearchButton), new PropertyMetadata(0.0));


        public static readonly DependencyProperty IconHeightProperty =
            DependencyProperty.Register("IconHeight", typeof(double), typeof(ImageSearchButton), new PropertyMetadata(0.0));

        /// <summary>
        /// Each caption change goes through OnDisplayTextChanged, which decides whether the new
        /// text becomes the saved caption.
        /// </summary>
        public static readonly DependencyProperty DisplayTextProperty =
                    DependencyProperty.Register("DisplayText", typeof(string), typeof(ImageSearchButton), new PropertyMetadata(string.Empty, OnDisplayTextChanged));

        /// <summary>
        /// The caption restored when loading ends. It is written by OnDisplayTextChanged while the
        /// control is enabled and idle.
        /// </summary>
        public static readonly DependencyProperty OriginalDisplayTextProperty =
            DependencyProperty.Register("OriginalDisplayText", typeof(string), typeof(ImageSearchButton), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Shown in place of the caption while IsLoading is true; it defaults to an empty string.
        /// </summary>
        public static readonly DependencyProperty DisableTextProperty =
            DependencyProperty.Register("DisableText", typeof(string), typeof(ImageSearchButton), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty IsLoadingProperty =
            DependencyProperty.Register("IsLoading", typeof(bool), typeof(ImageSearchButton), new PropertyMetadata(false, OnIsLoadingChanged));

        /// <summary>
        /// A dependency property of this class that hides the inherited IsEnabled.
        /// OnIsLoadingChanged and the click check both read and write this property rather than the
        /// base one.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.Register("IsEnabled", typeof(bool), typeof(ImageSearchButton), new PropertyMetadata(true, OnIsEnabledChanged));

        public static readonly DependencyProperty CursorTypeProperty =
            DependencyProperty.Register("CursorType", typeof(Cursor), typeof(ImageSearchButton), new PropertyMetadata(Cursors.Hand));

        public static readonly DependencyProperty ClickCommandProperty =
            DependencyProperty.Register("ClickCommand", typeof(ICommand), typeof(ImageSearchButton), new PropertyMetadata(null));

        public ImageSearchButton()
        {
            InitializeComponent();
        }

        public Brush BackgroundColor
        {
            get => (Brush)GetValue(BackgroundColorProperty);
            set => SetValue(BackgroundColorProperty, value);
        }

        public Brush TextColor
        {
            get => (Brush)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public ImageSource Icon
        {
            get => (ImageSource)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public double IconWidth
        {
            get => (double)GetValue(IconWidthProperty);
            set => SetValue(IconWidthProperty, value);
        }

        public double IconHeight
        {
            get => (double)GetValue(IconHeightProperty);
            set => SetValue(IconHeightProperty, value);
        }

        public string DisplayText
        {
            get => (string)GetValue(DisplayTextProperty);
            set => SetValue(DisplayTextProperty, value);
        }

        public string OriginalDisplayText
        {
            get => (string)GetValue(OriginalDisplayTextProperty);
            set => SetValue(OriginalDisplayTextProperty, value);
        }

        public string DisableText
        {
            get => (string)GetValue(DisableTextProperty);
            set => SetValue(DisableTextProperty, value);
        }

        public bool IsLoading
        {
            get => (bool)GetValue(IsLoadingProperty);
            set => SetValue(IsLoadingProperty, value);
        }

        /// <summary>
        /// Marked new, so code holding the control as a UIElement reaches the inherited IsEnabled,
        /// not this one.
        /// </summary>
        public new bool IsEnabled
        {
            get => (bool)GetValue(IsEnabledProperty);
            set => SetValue(IsEnabledProperty, value);
        }

        public Cursor CursorType
        {
            get => (Cursor)GetValue(CursorTypeProperty);
            set => SetValue(CursorTypeProperty, value);
        }

        public ICommand ClickCommand
        {
            get => (ICommand)GetValue(ClickCommandProperty);
            set => SetValue(ClickCommandProperty, value);
        }

        /// <summary>
        /// For example, with IsEnabled true and IsLoading false, setting DisplayText to "Search"
        /// also saves "Search" as OriginalDisplayText. While loading, IsEnabled is false, so
        /// changing the caption leaves the saved text alone.
        /// </summary>
        private static void OnDisplayTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ImageSearchButton)d;
            // 只有在按钮可用且不在加载中时才更新 OriginalDisplayText
            if (control.IsEnabled && !control.IsLoading)
            {
                control.OriginalDisplayText = (string)e.NewValue;
            }
        }

        /// <summary>
        /// The order of steps matters. IsEnabled is turned off before DisplayText becomes
        /// DisableText, so OnDisplayTextChanged sees a disabled control and does not save the
        /// loading text. When loading ends, IsEnabled is true and IsLoading already reads false, so
        /// restoring OriginalDisplayText saves the same text again and nothing else changes.
        /// </summary>
        private static void OnIsLoadingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ImageSearchButton)d;
            bool isLoading = (bool)e.NewValue;
            control.IsEnabled = !isLoading; // 控制按钮是否禁用
            // If the chosen text equals the current DisplayText, no change occurs and
            // OnDisplayTextChanged does not run.
            control.DisplayText = isLoading ? control.DisableText : control.OriginalDisplayText; // 根据状态显示文本
        }

        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ImageSearchButton)d;
            bool isEnabled = (bool)e.NewValue;
            bool isLoading = control.IsLoading;
        }

        /// <summary>
        /// The base handler runs first. The command then executes on the press itself, not on
        /// release, and receives null as its parameter. While loading, IsEnabled is false, so
        /// presses do nothing.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (IsEnabled && ClickCommand != null)
            {
                ClickCommand.Execute(null);
            }
        }
    }
}
