/*
 * A toggle button for picking a colour. Setting SelectedBrush to a solid brush also sets two
 * derived properties: IsTransparent becomes true only when the brush's alpha is zero, and
 * ImageBackground receives the same brush. The image properties and IsOpen have no logic in this
 * class and only hold values for whatever style presents the button.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace WPF.UI.Toolkit.Controls.Buttons
{
    public class ForegroundSelectButton : ToggleButton
    {
        /// <summary>
        /// SelectedBrush  属性 当前选中的颜色
        /// </summary>
        public static readonly DependencyProperty SelectedBrushProperty =
            DependencyProperty.Register("SelectedBrush", typeof(SolidColorBrush), typeof(ForegroundSelectButton),
            new FrameworkPropertyMetadata(Brushes.Transparent, FrameworkPropertyMetadataOptions.Inherits,
            new PropertyChangedCallback(OnSelectedBrushChanged)));

        /// <summary>
        /// ColorImagePath  属性 图标
        /// </summary>
        public static readonly DependencyProperty ColorImagePathProperty =
            DependencyProperty.Register("ColorImagePath", typeof(ImageSource), typeof(ForegroundSelectButton), new
            PropertyMetadata(null));

        /// <summary>
        /// ImageBackground  图标背景
        /// </summary>
        public static readonly DependencyProperty ImageBackgroundProperty =
            DependencyProperty.Register("ImageBackground", typeof(SolidColorBrush), typeof(ForegroundSelectButton), new PropertyMetadata(null));

        /// <summary>
        /// IsTransparent  属性 选中的背景颜色是否透明
        /// </summary>
        public static readonly DependencyProperty IsTransparentProperty =
             DependencyProperty.Register("IsTransparent", typeof(bool), typeof(ForegroundSelectButton), new PropertyMetadata(false));

        /// <summary>
        /// DownImagePath  属性 下图标
        /// </summary>
        public static readonly DependencyProperty DownImagePathProperty =
            DependencyProperty.Register("DownImagePath", typeof(ImageSource), typeof(ForegroundSelectButton), new
            PropertyMetadata(null));

        /// <summary>
        /// UpImagePath  属性 上图标
        /// </summary>
        public static readonly DependencyProperty UpImagePathProperty =
            DependencyProperty.Register("UpImagePath", typeof(ImageSource), typeof(ForegroundSelectButton), new
            PropertyMetadata(null));

        /// <summary>
        /// IsOpen  属性 弹出列表是否打开
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty =
           DependencyProperty.Register("IsOpen", typeof(bool), typeof(ForegroundSelectButton), new PropertyMetadata(false));
        /// <summary>
        /// 构造函数
        /// </summary>
        public ForegroundSelectButton()
        {
            DependencyProperty defaultStyleKeyProperty = FrameworkElement.DefaultStyleKeyProperty;
            if (defaultStyleKeyProperty.GetMetadata(typeof(ForegroundSelectButton)) == DependencyProperty.UnsetValue)
            {
                FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ForegroundSelectButton),
                new FrameworkPropertyMetadata(typeof(ForegroundSelectButton)));
            }
        }

        /// <summary>
        /// Runs only when SelectedBrush actually changes. The registered default,
        /// Brushes.Transparent, never passes through here, so IsTransparent stays false and
        /// ImageBackground stays null until SelectedBrush is first set to a different brush.
        /// </summary>
        private static void OnSelectedBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ForegroundSelectButton colorButton)
            {
                // A null new value fails this test, so IsTransparent and ImageBackground keep
                // whatever they held before.
                if (e.NewValue is SolidColorBrush solidColorBrush)
                {
                    // Only full transparency counts. Brushes.Transparent has alpha 0 and gives
                    // true; a half-transparent red such as #80FF0000 has alpha 0x80 and gives
                    // false.
                    bool isTransparent = solidColorBrush.Color.A == 0;
                    colorButton.IsTransparent = isTransparent;
                    // The same brush instance is stored, not a copy, so ImageBackground always
                    // tracks the current selection.
                    colorButton.ImageBackground = solidColorBrush;
                }
            }
        }

        /// <summary>
        /// Registered with the Inherits option, so a value set higher in the element tree can flow
        /// down to this button. Each change that lands on a solid brush also rewrites IsTransparent
        /// and ImageBackground.
        /// </summary>
        public SolidColorBrush SelectedBrush
        {
            get
            {
                return (SolidColorBrush)GetValue(SelectedBrushProperty);
            }
            set
            {
                SetValue(SelectedBrushProperty, value);
            }
        }
        public ImageSource ColorImagePath
        {
            get
            {
                return (ImageSource)GetValue(ColorImagePathProperty);
            }
            set
            {
                SetValue(ColorImagePathProperty, value);
            }
        }

        /// <summary>
        /// Overwritten by OnSelectedBrushChanged whenever SelectedBrush changes to a solid brush,
        /// so a value set here directly lasts only until the next selection.
        /// </summary>
        public SolidColorBrush ImageBackground
        {
            get
            {
                return (SolidColorBrush)GetValue(ImageBackgroundProperty);
            }
            set
            {
                SetValue(ImageBackgroundProperty, value);
            }
        }

        /// <summary>
        /// Derived from SelectedBrush's alpha channel in OnSelectedBrushChanged. Setting it by hand
        /// is not checked against the brush and is replaced on the next selection.
        /// </summary>
        public bool IsTransparent
        {
            get
            {
                return (bool)GetValue(IsTransparentProperty);
            }
            set
            {
                SetValue(IsTransparentProperty, value);
            }
        }

        public ImageSource DownImagePath
        {
            get
            {
                return (ImageSource)GetValue(DownImagePathProperty);
            }
            set
            {
                SetValue(DownImagePathProperty, value);
            }
        }

        public ImageSource UpImagePath
        {
            get
            {
                return (ImageSource)GetValue(UpImagePathProperty);
            }
            set
            {
                SetValue(UpImagePathProperty, value);
            }
        }

        /// <summary>
        /// A separate flag from the IsChecked state inherited from ToggleButton. Nothing in this
        /// class keeps the two in step, so toggling the button does not change IsOpen.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return (bool)GetValue(IsOpenProperty);
            }
            set
            {
                SetValue(IsOpenProperty, value);
            }
        }
    }
}
