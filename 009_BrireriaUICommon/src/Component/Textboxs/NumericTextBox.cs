/*
 * A TextBox that accepts whole numbers, optionally with a leading minus, and keeps the value
 * between MinValue and MaxValue. Input is filtered at three points: typed text in
 * OnPreviewTextInput, pasted text in TextBoxPasting, and the full text in OnTextChanged.
 * OnTextChanged strips stray minus signs and, while CheckModel is "ValueChanged", clamps the value
 * through CheckModelValueChanged. Up and Down step the value by Wheelstep. A focus flag makes the
 * first click into the box select all text instead of placing the caret.
 */
using Brireria.Base.Utils.Helper;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Brireria.UI.Common.Component.Textboxs
{
    /// <summary>
    /// 数字文本框 
    /// 可以输入正负整数
    /// </summary>
    public class NumericTextBox : TextBox
    {


        /// <summary>
        /// 验证
        /// </summary>
        public string CheckModel
        {
            get { return (string)GetValue(CheckModelProperty); }
            set { SetValue(CheckModelProperty, value); }
        }
        /// <summary>
        /// Defaults to "ValueChanged", so clamping runs on each accepted text change unless a
        /// different string is set. No other value triggers any check in this class.
        /// </summary>
        public static readonly DependencyProperty CheckModelProperty =
            DependencyProperty.Register("CheckModel", typeof(string), typeof(NumericTextBox),
                new PropertyMetadata("ValueChanged", null));

        public bool CanNegative
        {
            get { return (bool)GetValue(CanNegativeProperty); }
            set { SetValue(CanNegativeProperty, value); }
        }
        public static readonly DependencyProperty CanNegativeProperty =
            DependencyProperty.Register("CanNegative", typeof(bool), typeof(NumericTextBox),
                new PropertyMetadata(false));
        /// <summary>
        /// regex matches an optional leading minus followed by zero or more digits, so "-" and ""
        /// both pass. regex1 needs one or more digits and no sign. Both patterns use a one-second
        /// match timeout.
        /// </summary>
        private static readonly Regex regex = new Regex("^(-?)[0-9]*$", RegexOptions.None, TimeSpan.FromSeconds(1));
        private static readonly Regex regex1 = new Regex(@"^[0-9]+$", RegexOptions.None, TimeSpan.FromSeconds(1));
        public NumericTextBox()
        {
            // With the input method off, characters arrive as plain text input that
            // OnPreviewTextInput can filter, rather than as IME compositions.
            this.SetValue(InputMethod.IsInputMethodEnabledProperty, false);

            DataObject.AddPastingHandler(this, TextBoxPasting);
        }

        #region  BIneding属性
        /// <summary>
        /// 最大值和最小值属性
        /// </summary>
        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(double), typeof(NumericTextBox),
                new PropertyMetadata(65535.0, new PropertyChangedCallback(MaxValueChanged)));

        /// <summary>
        /// Keeps MaxValue from dropping below MinValue: with MinValue 10, setting MaxValue to 5
        /// makes it 10. The inner assignment re-enters this callback, which then finds the two
        /// values equal and stops.
        /// </summary>
        private static void MaxValueChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            NumericTextBox ins = d as NumericTextBox;
            if (ins.MaxValue < ins.MinValue)
            {
                ins.MaxValue = ins.MinValue;
            }
        }

        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(double), typeof(NumericTextBox),
                new PropertyMetadata(-65535.0, new PropertyChangedCallback(MinValueChanged)));

        private static void MinValueChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            NumericTextBox ins = d as NumericTextBox;
            if (ins.MinValue > ins.MaxValue)
            {
                ins.MinValue = ins.MaxValue;
            }


            // CanNegative follows MinValue only when MinValue changes. A change callback does not
            // run for the default of -65535, so CanNegative stays false until MinValue is set. For
            // example, setting MinValue to -10 turns it on and setting it to 0 turns it off.
            ins.CanNegative = ins.MinValue < 0.0;
        }
        #endregion

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            // e.Text holds only the newly typed characters, so a minus typed in the middle is let
            // through here and removed later in OnTextChanged. Without CanNegative, any non-digit
            // is blocked.
            if (CanNegative)
                e.Handled = !regex.IsMatch(e.Text);
            else
                e.Handled = !regex1.IsMatch(e.Text);
        }
        public int? Wheelstep { get; set; }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            // Enter switches Focusable off and queues it back on at ContextIdle priority, so the
            // box becomes focusable again once pending higher-priority work has run.
            if (e.Key == Key.Return)
            {
                Focusable = false;

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    Focusable = true;
                }), DispatcherPriority.ContextIdle, null);


            }

            else if (e.Key == Key.Up || e.Key == Key.Down)
            {
                // When regex.IsTryMatch rejects the current text, stepping stops and the key is
                // left unhandled.
                if (!regex.IsTryMatch(Text))
                {
                    return;
                }
                e.Handled = !regex.IsTryMatch(Text);
                var txt = e.Source as NumericTextBox;
                if (txt != null)
                {
                    // An unset Wheelstep becomes 1 on first use and stays 1. With Wheelstep 5, Up
                    // on "12" writes "17", and Down on "2" writes "-3", which then goes through
                    // OnTextChanged and, with MinValue 0, is clamped to "0". Text that
                    // int.TryParse rejects, such as "" or "-", changes nothing.
                    Wheelstep ??= 1;
                    if (!int.TryParse(txt.Text, out int value))
                    {
                        return;
                    }
                    if (e.Key == Key.Up)
                    {
                        txt.Text = (value + Wheelstep).ToString();

                    }
                    else
                    if (e.Key == Key.Down)
                    {
                        txt.Text = (value - Wheelstep).ToString();
                    }
                }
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

            // Leaving the box empty writes "0" unless IsCanNull is set. That assignment passes
            // through OnTextChanged, so with a MinValue above 0, CheckModelValueChanged then
            // raises it to MinValue.
            if (string.IsNullOrWhiteSpace(Text) && !IsCanNull)
            {
                Text = "0";
            }
            // Re-arming the flag makes the next mouse press after focus leaves select all text
            // again.
            isSelectAllFlag = true;
        }
        public bool IsCanNull { get; set; }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);

            SelectAll();

            isSelectAllFlag = false;

        }
        // 点击进入文本框时用于判断 全选flag  
        private bool isSelectAllFlag = true;
        /// <summary>
        /// While the flag is set, the press is consumed after calling Focus, so no caret is placed
        /// and the SelectAll from OnGotFocus stays. Once the box is focused, the flag is false and
        /// presses pass through to normal caret handling.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            if (isSelectAllFlag)
            {
                base.OnPreviewMouseDown(e);
                Focus();
                e.Handled = true;
            }
        }
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            // Returning before base.OnTextChanged means TextChanged subscribers are not told about
            // an empty box. The same holds for the lone "-" case and for the minus-stripping pass
            // below.
            if (string.IsNullOrEmpty(Text))
            {
                Text = string.Empty;
                return;
            }
            if (!regex.IsTryMatch(Text))
            {
                // Keeps only a leading minus, so "-1-2" becomes "-12". Any other minus is
                // removed, and the caret moves to the end.
                if (Text.First() == '-')
                {
                    Text = "-" + Text.Substring(1).Replace("-", "");
                }
                else
                {
                    Text = Text.Replace("-", "");
                }

                SelectionStart = Text.Length;
                return;
            }
            else
            {
                // A lone "-" is kept without clamping while MinValue is negative, so the user can
                // go on typing digits. With MinValue 0 or above, it falls through to the normal
                // path.
                if (Text == "-" && MinValue < 0)
                {
                    return;
                }
                else
                {
                    base.OnTextChanged(e);
                    if (CheckModel == "ValueChanged")
                    {
                        CheckModelValueChanged();
                    }
                }
            }
        }

        private void CheckModelValueChanged()
        {
            // An all-blank text is replaced with MinValue, unless MinValue is 0, in which case the
            // method returns and leaves the text as it is.
            if (string.IsNullOrWhiteSpace(Text))
            {
                if (MinValue == 0)
                    return;
                else
                    Text = MinValue.ToString();
            }
            Text = Text.Replace(" ", "");
            // With MaxValue 100, "150" becomes "100"; with MinValue -20, "-35" becomes "-20". Each
            // assignment re-enters OnTextChanged and this method, which then finds the value in
            // range.
            if (Text.ToDouble() > MaxValue)
            {
                Text = MaxValue.ToString();
            }
            else
            if (Text.ToDouble() < MinValue)
            {
                Text = MinValue.ToString();
            }

            // For any text that reads as zero, such as "0", "-0" or "00", the caret is moved to
            // the end.
            if (decimal.TryParse(Text, out decimal zoomtValue) && zoomtValue == 0)
            {
                SelectionStart = Text.Length;
            }
        }
        private void TextBoxPasting(object sender, DataObjectPastingEventArgs e)
        {
            // 判断数据类型是否为text

            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                // 赋值
                string text = (string)e.DataObject.GetData(typeof(string));
                // 正则表达式判断粘贴
                bool match = CanNegative ? regex.IsTryMatch(text) : regex1.IsTryMatch(text);

                if (!match)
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
