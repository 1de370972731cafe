/*
 * Edits a duration through three templated TextBoxes for hours, minutes and seconds, kept in step
 * with the ScreenHour, ScreenMinute, ScreenSecond, ScreenTimeSpan and ScreenValue (total seconds
 * as text) dependency properties. OnPropertyChanged wraps a changed part into its range and caps
 * it by ScreenMaxTimeSpan, then SetTimeSpanValue clamps the combined span into ScreenTimeSpan. A
 * new ScreenTimeSpan is written to ScreenValue, and a new ScreenValue is split back into the
 * parts. The cycle ends because a dependency property raises no change when set to an equal value.
 * Focus handlers record the active box, which OnUpDownTime then steps.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Brireria.UI.Common.Component.Controls;

public class ScreenTimeSpanPicker:Control
{
    static ScreenTimeSpanPicker()
    {
        // Points the default style lookup at this type, so the control's look, including the three
        // named TextBoxes, comes from a style keyed to ScreenTimeSpanPicker.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(ScreenTimeSpanPicker), new FrameworkPropertyMetadata(typeof(ScreenTimeSpanPicker)));
    }

    #region 变量
    
    /// <summary>
    /// Placeholders until OnApplyTemplate replaces them with the template parts; before that,
    /// OnUpDownTime reads their empty Text, fails to parse it and falls back to the property value.
    /// </summary>
    private TextBox hourTbx=new TextBox();
    private TextBox minTbx = new TextBox();
    private TextBox secTbx = new TextBox();

    #endregion

    #region 重载
    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        // The as-casts leave a field null when the template lacks that part or it is not a
        // TextBox, and OnUpDownTime then returns without doing anything.
        hourTbx=this.GetTemplateChild("hourTbx") as TextBox;
        minTbx=this.GetTemplateChild("minTbx") as TextBox;
        secTbx=this.GetTemplateChild("secTbx") as TextBox;
        // With any part missing, no navigation or focus handlers are attached and the three focus
        // flags keep whatever values they had.
        if (hourTbx == null || minTbx == null || secTbx == null)
        {
            return;
        }
        // 添加GotFocus事件处理程序
        
        BindFocusNavigation(hourTbx, minTbx);
        // Together with the call above, navigation forms a ring hour → minute → second → hour, so
        // Enter or a filled box always has a next target.
        BindFocusNavigation(minTbx, secTbx);
        BindFocusNavigation(secTbx, hourTbx);
        
        // GotFocus records which box is active; the flag it sets decides which part the Up/Down
        // command steps.
        hourTbx.GotFocus += TextBox_GotFocus;
        minTbx.GotFocus += TextBox_GotFocus;
        secTbx.GotFocus += TextBox_GotFocus;
        // LostFocus fires for each box left, including moves between the three, so
        // LostFocusCommand runs on every such move, not only when focus leaves the control.
        hourTbx.LostFocus += TextBox_LostFocus;
        minTbx.LostFocus += TextBox_LostFocus;
        secTbx.LostFocus += TextBox_LostFocus;
        
        // Chooses which part Up/Down steps before any box has had focus: "H" hours, "M" minutes,
        // anything else, including the default "S", seconds. Matching is case-sensitive, and
        // keyboard focus itself is not moved.
        switch (ScreenInitFocus)
        {
            case "M":
                HourFocusable = false;
                MinFocusable = true;
                SecFocusable = false;
                break;
            case "H":
                HourFocusable = true;
                MinFocusable = false;
                SecFocusable = false;
                break;
            default:
                HourFocusable = false;
                MinFocusable = false;
                SecFocusable = true;
                break;
        }
    }

    /// <summary>
    /// Wires two ways to advance from current to next: pressing Enter, and the text length reaching
    /// MaxLength. The handlers are lambdas that capture both boxes.
    /// </summary>
    private void BindFocusNavigation(TextBox current, TextBox next)
    {
        if (current == null) return;

        // 哪些控件可以触发跳转
        current.KeyDown += (sender, e) =>
        {
            if (e.Key == Key.Enter && next != null)
            {
                next.Focus();
                // Marking Enter handled stops it from reaching handlers further up the element
                // tree.
                e.Handled = true;
            }
        };
        
        current.TextChanged += (sender, e) =>
        {
            if (current.Text.Length == current.MaxLength && next != null)
            {
                // Focus is queued at Input priority instead of being moved inside TextChanged, so
                // it happens after the current text change has been handled. Example: with
                // MaxLength 2, typing the second hour digit sends focus to the minute box.
                Dispatcher.BeginInvoke(() =>
                {
                    next.Focus();
                }, System.Windows.Threading.DispatcherPriority.Input);
            }
        };
    }

    #endregion
    
    #region 事件
    
    // 在OnApplyTemplate方法中添加以下事件处理程序
    private void TextBox_LostFocus(object sender, RoutedEventArgs e)
    {
        if (sender is TextBox tbx)
        {
            // All three names lead to the same result; a TextBox with any other name still reaches
            // LostFocusCommand below, which is executed with a null parameter.
            switch (tbx.Name)
            {
                case "hourTbx":
                    ScreenIsEditing = false;
                    break;
                case "minTbx":
                    ScreenIsEditing = false;
                    break;
                case "secTbx":
                    ScreenIsEditing = false;
                    break;
                default: break;
            }
            LostFocusCommand?.Execute(null);
        }
    }

    private void TextBox_GotFocus(object sender, RoutedEventArgs e)
    {
        if (sender is TextBox tbx)
        {
            // Exactly one flag is set true, which keeps OnUpDownTime's if/else chain unambiguous;
            // ScreenIsEditing stays true until TextBox_LostFocus clears it.
            switch (tbx.Name)
            {
                case "hourTbx":
                    ScreenIsEditing = true;
                    HourFocusable = true;
                    MinFocusable = false;
                    SecFocusable = false;
                    break;
                case "minTbx":
                    ScreenIsEditing = true;
                    HourFocusable = false;
                    MinFocusable = true;
                    SecFocusable = false;
                    break;
                case "secTbx":
                    ScreenIsEditing = true;
                    HourFocusable = false;
                    MinFocusable = false;
                    SecFocusable = true;
                    break;
                default: break;
            }
        }
    }
    
    #endregion

    #region 属性

    #region 字段
    /// <summary>
    /// Plain auto-properties rather than dependency properties, so setting them raises no change
    /// notification. The focus handlers and the ScreenInitFocus switch set exactly one of them
    /// true; OnUpDownTime checks them in the order hour, minute, second.
    /// </summary>
    public bool HourFocusable { get; set; } =false;
    public bool SecFocusable { get; set; } =false;
    public bool MinFocusable { get; set; } =false;
    /// <summary>
    /// 单位
    /// </summary>
    public static readonly DependencyProperty ScreenUnitTextProperty =
        DependencyProperty.Register("ScreenUnitText", typeof(string), typeof(ScreenTimeSpanPicker),
            new PropertyMetadata());
    public string ScreenUnitText
    {
        get { return (string)GetValue(ScreenUnitTextProperty); }
        set { SetValue(ScreenUnitTextProperty, value); }
    }
    /// <summary>
    /// 只读
    /// </summary>
    public static readonly DependencyProperty ScreenIsReadOnlyProperty =
        DependencyProperty.Register("ScreenIsReadOnly", typeof(bool), typeof(ScreenTimeSpanPicker),
            new PropertyMetadata(false));
    public bool ScreenIsReadOnly
    {
        get { return (bool)GetValue(ScreenIsReadOnlyProperty); }
        set { SetValue(ScreenIsReadOnlyProperty, value); }
    }
    
    #region TimeSpan
    /// <summary>
    /// TimeSpan
    /// </summary>
    public static readonly DependencyProperty ScreenTimeSpanProperty =
        DependencyProperty.Register("ScreenTimeSpan", typeof(TimeSpan), 
            typeof(ScreenTimeSpanPicker),
            new PropertyMetadata(new TimeSpan(0,0,1), TimeSpanvalueChangedCallback));
    /// <summary>
    /// Defaults to 0:00:01, while ScreenValue defaults to "0" and the three parts to 0; defaults
    /// raise no change, so these disagree until one of the properties is set.
    /// </summary>
    public TimeSpan ScreenTimeSpan
    {
        get { return (TimeSpan)GetValue(ScreenTimeSpanProperty); }
        set { SetValue(ScreenTimeSpanProperty, value); }
    }
    /// <summary>
    /// Forwards the new TimeSpan to ScreenTimeSpanChangedCommand when the command exists and its
    /// CanExecute accepts the value. It runs from base.OnPropertyChanged, before this class's own
    /// ScreenTimeSpan branch updates ScreenValue.
    /// </summary>
    private static void TimeSpanvalueChangedCallback(DependencyObject d,DependencyPropertyChangedEventArgs e)
    {
        var timeSpan=d as ScreenTimeSpanPicker;
        if (timeSpan!=null)
        {
            if (e.NewValue!=e.OldValue)
            {
                var command = timeSpan.ScreenTimeSpanChangedCommand;
                if (command!=null)
                {
                    if (command.CanExecute(e.NewValue))
                    {
                        command.Execute(e.NewValue);
                    }
                }
            }
        }
    }
    /// <summary>
    /// 最大时间
    /// </summary>
    public static readonly DependencyProperty ScreenMaxTimeSpanProperty =
        DependencyProperty.Register("ScreenMaxTimeSpan", typeof(TimeSpan), typeof(ScreenTimeSpanPicker), 
            new PropertyMetadata(new TimeSpan(595,59,59)));
    /// <summary>
    /// Upper bound for SetTimeSpanValue and for the per-part caps in OnPropertyChanged; the default
    /// 595:59:59 matches the ScreenMaxHourValue default of 595.
    /// </summary>
    public TimeSpan ScreenMaxTimeSpan
    {
        get { return (TimeSpan)GetValue(ScreenMaxTimeSpanProperty); }
        set { SetValue(ScreenMaxTimeSpanProperty, value); }
    }
    /// <summary>
    /// 最小时间
    /// </summary>
    public static readonly DependencyProperty ScreenMinTimeSpanProperty =
        DependencyProperty.Register("ScreenMinTimeSpan", typeof(TimeSpan), typeof(ScreenTimeSpanPicker), 
            new PropertyMetadata(new TimeSpan(0,0,0)));
    /// <summary>
    /// Lower bound. A zero minimum switches the per-part wrapping in OnPropertyChanged to plain
    /// 0-based ranges; a non-zero one supplies its Hours, Minutes and Seconds components as the low
    /// ends.
    /// </summary>
    public TimeSpan ScreenMinTimeSpan
    {
        get { return (TimeSpan)GetValue(ScreenMinTimeSpanProperty); }
        set { SetValue(ScreenMinTimeSpanProperty, value); }
    }
    #endregion
    #region 秒
    /// <summary>
    /// 秒
    /// </summary>
    public static readonly DependencyProperty ScreenValueProperty =
        DependencyProperty.Register("ScreenValue", typeof(string), typeof(ScreenTimeSpanPicker),
            new FrameworkPropertyMetadata("0", FrameworkPropertyMetadataOptions.AffectsMeasure, ScreenValueChangedCallback));
    /// <summary>
    /// Total seconds as text. Setting it to an integer string splits it into the three parts; each
    /// new ScreenTimeSpan writes its TotalSeconds back here.
    /// </summary>
    public string ScreenValue
    {
        get { return (string)GetValue(ScreenValueProperty); }
        set { SetValue(ScreenValueProperty, value); }
    }
    private static void ScreenValueChangedCallback(DependencyObject d,DependencyPropertyChangedEventArgs e)
    {
    }
    #endregion
    #region 小时
    /// <summary>
    /// 最大小时值
    /// </summary>
    public static readonly DependencyProperty ScreenMaxHourValueProperty =
        DependencyProperty.Register("ScreenMaxHourValue", typeof(int), typeof(ScreenTimeSpanPicker), 
            new PropertyMetadata(595));
    /// <summary>
    /// Wrap point for hours: the hour branch of OnPropertyChanged turns a value above it into 0, or
    /// into the minimum's Hours, and a value below the low end into this maximum.
    /// </summary>
    public int ScreenMaxHourValue
    {
        get { return (int)GetValue(ScreenMaxHourValueProperty); }
        set { SetValue(ScreenMaxHourValueProperty, value); }
    }
    /// <summary>
    /// 小时
    /// </summary>
    public static readonly DependencyProperty ScreenHourProperty =
        DependencyProperty.Register("ScreenHour", typeof(int), typeof(ScreenTimeSpanPicker), 
            new PropertyMetadata(0));
    /// <summary>
    /// Hours are not limited to 0..23; a ScreenValue of "90000" (1 day 1 hour) becomes 25 here.
    /// </summary>
    public int ScreenHour
    {
        get { return (int)GetValue(ScreenHourProperty); }
        set { SetValue(ScreenHourProperty, value); }
    }
    #endregion
    #region 分钟
    /// <summary>
    /// 分钟
    /// </summary>
    public static readonly DependencyProperty ScreenMinuteProperty =
        DependencyProperty.Register("ScreenMinute", typeof(int), typeof(ScreenTimeSpanPicker), 
            new PropertyMetadata(0));
    public int ScreenMinute
    {
        get { return (int)GetValue(ScreenMinuteProperty); }
        set { SetValue(ScreenMinuteProperty, value); }
    }
    #endregion
    #region 秒
    /// <summary>
    /// 秒
    /// </summary>
    public static readonly DependencyProperty ScreenSecondProperty =
        DependencyProperty.Register("ScreenSecond", typeof(int), typeof(ScreenTimeSpanPicker), 
            new PropertyMetadata(0));
    public int ScreenSecond
    {
        get { return (int)GetValue(ScreenSecondProperty); }
        set { SetValue(ScreenSecondProperty, value); }
    }
    #endregion
    #region 
    /// <summary>
    /// 默认初始聚焦的是哪一个输入框
    /// </summary>
    public static readonly DependencyProperty ScreenInitFocusProperty =
        DependencyProperty.Register("ScreenInitFocus", typeof(string), typeof(ScreenTimeSpanPicker), 
            new PropertyMetadata("S"));
    public string ScreenInitFocus
    {
        get { return (string)GetValue(ScreenInitFocusProperty); }
        set { SetValue(ScreenInitFocusProperty, value); }
    }
    /// <summary>
    /// 是否正在编辑
    /// </summary>
    public static readonly DependencyProperty ScreenIsEditingProperty =
        DependencyProperty.Register("ScreenIsEditing", typeof(bool), typeof(ScreenTimeSpanPicker), 
            new PropertyMetadata(false));
    public bool ScreenIsEditing
    {
        get { return (bool)GetValue(ScreenIsEditingProperty); }
        set { SetValue(ScreenIsEditingProperty, value); }
    }
    #endregion
    #endregion
    #region 命令

    public static readonly DependencyProperty ScreenTimeSpanChangedCommandProperty =
        DependencyProperty.Register("ScreenTimeSpanChangedCommand", typeof(ICommand), typeof(ScreenTimeSpanPicker), 
            new PropertyMetadata());
    /// <summary>
    /// Receives each new ScreenTimeSpan value through TimeSpanvalueChangedCallback.
    /// </summary>
    public ICommand ScreenTimeSpanChangedCommand
    {
        get { return (ICommand)GetValue(ScreenTimeSpanChangedCommandProperty); }
        set { SetValue(ScreenTimeSpanChangedCommandProperty, value); }
    }
    
    /// <summary>
    /// lostFocus
    /// </summary>
    public static readonly DependencyProperty LostFocusCommandProperty =
        DependencyProperty.Register("LostFocusCommand", typeof(ICommand), typeof(ScreenTimeSpanPicker), 
            new PropertyMetadata());
    /// <summary>
    /// Executed with a null parameter whenever one of the three boxes loses focus.
    /// </summary>
    public ICommand? LostFocusCommand
    {
        get { return (ICommand?)GetValue(LostFocusCommandProperty); }
        set { SetValue(LostFocusCommandProperty, value); }
    }
    #endregion
    #endregion

    #region 方法
    /// <summary>
    /// Keeps the parts, ScreenTimeSpan and ScreenValue in agreement. The SetValue calls inside
    /// re-enter this method for the same property; that nested pass finishes its own capping and
    /// SetTimeSpanValue before the outer pass continues with the corrected value.
    /// </summary>
    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
        // Must stay first: the base call runs the registered change callbacks, such as
        // TimeSpanvalueChangedCallback, which would otherwise never fire.
        base.OnPropertyChanged(e);
        
        if (e.Property==ScreenHourProperty)
        {
            int value = (int)e.NewValue;
            // With a minimum set, hours wrap between the minimum's Hours and ScreenMaxHourValue.
            // Example: minimum 0:05:00 has Hours 0, so -1 becomes 595 and 596 becomes 0.
            if (ScreenMinTimeSpan!= TimeSpan.Zero)
            {
                if (value<ScreenMinTimeSpan.Hours)
                {
                    this.SetValue(ScreenHourProperty, ScreenMaxHourValue);
                }
                else if (value>ScreenMaxHourValue)
                {
                    this.SetValue(ScreenHourProperty, ScreenMinTimeSpan.Hours);
                }
            }
            else
            {
                // No minimum: hours wrap over 0..ScreenMaxHourValue, so stepping down from 0 gives
                // 595 and stepping up from 595 gives 0.
                if (value > ScreenMaxHourValue)
                {
                    this.SetValue(ScreenHourProperty, 0);
                }
                else if (value < 0)
                {
                    this.SetValue(ScreenHourProperty, ScreenMaxHourValue);
                }
            }
            // Caps against the maximum only when it is non-zero and not below the minimum.
            // Example: maximum 595:59:59 has TotalHours 595.99…, cast to 595; a maximum of 1:30:00
            // turns 2:00:00 into 1:00:00.
            if (ScreenMaxTimeSpan>= ScreenMinTimeSpan && ScreenMaxTimeSpan!= TimeSpan.Zero && new TimeSpan(ScreenHour,ScreenMinute,ScreenSecond) > ScreenMaxTimeSpan)
            {
                this.SetValue(ScreenHourProperty, (int)ScreenMaxTimeSpan.TotalHours);
            }
            // Recomputed after every hour change, using the current minutes and seconds.
            SetTimeSpanValue();
        }
        else if (e.Property==ScreenMinuteProperty)
        {
            int value = (int)e.NewValue;
            if (ScreenMinTimeSpan!= TimeSpan.Zero)
            {
                // The minimum's Minutes act as the low end only while hours are 0; otherwise
                // minutes wrap over 0..59. Example: minimum 0:05:00, hour 0, minute 4 becomes 59.
                if (ScreenHour==0)
                {
                    if (value<ScreenMinTimeSpan.Minutes)
                    {
                        this.SetValue(ScreenMinuteProperty, 59);
                    }
                    else if (value>59)
                    {
                        this.SetValue(ScreenMinuteProperty, ScreenMinTimeSpan.Minutes);
                    }
                }
                else
                {
                    if (value < 0)
                    {
                        this.SetValue(ScreenMinuteProperty, 59);
                    }
                    else if (value > 59)
                    {
                        this.SetValue(ScreenMinuteProperty, 0);
                    }
                }
            }
            else
            {
                if (value < 0)
                {
                    this.SetValue(ScreenMinuteProperty, 59);
                }
                else if (value > 59)
                {
                    this.SetValue(ScreenMinuteProperty, 0);
                }
            }
            if (ScreenMaxTimeSpan>= ScreenMinTimeSpan && ScreenMaxTimeSpan!= TimeSpan.Zero && new TimeSpan(ScreenHour,ScreenMinute,ScreenSecond) > ScreenMaxTimeSpan)
            {
                // Only the minute is lowered, to the maximum's Minutes component. Example: maximum
                // 1:30:00, hour 1, minute 45 gives 1:30:00.
                this.SetValue(ScreenMinuteProperty, ScreenMaxTimeSpan.Minutes);
            }
            SetTimeSpanValue();
        }
        else if (e.Property==ScreenSecondProperty)
        {
            int value = (int)e.NewValue;
            if (ScreenMinTimeSpan!= TimeSpan.Zero)
            {
                // The minimum's Seconds are the low end only when hours and minutes are both 0.
                if (ScreenHour==0 && ScreenMinute==0)
                {
                    if (value<ScreenMinTimeSpan.Seconds)
                    {
                        this.SetValue(ScreenSecondProperty, 59);
                    }
                    else if (value>59)
                    {
                        this.SetValue(ScreenSecondProperty, ScreenMinTimeSpan.Seconds);
                    }
                }
                else
                {
                    if (value < 0)
                    {
                        this.SetValue(ScreenSecondProperty, 59);
                    }
                    else if (value > 59)
                    {
                        this.SetValue(ScreenSecondProperty, 0);
                    }
                }
            }
            else
            {
                if (value < 0)
                {
                    this.SetValue(ScreenSecondProperty, 59);
                }
                else if (value > 59)
                {
                    this.SetValue(ScreenSecondProperty, 0);
                }
            }
            if (ScreenMaxTimeSpan>= ScreenMinTimeSpan && ScreenMaxTimeSpan!= TimeSpan.Zero && new TimeSpan(ScreenHour,ScreenMinute,ScreenSecond) > ScreenMaxTimeSpan)
            {
                this.SetValue(ScreenSecondProperty, ScreenMaxTimeSpan.Seconds);
            }
            SetTimeSpanValue();
        }
        else if (e.Property==ScreenTimeSpanProperty)
        {
            // TotalSeconds is a double; a whole-second span prints as an integer string, but a
            // fractional one gives text that int.TryParse in the ScreenValue branch rejects,
            // leaving the parts unchanged.
            if (e.NewValue!=null && e.NewValue!=e.OldValue)
            {
                var newValue = (TimeSpan)e.NewValue;
                // Setting ScreenValue resets the three parts, so a clamped result is pushed back
                // into them. Example: minimum 0:01:10, parts previously 0:01:20, second typed as 5
                // → ScreenTimeSpan 0:01:10 → ScreenValue "70" → second becomes 10.
                ScreenValue = newValue.TotalSeconds.ToString();
            }
        }
        else if (e.Property == ScreenValueProperty)
        {
            int value;
            if (e.NewValue!=null && e.NewValue!=e.OldValue)
            {
                if (int.TryParse(e.NewValue.ToString(),out value))
                {
                    // Splits total seconds into parts, folding days into hours. Example: "3725"
                    // gives 1, 2, 5; "90000" gives 25, 0, 0.
                    TimeSpan now=new TimeSpan(0, 0, value);
                    // Each SetValue that changes a part runs that part's branch above, so
                    // ScreenTimeSpan is recomputed after the hour and again after the minute with
                    // the lower parts not yet updated, and ScreenTimeSpanChangedCommand can
                    // receive those intermediate values.
                    this.SetValue(ScreenHourProperty, now.Hours+now.Days*24);
                    this.SetValue(ScreenMinuteProperty, now.Minutes);
                    this.SetValue(ScreenSecondProperty, now.Seconds);
                }
            }
        }
    }

    
    // 添加方法用于更新TimeSpan值
    private void SetTimeSpanValue()
    {
        // 确保值在有效范围内
        TimeSpan now = new TimeSpan(ScreenHour, ScreenMinute, ScreenSecond);
        // Out of range, the span is pinned to the nearer bound; when that differs from the current
        // ScreenTimeSpan, the parts are reset through the ScreenTimeSpan → ScreenValue path.
        if (ScreenMinTimeSpan<=now && now<=ScreenMaxTimeSpan)
        {
            this.SetValue(ScreenTimeSpanProperty, now);
        }
        else
        {
            if (now>ScreenMaxTimeSpan)
            {
                this.SetValue(ScreenTimeSpanProperty, ScreenMaxTimeSpan);
            }
            else
            {
                this.SetValue(ScreenTimeSpanProperty, ScreenMinTimeSpan);
            }
        }
    }
    
    #endregion
    
    #region 设置 增减命令
    /// <summary>
    /// A new command object is built on every read of this property, and its CanExecute always
    /// returns true; OnUpDownTime acts only on the parameters "Up" and "Down".
    /// </summary>
    public ICommand UpDownTime => new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>(OnUpDownTime, (arg) => 
    { 
        return true; 
    });
    /// <summary>
    /// Steps the part whose Focusable flag is set, reading its current text rather than the
    /// property; non-numeric text falls back to the property value.
    /// </summary>
    public void OnUpDownTime(object obj)
    {
        // Does nothing for a null parameter or when a template part was not found.
        if (obj==null ||hourTbx ==null ||minTbx == null || secTbx == null)
        {
            return;
        }
        // The constant patterns match only those exact strings; any other parameter falls through
        // with no change.
        switch (obj)
        {
            case "Up":
                if (HourFocusable)
                {
                    int hour=int.TryParse(hourTbx.Text, out var parsedHour) ? parsedHour : ScreenHour;
                    // The literals 596 and 595 are used here rather than ScreenMaxHourValue.
                    // Stepping up from 595 writes 596, which the hour branch of OnPropertyChanged
                    // wraps to 0 when no minimum is set.
                    if (hour>=596)
                    {
                        SetValue(ScreenHourProperty,0);
                    }
                    else if (hour<0)
                    {
                        SetValue(ScreenHourProperty,595);
                    }
                    else
                    {
                        SetValue(ScreenHourProperty,++hour);
                    }
                }
                else if (MinFocusable)
                {
                    int min=int.TryParse(minTbx.Text, out var parsedMin) ? parsedMin : ScreenMinute;
                    if (min>59)
                    {
                        SetValue(ScreenMinuteProperty,0);
                    }
                    else if (min<0)
                    {
                        SetValue(ScreenMinuteProperty,59);
                    }
                    else
                    {
                        // Up from 59 writes 60, which OnPropertyChanged wraps to 0, or to the
                        // minimum's Minutes while hours are 0 and a minimum is set.
                        SetValue(ScreenMinuteProperty,++min);
                    }
                }
                else if (SecFocusable)
                {
                    int sec=int.TryParse(secTbx.Text, out var parsedSec) ? parsedSec : ScreenSecond;
                    if (sec>59)
                    {
                        SetValue(ScreenSecondProperty,0);
                    }
                    else if (sec<0)
                    {
                        SetValue(ScreenSecondProperty,59);
                    }
                    else
                    {
                        // Up from 59 writes 60, wrapped by the second branch of OnPropertyChanged
                        // the same way as minutes.
                        SetValue(ScreenSecondProperty,++sec);
                    }
                }
                break;
            case "Down":
                if (HourFocusable)
                {
                    int hour=int.TryParse(hourTbx.Text, out var parsedHour) ? parsedHour : ScreenHour;
                    if (hour>=596)
                    {
                        SetValue(ScreenHourProperty,0);
                    }
                    else if (hour<0)
                    {
                        SetValue(ScreenHourProperty,595);
                    }
                    else
                    {
                        // Down from 0 writes -1, which the hour branch of OnPropertyChanged always
                        // wraps to ScreenMaxHourValue, since -1 is below both 0 and any minimum's
                        // Hours.
                        SetValue(ScreenHourProperty,--hour);
                    }
                }
                else if (MinFocusable)
                {
                    int min=int.TryParse(minTbx.Text, out var parsedMin) ? parsedMin : ScreenMinute;
                    if (min>59)
                    {
                        SetValue(ScreenMinuteProperty,0);
                    }
                    else if (min<0)
                    {
                        SetValue(ScreenMinuteProperty,59);
                    }
                    else
                    {
                        // Down from 0 writes -1, wrapped to 59; with a minimum set and hours 0,
                        // any value below the minimum's Minutes also becomes 59.
                        SetValue(ScreenMinuteProperty,--min);
                    }
                }
                else if (SecFocusable)
                {
                    int sec=int.TryParse(secTbx.Text, out var parsedSec) ? parsedSec : ScreenSecond;
                    if (sec>59)
                    {
                        SetValue(ScreenSecondProperty,0);
                    }
                    else if (sec<0)
                    {
                        SetValue(ScreenSecondProperty,59);
                    }
                    else
                    {
                        // Down from 0 writes -1, which the second branch of OnPropertyChanged
                        // wraps to 59.
                        SetValue(ScreenSecondProperty,--sec);
                    }
                }
                break;
        }
    }
    #endregion
}
