/*
 * Models one power timing rule: start and end times, command, target power, repeat mode with its
 * week or month selection, and validity dates. Setting BeginTime or EndTime also writes that time
 * as text into StartTime or CloseTime. Setting RepeatType rebuilds the RepeatWay label from
 * RepeatConvert plus the checked weekdays or month days. The label is computed only when
 * RepeatType is set, so the selection must be filled in before RepeatType is assigned for it to
 * appear.
 */
using Brireria.UI.MonitorControl.DataConvert;
using Brireria.Base.Uitls.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brireria.UI.MonitorControl.Models
{
    public class PowerTimingPolicyModel : ViewModelBase, ICloneable
    {
        /// <summary>
        /// Both selections exist from the start, because SetWeekStr, SetMonthStr and Clone read
        /// them without null checks.
        /// </summary>
        public PowerTimingPolicyModel()
        {
            this.WeekSelect = new CommonDate.WeekSelect();
            this.MonthSelect = new CommonDate.MonthSelect();
        }

        /// <summary>
        /// Initializer order matters. BeginTime and EndTime come after StartTime and CloseTime, so
        /// the copy's text forms are rebuilt from the TimeSpans. RepeatWay comes after RepeatType,
        /// so the copied label replaces the one SetRepeatStr computed from the still-empty
        /// selections. The selections are cloned last, so edits to the copy's days do not reach
        /// this instance.
        /// </summary>
        public object Clone()
        {
            return new PowerTimingPolicyModel()
            {
                Index = this.Index,
                IsChecked = this.IsChecked,
                StartTime = this.StartTime,
                BeginTime = this.BeginTime,
                IsEnableBeginTime = this.IsEnableBeginTime,
                CloseTime = this.CloseTime,
                EndTime = this.EndTime,
                IsEnableEndTime = this.IsEnableEndTime,
                CommandTypeIndex = this.CommandTypeIndex,
                ShowIcon = this.ShowIcon,
                PowerName = this.PowerName,
                PowerType = this.PowerType,
                RepeatType = this.RepeatType,
                RepeatWay = this.RepeatWay,
                IsUsed = this.IsUsed,
                Flag = this.Flag,
                EffectDate = this.EffectDate,

                StartDate = this.StartDate,
                EndDate = this.EndDate,
                IsPermanent = this.IsPermanent,
                WeekSelect = (CommonDate.WeekSelect)this.WeekSelect.Clone(),
                MonthSelect = (CommonDate.MonthSelect)this.MonthSelect.Clone(),
            };
        }
        private int _index;

        public int Index { get => _index; set => SetProperty(ref _index, value); }

        private bool _isChecked;

        public bool IsChecked { get => _isChecked; set => SetProperty(ref _isChecked, value); }

        private string _startTime;

        public string StartTime { get => _startTime; set => SetProperty(ref _startTime, value); }

        private TimeSpan _begin;

        public TimeSpan BeginTime
        {
            get => _begin;
            set
            {
                SetProperty(ref _begin, value);
                // TimeSpan.ToString uses the constant format, so 7 h 5 min gives "07:05:00" and 1
                // day 2 h gives "1.02:00:00".
                this.StartTime = value.ToString();
            }
        }

        private bool _isEnableBeginTime = false;

        public bool IsEnableBeginTime { get => _isEnableBeginTime; set => SetProperty(ref _isEnableBeginTime, value); }

        private string _closeTime;

        public string CloseTime { get => _closeTime; set => SetProperty(ref _closeTime, value); }

        private TimeSpan _end;

        public TimeSpan EndTime
        {
            get => _end;
            set
            {
                SetProperty(ref _end, value);
                // Same conversion for the end time, keeping CloseTime in step with EndTime.
                this.CloseTime = value.ToString();
            }
        }
        private bool _isEnableEndTime = false;

        public bool IsEnableEndTime { get => _isEnableEndTime; set => SetProperty(ref _isEnableEndTime, value); }

        private int _commandTypeIndex;
        public int CommandTypeIndex { get => _commandTypeIndex; set => SetProperty(ref _commandTypeIndex, value); }

        private bool _showIcon;
        public bool ShowIcon { get => _showIcon; set => SetProperty(ref _showIcon, value); }

        private string _powerName;

        public string PowerName { get => _powerName; set => SetProperty(ref _powerName, value); }

        private int _powerType;

        public int PowerType { get => _powerType; set => SetProperty(ref _powerType, value); }

        private RepeatEnum _repeatType;

        public RepeatEnum RepeatType
        {
            get => _repeatType;
            set
            {
                SetProperty(ref _repeatType, value);
                // Runs after the field is set, because SetRepeatStr reads _repeatType. Later
                // changes to WeekSelect or MonthSelect do not refresh RepeatWay by themselves.
                this.SetRepeatStr();
            }
        }

        private string _repeatWay;
        public string RepeatWay { get => _repeatWay; set => SetProperty(ref _repeatWay, value); }
        private bool _isUsed;
        public bool IsUsed { get => _isUsed; set => SetProperty(ref _isUsed, value); }

        private string _flag;

        public string Flag { get => _flag; set => SetProperty(ref _flag, value); }

        private string _effectDate;
        public string EffectDate { get => _effectDate; set => SetProperty(ref _effectDate, value); }

        private string _startDate;
        public string StartDate { get => _startDate; set => SetProperty(ref _startDate, value); }
        private string _endDate;
        public string EndDate { get => _endDate; set => SetProperty(ref _endDate, value); }

        private bool isPermanent;
        public bool IsPermanent { get => isPermanent; set => SetProperty(ref isPermanent, value); }

        #region Week和Month设置结果预留变量
        private CommonDate.WeekSelect _weekSelect;
        public CommonDate.WeekSelect WeekSelect { get => _weekSelect; set => SetProperty(ref _weekSelect, value); }

        private CommonDate.MonthSelect _monthSelect;
        public CommonDate.MonthSelect MonthSelect { get => _monthSelect; set => SetProperty(ref _monthSelect, value); }
        #endregion


        private void SetRepeatStr()
        {
            // The base text comes from RepeatConvert. Weekly and monthly modes append the selected
            // days; every other mode uses the base text alone.
            string str = RepeatConvert.GetRepeatStr(this._repeatType);

            switch (this._repeatType)
            {
                //不重复、每天
                case RepeatEnum.NoRepeat:
                case RepeatEnum.RepeatEveryDay:
                    this.RepeatWay = str;
                    break;
                //每周
                case RepeatEnum.RepeatEveryWeek:
                    // With Monday and Friday checked, this gives the base text followed by an
                    // opening parenthesis, the week label, the Monday and Friday labels joined by
                    // a comma, and a closing parenthesis.
                    this.RepeatWay = str + this.SetWeekStr();
                    break;
                //每月
                case RepeatEnum.RepeatEveryMonth:
                    this.RepeatWay = str + this.SetMonthStr();
                    break;
                default:
                    this.RepeatWay = str;
                    break;
            }
        }

        private string SetWeekStr()
        {
            string str = "";

            str += this._weekSelect.IsCheckedMon ? Base.Utils.Helper.ResourceDictionaryManager.GetResource("Control_Monday") + "," : "";
            str += this._weekSelect.IsCheckedTue ? Base.Utils.Helper.ResourceDictionaryManager.GetResource("Control_Tuesday") + "," : "";
            str += this._weekSelect.IsCheckedWed ? Base.Utils.Helper.ResourceDictionaryManager.GetResource("Control_Wednesday") + "," : "";
            str += this._weekSelect.IsCheckedThu ? Base.Utils.Helper.ResourceDictionaryManager.GetResource("Control_Thursday") + "," : "";
            str += this._weekSelect.IsCheckedFri ? Base.Utils.Helper.ResourceDictionaryManager.GetResource("Control_Friday") + "," : "";
            str += this._weekSelect.IsCheckedSat ? Base.Utils.Helper.ResourceDictionaryManager.GetResource("Control_Saturday") + "," : "";
            str += this._weekSelect.IsCheckedSun ? Base.Utils.Helper.ResourceDictionaryManager.GetResource("Control_Sunday") + "," : "";

            // Removes the comma left after the last checked day. With nothing checked the result
            // is empty and no parentheses are added.
            str = str.TrimEnd(',');

            if (str == string.Empty)
            {
                return str;
            }
            else
            {
                // Unlike the month text, the week text is prefixed with the week label, with no
                // separator before the first day.
                return "(" + Base.Utils.Helper.ResourceDictionaryManager.GetResource("Control_Week") + str + ")";
            }
        }

        private string SetMonthStr()
        {
            var monthdayNumStrs = new List<string>();
            var props = this._monthSelect.GetType();
            // Looks up the boolean properties IsNo1Selected to IsNo31Selected by reflection. A
            // missing property or a null value is skipped, and a non-bool value would make the
            // cast throw. Days 1, 15 and 31 selected give "(1,15,31)"; none selected gives an
            // empty string.
            for (int i = 1; i <= 31; i++)
            {
                var field = props.GetProperty($"IsNo{i}Selected");
                var value = field?.GetValue(this._monthSelect);
                if (field != null && value != null && (bool)value)
                {
                    monthdayNumStrs.Add(i.ToString());
                }
            }

            string monthDayStr = "";
            if (monthdayNumStrs.Any())
            {
                monthDayStr = "(" + string.Join(",", monthdayNumStrs) + ")";
            }
            return monthDayStr;
        }
    }
}
