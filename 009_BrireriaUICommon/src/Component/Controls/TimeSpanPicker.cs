/*
 * Edits a duration as separate hour, minute and second fields that stay in step with a TimeSpan
 * and with a numeric Value string. OnPropertyChanged is the hub. A changed Hour, Minute or Second
 * is clamped by its Process*Value method and recombined into TimeSpan by SetTimeSpanValue. A
 * changed TimeSpan is rewritten as Value in milliseconds or seconds, per ValueUnit, and a changed
 * Value is split back into the three fields. The template boxes hourTbx, minTbx and secTbx report
 * focus, so the UpDownTime command knows which field to step, and changes to MaxTimeSpan or
 * MinTimeSpan re-clamp the current fields.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Brireria.UI.Common.Component.Controls
{
    public class TimeSpanPicker : Control
    {
        static TimeSpanPicker()
        {
            // Makes the control look up its default style by the TimeSpanPicker type, so the
            // template searched in OnApplyTemplate comes from that style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TimeSpanPicker), new FrameworkPropertyMetadata(typeof(TimeSpanPicker)));
        }

        public static readonly DependencyProperty UnitTextProperty =
            DependencyProperty.Register("UnitText", typeof(string), typeof(TimeSpanPicker), new PropertyMetadata(null));

        public static readonly DependencyProperty IsReadOnlyProperty =
        DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(TimeSpanPicker), new PropertyMetadata(false));

        /// <summary>
        /// Until OnApplyTemplate runs, these are detached text boxes. OnApplyTemplate replaces them
        /// with the template parts, and a part missing from the template leaves its field null.
        /// </summary>
        TextBox hourTbx = new TextBox();
        TextBox minTbx = new TextBox();
        TextBox secTbx = new TextBox();

        /// <summary>
        /// 初始化模板应用
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            hourTbx = GetTemplateChild("hourTbx") as TextBox;
            minTbx = GetTemplateChild("minTbx") as TextBox;
            secTbx = GetTemplateChild("secTbx") as TextBox;
            // If any of the three parts is missing, no focus handlers are hooked and the InitFocus
            // choice below is skipped. The focus flags then keep their previous values; on a new
            // control they are all false, so up/down steps nothing.
            if (hourTbx == null || minTbx == null || secTbx == null)
            {
                return;
            }

            hourTbx.GotFocus += TextBox_GotFocus;
            minTbx.GotFocus += TextBox_GotFocus;
            secTbx.GotFocus += TextBox_GotFocus;


            // Chooses the field that up/down steps before any box has focus: "H" for hours, "M"
            // for minutes, and "S" or any other value for seconds. Each case sets exactly one flag
            // true.
            switch (this.InitFocus)
            {
                case "S":
                    this.HourFocusable = false;
                    this.MinFocusable = false;
                    this.SecFocusable = true;
                    break;
                case "M":
                    this.HourFocusable = false;
                    this.MinFocusable = true;
                    this.SecFocusable = false;
                    break;
                case "H":
                    this.HourFocusable = true;
                    this.MinFocusable = false;
                    this.SecFocusable = false;
                    break;
                default:
                    this.HourFocusable = false;
                    this.MinFocusable = false;
                    this.SecFocusable = true;
                    break;
            }
        }



        /// <summary>
        /// 文本框获取焦点事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Only TextBox senders are handled. The switch matches on the element Name, so a box
            // with any other name leaves the flags unchanged.
            if (sender == null || !(sender is TextBox))
            {
                return;
            }

            switch (((TextBox)sender).Name)
            {
                case "hourTbx":
                    HourFocusable = true;
                    MinFocusable = false;
                    SecFocusable = false;
                    break;
                case "minTbx":
                    HourFocusable = false;
                    MinFocusable = true;
                    SecFocusable = false;
                    break;
                case "secTbx":
                    HourFocusable = false;
                    MinFocusable = false;
                    SecFocusable = true;
                    break;
            }
        }

        /// <summary>
        /// 属性值发生改变触发
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // These framework properties change often on hover and focus, and returning early
            // skips the comparisons below for them.
            if (e.Property.Name == "IsSelectionActive" ||
                e.Property.Name == "IsMouseOver" ||
                e.Property.Name == "IsKeyboardFocusWithin")
            {
                return;
            }

            // Writing this.Hour below raises this handler again for HourProperty, so
            // SetTimeSpanValue can run on both the outer and the inner pass.
            if (e.Property == HourProperty)
            {
                if (e.NewValue == null || e.NewValue == e.OldValue)
                {
                    return;
                }

                // Example with the default MaxTimeSpan of 23:59:59 and Minute and Second at 0: a
                // new Hour of 30 comes back as 23 and is written back before the TimeSpan is
                // rebuilt.
                int hour = ProcessHourValue((int)e.NewValue);
                if (this.Hour != hour)
                {
                    this.Hour = hour;
                }

                SetTimeSpanValue(Hour, Minute, Second);
            }
            else if (e.Property == MinuteProperty)
            {
                if (e.NewValue == null || e.NewValue == e.OldValue)
                {
                    return;
                }

                // Example with MaxTimeSpan 23:30:00, Hour 23 and Second 0: a new Minute of 45
                // passes the 0 to 59 clamp. But 23:45:00 exceeds the limit, so
                // MaxTimeSpan.Minutes, which is 30, is stored.
                int minute = ProcessMinuteValue((int)e.NewValue);
                if (this.Minute != minute)
                {
                    this.Minute = minute;
                }

                SetTimeSpanValue(Hour, Minute, Second);
            }
            else if (e.Property == SecondProperty)
            {
                if (e.NewValue == null || e.NewValue == e.OldValue)
                {
                    return;
                }

                // Example with the default MinTimeSpan of 00:00:01 and Hour and Minute both 0: a
                // new Second of 0 becomes 1.
                int second = ProcessSecondValue((int)e.NewValue);
                if (this.Second != second)
                {
                    this.Second = second;
                }

                SetTimeSpanValue(Hour, Minute, Second);
            }
            else if (e.Property == TimeSpanProperty)
            {
                if (e.NewValue != null && e.NewValue != e.OldValue)
                {
                    TimeSpan newTimeSpan = (TimeSpan)e.NewValue;
                    // Value holds the total duration as text, in milliseconds when ValueUnit is
                    // "ms" and in seconds otherwise; 00:01:30 gives "90000" or "90". A fractional
                    // total such as 1.5 seconds gives text that the Value branch below cannot
                    // parse as an int, so that branch stops there.
                    string newValue = ("ms" == this.ValueUnit ? newTimeSpan.TotalMilliseconds.ToString() : newTimeSpan.TotalSeconds.ToString());
                    if (Value != newValue)
                    {
                        Value = newValue;

                    }
                }
            }
            else if (e.Property == ValueProperty)
            {
                if (e.NewValue == null || e.NewValue == e.OldValue)
                {
                    return;
                }

                int value;
                // Only whole numbers are accepted. Text such as "1.5", or an empty string, leaves
                // TimeSpan and all three fields as they were.
                if (!int.TryParse(e.NewValue.ToString(), out value))
                {
                    return;
                }

                // The number counts milliseconds when ValueUnit is "ms" and whole seconds
                // otherwise, and negative seconds are raised to 0. The next line rebuilds the span
                // from its millisecond count cast to int.
                TimeSpan newTimeSpan = (ValueUnit == "ms" ? new TimeSpan(0, 0, 0, 0, value) : new TimeSpan(0, 0, Math.Max(value, 0)));
                newTimeSpan = new TimeSpan(0, 0, 0, 0, (int)newTimeSpan.TotalMilliseconds);

                //赋值给TimeSpan依赖属性
                if ((int)this.TimeSpan.TotalMilliseconds != (int)newTimeSpan.TotalMilliseconds)
                {
                    TimeSpan = newTimeSpan;
                }

                // Hour carries whole days as 24 hours each. For example, Value 90000 with
                // ValueUnit "s" is 1 day 1 hour, which gives Hour 25. Each write to Hour, Minute
                // or Second re-enters OnPropertyChanged and is clamped there.
                if (Hour != (newTimeSpan.Hours + newTimeSpan.Days * 24))
                {
                    Hour = (newTimeSpan.Hours + newTimeSpan.Days * 24);
                }
                if (Minute != newTimeSpan.Minutes)
                {
                    Minute = newTimeSpan.Minutes;
                }
                if (Second != newTimeSpan.Seconds)
                {
                    Second = newTimeSpan.Seconds;
                }
            }
            else if (e.Property == MaxTimeSpanProperty || e.Property == MinTimeSpanProperty)
            {
                // When either limit changes, all three fields are re-clamped against the new
                // limits. The set is written and recombined only if at least one of them changed.
                int hour = ProcessHourValue(Hour);
                int minute = ProcessMinuteValue(Minute);
                int second = ProcessSecondValue(Second);

                if (Hour != hour || Minute != minute || Second != second)
                {
                    Hour = hour;
                    Minute = minute;
                    Second = second;

                    SetTimeSpanValue(Hour, Minute, Second);
                }
            }
        }

        /// <summary>
        /// 设置时间值
        /// </summary>
        private void SetTimeSpanValue(int hour, int min, int sec)
        {
            // The constructor combines the parts into total ticks, so 90 minutes counts as 1:30. A
            // result outside the limits is replaced by the bound it passes; with the defaults,
            // 0:00:00 is below MinTimeSpan and becomes 00:00:01.
            TimeSpan time = new TimeSpan(hour, min, sec);
            if (MinTimeSpan > time || time > MaxTimeSpan)
            {
                time = time > MaxTimeSpan ? MaxTimeSpan : MinTimeSpan;
            }

            //赋值给TimeSpan依赖属性
            if ((int)this.TimeSpan.TotalMilliseconds != (int)time.TotalMilliseconds)
            {
                // Writing TimeSpan runs the TimeSpan branch of OnPropertyChanged, which in turn
                // rewrites Value.
                TimeSpan = time;
            }
        }

        /// <summary>
        /// 小时框能否获取焦点
        /// </summary>
        public bool HourFocusable { get; set; }

        /// <summary>
        /// 秒框能否获取焦点
        /// </summary>
        public bool SecFocusable { get; set; }

        /// <summary>
        /// 分钟框能否获取焦点
        /// </summary>
        public bool MinFocusable { get; set; }

        /// <summary>
        /// 上下行为绑定
        /// </summary>
        public ICommand UpDownTime
        {
            // Each read builds a new DelegateCommand whose CanExecute always returns true.
            // OnUpDownTime acts only on a string parameter of "Up" or "Down".
            get { return new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>(this.OnUpDownTime, (p) => true); }
        }

        /// <summary>
        /// 上下行为处理
        /// </summary>
        /// <param name="obj"></param>
        private void OnUpDownTime(object obj)
        {
            if (obj == null)
            {
                return;
            }
            // A non-string parameter makes this cast throw InvalidCastException, and strings other
            // than "Up" and "Down" are ignored below.
            string upOrDown = (string)obj;
            if (upOrDown != "Up" && upOrDown != "Down")
            {
                return;
            }
            bool isUp = upOrDown == "Up";

            // Only one field steps, checked in the order hours, minutes, seconds. The stepped
            // value is written to its property, whose change handling then applies the MinTimeSpan
            // and MaxTimeSpan clamping.
            if (HourFocusable)
            {
                // The box text is read directly, so typed text that has not yet been committed to
                // Hour is what gets stepped. Text that is not a number steps the current Hour.
                int hour = int.TryParse(hourTbx.Text, out hour) ? hour : Hour;
                Hour = ProcessValue(hour, MaxHourValue, 0, isUp);
            }
            else if (MinFocusable)
            {
                int min = int.TryParse(minTbx.Text, out min) ? min : Minute;

                // Minutes step within 0 to 59 without carrying into the hour, so stepping up from
                // 59 stays at 59.
                Minute = ProcessValue(min, 59, 0, isUp);
            }
            else if (SecFocusable)
            {
                int sec = int.TryParse(secTbx.Text, out sec) ? sec : Second;

                Second = ProcessValue(sec, 59, 0, isUp);
            }
        }

        /// <summary>
        /// 处理 + - 点击事件
        /// </summary>
        /// <param name="value"></param>
        /// <param name="max"></param>
        /// <param name="min"></param>
        /// <param name="isAdd"></param>
        /// <returns></returns>
        private int ProcessValue(int value, int max, int min, bool isAdd)
        {
            // Steps the value by one within min and max, without wrapping. A value at or past an
            // edge is pulled to it first: with max 59, up from 59 gives 59 and down gives 58; with
            // min 0, down from 0 gives 0 and up gives 1; a typed 70 stepped down gives 58.
            if (value >= max)
            {
                return isAdd ? max : max - 1;
            }
            else if (value <= min)
            {
                return isAdd ? min + 1 : min;
            }
            else
            {
                return isAdd ? value + 1 : value - 1;
            }
        }

        /// <summary>
        /// 单位
        /// </summary>
        public string UnitText
        {
            get { return (string)GetValue(UnitTextProperty); }
            set { SetValue(UnitTextProperty, value); }
        }

        /// <summary>
        /// 是否只读
        /// </summary>
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }


        /// <summary>
        /// Defaults to one second, the same as the default MinTimeSpan.
        /// </summary>
        public static readonly DependencyProperty TimeSpanProperty =
                 DependencyProperty.Register("TimeSpan", typeof(TimeSpan), typeof(TimeSpanPicker), new PropertyMetadata(new TimeSpan(0, 0, 1), new PropertyChangedCallback(TimeSpanvalueChangedCallback)));


        /// <summary>
        /// 当前Textbox时间值
        /// </summary>
        public TimeSpan TimeSpan
        {
            get { return (TimeSpan)GetValue(TimeSpanProperty); }
            set { SetValue(TimeSpanProperty, value); }
        }

        private static void TimeSpanvalueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Defaults to 23:59:59, whose whole hours, 23, become the Hour cap in ProcessHourValue.
        /// </summary>
        public static readonly DependencyProperty MaxTimeSpanProperty =
            DependencyProperty.Register("MaxTimeSpan", typeof(TimeSpan), typeof(TimeSpanPicker), new PropertyMetadata(new TimeSpan(23, 59, 59), null));

        public TimeSpan MaxTimeSpan
        {
            get { return (TimeSpan)GetValue(MaxTimeSpanProperty); }
            set { SetValue(MaxTimeSpanProperty, value); }
        }

        /// <summary>
        /// Defaults to one second. Clamping of the single fields uses only its Hours, Minutes and
        /// Seconds components, while SetTimeSpanValue compares the whole span.
        /// </summary>
        public static readonly DependencyProperty MinTimeSpanProperty =
            DependencyProperty.Register("MinTimeSpan", typeof(TimeSpan), typeof(TimeSpanPicker), new PropertyMetadata(new TimeSpan(0, 0, 1), null));

        public TimeSpan MinTimeSpan
        {
            get { return (TimeSpan)GetValue(MinTimeSpanProperty); }
            set { SetValue(MinTimeSpanProperty, value); }
        }

        /// <summary>
        /// "ms" is the only value tested. Any other value makes Value count seconds.
        /// </summary>
        public static readonly DependencyProperty ValueUnitProperty =
            DependencyProperty.Register("ValueUnit", typeof(string), typeof(TimeSpanPicker),
            new FrameworkPropertyMetadata("ms", new PropertyChangedCallback(ValueChangedCallback)));

        public string ValueUnit
        {
            get { return (string)GetValue(ValueUnitProperty); }
            set { SetValue(ValueUnitProperty, value); }
        }

        /// <summary>
        /// Defaults to "0". Because Value is a string, only text that parses as a whole number
        /// reaches the fields.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(string), typeof(TimeSpanPicker),
            new FrameworkPropertyMetadata("0", new PropertyChangedCallback(ValueChangedCallback)));

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void ValueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public static readonly DependencyProperty ValueChangedCommandProperty =
            DependencyProperty.Register("ValueChangedCommand", typeof(ICommand), typeof(TimeSpanPicker));

        public ICommand ValueChangedCommand
        {
            get { return (ICommand)GetValue(ValueChangedCommandProperty); }
            set { SetValue(ValueChangedCommandProperty, value); }
        }

        /// <summary>
        /// This is the upper bound for Hour when the up/down buttons are used. The bound used for
        /// clamping is also limited by the whole hours of MaxTimeSpan.
        /// </summary>
        public static readonly DependencyProperty MaxHourValueProperty =
          DependencyProperty.Register("MaxHourValue", typeof(int), typeof(TimeSpanPicker), new PropertyMetadata(595, null));

        /// <summary>
        /// 最大小时值
        /// </summary>
        public int MaxHourValue
        {
            get { return (int)GetValue(MaxHourValueProperty); }
            set { SetValue(MaxHourValueProperty, value); }
        }

        /// <summary>
        /// Hour, Minute and Second register no change callback, and all handling of their changes
        /// happens in OnPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty HourProperty =
            DependencyProperty.Register("Hour", typeof(int), typeof(TimeSpanPicker), new PropertyMetadata(0));

        /// <summary>
        /// 小时
        /// </summary>
        public int Hour
        {
            get { return (int)GetValue(HourProperty); }
            set { SetValue(HourProperty, value); }
        }

        public static readonly DependencyProperty MinuteProperty =
            DependencyProperty.Register("Minute", typeof(int), typeof(TimeSpanPicker), new PropertyMetadata(0));

        /// <summary>
        /// 分钟
        /// </summary>
        public int Minute
        {
            get { return (int)GetValue(MinuteProperty); }
            set { SetValue(MinuteProperty, value); }
        }

        /// <summary>
        /// 处理小时字段值
        /// </summary>
        /// <param name="hour"></param>
        /// <returns></returns>
        private int ProcessHourValue(int hour)
        {
            // A zero MaxTimeSpan means no limit from it. Days count as hours, so a limit
            // of 1 day 2 h caps hours at 26.
            int max = (this.MaxTimeSpan != TimeSpan.Zero ? Math.Min((int)this.MaxTimeSpan.TotalHours, this.MaxHourValue) : this.MaxHourValue);
            int min = (this.MinTimeSpan != TimeSpan.Zero ? Math.Max(this.MinTimeSpan.Hours, 0) : 0);
            // If the lower bound exceeds the upper, the upper bound is raised to match it, so the
            // clamp below keeps a valid range.
            max = Math.Max(max, min);

            int h = Math.Min(Math.Max(hour, min), max);

            // After clamping, the whole time is checked together with the current Minute and
            // Second. If it passes MaxTimeSpan, the limit's whole hours are returned; with a limit
            // of 10:30:00 and Minute 45, an input of 12 clamps to 10 and 10:45:00 is over the
            // limit, so the result is 10.
            if (new TimeSpan(h, this.Minute, this.Second) > this.MaxTimeSpan)
            {
                return (int)this.MaxTimeSpan.TotalHours;
            }
            else
            {
                return h;
            }
        }

        /// <summary>
        /// 处理分钟字段值
        /// </summary>
        /// <param name="minute"></param>
        /// <returns></returns>
        private int ProcessMinuteValue(int minute)
        {
            // Minutes are clamped to MaxTimeSpan.Minutes only for a limit under one hour; otherwise
            // the whole-duration check below applies. Example: with a max of 23:30:00, minute 45 stays when the hour is 1.
            int max = (this.MaxTimeSpan != TimeSpan.Zero && this.MaxTimeSpan.TotalHours < 1 ? Math.Min(this.MaxTimeSpan.Minutes, 59) : 59);
            int min = (this.MinTimeSpan != TimeSpan.Zero ? Math.Max(this.MinTimeSpan.Minutes, 0) : 0);
            max = Math.Max(max, min);

            int m = Math.Min(Math.Max(minute, min), max);

            if (new TimeSpan(this.Hour, m, this.Second) > this.MaxTimeSpan)
            {
                return this.MaxTimeSpan.Minutes;
            }
            else
            {
                return m;
            }
        }

        /// <summary>
        /// 处理秒字段值
        /// </summary>
        /// <param name="second"></param>
        /// <returns></returns>
        private int ProcessSecondValue(int second)
        {
            // Seconds are capped by MaxTimeSpan.Seconds only when the limit is under one minute;
            // for example, a limit of 00:00:40 caps seconds at 40.
            int max = (this.MaxTimeSpan != TimeSpan.Zero && this.MaxTimeSpan.TotalMinutes < 1 ? Math.Min(this.MaxTimeSpan.Seconds, 59) : 59);
            int min = 0;
            // The seconds part of MinTimeSpan acts as a floor only while Hour and Minute are both
            // 0. Otherwise seconds may go down to 0.
            if (this.Hour != 0 || this.Minute != 0)
            {
                min = 0;
            }
            else
            {
                min = (this.MinTimeSpan != TimeSpan.Zero ? Math.Max(this.MinTimeSpan.Seconds, 0) : 0);
            }
            max = Math.Max(max, min);

            int s = Math.Min(Math.Max(second, min), max);

            if (new TimeSpan(this.Hour, this.Minute, s) > this.MaxTimeSpan)
            {
                return this.MaxTimeSpan.Seconds;
            }
            else
            {
                return s;
            }
        }

        public static readonly DependencyProperty SecondProperty =
            DependencyProperty.Register("Second", typeof(int), typeof(TimeSpanPicker), new PropertyMetadata(0));

        public int Second
        {
            get { return (int)GetValue(SecondProperty); }
            set { SetValue(SecondProperty, value); }
        }


        /// <summary>
        /// Defaults to "S", so the seconds box is the one stepped until another box gets focus.
        /// </summary>
        public static readonly DependencyProperty InitFocusProperty =
        DependencyProperty.Register("InitFocus", typeof(string), typeof(TimeSpanPicker), new PropertyMetadata("S", null));

        public string InitFocus
        {
            get { return (string)GetValue(InitFocusProperty); }
            set { SetValue(InitFocusProperty, value); }
        }

    }
}
