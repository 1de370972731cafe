/*
 * Holds the settings of a repeat schedule for binding: a repeat type list and selected index, an
 * effective start and optional end date, an execution time, seven weekday flags and thirty-one
 * day-of-month flags. Every property setter other than CallbackAction and StatusCode raises its
 * change notification and then calls CallbackAction with this instance, so the owner can react to
 * each edit. The start and end setters reject an edit that would put a non-null end before the
 * start, restoring the previous value. While RepeatTypeIndex is 0, a start change also moves the
 * end onto the start. VaildWeekDay and VaildMonthDay make sure at least one flag in their group is
 * set by selecting today when none is.
 */
using Brireria.Base.Uitls.Models;
using System;
using System.Collections.Generic;

namespace Brireria.UI.MonitorControl.Models
{
    public class RepeatMode : ViewModelBase
    {
        /// <summary>
        /// Called with this instance at the end of each notifying setter. While it is null, the ?.
        /// calls do nothing. Because the start setter may assign EffectiveEndDateTime through its
        /// own setter, a single start edit can call it twice.
        /// </summary>
        public Action<RepeatMode> CallbackAction { get; set; }

        /// <summary>
        /// Plain auto-property, so assigning it raises no notification and makes no callback.
        /// </summary>
        public int StatusCode { get; set; }

        /// <summary>
        /// Replacing the list through RepeatType notifies and calls back, but adding to or removing
        /// from it in place does neither.
        /// </summary>
        private List<string> _repeatType = new List<string>();

        /// <summary>
        /// Starts at 0, which the start-date setter treats as the case where the end must follow
        /// the start.
        /// </summary>
        private int _repeatTypeIndex = 0;

        public int RepeatTypeIndex
        {
            get { return _repeatTypeIndex; }
            set
            {
                // Changing the index does not by itself realign the end date. The index-0 rule is
                // applied only when EffectiveStartDateTime is next assigned.
                _repeatTypeIndex = value;
                this.RaisePropertyChanged(nameof(RepeatTypeIndex));

                CallbackAction?.Invoke(this);
            }
        }

        public List<string> RepeatType
        {
            get { return _repeatType; }
            set
            {
                _repeatType = value;
                this.RaisePropertyChanged(nameof(RepeatType));

                CallbackAction?.Invoke(this);
            }
        }


        #region 有效开始日期

        /// <summary>
        /// Both fields are set at construction time. _originalStartDateTime holds the start as it
        /// was before the last real change, and a rejected start falls back to it.
        /// </summary>
        private DateTime _originalStartDateTime = DateTime.Now;
        private DateTime _effectiveStartDateTime = DateTime.Now;

        public DateTime EffectiveStartDateTime
        {
            get { return _effectiveStartDateTime; }
            set
            {
                // The previous start is remembered only when the value actually changes, so
                // re-assigning the same start keeps the earlier fallback. Example with index 1,
                // start the 10th and end the 15th: assigning the 20th records the 10th, stores the
                // 20th, then finds it after the 15th and restores the 10th.
                if (_effectiveStartDateTime != value)
                {
                    _originalStartDateTime = _effectiveStartDateTime;
                }

                _effectiveStartDateTime = value;
                this.RaisePropertyChanged(nameof(EffectiveStartDateTime));

                // For index 0, the end is assigned through its own setter, so that setter's check,
                // notification and callback also run. Since start equals end, the check passes and
                // both dates end up the same.
                if (_repeatTypeIndex == 0)
                {
                    EffectiveEndDateTime = _effectiveStartDateTime;//同日期无重复时，要求结束日期与开始日期相同且不可设置结束日期
                }
                else
                {
                    // A start later than the end is rolled back to the previous start, and the
                    // restored value is announced again so bound controls show it.
                    if (_effectiveEndDateTime != null && _effectiveStartDateTime > _effectiveEndDateTime)
                    {
                        _effectiveStartDateTime = _originalStartDateTime;
                        this.RaisePropertyChanged(nameof(EffectiveStartDateTime));
                    }
                    else if (EffectiveEndDateTime != null && EffectiveEndDateTime < EffectiveStartDateTime)
                    {
                        EffectiveEndDateTime = _effectiveStartDateTime;
                    }
                }
                // The callback runs even when the new start was rolled back, so the owner sees the
                // restored value.
                CallbackAction?.Invoke(this);
            }
        }
        #endregion

        #region 有效结束日期
        /// <summary>
        /// A null end means no end date is set. It is null until first assigned, so a rejected
        /// first end falls back to null.
        /// </summary>
        private DateTime? _originalEndDateTime;
        private DateTime? _effectiveEndDateTime;

        public DateTime? EffectiveEndDateTime
        {
            get { return _effectiveEndDateTime; }
            set
            {
                // As with the start, the previous end is recorded only on a real change, so
                // re-assigning the current end keeps the older fallback.
                if (_effectiveEndDateTime != value)
                {
                    _originalEndDateTime = _effectiveEndDateTime;
                }

                _effectiveEndDateTime = value;

                // A null end is always accepted. A non-null end earlier than the start reverts to
                // the previous end: with start the 10th and end the 15th, assigning the 5th
                // records the 15th, stores the 5th, then restores the 15th. An end equal to the
                // start is allowed, because the test is strictly greater.
                if (_effectiveEndDateTime != null)
                {
                    if (_effectiveStartDateTime > _effectiveEndDateTime)
                    {
                        _effectiveEndDateTime = _originalEndDateTime;
                    }
                }

                // The notification comes after the possible revert, so bindings receive the value
                // actually kept rather than the rejected one.
                this.RaisePropertyChanged(nameof(EffectiveEndDateTime));
                CallbackAction?.Invoke(this);
            }
        }
        #endregion

        #region 执行时间

        /// <summary>
        /// Initialised to construction time. Nothing here checks it against the start or end date.
        /// </summary>
        private DateTime _executioDateTime = DateTime.Now;

        public DateTime ExecutioDateTime
        {
            get { return _executioDateTime; }
            set
            {
                _executioDateTime = value;
                this.RaisePropertyChanged(nameof(ExecutioDateTime));

                CallbackAction?.Invoke(this);
            }
        }
        #endregion

        #region 按目标执行-按周
        private bool _week1;

        /// <summary>
        /// Week1 to Week7 stand for Monday to Sunday, as SetCurrentWeekDay maps them. Each setter
        /// notifies and calls back without looking at the other flags, so any combination,
        /// including none, is possible until VaildWeekDay runs.
        /// </summary>
        public bool Week1
        {
            get { return _week1; }
            set
            {
                _week1 = value;
                this.RaisePropertyChanged(nameof(Week1));
                CallbackAction?.Invoke(this);
            }
        }

        private bool _week2;

        public bool Week2
        {
            get { return _week2; }
            set
            {
                _week2 = value;
                this.RaisePropertyChanged(nameof(Week2));
                CallbackAction?.Invoke(this);
            }
        }

        private bool _week3;

        public bool Week3
        {
            get { return _week3; }
            set
            {
                _week3 = value;
                this.RaisePropertyChanged(nameof(Week3));
                CallbackAction?.Invoke(this);
            }
        }

        private bool _week4;

        public bool Week4
        {
            get { return _week4; }
            set
            {
                _week4 = value;
                this.RaisePropertyChanged(nameof(Week4));
                CallbackAction?.Invoke(this);
            }
        }

        private bool _week5;

        public bool Week5
        {
            get { return _week5; }
            set
            {
                _week5 = value;
                this.RaisePropertyChanged(nameof(Week5));
                CallbackAction?.Invoke(this);
            }
        }

        private bool _week6;

        public bool Week6
        {
            get { return _week6; }
            set
            {
                _week6 = value;
                this.RaisePropertyChanged(nameof(Week6));
                CallbackAction?.Invoke(this);
            }
        }

        private bool _week7;

        public bool Week7
        {
            get { return _week7; }
            set
            {
                _week7 = value;
                this.RaisePropertyChanged(nameof(Week7));
                CallbackAction?.Invoke(this);
            }
        }
        #endregion

        #region 按目标执行-按月

        private bool _data1;

        /// <summary>
        /// Data1 to Data31 flag days of the month by number, as SetCurrentDay maps them. Like the
        /// weekday flags, they are independent of one another, and nothing here relates them to the
        /// real length of a month.
        /// </summary>
        public bool Data1
        {
            get { return _data1; }
            set
            {
                _data1 = value;
                this.RaisePropertyChanged(nameof(Data1));
                CallbackAction?.Invoke(this);
            }
        }

        private bool _data2;

        public bool Data2
        {
            get { return _data2; }
            set
            {
                _data2 = value;
                this.RaisePropertyChanged(nameof(Data2));
                CallbackAction?.Invoke(this);
            }
        }

        private bool _data3;

        public bool Data3
        {
            get { return _data3; }
            set
            {
                _data3 = value;
                this.RaisePropertyChanged(nameof(Data3));
                CallbackAction?.Invoke(this);
            }
        }

        private bool _data4;

        public bool Data4
        {
            get { return _data4; }
            set
            {
                _data4 = value;
                this.RaisePropertyChanged(nameof(Data4));
                CallbackAction?.Invoke(this);
            }
        }

        private bool _data5;

        public bool Data5
        {
            get { return _data5; }
            set
            {
                _data5 = value;
                this.RaisePropertyChanged(nameof(Data5));
                CallbackAction?.Invoke(this);
            }
        }

        private bool _data6;

        public bool Data6
        {
            get { return _data6; }
            set
            {
                _data6 = value;
                this.RaisePropertyChanged(nameof(Data6));
                CallbackAction?.Invoke(this);
            }
        }

        private bool _data7;

        public bool Data7
        {
            get { return _data7; }
            set
            {
                _data7 = value;
                this.RaisePropertyChanged(nameof(Data7));
                CallbackAction?.Invoke(this);
            }
        }

        private bool _data8;

        public bool Data8
        {
            get { return _data8; }
            set
            {
                _data8 = value;
                this.RaisePropertyChanged(nameof(Data8));
                CallbackAction?.Invoke(this);
            }
        }

        private bool _data9;

        public bool Data9
        {
            get { return _data9; }
            set
            {
                _data9 = value;
                this.RaisePropertyChanged(nameof(Data9));
                CallbackAction?.Invoke(this);
            }
        }

        private bool _data10;

        public bool Data10
        {
            get { return _data10; }
            set
            {
                _data10 = value;
                this.RaisePropertyChanged(nameof(Data10));
                CallbackAction?.Invoke(this);
            }
        }

        private bool _data11;

        public bool Data11
        {
            get { return _data11; }
            set
            {
                _data11 = value;
                this.RaisePropertyChanged(nameof(Data11));
                CallbackAction?.Invoke(this);
            }
        }

        private bool _data12;

        public bool Data12
        {
            get { return _data12; }
            set
            {
                _data12 = value;
                this.RaisePropertyChanged(nameof(Data12));
                CallbackAction?.Invoke(this);
            }
        }

        private bool _data13;

        public bool Data13
        {
            get { return _data13; }
            set
            {
                _data13 = value;
                this.RaisePropertyChanged(nameof(Data13));
                CallbackAction?.Invoke(this);
            }
        }

        private bool _data14;

        public bool Data14
        {
            get { return _data14; }
            set
            {
                _data14 = value;
                this.RaisePropertyChanged(nameof(Data14));
                CallbackAction?.Invoke(this);
            }
        }

        private bool _data15;

        public bool Data15
        {
            get { return _data15; }
            set
            {
                _data15 = value;
                this.RaisePropertyChanged(nameof(Data15));
                CallbackAction?.Invoke(this);
            }
        }

        private bool _data16;

        public bool Data16
        {
            get { return _data16; }
            set
            {
                _data16 = value;
                this.RaisePropertyChanged(nameof(Data16));
                CallbackAction?.Invoke(this);
            }
        }

        private bool _data17;

        public bool Data17
        {
            get { return _data17; }
            set
            {
                _data17 = value;
                this.RaisePropertyChanged(nameof(Data17));
                CallbackAction?.Invoke(this);
            }
        }

        private bool _data18;

        public bool Data18
        {
            get { return _data18; }
            set
            {
                _data18 = value;
                this.RaisePropertyChanged(nameof(Data18));
                CallbackAction?.Invoke(this);
            }
        }

        private bool _data19;

        public bool Data19
        {
            get { return _data19; }
            set
            {
                _data19 = value;
                this.RaisePropertyChanged(nameof(Data19));
                CallbackAction?.Invoke(this);
            }
        }

        private bool _data20;

        public bool Data20
        {
            get { return _data20; }
            set
            {
                _data20 = value;
                this.RaisePropertyChanged(nameof(Data20));
                CallbackAction?.Invoke(this);
            }
        }

        private bool _data21;

        public bool Data21
        {
            get { return _data21; }
            set
            {
                _data21 = value;
                this.RaisePropertyChanged(nameof(Data21));
                CallbackAction?.Invoke(this);
            }
        }

        private bool _data22;

        public bool Data22
        {
            get { return _data22; }
            set
            {
                _data22 = value;
                this.RaisePropertyChanged(nameof(Data22));
                CallbackAction?.Invoke(this);
            }
        }

        private bool _data23;

        public bool Data23
        {
            get { return _data23; }
            set
            {
                _data23 = value;
                this.RaisePropertyChanged(nameof(Data23));
                CallbackAction?.Invoke(this);
            }
        }

        private bool _data24;

        public bool Data24
        {
            get { return _data24; }
            set
            {
                _data24 = value;
                this.RaisePropertyChanged(nameof(Data24));
                CallbackAction?.Invoke(this);
            }
        }

        private bool _data25;

        public bool Data25
        {
            get { return _data25; }
            set
            {
                _data25 = value;
                this.RaisePropertyChanged(nameof(Data25));
                CallbackAction?.Invoke(this);
            }
        }

        private bool _data26;

        public bool Data26
        {
            get { return _data26; }
            set
            {
                _data26 = value;
                this.RaisePropertyChanged(nameof(Data26));
                CallbackAction?.Invoke(this);
            }
        }

        private bool _data27;

        public bool Data27
        {
            get { return _data27; }
            set
            {
                _data27 = value;
                this.RaisePropertyChanged(nameof(Data27));
                CallbackAction?.Invoke(this);
            }
        }

        private bool _data28;

        public bool Data28
        {
            get { return _data28; }
            set
            {
                _data28 = value;
                this.RaisePropertyChanged(nameof(Data28));
                CallbackAction?.Invoke(this);
            }
        }

        private bool _data29;

        public bool Data29
        {
            get { return _data29; }
            set
            {
                _data29 = value;
                this.RaisePropertyChanged(nameof(Data29));
                CallbackAction?.Invoke(this);
            }
        }

        private bool _data30;

        public bool Data30
        {
            get { return _data30; }
            set
            {
                _data30 = value;
                this.RaisePropertyChanged(nameof(Data30));
                CallbackAction?.Invoke(this);
            }
        }

        private bool _data31;

        public bool Data31
        {
            get { return _data31; }
            set
            {
                _data31 = value;
                this.RaisePropertyChanged(nameof(Data31));
                CallbackAction?.Invoke(this);
            }
        }


        public void VaildWeekDay()
        {
            // Acts only when no weekday flag is set, so an existing selection is never changed.
            // Example: with all seven false on a Wednesday, Week3 becomes true, which also
            // notifies and calls back.
            if (!IsWeekSelect())
            {
                SetCurrentWeekDay(System.DateTime.Now.DayOfWeek);
            }
        }

        public void VaildMonthDay()
        {
            // Same rule for the month flags: with none set on the 31st, only Data31 becomes true,
            // and an existing selection is left alone.
            if (!IsMonthSelect())
            {
                SetCurrentDay(System.DateTime.Now.Day);
            }
        }
        #endregion

        #region 辅助方法
        private bool IsMonthSelect()
        {
            // Reads through the public properties and is true as soon as any one of the 31 flags
            // is set.
            return Data1 || Data2 || Data3 || Data4 || Data5 || Data6 ||
             Data7 || Data8 || Data9 || Data10 || Data11 || Data12 || Data13 || Data14 || Data15 ||
             Data16 || Data17 || Data18 || Data19 || Data20 || Data21 || Data22 || Data23 || Data24 ||
             Data25 || Data26 || Data27 || Data28 || Data29 || Data30 || Data31;
        }

        private bool IsWeekSelect()
        {
            // True when at least one of the seven weekday flags is set.
            return Week1 || Week2 || Week3 || Week4 || Week5 || Week6 || Week7;
        }

        private void SetCurrentWeekDay(DayOfWeek dayOfWeek)
        {
            // Every DayOfWeek value has a case, so a value taken from DateTime.Now always sets
            // exactly one flag.
            switch (dayOfWeek)
            {
                case DayOfWeek.Monday: Week1 = true; break;
                case DayOfWeek.Tuesday: Week2 = true; break;
                case DayOfWeek.Wednesday: Week3 = true; break;
                case DayOfWeek.Thursday: Week4 = true; break;
                case DayOfWeek.Friday: Week5 = true; break;
                case DayOfWeek.Saturday: Week6 = true; break;
                case DayOfWeek.Sunday: Week7 = true; break;
            }
        }

        private void SetCurrentDay(int day)
        {
            // Values outside 1 to 31 match no case and set nothing. The DateTime.Now.Day passed in
            // by VaildMonthDay always lies in that range.
            switch (day)
            {
                case 1: Data1 = true; break;
                case 2: Data2 = true; break;
                case 3: Data3 = true; break;
                case 4: Data4 = true; break;
                case 5: Data5 = true; break;
                case 6: Data6 = true; break;
                case 7: Data7 = true; break;
                case 8: Data8 = true; break;
                case 9: Data9 = true; break;
                case 10: Data10 = true; break;
                case 11: Data11 = true; break;
                case 12: Data12 = true; break;
                case 13: Data13 = true; break;
                case 14: Data14 = true; break;
                case 15: Data15 = true; break;
                case 16: Data16 = true; break;
                case 17: Data17 = true; break;
                case 18: Data18 = true; break;
                case 19: Data19 = true; break;
                case 20: Data20 = true; break;
                case 21: Data21 = true; break;
                case 22: Data22 = true; break;
                case 23: Data23 = true; break;
                case 24: Data24 = true; break;
                case 25: Data25 = true; break;
                case 26: Data26 = true; break;
                case 27: Data27 = true; break;
                case 28: Data28 = true; break;
                case 29: Data29 = true; break;
                case 30: Data30 = true; break;
                case 31: Data31 = true; break;
            }
        }

        #endregion
    
    }
}
