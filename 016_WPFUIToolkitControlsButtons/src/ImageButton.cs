/*
 * A Button subclass that adds bindable slots for a normal image and a hover image, tooltip text,
 * edit and delete commands, a loading flag, and hover and press backgrounds. None of these
 * properties has a change callback, and the class reads none of them itself, so any visual or
 * behavioural effect comes from the style or template applied to the button. A nested ToolTip
 * subclass is declared alongside it.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;

namespace WPF.UI.Toolkit.Controls.Buttons
{
    /// <summary>
    /// 图片按钮
    /// </summary>
    public class ImageButton : Button
    {
        /// <summary>
        /// ImagePath  属性
        /// </summary>
        public static readonly DependencyProperty ImagePathProperty =
            DependencyProperty.Register("ImagePath", typeof(ImageSource), typeof(ImageButton), new
            PropertyMetadata(null));

        /// <summary>
        /// HorverImagePath  属性
        /// </summary>
        public static readonly DependencyProperty HorverImagePathProperty =
            DependencyProperty.Register("HorverImagePath", typeof(ImageSource), typeof(ImageButton), new
            PropertyMetadata(null));

        /// <summary>
        /// InfoStr  属性
        /// </summary>
        public static readonly DependencyProperty InfoStrProperty =
            DependencyProperty.Register("InfoStr", typeof(string), typeof(ImageButton),
            new PropertyMetadata(null));

        /// <summary>
        /// EditCommand  属性
        /// </summary>
        public static readonly DependencyProperty EditCommandProperty =
            DependencyProperty.Register("EditCommand", typeof(ICommand), typeof(ImageButton),
            new PropertyMetadata(null));

        /// <summary>
        /// IsLoading属性
        /// </summary>
        public static readonly DependencyProperty IsLoadingProperty =
                DependencyProperty.Register("IsLoading", typeof(bool), typeof(ImageButton), new PropertyMetadata(false));

        /// <summary>
        /// DeleteCommand属性
        /// </summary>
        public static readonly DependencyProperty DeleteCommandProperty =
            DependencyProperty.Register("DeleteCommand", typeof(System.Windows.Input.ICommand), typeof(ImageButton), new PropertyMetadata(null));

        /// <summary>
        /// 默认背景图片
        /// </summary>
        public ImageSource ImagePath
        {
            get
            {
                return (ImageSource)GetValue(ImagePathProperty);
            }
            set
            {
                SetValue(ImagePathProperty, value);
            }
        }

        /// <summary>
        /// 鼠标经过背景图片
        /// </summary>
        public ImageSource HorverImagePath
        {
            get
            {
                return (ImageSource)GetValue(HorverImagePathProperty);
            }
            set
            {
                SetValue(HorverImagePathProperty, value);
            }
        }

        /// <summary>
        /// Tip鼠标提示文字
        /// </summary>
        public string InfoStr
        {
            get
            {
                return (string)GetValue(InfoStrProperty);
            }
            set
            {
                SetValue(InfoStrProperty, value);
            }
        }

        /// <summary>
        /// 编辑属性
        /// </summary>
        public ICommand EditCommand
        {
            // Stored only. This class does not run it on click; the inherited Button.Command
            // remains the command tied to clicking.
            get
            {
                return (ICommand)GetValue(EditCommandProperty);
            }
            set
            {
                SetValue(EditCommandProperty, value);
            }
        }

        /// <summary>
        /// IsLoading属性，控制按钮禁用和显示状态
        /// </summary>
        public bool IsLoading
        {
            // There is no change callback for this property, so any disabling or change in display
            // has to come from the template or style that reads it.
            get
            {
                return (bool)GetValue(IsLoadingProperty);
            }
            set
            {
                SetValue(IsLoadingProperty, value);
            }
        }

        /// <summary>
        /// 删除属性
        /// </summary>
        public ICommand DeleteCommand
        {
            // Like EditCommand, this class never executes it; whatever triggers it must be bound
            // in the template or style.
            get
            {
                return (ICommand)GetValue(DeleteCommandProperty);
            }
            set
            {
                SetValue(DeleteCommandProperty, value);
            }
        }

        /// <summary>
        /// 按下、经过时的背景色，按下时的画刷名
        /// </summary>
        public static readonly DependencyProperty PressBGColorProperty =
            DependencyProperty.Register("PressBGColor", typeof(Brush), typeof(ImageButton), new PropertyMetadata(null));
        /// <summary>
        /// The null default means no hover background is supplied unless one is set.
        /// </summary>
        public static readonly DependencyProperty HoverBGColorProperty =
            DependencyProperty.Register("HoverBGColor", typeof(Brush), typeof(ImageButton), new PropertyMetadata(null));
        /// <summary>
        /// Holds a brush name as a string rather than a Brush; this class never resolves the name
        /// into a brush.
        /// </summary>
        public static readonly DependencyProperty PressBrushProperty =
            DependencyProperty.Register("PressBrush", typeof(string), typeof(ImageButton), new PropertyMetadata(null));

        public Brush PressBGColor
        {
            get { return (Brush)GetValue(PressBGColorProperty); }
            set { SetValue(PressBGColorProperty, value); }
        }

        public Brush HoverBGColor
        {
            get { return (Brush)GetValue(HoverBGColorProperty); }
            set { SetValue(HoverBGColorProperty, value); }
        }

        /// <summary>
        /// The string is returned exactly as set, with no lookup or validation.
        /// </summary>
        public string PressBrush
        {
            get { return (string)GetValue(PressBrushProperty); }
            set { SetValue(PressBrushProperty, value); }
        }


        /// <summary>
        /// CustomToolTip
        /// </summary>
        public class CustomToolTip : ToolTip
        {
            /// <summary>
            /// 重载处理鼠标滚动事件
            /// </summary>
            /// <param name="e"></param>
            protected override void OnPreviewMouseWheel(System.Windows.Input.MouseWheelEventArgs e)
            {
                // Each of the three overrides only calls the base implementation, so mouse-wheel
                // and left-button handling behave the same as in a plain ToolTip.
                base.OnPreviewMouseWheel(e);
            }

            /// <summary>
            /// 重载处理鼠标左键按下事件
            /// </summary>
            /// <param name="e"></param>
            protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
            {
                base.OnMouseLeftButtonDown(e);
            }

            /// <summary>
            /// 重载处理鼠标左键松开事件
            /// </summary>
            /// <param name="e"></param>
            protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
            {
                base.OnMouseLeftButtonUp(e);
            }
        }
    }
}
