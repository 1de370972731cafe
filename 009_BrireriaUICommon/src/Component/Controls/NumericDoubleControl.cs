/*
 * Numeric up/down input that keeps its number as a long in thousandths and shows it in a template
 * text box as that number divided by 1000, with a fixed count of decimals. The up and down
 * buttons, leaving the text box, and each new Value all pass through update_TextBox_Text, which
 * clamps to MinValue..MaxValue, stores Value and rewrites the text. MinValue is coerced to at most
 * MaxValue, and OnPropertyChanged pulls Value back into range whenever Value or a limit changes.
 * Each change of Value runs ValueChangeCommandV2 after the text has been refreshed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Brireria.UI.Common.Component.Controls
{
    /// <summary>
    /// 双精度数值输入框 
    /// </summary>
    public class NumericDoubleControl : Control
    {
        /// <summary>
        /// 模板部件
        /// </summary>
        TextBox PART_TextBox = new TextBox();

        /// <summary>
        /// 单位
        /// </summary>
        public string UnitText
        {
            get { return (string)GetValue(UnitTextProperty); }
            set { SetValue(UnitTextProperty, value); }
        }
        /// <summary>
        /// Unit label with no default; the code of this class only stores it, for the template to
        /// use.
        /// </summary>
        public static readonly DependencyProperty UnitTextProperty =
            DependencyProperty.Register("UnitText", typeof(string), typeof(NumericDoubleControl), new PropertyMetadata(null));


        /// <summary>
        /// 应用模版
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Each of the three parts is optional: a template that lacks one, or supplies it with
            // another type, leaves that feature unwired.
            if (GetTemplateChild("PART_TextBox") is TextBox text)
            {
                // Replaces the detached TextBox the field starts with, which update_TextBox_Text
                // writes into until this point; the call below then pushes the current, clamped
                // Value into the real box.
                PART_TextBox = text;
                PART_TextBox.PreviewKeyDown += textBox_PreviewKeyDown;
                PART_TextBox.LostFocus += PART_TextBox_LostFocus;

                update_TextBox_Text(Value);
            }

            if (GetTemplateChild("PART_ButtonUp") is ButtonBase buttonUp)
            {
                buttonUp.Click += buttonUp_Click;
            }
            if (GetTemplateChild("PART_ButtonDown") is ButtonBase buttonDown)
            {
                buttonDown.Click += buttonDown_Click;
            }
        }
        static NumericDoubleControl()
        {
            // Points the default style lookup at this type, so a theme style for
            // NumericDoubleControl provides the template with the named parts.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NumericDoubleControl), new FrameworkPropertyMetadata(typeof(NumericDoubleControl)));
        }
        /// <summary>
        /// 最大值
        /// </summary>
        public long MaxValue
        {
            get { return (long)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        /// <summary>
        /// Limits use the same thousandths unit as Value: the default 10000 allows up to 10 on
        /// screen, and the MinValue default 0 allows down to 0.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
          DependencyProperty.Register("MaxValue", typeof(long), typeof(NumericDoubleControl), new FrameworkPropertyMetadata(10000L, MaxValueChangedCallback));

        private static void MaxValueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericDoubleControl sc = (NumericDoubleControl)d;
            // Changing one limit re-coerces the other limit and Value; only MinValue has a coerce
            // callback, which holds it at or below MaxValue.
            sc.CoerceValue(MinValueProperty);
            sc.CoerceValue(ValueProperty);
        }
        /// <summary>
        /// 最小值
        /// </summary>
        public long MinValue
        {
            get { return (long)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(long), typeof(NumericDoubleControl), new FrameworkPropertyMetadata(0L, MinValueChangedCallback, coerceMinValueCallback));

        /// <summary>
        /// Keeps MinValue at or below MaxValue: with MaxValue 5000, setting MinValue to 8000 stores
        /// 5000.
        /// </summary>
        private static object coerceMinValueCallback(DependencyObject d, object value)
        {
            NumericDoubleControl sc = (NumericDoubleControl)d;
            long min = (long)value;
            return min > sc.MaxValue ? sc.MaxValue : min;
        }

        /// <summary>
        /// Re-evaluates MaxValue and Value after MinValue changes; the pull of Value into the new
        /// range is done in OnPropertyChanged.
        /// </summary>
        private static void MinValueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericDoubleControl sc = (NumericDoubleControl)d;
            sc.CoerceValue(MaxValueProperty);
            sc.CoerceValue(ValueProperty);
        }
        /// <summary>
        /// 小数点后保留的位数,如果不设置或者设置为负数，那么显示的小数位数根据Increment来确定
        /// </summary>
        public int PointCount
        {
            // The default -1 makes update_TextBox_Text derive the decimal count from Increment.
            get { return (int)base.GetValue(PointCountProperty); }
            set { base.SetValue(PointCountProperty, value); }
        }

        // Using a DependencyProperty as the backing store for PointCount.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty PointCountProperty =
            DependencyProperty.Register("PointCount", typeof(int), typeof(NumericDoubleControl), new FrameworkPropertyMetadata(-1));

        /// <summary>
        /// 增量
        /// </summary>
        public long Increment
        {
            get { return (long)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        /// <summary>
        /// Increment is in thousandths too: the default 100 moves the shown number by 0.1 per
        /// click. Its coerce callback returns the value unchanged, so zero and negative steps are
        /// accepted.
        /// </summary>
        public static readonly DependencyProperty IncrementProperty =
            DependencyProperty.Register("Increment", typeof(long), typeof(NumericDoubleControl), new FrameworkPropertyMetadata(100L, null, coerceIncrementCallback));

        private static object coerceIncrementCallback(DependencyObject d, object value)
        {
            return value;
        }
        /// <summary>
        /// 输入框当前值
        /// </summary>
        public long Value
        {
            get { return (long)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// The default 1000 shows as 1.0 with the default Increment; out-of-range assignments are
        /// corrected in OnPropertyChanged, not by coercion.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(long), typeof(NumericDoubleControl),
            new FrameworkPropertyMetadata(1000L, valueChangedCallback));

        /// <summary>
        /// 当数值改变的事件
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void valueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is NumericDoubleControl numericUpDown))
                return;

            if (!(d is NumericDoubleControl sc))
                return;

            // Refreshes the text for every Value change, including ones from bindings or code, and
            // only then runs the command with a null parameter, so the box already holds the new
            // text when the command runs.
            sc.update_TextBox_Text((long)e.NewValue);

            numericUpDown.ValueChangeCommandV2?.Execute(null);
        }

        /// <summary>
        /// 按钮增加
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonUp_Click(object sender, RoutedEventArgs e)
        {
            // Adds one Increment; the sum is clamped before it is stored, e.g. 9950 + 100 with
            // MaxValue 10000 stores 10000.
            update_TextBox_Text(Value + Increment);
        }
        /// <summary>
        /// 按钮减少
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonDown_Click(object sender, RoutedEventArgs e)
        {
            update_TextBox_Text(Value - Increment);
        }

        /// <summary>
        /// Clamps a thousandths value, stores it in Value and writes value / 1000 to the text box.
        /// Storing a new Value re-enters this method through valueChangedCallback with the same
        /// number, which stores nothing new and writes the same text.
        /// </summary>
        private void update_TextBox_Text(long value)
        {
            // MaxValue is applied first, so if the limits ever crossed, MinValue would win.
            if (value >= MaxValue)
                value = MaxValue;
            if (value <= MinValue)
                value = MinValue;
            Value = value;
            // Converts thousandths to the shown number: 2500 becomes 2.5.
            float i = (float)value / 1000;

            int pc;
            string str_res;
            // A non-negative PointCount fixes the decimals; otherwise they are counted from
            // Increment's shown form: Increment 25 gives "0.025" and 3 decimals, 100 gives "0.1"
            // and 1, and a whole step such as 1000 gives "1", which has no point and falls back to
            // 1.
            if (PointCount >= 0)
            {
                pc = PointCount;
            }
            else
            {
                // Invariant culture ensures '.' is the separator that Split looks for.
                string[] s = (Increment / 1000.0F).ToString(System.Globalization.CultureInfo.InvariantCulture).Split('.');
                if (s.Length > 1)
                {
                    pc = s[s.Length - 1].Length;
                }
                else
                {
                    pc = 1;
                }
            }
            // Fixed-point format with pc decimals in the current culture, e.g. 2500 with pc 1
            // shows "2.5".
            str_res = i.ToString($"f{pc}");


            PART_TextBox.Text = str_res;
        }

        private void textBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Swallows the space key before the text box handles it, so spaces cannot be typed.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        private void PART_TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Text is parsed in the current culture and scaled back to thousandths with rounding:
            // "2.5" becomes 2500, "1.2344" becomes 1234. Text that does not parse leaves Value and
            // the shown text as they are.
            if (double.TryParse(PART_TextBox.Text, out double res))
                update_TextBox_Text((long)System.Math.Round(res * 1000));
        }


        /// <summary>
        /// Command run after each Value change with a null parameter; when it is null nothing runs.
        /// </summary>
        public ICommand ValueChangeCommandV2
        {
            get
            {
                return (ICommand)GetValue(ValueChangeCommandProperty);
            }
            set
            {
                SetValue(ValueChangeCommandProperty, value);
            }
        }

        // Using a DependencyProperty as the backing store for ValueChangeCommandV2.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ValueChangeCommandProperty =
            DependencyProperty.Register("ValueChangeCommandV2", typeof(ICommand), typeof(NumericDoubleControl), new PropertyMetadata(null));

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            //不处理这个属性变更
            if (e.Property.Name == "IsSelectionActive" || e.Property.Name == "IsMouseOver" || e.Property.Name == "IsKeyboardFocusWithin")
            {
                return;
            }

            // Pulls an out-of-range Value back to the nearest limit; that assignment raises this
            // method again with an in-range value, e.g. Value 20000 with MaxValue 10000 becomes
            // 10000.
            if (e.Property == ValueProperty)
            {
                if (e.NewValue == null || e.NewValue == e.OldValue)
                {
                    return;
                }

                if (!double.TryParse(e.NewValue.ToString(), out double result))
                {
                    return;
                }

                if (result > MaxValue)
                {
                    result = MaxValue;
                    Value = (long)result;
                }
                else if (result < MinValue)
                {
                    result = MinValue;
                    Value = (long)result;
                }

            }

            // After either limit changes, MinValue is lowered to MaxValue if needed and Value is
            // clamped into the new range, e.g. lowering MaxValue to 3000 while Value is 5000 sets
            // Value to 3000, which also refreshes the text through valueChangedCallback.
            if (e.Property == MinValueProperty || e.Property == MaxValueProperty)
            {
                if (e.NewValue == null || e.NewValue == e.OldValue)
                {
                    return;
                }
                if (!double.TryParse(e.NewValue.ToString(), out double result))
                {
                    return;
                }
                if (MinValue > MaxValue)
                {
                    MinValue = MaxValue;
                }
                if (Value < MinValue)
                {
                    Value = MinValue;
                }
                if (Value > MaxValue)
                {
                    Value = MaxValue;
                }
            }
        }
    }
}
