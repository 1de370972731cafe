/*
 * A numeric TextBox that keeps its Text within MinValue..MaxValue and limits how many fractional
 * digits can be typed. PreviewTextInput rejects characters before they land. TextChanged then
 * checks the result and reverts to lastLegalText when the number leaves the range. The isPaste
 * flag chooses the check: a change that follows a typed character is parsed as a double, while any
 * other change after Loaded, such as a paste or a programmatic set, is re-read character by
 * character in HandlePaste.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Brireria.UI.Common.Component.Textboxs
{
    public class IPNumbericTextBox : TextBox
    {
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(double), typeof(IPNumbericTextBox), new PropertyMetadata(255d));

        public double MaxValue
        {
            get => (double)GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }

        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(double), typeof(IPNumbericTextBox), new PropertyMetadata(0d));

        public double MinValue
        {
            get => (double)GetValue(MinValueProperty);
            set => SetValue(MinValueProperty, value);
        }

        public static readonly DependencyProperty PrecisionProperty =
            DependencyProperty.Register("Precision", typeof(ushort), typeof(IPNumbericTextBox),
                                        new PropertyMetadata((ushort)0));

        public ushort Precision
        {
            get => (ushort)GetValue(PrecisionProperty);
            set => SetValue(PrecisionProperty, value);
        }

        public event EventHandler<TextChangedEventArgs> PreviewTextChanged;

        /// <summary>
        /// 当前合法的文字
        /// </summary>
        private string lastLegalText;

        /// <summary>
        /// The flag starts false, so changes before Loaded take the typed-input path in
        /// TextChanged. Loaded and the end of each typed-input pass set it true; PreviewTextInput
        /// and HandlePaste set it false.
        /// </summary>
        private bool isPaste;

        public IPNumbericTextBox()
        {
            PreviewTextInput += IPNumbericTextBoxPreviewTextInput;
            TextChanged += IPNumbericTextBoxTextChanged;
            PreviewKeyDown += IPNumbericTextBox_PreviewKeyDown;
            LostFocus += IPNumbericTextBoxLostFocus;
            InputMethod.SetIsInputMethodEnabled(this, false);

            Loaded += NumbericTextBoxLoaded;
        }

        protected virtual void OnPreviewTextChanged(TextChangedEventArgs e)
        {
            PreviewTextChanged?.Invoke(this, e);
        }

        protected virtual void HandlePaste()
        {
            // The flag is cleared first because setting Text below re-enters TextChanged. With the
            // flag false, that nested pass takes the double.TryParse branch instead of calling
            // HandlePaste again.
            isPaste = false;
            var hasDigit = false;
            var isDecimal = false;
            double num = 1;
            double sign = 1;
            double value = 0;
            double lastLegal = 0;
            double decimals = 0;
            // Only '-', digits and '.' change the state, and any other character is skipped, but
            // the range check still runs after every character. Example with MaxValue 255: "300"
            // gives 3, then 30, then 300, which is out of range, so Text becomes "30", the last
            // legal value.
            foreach (var token in Text)
            {
                // A '-' counts only before any digit or '.', and it makes every later digit
                // negative. With MinValue 0, "-5" yields -5 on the digit, fails the range check
                // and leaves Text as "0".
                if (!hasDigit && token == '-')
                {
                    sign = -1;
                    hasDigit = true;
                }

                if (token >= 48 && token <= 57)
                {
                    var newDigit = token - 48;
                    if (!isDecimal)
                    {
                        // Before the first digit, num is 1; after that num is 10. Each digit
                        // carries the sign of a leading '-'. For "-5": value is 0*1+5*-1, which
                        // is -5.
                        value = value * num + newDigit * sign;
                        num = 10;
                    }
                    else
                    {
                        num /= 10;
                        value += newDigit * num * sign;
                    }

                    hasDigit = true;
                }

                if (token == '.')
                {
                    // decimals counts '.' characters, not fractional digits. With Precision 0 the
                    // first '.' stops the loop, so "12.5" becomes "12"; with Precision 1 the
                    // second '.' stops it.
                    if (decimals + 1 > Precision)
                    {
                        break;
                    }
                    isDecimal = true;
                    hasDigit = true;
                    num = 1;
                    decimals += 1;
                }

                if (value < MinValue || value > MaxValue)
                {
                    Text = lastLegal.ToString(CultureInfo.InvariantCulture);
                    SelectionStart = Text.Length;
                    return;
                }

                lastLegal = value;
            }

            Text = value.ToString(CultureInfo.InvariantCulture);
            SelectionStart = Text.Length;
        }

        private void NumbericTextBoxLoaded(object sender, RoutedEventArgs e)
        {
            if (MinValue > MaxValue)
            {
                MinValue = MaxValue;
            }

            isPaste = true;
        }

        private void IPNumbericTextBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            isPaste = false;
            short inputValue;
            var legalChar = short.TryParse(e.Text, out inputValue);
            if (!legalChar)
            {
                //如果输入的是'-', 并且当前不存在'-', 光标在第一位
                if (MinValue < 0)
                {
                    if (e.Text == "-" && Text.IndexOf('-') == -1 && SelectionStart == 0)
                    {
                        return;
                    }
                }

                if (Precision > 0 && e.Text == ".")
                {
                    if (SelectionStart > Text.Length)
                    {
                        e.Handled = true;
                        return;
                    }

                    var index = Text.IndexOf('.');
                    // A '.' is accepted when the text has none yet, or when it will replace a
                    // selection that starts at or after the existing '.'.
                    if (index == -1)
                    {
                        return;
                    }

                    if (SelectionStart >= index && SelectionLength > 0)
                    {
                        return;
                    }
                }

                e.Handled = true;
                return;
            }

            var pointIndex = Text.IndexOf('.');
            var sel = SelectionStart;
            // This blocks a digit typed after the decimal point, with no selection, once the
            // fraction already holds Precision digits. With Precision 1 and "1.5", pointIndex is 1
            // and 3 - 1 = 2 > 1, so the digit is rejected. For "1.", 2 - 1 = 1 is not greater than
            // 1, so one digit is allowed.
            if (pointIndex != -1 && pointIndex < sel
                && Text.Length - pointIndex > Precision && SelectionLength == 0)
            {
                e.Handled = true;
            }
        }

        private void IPNumbericTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            // This stops the nested TextChanged raised when Text is reset to lastLegalText below.
            // It also skips any change that restores the last accepted text.
            if (lastLegalText == Text)
            {
                return;
            }
            OnPreviewTextChanged(e);
            // Empty text is left alone and doesn't update lastLegalText, so a later out-of-range
            // entry reverts to the value accepted before the box was cleared.
            if (string.IsNullOrEmpty(Text))
            {
                return;
            }

            if (isPaste)
            {
                HandlePaste();
                lastLegalText = Text;
                return;
            }

            double value;
            // Text that doesn't parse, such as a lone "-", is kept without updating lastLegalText.
            var isDouble = double.TryParse(Text, out value);
            if (isDouble)
            {
                var caretIndex = SelectionStart;
                if (value > MaxValue || value < MinValue)
                {
                    Text = lastLegalText;
                    SelectionStart = caretIndex;
                    return;
                }

                lastLegalText = Text;
            }
            isPaste = true;
        }

        private void IPNumbericTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        private void IPNumbericTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
        }
    }
}
