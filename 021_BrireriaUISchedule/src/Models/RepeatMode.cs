/*
 * Holds the repeat settings of a schedule entry as a bindable view model: the repeat type, start
 * and end dates, start and end times as seconds of the day, an all-day flag, and the chosen
 * weekdays or month days. The property setters keep the start before the end by rolling values
 * back, and they report most edits through CallbackAction. RepeatModeExpand moves these settings
 * to and from a Schedule2Playlist. Init parses the stored cron and time strings through the
 * field-only Set methods. ConvertTo writes a seven-field cron built from the repeat type, plus
 * combined start and end date-times. A null end date is stored as a fixed far-future sentinel date
 * and read back as null.
 */
using System;
using System.Windows.Input;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;
using Config;
using System.Collections.Generic;
using System.Linq;

namespace Brireria.UI.Schedule.Models
{
    /// <summary>
    /// Selection lists, date checks and callbacks all live on one instance, and hosts hook
    /// CallbackAction to react to edits.
    /// </summary>
    public class RepeatMode : ViewModelBase
    {
        public RepeatMode()
        {
            _repeatTypeList = new List<string>();
            _originalStartDateTime = DateTime.Now;
            _startDate = DateTime.Now;
            // Week item values are DayOfWeek plus one, so Sunday is 1 and Saturday is 7, which is
            // the numbering the cron day-of-week field uses here. Each item's list index equals
            // its value minus one.
            _weekSelections = new List<SelectableItem>
            {
                new SelectableItem { Name = ResourceDictionaryManager.GetResource("Control_Sunday"), Value = (int)DayOfWeek.Sunday + 1 },
                new SelectableItem { Name = ResourceDictionaryManager.GetResource("Control_Monday"), Value = (int)DayOfWeek.Monday + 1 },
                new SelectableItem { Name = ResourceDictionaryManager.GetResource("Control_Tuesday"), Value = (int)DayOfWeek.Tuesday + 1 },
                new SelectableItem { Name = ResourceDictionaryManager.GetResource("Control_Wednesday"), Value = (int)DayOfWeek.Wednesday + 1 },
                new SelectableItem { Name = ResourceDictionaryManager.GetResource("Control_Thursday"), Value = (int)DayOfWeek.Thursday + 1 },
                new SelectableItem { Name = ResourceDictionaryManager.GetResource("Control_Friday"), Value = (int)DayOfWeek.Friday + 1 },
                new SelectableItem { Name = ResourceDictionaryManager.GetResource("Control_Saturday"), Value = (int)DayOfWeek.Saturday + 1 }
            };

            // Day items 1 to 31 sit at index day minus one, which SetCurrentDay and ParseMonthDays
            // rely on.
            _daySelections = Enumerable.Range(1, 31).Select(i => new SelectableItem { Name = i.ToString(), Value = i }).ToList();

            // Added in the same order as the RepeatType members, because RepeatTypeIndex serves
            // both as the list index and as the enum value.
            RepeatTypeList.Add(ResourceDictionaryManager.GetResource("Control_NoRepeat"));
            RepeatTypeList.Add(ResourceDictionaryManager.GetResource("Control_EveryDay"));
            RepeatTypeList.Add(ResourceDictionaryManager.GetResource("Control_EveryWeek"));
            RepeatTypeList.Add(ResourceDictionaryManager.GetResource("Control_EveryMonth"));
            // Toggling any weekday or month-day item fires CallbackAction through
            // OnSelectableItemIsSelectedChanged.
            foreach (var item in WeekSelections)
            {
                item.IsSelectedChanged += OnSelectableItemIsSelectedChanged;
            }

            foreach (var item in DaySelections)
            {
                item.IsSelectedChanged += OnSelectableItemIsSelectedChanged;
            }

            // Removing before adding keeps this instance's handler from being attached twice.
            CommonAppConfig.AppLanguageChanged -= LangChanged;
            CommonAppConfig.AppLanguageChanged += LangChanged;
        }
        /// <summary>
        /// Re-reads the localized weekday names by mapping each item's value back to its resource
        /// key; only the week items are renamed.
        /// </summary>
        public void LangChanged(object? sender, LanguageType e)
        {
            foreach (var item in WeekSelections)
            {
                switch (item.Value)
                {
                    case (int)DayOfWeek.Sunday + 1:
                        item.Name = ResourceDictionaryManager.GetResource("Control_Sunday");
                        break;
                    case (int)DayOfWeek.Monday + 1:
                        item.Name = ResourceDictionaryManager.GetResource("Control_Monday");
                        break;
                    case (int)DayOfWeek.Tuesday + 1:
                        item.Name = ResourceDictionaryManager.GetResource("Control_Tuesday");
                        break;
                    case (int)DayOfWeek.Wednesday + 1:
                        item.Name = ResourceDictionaryManager.GetResource("Control_Wednesday");
                        break;
                    case (int)DayOfWeek.Thursday + 1:
                        item.Name = ResourceDictionaryManager.GetResource("Control_Thursday");
                        break;
                    case (int)DayOfWeek.Friday + 1:
                        item.Name = ResourceDictionaryManager.GetResource("Control_Friday");
                        break;
                    case (int)DayOfWeek.Saturday + 1:
                        item.Name = ResourceDictionaryManager.GetResource("Control_Saturday");
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Called with this instance after most edits to dates, times, repeat type, the all-day
        /// flag or the selections.
        /// </summary>
        public Action<RepeatMode>? CallbackAction { get; set; }

        /// <summary>
        /// Raised only from the RepeatTypeIndex setter, after CallbackAction.
        /// </summary>
        public Action<RepeatMode>? CallbackCheckValidAction { get; set; }

        private void OnSelectableItemIsSelectedChanged(SelectableItem item)
        {
            CallbackAction?.Invoke(this);
        }

        #region 重复类型
        public enum RepeatType
        {
            None,
            Dayly,
            Weekly,
            Monthly
        }
        #endregion
        /// <summary>
        /// Index into RepeatTypeList, also read as a RepeatType value.
        /// </summary>
        private int _repeatType;
        /// <summary>
        /// Sets the type without notification, callbacks or end-date adjustment, for loading from a
        /// stored schedule.
        /// </summary>
        public void SetRepeatTypeIndex(RepeatType value)
        {
            _repeatType = (int)value;
        }

        public int RepeatTypeIndex
        {
            get
            {
                return _repeatType;
            }
            set
            {
                var oldValue= _repeatType;
                // On a real change, leaving None clears the end date so the repeat is open-ended,
                // and switching to None pins the end date to the start date. Both writes go
                // straight to the field, so no EndDate notification or rollback runs.
                if(SetProperty(ref _repeatType, value))
                {
                    if(value!= oldValue)
                    {
                        if (oldValue== (int)RepeatType.None)
                        {
                            _endDate = null;
                        }
                        else if(value== (int)RepeatType.None)
                        {
                            _endDate = StartDate;
                        }                        
                    }
                    CallbackAction?.Invoke(this);
                    CallbackCheckValidAction?.Invoke(this);
                }
            }
        }

        private List<string> _repeatTypeList;
        public List<string> RepeatTypeList
        {
            get { return _repeatTypeList; }
            set { SetProperty(ref _repeatTypeList, value); }
        }

        /// <summary>
        /// Field-only setters like this one skip the rollback checks and callbacks, so stored
        /// values can be loaded in any order.
        /// </summary>
        public void SetStartDate(DateTime value)
        {
            _startDate = value;
        }

        /// <summary>
        /// Previous start date, kept for the rollback when a new start falls after the end date.
        /// </summary>
        private DateTime _originalStartDateTime;
        private DateTime _startDate;
        public DateTime StartDate
        {
            get
            {
                return _startDate;
            }
            set
            {
                // Only a real change records the prior value, so setting the same date again keeps
                // the older rollback target.
                if (_startDate != value)
                {
                    _originalStartDateTime = _startDate;
                }
                SetProperty(ref _startDate, value);
                // With no repeat, the end date follows the start date through the EndDate setter,
                // which notifies and calls back again.
                if (RepeatTypeIndex == (int)RepeatType.None)
                {
                    EndDate = StartDate;
                }
                else
                {
                    //开始时间不能大于结束时间
                    if (_endDate != null && _startDate > _endDate)
                    {
                        // The rollback writes the field after SetProperty has already notified, so
                        // the change is notified again for a bound view.
                        _startDate = _originalStartDateTime;
                        RaisePropertyChanged(nameof(StartDate));
                    }
                    else if (EndDate < StartDate)
                    {
                        EndDate = _startDate;
                    }
                }
                CallbackAction?.Invoke(this);
            }
        }

        /// <summary>
        /// Writes the field without notification; EndDateRaisePropertyChanged can notify
        /// afterwards.
        /// </summary>
        public void SetEndDate(DateTime? value)
        {
            _endDate = value;
        }


        public void EndDateRaisePropertyChanged()
        {
            RaisePropertyChanged(nameof(EndDate));
        }

        private DateTime? _originalEndDateTime;
        private DateTime? _endDate;
        public DateTime? EndDate
        {
            get
            {
                return _endDate;
            }
            set
            {
                if (_endDate != value)
                {
                    _originalEndDateTime = _endDate;
                }
                _endDate = value;

                // The end is compared with the start's midnight, so an end on the same calendar
                // day at any time is kept. An end before that midnight is replaced by the previous
                // value, which may be null.
                if (_endDate != null)
                {
                    if (_startDate.Date > _endDate)
                    {
                        _endDate = _originalEndDateTime;
                    }
                }

                // Notifies and calls back on every assignment, even when the value did not change
                // or was rolled back.
                RaisePropertyChanged(nameof(EndDate));
                CallbackAction?.Invoke(this);
            }
        }

        /// <summary>
        /// Seeds the saved times that LostFocusCommand reverts to; call it after setting the
        /// initial times.
        /// </summary>
        public void InitOldTime(long startTime, long endTime)
        {
            _oldStartTime = startTime;
            _oldEndTime = endTime;
        }

        private long _oldStartTime = 0;
        public void SetStartTime(long value)
        {
            _startTime = value;
        }
        private long _startTime;
        /// <summary>
        /// Seconds since midnight, as built from TimeOfDay.TotalSeconds.
        /// </summary>
        public long StartTime
        {
            get
            {
                return _startTime;
            }
            set
            {
                // The old value is saved only while the pair is valid before the change, and
                // CallbackAction runs only when the pair is valid after it. An out-of-order time
                // is therefore held silently until focus leaves.
                if (StartTime < EndTime)
                {
                    _oldStartTime = StartTime;
                }
                SetProperty(ref _startTime, value);
                if (StartTime < EndTime)
                {
                    CallbackAction?.Invoke(this);
                }
            }
        }

        public void SetEndTime(long value)
        {
            _endTime = value;
        }

        private long _oldEndTime;
        private long _endTime;
        /// <summary>
        /// Follows the same save-and-notify rule as StartTime.
        /// </summary>
        public long EndTime
        {
            get
            {
                return _endTime;
            }
            set
            {
                if (StartTime < EndTime)
                {
                    _oldEndTime = EndTime;
                }
                SetProperty(ref _endTime, value);
                if (StartTime < EndTime)
                {
                    CallbackAction?.Invoke(this);
                }
            }
        }

        /// <summary>
        /// 失去焦点
        /// </summary>
        public ICommand LostFocusCommand => new DelegateCommand<object>((result) =>
        {
            // Example: start 3600, end 7200, and start is edited to 9000. The setter saved 3600 as
            // old. Here 9000 > 7200 and start differs from 3600, so start returns to 3600. Start
            // is checked before end, so only one side is reverted.
            if (_startTime > _endTime)
            {
                if (StartTime != _oldStartTime)
                {
                    StartTime = _oldStartTime;
                }
                else if (EndTime != _oldEndTime)
                {
                    EndTime = _oldEndTime;
                }
            }

            // Whatever the outcome, the current pair becomes the new revert point.
            _oldStartTime = _startTime;
            _oldEndTime = _endTime;
        }, (arg) => true);

        private bool _isCheckedAllday = false;

        public bool IsCheckedAllday
        {
            get
            {
                return _isCheckedAllday;
            }
            set
            {
                if (SetProperty(ref _isCheckedAllday, value))
                {
                    IsCheckedAlldayDataChanged(_isCheckedAllday);

                    CallbackAction?.Invoke(this);
                }
            }
        }

        /// <summary>
        /// Turning all-day on sets start to 0 and end to 86399 seconds (23:59:59) through the
        /// setters, so each may call back. Turning it off leaves the times as they are.
        /// </summary>
        private void IsCheckedAlldayDataChanged(bool isCheckedAllday)
        {
            if (isCheckedAllday)
            {
                StartTime = 0;

                TimeSpan storedTime = new TimeSpan(23, 59, 59);
                EndTime = (long)storedTime.TotalSeconds;
            }
        }

        private List<SelectableItem> _weekSelections;
        private List<SelectableItem> _daySelections;

        public List<SelectableItem> WeekSelections
        {
            get { return _weekSelections; }
            set { SetProperty(ref _weekSelections, value); }
        }

        public List<SelectableItem> DaySelections
        {
            get { return _daySelections; }
            set { SetProperty(ref _daySelections, value); }
        }
        /// <summary>
        /// Called before building a weekly cron; if nothing is selected, today's weekday is
        /// selected so the generated weekday list is not empty.
        /// </summary>
        public void VaildWeekDay()
        {
            if (!IsWeekSelect())
            {
                SetCurrentWeekDay(DateTime.Now.DayOfWeek);
            }
        }
        /// <summary>
        /// The month-day counterpart, selecting today's day of the month when none is chosen.
        /// </summary>
        public void VaildMonthDay()
        {
            if (!IsMonthSelect())
            {
                SetCurrentDay(DateTime.Now.Day);
            }
        }
        private bool IsWeekSelect()
        {
            return WeekSelections.Any(x => x.IsSelected);
        }
        private bool IsMonthSelect()
        {
            return DaySelections.Any(x => x.IsSelected);
        }
        /// <summary>
        /// The modulo keeps the index in 0..6. For example, Wednesday is 3, which selects the item
        /// with value 4. Setting IsSelected also fires CallbackAction.
        /// </summary>
        public void SetCurrentWeekDay(DayOfWeek dayOfWeek)
        {
            int dayOfWeekIndex = (int)dayOfWeek % 7;
            if (dayOfWeekIndex >= 0 && dayOfWeekIndex < 7)
            {
                WeekSelections[dayOfWeekIndex].IsSelected = true;
                RaisePropertyChanged(nameof(WeekSelections));
            }
        }
        /// <summary>
        /// Day 31 maps to index 30, and days outside 1 to 31 are ignored.
        /// </summary>
        private void SetCurrentDay(int day)
        {
            if (day >= 1 && day <= 31)
            {
                DaySelections[day - 1].IsSelected = true;
                RaisePropertyChanged(nameof(DaySelections));
            }
        }
    }
    /// <summary>
    /// Converts between RepeatMode and the stored constraint fields of a Schedule2Playlist, using
    /// seven-field cron strings ordered as seconds, minutes, hours, day of month, month, day of
    /// week, year.
    /// </summary>
    public static class RepeatModeExpand
    {
        /// <summary>
        /// Building the cron can select today's weekday or month day when none is chosen, so
        /// ConvertTo may change the selections.
        /// </summary>
        public static void ConvertTo(this RepeatMode repeatMode, Schedule2Playlist schedule)
        {
            schedule.ConstraintCron = GenerateCronFromRepeatMode(repeatMode);
            schedule.ConstraintStartTime = DateTimeHelper.GetDateTime(DateTimeHelper.GetFullDateTime(repeatMode.StartDate, repeatMode.StartTime));
            // A missing end date is written as the sentinel date plus EndTime; Init recognizes it
            // by its date part only.
            if (repeatMode.EndDate == null)
            {
                DateTime endTime = DateTimeHelper.GetFullDateTime(DateTimeHelper.GetTimeFromString("4012-01-01T00:00:00Z+08:00"), repeatMode.EndTime);
                schedule.ConstraintEndTime = DateTimeHelper.GetDateTime(endTime);
            }
            else
            {
                schedule.ConstraintEndTime = DateTimeHelper.GetDateTime(DateTimeHelper.GetFullDateTime((DateTime)repeatMode.EndDate, repeatMode.EndTime));
            }
            schedule.ConstraintIsCheckAllDay = repeatMode.IsCheckedAllday;
        }
        /// <summary>
        /// Loads through the Set methods so setter checks and callbacks stay quiet. Only
        /// IsCheckedAllday goes through its setter, last, and when it switches to true it
        /// overwrites both times and calls back.
        /// </summary>
        public static void Init(this RepeatMode repeatMode, Schedule2Playlist schedule)
        {
            ParseCronToRepeatMode(schedule.ConstraintCron, repeatMode);
            repeatMode.SetStartDate(DateTimeHelper.GetTimeFromString(schedule.ConstraintStartTime)); //设置startDay是为了兼容mode.Type=None时的页面展示效果
            // Only the date part is compared with the sentinel, so any time of day on that date
            // means no end date.
            if (DateTimeHelper.GetTimeFromString(schedule.ConstraintEndTime).Date == DateTimeHelper.GetTimeFromString("4012-01-01T00:00:00Z+08:00").Date)
            {
                repeatMode.SetEndDate(null);

            }
            else
            {
                repeatMode.SetEndDate(DateTimeHelper.GetTimeFromString(schedule.ConstraintEndTime));
            }
            // Start and end times of day come from the stored date-times, so StartDate must be set
            // before this line.
            repeatMode.SetStartTime((long)repeatMode.StartDate.TimeOfDay.TotalSeconds);
            if (repeatMode.EndDate == null)
            {
                // With no end date, the time of day is still taken from the stored sentinel value.
                repeatMode.SetEndTime((long)DateTimeHelper.GetTimeFromString(schedule.ConstraintEndTime).TimeOfDay.TotalSeconds);
            }
            else
            {
                repeatMode.SetEndTime((long)repeatMode.EndDate.Value.TimeOfDay.TotalSeconds);
            }

            repeatMode.IsCheckedAllday = schedule.ConstraintIsCheckAllDay;
        }
        /// <summary>
        /// 解析 Cron 表达式并更新 RepeatMode
        /// </summary>
        /// <param name="cron"></param>
        /// <param name="repeatMode"></param>
        private static void ParseCronToRepeatMode(string cron, RepeatMode repeatMode)
        {
            // An empty cron means a one-off run. A cron without exactly seven space-separated
            // fields returns without changing the type or the selections.
            if (string.IsNullOrEmpty(cron))
            {
                repeatMode.SetRepeatTypeIndex(RepeatMode.RepeatType.None);
                return;
            }
            var cronParts = cron.Split(' ');
            if (cronParts.Length != 7)
            {
                return; // 不是一个有效的 Cron 表达式
            }

            // Only day of month, month and day of week decide the type; seconds, minutes, hours
            // and year are ignored. The checks run in order: all three '*' is daily; a weekday
            // list with '*' or '?' as day of month is weekly; a month-day list with '*' or '?' as
            // weekday is monthly. A one-off cron has a fixed month and falls to None.
            string dayOfMonth = cronParts[3];
            string month = cronParts[4];
            string dayOfWeek = cronParts[5];
            string year = cronParts[6];

            // 判断是每天执行的模式
            if (dayOfMonth == "*" && month == "*" && dayOfWeek == "*")
            {
                repeatMode.SetRepeatTypeIndex(RepeatMode.RepeatType.Dayly);
            }
            // 判断是每周执行的模式
            else if ((dayOfMonth == "*" || dayOfMonth == "?") && month == "*" && dayOfWeek != "*")
            {
                repeatMode.SetRepeatTypeIndex(RepeatMode.RepeatType.Weekly);
                ParseWeekDays(dayOfWeek, repeatMode);
            }
            // 判断是每月执行的模式
            else if (dayOfMonth != "*" && month == "*" && (dayOfWeek == "*" || dayOfWeek == "?"))
            {
                repeatMode.SetRepeatTypeIndex(RepeatMode.RepeatType.Monthly);
                ParseMonthDays(dayOfMonth, repeatMode);
            }
            else
            {
                repeatMode.SetRepeatTypeIndex(RepeatMode.RepeatType.None);
            }
        }

        /// <summary>
        /// 解析周期字段并设置每周选中的天
        /// </summary>
        /// <param name="dayOfWeek"></param>
        /// <param name="repeatMode"></param>
        private static void ParseWeekDays(string dayOfWeek, RepeatMode repeatMode)
        {
            // Only plain numbers 1 to 7 in a comma list are applied, so '2,6' selects Monday and
            // Friday; names, ranges and other values are skipped. Existing selections are never
            // cleared here.
            var days = dayOfWeek.Split(',');
            foreach (var day in days)
            {
                if (int.TryParse(day, out int result))
                {
                    if (result >= 1 && result <= 7)
                    {
                        int dayIndex = result - 1;
                        repeatMode.WeekSelections[dayIndex].IsSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// 解析月份字段并设置每月选中的天
        /// </summary>
        /// <param name="dayOfMonth"></param>
        /// <param name="repeatMode"></param>
        private static void ParseMonthDays(string dayOfMonth, RepeatMode repeatMode)
        {
            // Applies the same rule to month days 1 to 31, so '1,15' selects days 1 and 15.
            var days = dayOfMonth.Split(',');
            foreach (var day in days)
            {
                if (int.TryParse(day, out int result))
                {
                    if (result >= 1 && result <= 31)
                    {
                        repeatMode.DaySelections[result - 1].IsSelected = true;
                    }
                }
            }
        }
        /// <summary>
        /// 生成单次执行播放（）的 Cron 表达式
        /// </summary>
        public static string GenerateSingleExecutionCron(DateTime startDate)
        {
            // Uses '?' for day of week because a specific day of month is given. For example,
            // 14:30:05 on day 9 of month 3 gives '5 30 14 9 3 ?' followed by the year.
            string cron = $"{startDate.Second} {startDate.Minute} {startDate.Hour} {startDate.Day} {startDate.Month} ? {startDate.Year}";
            return cron;
        }

        /// <summary>
        /// 将 repeatMode 转换为 Cron 表达式
        /// </summary>
        /// <param name="repeatMode"></param>
        public static string GenerateCronFromRepeatMode(RepeatMode repeatMode)
        {
            // Repeating crons fire at 00:00:00, and the time window comes from the constraint
            // start and end times written beside them.
            switch (repeatMode.RepeatTypeIndex)
            {
                case (int)RepeatMode.RepeatType.None:
                    return GenerateSingleExecutionCron(DateTimeHelper.GetFullDateTime(repeatMode.StartDate, repeatMode.StartTime));

                case (int)RepeatMode.RepeatType.Dayly:
                    return $"0 0 0 * * * *";
                case (int)RepeatMode.RepeatType.Weekly:

                    // Selecting Monday and Friday gives values 2 and 6 and the cron '0 0 0 ? * 2,6
                    // *'.
                    repeatMode.VaildWeekDay();
                    var selectedWeekDays = repeatMode.WeekSelections.Where(item => item.IsSelected).Select(item => item.Value.ToString());
                    if (!selectedWeekDays.Any()) { return $"0 0 0 * * 1 *"; }
                    return $"0 0 0 ? * {string.Join(",", selectedWeekDays)} *";
                case (int)RepeatMode.RepeatType.Monthly:

                    // Selecting days 1 and 15 gives '0 0 0 1,15 * ? *'.
                    repeatMode.VaildMonthDay();
                    var selectedMonthDays = repeatMode.DaySelections.Where(item => item.IsSelected).Select(item => item.Value.ToString());
                    if (!selectedMonthDays.Any()) { return $"0 0 0 1 * ? *"; }
                    return $"0 0 0 {string.Join(",", selectedMonthDays)} * ? *";
                // An index outside the enum produces an empty cron.
                default:
                    return "";
            }
        }
    }
}
