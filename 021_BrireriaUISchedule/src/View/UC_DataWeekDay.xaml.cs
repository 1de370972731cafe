/*
 * A day cell that exposes Day, DayWeek, Date and IsNow as dependency properties, with DataContext
 * set to itself so its XAML binds to them directly. Day is derived from Date as month/day text
 * whenever Date is assigned through its property setter.
 */
namespace Brireria.UI.Schedule.View;

public partial class UC_DataWeekDay : UserControl
{
    public UC_DataWeekDay()
    {
        InitializeComponent();
        DataContext = this;
    }

    public UC_DataWeekDay(DateTime _date) : this()
    {
        Day = Date.ToString("MM/dd");
        Date = _date;
    }

    internal void ChangeDate(DateTime datetime)
    {
        Day = Date.ToString("MM/dd");
        Date = datetime;
    }

    public static readonly DependencyProperty DayProperty =
        DependencyProperty.Register(nameof(Day),
            typeof(string), typeof(UC_DataWeekDay), new PropertyMetadata(string.Empty));

    public static readonly DependencyProperty DayWeekProperty =
        DependencyProperty.Register(nameof(DayWeek),
            typeof(string), typeof(UC_DataWeekDay), new PropertyMetadata(""));

    /// <summary>
    /// The default DateTime.Now is read once, when the property is registered, so every instance
    /// without an assigned Date shares that same moment.
    /// </summary>
    public static readonly DependencyProperty DateProperty =
        DependencyProperty.Register(nameof(Date), typeof(DateTime),
            typeof(UC_DataWeekDay), new PropertyMetadata(DateTime.Now));


    public static readonly DependencyProperty IsNowProperty =
        DependencyProperty.Register(nameof(IsNow),
            typeof(bool), typeof(UC_DataWeekDay), new PropertyMetadata(false));

    /// <summary> 日 </summary>
    public string Day
    {
        get => (string)GetValue(DayProperty);
        set => SetValue(DayProperty, value);
    }

    public string DayWeek
    {
        get => (string)GetValue(DayWeekProperty);
        set => SetValue(DayWeekProperty, value);
    }

    /// <summary> 日 </summary>
    public DateTime Date
    {
        get => (DateTime)GetValue(DateProperty);
        set
        {
            // Day follows Date only through this setter; a binding, style or direct SetValue on
            // DateProperty changes Date without refreshing Day. In "MM/dd" the slash is replaced
            // by the current culture's date separator.
            SetValue(DateProperty, value);

            //重新赋值，否则无法触发Day的值更新到页面上
            Day = Date.ToString("MM/dd");
        }
    }

    public bool IsNow
    {
        get => (bool)GetValue(IsNowProperty);
        set => SetValue(IsNowProperty, value);
    }
}
