/*
 * Base model for one scheduled time entry: a time of day, a repeat rule with weekday and
 * day-of-month selections, a start and end date, and display strings built from them. Setting
 * RepeatType rebuilds RepeatWay from the current WeekSelect and MonthSelect. Setting StartDate or
 * EndDate rebuilds EffectDateStr from IsPermanent. The selections and IsPermanent therefore have
 * to be set before those properties for the strings to reflect them. Derived classes react to time
 * changes through OnSetTimeChanged.
 */
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;

namespace Brireria.UI.MonitorControl.Models
{
    public abstract class TimeSetModelBase : ViewModelBase
    {
        private bool _isChecked;
        public bool IsChecked
        {
            get => _isChecked;
            set => SetProperty(ref _isChecked, value, true);
        }
        private TimeSpan _setTime;
        public TimeSpan SetTime
        {
            get { return _setTime; }
            set
            {
                SetProperty(ref _setTime, value, true);
                // Runs after the field is stored, so the derived handler sees the new time; it
                // runs on every assignment, even when the value is unchanged.
                OnSetTimeChanged(value);
            }
        }
        private RepeatEnum _repeatType;
        public RepeatEnum RepeatType
        {
            get { return _repeatType; }
            set
            {
                SetProperty(ref _repeatType, value, true);// 设置_repeat属性
                // RepeatWay is rebuilt only here, so later edits to WeekSelect or MonthSelect do
                // not show in it until RepeatType is assigned again.
                SetRepeatStr();
            }
        }

        /// <summary>
        /// 重复描述
        /// </summary>
        private string _repeatWay;
        public string RepeatWay
        {
            get { return _repeatWay; }
            set
            {
                SetProperty(ref _repeatWay, value, true);
            }
        }

        /// <summary>
        /// 序号
        /// </summary>
        private int _index;
        public int Index
        {
            get => _index;
            set
            {
                SetProperty(ref _index, value, true);
            }
        }

        /// <summary>
        /// 周重复选择model
        /// </summary>
        private CommonDate.WeekSelect _weekSelect;
        public CommonDate.WeekSelect WeekSelect
        {
            get => _weekSelect;
            set
            {
                SetProperty(ref _weekSelect, value, true);
            }
        }

        /// <summary>
        /// 月重复选择model
        /// </summary>
        private CommonDate.MonthSelect _monthSelect;
        public CommonDate.MonthSelect MonthSelect
        {
            get => _monthSelect;
            set
            {
                SetProperty(ref _monthSelect, value, true);
            }
        }

        private string _startDate;
        public string StartDate
        {
            get { return _startDate; }
            set
            {
                SetProperty(ref _startDate, value, true);
                // Rebuilds the range text from the current StartDate, EndDate and IsPermanent.
                UpdateEffectDateStr();
            }
        }
        private string _endDate;
        public string EndDate
        {
            get
            {
                return _endDate;
            }
            set
            {
                SetProperty(ref _endDate, value, true);
                UpdateEffectDateStr();
            }
        }

        private bool isPermanent;
        public bool IsPermanent
        {
            get { return isPermanent; }
            set
            {
                // Changing IsPermanent alone does not rebuild EffectDateStr; the new flag shows
                // only on the next StartDate or EndDate assignment.
                SetProperty(ref isPermanent, value, true);
            }
        }
        /// <summary>
        /// 有效期（处理限定结束时间和永久时间的显示）
        /// </summary>
        private string _effectDate;
        public string EffectDateStr
        {
            get { return _effectDate; }
            set
            {
                SetProperty(ref _effectDate, value, true);
            }
        }

        public TimeSetModelBase()
        {
            // Both selections exist before any setter runs, because SetWeekStr and SetMonthStr
            // read them without null checks.
            WeekSelect = new();
            MonthSelect = new();
        }

        /// <summary>
        /// A permanent entry shows StartDate, a tilde and the localized forever-valid text in place
        /// of the end date; otherwise the result is StartDate～EndDate. A null date adds nothing to
        /// the concatenation, so its side of the tilde is empty.
        /// </summary>
        private void UpdateEffectDateStr()
        {
            if (IsPermanent)
            {
                EffectDateStr = StartDate + "～" + ResourceDictionaryManager.GetResource($"Control_ForeverValid");
            }
            else
            {
                EffectDateStr = StartDate + "～" + EndDate;
            }
        }

        /// <summary>
        /// Called from the SetTime setter on every assignment.
        /// </summary>
        protected abstract void OnSetTimeChanged(TimeSpan value);

        private void SetRepeatStr()
        {
            // The localized repeat label comes first. Weekly and monthly rules append a bracketed
            // list of the chosen days; no-repeat, daily and any other value use the label alone.
            string repeatType = DataConvert.RepeatConvert.GetRepeatStr(_repeatType);
            switch (_repeatType)
            {
                case RepeatEnum.NoRepeat:
                case RepeatEnum.RepeatEveryDay:
                    RepeatWay = repeatType;
                    break;
                case RepeatEnum.RepeatEveryWeek:
                    RepeatWay = repeatType + SetWeekStr();
                    break;
                case RepeatEnum.RepeatEveryMonth:
                    RepeatWay = repeatType + SetMonthStr();
                    break;
                default:
                    RepeatWay = repeatType;
                    break;
            }
        }

        /// <summary>
        /// Adds a localized name and a comma for each checked day from Monday to Sunday, trims the
        /// trailing comma, and wraps the result as an opening parenthesis, the localized week
        /// prefix, the names and a closing parenthesis. With no day checked it returns an empty
        /// string, so RepeatWay is the bare label.
        /// </summary>
        private string SetWeekStr()
        {
            string weekStr = "";
            weekStr += WeekSelect.IsCheckedMon ? ResourceDictionaryManager.GetResource("Control_Monday") + "," : "";
            weekStr += WeekSelect.IsCheckedTue ? ResourceDictionaryManager.GetResource("Control_Tuesday") + "," : "";
            weekStr += WeekSelect.IsCheckedWed ? ResourceDictionaryManager.GetResource("Control_Wednesday") + "," : "";
            weekStr += WeekSelect.IsCheckedThu ? ResourceDictionaryManager.GetResource("Control_Thursday") + "," : "";
            weekStr += WeekSelect.IsCheckedFri ? ResourceDictionaryManager.GetResource("Control_Friday") + "," : "";
            weekStr += WeekSelect.IsCheckedSat ? ResourceDictionaryManager.GetResource("Control_Saturday") + "," : "";
            weekStr += WeekSelect.IsCheckedSun ? ResourceDictionaryManager.GetResource("Control_Sunday") + "," : "";
            weekStr = weekStr.TrimEnd(',');
            return weekStr == string.Empty ? weekStr : "(" + ResourceDictionaryManager.GetResource("Control_Week") + weekStr + ")";
        }

        /// <summary>
        /// Lists the chosen days in ascending order, so days 1, 15 and 31 give (1,15,31) and days 1
        /// and 15 give (1,15). Day 31 carries no comma, and TrimEnd removes the comma left after
        /// any earlier last day. An empty selection returns an empty string.
        /// </summary>
        private string SetMonthStr()
        {
            string str = "";
            str += MonthSelect.IsNo1Selected ? "1," : "";
            str += MonthSelect.IsNo2Selected ? "2," : "";
            str += MonthSelect.IsNo3Selected ? "3," : "";
            str += MonthSelect.IsNo4Selected ? "4," : "";
            str += MonthSelect.IsNo5Selected ? "5," : "";
            str += MonthSelect.IsNo6Selected ? "6," : "";
            str += MonthSelect.IsNo7Selected ? "7," : "";
            str += MonthSelect.IsNo8Selected ? "8," : "";
            str += MonthSelect.IsNo9Selected ? "9," : "";
            str += MonthSelect.IsNo10Selected ? "10," : "";
            str += MonthSelect.IsNo11Selected ? "11," : "";
            str += MonthSelect.IsNo12Selected ? "12," : "";
            str += MonthSelect.IsNo13Selected ? "13," : "";
            str += MonthSelect.IsNo14Selected ? "14," : "";
            str += MonthSelect.IsNo15Selected ? "15," : "";
            str += MonthSelect.IsNo16Selected ? "16," : "";
            str += MonthSelect.IsNo17Selected ? "17," : "";
            str += MonthSelect.IsNo18Selected ? "18," : "";
            str += MonthSelect.IsNo19Selected ? "19," : "";
            str += MonthSelect.IsNo20Selected ? "20," : "";
            str += MonthSelect.IsNo21Selected ? "21," : "";
            str += MonthSelect.IsNo22Selected ? "22," : "";
            str += MonthSelect.IsNo23Selected ? "23," : "";
            str += MonthSelect.IsNo24Selected ? "24," : "";
            str += MonthSelect.IsNo25Selected ? "25," : "";
            str += MonthSelect.IsNo26Selected ? "26," : "";
            str += MonthSelect.IsNo27Selected ? "27," : "";
            str += MonthSelect.IsNo28Selected ? "28," : "";
            str += MonthSelect.IsNo29Selected ? "29," : "";
            str += MonthSelect.IsNo30Selected ? "30," : "";
            str += MonthSelect.IsNo31Selected ? "31" : "";
            str = str.TrimEnd(',');
            return str == string.Empty ? str : "(" + str + ")";
        }
    }
}
