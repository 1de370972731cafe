/*
 * Backs a WPF list of the locally stored schedules for the device chosen in a tree. It loads
 * schedule records through ScheduleListService and wraps them as ScheduleModel rows. The user can
 * filter, search, select, create, copy, rename, delete, import, export and prepare USB-disk play
 * from that list. _allScheduleModel is the master list, FilterSchedules splits it into
 * _currentScheduleModel and _otherScheduleModel by whether each row's resolution matches the
 * device, and ScheduleLists is the collection the view binds to, rebuilt from one of those lists.
 * Selecting a row marks it in both ScheduleLists and the master list and hands the stored record
 * to LoadEditPageAction, while imports and exports run through TaskAsyncHelper behind a modal
 * ProgressWindow.
 */
using Brireria.Core.Program.Model.Data;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.WindowsAPICodePack.Dialogs;
using brireria.Core.Device.Model.Device;
using Brireria.Base.Log;
using Brireria.Base.TrackingPoint;
using Brireria.Base.TrackingPoint.Helper;
using Brireria.Base.TrackingPoint.Models.Enums;
using Brireria.Base.TrackingPoint.Models.Properties;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models;
using Brireria.Bll;
using BLL.Program;
using Brireria.Bll.ProgramScheduleCommon;
using Brireria.Bll.Schedule;
using Brireria.UI.Common.Component.Controls;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Schedule.Models;
using Brireria.UI.Schedule.Helper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Brireria.UI.Device.ViewModel;
using Brireria.Bll.Model.Device;
using Brireria.Bll.Device;

namespace Brireria.UI.Schedule.ViewModel.LeftProgramList
{
    /// <summary>
    /// The OnTreeItemSelectChanged override below is the entry point that supplies the device and
    /// triggers each list load; until it runs, loading yields no rows and creating a schedule
    /// fails.
    /// </summary>
    public class LocalScheduleListUCViewModel : Brireria.UI.Common.ViewModel.UiDeviceSelectedViewModel
    {
        /// <summary>
        /// Wires tree selection to a reload, and subscribes to two outside notifications that keep
        /// the existing rows current without reloading from the database.
        /// </summary>
        public LocalScheduleListUCViewModel() :
            base(needLoad: true)
        {
            _onTreeItemSelectChangedAction = LoadScheduleListFromDB;
            // Assigning with = replaces whatever handler ScheduleConst.ScheduleDataChanged held,
            // so the handler from the most recently constructed instance takes the place of any
            // earlier one.
            ScheduleConst.ScheduleDataChanged = (schedule) =>
            {
                // A schedule that is not among the shown rows is ignored, and only the Size of the
                // matching row changes, not its name or resolution.
                var model = ScheduleLists?.FirstOrDefault(r => r.Uuid == schedule.Uuid);
                if (model == null)
                    return;

                model.Size = schedule.FileSize;
            };

            // Re-assigning the same collection by way of null makes ScheduleLists raise two change
            // notifications, so the view rebinds its rows under the new theme.
            Config.CommonAppConfig.AppThemeTypeChanged += (s, e) =>
            {
                var list = ScheduleLists;
                ScheduleLists = null;
                ScheduleLists = list;
            };
        }
        /// <summary>
        /// Preference key shared by the import and export folder pickers, so whichever of them last
        /// confirmed a folder sets the starting folder for both.
        /// </summary>
        public const string ConfigKey_LastProgramExportPath = "LastProgramExportPath";

        /// <summary>
        /// 右键菜单未处理的操作
        /// </summary>
        protected Action<string, int, string> RightButtonAction;

        /// <summary>
        /// 树形菜单选择变化后的处理
        /// </summary>
        protected Action _onTreeItemSelectChangedAction;

        /// <summary>
        /// 查看排期详情
        /// </summary>
        public Action<ScheduleData> LoadEditPageAction { get; set; }

        /// <summary>
        /// 排期重命名后的回调
        /// </summary>
        public Action<string, string> RenameScheduleNameAction { get; set; }
        #region "属性"

        bool _isAll;
        /// <summary>
        /// 全部
        /// </summary>
        public bool IsAll
        {
            get { return _isAll; }
            set
            {
                // Refreshes only when the value really changed, unlike IsCurrent and IsOther.
                // Example: LoadScheduleListFromDB assigning true while IsAll is already true does
                // not rebuild ScheduleLists.
                if (SetProperty(ref _isAll, value))
                    SelectionChangedT();
            }
        }

        bool _isCurrent;
        /// <summary>
        /// 当前分辨率
        /// </summary>
        public bool IsCurrent
        {
            get { return _isCurrent; }
            set
            {
                // Refreshes even when the value is unchanged, so every assignment rebuilds
                // ScheduleLists and reapplies the search.
                SetProperty(ref _isCurrent, value);
                SelectionChangedT();
            }
        }

        bool _isOther;
        /// <summary>
        /// 其他分辨率
        /// </summary>
        public bool IsOther
        {
            get { return _isOther; }
            set
            {
                // Like IsCurrent, this refreshes on every assignment, whether or not the value
                // changed.
                SetProperty(ref _isOther, value);
                SelectionChangedT();
            }
        }

        /// <summary>
        /// 根据筛选条件过滤排期数据
        /// </summary>
        private void FilterSchedules()
        {
            // "当前":排期分辨率和当前终端大小一样
            _currentScheduleModel = _allScheduleModel.Where(x => !x.IsOther).ToList();
            // "其他":排期分辨率和当前终端大小不一样
            _otherScheduleModel = _allScheduleModel.Where(x => x.IsOther).ToList();
        }

        /// <summary>
        /// 根据过滤条件获取可用的排期列表
        /// </summary>
        private List<ScheduleModel> GetFilterSchedules()
        {
            // IsCurrent takes precedence over IsOther, and the full list is returned when neither
            // is set, whatever IsAll holds. Example: with IsCurrent and IsOther both true, only
            // the matching-resolution rows are returned.
            if (IsCurrent)
                return _currentScheduleModel;
            else if (IsOther)
                return _otherScheduleModel;
            else
                return _allScheduleModel;
        }

        /// <summary>
        /// 刷新导入列表状态
        /// </summary>
        private void SelectionChangedT()
        {
            // Builds a fresh ObservableCollection rather than clearing the old one, so the view
            // gets a new source. The rows are the same ScheduleModel instances held in the
            // filtered lists, so flags set on them stay in step. The precedence is the same as in
            // GetFilterSchedules.
            if (IsCurrent)
            {
                ObservableCollection<ScheduleModel> currentModels = new ObservableCollection<ScheduleModel>();
                foreach (var model in _currentScheduleModel)
                {
                    currentModels.Add(model);
                }
                ScheduleLists = currentModels;
            }
            else if (IsOther)
            {
                ObservableCollection<ScheduleModel> otherModels = new ObservableCollection<ScheduleModel>();
                foreach (var model in _otherScheduleModel)
                {
                    otherModels.Add(model);
                }
                ScheduleLists = otherModels;
            }
            else
            {
                ObservableCollection<ScheduleModel> allModels = new ObservableCollection<ScheduleModel>();
                foreach (var model in _allScheduleModel)
                {
                    allModels.Add(model);
                }
                ScheduleLists = allModels;
            }

            // Reapplies the current search to the newly bound subset and reasserts the selection,
            // because Visibility was last set only on the rows of the previous subset.
            SearchTextChanged(SearchText);
        }

        bool _isMultiSelect = false;
        public bool IsMultiSelect
        {
            get { return _isMultiSelect; }
            set
            {
                _isMultiSelect = value;
                RaisePropertyChanged("IsMultiSelect");
            }
        }

        /// <summary>
        /// 多选条目是否大于2
        /// </summary>
        public void CheckIsMultiSelect()
        {
            // Counts IsSelected rows in the shown collection, and a null ScheduleLists counts as
            // zero. Example: three rows with two selected set IsMultiSelect true, which lets
            // RightButton delete in bulk.
            IsMultiSelect = (ScheduleLists?.Count(r => r.IsSelected) ?? 0) >= 2;
        }

        /// <summary>
        /// Master list of every row loaded for the device. It is replaced on each reload and kept
        /// in step by create, copy and delete.
        /// </summary>
        protected List<ScheduleModel> _allScheduleModel = new List<ScheduleModel>();

        /// <summary>
        /// Rows whose resolution equals the device's, recomputed from _allScheduleModel by
        /// FilterSchedules. It must be refiltered after each change to the master list.
        /// </summary>
        protected List<ScheduleModel> _currentScheduleModel = new List<ScheduleModel>();

        /// <summary>
        /// The complement of _currentScheduleModel, built in the same FilterSchedules pass.
        /// </summary>
        protected List<ScheduleModel> _otherScheduleModel = new List<ScheduleModel>();

        /// <summary>
        /// Device picked in the tree, null until OnTreeItemSelectChanged receives a device item. It
        /// is used for resolution comparisons, the USB-disk password, export and tracking serial
        /// numbers.
        /// </summary>
        private brireria.Core.Device.Model.Device.DeviceModel _deviceModel;
        protected brireria.Core.Device.Model.Device.DeviceModel DeviceModel => _deviceModel;

        /// <summary>
        /// The collection the view binds to. It can be a filtered copy of the master list, and it
        /// is null before the first load.
        /// </summary>
        ObservableCollection<ScheduleModel> _scheduleLists;
        public ObservableCollection<ScheduleModel> ScheduleLists
        {
            get { return _scheduleLists; }
            set { SetProperty(ref _scheduleLists, value); }
        }

        ScheduleModel _selectedSchedule;
        public ScheduleModel SelectedSchedule
        {
            get { return _selectedSchedule; }
            // SelectionChanged runs even when the same row is reassigned, so the editor reloads
            // each time; a null value leaves the selection flags untouched.
            set
            {
                SetProperty(ref _selectedSchedule, value);
                SelectionChanged();
            }
        }
        /// <summary>
        /// 选中排期状态改变触发的方法
        /// </summary>
        public void SelectionChanged()
        {
            if (SelectedSchedule == null)
                return;

            // Marks the row selected in both lists first, so later lookups on IsSelected during
            // search and delete see it, then fetches the stored record by Uuid for the editor.
            SelectedScheduleModel(SelectedSchedule);
            // 加载编辑区页面
            LoadEditPageAction?.Invoke(NormalSingleton<Brireria.Bll.Schedule.ScheduleListService>.Instance.GetScheduleDataByUuid(SelectedSchedule.Uuid));
        }

        /// <summary>
        /// 搜索无结果提示
        /// </summary>
        protected bool _isShowSearchNoneText;
        /// <summary>
        /// Set when a search hides every row, and by RefreshInterfaceDisplay when the shown list is
        /// empty but the master list is not.
        /// </summary>
        public bool IsShowSearchNoneText
        {
            get { return _isShowSearchNoneText; }
            set { SetProperty(ref _isShowSearchNoneText, value); }
        }
        protected bool _isShowScheduleNone;
        /// <summary>
        /// Placeholder flag for a device with no schedules at all; only RefreshInterfaceDisplay
        /// writes it.
        /// </summary>
        public bool IsShowScheduleNone
        {
            get { return _isShowScheduleNone; }
            set { SetProperty(ref _isShowScheduleNone, value); }
        }

        protected bool _isShowOtherSchedule;
        /// <summary>
        /// 显示其他排期
        /// </summary>
        public bool IsShowOtherSchedule
        {
            get { return _isShowOtherSchedule; }
            set { SetProperty(ref _isShowOtherSchedule, value); }
        }

        /// <summary>
        /// Set to true when a new schedule is created.
        /// </summary>
        protected bool _isShowCurrentSchedule;
        /// <summary>
        /// 显示当前排期
        /// </summary>
        public bool IsShowCurrentSchedule
        {
            get { return _isShowCurrentSchedule; }
            set { SetProperty(ref _isShowCurrentSchedule, value); }
        }

        /// <summary>
        /// 新建按钮是否可用
        /// </summary>
        private bool _addButtonIsEnable = true;
        /// <summary>
        /// Turned off for one second after each click on the new-schedule button, so a quick second
        /// click cannot create a second schedule.
        /// </summary>
        public bool AddButtonIsEnable
        {
            get { return _addButtonIsEnable; }
            set { SetProperty(ref _addButtonIsEnable, value); }
        }

        string _searchText;
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                // SearchTextChanged runs on every assignment, including the same text again, so
                // ClearSearch and reloads always reapply visibility.
                SetProperty(ref _searchText, value);
                SearchTextChanged(value);
            }
        }
        /// <summary>
        /// 搜索文本输入变化时
        /// </summary>
        /// <param name="searchText"></param>
        public void SearchTextChanged(string searchText)
        {
            // Only rows in the active filter subset get their Visibility updated; rows outside it
            // keep whatever value an earlier search left on them.
            var scheduleModels = GetFilterSchedules();
            foreach (var schedule in scheduleModels)
            {
                // Names match ignoring case under the current culture, while the resolution text
                // is built as width*height and matched with ordinal, case-sensitive Contains.
                // Example: a 1920 by 1080 schedule shows for "1920", "0*1" and "1920*1080", and
                // every row shows for null or empty text.
                if (string.IsNullOrEmpty(searchText) ||
                schedule.Name.Contains(searchText, StringComparison.CurrentCultureIgnoreCase) ||
                $"{schedule.Width}*{schedule.Height}".Contains(searchText))
                {
                    schedule.Visibility = Visibility.Visible;
                }
                else
                {
                    schedule.Visibility = Visibility.Collapsed;
                }
            }
            // Reasserts the first row flagged IsSelected in the master list, which reruns
            // SelectionChanged and reloads the editor; if no row is flagged, the selection is left
            // as it was.
            var firstSchedule = _allScheduleModel.FirstOrDefault(x => x.IsSelected);
            if (firstSchedule != null)
                SelectedSchedule = firstSchedule;
            // With no selection this picks row 0 of ScheduleLists or sets an empty-state flag;
            // with a selection it does nothing.
            RefreshInterfaceDisplay(SelectedSchedule == null);

            // 搜索无结果时间显示
            IsShowSearchNoneText = !(ScheduleLists?.Any(x => Visibility.Visible == x.Visibility) ?? true) && !string.IsNullOrEmpty(searchText);
        }

        /// <summary>
        /// 导入排期按钮显示
        /// </summary>
        private Visibility _deviceImportBtnVisibility;
        public Visibility DeviceImportBtnVisibility
        {
            get { return _deviceImportBtnVisibility; }
            set { SetProperty(ref _deviceImportBtnVisibility, value); }
        }
        #endregion

        #region 命令

        private ICommand _importLocalScheduleCommand;
        public ICommand ImportLocalScheduleCommand
        {
            get
            {
                // Created on first read and cached; it can always execute.
                return _importLocalScheduleCommand ?? (_importLocalScheduleCommand = new DelegateCommand<object>(OnImportLocalSchedule, arg => true));
            }
        }

        public void OnImportLocalSchedule(object obj)
        {
            // A folder picker, because ImportSchedule takes a directory path. It starts at the
            // remembered folder, or at the desktop when none is usable.
            CommonOpenFileDialog fileDialog = new CommonOpenFileDialog
            {
                AllowNonFileSystemItems = true,
                IsFolderPicker = true,
                Multiselect = false,
                Title = ResourceDictionaryManager.GetResource("Program_EditImport"),
                InitialDirectory = GetLastExportPath(),
            };

            // Any result other than Ok, including closing the dialog, ends the import without a
            // message.
            if (fileDialog.ShowDialog() != CommonFileDialogResult.Ok)
                return;

            string selectedPath = fileDialog.FileName;
            // An empty path, or a folder that no longer exists, is only logged; the user sees no
            // message.
            if (string.IsNullOrEmpty(selectedPath) || !System.IO.Directory.Exists(selectedPath))
            {
                NLogHelper.LogError("selectedPath unvalid");
                return;
            }

            // Saved before the import runs, so the folder is remembered even when the import later
            // fails.
            SaveLastExportPath(selectedPath);

            ExcuteImportScheduleData(selectedPath);
        }

        /// <summary>
        /// 执行节目导入
        /// </summary>
        /// <param name="selectedPath"></param>
        private void ExcuteImportScheduleData(string selectedPath)
        {
            // There is no cancel button here, unlike export, so the window stays open until the
            // callback closes it.
            ProgressWindow progressWindow = new ProgressWindow()
            {
                WindowTitle = ResourceDictionaryManager.GetResource("Program_EditImport"),
                StaticText = ResourceDictionaryManager.GetResource("Program_Import_Running"),
                IsCancelButtonVisible = false
            };

            // Progress reporter handed to the import. Each report is marshalled onto the progress
            // window's thread with Dispatcher.Invoke, so the worker can call it. A Failed report
            // shows its message, or a generic retry text when the message is empty, and leaves the
            // bar where it was. Any other status maps the status and step progress to an overall
            // value, truncated to int.
            System.Action<ProgressStatus, int, string> action = (taskStatus, progress, errorMsg) =>
            {
                progressWindow.Dispatcher.Invoke(() =>
                {
                    // 如果是失败状态，则不再更新进度
                    if (taskStatus == ProgressStatus.Failed)
                    {
                        ResultBox.Instance.ShowResult(!string.IsNullOrEmpty(errorMsg) ? errorMsg : ResourceDictionaryManager.GetResource("Program_Import_Failed_Retry"), ResultType.Error);
                        return;
                    }

                    double overallProgress = ImportExportShared.CalculateOverallProgress(taskStatus, progress);
                    progressWindow.ProgressValue = (int)overallProgress;
                });
            };

            // Work function: passes ImportSchedule the names of the rows in ScheduleLists and of
            // every program from PlayListService, together with the reporter, and returns its
            // success flag.
            bool func(System.Action<ProgressStatus, int, string> param)
            {
                // schedule name
                GetScheduleNameList(ScheduleLists, out System.Collections.Generic.List<string> scheduleNames);
                // program name
                GetProgramNameLists(out System.Collections.Generic.List<string> programNames);

                return ScheduleImportBLL.ImportSchedule(selectedPath, scheduleNames, programNames, param);
            }

            // Completion callback: it closes the progress window first, then records a tracking
            // event with the device serial and model id (empty strings when there is no device)
            // and an empty schedule name. On success it reloads the whole list through Loaded so
            // the imported schedules appear. On failure it shows nothing; the only error text in
            // this flow comes from a Failed progress report.
            void callback(bool result)
            {
                progressWindow.Close();

                string terminalType = OperationTypeConverter.ToTerminalTypeString(TerminalType.Tplayer);
                string scheduleName = "";
                TrackingPointManager.Instance.TryTrackSuperProgram(
                    SuperProgramOperationType.ImportSuperProgram,
                    () => TrackingPointBuilder.BuildImportSuperProgramProperties(
                        terminalType,
                        sn: (DeviceModel?.Sn) ?? "",
                        scheduleName,
                        result,
                        reason: result ? "" : "导入失败",
                        "本地导入",
                        DeviceModel?.ModelId.ToString() ?? ""));

                if (result)
                {
                    Loaded(null);
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Program_Import_SuccessTip"), ResultType.Success);
                }
            }

            // Starts func with action as its argument and callback for the result; ShowDialog then
            // keeps this method waiting until the callback closes the window.
            TaskAsyncHelper.RunWithParam<bool, System.Action<ProgressStatus, int, string>>(
                func,
                action,
                callback);

            progressWindow.ShowDialog();
        }

        private void GetScheduleNameList(ObservableCollection<ScheduleModel> scheduleLists, out List<string> scheduleNames)
        {
            // A null ScheduleLists yields an empty list instead of null, so ImportSchedule always
            // receives a list.
            scheduleNames = scheduleLists?.Select(schedule => schedule.Name).ToList();
            if (scheduleNames == null)
                scheduleNames = new List<string>();
        }

        private void GetProgramNameLists(out List<string> programNames)
        {
            // A null result is logged and treated as no programs; an empty list simply yields no
            // names.
            var playListDataLists = NormalSingleton<PlayListService>.Instance.GetPlayListDatas();
            if (playListDataLists == null)
            {
                NLogHelper.LogError("playListDataLists empty");
                programNames = new List<string>();
                return;
            }

            programNames = playListDataLists.Select(program => program.Name).ToList();
        }

        private ICommand _OpenDeviceProgramWindowCommand;
        public ICommand OpenDeviceProgramWindowCommand
        {
            get
            {
                return _OpenDeviceProgramWindowCommand ?? (_OpenDeviceProgramWindowCommand = new DelegateCommand<object>(OnOpenDeviceProgramWindow, arg => true));
            }
        }

        public void OnOpenDeviceProgramWindow(object obj)
        {
        }

        /// <summary>
        /// 排期右键菜单操作
        /// </summary>
        /// <param name="uuid"></param>
        /// <param name="type"></param>
        /// <param name="name"></param>
        private void RightButton(string uuid, int type, string name)
        {
            // Menu codes: 2 renames, 1 deletes, 0 copies, 4 exports and 5 opens USB-disk play. Any
            // other code, such as 3, goes to the protected RightButtonAction, which may be null.
            if (type == 2)
            {
                RenameScheduleData(uuid, name);
                return;
            }
            if (type == 1)
            {
                // Bulk delete applies only when at least two rows are selected and the clicked row
                // is one of them. Example: with rows A and B selected, right-clicking C deletes
                // only C.
                if (IsMultiSelect && CheckIsMultiSelected(uuid))
                {
                    DeleteSchedules();
                    return;
                }
                DeleteScheduleData(uuid, name);
                return;
            }
            if (type == 0)
            {
                CopyScheduleData(uuid, name);
                return;
            }
            if (type == 4)
            {
                ExportScheduleData(uuid, name);
                return;
            }
            if (type == 5)
            {
                UDiskPlay(uuid, name);
                return;
            }
            RightButtonAction?.Invoke(uuid, type, name);
        }

        /// <summary>
        /// 记忆最后一次导出的节目路径
        /// </summary>
        /// <returns></returns>
        private string GetLastExportPath()
        {
            // Reads the last folder from the shared preference file. An empty value, or a folder
            // that has since been removed, falls back to the current user's desktop.
            string exportPath = SharePreference.GetInstance("EvtavoSharePreference.json").GetValue(ConfigKey_LastProgramExportPath);
            if (string.IsNullOrEmpty(exportPath) || !System.IO.Directory.Exists(exportPath))
            {
                exportPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
            }
            return exportPath;
        }

        private void SaveLastExportPath(string path)
        {
            SharePreference.GetInstance("EvtavoSharePreference.json")
                           .SetValue(ConfigKey_LastProgramExportPath, path);
        }

        /// <summary>
        /// U盘播放
        /// </summary>
        /// <param name="uuid"></param>
        /// <param name="name"></param>
        private void UDiskPlay(string uuid, string name)
        {
            // Kept in a field because the confirm command runs later from the dialog and has no
            // other link to the clicked row.
            _uDiskPlayUuid = uuid;
            // The modal window carries UDiskPlayConfirmCommand and is prefilled with the device
            // password, or with empty text when there is no device or password.
            new UDiskPlayWindow()
            {
                WindowTitle = ResourceDictionaryManager.GetResource("Program_UDiskPlay"),
                ConfirmCommand = UDiskPlayConfirmCommand,
                PlayPassword = GetPlayPassword(),
            }.ShowDialog();
        }

        /// <summary>
        /// Uuid of the right-clicked schedule that USB-disk play exports.
        /// </summary>
        private string _uDiskPlayUuid;

        /// <summary>
        /// Returns an empty string rather than null, so the password box never receives null.
        /// </summary>
        private string GetPlayPassword()
        {
            if (DeviceModel == null || DeviceModel.Password == null)
                return string.Empty;

            return DeviceModel.Password;
        }

        /// <summary>
        /// A new DelegateCommand is built on each read, unlike the cached commands; UDiskPlay reads
        /// it once per dialog.
        /// </summary>
        public ICommand UDiskPlayConfirmCommand
        {
            get
            {
                // The parameter is expected to be the dialog itself; anything else makes the
                // command do nothing.
                return new DelegateCommand<object>((res) =>
                {
                    if (res is UDiskPlayWindow uDiskPlayWindow)
                    {
                        bool playMode = uDiskPlayWindow.PlayMode;
                        bool copyMode = uDiskPlayWindow.CopyMode;
                        string password = uDiskPlayWindow.PlayPassword;
                        string selectedPath = uDiskPlayWindow.SelectedPath;

                        // An empty password keeps the dialog open with an error. No other field is
                        // checked here, so the play mode, copy mode and folder pass through as
                        // chosen.
                        if (string.IsNullOrEmpty(password))
                        {
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("UDiskPlay_PleaseInputDevicePwd"), ResultType.Error);
                            return;
                        }

                        // Closed before the export starts, because the export shows its own modal
                        // progress window.
                        uDiskPlayWindow.Close();

                        // Exports the right-clicked row that UDiskPlay was handed, whichever row is selected.
                        UDiskExportScheduleData(_uDiskPlayUuid, selectedPath, playMode, copyMode, password);
                    }
                }, arg => true);
            }
        }

        /// <summary>
        /// 播放管理文件夹导出排期
        /// </summary>
        /// <param name="uuid"></param>
        /// <param name="selectedPath"></param>
        /// <param name="playmode"></param>
        /// <param name="copymode"></param>
        /// <param name="password"></param>
        private void UDiskExportScheduleData(string uuid, string selectedPath, bool playmode, bool copymode, string password)
        {
            // A uuid with no stored record ends the method without any message.
            var scheduleData = NormalSingleton<ScheduleListService>.Instance.GetScheduleDataByUuid(uuid);
            if (scheduleData == null)
                return;

            // The progress flow is the same as in ExcuteExportScheduleData, except that the export
            // is called with true and a command file is written after success.
            ProgressWindow progressWindow = new ProgressWindow()
            {
                WindowTitle = ResourceDictionaryManager.GetResource("Program_EditExport"),
                StaticText = ResourceDictionaryManager.GetResource("Program_Export_Running"),
                IsCancelButtonVisible = true
            };
            // One token source per export, shared by the cancel prompt, the export call and
            // TaskAsyncHelper.
            var cts = new CancellationTokenSource();
            // Cancel asks for confirmation first: only confirming calls Cancel, and dismissing the
            // prompt leaves the export running. The tip is formatted with the schedule name, and
            // an empty format is used when the resource is missing.
            progressWindow.CancelCommand = new RelayCommand(_ =>
            {
                DialogWindow window = new DialogWindow(true);
                if (window.DataContext is DialogBoxViewModel viewModel)
                {
                    viewModel.SetDialogType(DialogType.Notice, "");
                    viewModel.Content = string.Format(ResourceDictionaryManager.GetResource("Schedule_Export_CancelConfirmTip") ?? "", scheduleData.Name);
                    viewModel.ConfirmCallback = () => cts.Cancel();
                    window.ShowDialog();
                }
            });

            System.Action<ProgressStatus, int, string> action = (taskStatus, progress, errorMsg) =>
            {
                progressWindow.Dispatcher.Invoke(() =>
                {
                    // 如果是失败状态，则不再更新进度
                    if (taskStatus == ProgressStatus.Failed)
                    {
                        ResultBox.Instance.ShowResult(!string.IsNullOrEmpty(errorMsg) ? errorMsg : ResourceDictionaryManager.GetResource("Program_Export_Failed"), ResultType.Error);
                        return;
                    }

                    double overallProgress = ImportExportShared.CalculateOverallProgress(taskStatus, progress);
                    progressWindow.ProgressValue = (int)overallProgress;
                });
            };

            // The work function exports with the device model and the token, then writes the play
            // command only when the export succeeded. The trailing arguments pass false, normal
            // dispatcher priority and the token source to TaskAsyncHelper.
            TaskAsyncHelper.RunWithParam<bool, System.Action<ProgressStatus, int, string>>(
                (param) =>
                {
                    var result = ScheduleExportBLL.ExportSchedule(
                        scheduleData,
                        DeviceModel,
                        selectedPath,
                        true,
                        param,
                        cts.Token);

                    if (result)
                    {
                        // command.json goes into the folder that ImportExportShared derives from
                        // the chosen path. It holds the play mode, copy mode and password taken
                        // from the dialog.
                        var commandExportPath = System.IO.Path.Combine(ImportExportShared.GetExportPath(selectedPath), "command.json");
                        ScheduleExportBLL.SetUDiskPlayCommandFile(commandExportPath, playmode, copymode, password);
                    }

                    return result;
                },
                action,
                (result) =>
                {
                    // A true result shows the success message; a false result shows nothing here
                    // beyond any Failed progress report.
                    progressWindow.Close();
                    if (result)
                    {
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Program_Export_SuccessTip"), ResultType.Success);
                    }
                },
                   false,
                   DispatcherPriority.Normal,
                   cts
                );

            // Keeps this method waiting until the callback closes the window.
            progressWindow.ShowDialog();
        }

        #region 删除命令
        /// <summary>
        /// 删除命令
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                // Ignored when nothing is selected. Otherwise it deletes every row flagged
                // IsSelected in the master list, not only SelectedSchedule.
                return new DelegateCommand<object>((res) =>
                {
                    if (SelectedSchedule == null)
                        return;

                    DeleteSelectedProgramModels();
                }, arg => true);
            }
        }

        /// <summary>
        /// 删除排期
        /// </summary>
        private void DeleteSelectedProgramModels()
        {
            // Uses the master list, so selected rows hidden by the resolution filter or by the
            // search are deleted too.
            var items = _allScheduleModel.Where(x => x.IsSelected).ToList();

            if (items.Count == 0)
                return;

            // When CheckScheduleIsNull returns false for any row, deletion waits for a
            // confirmation dialog. When it returns true for all rows, deletion runs at once.
            if (items.Exists(r => !NormalSingleton<ScheduleListService>.Instance.CheckScheduleIsNull(r.Uuid)))
            {
                DialogWindow dialogWindow = new DialogWindow(true);
                if (dialogWindow.DataContext is DialogBoxViewModel viewModel)
                {
                    viewModel.SetDialogType(DialogType.Error, "");
                    viewModel.Content = ResourceDictionaryManager.GetResource("Schedule_DeleteTip3");
                    // For a single row, the message names the schedule in quotes using the
                    // single-item text; for several rows the general text is kept.
                    if (items.Count == 1)
                        viewModel.Content = string.Format(ResourceDictionaryManager.GetResource("Schedule_DeleteTip1") ?? "", "\"" + items[0].Name + "\"");
                    viewModel.ContentTip = ResourceDictionaryManager.GetResource("Schedule_DeleteTip2");
                    viewModel.TipsVisibility = Visibility.Visible;
                    // The captured list is deleted only on confirm, so cancelling leaves
                    // everything in place.
                    viewModel.ConfirmCallback = () => DeleteNoCheck(items);
                    dialogWindow.ShowDialog();
                }
            }
            else
            {
                DeleteNoCheck(items);
            }
        }

        /// <summary>
        /// 删除排期
        /// </summary>
        /// <param name="items"></param>
        private void DeleteNoCheck(List<ScheduleModel> items)
        {
            // Each row is deleted separately, and a failure does not stop the loop. Every failure
            // shows its own error box, and the success box appears only when all rows were
            // deleted. Example: for three rows where the second fails, there is one error box, no
            // success box, and the other two rows leave the view.
            bool allDeleted = true;
            foreach (var item in items)
            {
                if (!NormalSingleton<ScheduleListService>.Instance.DeleteScheduleData(item.Uuid))
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Common_DeleteFailed"), ResultType.Error);
                    allDeleted = false;
                    continue;
                }
                FilterSchedules();
                PostDeletionProcessingOfSchedules(item.Uuid);
            }
            if (allDeleted)
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Common_DeleteSuccess"), ResultType.Success);
        }

        /// <summary>
        ///  右键菜单删除
        /// </summary>
        /// <param name="uuid"></param>
        /// <param name="name"></param>
        public void DeleteScheduleData(string uuid, string name)
        {
            // Same branch as in DeleteSelectedProgramModels: deletion runs at once when
            // CheckScheduleIsNull returns true, otherwise only after the user confirms. Both paths
            // record a tracking event with the outcome before updating the view.
            if (NormalSingleton<ScheduleListService>.Instance.CheckScheduleIsNull(uuid))
            {
                var isDeleteSuccess = NormalSingleton<ScheduleListService>.Instance.DeleteScheduleData(uuid);
                string terminalType = OperationTypeConverter.ToTerminalTypeString(TerminalType.Tplayer);
                TrackingPointManager.Instance.TryTrackSuperProgram(
                    SuperProgramOperationType.DeleteSchedule,
                    () => TrackingPointBuilder.BuildDeleteScheduleProperties(
                        terminalType,
                        sn: (DeviceModel?.Sn) ?? "",
                        name,
                        isDeleteSuccess,
                        reason: isDeleteSuccess ? "" : "删除排期失败"));
                if (isDeleteSuccess)
                {
                    FilterSchedules();
                    PostDeletionProcessingOfSchedules(uuid);
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Common_DeleteSuccess"), ResultType.Success);
                }
                else
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Common_DeleteFailed"), ResultType.Error);
                }
            }
            else
            {
                // Declining this dialog leaves the schedule and the list unchanged and records no
                // tracking event.
                DialogWindow dialogWindow = new DialogWindow(true);
                if (dialogWindow.DataContext is DialogBoxViewModel viewModel)
                {
                    viewModel.SetDialogType(DialogType.Error, "");
                    viewModel.Content = string.Format(ResourceDictionaryManager.GetResource("Schedule_DeleteTip1") ?? "", "\"" + name + "\"");
                    viewModel.ContentTip = ResourceDictionaryManager.GetResource("Schedule_DeleteTip2");
                    viewModel.TipsVisibility = Visibility.Visible;
                    viewModel.ConfirmCallback = () =>
                    {
                        var isDeleteSuccess = NormalSingleton<ScheduleListService>.Instance.DeleteScheduleData(uuid);
                        string terminalType = OperationTypeConverter.ToTerminalTypeString(TerminalType.Tplayer);
                        TrackingPointManager.Instance.TryTrackSuperProgram(
                            SuperProgramOperationType.DeleteSchedule,
                            () => TrackingPointBuilder.BuildDeleteScheduleProperties(
                                terminalType,
                                sn: (DeviceModel?.Sn) ?? "",
                                name,
                                isDeleteSuccess,
                                reason: isDeleteSuccess ? "" : "删除排期失败"));
                        if (isDeleteSuccess)
                        {
                            FilterSchedules();
                            PostDeletionProcessingOfSchedules(uuid);
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Common_DeleteSuccess"), ResultType.Success);
                        }
                        else
                        {
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Common_DeleteFailed"), ResultType.Error);
                        }
                    };
                    dialogWindow.ShowDialog();
                }
            }
        }

        /// <summary>
        /// //排期列表-右键菜单删除选中
        /// </summary>
        public void DeleteSchedules()
        {
            // Works on the shown collection, so selected rows that the current resolution filter
            // leaves out are not deleted.
            if (ScheduleLists == null || ScheduleLists.Count == 0)
                return;
            List<ScheduleModel> selected = ScheduleLists.ToList().FindAll(r => r.IsSelected).ToList();
            if (selected == null || selected.Count == 0)
                return;
            // The uuids are captured now, so the confirm callback deletes the rows that were
            // selected when the dialog opened.
            List<string> scheduleUuids = selected.Select(r => r.Uuid).ToList();
            DialogWindow dialogWindow = new DialogWindow(true);
            if (dialogWindow.DataContext is DialogBoxViewModel viewModel)
            {
                viewModel.SetDialogType(DialogType.Error);
                viewModel.Content = ResourceDictionaryManager.GetResource("Program_DeleteTip3");
                viewModel.ContentTip = ResourceDictionaryManager.GetResource("Program_DeleteTip2");
                viewModel.TipsVisibility = Visibility.Visible;
                // Deletes row by row without stopping on failure, then refilters once and
                // refreshes. Unlike DeleteNoCheck, it shows one combined message: success when
                // every delete went through, otherwise a single error. No tracking events are
                // recorded here.
                viewModel.ConfirmCallback = () =>
                {
                    bool allDeleted = true;
                    foreach (var uuid in scheduleUuids)
                    {
                        if (NormalSingleton<ScheduleListService>.Instance.DeleteScheduleData(uuid))
                        {
                            PostDeletionProcessingOfSchedules(uuid);
                        }
                        else
                        {
                            allDeleted = false;
                        }
                    }
                    FilterSchedules();
                    // A new row is selected only when nothing was selected or the selected row is
                    // gone from the master list.
                    RefreshInterfaceDisplay(SelectedSchedule == null || !_allScheduleModel.Exists(x => x.Uuid == SelectedSchedule?.Uuid));
                    // A null ScheduleLists leaves the flag false, because a null count does not
                    // equal zero.
                    IsShowSearchNoneText = ScheduleLists?.Count(x => Visibility.Visible == x.Visibility) == 0;

                    if (allDeleted)
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Common_DeleteSuccess"), ResultType.Success);
                    else
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Common_DeleteFailed"), ResultType.Error);
                };
                dialogWindow.ShowDialog();
            }
        }

        /// <summary>
        /// 判断节目或者排期是否正被批量选中
        /// </summary>
        /// <param name="uuid"></param>
        /// <returns></returns>
        public bool CheckIsMultiSelected(string uuid)
        {
            // True only when the uuid belongs to a row flagged IsSelected in the shown collection;
            // an empty or null list gives false.
            if (ScheduleLists == null || ScheduleLists.Count == 0)
                return false;
            List<ScheduleModel> selected = ScheduleLists.ToList().FindAll(r => r.IsSelected).ToList();
            if (selected == null || selected.Count == 0)
                return false;
            if (selected.Exists(r => r.Uuid == uuid))
                return true;
            return false;
        }


        /// <summary>
        /// 对排期删除之后的页面进行处理
        /// </summary>
        private void PostDeletionProcessingOfSchedules(string uuid)
        {
            // Nothing is removed from the view if the uuid is not in the current list, for example
            // a row removed from the view by a rename that no longer matches the search.
            ScheduleLists?.Remove(ScheduleLists.FirstOrDefault(x => x.Uuid == uuid));
            // Removes by uuid from the master list, so the row leaves it even when it was not in
            // the shown collection.
            _allScheduleModel.RemoveAll(x => x.Uuid == uuid);
            // A new selection is picked only if the deleted row was the selected one, or if
            // nothing was selected.
            RefreshInterfaceDisplay(SelectedSchedule == null || SelectedSchedule.Uuid == uuid);
        }
        #endregion
        #region 页面加载完成命令
        /// <summary>
        /// 页面加载完成的命令
        /// </summary>
        private ICommand _loadedCommand;
        public ICommand LoadedCommand
        {
            get
            {
                return _loadedCommand ?? (_loadedCommand = new DelegateCommand<object>(Loaded, arg => true));
            }
        }

        /// <summary>
        /// 页面加载完成命令
        /// </summary>
        /// <param name="obj"></param>
        public void Loaded(object obj)
        {
            // The reload restores the earlier selection by uuid where the row still exists, and
            // the editor is then opened for it. When the old row is gone, SelectedSchedule becomes
            // null and the method stops here.
            LoadScheduleListFromDB();

            if (SelectedSchedule == null)
                return;

            // 切换到排期编辑页面
            LoadEditPageAction?.Invoke(NormalSingleton<Brireria.Bll.Schedule.ScheduleListService>.Instance.GetScheduleDataByUuid(SelectedSchedule.Uuid));

        }
        #endregion

        #region 重命名
        /// <summary>
        /// 重命名时的列表定位
        /// </summary>
        private string _renamePlayListName;

        /// <summary>
        /// 重命名的外面排期
        /// </summary>
        private ScheduleModel _renameProgramModel;

        /// <summary>
        /// 如果操作失败 重置节目列表名字
        /// </summary>
        private void ResetPlayListName()
        {
            // Puts back the name captured when editing began; a blank captured name leaves the row
            // unchanged.
            if (_renameProgramModel != null && !string.IsNullOrWhiteSpace(_renamePlayListName))
                _renameProgramModel.Name = _renamePlayListName;
        }

        /// <summary>
        /// 重命名排期-打开编辑
        /// </summary>
        public void RenameScheduleData(string uuid, string name)
        {
            // Only flags the row for inline editing and remembers its current name. The edit is
            // committed later through the row's RenameSaveAction, which the row builders set to
            // RenameScheduleName. If the row is not in the shown collection, nothing happens.
            var model = ScheduleLists?.FirstOrDefault(x => x.Uuid == uuid);
            if (model != null)
            {
                model.IsEdit = true;
                _renamePlayListName = name;
                _renameProgramModel = model;
            }
        }

        /// <summary>
        /// 重命名方法
        /// </summary>
        /// <param name="Uuid"></param>
        /// <param name="newName"></param>
        private void RenameScheduleName(string Uuid, string newName)
        {
            // The checks run in a fixed order, and the first failure resets the row name and shows
            // its message: unchanged name, then empty, then disallowed characters or length, then
            // a name already stored, then symbols only.
            var scheduleData = NormalSingleton<ScheduleListService>.Instance.GetScheduleDataByUuid(Uuid);
            if (scheduleData == null)
                return;

            // An unchanged name returns before any check, with no message and no database write.
            if (scheduleData.Name == newName)
            {
                return;
            }
            if (string.IsNullOrEmpty(newName))
            {
                ResetPlayListName();
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Common_RenameEmpty"), ResultType.Error);
                return;
            }

            // Allows 1 to 64 characters drawn from letters, digits, combining marks, space and the
            // listed symbols. Example: "a/b" fails because the slash is not in the set.
            if (!RegexHelper.IsTryMatch(newName, "^[\\p{L}\\p{N}\\p{M} ~!@#\\$^&\\-_+=.]{1,64}$"))
            {
                ResetPlayListName();
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Common_RenameFailed"), ResultType.Error);
                return;
            }

            if (NormalSingleton<ScheduleListService>.Instance.CheckScheduleNameIsExists(newName))
            {
                ResetPlayListName();
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Program_NameExists"), ResultType.Error);
                return;
            }

            // Runs after the character check. Example: "~~~" passes the allowed-character pattern
            // but is made only of symbols, so it is rejected here.
            if (RegexHelper.IsTryMatch(newName, "^[\\p{P}\\p{S}]+$"))
            {
                ResetPlayListName();
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("PureSymbolsNotAllowed"), ResultType.Error);
                return;
            }

            // The stored record's name changes only after every check has passed.
            scheduleData.Name = newName;
            // On a successful write, RenameScheduleNameAction is invoked with the uuid and the new
            // name before the success message is shown.
            if (NormalSingleton<ScheduleListService>.Instance.UpdateScheduleData(scheduleData))
            {
                RenameScheduleNameAction?.Invoke(Uuid, newName);
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RenameSuccess"), ResultType.Success);
            }
            else
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RenameFailed"), ResultType.Error);
            }
        }
        #endregion

        #region 复制命令
        /// <summary>
        /// Copying goes through the name prompt with isRename false, and the prompt suggests a
        /// numbered copy name.
        /// </summary>
        public void CopyScheduleData(string uuid, string name)
        {
            ShowRenameOrCopyWin(false, uuid, name);
        }
        #endregion

        #region 导出命令

        /// <summary>
        /// 打开文件夹选择器，选择导出路径后导出排期
        /// </summary>
        public void ExportScheduleData(string uuid, string name)
        {
            // Same picker setup and remembered folder as the import.
            CommonOpenFileDialog fileDialog = new CommonOpenFileDialog
            {
                AllowNonFileSystemItems = true,
                IsFolderPicker = true,
                Multiselect = false,
                Title = ResourceDictionaryManager.GetResource("Program_EditExport"),
                InitialDirectory = GetLastExportPath(),
            };

            if (fileDialog.ShowDialog() != CommonFileDialogResult.Ok)
                return;

            string selectedPath = fileDialog.FileName;
            if (string.IsNullOrEmpty(selectedPath) || !System.IO.Directory.Exists(selectedPath))
            {
                NLogHelper.LogError("selectedPath unvalid");
                return;
            }

            SaveLastExportPath(selectedPath);

            ExcuteExportScheduleData(uuid, selectedPath);
        }

        /// <summary>
        /// 执行节目导出
        /// </summary>
        /// <param name="selectedPath"></param>
        private void ExcuteExportScheduleData(string uuid, string selectedPath)
        {
            // A uuid with no stored record ends the export silently.
            var scheduleData = NormalSingleton<ScheduleListService>.Instance.GetScheduleDataByUuid(uuid);
            if (scheduleData == null)
                return;

            ProgressWindow progressWindow = new ProgressWindow()
            {
                WindowTitle = ResourceDictionaryManager.GetResource("Program_EditExport"),
                StaticText = ResourceDictionaryManager.GetResource("Program_Export_Running"),
                IsCancelButtonVisible = true
            };
            var cts = new CancellationTokenSource();
            progressWindow.CancelCommand = new RelayCommand(_ =>
            {
                DialogWindow window = new DialogWindow(true);
                if (window.DataContext is DialogBoxViewModel viewModel)
                {
                    viewModel.SetDialogType(DialogType.Notice, "");
                    viewModel.Content = string.Format(ResourceDictionaryManager.GetResource("Schedule_Export_CancelConfirmTip") ?? "", scheduleData.Name);
                    viewModel.ConfirmCallback = () => cts.Cancel();
                    window.ShowDialog();
                }
            });

            System.Action<ProgressStatus, int, string> action = (taskStatus, progress, errorMsg) =>
            {
                progressWindow.Dispatcher.Invoke(() =>
                {
                    // 如果是失败状态，则不再更新进度
                    if (taskStatus == ProgressStatus.Failed)
                    {
                        ResultBox.Instance.ShowResult(!string.IsNullOrEmpty(errorMsg) ? errorMsg : ResourceDictionaryManager.GetResource("Program_Export_Failed"), ResultType.Error);
                        return;
                    }

                    double overallProgress = ImportExportShared.CalculateOverallProgress(taskStatus, progress);
                    progressWindow.ProgressValue = (int)overallProgress;
                });
            };

            // Exports with false, unlike the USB-disk variant, and writes no command file.
            TaskAsyncHelper.RunWithParam<bool, System.Action<ProgressStatus, int, string>>(
                (param) =>
                {
                    return ScheduleExportBLL.ExportSchedule(
                        scheduleData,
                        DeviceModel,
                        selectedPath,
                        false,
                        param,
                        cts.Token);
                },
                action,
                (result) =>
                {
                    progressWindow.Close();
                    if (result)
                    {
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Program_Export_SuccessTip"), ResultType.Success);
                    }
                },
                   false,
                   DispatcherPriority.Normal,
                   cts
                );

            progressWindow.ShowDialog();
        }
        #endregion
        #endregion


        #region 新建按钮
        /// <summary>
        /// 新建按钮Command
        /// </summary>
        private ICommand _addScheduleDataCommand;
        public ICommand AddScheduleDataCommand
        {
            get
            {
                return _addScheduleDataCommand ?? (_addScheduleDataCommand = new DelegateCommand<object>(AddScheduleData, arg => true));
            }
        }
        public void AddScheduleData(object obj)
        {
            // The button is turned off at once and turned back on one second later on the UI
            // thread by a background task, whatever the outcome below.
            AddButtonIsEnable = false;
            Task.Run(() =>
            {
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
                TaskAsyncHelper.ToUiDispatcher(() => AddButtonIsEnable = true);
            });

            // With no device there is no resolution to create the schedule at, so an error is
            // shown and nothing is stored.
            if (_deviceModel == null)
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Schedule_RenameFailed"), ResultType.Error);
                return;
            }

            // Creates a record at the device's width and height. On success the tracking call gets
            // a delegate that builds the event properties from the new name.
            if (NormalSingleton<ScheduleListService>.Instance.CreateDefaultScheduleData(_deviceModel.Width, _deviceModel.Height, out ScheduleData scheduleData))
            {
                // 埋点
                string terminalType = OperationTypeConverter.ToTerminalTypeString(TerminalType.Tplayer);
                TrackingPointManager.Instance.TryTrackSuperProgram(
                    SuperProgramOperationType.NewSchedule,
                    () => TrackingPointBuilder.BuildNewScheduleProperties(
                        terminalType,
                        sn: (DeviceModel?.Sn) ?? "",
                        scheduleData.Name,
                        success: true));

                // IsOther is still computed against the device; Size is not set on the new row.
                ScheduleModel model = new ScheduleModel(scheduleData.Uuid,
                scheduleData.Name, (int)scheduleData.Width, (int)scheduleData.Height,
                scheduleData.DesktopCreateTime, scheduleData.DesktopUpdateTime)
                {
                    IsOther = scheduleData.Width != _deviceModel.Width || scheduleData.Height != _deviceModel.Height,
                    DesktopUpdateTime = scheduleData.DesktopUpdateTime,
                    RightButtonAction = RightButton,
                    RenameSaveAction = RenameScheduleName
                };
                // The new row opens in inline edit so the user can name it at once, and its
                // default name is remembered so ResetPlayListName can restore it if the rename is
                // rejected.
                model.IsEdit = true;
                _renamePlayListName = model.Name;
                _renameProgramModel = model;
                // Inserted at the top of both the shown collection and the master list, in line
                // with the newest-first order used on load.
                ScheduleLists?.Insert(0, model);
                _allScheduleModel.Insert(0, model);
                FilterSchedules();
                // Clearing the search makes every row of the active subset visible again.
                // RefreshInterfaceDisplay with its defaults then selects row 0, which is the new
                // schedule when ScheduleLists is not null.
                ClearSearch();
                IsShowCurrentSchedule = true;
                RefreshInterfaceDisplay();
            }
            else
            {
                string terminalType = OperationTypeConverter.ToTerminalTypeString(TerminalType.Tplayer);

                // 生成新排期名称（与创建逻辑一致）
                string scheduleName = ResourceDictionaryManager.GetResource("Schedule_New") + DateTime.Now.ToString("yyyyMMddHHmmss");
                TrackingPointManager.Instance.TryTrackSuperProgram(
                    SuperProgramOperationType.NewSchedule,
                    () => TrackingPointBuilder.BuildNewScheduleProperties(
                        terminalType,
                        sn: (DeviceModel?.Sn) ?? "",
                        scheduleName,
                        success: false,
                        reason: "创建排期失败"));
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Schedule_RenameFailed"), ResultType.Error);
            }
        }
        #endregion
        #region 编辑界面
        /// <summary>
        /// 选中选项
        /// </summary>
        /// <param name="scheduleModel"></param>
        public void SelectedScheduleModel(ScheduleModel scheduleModel)
        {
            // A null model changes nothing. ScheduleLists may hold only a subset of the master
            // list, so the second pass also clears the flag on rows outside it, leaving at most
            // one row selected.
            if (scheduleModel != null)
            {
                if (ScheduleLists != null)
                {
                    foreach (var item in ScheduleLists)
                    {
                        item.IsSelected = item.Uuid == scheduleModel.Uuid;
                    }
                }
                foreach (var item in _allScheduleModel)
                {
                    item.IsSelected = item.Uuid == scheduleModel.Uuid;
                }
            }
        }
        #endregion

        #region 从数据库中加载排期列表
        /// <summary>
        /// 从数据库中加载排期列表
        /// </summary>
        protected void LoadScheduleListFromDB()
        {
            // The old selection uuid is captured before ScheduleLists is replaced, because the new
            // rows are new instances and only the uuid survives.
            var scheduleDatas = NormalSingleton<ScheduleListService>.Instance.GetScheduleDatas();
            var selectUuid = SelectedSchedule?.Uuid;
            ScheduleLists = ScheduleModelsByDB(scheduleDatas);
            // The master list is a separate list built from the same rows, so removing a row from
            // one collection does not remove it from the other.
            _allScheduleModel = new List<ScheduleModel>(ScheduleLists);
            FilterSchedules(); // 根据过滤条件重新过滤
            // Assigning SearchText always reapplies an empty search, making every row of the
            // active subset visible.
            SearchText = "";

            // Takes effect only when IsAll was false, and it does not clear IsCurrent or IsOther.
            IsAll = true;
            // Restores the earlier selection when its uuid is still present. With no earlier
            // selection row 0 is chosen, and when the uuid is gone SelectedSchedule becomes null.
            RefreshInterfaceDisplay(true, selectUuid);
        }

        #endregion

        #region 界面初始化
        /// <summary>
        /// 刷新界面显示状态
        /// </summary>
        /// <param name="isSelected"></param>
        protected void RefreshInterfaceDisplay(bool isSelected = true, string oldSelectedScheduleUuid = null)
        {
            // False means the caller keeps the current selection, so nothing is done.
            if (isSelected)
            {
                if (ScheduleLists?.Count > 0)
                {
                    IsShowScheduleNone = false;
                    if (string.IsNullOrWhiteSpace(oldSelectedScheduleUuid))
                    {
                        // Row 0 of the collection is taken whether or not a search has collapsed
                        // it.
                        SelectedSchedule = ScheduleLists[0];
                    }
                    else
                    {
                        SelectedSchedule = ScheduleLists.FirstOrDefault(x => x.Uuid == oldSelectedScheduleUuid);
                    }
                }
                else
                {
                    // The master list separates two cases. A device with no schedules clears the
                    // editor with null and shows the empty placeholder, while a resolution filter
                    // that leaves the shown list empty shows the no-result text.
                    if (_allScheduleModel.Count == 0)
                    {
                        LoadEditPageAction?.Invoke(null);
                        IsShowScheduleNone = true;
                    }
                    else
                    {
                        IsShowSearchNoneText = true;
                    }
                }
            }
        }
        #endregion

        #region 节目重命名或复制
        /// <summary>
        /// 重命名检查
        /// </summary>
        private void ShowRenameOrCopyWin(bool isRename = true, string uuid = "", string scheduleName = "")
        {
            // 弹框
            GeneralPromptBox window = new GeneralPromptBox()
            {
                Owner = Application.Current.MainWindow,
                ResizeMode = ResizeMode.CanResize,
                Width = Application.Current.MainWindow.ActualWidth,
                Height = Application.Current.MainWindow.ActualHeight,
            };
            // The prompt is owned by the main window and sized to it. Both branches share one
            // CustomVerificationResult, which is updated on every validation call.
            if (window.DataContext is GeneralPromptBoxViewModel viewModel)
            {
                CustomVerificationResult customVerificationResult = new CustomVerificationResult
                {
                    ReminderInformation = ResourceDictionaryManager.GetResource("Program_NameExists"),
                };
                if (isRename)
                {
                    viewModel.Title = ResourceDictionaryManager.GetResource("Text_Device_Rename");
                    viewModel.TextBoxText = scheduleName;
                    // Rename validation accepts the original name, so confirming an unchanged name
                    // is not flagged as existing.
                    viewModel.TextBoxCustomVerification = new Func<string, CustomVerificationResult>(
                    (res) =>
                    {
                        customVerificationResult.IsVerificationPassed = !ScheduleNameIsExist(res, scheduleName);
                        return customVerificationResult;
                    });
                }
                else
                {
                    viewModel.Title = $"{ResourceDictionaryManager.GetResource("Common_Copy_Text")}";
                    // Copy validation rejects any name already in the master list, including the
                    // source name.
                    viewModel.TextBoxText = CreateCopyScheduleDataName(scheduleName);
                    viewModel.TextBoxCustomVerification = new Func<string, CustomVerificationResult>(
                    (res) =>
                    {
                        customVerificationResult.IsVerificationPassed = !ScheduleNameIsExist(res);
                        return customVerificationResult;
                    });
                }

                // Only Confirm acts, and the typed text is read from the view model at that
                // moment.
                viewModel.CallBack = new Action<GeneralPromptBoxResultType>((res) =>
                {
                    if (res == GeneralPromptBoxResultType.Confirm)
                    {
                        ShowRenameOrCopyWinConfirm(uuid, viewModel.TextBoxText, isRename);
                    }
                });
            }
            window.ShowDialog();
        }

        private bool ScheduleNameIsExist(string name, string rename = "")
        {
            // Exact, case-sensitive comparison against the master list. Example: with names "A"
            // and "B", renaming "A" to "A" passes while "B" fails; for a copy the second argument
            // is empty, so "A" fails too.
            return _allScheduleModel.Any(x => x.Name == name) && name != rename;
        }

        /// <summary>
        /// 重命名确定
        /// </summary>
        /// <param name="newName"></param>
        private void ShowRenameOrCopyWinConfirm(string uuid, string newName, bool isRename = true)
        {
            // An empty uuid, or any false result from RenameOrCopyScheduleData, shows the generic
            // rename-failed message.
            if (!string.IsNullOrEmpty(uuid))
            {
                if (RenameOrCopyScheduleData(uuid, newName, isRename))
                {
                    return;
                }
            }

            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RenameFailed"), ResultType.Error);
        }

        private bool RenameOrCopyScheduleData(string uuid, string newName, bool isRename)
        {
            // The source row must be in the shown collection; a missing row, an empty name or a
            // missing stored record returns false.
            var scheduleModel = ScheduleLists?.FirstOrDefault(x => x.Uuid == uuid);
            if (scheduleModel != null)
            {
                if (!string.IsNullOrEmpty(newName))
                {
                    var scheduleData = NormalSingleton<ScheduleListService>.Instance.GetScheduleDataByUuid(scheduleModel.Uuid);
                    if (scheduleData != null)
                    {
                        // Both paths give the loaded record the new name, so for a copy the
                        // renamed record is what CopyScheduleData receives.
                        scheduleData.Name = newName;
                        if (isRename)
                        {
                            return RenameScheduleData(scheduleData, scheduleModel, newName);
                        }
                        else
                        {
                            return CopyPlayListData(scheduleData, scheduleModel);
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Writes the renamed record first; the row's displayed name changes only after the write
        /// succeeds, and each outcome shows its own message.
        /// </summary>
        private bool RenameScheduleData(ScheduleData scheduleData, ScheduleModel scheduleModel, string newName)
        {
            if (NormalSingleton<ScheduleListService>.Instance.UpdateScheduleData(scheduleData))
            {
                scheduleModel.Name = newName;
                // When a search is active and the new name no longer matches by name or by
                // resolution, the row is taken out of the shown collection but stays in the master
                // list.
                if (!string.IsNullOrWhiteSpace(SearchText) && !scheduleModel.Name.Contains(SearchText, StringComparison.CurrentCultureIgnoreCase) && !$"{scheduleModel.Width}*{scheduleModel.Height}".Contains(SearchText))
                {
                    ScheduleLists?.Remove(scheduleModel);
                }

                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RenameSuccess"), ResultType.Success);
                return true;
            }
            else
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RenameFailed"), ResultType.Error);
                return false;
            }
        }

        private bool CopyPlayListData(ScheduleData scheduleData, ScheduleModel playlist)
        {
            // CopyScheduleData takes the record by ref, and the copy is then reread by the Uuid
            // the variable holds after the call.
            if (NormalSingleton<ScheduleListService>.Instance.CopyScheduleData(ref scheduleData))
            {
                var copiedScheduleData = NormalSingleton<ScheduleListService>.Instance.GetScheduleDataByUuid(scheduleData.Uuid);
                if (copiedScheduleData != null)
                {
                    // The copy takes its resolution, IsOther and TotalDuration from the source
                    // row; Size is not set.
                    var scheduleModel = new ScheduleModel(copiedScheduleData.Uuid,
                        copiedScheduleData.Name, playlist.Width, playlist.Height,
                        copiedScheduleData.DesktopCreateTime, copiedScheduleData.DesktopUpdateTime)
                    {
                        IsOther = playlist.IsOther,
                        TotalDuration = playlist.TotalDuration,
                        DesktopUpdateTime = copiedScheduleData.DesktopUpdateTime,
                        RightButtonAction = RightButton,
                        RenameSaveAction = RenameScheduleName
                    };
                    ScheduleLists?.Insert(0, scheduleModel);
                    _allScheduleModel.Insert(0, scheduleModel);
                    FilterSchedules();
                    ClearSearch();
                    // ClearSearch has already run, so this selects row 0, which is the copy when
                    // ScheduleLists is not null.
                    RefreshInterfaceDisplay(true);
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RenameSuccess"), ResultType.Success);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 创建副本节目名
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private string CreateCopyScheduleDataName(string name)
        {
            // With no shown collection the name comes back unchanged. Otherwise the base name gets
            // an underscore and the localized copy text, plus a number one higher than the largest
            // positive number already used after that prefix. Example: base "Daily" with
            // "Daily_<copy text>1" and "Daily_<copy text>3" present gives "Daily_<copy text>4";
            // with neither present, it ends in 1.
            if (ScheduleLists != null)
            {
                name = name + "_" + ResourceDictionaryManager.GetResource("Program_DuplicateText");
                List<int> nums = new List<int>();
                foreach (var item in _allScheduleModel)
                {
                    // Names whose remainder after the prefix is not an integer are ignored, and
                    // zero or negative numbers are skipped as well.
                    if (int.TryParse(GetSuffixAfterPrefix(item.Name, name), out int num))
                    {
                        if (num > 0)
                        {
                            nums.Add(num);
                        }
                    }
                }
                if (nums.Count > 0)
                {
                    name += (nums.Max() + 1).ToString();
                }
                else
                {
                    name += 1.ToString();
                }
            }
            return name;
        }
        #endregion 

        #region 从数据库中获取数据，转换为排期Model集合
        /// <summary>
        /// 从数据库中获取数据，转换为排期Model集合
        /// </summary>
        /// <param name="scheduleDatas"></param>
        protected ObservableCollection<ScheduleModel> ScheduleModelsByDB(List<ScheduleData> scheduleDatas)
        {
            // Rows are built only when there is data and a device; otherwise an empty collection
            // is returned, never null.
            if (scheduleDatas != null && scheduleDatas.Count > 0 && _deviceModel != null)
            {
                var scheduleModels = new ObservableCollection<ScheduleModel>();

                foreach (var ld in scheduleDatas)
                {
                    // IsOther is true when either dimension differs from the device's. Example: a
                    // 1080 by 1920 schedule on a 1920 by 1080 device counts as other, while a 1920
                    // by 1080 one counts as current.
                    var model = new ScheduleModel(ld.Uuid, ld.Name, ld.Width, ld.Height, ld.DesktopCreateTime, ld.DesktopUpdateTime)
                    {
                        IsOther = ld.Width != DeviceModel?.Width || ld.Height != DeviceModel?.Height,
                        RightButtonAction = RightButton,
                        RenameSaveAction = RenameScheduleName,
                        DesktopCreateTime = ld.DesktopCreateTime,
                        DesktopUpdateTime = ld.DesktopUpdateTime,
                        Size = ld.FileSize,
                    };
                    scheduleModels.Add(model);
                }

                // Sorts with the most recently updated schedule first.
                var playlistModels = scheduleModels?.OrderByDescending(x => x.DesktopUpdateTime);
                if (playlistModels != null)
                    return new ObservableCollection<ScheduleModel>(playlistModels);
            }
            return new ObservableCollection<ScheduleModel>();
        }
        #endregion

        #region 树形菜单选择变化
        /// <summary>
        /// 处理树形控件的选择
        /// </summary>
        /// <param name="model"></param>
        protected override void OnTreeItemSelectChanged(TreeItemModel model)
        {
            // Tree items other than device nodes are ignored, so the previous device and list stay
            // in place.
            if (model is not TreeDeviceItemModel deviceModel)
                return;

            _deviceModel = deviceModel.DeviceModel;
            // The device is stored before the action runs, so the reload compares resolutions
            // against the new device.
            _onTreeItemSelectChangedAction?.Invoke();
        }
        #endregion

        /// <summary>
        /// Returns the text after prefix when input starts with it, otherwise an empty string; an
        /// empty remainder also comes back empty.
        /// </summary>
        public static string GetSuffixAfterPrefix(string input, string prefix)
        {
            // The prefix is escaped so characters such as "." or "+" in a schedule name match
            // literally. The capture stops at the first line break, since no Singleline option is
            // set.
            string pattern = "^" + System.Text.RegularExpressions.Regex.Escape(prefix) + "(.*)";

            try
            {
                // Uses a one-second timeout. A timeout, or a null input, throws; the exception is
                // logged below and an empty string is returned.
                var match = Regex.Match(input, pattern, RegexOptions.None, TimeSpan.FromSeconds(1));
                if (match.Success && match.Groups.Count > 1)
                {
                    return match.Groups[1].Value;
                }
            }
            catch (Exception ex)
            {
                NLogHelper.LogError(LogModuleType.UI, "GetSuffixAfterPrefix Exception", ex, nameof(GetSuffixAfterPrefix));
            }

            return string.Empty;
        }

        /// <summary>
        /// Goes through the SearchText setter, so visibility and selection are reapplied.
        /// </summary>
        private void ClearSearch()
        {
            SearchText = string.Empty;
        }
    }
}
