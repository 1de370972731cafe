/*
 * Edits scheduled power on/off rules, in a dialog, for one device type, chosen by PowerType,
 * either on the device's current policy or in locally stored templates. GetPowerPolicyInfo loads
 * every label policy from PowerService. LoadFilterData then copies the in-use rules for the chosen
 * type into CurrentPowerTimingPolicyList, which is the one list the grid commands edit. Add and
 * delete copy that list back into the active target: the matching label policies or the selected
 * template, depending on IsCurrentExcuteSelected. A nested BrightTimeSetAddVM edits repeat days
 * and dates, with Edit and RepeatWayChanged copying in opposite directions. OnConfirmCommand
 * writes the templates to disk, merges the edited list into the label policies, sends them and
 * closes the dialog on success.
 */
using Brireria.Core.Device.Control.Power.Model;
using Brireria.Bll.Device.Control;
using Brireria.UI.Common.Component.Controls;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Uitls.Models;
using Brireria.UI.MonitorControl.DataConvert;
using Brireria.UI.MonitorControl.Models;
using Brireria.UI.MonitorControl.View.UserControlView.ControlChildView;
using Microsoft.Practices.Composite;
using Microsoft.Practices.Composite.Presentation.Commands;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Brireria.UI.MonitorControl.ViewModel.ControlChildVM
{
    /// <summary>
    /// View model for the dialog. LoadFilterData or GetPowerPolicyInfo must fill the lists, and
    /// PowerType must be set, before the grid and template commands give useful results, because
    /// every filter compares against PowerType.PowerName.
    /// </summary>
    public class PowerTimeSetVM:ViewModelBase
    {
        /// <summary>
        /// Upper bound on stored templates. CheckTemplateAddBtnStatus compares TemplateList.Count
        /// against it to enable or disable the add button.
        /// </summary>
        private const int MaxTemplateCount = 10;

        /// <summary>
        /// Optional owning window. SetPowerPolicyInfo closes it only after a successful send, and
        /// when it is null nothing is closed.
        /// </summary>
        private readonly Window _dialog;
        private ObservableCollection<PowerLabelPolicyModel> _allPowerLabelPolicyList = new();
        /// <summary>
        /// Working copy that the grid shows and that every add, delete, check and confirm operation
        /// acts on, whether it came from the device policy or from a template.
        /// </summary>
        private ObservableCollection<PowerTimingPolicyModel> _currentPowerTimingPolicyList = new ObservableCollection<PowerTimingPolicyModel>();
        /// <summary>
        /// The currently selected rule. RepeatWayChanged writes into it, and Edit reads from it.
        /// </summary>
        private PowerTimingPolicyModel _powerTimingPolicy = new PowerTimingPolicyModel();
        /// <summary>
        /// True while the device's current policy is shown, so UpdateCurrentList writes edits into
        /// AllPowerLabelPolicyList. False after a template is clicked, so edits go into
        /// TemplateModel instead.
        /// </summary>
        private bool _isCurrentExcuteSelected = true;

        private List<string> _commandTypeList = new List<string>();
        /// <summary>
        /// Set only for the length of Edit, so RepeatWayChanged ignores any callback raised while
        /// Edit copies the selected rule into the repeat editor.
        /// </summary>
        private bool isUpdataing = false;
        /// <summary>
        /// Set only while OnIsCheckedAllCommand sets every row's check state, so OnCheckUpCommand
        /// skips recomputing IsCheckedAll for each row.
        /// </summary>
        private bool isAllCheck = false;
        private bool _isCheckedAll;
        private string _editTip = string.Empty;
        private bool _isEdit;
        private BrightTimeSetAddView _repeatUCView;
        private BrightTimeSetAddVM _repeatUCViewMode;
        /// <summary>
        /// Reset to false at the start of SetPowerPolicyInfo and set to true only after the device
        /// accepts the policy, so callers can read the outcome after the dialog closes.
        /// </summary>
        public bool IsSetSucceed = false;

        private ObservableCollection<PowerButtonModel> _powerTypeList = new ObservableCollection<PowerButtonModel>();
        private PowerButtonModel _powerType = new PowerButtonModel();
        private ObservableCollection<TemplateModel> _templateList= new ObservableCollection<TemplateModel>();
        private TemplateModel _templateModel=new TemplateModel();
        private bool _isTemplateAddBtnEanbled;

        public PowerTimeSetVM( Window dialog = null)
        {
            _dialog = dialog;
            // The edit tip is read once from the localized resources and is not changed again in
            // this class.
            EditTip = ResourceDictionaryManager.GetResource("Control_EditOne");
            // The repeat editor view is created here, and its own DataContext supplies the nested
            // view model. If that DataContext is not a BrightTimeSetAddVM, the direct cast throws.
            // If it is null, RepeatUCViewMode stays null and Edit does nothing.
            _repeatUCView = new BrightTimeSetAddView();
            RepeatUCViewMode = ((BrightTimeSetAddVM)_repeatUCView.DataContext)!;
            if (RepeatUCViewMode != null && RepeatUCViewMode.RepeatModeInfo != null)
            {
                // Hooks the editor's change callback, so each change to repeat days or dates flows
                // back into the selected rule through RepeatWayChanged.
                RepeatUCViewMode.RepeatModeInfo.CallbackAction = RepeatUCViewMode_CallbackAction;
            }
            LoadCommandTypeList();

            // Templates are loaded from disk at construction, while device policies are loaded
            // only when LoadData or LoadFilterData is called.
            LoadLocalTemplateList();
        }

        public ObservableCollection<PowerLabelPolicyModel> AllPowerLabelPolicyList
        {
            get => _allPowerLabelPolicyList;
            set => SetProperty(ref _allPowerLabelPolicyList, value);
        }

        public ObservableCollection<PowerTimingPolicyModel> CurrentPowerTimingPolicyList
        {
            get => _currentPowerTimingPolicyList;
            set => SetProperty(ref _currentPowerTimingPolicyList, value);
        }

        public PowerTimingPolicyModel PowerTimingPolicy
        {
            get => _powerTimingPolicy;
            set
            {
                SetProperty(ref _powerTimingPolicy, value);
                // Any non-null selection turns on edit mode, and setting null turns it off.
                IsEdit = value != null;
            }
        }

        public bool IsCurrentExcuteSelected
        {
            get => _isCurrentExcuteSelected;
            set => SetProperty(ref _isCurrentExcuteSelected, value);
        }

        public List<string> CommandTypeList
        {
            get => _commandTypeList;
            set => SetProperty(ref _commandTypeList, value);
        }

        public bool IsCheckedAll
        {
            get => _isCheckedAll;
            set => SetProperty(ref _isCheckedAll, value);
        }

        /// <summary>
        /// 修改的提示
        /// </summary>
        public string EditTip
        {
            get => _editTip;
            set => SetProperty(ref _editTip, value);
        }

        public bool IsEdit
        {
            get => _isEdit;
            set => SetProperty(ref _isEdit, value);
        }

        public BrightTimeSetAddVM RepeatUCViewMode
        {
            get => _repeatUCViewMode;
            set => SetProperty(ref _repeatUCViewMode, value);
        }

        public ObservableCollection<PowerButtonModel> PowerTypeList
        {
            get => _powerTypeList;
            set => SetProperty(ref _powerTypeList, value);
        }

        public PowerButtonModel PowerType
        {
            get => _powerType;
            set
            {
                // A null from the binding is ignored, so the last chosen power type stays in
                // effect for all the filters that use PowerName and DeviceType.
                if (value == null)
                {
                    return;
                }
                SetProperty(ref _powerType, value);
            }
        }

        /// <summary>
        /// When true, CombinePowerLabelPolicy also sets Enable on the matching label policy before
        /// sending.
        /// </summary>
        public bool CheckMode { get; set; }

        public ObservableCollection<TemplateModel> TemplateList
        {
            get => _templateList;
            set => SetProperty(ref _templateList, value);
        }

        public TemplateModel TemplateModel
        {
            get => _templateModel;
            set => SetProperty(ref _templateModel, value);
        }

        public bool IsTemplateAddBtnEanbled
        {
            get => _isTemplateAddBtnEanbled;
            set => SetProperty(ref _isTemplateAddBtnEanbled, value);
        }

        /// <summary>
        /// Each getter builds a new DelegateCommand on every read. The commands hold no state of
        /// their own; all state lives in this view model's fields.
        /// </summary>
        public ICommand CurrentPolicyCommand => new DelegateCommand<object>(OnCurrentPolicyCommand);
        public ICommand ClickTemplateCommand => new DelegateCommand<object>(OnClickTemplateCommand);
        public ICommand AddTemplateCommand => new DelegateCommand<object>(OnAddTemplateCommand);
        public ICommand EditTemplateCommand => new DelegateCommand<object>(OnEditTemplateCommand);
        public ICommand DeleteTemplateCommand => new DelegateCommand<object>(OnDeleteTemplateCommand);

        public ICommand AddItemCommand => new DelegateCommand<object>(OnAddItemCommand);
        public ICommand DeleteCommand => new DelegateCommand<object>(OnDeleteCommand);
        public ICommand SelectionChangedCommand => new DelegateCommand<object>(OnSelectionChangedCommand);
        public ICommand IsCheckedAllCommand => new DelegateCommand<object>(OnIsCheckedAllCommand);
        public ICommand CheckUpCommand => new DelegateCommand<object>(OnCheckUpCommand);
        public ICommand ConfirmCommand => new DelegateCommand<object>(OnConfirmCommand);

        /// <summary>
        /// 获取本地存储里的模板
        /// </summary>
        private void LoadLocalTemplateList()
        {
            // Templates for all device types share the one file given by GetPowerPolicy(""), and
            // SaveTemplate writes the whole list back to that same path.
            var templateList = FileManager.ObjectFromFile<ObservableCollection<TemplateModel>>(Config.CommonFolderHelper.GetPowerPolicy(""));
            // When the read returns null, the empty collection from the field initializer is kept,
            // so TemplateList is never null here.
            if (templateList != null)
            {
                TemplateList = templateList;
            }
            // Refreshes the add button state for the loaded count, for example 10 stored templates
            // disable it.
            CheckTemplateAddBtnStatus();
        }

        public void LoadData()
        {
            // Starts the fetch without awaiting it, so LoadData returns before the lists are
            // filled.
            GetPowerPolicyInfo();
        }

        public void LoadCommandTypeList()
        {
            // The list is cleared first, so repeated calls keep exactly two entries: the localized
            // open label, then the close label.
            CommandTypeList.Clear();
            CommandTypeList.Add(ResourceDictionaryManager.GetResource("Control_MFN_Grid_Btn_Open"));
            CommandTypeList.Add(ResourceDictionaryManager.GetResource("Control_MFN_Grid_Btn_Close"));
        }

        public void LoadFilterData(ObservableCollection<PowerLabelPolicyModel> powerLabelPolicyModel)
        {
            // The list is cleared before refilling, because LoadCurrentPowerLabelPolicy only
            // appends.
            CurrentPowerTimingPolicyList.Clear();
            // When called from GetPowerLabelPolicyInfo, the argument is the same collection
            // already held, so this assignment keeps the same reference.
            AllPowerLabelPolicyList = powerLabelPolicyModel;
            LoadCurrentPowerLabelPolicy();
            // Showing the device policy makes later adds and deletes write back into
            // AllPowerLabelPolicyList rather than into a template.
            IsCurrentExcuteSelected = true;
        }

        /// <summary>
        /// 加载当前执行的定时定量控制列表
        /// </summary>
        private void LoadCurrentPowerLabelPolicy()
        {
            // Appends, without clearing, every rule that is marked IsUsed from each label policy
            // whose Type equals the selected PowerName. Rules of other types, and unused rules,
            // are left out of the grid.
            foreach (var policy in AllPowerLabelPolicyList)
            {
                if (policy.Type == PowerType.PowerName)
                {
                    foreach (var modelItem in policy.PowerTimingPolicyList)
                    {
                        if (modelItem.IsUsed) 
                        {
                            CurrentPowerTimingPolicyList.Add(modelItem);
                        }
                    }
                }
            }

        }
         /// <summary>
        /// 获取开关机定时控制策略
        /// </summary>
        /// <returns></returns>
        public async Task<bool> GetPowerPolicyInfo()
        {
            // The completion source is already set by the time its Result is read, so the read
            // returns immediately and the method simply yields the fetch outcome.
            var tcs = new TaskCompletionSource<bool>();
            // The list is cleared before the fetch, because the callback in
            // GetPowerLabelPolicyInfo appends to the same collection.
            AllPowerLabelPolicyList.Clear();
            // On failure the user sees one error message, and the lists stay as cleared, or as the
            // callback left them.
            if (!await GetPowerLabelPolicyInfo())
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_GetInfoFail"), ResultType.Error);
                tcs.SetResult(false);
                return tcs.Task.Result;
            }
            tcs.SetResult(true);
            return tcs.Task.Result;
        }
        private Task<bool> GetPowerLabelPolicyInfo()
        {
            var tcs = new TaskCompletionSource<bool>();
            // Turns the callback-based service call into a task, which completes when the callback
            // calls SetResult.
            PowerService.Instance.GetPowerLabelConfigPolicy(result =>
            {
                if (result != null && result.IsSuccess)
                {
                    // A successful reply with null Data still completes as true, but leaves the
                    // lists empty.
                    if (result.Data != null)
                    {
                        var data = result.Data;
                        if (data != null)
                        {
                            AllPowerLabelPolicyList.AddRange(PowerConvert.AnalysPowerLabelConfig(data.LabelConfigs));
                            // Converts the reply's label configs, appends them, and then rebuilds
                            // the grid for the selected power type.
                            LoadFilterData(AllPowerLabelPolicyList);
                        }
                    }
                    tcs.SetResult(true);
                }
                else
                {
                    tcs.SetResult(false);
                }
            });
            return tcs.Task;
        }

        /// <summary>
        /// Receives each change from the repeat editor and passes it on to RepeatWayChanged.
        /// </summary>
        private void RepeatUCViewMode_CallbackAction(RepeatMode mode)
        {
            RepeatWayChanged(mode);
        }

        /// <summary>
        /// 重复方式改变
        /// </summary>
        private void RepeatWayChanged(RepeatMode info)
        {
            // Skips the copy while Edit is filling the editor, so the selected rule is not
            // overwritten by its own values.
            if (isUpdataing) return;

            if (PowerTimingPolicy != null)
            {
                // Week1 to Week7 map to Monday through Sunday, and Data1 to Data31 map to days 1
                // through 31 of the month. Edit uses the same mapping in reverse.
                PowerTimingPolicy.WeekSelect.IsCheckedMon = info.Week1;
                PowerTimingPolicy.WeekSelect.IsCheckedTue = info.Week2;
                PowerTimingPolicy.WeekSelect.IsCheckedWed = info.Week3;
                PowerTimingPolicy.WeekSelect.IsCheckedThu = info.Week4;
                PowerTimingPolicy.WeekSelect.IsCheckedFri = info.Week5;
                PowerTimingPolicy.WeekSelect.IsCheckedSat = info.Week6;
                PowerTimingPolicy.WeekSelect.IsCheckedSun = info.Week7;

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

                // The editor's RepeatTypeIndex is cast straight to RepeatEnum, so the editor's
                // index order must match the enum's numeric values. Edit casts it back the same
                // way.
                PowerTimingPolicy.RepeatType = (RepeatEnum)info.RepeatTypeIndex;
                // A non-repeating rule uses only the start date, so start and end are equal and
                // EffectDate shows "d～d" for that single day.
                if (PowerTimingPolicy.RepeatType == RepeatEnum.NoRepeat)
                {
                    PowerTimingPolicy.StartDate = info.EffectiveStartDateTime.ToString("yyyy-MM-dd");
                    PowerTimingPolicy.EndDate = info.EffectiveStartDateTime.ToString("yyyy-MM-dd");
                    PowerTimingPolicy.EffectDate = PowerTimingPolicy.StartDate + "～" + PowerTimingPolicy.EndDate;
                }
                else
                {
                    PowerTimingPolicy.StartDate = info.EffectiveStartDateTime.ToString("yyyy-MM-dd");
                    // A null end date from the editor marks the rule as permanent. Edit turns
                    // IsPermanent back into a null end, so this state survives being shown and
                    // edited again.
                    if (info.EffectiveEndDateTime == null)
                    {
                        PowerTimingPolicy.IsPermanent = true;
                        // A permanent rule stores this fixed end date string, and its display text
                        // pairs the start date with the localized "forever" resource.
                        PowerTimingPolicy.EndDate = "4016-06-06";
                        PowerTimingPolicy.EffectDate = PowerTimingPolicy.StartDate + "～" + ResourceDictionaryManager.GetResource("Control_ForeverValid");
                    }
                    else
                    {
                        PowerTimingPolicy.IsPermanent = false;
                        // EffectDate is built as start, "～", then end, each in yyyy-MM-dd form.
                        PowerTimingPolicy.EndDate = info.EffectiveEndDateTime?.ToString("yyyy-MM-dd");
                        PowerTimingPolicy.EffectDate = PowerTimingPolicy.StartDate + "～" + PowerTimingPolicy.EndDate;
                    }

                }
            }
        }

        private void OnCurrentPolicyCommand(object obj)
        {
            // Rebuilds the grid from the label policies already in memory, so edits that earlier
            // add or delete commands wrote back are included, and no server call is made.
            CurrentPowerTimingPolicyList.Clear();
            LoadCurrentPowerLabelPolicy();
            // Clears every template's highlight, so no template appears active while the device
            // policy is shown.
            foreach (var item in TemplateList)
            {
                item.IsSelected = false;
            }
            // All row checks are cleared and then IsCheckedAll is recomputed, which gives false.
            ResetAllCheckBox();
            CheckBoxAllStatusCheck();
        }
        private void OnClickTemplateCommand(object obj)
        {
            if (obj is TemplateModel template)
            {
                // The clicked template becomes the target for UpdateItemToCurrentTemplateList.
                TemplateModel = template;
                foreach (var item in TemplateList)
                {
                    item.IsSelected = false;
                }
                // All templates were just deselected, so this toggle always leaves the clicked one
                // selected, even if it was selected before the click.
                template.IsSelected = !template.IsSelected;
                // From here on, adds and deletes write into the template rather than into the
                // device policy.
                IsCurrentExcuteSelected = false;
                //切换模板
                LoadTemplatePolicyList(template);
                // Rows are unchecked after the switch, so a delete cannot remove rows that were
                // checked in the previous view.
                ResetAllCheckBox();
                CheckBoxAllStatusCheck();
            }
        }

        private void LoadTemplatePolicyList(TemplateModel templateModel)
        {
            CurrentPowerTimingPolicyList.Clear();
            // The grid is filled from the template's rule list.
            CurrentPowerTimingPolicyList.AddRange(templateModel.PowerTimingPolicyList);
            foreach (var item in CurrentPowerTimingPolicyList)
            {
                // Each template rule is stamped with the currently selected power name and device
                // type, so a template can be applied to whichever type is active.
                item.PowerName = PowerType.PowerName;
                item.PowerType = PowerType.DeviceType;
            }
        }

        private void OnAddTemplateCommand(object obj)
        {
            // Picks the first free numbered name. The new template starts without rules, and it
            // stays in memory until OnConfirmCommand calls SaveTemplate.
            string newName = GetValidTemplateName(TemplateList);
            TemplateList.Add(new TemplateModel()
            {
                Name = newName
            });
            // After this add, the button is disabled once the count reaches MaxTemplateCount, for
            // example 10 of 10.
            CheckTemplateAddBtnStatus();
        }
        /// <summary>
        /// 检查模板添加按钮状态
        /// </summary>
        private void CheckTemplateAddBtnStatus()
        {
            // Enabled while fewer than MaxTemplateCount templates exist, so 9 enables the button
            // and 10 disables it.
            IsTemplateAddBtnEanbled = TemplateList.Count < MaxTemplateCount;
        }

        private void SaveTemplate()
        {
            // Serializes the entire TemplateList, including every template's rules, and overwrites
            // the shared template file.
            string json = JsonConvert.SerializeObject(TemplateList, Formatting.Indented);
            FileManager.WriteToFile(Config.CommonFolderHelper.GetPowerPolicy(""), json);
        }

        private string GetValidTemplateName(ObservableCollection<TemplateModel> templateList)
        {
            string newName;
            string baseName = ResourceDictionaryManager.GetResource("Control_PowerPolicyTemplate");
            int index = 1;

            // Tries base+1, base+2 and so on until no template has that exact name. With base "T"
            // and existing "T1" and "T2" the result is "T3". With only "T2" present the result is
            // "T1".
            do
            {
                newName = $"{baseName}{index}";
                index++;
            }
            while (templateList.Any(t => t.Name == newName));

            return newName;
        }

        private void OnEditTemplateCommand(object obj)
        {
            if (obj is TemplateButtonControl control)
            {
                if (control.DataContext is TemplateModel templateModel)
                {
                    // Surrounding spaces are trimmed before validation. The original name is taken
                    // from the control, so a rejected rename can be undone.
                    string newName = control.TemplateName.Trim();
                    // The duplicate check that follows compares by exact string and skips the
                    // edited template itself by reference, so keeping the same name passes.
                    string oldName = control._originalTemplateName;
                    // 检查重名
                    if (TemplateList.FirstOrDefault(t => t.Name == newName && t != control.DataContext) != null)
                    {
                        // 提示重名
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Program_NameExists"), ResultType.Error);
                        // On a duplicate, the error is shown and the template's name is restored
                        // to what it was before editing.
                        templateModel.Name = oldName;
                        return;
                    }

                    // 检查空白或非法字符
                    if (!RegexHelper.IsTryMatch(newName, @"^[\p{L}\p{N}\p{M} ~!@#\$^&\-_+=.]{1,64}$"))
                    {
                        // The pattern allows 1 to 64 letters, digits, combining marks, spaces and
                        // the listed symbols, so a name that is empty after trimming, or that
                        // contains a slash, is rejected and the old name is restored.
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Common_RenameFailed"), ResultType.Error);
                        templateModel.Name = oldName;
                        return;
                    }

                    // The rename is kept only in memory until OnConfirmCommand saves the template
                    // file.
                    templateModel.Name = newName;
                }
            }
            return;
        }

        private void OnDeleteTemplateCommand(object obj)
        {
            if(obj is TemplateModel templateModel)
            {
                // Removes the template by reference. It disappears from disk only when the next
                // confirm calls SaveTemplate.
                TemplateList.Remove(templateModel);
            }
            // Deleting re-enables the add button once the count drops below MaxTemplateCount.
            CheckTemplateAddBtnStatus();
            return;
        }
        private void OnAddItemCommand(object obj)
        {
            Add();
            // Adding an unchecked row makes IsCheckedAll false whenever the list was not empty.
            CheckBoxAllStatusCheck();
        }

        private void Add()
        {

            PowerTimingPolicyModel powerTiming = new PowerTimingPolicyModel();
            // The new rule starts one minute after the latest begin time in the grid, or at 08:00
            // when the grid is empty.
            powerTiming.BeginTime = GetBeginTime();
            powerTiming.ShowIcon = false;
            powerTiming.PowerType = PowerType.DeviceType;
            powerTiming.PowerName = PowerType.PowerName;
            // New rules default to a non-repeating, in-use rule that is valid for today only.
            powerTiming.RepeatType = RepeatEnum.NoRepeat;
            powerTiming.StartDate = DateTime.Now.ToString("yyyy-MM-dd");
            powerTiming.EndDate = DateTime.Now.ToString("yyyy-MM-dd");
            powerTiming.EffectDate = powerTiming.StartDate + "～" + powerTiming.EndDate;
            powerTiming.IsUsed = true;
            CurrentPowerTimingPolicyList.Add(powerTiming);
            // The target list is written before the new rule is selected, so the device policy or
            // template already holds it.
            UpdateCurrentList();
            // Selecting the new rule sets IsEdit. The repeat editor is refreshed only through
            // Edit, which OnSelectionChangedCommand calls.
            PowerTimingPolicy = powerTiming;
            SortList();
        }

        private void UpdateCurrentList()
        {
            // The target is chosen by the view currently shown: the device policy or the selected
            // template.
            if (IsCurrentExcuteSelected)
            {
                UpdateItemToCurrentExcuteList();
            }
            else
            {
                UpdateItemToCurrentTemplateList();
            }
        }

        private void UpdateItemToCurrentExcuteList()
        {
            // Replaces the rules of every label policy whose Type matches the selected power name
            // with the grid's whole list. This includes rules that LoadCurrentPowerLabelPolicy
            // filtered out as unused.
            foreach (var policy in AllPowerLabelPolicyList)
            {
                if (policy.Type == PowerType.PowerName)
                {
                    policy.PowerTimingPolicyList.Clear();
                    policy.PowerTimingPolicyList.AddRange(CurrentPowerTimingPolicyList);
                }
            }
        }

        private void UpdateItemToCurrentTemplateList()
        {
            // Overwrites the selected template's rules with the grid contents. Before any template
            // is clicked, this is the blank TemplateModel created by the field initializer.
            TemplateModel.PowerTimingPolicyList.Clear();
            TemplateModel.PowerTimingPolicyList.AddRange(CurrentPowerTimingPolicyList);
        }

        /// <summary>
        /// 获得开始时间
        /// </summary>
        /// <returns></returns>
        private TimeSpan GetBeginTime()
        {
            // The default is 08:00. Otherwise it takes the latest BeginTime plus one minute, for
            // example 08:00 and 09:30 give 09:31. A latest time of 23:59 gives a TimeSpan of one
            // day, not 00:00.
            TimeSpan time = new TimeSpan(8, 0, 0);
            if (CurrentPowerTimingPolicyList.Any())
            {
                var model = CurrentPowerTimingPolicyList.FirstOrDefault(p => p.BeginTime == CurrentPowerTimingPolicyList.Max(a => a.BeginTime));
                if (model != null)
                {
                    time = model.BeginTime.Add(TimeSpan.FromMinutes(1));
                }
            }
            return time;

        }
        /// <summary>
        /// 获得结束时间
        /// </summary>
        /// <returns></returns>
        private TimeSpan GetEndTime()
        {
            // The same scheme on EndTime, with 18:00 as the default, for example a latest end of
            // 18:00 gives 18:01.
            TimeSpan time = new TimeSpan(18, 0, 0);
            if (CurrentPowerTimingPolicyList.Any())
            {
                var model = CurrentPowerTimingPolicyList.FirstOrDefault(p => p.EndTime == CurrentPowerTimingPolicyList.Max(a => a.EndTime));
                if (model != null)
                {
                    time = model.EndTime.Add(TimeSpan.FromMinutes(1));
                }
            }
            return time;
        }
        private void SortList()
        {
        }
        private void OnDeleteCommand(object obj)
        {
            // Walks from the last index down, so RemoveAt does not shift rows that have not been
            // visited yet.
            for (int i = CurrentPowerTimingPolicyList.Count - 1; i > -1; i--)
            {
                if (CurrentPowerTimingPolicyList[i].IsChecked == true)
                {
                    CurrentPowerTimingPolicyList.RemoveAt(i);
                }
            }
            // The shortened list is written back to the device policy or the template shown.
            UpdateCurrentList();
            SortList();
            CheckBoxAllStatusCheck();
        }

        private void OnSelectionChangedCommand(object obj)
        {
            Edit();
        }
        private void Edit()
        {
            // Copies the selected rule into the repeat editor, which is the reverse of
            // RepeatWayChanged. Without a rule or an editor nothing changes.
            if (RepeatUCViewMode != null && RepeatUCViewMode.RepeatModeInfo != null)
            {
                if (PowerTimingPolicy != null)
                {
                    // Raised before the copy and lowered after it, so editor callbacks fired by
                    // these assignments are ignored.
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

                    if (PowerTimingPolicy.RepeatType == RepeatEnum.NoRepeat)
                    {
                        // Convert.ToDateTime parses the stored date strings, so a StartDate or
                        // EndDate that cannot be parsed throws here.
                        RepeatUCViewMode.RepeatModeInfo.EffectiveStartDateTime = Convert.ToDateTime(PowerTimingPolicy.StartDate);
                        RepeatUCViewMode.RepeatModeInfo.EffectiveEndDateTime = Convert.ToDateTime(PowerTimingPolicy.StartDate);
                    }
                    else
                    {
                        RepeatUCViewMode.RepeatModeInfo.EffectiveStartDateTime = Convert.ToDateTime(PowerTimingPolicy.StartDate);

                        if (PowerTimingPolicy.IsPermanent)
                        {
                            // A permanent rule gives the editor a null end date, and
                            // RepeatWayChanged turns that back into IsPermanent.
                            RepeatUCViewMode.RepeatModeInfo.EffectiveEndDateTime = null;
                        }
                        else
                        {
                            RepeatUCViewMode.RepeatModeInfo.EffectiveEndDateTime = Convert.ToDateTime(PowerTimingPolicy.EndDate);
                        }
                    }
                    isUpdataing = false;
                }

            }
        }

        private void OnIsCheckedAllCommand(object obj)
        {
            isAllCheck = true;
            // Applies the current IsCheckedAll value to every row. The flag stops the per-row
            // check commands from recomputing it during the loop.
            foreach (var item in CurrentPowerTimingPolicyList)
            {
                item.IsChecked = IsCheckedAll;
            }
            isAllCheck = false;
        }

        private void OnCheckUpCommand(object obj)
        {
            // Row check changes that arrive during a select-all are skipped. Individual clicks
            // recompute the header state.
            if (isAllCheck)
            {
                return;
            }
            CheckBoxAllStatusCheck();
        }

        /// <summary>
        /// 重置checkbox状态
        /// </summary>
        private void ResetAllCheckBox()
        {
            foreach (var item in CurrentPowerTimingPolicyList)
            {
                item.IsChecked = false;
            }
        }

        private void CheckBoxAllStatusCheck()
        {
            // An empty grid gives false. Without this branch, All over zero rows would return true
            // and show the header as checked.
            if (CurrentPowerTimingPolicyList.Count > 0)
            {
                IsCheckedAll = CurrentPowerTimingPolicyList.All(item => item.IsChecked);
            }
            else
            {
                IsCheckedAll = false;
            }
        }



        
        private void OnConfirmCommand(object obj)
        {
            // Continues only when no two rules share a begin time. The template file is written
            // before the send and is not rolled back if the send fails.
            if(IsExsitSameTime())
            {
                SaveTemplate();
                // The returned task is not awaited, so this command returns before the device
                // replies.
                SetPowerPolicyInfo();
            }
        }
        /// <summary>
        /// 存在同一时间不发送
        /// </summary>
        private bool IsExsitSameTime()
        {
            // Collects the distinct begin times and returns true when there are as many as there
            // are rules. For 08:00, 08:00 and 09:00, 2 distinct times against 3 rules gives false
            // and shows an error. Only BeginTime is compared, not repeat days or dates.
            List<TimeSpan> timeSpanCollection = new List<TimeSpan>();
            for (int i = 0; i < CurrentPowerTimingPolicyList.Count; i++)
            {
                if (!timeSpanCollection.Contains(CurrentPowerTimingPolicyList[i].BeginTime))
                {
                    timeSpanCollection.Add(CurrentPowerTimingPolicyList[i].BeginTime);
                }
            }
            if (timeSpanCollection.Count != CurrentPowerTimingPolicyList.Count)
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_RuleExsit"), ResultType.Error);
                return false;
            }
            return true;
        }
        /// <summary>
        /// 保存可能会修改总模板
        /// </summary>
        private ObservableCollection<PowerLabelPolicyModel> CombinePowerLabelPolicy(ObservableCollection<PowerLabelPolicyModel> allPowerLabelPolicyList,ObservableCollection<PowerTimingPolicyModel> currentPowerTimingPolicyList)
        {
            // Only the first label policy matching the selected power name is changed, and it is
            // mutated in place, so the source list already holds the new rules even if the send
            // later fails.
            ObservableCollection<PowerLabelPolicyModel> resultCollection = new ObservableCollection<PowerLabelPolicyModel>();
            var model = allPowerLabelPolicyList.FirstOrDefault(p => p.Type == PowerType.PowerName);
            if (model != null)
            {
                if (CheckMode)
                {
                    model.Enable = true;
                }
                model.PowerTimingPolicyList.Clear();
                // Takes the grid contents, which are the template's rules when a template is
                // shown, so confirming while a template is selected sends that template as the
                // device's rules.
                model.PowerTimingPolicyList.AddRange(currentPowerTimingPolicyList);
                resultCollection.Add(model);
            }
            // The result lists the matching policy first and then every non-matching one. Any
            // further policies that match the name are not included.
            foreach (var policy in allPowerLabelPolicyList)
            {
                if (policy.Type!= PowerType.PowerName)
                {
                    resultCollection.Add(policy);
                }
            }
            return resultCollection;
        }
        /// <summary>
        /// 设置开关机定时控制信息
        /// </summary>
        public async Task<bool> SetPowerPolicyInfo()
        {
            var tcs = new TaskCompletionSource<bool>();
            // Cleared first, so a failed send leaves IsSetSucceed false.
            IsSetSucceed = false;
            var allPolicy = CombinePowerLabelPolicy(AllPowerLabelPolicyList, CurrentPowerTimingPolicyList);
            // A failure can show two messages: Control_SetFailedTip from SetPowerLabelPolicyInfo
            // and Control_TimeSetFail here.
            if (!await SetPowerLabelPolicyInfo(allPolicy))
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_TimeSetFail"), ResultType.Error);
                tcs.SetResult(false);
                return tcs.Task.Result;
            }
            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_TimeSetSuccess"), ResultType.Success);
            // On success the merged collection replaces the loaded one, then the dialog, if any,
            // is closed.
            AllPowerLabelPolicyList = allPolicy;
            IsSetSucceed = true;
            tcs.SetResult(true);
            _dialog?.Close();
            return tcs.Task.Result;
        }

        private Task<bool> SetPowerLabelPolicyInfo(ObservableCollection<PowerLabelPolicyModel> powerTimingPolicyList)
        {
            var tcs = new TaskCompletionSource<bool>();
            // Converts the merged label policies to the service format and completes the task from
            // the service callback, with true only for a non-null successful result.
            PowerService.Instance.SetPowerLabelConfigPolicy(PowerConvert.ConvertPowerLabel(powerTimingPolicyList), result =>
            {
                if (result != null && result.IsSuccess)
                {
                    tcs.SetResult(true);
                }
                else
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_SetFailedTip"), ResultType.Error);
                    tcs.SetResult(false);
                }
            });
            return tcs.Task;
        }
    }

}
