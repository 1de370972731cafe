/*
 * A templated numeric input made of a text box and up and down buttons, whose Value is kept within
 * MinValue and MaxValue according to the CheckModel string. TextChanged filters typed text with a
 * regex for digits with an optional leading minus and turns it into Value. The buttons add or
 * subtract Increment, and Enter re-reads the text. Every change of Value passes through
 * ValueChangedCallback, which clamps it, writes the result back through the Value setter and
 * executes ValueChangeCommand. MinValue and MaxValue coerce each other and re-clamp Value whenever
 * either one moves.
 */
using Brireria.Base.Utils.Helper;
using Brireria.UI.Common.Component.Textboxs;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Brireria.UI.Common.Component.Controls
{
    /// <summary>
    /// 数字类型的文本框
    /// 支持键盘输入、按钮输入(up\down)、滚轮输入、复制粘贴
    /// 支持合规性判定
    /// </summary> 
    [TemplatePart(Name = "PART_TextBox", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_ButtonUp", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_ButtonDown", Type = typeof(ButtonBase))]
    public class NumericControl : System.Windows.Controls.Control
    {
        /// <summary>
        /// These are compared against CheckModel. Any value other than VALUE_CHANGED leaves both
        /// limits unenforced in ValueChangedCallback. LOST_FOCUS also enables the clamping done
        /// when a NumericTextBox loses focus.
        /// </summary>
        private const string VALUE_CHANGED = "ValueChanged";
        private const string MaxMinVALUE_NOTCHANGED = "MaxMinVALUE_NotCHANGED";
        private const string LOST_FOCUS = "LostFocus";

        #region 依赖属性

        /// <summary>
        /// 控件触发事件
        /// ValueChanged ：正常合规的输入才会更新Value
        /// MaxMinVALUE_NOTCHANGED ：只有Value等于CheckValue校验之后的值时才会更新Value
        /// LostFocus ：更改键盘输入监听
        /// </summary>
        public static readonly DependencyProperty CheckModelProperty = DependencyProperty.Register(
      "CheckModel", typeof(string), typeof(NumericControl), new PropertyMetadata(VALUE_CHANGED, null));
        public string CheckModel
        {
            get => (string)GetValue(CheckModelProperty);
            set
            {
                // Only assignments through this wrapper copy the mode to a NumericTextBox.
                // Bindings and styles set the dependency property directly, and their value
                // reaches the text box when OnApplyTemplate runs.
                SetValue(CheckModelProperty, value);
                if (PART_TextBox is NumericTextBox numericTextBox)
                {
                    numericTextBox.CheckModel = CheckModel;
                }
            }
        }
        /// <summary>
        /// 占位文字管理
        /// </summary>
        public static readonly DependencyProperty PlaceholderTextProperty =DependencyProperty.Register(
      "PlaceholderText", typeof(string), typeof(NumericControl), new PropertyMetadata(null));
        public string PlaceholderText
        {
            get => (string)GetValue(PlaceholderTextProperty);
            set => SetValue(PlaceholderTextProperty, value);
        }

        /// <summary>
        /// 文本框左方文字管理
        /// </summary>
        public static readonly DependencyProperty PreTextProperty = DependencyProperty.Register(
      "PreText", typeof(string), typeof(NumericControl), new PropertyMetadata(null));
        public string PreText
        {
            get => (string)GetValue(PreTextProperty);
            set => SetValue(PreTextProperty, value);
        }

        /// <summary>
        /// 单位管理
        /// </summary>
        public static readonly DependencyProperty UnitTextProperty = DependencyProperty.Register(
     "UnitText", typeof(string), typeof(NumericControl), new PropertyMetadata(null));
        public string UnitText
        {
            get => (string)GetValue(UnitTextProperty);
            set => SetValue(UnitTextProperty, value);
        }

        /// <summary>
        /// 控件渲染加载
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // 输入框
            if (GetTemplateChild("PART_TextBox") is TextBox textBox)
            {
                PART_TextBox = textBox;
                //注册键盘触发委托
                PART_TextBox.PreviewKeyDown += TextBox_PreviewKeyDown;
                //注册文本变化时的委托
                PART_TextBox.TextChanged += TextBox_TextChanged;
                //注册失去焦点后的触发事件
                PART_TextBox.LostFocus += TextBox_OnLostFocus;
                // Handlers are attached before this assignment, so showing the current Value
                // already runs through TextBox_TextChanged.
                PART_TextBox.Text = Value.ToString();

                if (textBox is NumericTextBox numericTextBox)
                {
                    numericTextBox.CheckModel = CheckModel;
                }
            }
            // Up按键
            if (GetTemplateChild("PART_ButtonUp") is ButtonBase buttonUp)
            {
                buttonUp.Click += ButtonUp_Click;
            }
            // Down按键
            if (GetTemplateChild("PART_ButtonDown") is ButtonBase buttonDown)
            {
                buttonDown.Click += ButtonDown_Click;
            }
        }

        static NumericControl() //类构造函数
        {
            // Points the default style key at this type so WPF applies the theme style that
            // supplies the PART_ elements.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(NumericControl), new FrameworkPropertyMetadata(typeof(NumericControl)));
        }

        /// <summary>
        /// 最大输入值
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(double), typeof(NumericControl), new FrameworkPropertyMetadata((double)65535, MaxValueChangedCallback, CoerceMaxValueCallback));

        public double MaxValue
        {
            get => (double)GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }

        //强制转化的Coerce开头的函数定义 修正Value
        private static object CoerceMaxValueCallback(DependencyObject d, object value)
        {
            // If the proposed maximum is below MinValue, the current MaxValue is kept; with Min 0
            // and Max 100, setting MaxValue to -5 leaves it at 100.
            double maxVal = ((NumericControl)d).MaxValue;
            double minVal = ((NumericControl)d).MinValue;

            if (Convert.ToDouble(value) < minVal)
            {
                return maxVal;
            }
            return value;
        }

        //属性变更时要调用的函数 修正关联属性
        private static void MaxValueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // After MaxValue changes, MinValue is re-coerced against it and Value is clamped, so a
            // Value of 80 becomes 50 when MaxValue drops to 50.
            NumericControl self = (NumericControl)d;
            //强制转化MinValue属性，因为最大值变了，所以最小值可能不在范围里
            self.CoerceValue(MinValueProperty);
            // ValueProperty registers no coerce callback, so Value is clamped to the new range here.
            ClampValueToRange(self);
        }

        /// <summary>
        /// 最小输入值
        /// </summary>
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(double), typeof(NumericControl), new FrameworkPropertyMetadata(0.0, MinValueChangedCallback, CoerceMinValueCallback));

        public double MinValue
        {
            get => (double)GetValue(MinValueProperty);
            set => SetValue(MinValueProperty, value);
        }
        //强制转化的Coerce开头的函数定义 修正Value
        private static object CoerceMinValueCallback(DependencyObject d, object value)
        {
            // Mirrors CoerceMaxValueCallback: a proposed minimum above MaxValue is replaced by the
            // current MinValue, so with Min 0 and Max 100, setting MinValue to 150 keeps 0.
            double maxVal = ((NumericControl)d).MaxValue;
            double minVal = ((NumericControl)d).MinValue;
            if (Convert.ToDouble(value) > maxVal)
            {
                return minVal;
            }
            return value;
        }

        //属性变更时要调用的函数
        private static void MinValueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericControl self = (NumericControl)d;
            //强制转化MaxValue属性，因为最小值变了，所以最大值可能不在范围里了
            self.CoerceValue(MaxValueProperty);
            //强制转化Value属性，因为最小值变了，所以当前的Value可能不在范围里了
            ClampValueToRange(self);
        }

        private static void ClampValueToRange(NumericControl self)
        {
            // Clamps at both ends, and assigns only on a real difference, which avoids a redundant
            // change notification and command run.
            double clamped = CheckValue(self, self.Value);
            if (!clamped.Equals(self.Value))
            {
                self.Value = clamped;
            }
        }

        /// <summary>
        /// 步进量
        /// </summary>
        public static readonly DependencyProperty IncrementProperty =
            DependencyProperty.Register("Increment", typeof(double), typeof(NumericControl), new FrameworkPropertyMetadata(1.0, null, CoerceIncrementCallback));

        public double Increment
        {
            get => (double)GetValue(IncrementProperty);
            set => SetValue(IncrementProperty, value);
        }

        private static object CoerceIncrementCallback(DependencyObject d, object value)
        {
            NumericControl customControl = (NumericControl)d;
            // The step is capped at the width of the range; with the default range 0 to 65535, an
            // Increment of 100000 becomes 65535.
            var diff = customControl.MaxValue - customControl.MinValue;
            if ((double)value > diff)
            {
                return diff;
            }

            return value;
        }

        /// <summary>
        /// 值
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(NumericControl), new FrameworkPropertyMetadata(0.0, ValueChangedCallback));

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set
            {
                // Setting through this wrapper also rewrites the text box. NaN, which the text
                // handlers use for empty or unusable input, is shown as an empty string.
                SetValue(ValueProperty, value);

                if (PART_TextBox != null)
                {
                    PART_TextBox.Text = double.IsNaN(value) ? string.Empty : value.ToString();
                }
            }
        }

        private static void ValueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue == e.NewValue)
                return;
            double newValue = CustomConvert.ToDouble(e.NewValue.ToString());
            NumericControl ctrl = (NumericControl)d;
            // With CheckModel set to ValueChanged, both limits are enforced; with any other mode,
            // both flags stay false and CheckValue only parses. For Min 0 and Max 100, a new Value
            // of 150 becomes 100 in ValueChanged mode but stays 150 otherwise.
            bool checkMax = false;
            bool checkMin = false;
            //依据控件触发事件判断
            if (ctrl.CheckModel == NumericControl.VALUE_CHANGED)
            {
                checkMax = true;
                checkMin = true;
            }
            else if (ctrl.CheckModel == NumericControl.MaxMinVALUE_NOTCHANGED)
            {
                checkMax = false;
                checkMin = false;
            }
            double value = CheckValue(ctrl, newValue, checkMax, checkMin);
            // Re-assigning through the property re-enters this callback with the clamped value.
            // That second pass sets an equal value, which raises no further change, so the
            // recursion stops.
            ctrl.Value = value;


            ctrl.ValueChangeCommand?.Execute(value);

            // 输入第一位触发的修正操作 将光标控制到最后一位
            if (ctrl._willBecomeDefaultValue)
            {
                // The flag is set by TextBox_PreviewKeyDown when a deletion is about to empty the
                // box; the caret then goes to the end of the text that replaced it.
                ctrl.PART_TextBox.CaretIndex = ctrl.PART_TextBox.Text.Length;
            }
        }

        /// <summary>
        /// 检查val是否符合规定
        /// 保留负号的原因：方便用户键盘输入的时候体验感更佳
        /// </summary>
        /// <param name="val"></param>
        /// <param name="isCheckMaxValue"></param>
        /// <param name="isCheckMinValue"></param>
        private static double CheckValue(NumericControl self, object val, bool isCheckMaxValue = true, bool isCheckMinValue = true)
        {
            // Unparsable input falls back to MinValue, and the minimum is tested before the
            // maximum. With Min 0 and Max 100, "-5" gives 0, "250" gives 100 and "abc" gives 0;
            // 250 with isCheckMaxValue false stays 250.
            double min = self.MinValue;
            double max = self.MaxValue;

            if (!double.TryParse(val.ToString(), out double _val))
            {
                return min;
            }

            double check;

            if (isCheckMinValue && _val < min)
            {
                check = min;
            }
            else if (isCheckMaxValue && _val > max)
            {
                check = max;
            }
            else
            {
                check = _val;
            }
            return check;
        }

        /// <summary>
        /// 按钮向上点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonUp_Click(object sender, RoutedEventArgs e)
        {
            // Steps from the current Value and clamps at both ends whatever CheckModel says; with
            // Value 99, Increment 1 and Max 100, one click gives 100 and further clicks stay at
            // 100. It then focuses the text box, rewrites the text, moves the caret to the end and
            // runs KeyChangeCommand with a null parameter.
            Value = CheckValue(this, Value + Increment, true, true);
            PART_TextBox.Focus();
            PART_TextBox.Text = Value.ToString(); // 确保文本框被更新
            PART_TextBox.SelectionStart = PART_TextBox.Text.Length;
            KeyChangeCommand?.Execute(null);

        }

        /// <summary>
        /// 按钮向下点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonDown_Click(object sender, RoutedEventArgs e)
        {
            // Mirrors ButtonUp_Click in the other direction; with Min 0 and Value 0.5, a step of 1
            // lands on 0.
            Value = CheckValue(this, Value - Increment, true, true);
            PART_TextBox.Focus();
            PART_TextBox.Text = Value.ToString(); // 确保文本框被更新
            PART_TextBox.SelectionStart = PART_TextBox.Text.Length;
            KeyChangeCommand?.Execute(null);
        }

        #region TextBox事件区域
        /// <summary>
        /// 功能键响应
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                if (!string.IsNullOrEmpty(PART_TextBox.Text))
                {
                    // True when the key will empty the box. That is the case when the selection
                    // covers the whole text, or when nothing is selected and at most one character
                    // is left. "7" with Backspace gives true; "12" with no selection gives false.
                    var value = PART_TextBox.SelectionLength > 0 ? PART_TextBox.Text.Length == PART_TextBox.SelectionLength : PART_TextBox.Text.Length <= 1;
                    _willBecomeDefaultValue = value;
                }
            }

            //禁止输入空格
            if (e.Key == Key.Space)
            {
                // Marking Space as handled keeps it out of the text.
                e.Handled = true;
            }
        }
        /// <summary>
        /// 文本变化的相应函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.PART_TextBox.Text == "-65535")
            {
                PART_TextBox.Clear();
                return;
            }
            // The pattern accepts an optional leading minus followed by any number of digits, so
            // it also matches empty text and a lone minus.
            if (regex.IsTryMatch(PART_TextBox.Text))
            {

                // A lone minus is kept as an unfinished negative number only when negatives are
                // allowed, and Value is left as it was.
                if (PART_TextBox.Text == "-" && MinValue < 0)
                {
                    return;
                }
                int n = PART_TextBox.CaretIndex; //暂时保存鼠标位置
                // When the text parses, only the maximum is always enforced, and the minimum only
                // in ValueChanged mode. So with Min 10, a partial "1" on the way to "15" is kept
                // as 1 in the other modes.
                Double.TryParse(PART_TextBox.Text, out double _value);
                // Text that matches the pattern but does not parse, such as a lone minus when
                // MinValue is 0 or more, loses the characters just added. The caret moves back by
                // that many, and Value becomes NaN.
                if (!double.TryParse(PART_TextBox.Text, out _))
                {
                    TextChange? last = e.Changes.FirstOrDefault();
                    if (last != null)
                    {
                        PART_TextBox.Text = PART_TextBox.Text.Remove(last.Offset, last.AddedLength);
                        this.PART_TextBox.CaretIndex = n > 0 ? n - last.AddedLength : 0;
                    }
                    Value = Double.NaN;
                }
                else
                    Value = CheckValue(this, _value, isCheckMaxValue: true, isCheckMinValue: CheckModel == NumericControl.VALUE_CHANGED);
            }
            else
                Value = Double.NaN;
            if (_willBecomeDefaultValue)
            {
                this.PART_TextBox.CaretIndex = PART_TextBox.Text.Length;
            }
        }
        /// <summary>
        /// 液焦后实现check逻辑（条件注意：只有当文本框的CheckModel属性为LostFocus时才会进入逻辑，用于外部可见控制show/hide处理），提醒用户做出符合规定的修改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void TextBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            // Runs only for a NumericTextBox whose CheckModel is LostFocus. It clamps at both
            // ends, and unparsable text falls back to MinValue; with Min 10 and Max 100, the text
            // "5" ends as 10.
            if (sender is NumericTextBox nTextBox)
            {
                if (nTextBox.CheckModel == LOST_FOCUS)
                {
                    //文本框合规化控制
                    double doubVal = CheckValue(this, nTextBox.Text, isCheckMaxValue: true, isCheckMinValue: true);
                    //值相等时 值改变的触发器不会触发
                    if (doubVal != Value)
                    {
                        Value = doubVal;
                    }
                    //对已经被改变的Value进行控制 否则小于最小值且相等(改变之前)的时候 只作用到了Value上
                    PART_TextBox.Text = doubVal.ToString();


                }
            }
        }
        #endregion


        protected void PART_TextBox_OnGotFocus(object sender, RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            PART_TextBox.SelectAll();
            // IsSelectAllFlag starts true. While it is true, PART_TextBox_OnPreviewMouseDown moves
            // focus to the control and swallows the press. This handler clears the flag after
            // selecting all the text, so later presses reach the text box normally.
            IsSelectAllFlag = false;
        }
        protected void PART_TextBox_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (IsSelectAllFlag)
            {
                base.OnPreviewMouseDown(e);
                this.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// 回车键抬起后，依据文本框内容更新Value
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            base.OnPreviewKeyUp(e);
            if (e.Key == Key.Enter)
            {
                // The parsed text goes through the Value setter and so through the
                // CheckModel-dependent clamping in ValueChangedCallback.
                Value = CustomConvert.ToDouble(PART_TextBox.Text);
            }
        }
        /// <summary>
        /// 新增获取模板子控件方法
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public object GetChild(string name)
        {
            // Exposes the protected GetTemplateChild to outside callers; it returns null before
            // the template is applied or for a name the template lacks.
            return GetTemplateChild(name);
        }

        /// <summary>
        /// 重写液焦后的响应方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnLostFocus(object sender, RoutedEventArgs e)
        {
            base.OnLostFocus(e);
        }

        /// <summary>
        /// 控件键盘输入和Up Down键盘输入事件响应
        /// </summary>
        public static readonly DependencyProperty KeyChangeCommandProperty =
            DependencyProperty.Register("KeyChangeCommand", typeof(ICommand), typeof(NumericControl), new PropertyMetadata(null));

        public ICommand? KeyChangeCommand
        {
            get => (ICommand)GetValue(KeyChangeCommandProperty);
            set => SetValue(KeyChangeCommandProperty, value);
        }

        /// <summary>
        /// 控件输入值改变的响应事件
        /// </summary>
        public static readonly DependencyProperty ValueChangeCommandProperty =
            DependencyProperty.Register("ValueChangeCommand", typeof(ICommand), typeof(NumericControl), new PropertyMetadata(null));
        public ICommand? ValueChangeCommand
        {
            get => (ICommand)GetValue(ValueChangeCommandProperty);
            set => SetValue(ValueChangeCommandProperty, value);
        }

        #endregion

        public bool Focus()
        {
            // For calls made through this type, focus goes straight to the text box instead of to
            // the control.
            return PART_TextBox.Focus();
        }

        // 在控件获取焦点时，将焦点转发给模板中的PART_TextBox
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            // Passing focus on means that keyboard input, and with it the text handlers, lands in
            // the text box.
            PART_TextBox.Focus();
        }

        //检验正则表达式
        readonly Regex regex = new Regex(@"^(-?)[0-9]*$", RegexOptions.None, TimeSpan.FromSeconds(1));
        /// <summary>
        /// Starts as a detached TextBox, so handlers and Focus calls have an object before
        /// OnApplyTemplate replaces it with the template part, which it does only when that part is
        /// a TextBox.
        /// </summary>
        private TextBox? PART_TextBox = new();
        /// <summary>
        /// Each Back or Delete press on non-empty text overwrites this flag; while it is true, text
        /// changes move the caret to the end.
        /// </summary>
        private bool _willBecomeDefaultValue;
        private bool IsSelectAllFlag = true;

    }
}
