/*
 * Edits a list of timed power policies in a dialog. On construction it loads relay policies and
 * then Fun power policies from PowerService into one list sorted by begin time. The user adds,
 * deletes, checks and selects entries, and a separate repeat editor view model is kept in sync
 * with the selected entry in both directions. On confirm, the list is checked for repeated times
 * per power name, then sent back as a relay set and then a Fun power set. IsSetSucceed is set and
 * the dialog closed only when both sends succeed. The service calls are callback-based and are
 * wrapped in TaskCompletionSource tasks so each step can await the one before it.
 */
using Microsoft.Practices.Composite;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Log;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device.Control;
using Brireria.Core.Device.Control.Power.Model;
using Brireria.UI.Common.View;
using Brireria.UI.Common.Enum;
using Brireria.UI.MonitorControl.DataConvert;
using Brireria.UI.MonitorControl.Models;
using Brireria.UI.MonitorControl.View.UserControlView.ControlChildView;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Brireria.UI.MonitorControl.ViewModel.ControlChildVM
{
    public class PowerTimeSetOldVM : ViewModelBase
    {
        /// <summary>
        /// Window that hosts this view model; SetPowerPolicyInfo closes it only after both policy
        /// sets were saved.
        /// </summary>
        private readonly Window _dialog;
        /// <summary>
        /// True while Edit pushes the selected policy into the repeat editor, so that
        /// RepeatWayChanged ignores any callback raised by those writes instead of writing
        /// half-updated values back.
        /// </summary>
        private bool isUpdataing = false;
        /// <summary>
        /// True while OnIsCheckedAllCommand sets every row's IsChecked, so OnCheckUpCommand skips
        /// recomputing the header checkbox for each row during the bulk change.
        /// </summary>
        private bool isAllCheck = false;

        /// <summary>
        /// Bound list of all policies from both device kinds; SortList replaces the instance rather
        /// than reordering it, so bindings refresh through SetProperty.
        /// </summary>
        private ObservableCollection<PowerTimingPolicyModel> _powerTimingPolicyList = new ObservableCollection<PowerTimingPolicyModel>();  //定时策略列表
        /// <summary>
        /// Currently selected policy; PowerType, RepeatWayChanged and Edit all read or write
        /// through this reference.
        /// </summary>
        private PowerTimingPolicyModel _powerTimingPolicy = new PowerTimingPolicyModel(); //定时策略
        private bool _isCheckedAll = false;
        private bool _isEdit = false;
        private string _editTip = string.Empty;
        private ObservableCollection<PowerButtonModel> _powerTypeList = new ObservableCollection<PowerButtonModel>();
        private PowerButtonModel _powerType = new PowerButtonModel();

        /// <summary>
        /// Repeat editor view created here; its DataContext becomes RepeatUCViewMode.
        /// </summary>
        private BrightTimeSetAddView _repeatUCView;
        private BrightTimeSetAddVM _repeatUCViewMode;

        /// <summary>
        /// Reset to false at the start of each save and set to true only after both relay and Fun
        /// power sets succeed, just before the dialog closes.
        /// </summary>
        public bool IsSetSucceed = false; //设置结果

        public PowerTimeSetOldVM(Window dialog)
        {
            _dialog = dialog;

            EditTip = ResourceDictionaryManager.GetResource("Control_EditOne");

            _repeatUCView = new BrightTimeSetAddView();
            // The view's DataContext is taken as the editor view model; an explicit cast of a null
            // DataContext yields null, which the check below allows for.
            RepeatUCViewMode =(BrightTimeSetAddVM)(_repeatUCView).DataContext;
            if (RepeatUCViewMode != null && RepeatUCViewMode.RepeatModeInfo != null)
            {
                // Changes in the repeat editor come back through this callback into
                // RepeatWayChanged and are written onto the selected policy.
                RepeatUCViewMode.RepeatModeInfo.CallbackAction = RepeatUCViewMode_CallbackAction;
            }

            // LoadData starts the asynchronous load without awaiting it, so the constructor
            // returns before the list is filled.
            LoadData();
        }

        public ObservableCollection<PowerTimingPolicyModel> PowerTimingPolicyList
        {
            get
            {
                return _powerTimingPolicyList;
            }
            set
            {
                this.SetProperty(ref _powerTimingPolicyList, value);
            }
        }

        public PowerTimingPolicyModel PowerTimingPolicy
        {
            get
            {
                return _powerTimingPolicy;
            }
            set
            {
                this.SetProperty(ref _powerTimingPolicy, value);

                // Editing is enabled whenever a policy is selected and disabled when the selection
                // becomes null.
                IsEdit = value != null;
            }
        }

        public bool IsCheckedAll
        {
            get
            {
                return _isCheckedAll;
            }
            set
            {
                SetProperty(ref _isCheckedAll, value);
            }
        }

        public string EditTip
        {
            get
            {
                return _editTip;
            }
            set
            {
                this.SetProperty(ref _editTip, value);
            }
        }

        public bool IsEdit
        {
            get
            {
                return _isEdit;
            }
            set
            {
                this.SetProperty(ref _isEdit, value);
            }
        }

        public BrightTimeSetAddVM RepeatUCViewMode
        {
            get
            {
                return _repeatUCViewMode;
            }
            set
            {
                this.SetProperty(ref _repeatUCViewMode, value);
            }
        }

        public ICommand AddItemCommand
        {
            get
            {
                // Each read of a command property builds a new DelegateCommand wrapping the
                // handler; no state lives in the command itself.
                return new DelegateCommand<object>(OnAddItemCommand);
            }
        }

        public ICommand DeleteCommand
        {
            get
            {
                return new DelegateCommand<object>(OnDeleteCommand);
            }
        }

        public ICommand SelectionChangedCommand
        {
            get
            {
                return new DelegateCommand<object>(OnSelectionChangedCommand);
            }
        }

        public ICommand IsCheckedAllCommand
        {
            get
            {
                return new DelegateCommand<object>(OnIsCheckedAllCommand);
            }
        }

        public ICommand CheckUpCommand
        {
            get
            {
                return new DelegateCommand<object>(OnCheckUpCommand);
            }
        }

        public ICommand ConfirmCommand
        {
            get
            {
                return new DelegateCommand<object>(OnConfirmCommand);
            }
        }

        public ObservableCollection<PowerButtonModel> PowerTypeList
        {
            get
            {
                return _powerTypeList;
            }
            set
            {
                this.SetProperty(ref _powerTypeList, value);
            }
        }

        public PowerButtonModel PowerType
        {
            get
            {
                return _powerType;
            }
            set
            {
                // A null selection is ignored so the current power type and the selected policy
                // stay unchanged.
                if (value == null)
                {
                    return;
                }

                this.SetProperty(ref _powerType, value);
                // Choosing a power type rewrites the selected policy's name and device type, which
                // later decide its group in IsExsitSameTime.
                PowerTimingPolicy.PowerName = value.PowerName;
                PowerTimingPolicy.PowerType = value.DeviceType;
            }
        }

        #region 加载

        /// <summary>
        /// Entry point for filling the list; the returned task from GetPowerPolicyInfo is not
        /// awaited here.
        /// </summary>
        public void LoadData()
        {
            //3.1 定时管理
            GetPowerPolicyInfo();
        }

        #endregion

        #region 方法

        /// <summary>
        /// Clears the list and loads relay policies first, then Fun power policies; the Fun power
        /// step runs only if the relay step reported success, and either failure shows an error for
        /// three and stops.
        /// </summary>
        private async Task GetPowerPolicyInfo()
        {
            PowerTimingPolicyList.Clear();
            //【3.1.1】 获取继电器设备定时策略
            if (!await GetRelayPowerPolicyInfo())
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_GetInfoFail"), Brireria.UI.Common.Enum.ResultType.Error, 3);
                return;
            }

            //【3.1.2】 获取功放设备定时策略
            if (!await GetFunPowerPolicyInfo())
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_GetInfoFail"), Brireria.UI.Common.Enum.ResultType.Error, 3);
                return;
            }
        }

        /// <summary>
        /// Wraps the callback-based relay query in a task: true on a successful result, including
        /// one with no tasks, false on a null or unsuccessful result.
        /// </summary>
        private Task<bool> GetRelayPowerPolicyInfo()
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

            PowerService.Instance.GetRelayPowerPolicy((result) =>
            {
                if (result != null && result.IsSuccess)
                {
                    if (result.Data != null && result.Data.RelayPolicyTask.Count > 0)
                    {
                        // Converted relay entries are appended and the list is re-sorted and
                        // renumbered; an empty or missing task list adds nothing but still counts
                        // as success.
                        PowerTimingPolicyList.AddRange(PowerConvertOld.AnalysRelayPower(result.Data.RelayPolicyTask));

                        SortList();
                    }
                    tcs.SetResult(true);
                }
                else
                    tcs.SetResult(false);
            });

            return tcs.Task;
        }

        private Task<bool> GetFunPowerPolicyInfo()
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

            // The Fun power query is started only after the relay query completed, so the list
            // passed to AnalysFunPower below already holds the relay entries.
            PowerService.Instance.GetFunpowerPolicy((result) =>
            {
                if (result != null && result.IsSuccess)
                {
                    if (result.Data != null && result.Data.Data != null && result.Data.Data.Count > 0)
                    {
                        //合并到一层list中
                        var mList = new System.Collections.Generic.List<ConditionForFun>();
                        // The response holds groups that each carry a conditions list; these are
                        // flattened so, for example, groups with 2 and 3 conditions give one list
                        // of 5.
                        foreach (var item in result.Data.Data)
                        {
                            foreach (var item1 in item.conditions)
                            {
                                mList.Add(item1);
                            }
                        }

                        // The current list is passed along with the flattened conditions, so the
                        // conversion can take the entries already loaded into account.
                        PowerTimingPolicyList.AddRange(PowerConvertOld.AnalysFunPower(mList, PowerTimingPolicyList));

                        SortList();
                    }
                    tcs.SetResult(true);
                }
                else
                    tcs.SetResult(false);
            });

            return tcs.Task;
        }

        private void RepeatUCViewMode_CallbackAction(RepeatMode mode)
        {
            RepeatWayChanged(mode);
        }

        /// <summary>
        /// Copies the repeat editor's weekday, day-of-month, repeat type and date range onto the
        /// selected policy; does nothing while isUpdataing is set or when no policy is selected.
        /// </summary>
        private void RepeatWayChanged(RepeatMode info)
        {
            if (isUpdataing)
                return;

            if (PowerTimingPolicy != null)
            {
                // Week1..Week7 map to Monday..Sunday in order; Edit uses the same mapping in
                // reverse.
                PowerTimingPolicy.WeekSelect.IsCheckedMon = info.Week1;
                PowerTimingPolicy.WeekSelect.IsCheckedTue = info.Week2;
                PowerTimingPolicy.WeekSelect.IsCheckedWed = info.Week3;
                PowerTimingPolicy.WeekSelect.IsCheckedThu = info.Week4;
                PowerTimingPolicy.WeekSelect.IsCheckedFri = info.Week5;
                PowerTimingPolicy.WeekSelect.IsCheckedSat = info.Week6;
                PowerTimingPolicy.WeekSelect.IsCheckedSun = info.Week7;

                // Data1..Data31 map one to one onto day-of-month selections 1..31.
                PowerTimingPolicy.MonthSelect.IsNo1Selected = info.Data1;
                PowerTimingPolicy.MonthSelect.IsNo2Selected = info.Data2;
                PowerTimingPolicy.MonthSelect.IsNo3Selected = info.Data3;
                PowerTimingPolicy.MonthSelect.IsNo4Selected = info.Data4;
                PowerTimingPolicy.MonthSelect.IsNo5Selected = info.Data5;
                PowerTimingPolicy.MonthSelect.IsNo6Selected = info.Data6;
                PowerTimingPolicy.MonthSelect.IsNo7Selected = info.Data7;
                PowerTimingPolicy.MonthSelect.IsNo8Selected = info.Data8;
                PowerTimingPolicy.MonthSelect.IsNo9Selected = info.Data9;
                PowerTimingPolicy.MonthSelect.IsNo10Selected = info.Data10;
                PowerTimingPolicy.MonthSelect.IsNo11Selected = info.Data11;
                PowerTimingPolicy.MonthSelect.IsNo12Selected = info.Data12;
                PowerTimingPolicy.MonthSelect.IsNo13Selected = info.Data13;
                PowerTimingPolicy.MonthSelect.IsNo14Selected = info.Data14;
                PowerTimingPolicy.MonthSelect.IsNo15Selected = info.Data15;
                PowerTimingPolicy.MonthSelect.IsNo16Selected = info.Data16;
                PowerTimingPolicy.MonthSelect.IsNo17Selected = info.Data17;
                PowerTimingPolicy.MonthSelect.IsNo18Selected = info.Data18;
                PowerTimingPolicy.MonthSelect.IsNo19Selected = info.Data19;
                PowerTimingPolicy.MonthSelect.IsNo20Selected = info.Data20;
                PowerTimingPolicy.MonthSelect.IsNo21Selected = info.Data21;
                PowerTimingPolicy.MonthSelect.IsNo22Selected = info.Data22;
                PowerTimingPolicy.MonthSelect.IsNo23Selected = info.Data23;
                PowerTimingPolicy.MonthSelect.IsNo24Selected = info.Data24;
                PowerTimingPolicy.MonthSelect.IsNo25Selected = info.Data25;
                PowerTimingPolicy.MonthSelect.IsNo26Selected = info.Data26;
                PowerTimingPolicy.MonthSelect.IsNo27Selected = info.Data27;
                PowerTimingPolicy.MonthSelect.IsNo28Selected = info.Data28;
                PowerTimingPolicy.MonthSelect.IsNo29Selected = info.Data29;
                PowerTimingPolicy.MonthSelect.IsNo30Selected = info.Data30;
                PowerTimingPolicy.MonthSelect.IsNo31Selected = info.Data31;

                // RepeatTypeIndex is cast straight to RepeatEnum, so the editor's index order must
                // match the enum's values; Edit casts back the same way.
                PowerTimingPolicy.RepeatType = (RepeatEnum)info.RepeatTypeIndex;
                if (PowerTimingPolicy.RepeatType == RepeatEnum.NoRepeat)
                {
                    // A non-repeating policy uses the start date for both ends, e.g. a start of
                    // 2024-03-05 gives the range "2024-03-05～2024-03-05".
                    PowerTimingPolicy.StartDate = info.EffectiveStartDateTime.ToString("yyyy-MM-dd");
                    PowerTimingPolicy.EndDate = info.EffectiveStartDateTime.ToString("yyyy-MM-dd");
                    PowerTimingPolicy.EffectDate = PowerTimingPolicy.StartDate + "～" + PowerTimingPolicy.EndDate;
                }
                else
                {
                    PowerTimingPolicy.StartDate = info.EffectiveStartDateTime.ToString("yyyy-MM-dd");
                    // A missing end date means the repeating policy never expires: IsPermanent is
                    // set, EndDate gets a fixed string, and the shown range ends with the
                    // localized forever text.
                    if (info.EffectiveEndDateTime == null)
                    {
                        PowerTimingPolicy.IsPermanent = true;
                        PowerTimingPolicy.EndDate = "4016-06-06";
                        PowerTimingPolicy.EffectDate = PowerTimingPolicy.StartDate + "～" + ResourceDictionaryManager.GetResource("Control_ForeverValid");
                    }
                    else
                    {
                        PowerTimingPolicy.IsPermanent = false;
                        // Otherwise the end date is formatted like the start date and IsPermanent
                        // is cleared, so Edit will pass this date back to the editor.
                        PowerTimingPolicy.EndDate = info.EffectiveEndDateTime?.ToString("yyyy-MM-dd");
                        PowerTimingPolicy.EffectDate = PowerTimingPolicy.StartDate + "～" + PowerTimingPolicy.EndDate;
                    }
                }
            }
        }

        #region 列表增删

        #region 增加

        /// <summary>
        /// Adds a default row, then recomputes the header checkbox, since a new unchecked row means
        /// not all rows are checked any more.
        /// </summary>
        private void OnAddItemCommand(object obj)
        {
            Add();

            CheckBoxAllStatusCheck();
        }

        /// <summary>
        /// Builds a new enabled policy with both times on, today as start and end, no repeat and a
        /// fresh GUID in Flag, selects it, then re-sorts the list.
        /// </summary>
        private void Add()
        {
            PowerTimingPolicyModel add = new PowerTimingPolicyModel();
            add.IsEnableBeginTime = true;
            add.BeginTime = GetBeginTime();
            add.IsEnableEndTime = true;
            add.EndTime = GetEndTime();
            add.ShowIcon = false;
            // Defaults to the first entry of PowerTypeList, or to type 0 and an empty name when
            // that list is empty.
            add.PowerType = PowerTypeList.Count > 0 ? PowerTypeList[0].DeviceType : 0;
            add.PowerName = PowerTypeList.Count > 0 ? PowerTypeList[0].PowerName : "";
            add.RepeatType = Brireria.UI.MonitorControl.Models.RepeatEnum.NoRepeat;
            add.StartDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            add.EndDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            add.EffectDate = add.StartDate + "～" + add.EndDate;
            add.IsUsed = true;
            add.Flag = System.Guid.NewGuid().ToString();

            PowerTimingPolicyList.Add(add);
            // Selecting the new row before SortList is fine because the new collection holds the
            // same object reference.
            PowerTimingPolicy = add;

            SortList();
        }

        #region 时间推导

        /// <summary>
        /// Start of a new row is one minute after the latest begin time in the list, or 08:00 for
        /// an empty list; e.g. rows at 08:00 and 09:30 give 09:31.
        /// </summary>
        private System.TimeSpan GetBeginTime()
        {
            System.TimeSpan ts = new(8, 0, 0);

            if (PowerTimingPolicyList.Any())
            {
                // Picks the first row whose BeginTime equals the maximum; Max is re-evaluated
                // inside the predicate for each row checked.
                var s = PowerTimingPolicyList.FirstOrDefault(p => p.BeginTime == PowerTimingPolicyList.Max(a => a.BeginTime));
                if (s != null)
                {
                    ts = s.BeginTime.Add(System.TimeSpan.FromMinutes(1)); ;
                }
            }

            return ts;
        }

        /// <summary>
        /// Same rule for the end time with an 18:00 default; e.g. a single row ending at 18:00
        /// gives 18:01.
        /// </summary>
        private System.TimeSpan GetEndTime()
        {
            System.TimeSpan ts = new(18, 0, 0);

            if (PowerTimingPolicyList.Any())
            {
                var s = PowerTimingPolicyList.FirstOrDefault(p => p.EndTime == PowerTimingPolicyList.Max(a => a.EndTime));
                if (s != null)
                {
                    ts = s.EndTime.Add(System.TimeSpan.FromMinutes(1)); ;
                }
            }
            return ts;
        }

        /// <summary>
        /// Replaces the list with a copy ordered by BeginTime, then renumbers Index from 1; e.g.
        /// begin times 10:00, 08:00 become rows 1 (08:00) and 2 (10:00).
        /// </summary>
        private void SortList()
        {
            PowerTimingPolicyList = new ObservableCollection<PowerTimingPolicyModel>(PowerTimingPolicyList.OrderBy(x => x.BeginTime));

            for (int i = 0; i < PowerTimingPolicyList?.Count; i++)
            {
                PowerTimingPolicyList[i].Index = (i + 1);
            }
        }

        #endregion

        #endregion

        #region 删除

        /// <summary>
        /// Removes every checked row; walking from the end keeps the indexes of rows not yet
        /// visited valid after each RemoveAt.
        /// </summary>
        private void OnDeleteCommand(object obj)
        {
            for (int i = PowerTimingPolicyList.Count - 1; i > -1; i--)
            {
                if (PowerTimingPolicyList[i].IsChecked)
                {
                    PowerTimingPolicyList.RemoveAt(i);
                }
            }

            // Renumbering is needed after removals, and the header checkbox becomes false when the
            // list ends up empty.
            SortList();

            CheckBoxAllStatusCheck();
        }

        #endregion

        #region 修改

        private void OnSelectionChangedCommand(object obj)
        {
            Edit();
        }

        /// <summary>
        /// Loads the selected policy into the repeat editor with isUpdataing set, so editor
        /// callbacks raised by these writes are not written back into the policy mid-copy.
        /// </summary>
        private void Edit()
        {
            if (RepeatUCViewMode != null && RepeatUCViewMode.RepeatModeInfo != null && PowerTimingPolicy != null)
            {
                isUpdataing = true;
                RepeatUCViewMode.RepeatModeInfo.Week1 = PowerTimingPolicy.WeekSelect.IsCheckedMon;
                RepeatUCViewMode.RepeatModeInfo.Week2 = PowerTimingPolicy.WeekSelect.IsCheckedTue;
                RepeatUCViewMode.RepeatModeInfo.Week3 = PowerTimingPolicy.WeekSelect.IsCheckedWed;
                RepeatUCViewMode.RepeatModeInfo.Week4 = PowerTimingPolicy.WeekSelect.IsCheckedThu;
                RepeatUCViewMode.RepeatModeInfo.Week5 = PowerTimingPolicy.WeekSelect.IsCheckedFri;
                RepeatUCViewMode.RepeatModeInfo.Week6 = PowerTimingPolicy.WeekSelect.IsCheckedSat;
                RepeatUCViewMode.RepeatModeInfo.Week7 = PowerTimingPolicy.WeekSelect.IsCheckedSun;

                RepeatUCViewMode.RepeatModeInfo.Data1 = PowerTimingPolicy.MonthSelect.IsNo1Selected;
                RepeatUCViewMode.RepeatModeInfo.Data2 = PowerTimingPolicy.MonthSelect.IsNo2Selected;
                RepeatUCViewMode.RepeatModeInfo.Data3 = PowerTimingPolicy.MonthSelect.IsNo3Selected;
                RepeatUCViewMode.RepeatModeInfo.Data4 = PowerTimingPolicy.MonthSelect.IsNo4Selected;
                RepeatUCViewMode.RepeatModeInfo.Data5 = PowerTimingPolicy.MonthSelect.IsNo5Selected;
                RepeatUCViewMode.RepeatModeInfo.Data6 = PowerTimingPolicy.MonthSelect.IsNo6Selected;
                RepeatUCViewMode.RepeatModeInfo.Data7 = PowerTimingPolicy.MonthSelect.IsNo7Selected;
                RepeatUCViewMode.RepeatModeInfo.Data8 = PowerTimingPolicy.MonthSelect.IsNo8Selected;
                RepeatUCViewMode.RepeatModeInfo.Data9 = PowerTimingPolicy.MonthSelect.IsNo9Selected;
                RepeatUCViewMode.RepeatModeInfo.Data10 = PowerTimingPolicy.MonthSelect.IsNo10Selected;
                RepeatUCViewMode.RepeatModeInfo.Data11 = PowerTimingPolicy.MonthSelect.IsNo11Selected;
                RepeatUCViewMode.RepeatModeInfo.Data12 = PowerTimingPolicy.MonthSelect.IsNo12Selected;
                RepeatUCViewMode.RepeatModeInfo.Data13 = PowerTimingPolicy.MonthSelect.IsNo13Selected;
                RepeatUCViewMode.RepeatModeInfo.Data14 = PowerTimingPolicy.MonthSelect.IsNo14Selected;
                RepeatUCViewMode.RepeatModeInfo.Data15 = PowerTimingPolicy.MonthSelect.IsNo15Selected;
                RepeatUCViewMode.RepeatModeInfo.Data16 = PowerTimingPolicy.MonthSelect.IsNo16Selected;
                RepeatUCViewMode.RepeatModeInfo.Data17 = PowerTimingPolicy.MonthSelect.IsNo17Selected;
                RepeatUCViewMode.RepeatModeInfo.Data18 = PowerTimingPolicy.MonthSelect.IsNo18Selected;
                RepeatUCViewMode.RepeatModeInfo.Data19 = PowerTimingPolicy.MonthSelect.IsNo19Selected;
                RepeatUCViewMode.RepeatModeInfo.Data20 = PowerTimingPolicy.MonthSelect.IsNo20Selected;
                RepeatUCViewMode.RepeatModeInfo.Data21 = PowerTimingPolicy.MonthSelect.IsNo21Selected;
                RepeatUCViewMode.RepeatModeInfo.Data22 = PowerTimingPolicy.MonthSelect.IsNo22Selected;
                RepeatUCViewMode.RepeatModeInfo.Data23 = PowerTimingPolicy.MonthSelect.IsNo23Selected;
                RepeatUCViewMode.RepeatModeInfo.Data24 = PowerTimingPolicy.MonthSelect.IsNo24Selected;
                RepeatUCViewMode.RepeatModeInfo.Data25 = PowerTimingPolicy.MonthSelect.IsNo25Selected;
                RepeatUCViewMode.RepeatModeInfo.Data26 = PowerTimingPolicy.MonthSelect.IsNo26Selected;
                RepeatUCViewMode.RepeatModeInfo.Data27 = PowerTimingPolicy.MonthSelect.IsNo27Selected;
                RepeatUCViewMode.RepeatModeInfo.Data28 = PowerTimingPolicy.MonthSelect.IsNo28Selected;
                RepeatUCViewMode.RepeatModeInfo.Data29 = PowerTimingPolicy.MonthSelect.IsNo29Selected;
                RepeatUCViewMode.RepeatModeInfo.Data30 = PowerTimingPolicy.MonthSelect.IsNo30Selected;
                RepeatUCViewMode.RepeatModeInfo.Data31 = PowerTimingPolicy.MonthSelect.IsNo31Selected;

                RepeatUCViewMode.RepeatModeInfo.RepeatTypeIndex = (int)PowerTimingPolicy.RepeatType;
                // For a non-repeating policy both editor dates come from StartDate; otherwise a
                // permanent policy gets a null end date, mirroring how RepeatWayChanged reads
                // them.
                if (PowerTimingPolicy.RepeatType == RepeatEnum.NoRepeat)
                {
                    // Convert.ToDateTime parses the yyyy-MM-dd strings that RepeatWayChanged and
                    // Add store.
                    RepeatUCViewMode.RepeatModeInfo.EffectiveStartDateTime = Convert.ToDateTime(PowerTimingPolicy.StartDate);
                    RepeatUCViewMode.RepeatModeInfo.EffectiveEndDateTime = Convert.ToDateTime(PowerTimingPolicy.StartDate);
                }
                else
                {
                    RepeatUCViewMode.RepeatModeInfo.EffectiveStartDateTime = Convert.ToDateTime(PowerTimingPolicy.StartDate);
                    if (PowerTimingPolicy.IsPermanent)
                        RepeatUCViewMode.RepeatModeInfo.EffectiveEndDateTime = null;
                    else
                        RepeatUCViewMode.RepeatModeInfo.EffectiveEndDateTime = Convert.ToDateTime(PowerTimingPolicy.EndDate);
                }

                isUpdataing = false;
            }
        }

        #endregion

        #region 选择

        /// <summary>
        /// Applies the header checkbox value to every row; isAllCheck stays true during the loop so
        /// per-row check handling is skipped.
        /// </summary>
        private void OnIsCheckedAllCommand(object obj)
        {
            isAllCheck = true;
            foreach (var item in PowerTimingPolicyList)
            {
                item.IsChecked = this.IsCheckedAll;
            }
            isAllCheck = false;
        }

        /// <summary>
        /// Sets the header checkbox to true only when every row is checked; with an empty list the
        /// loop does not run and the result is true.
        /// </summary>
        private void OnCheckUpCommand(object obj)
        {
            if (isAllCheck)
                return;

            var isChirld = true;
            foreach (var item in PowerTimingPolicyList)
            {
                if (!item.IsChecked)
                {
                    isChirld = false;//没有全选
                    break;
                }
            }

            IsCheckedAll = isChirld;
        }

        /// <summary>
        /// Unlike OnCheckUpCommand, an empty list here gives false, so after adding or deleting the
        /// header is never checked for an empty list.
        /// </summary>
        private void CheckBoxAllStatusCheck()
        {
            // 检查是否列表为空
            if (PowerTimingPolicyList.Count <= 0)
            {
                IsCheckedAll = false;  // 如果列表为空，则总选择框为未选中状态
            }
            else
            {
                // 否则根据列表中所有项的IsChecked属性值更新总选择框状态
                IsCheckedAll = PowerTimingPolicyList.All(item => item.IsChecked);
            }
        }

        #endregion

        #region 设置

        /// <summary>
        /// Saving starts only when IsExsitSameTime finds no repeated time; the save task is started
        /// without being awaited.
        /// </summary>
        private void OnConfirmCommand(object obj)
        {
            // 【1】 判断时间是否有交集
            if (IsExsitSameTime())
            {
                SetPowerPolicyInfo();
            }
        }

        /// <summary>
        /// Returns false and warns when a time repeats within rows of the same PowerName, and true
        /// when no such repeat exists.
        /// </summary>
        private bool IsExsitSameTime()
        {
            // 依次对比每一个设备的时间，判断是否冲突
            foreach (var item in PowerTimingPolicyList.GroupBy(p => p.PowerName))
            {
                //【1】 获取当前设备下的所有时间
                List<System.TimeSpan> timeNodes = new List<System.TimeSpan>();

                // Every enabled begin and end time goes into one list per device, so a begin time
                // equal to another row's end time, or a row's own begin equal to its end, also
                // counts as a repeat.
                foreach (var pItem in item)
                {
                    bool isSameTimeExsit = false;
                    // 添加时间前判断时间是否已经存在
                    if (pItem.IsEnableBeginTime)
                    {
                        if (!timeNodes.Contains(pItem.BeginTime))
                        {
                            timeNodes.Add(pItem.BeginTime);
                        }
                        else
                        {
                            isSameTimeExsit = true;// 规则重复
                        }
                    }

                    if (pItem.IsEnableEndTime)
                    {
                        if (!timeNodes.Contains(pItem.EndTime))
                        {
                            timeNodes.Add(pItem.EndTime);
                        }
                        else
                        {
                            isSameTimeExsit = true;// 规则重复
                        }
                    }

                    // The first repeated row stops the check, e.g. two rows for one device both
                    // beginning at 08:00 block the save and log that device's name.
                    if (isSameTimeExsit)
                    {
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_RuleExsit"), Brireria.UI.Common.Enum.ResultType.Warning, 3);

                        NLogHelper.LogError($"IsExsitSameTime == true, PowerName = {item.Key}");
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Saves relay policies and then Fun power policies; a failure in either shows an error for
        /// three and leaves IsSetSucceed false with the dialog open.
        /// </summary>
        private async Task SetPowerPolicyInfo()
        {
            IsSetSucceed = false;

            //【1.1.1】 设置继电器设备定时策略
            if (!await SetRelayPowerPolicyInfo())
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_TimeSetFail"), Brireria.UI.Common.Enum.ResultType.Error, 3);
                return;
            }

            //【1.1.2】 设置功放设备定时策略
            if (!await SetFunPowerPolicyInfo())
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_TimeSetFail"), Brireria.UI.Common.Enum.ResultType.Error, 3);
                return;
            }

            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_TimeSetSuccess"), ResultType.Success);

            IsSetSucceed = true;

            // The dialog is closed only after both saves succeeded; the null-conditional skips
            // closing when no window was given.
            _dialog?.Close();
        }

        private Task<bool> SetRelayPowerPolicyInfo()
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            // The whole list is passed to the relay conversion, which decides which rows belong to
            // the relay set.
            PowerService.Instance.SetRelayPowerPolicy(PowerConvertOld.ConvertRelayPower(PowerTimingPolicyList), (result) =>
            {
                if (result == null || !result.IsSuccess)
                {
                    // The callback shows its own failure message, and SetPowerPolicyInfo then
                    // shows a second one when it sees false.
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_SetFailedTip"), Brireria.UI.Common.Enum.ResultType.Error, 3);
                    tcs.SetResult(false);
                }
                else
                    tcs.SetResult(true);
            });

            return tcs.Task;
        }

        private Task<bool> SetFunPowerPolicyInfo()
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            // The Fun power conversion also receives PowerTypeList along with the full policy
            // list.
            PowerService.Instance.SetFunPowerPolicy(PowerConvertOld.ConvertFunPower(PowerTimingPolicyList, PowerTypeList), (result) =>
            {
                if (result == null || !result.IsSuccess)
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_SetFailedTip"), Brireria.UI.Common.Enum.ResultType.Error, 3);
                    tcs.SetResult(false);
                }
                else
                    tcs.SetResult(true);
            });

            return tcs.Task;
        }

        #endregion

        #endregion

        #endregion
    }
}
