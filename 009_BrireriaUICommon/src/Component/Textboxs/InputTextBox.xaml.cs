/*
 * A TextBox, paired with XAML markup, that mirrors its Text into the Inputs property and back, and
 * records focus in HasFocused. OnInputsChanged copies a new Inputs value into Text, and
 * OnTextChanged copies Text into Inputs. Each copies only when the two differ, which ends the
 * round trip after one pass. Inputs binds two-way by default, so a plain binding on it carries
 * typed text back to its source. Hint, the two brushes, IsSupportWhitespace, ClearTextCommand and
 * ValidationMessage are only stored; the class doesn't read them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Brireria.UI.Common.Component.Textboxs
{
    /// <summary>
    ///     InputTextBox.xaml 的交互逻辑
    /// </summary>
    public partial class InputTextBox : TextBox
    {
        public static readonly DependencyProperty InputTextProperty =
            DependencyProperty.Register("TextContent", typeof(string), typeof(InputTextBox), new PropertyMetadata(null));

        /// <summary>
        ///     输入框内容
        /// </summary>
        public string TextContent
        {
            get => (string)GetValue(InputTextProperty);
            set => SetValue(InputTextProperty, value);
        }

        /// <summary>
        ///     DP：删除指令
        /// </summary>
        public static readonly DependencyProperty ClearTextCommandProperty = DependencyProperty.Register(
            "ClearTextCommand", typeof(ICommand), typeof(InputTextBox), new PropertyMetadata(null));

        /// <summary>
        ///     删除指令
        /// </summary>
        public ICommand ClearTextCommand
        {
            get => (ICommand)GetValue(ClearTextCommandProperty);
            set => SetValue(ClearTextCommandProperty, value);
        }

        public static readonly DependencyProperty ValidationMessageProperty =
            DependencyProperty.Register("ValidationMessage", typeof(string), typeof(InputTextBox), new PropertyMetadata(null));

        /// <summary>
        ///     验证消息内容文本
        /// </summary>
        public string ValidationMessage
        {
            get => (string)GetValue(ValidationMessageProperty);
            set => SetValue(ValidationMessageProperty, value);
        }

        /// <summary>
        /// IsShowError binds two-way by default. Its change callback, onValidationMessageChanged,
        /// writes the new bool value back to IsShowError. Because that equals the current value,
        /// WPF raises no further change, so the callback doesn't repeat.
        /// </summary>
        public static readonly DependencyProperty IsShowErrorProperty =
            DependencyProperty.Register("IsShowError", typeof(bool), typeof(InputTextBox),
                new FrameworkPropertyMetadata
                    {DefaultValue = false, BindsTwoWayByDefault = true, PropertyChangedCallback = onValidationMessageChanged});

        /// <summary>
        ///     是否显示验证消息提示
        /// </summary>
        public bool IsShowError
        {
            get => (bool)GetValue(IsShowErrorProperty);
            set => SetValue(IsShowErrorProperty, value);
        }

        /// <summary>
        /// HasFocused is set by OnGotFocus and OnLostFocus. Its change callback does nothing, so
        /// the flag only reports focus to whatever reads or binds it.
        /// </summary>
        public static readonly DependencyProperty HasFocusedProperty =
            DependencyProperty.Register("HasFocused", typeof(bool), typeof(InputTextBox),
                new FrameworkPropertyMetadata { DefaultValue = false, PropertyChangedCallback = OnFocusdPropertyChanged });

        public bool HasFocused
        {
            get => (bool)GetValue(HasFocusedProperty);
            set => SetValue(HasFocusedProperty, value);
        }

        private static void OnFocusdPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        private static void onValidationMessageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is InputTextBox inputTextbox)
            {
                var newValue = e.NewValue;
                if (newValue is bool)
                {
                    inputTextbox.IsShowError = (bool) newValue;
                }
            }
        }

        /// <summary>
        ///     清空输入框
        /// </summary>
        /// <param name="obj"></param>
        public void OnClearCommand(object obj)
        {
            // When Text wasn't already empty, OnTextChanged then sets Inputs to "" as well, and a
            // two-way binding on Inputs passes that to its source.
            SetValue(TextProperty, "");
        }

        public static readonly DependencyProperty InputsProperty =
            DependencyProperty.Register("Inputs", typeof(string), typeof(InputTextBox),
                new FrameworkPropertyMetadata { DefaultValue = null, BindsTwoWayByDefault = true, PropertyChangedCallback = OnInputsChanged });
        public static readonly DependencyProperty HintProperty =
            DependencyProperty.Register("Hint", typeof(string), typeof(InputTextBox), new PropertyMetadata(null));
        public static readonly DependencyProperty HintColorProperty =
            DependencyProperty.Register("HintColor", typeof(Brush), typeof(InputTextBox), new PropertyMetadata(null));
        public static readonly DependencyProperty DefaultTextColorProperty =
            DependencyProperty.Register("DefaultTextColor", typeof(Brush), typeof(InputTextBox), new PropertyMetadata(null));
        /// <summary>
        /// The default is true. Nothing in this class filters spaces, so the flag has an effect
        /// only where it is read.
        /// </summary>
        public static readonly DependencyProperty IsSupportWhitespaceProperty =
            DependencyProperty.Register("IsSupportWhitespace", typeof(bool), typeof(InputTextBox), new PropertyMetadata(true));

        /// <summary>
        ///     输入内容（与 Text 双向同步）
        /// </summary>
        public string Inputs
        {
            get => (string)GetValue(InputsProperty);
            set => SetValue(InputsProperty, value);
        }

        /// <summary>
        ///     提示文字
        /// </summary>
        public string Hint
        {
            get => (string)GetValue(HintProperty);
            set => SetValue(HintProperty, value);
        }

        /// <summary>
        ///     提示文字颜色
        /// </summary>
        public Brush HintColor
        {
            get => (Brush)GetValue(HintColorProperty);
            set => SetValue(HintColorProperty, value);
        }

        /// <summary>
        ///     默认文字颜色
        /// </summary>
        public Brush DefaultTextColor
        {
            get => (Brush)GetValue(DefaultTextColorProperty);
            set => SetValue(DefaultTextColorProperty, value);
        }

        /// <summary>
        ///     是否允许输入空格
        /// </summary>
        public bool IsSupportWhitespace
        {
            get => (bool)GetValue(IsSupportWhitespaceProperty);
            set => SetValue(IsSupportWhitespaceProperty, value);
        }

        private static void OnInputsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The inequality check skips the write when Text already holds the value. Example: a
            // binding sets Inputs to "abc", Text becomes "abc", and OnTextChanged finds Inputs
            // equal and stops there.
            if (d is InputTextBox inputTextBox && inputTextBox.Text != (string)e.NewValue)
            {
                inputTextBox.Text = (string)e.NewValue;
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            // base.OnTextChanged raises TextChanged before Inputs is updated, so TextChanged
            // handlers still see the old Inputs.
            base.OnTextChanged(e);
            if (Inputs != Text)
            {
                Inputs = Text;
            }
        }

        public InputTextBox()
        {
            // This loads the XAML paired with this partial class.
            InitializeComponent();
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            // HasFocused is set after base.OnGotFocus, so GotFocus handlers run while it is still
            // false. OnLostFocus clears it in the same order.
            HasFocused = true;
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            HasFocused = false;
        }
    }
}
