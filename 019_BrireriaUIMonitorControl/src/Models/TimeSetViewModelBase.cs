/*
 * Generic base view model that keeps an ordered list of time entries of type T and edits the
 * selected entry through an embedded repeat-settings view. The add and delete commands change
 * DataList, then SortList orders the entries by time of day and renumbers their Index from 1.
 * Selecting an entry pushes its weekday flags, month-day flags, repeat type and date range into
 * the repeat view model. That view model's callback writes edits back into the selected entry, and
 * the isUpdataing flag keeps the push from being echoed back. Derived classes supply the initial
 * item and the confirm action.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.UI.MonitorControl.View.UserControlView.ControlChildView;
using Brireria.UI.MonitorControl.ViewModel;
using Brireria.UI.MonitorControl.ViewModel.ControlChildVM;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace Brireria.UI.MonitorControl.Models
{
    /// <summary>
    /// T must derive from TimeSetModelBase and have a parameterless constructor, which the initial
    /// DataSelectedItem needs.
    /// </summary>
    public abstract class TimeSetViewModelBase<T> : ViewModelBase where T : TimeSetModelBase, new()
    {
        private BrightTimeSetAddView _repeatUCView;
        private BrightTimeSetAddVM _repeatUCViewMode;
        public BrightTimeSetAddVM RepeatUCViewMode
        {
            get { return _repeatUCViewMode; }
            set
            {
                SetProperty(ref _repeatUCViewMode, value, true);
            }
        }

        /// <summary>
        /// Read from the resource once per instance; it changes only when EditTip is assigned
        /// again.
        /// </summary>
        private string _editTip = ResourceDictionaryManager.GetResource("Control_EditOne");
        public string EditTip
        {
            get { return _editTip; }
            set
            {
                _editTip = value;
                RaisePropertyChanged(nameof(EditTip));
            }
        }

        protected const string EditTipResourceName = "Control_EditOne";
        protected const string RuleExsitResourceName = "Control_RuleExsit";
        protected const string ForeverValidResourceName = "Control_ForeverValid";
        protected const string DateTimeFormat = "yyyy-MM-dd";
        /// <summary>
        /// Stored as the end date of a permanent entry, in the same DateTimeFormat text form.
        /// </summary>
        protected const string MaxDateTimeStr = "4016-06-06";

        private bool _isCheckedAll;
        public bool IsCheckedAll
        {
            get => _isCheckedAll;
            set
            {
                SetProperty(ref _isCheckedAll, value, true);
            }
        }

        protected ObservableCollection<T> _dataList = new();
        public ObservableCollection<T> DataList
        {
            get { return _dataList; }
            set
            {
                SetProperty(ref _dataList, value, true);
            }
        }

        /// <summary>
        /// Starts as a new T rather than null, while the edit area stays collapsed until the setter
        /// runs.
        /// </summary>
        protected T _dataSelectedItem = Activator.CreateInstance<T>();
        public T DataSelectedItem
        {
            get { return _dataSelectedItem; }
            set
            {
                SetProperty(ref _dataSelectedItem, value, true);
                // A null selection hides the edit area and any other value shows it. The extra
                // RaisePropertyChanged notifies DataSelectedItem even when SetProperty saw no
                // change.
                if (value == null)
                {
                    EditUIVisibility = Visibility.Collapsed;
                }
                else
                {
                    EditUIVisibility = Visibility.Visible;
                }
                RaisePropertyChanged(nameof(DataSelectedItem));
            }
        }

        private Visibility _editUIVisibility = Visibility.Collapsed;
        public Visibility EditUIVisibility
        {
            get => _editUIVisibility;
            set
            {
                _editUIVisibility = value;
                RaisePropertyChanged(nameof(EditUIVisibility));
            }
        }

        private ICommand _addItemCommand;
        /// <summary>
        /// Created on first read and cached; every command here can always execute.
        /// </summary>
        public ICommand AddItemCommand => _addItemCommand ?? (_addItemCommand = new DelegateCommand<object>(AddCommand, arg => true));

        private ICommand _deleteCommand;
        public ICommand DeleteCommand => _deleteCommand ?? (_deleteCommand = new DelegateCommand<object>(DeleCommand, arg => true));

        private ICommand _confirmCommand;
        public ICommand ConfirmCommand => _confirmCommand ?? (_confirmCommand = new DelegateCommand<object>(Confirm, arg => true));

        /// <summary>
        /// Unlike the cached commands, these two return a new command object on each read.
        /// </summary>
        public ICommand IsCheckedAllCommand => new DelegateCommand<object>(new Action<object>(OnIsCheckedAllCommand), arg => true);

        public ICommand CheckedButtonUpCommand => new DelegateCommand<object>(new Action<object>(CheckedButtonUp), arg => true);

        public ICommand _selectionChangedCommand;
        public ICommand SelectionChangedCommand => _selectionChangedCommand ?? (_selectionChangedCommand = new DelegateCommand<object>(SelectionChanged, arg => true));

        public abstract T GetInitItem();

        public abstract void ConfirmOpration(object obj);

        public TimeSetViewModelBase()
        {
            // 跳转至重复界面
            _repeatUCView = new BrightTimeSetAddView();
            // If the DataContext is null, no callback is wired; if it is of another type, the cast
            // throws.
            RepeatUCViewMode = (BrightTimeSetAddVM)_repeatUCView.DataContext;

            if (RepeatUCViewMode != null && RepeatUCViewMode.RepeatModeInfo != null)
            {
                // Without this handler, edits made in the repeat view never reach the selected
                // entry.
                RepeatUCViewMode.RepeatModeInfo.CallbackAction = RepeatUCViewMode_CallbackAction;
            }
        }

        protected void UpdateListInfo()
        {
            SortList();
        }

        /// <summary>
        /// Returns 08:00 for an empty list. Otherwise it takes one minute after the latest time,
        /// wrapping past midnight, then steps forward a minute at a time while that time is taken.
        /// For example, entries at 08:00 and 23:59 give 00:00, and if 00:00 is also taken the
        /// result is 00:01.
        /// </summary>
        protected TimeSpan GetAddTime()
        {
            // 判断应该增加几点几分的规则
            TimeSpan nextTime = new TimeSpan(8, 0, 0);

            HashSet<TimeSpan> existingTimes = new HashSet<TimeSpan>(DataList.Select(item => item.SetTime));

            if (DataList.Any())
            {
                // 找到时间列表中最大的时间
                var maxItem = DataList.FirstOrDefault(p => p.SetTime == DataList.Max(a => a.SetTime));

                if (maxItem != null)
                {
                    // 如果最大时间存在，则将nextTime设置为最大时间+1分钟
                    var maxTimeItem = maxItem;
                    nextTime = maxTimeItem.SetTime.Add(TimeSpan.FromMinutes(1));

                    // 当超出最大时间范围，设为00:00
                    if (nextTime >= TimeSpan.FromDays(1))
                    {
                        nextTime = nextTime.Subtract(TimeSpan.FromDays(1));
                    }
                }
            }

            // 如果nextTime的分钟已经存在，则不断增加分钟，直到找到未使用的时间
            int maxTotalMinute = 24 * 60;
            // The loop stops after 1440 steps, so with every minute taken it returns a time that
            // is already in use.
            for (int i = 0; existingTimes.Contains(nextTime) && i < maxTotalMinute; i++)
            {
                nextTime = nextTime.Add(TimeSpan.FromMinutes(1));

                // 当超出最大时间范围，设为00:00
                if (nextTime >= TimeSpan.FromDays(1))
                {
                    nextTime = nextTime.Subtract(TimeSpan.FromDays(1));
                }
            }
            return nextTime;
        }

        private void AddCommand(object obj)
        {
            AddListItem();
        }

        /// <summary>
        /// Sets IsCheckedAll true only when every entry is checked; an empty list also gives true.
        /// </summary>
        public void CheckedButtonUp(object obj)
        {
            bool checkAll = true;

            // 遍历dataList中的所有项
            foreach (var item in DataList)
            {
                // 如果有任何一项的IsChecked属性为false，则将checkAll设置为false并跳出循环
                if (!item.IsChecked)
                {
                    checkAll = false;
                    break;
                }
            }
            IsCheckedAll = checkAll;
        }

        /// <summary>
        /// Checked entries are gathered first and removed in a second pass, because removing while
        /// indexing DataList would skip the item that slides into the removed slot.
        /// </summary>
        private void DeleCommand(object obj)
        {
            ObservableCollection<T> tempDate = new ObservableCollection<T>();
            for (int i = 0; i < DataList?.Count; i++)
            {
                if (DataList[i].IsChecked)
                {
                    T item = DataList[i];
                    tempDate.Add(item);
                }
            }
            for (int i = 0; i < tempDate.Count; i++)
            {
                _ = DataList?.Remove(tempDate[i]);
            }
            UpdateListInfo();
        }

        private void Confirm(object obj)
        {
            ConfirmOpration(obj);
        }

        /// <summary>
        /// The new item's dates follow the latest StartDate that parses. Dates that do not parse
        /// are skipped, and if none parse the item keeps the dates GetInitItem gave it.
        /// </summary>
        private void AddListItem()
        {
            var newItem = GetInitItem();
            if (DataList.Any())
            {
                // 查找现有时间列表中的最晚日期
                var latestDate = DateTime.MinValue;
                foreach (var item in DataList)
                {
                    if (DateTime.TryParse(item.StartDate, out var temp))
                    {
                        if (temp > latestDate)
                        {
                            latestDate = temp;
                        }
                    }
                }

                if (latestDate != DateTime.MinValue)
                {
                    var tempStartDate = latestDate;
                    // A new 00:00 entry is moved to the day after the latest date when the list
                    // already has a 23:59 entry.
                    if (newItem.SetTime == TimeSpan.Zero)
                    {
                        if (DataList.Any(existingItem => existingItem.SetTime == new TimeSpan(23, 59, 0)))
                            tempStartDate = latestDate.AddDays(1);
                    }
                    else
                    {
                        var timeZero = DataList.FirstOrDefault(existingItem => existingItem.SetTime == TimeSpan.Zero);
                        if (timeZero != null)
                        {
                            if (DateTime.TryParse(timeZero.StartDate, out var tempStart))
                            {
                                if (tempStart > latestDate)
                                    tempStartDate = tempStart;
                                else if (tempStart == latestDate && newItem.SetTime < new TimeSpan(2, 0, 0))
                                    tempStartDate = tempStart;
                            }
                        }
                    }

                    // Start and end are the same day, so the new entry covers one day until the
                    // repeat view changes it.
                    newItem.StartDate = tempStartDate.ToString(DateTimeFormat);
                    newItem.EndDate = tempStartDate.ToString(DateTimeFormat);
                    newItem.EffectDateStr = newItem.StartDate + "～" + newItem.EndDate;
                }
            }

            // The list is sorted and renumbered before selection, so the new item's Index already
            // matches its position when the edit area shows it.
            DataList.Add(newItem);
            UpdateListInfo();
            DataSelectedItem = newItem;
        }

        /// <summary>
        /// Copies the current IsCheckedAll value onto every entry.
        /// </summary>
        private void OnIsCheckedAllCommand(object obj)
        {
            // 遍历dataList中的所有项
            foreach (var item in DataList)
            {
                // 将当前项的IsChecked属性设置为checkAll的值
                item.IsChecked = IsCheckedAll;
            }
        }

        /// <summary>
        /// Moves each item into its sorted slot with Move, so the bound collection keeps the same
        /// instances and raises move events instead of being replaced. OrderBy is stable, so
        /// entries with equal times keep their relative order; Index is then renumbered from 1.
        /// </summary>
        private void SortList()
        {
            //基于升序顺序重新排列DataList
            var orderedList = DataList.OrderBy(x => x.SetTime).ToList();

            for (int i = 0; i < orderedList.Count; i++)
            {
                DataList.Move(DataList.IndexOf(orderedList[i]), i);
            }
            for (int i = 0; i < _dataList?.Count; i++)
            {
                DataList[i].Index = i + 1;
            }
        }

        /// <summary>
        /// True while SelectionChanged pushes values into the repeat view, so any callback those
        /// pushes raise does not write partial state back into the entry.
        /// </summary>
        private bool isUpdataing;

        private void SelectionChanged(object obj)
        {
            // Nothing is pushed when the repeat view model or its settings are absent, or when no
            // entry is selected.
            if (RepeatUCViewMode == null || RepeatUCViewMode.RepeatModeInfo == null)
                return;
            if (DataSelectedItem == null)
                return;
            isUpdataing = true;
            try
            {

            RepeatUCViewMode.RepeatModeInfo.Week1 = DataSelectedItem.WeekSelect.IsCheckedMon;
            RepeatUCViewMode.RepeatModeInfo.Week2 = DataSelectedItem.WeekSelect.IsCheckedTue;
            RepeatUCViewMode.RepeatModeInfo.Week3 = DataSelectedItem.WeekSelect.IsCheckedWed;
            RepeatUCViewMode.RepeatModeInfo.Week4 = DataSelectedItem.WeekSelect.IsCheckedThu;
            RepeatUCViewMode.RepeatModeInfo.Week5 = DataSelectedItem.WeekSelect.IsCheckedFri;
            RepeatUCViewMode.RepeatModeInfo.Week6 = DataSelectedItem.WeekSelect.IsCheckedSat;
            RepeatUCViewMode.RepeatModeInfo.Week7 = DataSelectedItem.WeekSelect.IsCheckedSun;

            Type repeatModeInfoType = RepeatUCViewMode.RepeatModeInfo.GetType();
            CommonDate.MonthSelect monthSelect = DataSelectedItem.MonthSelect;

            // Copies day flags 1 to 31 by reflection from IsNo{i}Selected to Data{i}. A missing
            // target property is skipped, but the bool cast needs the source property to exist.
            for (int i = 1; i <= 31; i++)
            {
                PropertyInfo monthModeProperty = repeatModeInfoType.GetProperty($"Data{i}");
                bool isChecked = (bool)monthSelect.GetType().GetProperty($"IsNo{i}Selected")?.GetValue(monthSelect);

                monthModeProperty?.SetValue(RepeatUCViewMode.RepeatModeInfo, isChecked);
            }
            // The repeat view receives the enum's integer value, so its index order has to match
            // RepeatEnum.
            RepeatUCViewMode.RepeatModeInfo.RepeatTypeIndex = (int)DataSelectedItem.RepeatType;
            if (DataSelectedItem.RepeatType == RepeatEnum.NoRepeat)
            {
                // A no-repeat entry shows its start date at both ends; Convert.ToDateTime on a
                // null string gives DateTime.MinValue.
                RepeatUCViewMode.RepeatModeInfo.EffectiveStartDateTime = Convert.ToDateTime(DataSelectedItem.StartDate);
                RepeatUCViewMode.RepeatModeInfo.EffectiveEndDateTime = Convert.ToDateTime(DataSelectedItem.StartDate);
            }
            else
            {
                RepeatUCViewMode.RepeatModeInfo.EffectiveStartDateTime = Convert.ToDateTime(DataSelectedItem.StartDate);
                if (DataSelectedItem.IsPermanent)
                {
                    // A permanent entry passes a null end, which the callback reads back as
                    // permanent.
                    RepeatUCViewMode.RepeatModeInfo.EffectiveEndDateTime = null;
                }
                else
                {
                    RepeatUCViewMode.RepeatModeInfo.EffectiveEndDateTime = Convert.ToDateTime(DataSelectedItem.EndDate);
                }
            }
            }
            finally
            {
                // Cleared in finally so that an exception from a date conversion does not leave
                // the callback blocked.
                isUpdataing = false;
            }
        }

        /// <summary>
        /// RepeatType is assigned after the day flags, so the RepeatWay text its setter rebuilds
        /// reflects the new selections.
        /// </summary>
        private void RepeatUCViewMode_CallbackAction(RepeatMode info)
        {
            if (isUpdataing)
                return;
            if (DataSelectedItem != null)
            {
                DataSelectedItem.WeekSelect.IsCheckedMon = info.Week1;
                DataSelectedItem.WeekSelect.IsCheckedTue = info.Week2;
                DataSelectedItem.WeekSelect.IsCheckedWed = info.Week3;
                DataSelectedItem.WeekSelect.IsCheckedThu = info.Week4;
                DataSelectedItem.WeekSelect.IsCheckedFri = info.Week5;
                DataSelectedItem.WeekSelect.IsCheckedSat = info.Week6;
                DataSelectedItem.WeekSelect.IsCheckedSun = info.Week7;

                Type monthSelectType = DataSelectedItem.MonthSelect.GetType();
                Type repeatModeInfoType = info.GetType();
                for (int i = 1; i <= 31; i++)
                {
                    PropertyInfo monthSelectProperty = monthSelectType.GetProperty($"IsNo{i}Selected");
                    PropertyInfo repeatModeInfoProperty = repeatModeInfoType.GetProperty($"Data{i}");
                    if (monthSelectProperty != null && repeatModeInfoProperty != null)
                    {
                        var value = repeatModeInfoProperty.GetValue(info);
                        monthSelectProperty.SetValue(DataSelectedItem.MonthSelect, value);
                    }
                }
                DataSelectedItem.RepeatType = (RepeatEnum)info.RepeatTypeIndex;
                if (DataSelectedItem.RepeatType == RepeatEnum.NoRepeat)
                {
                    // This branch does not change IsPermanent, and the StartDate and EndDate
                    // setters build EffectDateStr from it; the plain range is therefore assigned
                    // last.
                    DataSelectedItem.StartDate = info.EffectiveStartDateTime.ToString(DateTimeFormat);
                    DataSelectedItem.EndDate = info.EffectiveStartDateTime.ToString(DateTimeFormat);
                    DataSelectedItem.EffectDateStr = DataSelectedItem.StartDate + "～" + DataSelectedItem.EndDate;
                }
                else
                {
                    DataSelectedItem.StartDate = info.EffectiveStartDateTime.ToString(DateTimeFormat);
                    // A null end date from the repeat view means no end, so the entry is marked
                    // permanent and stored with MaxDateTimeStr.
                    if (!info.EffectiveEndDateTime.HasValue)
                    {
                        // IsPermanent is set before EndDate, so the EndDate setter already builds
                        // the forever-valid text and the explicit assignment that follows yields
                        // the same string.
                        DataSelectedItem.IsPermanent = true;
                        DataSelectedItem.EndDate = MaxDateTimeStr;
                        DataSelectedItem.EffectDateStr = DataSelectedItem.StartDate
                            + "～" + ResourceDictionaryManager.GetResource(ForeverValidResourceName);
                    }
                    else
                    {
                        // Clearing the flag first makes the EndDate setter build the plain
                        // StartDate～EndDate range.
                        DataSelectedItem.IsPermanent = false;
                        DataSelectedItem.EndDate = info.EffectiveEndDateTime.Value.ToString(DateTimeFormat);
                        DataSelectedItem.EffectDateStr = DataSelectedItem.StartDate + "～" + DataSelectedItem.EndDate;
                    }
                }
            }
        }
    }
}
