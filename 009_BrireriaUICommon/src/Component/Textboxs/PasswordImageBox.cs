/*
 * A TextBox used as a password field, whose look comes from a theme style with template parts
 * named passwordBox and PsTextBox. Password and Text mirror each other through SetCurrentValue.
 * Clipboard commands get bindings that never act, and right-click and the context menu are
 * swallowed. The remaining properties are stored only for the template. IsFocused is widened to
 * also report focus on the two named parts.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Brireria.UI.Common.Component.Textboxs
{
    /// <summary>
    /// 密码图片示例--
    /// 依赖属性 需要注册的依赖属性先定义
    /// </summary>
    public class PasswordImageBox : TextBox
    {
        // 需要注册的依赖属性
        public static readonly DependencyProperty PasswordProperty;
        /// <summary>
        /// These fields are assigned in the static constructor below rather than inline, so they
        /// are all registered before the first instance is created.
        /// </summary>
        public static readonly DependencyProperty ImageIsVisibleProperty;
        public static readonly DependencyProperty PwDisplayWayCommandProperty;
        public static readonly DependencyProperty IsVisibleDisplayProperty;
        public static readonly DependencyProperty FilterTypeProperty;
        public static readonly DependencyProperty WatermarkProperty;
        public static readonly DependencyProperty ClassifyProperty;

        #region  静态构造函数
        static PasswordImageBox()
        {
            // 定义依赖属性镜像
            // Password and Text carry the same typed text: the template's PasswordBox writes Password,
            // and TextChanged is raised with Password already set.
            PasswordProperty = DependencyProperty.Register("Password", typeof(string), typeof(PasswordImageBox),
                new PropertyMetadata(null, (d, e) => d.SetCurrentValue(TextProperty, e.NewValue ?? string.Empty)));
            // ImageIsVisible, PwDisplayWayCommand, IsVisibleDisplay, FilterType (default 1),
            // Watermark and Classify hold values for the template; nothing in this class reads
            // them.
            ImageIsVisibleProperty = DependencyProperty.Register("ImageIsVisible", typeof(ImageSource), typeof(PasswordImageBox), new PropertyMetadata(null));
            PwDisplayWayCommandProperty = DependencyProperty.Register("PwDisplayWayCommand", typeof(ICommand), typeof(PasswordImageBox), new PropertyMetadata(null));
            IsVisibleDisplayProperty = DependencyProperty.Register("IsVisibleDisplay", typeof(bool), typeof(PasswordImageBox), new PropertyMetadata(false));
            FilterTypeProperty = DependencyProperty.Register("FilterType", typeof(int), typeof(PasswordImageBox), new PropertyMetadata(1));
            WatermarkProperty = DependencyProperty.Register("Watermark", typeof(string), typeof(PasswordImageBox), new PropertyMetadata(null));
            ClassifyProperty = DependencyProperty.Register("Classify", typeof(string), typeof(PasswordImageBox), new PropertyMetadata(null));

            // Points the default style lookup at this type, so the control takes its template from
            // a theme style keyed by PasswordImageBox instead of the TextBox style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PasswordImageBox), new FrameworkPropertyMetadata(typeof(PasswordImageBox)));

        }
        #endregion
        #region 构造函数
        public PasswordImageBox()
        {
            // Each clipboard command gets a binding whose CanExecute reports false and marks the
            // query handled. Its Executed handler marks the command handled without acting, so
            // these bindings never copy, cut or paste anything.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, OnExecutedCopy, OnCanExecuteCopy));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Cut, OnExecutedCut, OnCanExecuteCut));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, OnExecutedPaste, OnCanExecutePaste));
            // The overrides of OnPreviewMouseRightButtonDown and OnContextMenuOpening below mark
            // the same events handled. These handlers and those overrides therefore overlap; only
            // the right-button-up handler has no override counterpart.
            ContextMenuOpening += PasswordImageBox_ContextMenuOpening;
            PreviewMouseRightButtonDown += PasswordImageBox_PreviewMouseRightButtonDown;
            PreviewMouseRightButtonUp += PasswordImageBox_PreviewMouseRightButtonUp;

        }
        #endregion
        #region  重写事件
        private void PasswordImageBox_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            e.Handled = true;
        }

        private void PasswordImageBox_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void PasswordImageBox_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
        // 是否可以执行 cut
        private void OnCanExecuteCut(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            e.Handled = true;
        }
        // 执行cut
        private void OnExecutedCut(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }
        // 是否可以执行
        private void OnCanExecutePaste(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            e.Handled = true;
        }
        // 执行paste
        private void OnExecutedPaste(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }
        // 方式2 不添加comandbanding

        protected override void OnPreviewMouseRightButtonDown(MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            e.Handled = true;
        }


        // 是否可以执行 copy
        private void OnCanExecuteCopy(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            e.Handled = true;
        }
        // 执行copy
        private void OnExecutedCopy(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            // SetCurrentValue updates Password without replacing a binding on it. The Password
            // callback then writes the same text back to Text, and because the value is unchanged
            // no further change fires, so the pair settles after one round.
            SetCurrentValue(PasswordProperty, Text);
            base.OnTextChanged(e);
        }
        #endregion
        /// <summary>
        /// 获取值是否获取焦点
        /// </summary>
        new public bool IsFocused
        {
            get
            {
                // This hides IsFocused with new, so it applies only when the caller's static type
                // is PasswordImageBox. Code holding a TextBox or UIElement reference, and bindings
                // or triggers on IsFocusedProperty, still see the base value. Example: focus
                // inside the passwordBox part gives true here but false for base.IsFocused.
                return base.IsFocused || IsFocusedByName("passwordBox") || IsFocusedByName("PsTextBox"); ;
            }
        }

        public static readonly DependencyProperty DefaultBackgroundProperty = DependencyProperty.Register("DefaultBackground", typeof(Brush), typeof(PasswordImageBox), new PropertyMetadata(null));
        public static readonly DependencyProperty UnderlineBackgroundProperty = DependencyProperty.Register("UnderlineBackground", typeof(Brush), typeof(PasswordImageBox), new PropertyMetadata(null));
        /// <summary>
        /// IsSupportWhitespace defaults to true, and the two brushes above default to null; none of
        /// the three is read in this class.
        /// </summary>
        public static readonly DependencyProperty IsSupportWhitespaceProperty = DependencyProperty.Register("IsSupportWhitespace", typeof(bool), typeof(PasswordImageBox), new PropertyMetadata(true));
        /// <summary>
        /// 默认背景
        /// </summary>
        public Brush DefaultBackground
        {
            get { return (Brush)this.GetValue(DefaultBackgroundProperty); }
            set { this.SetValue(DefaultBackgroundProperty, value); }
        }
        /// <summary>
        /// 下划线背景
        /// </summary>
        public Brush UnderlineBackground
        {
            get { return (Brush)this.GetValue(UnderlineBackgroundProperty); }
            set { this.SetValue(UnderlineBackgroundProperty, value); }
        }
        /// <summary>
        /// 是否允许输入空格
        /// </summary>
        public bool IsSupportWhitespace
        {
            get { return (bool)this.GetValue(IsSupportWhitespaceProperty); }
            set { this.SetValue(IsSupportWhitespaceProperty, value); }
        }

        /// <summary>
        /// 密码
        /// </summary>
        public string Password
        {
            get
            {
                // Returns null until Password is set or the text changes, because its default is
                // null while Text starts empty.
                return (string)this.GetValue(PasswordProperty);
            }
            set
            {
                this.SetValue(PasswordProperty, value);
            }
        }
        public ImageSource ImageIsVisible
        {
            get
            {
                return (ImageSource)this.GetValue(ImageIsVisibleProperty);
            }
            set
            {
                this.SetValue(ImageIsVisibleProperty, value);
            }
        }
        public ICommand PwDisplayWayCommand
        {
            get
            {
                return (ICommand)this.GetValue(PwDisplayWayCommandProperty);
            }

            set
            {
                this.SetValue(PwDisplayWayCommandProperty, value);
            }
        }

        public bool IsVisibleDisplay
        {
            get
            {
                return (bool)this.GetValue(IsVisibleDisplayProperty);
            }
            set
            {
                this.SetValue(IsVisibleDisplayProperty, value);
            }
        }

        // 过滤类型
        public int FilterType
        {
            get
            {
                return (int)this.GetValue(FilterTypeProperty);
            }
            set
            {
                this.SetValue(FilterTypeProperty, value);
            }
        }

        // 水印
        public string Watermark
        {
            get
            {
                return (string)this.GetValue(WatermarkProperty);
            }
            set
            {
                this.SetValue(WatermarkProperty, value);
            }
        }

        // 使用场景分类（如 UsbPlay），供样式区分
        public string Classify
        {
            get
            {
                return (string)this.GetValue(ClassifyProperty);
            }
            set
            {
                this.SetValue(ClassifyProperty, value);
            }
        }

        /// <summary>
        /// 根据名称获取是否获得焦点
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        bool IsFocusedByName(string name)
        {
            // FindName looks the part up by name within the applied template. A part that is
            // missing, or is not a UIElement, counts as not focused.
            var part = Template.FindName(name, this);
            if (part != null && part is UIElement && (part as UIElement).IsFocused)
            {
                return true;
            }
            return false;
        }

    }
}
