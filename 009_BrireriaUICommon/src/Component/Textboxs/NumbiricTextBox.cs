/*
 * An integer-only TextBox held within MinValue..MaxValue. Typed and pasted text is checked against
 * one of two patterns: one allows a leading '-' when CanNegative is set, the other allows digits
 * only. OnTextChanged then tidies stray '-' signs, refills an emptied box with MinValue unless
 * MinValue is 0, and clamps the number to the range. Up and Down change the value by Wheelstep.
 * Focusing the box selects all its text, and leaving it empty puts "0" back unless IsCanNull is
 * set.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;
using Brireria.Base.Utils.Helper;

namespace Brireria.UI.Common.Component.Textboxs
{
    /// <summary>
    /// 整数数值输入框 最大值和最小值（双向依赖）
    /// </summary>
    public class NumbiricTextBox : TextBox
    {
        /// <summary>
        /// regex accepts an optional leading '-' followed by any number of digits, so "", "-" and
        /// "-12" all match. regex1 needs at least one digit and allows no sign. Both have a
        /// one-second match timeout.
        /// </summary>
        private static Regex regex = new Regex("^(-?)[0-9]*$",RegexOptions.None,TimeSpan.FromSeconds(1));
        private static Regex regex1 = new Regex("^[0-9]+$",RegexOptions.None,TimeSpan.FromSeconds(1));
        public static readonly DependencyProperty NumbiricIsErrorProperty =
            DependencyProperty.Register("NumbiricIsError", typeof(bool), typeof(NumbiricTextBox), new PropertyMetadata(false));

        public static readonly DependencyProperty CanNegativeProperty =
            DependencyProperty.Register("CanNegative", typeof(bool), typeof(NumbiricTextBox), new PropertyMetadata(false));

        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(double), typeof(NumbiricTextBox),
                new PropertyMetadata(65535d, maxValueChanged));

        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(double), typeof(NumbiricTextBox), new PropertyMetadata(-65535d, minValueChanged));
        /// <summary>
        /// 允许回车键使光标移动到下一个控件中
        /// </summary>
        public static readonly DependencyProperty EnableEnterFocusMoveNextProperty =
            DependencyProperty.Register("EnableEnterFocusMoveNext", typeof(bool), typeof(NumbiricTextBox), new PropertyMetadata(false));
        /// <summary>
        /// Wheelstep is null until the first Up or Down key, which sets it to 1. It is the amount
        /// those keys add or subtract.
        /// </summary>
        public int? Wheelstep { get; set; }
        private bool IsSelectAllFlag = true;
        /// <summary>
        /// This is a plain field rather than a dependency property, so it can't be bound or styled.
        /// When it is true, OnLostFocus leaves empty text empty.
        /// </summary>
        public bool IsCanNull = false;
        public NumbiricTextBox()
        {
            SetValue(InputMethod.IsInputMethodEnabledProperty, false);
            // Pastes don't arrive through OnPreviewTextInput, so pasted text is checked as a whole
            // in TextBoxPasting.
            DataObject.AddPastingHandler(this, TextBoxPasting);
        }

        public static readonly DependencyProperty IsCanTextMaxLengthProperty =
            DependencyProperty.Register("IsCanTextMaxLength", typeof(bool), typeof(NumbiricTextBox), new PropertyMetadata(false));
        public static readonly DependencyProperty IsShowErrorTxtProperty =
            DependencyProperty.Register("IsShowErrorTxt", typeof(bool), typeof(NumbiricTextBox), new PropertyMetadata(false));
        public static readonly DependencyProperty WatermarkTextProperty =
            DependencyProperty.Register("WatermarkText", typeof(string), typeof(NumbiricTextBox), new PropertyMetadata(null));
        public static readonly DependencyProperty ErrorTextProperty =
            DependencyProperty.Register("ErrorText", typeof(string), typeof(NumbiricTextBox), new PropertyMetadata(null));
        /// <summary>
        /// 是否允许输入到最大长度
        /// </summary>
        public bool IsCanTextMaxLength
        {
            get => (bool)GetValue(IsCanTextMaxLengthProperty);
            set => SetValue(IsCanTextMaxLengthProperty, value);
        }
        /// <summary>
        /// 是否显示错误文字
        /// </summary>
        public bool IsShowErrorTxt
        {
            get => (bool)GetValue(IsShowErrorTxtProperty);
            set => SetValue(IsShowErrorTxtProperty, value);
        }
        /// <summary>
        /// 水印文字
        /// </summary>
        public string WatermarkText
        {
            get => (string)GetValue(WatermarkTextProperty);
            set => SetValue(WatermarkTextProperty, value);
        }
        /// <summary>
        /// 错误文字
        /// </summary>
        public string ErrorText
        {
            get => (string)GetValue(ErrorTextProperty);
            set => SetValue(ErrorTextProperty, value);
        }

        /// <summary>
        /// 能否输入数值错误
        /// </summary>
        public bool NumbiricIsError
        {
            get => (bool)GetValue(NumbiricIsErrorProperty);
            set => SetValue(NumbiricIsErrorProperty, value);
        }

        /// <summary>
        /// 能否输入负数
        /// </summary>
        public bool CanNegative
        {
            get => (bool)GetValue(CanNegativeProperty);
            set => SetValue(CanNegativeProperty, value);
        }

        /// <summary>
        /// 最大值
        /// </summary>
        public double MaxValue
        {
            get => (double)GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }

        /// <summary>
        /// maxValueChanged事件
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void maxValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBox = (NumbiricTextBox)d;
            if (textBox.MaxValue < textBox.MinValue)
            {
                // The assignment re-enters this callback with equal bounds, and it ends there.
                // Example: with MinValue at -65535, setting MaxValue to -70000 leaves MaxValue at
                // -65535.
                textBox.MaxValue = textBox.MinValue;
            }
        }

        /// <summary>
        /// 最小值
        /// </summary>
        public double MinValue
        {
            get => (double)GetValue(MinValueProperty);
            set => SetValue(MinValueProperty, value);
        }

        /// <summary>
        /// minValueChanged事件
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void minValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBox = (NumbiricTextBox)d;
            if (textBox.MinValue > textBox.MaxValue)
            {
                // Order matters when both bounds are set. A MinValue of 70000 assigned while
                // MaxValue is still 65535 becomes 65535, and a later MaxValue of 80000 leaves it
                // at 65535.
                textBox.MinValue = textBox.MaxValue;
            }
        }
        /// <summary>
        /// 允许回车键使光标移动到下一个控件中
        /// </summary>
        public bool EnableEnterFocusMoveNext
        {
            get => (bool)GetValue(EnableEnterFocusMoveNextProperty);
            set => SetValue(EnableEnterFocusMoveNextProperty, value);
        }

        /// <summary>
        /// 重写键盘输入事件-限制用户输入
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (CanNegative)
            {
                e.Handled = !regex.IsTryMatch(e.Text);
            }
            else
            {
                e.Handled = !regex1.IsTryMatch(e.Text);
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                if (!regex.IsTryMatch(this.Text))
                {
                    return;
                }
                e.Handled = !regex.IsTryMatch(this.Text);
                object src = e.Source;
                if (src != null && src is NumbiricTextBox)
                {
                    NumbiricTextBox txt = src as NumbiricTextBox;
                    int? wstep = this.Wheelstep;
                    if (!wstep.HasValue)
                    {
                        this.Wheelstep = 1;
                    }
                    int current;
                    if (!int.TryParse(txt.Text, out current))
                    {
                        return;
                    }
                    if (e.Key == Key.Up)
                    {
                        // Setting Text runs OnTextChanged, which clamps the result. At 65535 with
                        // the default MaxValue, Up gives 65536, and the box shows 65535.
                        txt.Text = (current + Wheelstep).ToString();
                    }
                    else if (e.Key == Key.Down)
                    {
                        txt.Text = (current - Wheelstep).ToString();
                    }
                }
            }
            else if (EnableEnterFocusMoveNext && e.Key == Key.Enter)
            {
                // This moves focus to the next element in tab order. Setting Handled keeps the
                // Enter key from reaching the TextBox.
                MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
        }

        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
        }

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            base.OnPreviewMouseWheel(e);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);

            // The "0" set here goes through OnTextChanged's clamping, so with MinValue 5 the box
            // ends up showing 5.
            if (string.IsNullOrWhiteSpace(Text) && !IsCanNull)
            {
                Text = "0";
            }
            IsSelectAllFlag = true;
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            
            SelectAll();
            IsSelectAllFlag = false;
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            // While the box is unfocused, the click focuses it, and OnGotFocus selects all. The
            // click is marked Handled so the TextBox doesn't move the caret and drop that
            // selection. Once the box has focus the flag is false, and clicks pass through
            // unhandled.
            if (IsSelectAllFlag)
            {
                base.OnPreviewMouseDown(e);
                Focus();
                e.Handled = true;
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            // This handles text that isn't one optional leading '-' plus digits. Extra '-' signs
            // are removed: "--5" becomes "-5" and "1-2" becomes "12". Setting Text re-enters
            // OnTextChanged with the cleaned text, so this pass returns without the range checks.
            if (!regex.IsTryMatch(this.Text))
            {
                //控制输入可能出现的--修改
                if (this.Text.First() == '-')
                {
                    this.Text = "-" + this.Text.Substring(1).Replace("-", "");
                }
                else
                {
                    this.Text = this.Text.Replace("-", "");
                }
                this.SelectionStart = this.Text.Length;
                return;
            }
            // A lone "-" is left as typed when negatives are in range. base.OnTextChanged is
            // skipped, so no TextChanged event is raised for that intermediate state.
            if (Text=="-"&&MinValue<0)
            {
                return;
            }
            base.OnTextChanged(e);
            if (string.IsNullOrWhiteSpace(this.Text))
            {
                // An empty box stays empty when MinValue is 0. Otherwise it is refilled with
                // MinValue and selected, so with the default -65535, clearing the box shows
                // "-65535".
                if (MinValue==0)
                {
                    return;
                }
                
                this.Text = MinValue.ToString();
                this.SelectAll();
            }
            Text = Text.Replace(" ", "");

            // Out-of-range text is replaced by the exceeded bound, with the caret at the end.
            // Typing "70000" against the default MaxValue leaves "65535".
            if (CustomConvert.ToDouble(Text) > MaxValue)
            {
                Text = MaxValue.ToString();
                SelectionLength = 0;
                SelectionStart = Text.Length;
            }
            else if (CustomConvert.ToDouble(Text) < MinValue)
            {
                Text = MinValue.ToString();
                SelectionLength = 0;
                SelectionStart = Text.Length;

            }
            decimal n=-1;
            if (decimal.TryParse(Text, out n))
            {
                if (n==0)
                {
                    SelectionStart = Text.Length;
                }
            }
        }

        private void TextBoxPasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                // The pasted string must match on its own, using the same pattern choice as
                // OnPreviewTextInput. It is then inserted at the caret. With CanNegative set,
                // pasting "-3" into the middle of "12" gives "1-32", which OnTextChanged turns
                // into "132".
                var test = (string)e.DataObject.GetData(typeof(string));
                bool isRight;
                if (CanNegative)
                {
                    isRight = regex.IsTryMatch(test);
                }
                else
                {
                     isRight = regex1.IsTryMatch(test);
                }
                if (!isRight)
                {
                    e.CancelCommand();
                }
            }
            else
            {
                e.CancelCommand();
            }
        }
    }
}
