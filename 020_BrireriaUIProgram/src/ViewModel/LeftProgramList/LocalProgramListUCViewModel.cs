/*
 * Keeps the left-hand list of locally stored programs for the device chosen in the tree, and
 * subclasses supply the stored playlists. Loading runs on a worker thread and turns each
 * PlayListData into a ProgramModel. Back on the UI thread it fills both the unfiltered
 * _allProgramModel list and the bound PlayLists collection with the same instances, then pins the
 * program related to the device. A collection view filters PlayLists by search text and by size
 * group against the device resolution. Assigning SelectedProgram and then calling
 * OnProgramSelectedChanged pushes the chosen program to the host's edit page through
 * LoadEditPageAction. Row context-menu actions route through RightButtonPlayList to rename,
 * delete, copy, export or USB-disk play, while folder import and device import reload the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Base.MessageCenter;
using BLL.Program;
using Config;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.WindowsAPICodePack.Dialogs;
using brireria.Core.Device;
using brireria.Core.Device.Model.Device;
using Brireria.Base.Log;
using Brireria.Base.TrackingPoint;
using Brireria.Base.TrackingPoint.Helper;
using Brireria.Base.TrackingPoint.Models.Enums;
using Brireria.Base.Uitls;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.JTTraffic;
using Brireria.Bll.Model.Device;
using Brireria.Bll.ProgramScheduleCommon;
using Brireria.Bll.Schedule;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.ProgramImport;
using Brireria.Core.ProgramImport.Model;
using Brireria.UI.Common.Component.Controls;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Program.Models;
using Brireria.UI.Program.View.LeftProgramList;
using DialogBoxViewModel = Brireria.UI.Device.ViewModel.DialogBoxViewModel;
using DialogWindow = Brireria.UI.Common.View.DialogWindow;
using ProgramModel = Brireria.UI.Program.Models.ProgramModel;
using ResultBox = Brireria.UI.Common.View.ResultBox;
using Application = System.Windows.Application;

namespace Brireria.UI.Program.ViewModel.LeftProgramList
{
    /// <summary>
    /// Subclasses must implement GetPlayListFromDB and may override UpdataPorgramList, OnLoaded and
    /// OnUnLoad; they also decide whether to call SubscribePlayListRefresh, since the base
    /// constructor does not.
    /// </summary>
    public abstract class LocalProgramListUCViewModel : ViewModelBase
    {
        /// <summary>
        /// Key in the "EvtavoSharePreference.json" preference store, read by GetLastExportPath and
        /// written by SaveLastExportPath, so the import picker and both export pickers all open in
        /// the last folder chosen by any of them.
        /// </summary>
        public const string ConfigKey_LastProgramExportPath = "LastProgramExportPath";
        /// <summary>
        /// Size-group filter flags read by SetProgramModelVisibility; the list starts in the "all"
        /// group.
        /// </summary>
        private bool _isAll = true;
        private bool _isCurrent;
        private bool _isOther;
        private bool _isJT;

        /// <summary>
        /// Unfiltered master list, replaced wholesale on each load and kept in step by add, copy
        /// and delete. It holds the same ProgramModel instances as PlayLists, so a flag or size set
        /// on one is seen through the other.
        /// </summary>
        protected List<ProgramModel> _allProgramModel { get; set; } = new();
        /// <summary>
        /// One-slot gate that makes the import-refresh handler wait while CreateNewProgramAction is
        /// reloading the list, so a uuid is looked up only after the new master list is in place.
        /// </summary>
        private readonly SemaphoreSlim _importSemaphore = new(1, 1);
        private Visibility _deviceImportBtnVisibility;
        private bool _isShowSearchBtn = true;
        private bool _addButtonIsEnable = true;
        /// <summary>
        /// Default view of the current PlayLists collection, rebuilt on every non-null assignment
        /// to PlayLists; RefreshPlaylists re-runs its filter.
        /// </summary>
        private ICollectionView _itemsView;

        protected LocalProgramListUCViewModel()
        {
        }

        private void _itemsView_CurrentChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Listens for "PlayListRefresh" on the UI dispatcher at DataBind priority. The message can
        /// ask for a full reload, name one program whose stored data changed, or both, and every
        /// message ends with a "RefreshMediaList" publish.
        /// </summary>
        protected void SubscribePlayListRefresh()
        {
            MessageCenter.Instance.Subscribe("PlayListRefresh", async (sender, message) =>
            {
                // The "is true" pattern only matches a boxed bool true, so a null OldData or any
                // other value skips the full reload.
                if (message.OldData is true)
                {
                    Brireria.Base.Log.NLogHelper.LogDebug($"节目测试：SubscribePlayListRefresh {message.OldData} {IsJT}");
                    await LoadPlayListFromDB();
                }

                // For the selected program, the metrics are refreshed and SelectionChanged is run
                // again so the edit page can reload; LoadEditPage lets that through when the
                // stored import status differs from the last load.
                if (message.Data is string uuid)
                {
                    if (SelectedProgram != null && uuid == SelectedProgram.Uuid)
                    {
                        Brireria.Base.Log.NLogHelper.LogDebug($"节目测试：导入成功 SubscribePlayListRefresh {uuid} 选中的节目一致 {SelectedProgram.Uuid} {SelectedProgram.Name}");
                        UpdateImportDeviceProgram(uuid);
                        SelectionChanged();
                    }
                    else
                    {
                        // Programs that are not selected are updated only after any
                        // CreateNewProgramAction reload holding the semaphore has finished, and
                        // the finally block releases the slot even if the update throws.
                        await _importSemaphore.WaitAsync();
                        try
                        {
                            UpdateImportDeviceProgram(uuid);
                        }
                        finally
                        {
                            _importSemaphore.Release();
                            Brireria.Base.Log.NLogHelper.LogDebug($"节目测试：导入成功 end {uuid}");
                        }
                    }
                }

                MessageCenter.Instance.Publish(this, new MessageEventArgs("RefreshMediaList", null, null), DispatcherPriority.DataBind);
            }, false, DispatcherPriority.DataBind);
        }

        /// <summary>
        /// Copies duration, width, height and size from freshly read stored data onto the model
        /// already in the master list, so the visible row updates in place without rebuilding the
        /// list. ConvertToProgramModel is used only as a converter here, but it can also register
        /// an import task record. If either the model or the stored data is missing, the case is
        /// just logged.
        /// </summary>
        private void UpdateImportDeviceProgram(String uuid)
        {
            var playlist = _allProgramModel.FirstOrDefault(x => x.Uuid == uuid);
            var playListData = PlayListService.Instance.GetPlayListDataByUuid(uuid);
            if (playlist != null && playListData != null)
            {
                Brireria.Base.Log.NLogHelper.LogDebug("节目测试：导入成功 SubscribePlayListRefresh " + uuid + " " + playlist.Name);
                var model = ConvertToProgramModel(playListData);
                playlist.TotalDuration = model.TotalDuration;
                playlist.Width = model.Width;
                playlist.Height = model.Height;
                playlist.Size = model.Size;
            }
            else
            {
                Brireria.Base.Log.NLogHelper.LogDebug($"节目测试：导入成功 SubscribePlayListRefresh {uuid}|{playlist?.Uuid}|{playListData?.Uuid}");
            }
        }

        ~LocalProgramListUCViewModel()
        {
            MessageCenter.Instance.Unsubscribe("PlayListRefresh", (sender, message) => { });
            MessageCenter.Instance.Unsubscribe("DownMediaEnd", (sender, message) => { });
        }

        public ProgramModel ScheduleProgramModel { get; set; }

        /// <summary>
        /// 列表是否处于筛选状态；添加节目前由界面退出筛选
        /// </summary>
        public bool IsFilteredMode { get; set; }

        /// <summary>
        /// 当前浏览的资源类型
        /// </summary>
        public ExplorerTypeEnum CurrentExplorerType { get; set; }
        
        /// <summary>
        /// Setting this to true clears IsCurrent and IsOther. Setting it to false leaves the other
        /// two unchanged, so all three flags can end up false, and then SetProgramModelVisibility
        /// hides every row.
        /// </summary>
        public bool IsAll
        {
            get => _isAll;
            set
            {
                if (SetProperty(ref _isAll, value))
                {
                    if (value)
                    {
                        if (SetProperty(ref _isCurrent, false))
                        {
                            RaisePropertyChanged(nameof(IsCurrent));
                        }

                        if (SetProperty(ref _isOther, false))
                        {
                            RaisePropertyChanged(nameof(IsOther));
                        }
                    }

                    // Both sibling flags are re-announced on any change of IsAll, and the filter
                    // is re-run so the view matches the new group.
                    RaisePropertyChanged(nameof(IsCurrent));
                    RaisePropertyChanged(nameof(IsOther));
                    RefreshPlaylists();
                }
            }
        }

        /// <summary>
        /// Setting this to true clears IsAll and IsOther. Setting it to false does not turn IsAll
        /// back on.
        /// </summary>
        public bool IsCurrent
        {
            get => _isCurrent;
            set
            {
                if (SetProperty(ref _isCurrent, value))
                {
                    if (value)
                    {
                        if (SetProperty(ref _isAll, false))
                        {
                            RaisePropertyChanged(nameof(IsAll));
                        }

                        if (SetProperty(ref _isOther, false))
                        {
                            RaisePropertyChanged(nameof(IsOther));
                        }
                    }

                    RefreshPlaylists();
                }
            }
        }

        /// <summary>
        /// Same rule as IsCurrent: true clears IsAll and IsCurrent, false restores nothing.
        /// </summary>
        public bool IsOther
        {
            get => _isOther;
            set
            {
                if (SetProperty(ref _isOther, value))
                {
                    if (value)
                    {
                        if (SetProperty(ref _isAll, false))
                        {
                            RaisePropertyChanged(nameof(IsAll));
                        }

                        if (SetProperty(ref _isCurrent, false))
                        {
                            RaisePropertyChanged(nameof(IsCurrent));
                        }
                    }

                    RefreshPlaylists();
                }
            }
        }
        /// <summary>
        /// Chooses JtProgram or Common as the type InitPlayLists loads, and gates loading in
        /// OnTreeItemSelectChanged; changing it does not reload the list by itself.
        /// </summary>
        public bool IsJT
        {
            get => _isJT;
            set => SetProperty(ref _isJT, value);
        }

        /// <summary>
        /// Host callback run instead of opening the device program window when the device is
        /// offline or online but not logged in.
        /// </summary>
        public Action LoginAction
        {
            get;
            set;
        }

        /// <summary>
        /// Set in OnTreeItemSelectChanged from the device's ProgramImport capability: Visible when
        /// that flag is true, Collapsed otherwise.
        /// </summary>
        public Visibility DeviceImportBtnVisibility
        {
            get => _deviceImportBtnVisibility;
            set => SetProperty(ref _deviceImportBtnVisibility, value);
        }

        private ICommand _importLocalProgramCommand;

        public ICommand ImportLocalProgramCommand
        {
            get
            {
                // Created on first read and reused afterwards; the command can always execute.
                if (_importLocalProgramCommand == null)
                    _importLocalProgramCommand = new DelegateCommand<object>(OnImportLocalProgram, arg => true);

                return _importLocalProgramCommand;
            }
        }


        /// <summary>
        /// Asks for a source folder, remembers it as the shared last path, then starts the import.
        /// A cancelled dialog, an empty path or a folder that no longer exists stops the import
        /// before anything runs.
        /// </summary>
        public void OnImportLocalProgram(object obj)
        {
            var fileDialog = new CommonOpenFileDialog()
            {
                Title = ResourceDictionaryManager.GetResource("Program_EditImport"),
                InitialDirectory = GetLastExportPath(),
                AllowNonFileSystemItems = true,
                IsFolderPicker = true,
                Multiselect = false
            };
            if (fileDialog.ShowDialog() != CommonFileDialogResult.Ok)
            {
                return;
            }

            var selectedPath = fileDialog.FileName;
            if (string.IsNullOrEmpty(selectedPath) || !Directory.Exists(selectedPath))
            {
                NLogHelper.LogError("selectedPath unvalid");
                return;
            }

            SaveLastExportPath(selectedPath);
            ExcuteImportPlayList(selectedPath);
        }

        /// <summary>
        /// Every tracking event from this list reports the same Tplayer terminal type.
        /// </summary>
        private string GetTerminalType()
        {
            return OperationTypeConverter.ToTerminalTypeString(TerminalType.Tplayer);
        }

        /// <summary>
        /// 导入方案
        /// </summary>
        /// <param name="selectedPath"></param>
        private void ExcuteImportPlayList(string selectedPath)
        {
            var progressWindow = new Brireria.UI.Common.View.ProgressWindow();
            progressWindow.WindowTitle = ResourceDictionaryManager.GetResource("Program_EditImport");
            progressWindow.StaticText = ResourceDictionaryManager.GetResource("Program_Import_Running");
            progressWindow.IsCancelButtonVisible = false;

            //获取参数回调
            Action<ProgressStatus, int, string> reportProgressCommand = (taskStatus, progress, errorMsg) =>
            {
                progressWindow.Dispatcher.Invoke(() =>
                {
                    if (taskStatus == ProgressStatus.Failed)
                    {
                        if (!string.IsNullOrEmpty(errorMsg))
                        {
                            ResultBox.Instance.ShowResult(errorMsg, ResultType.Warning, 3);
                        }
                        else
                        {
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Program_Import_Failed_Retry"), ResultType.Warning, 3);
                        }
                    }
                    else
                    {
                        // 计算总体进度并更新ProgressWindow
                        var overallProgress = ImportExportShared.CalculateOverallProgress(taskStatus, progress);
                        progressWindow.ProgressValue = (int)overallProgress;
                    }
                });
            };

            TaskAsyncHelper.RunWithParam(
                    param => PlayListImportBLL.ImportPlayList(selectedPath,
                        PlayLists?.Select(program => program.Name).ToList() ?? new List<string>(), param),
                    reportProgressCommand,
                    result =>
                    {
                        progressWindow.Close();
                        // An import that produced no playlist data is not tracked at all, while
                        // one with data is tracked with its success flag and a failure label when
                        // the flag is false.
                        if (result.planPlayListData != null)
                        {
                            TrackingPointManager.Instance.TryTrackProgramManagement(ProgramManagementOperationType.ImportProgram, () =>
                                TrackingPointBuilder.BuildImportProgramProperties(
                                    GetTerminalType(),
                                    DeviceModel?.Sn ?? "",
                                    result.planPlayListData.Name,
                                    result.result,
                                    result.result ? "" : "导入失败",
                                    ""
                                )
                            );
                        }
                        if (result.result)
                        {
                            NLogHelper.LogDebug("节目测试：导入完成");
                            // The device relation is updated before the reload, so
                            // LoadPlayListFromDB finds the imported program as the related one and
                            // pins it to the top.
                            if (DeviceModel != null && result.planPlayListData != null)
                            {
                                NLogHelper.LogDebug("节目导入更新关联关系Sn=" + DeviceModel.Sn + ",Uuid=" + result.planPlayListData.Uuid);
                                DeviceManager.Instance.UpdateDeviceRelatedPrograms(DeviceModel.Sn, result.planPlayListData.Uuid);
                            }

                            // The reload is started but not awaited, so the result tip appears
                            // while the list is still loading.
                            LoadPlayListFromDB();
                            // A self-program import shows the upgrade warning in place of the
                            // normal success tip.
                            if (result.isSelfProgram)
                            {
                                ResultBox.Instance.ShowResult(
                                    ResourceDictionaryManager.GetResource("SelfProgramUpgradeTooltip"),
                                    ResultType.Warning, 3);
                            }
                            else
                            {
                                ResultBox.Instance.ShowResult(
                                    ResourceDictionaryManager.GetResource("Program_Import_SuccessTip"),
                                    ResultType.Success, 3);
                            }

                            MessageCenter.Instance.Publish(this,
                                new MessageEventArgs("RefreshMediaList", null, null), DispatcherPriority.DataBind);
                            MessageCenter.Instance.Publish(this,
                                new MessageEventArgs("RefreshDocumentList", null, null), DispatcherPriority.DataBind);
                        }
                    }, false, DispatcherPriority.Normal, null)
                ;
            // 在这里调用 ShowDialog()
            progressWindow.ShowDialog();
        }
        
        private ICommand _OpenDeviceProgramWindowCommand;

        public ICommand OpenDeviceProgramWindowCommand
        {
            get
            {
                if (_OpenDeviceProgramWindowCommand == null)
                    _OpenDeviceProgramWindowCommand =
                        new DelegateCommand<object>(OnOpenDeviceProgramWindow, arg => true);

                return _OpenDeviceProgramWindowCommand;
            }
        }

        /// <summary>
        /// Requires a device from the tree. A device that is offline or not logged in triggers
        /// LoginAction instead of opening the window. Otherwise the window is opened modally, and
        /// its view model is told how to reload this list once a program has been brought over from
        /// the device.
        /// </summary>
        public void OnOpenDeviceProgramWindow(object obj)
        {
            if (_deviceModel == null)
            {
                NLogHelper.LogError("DeviceModel is null");
                return;
            }
            if (_deviceModel.Status == DeviceStatus.OnlineNotLogged || DeviceModel.Status == DeviceStatus.Offline)
            {
                LoginAction?.Invoke();
                return;
            }

            DeviceProgramWindow window = new DeviceProgramWindow(_deviceModel);
            if (window.DataContext is DeviceProgramWindowViewModel vm)
            {
                // Receives the new program's uuid (res) and its program id. The id is linked to
                // the device, the list is reloaded while the semaphore is held, and the program is
                // selected by uuid. If the uuid is not in the reloaded list, the selection becomes
                // null.
                vm.CreateNewProgramAction = async (res, downStatus, refresh, programId) =>
                {
                    NLogHelper.LogDebug($"节目测试：CreateNewProgramAction start {res} {refresh}");
                    try
                    {
                        if (DeviceModel != null)
                        {
                            NLogHelper.LogDebug("播放盒导入更新关联关系Sn=" + DeviceModel.Sn + ",Uuid=" + programId);
                            DeviceManager.Instance.UpdateDeviceRelatedPrograms(DeviceModel.Sn, programId);
                        }

                        await _importSemaphore.WaitAsync();
                        // ConfigureAwait(true) resumes on the captured UI context, so
                        // SelectedProgram and the selection handling below run on the UI thread.
                        await LoadPlayListFromDB().ConfigureAwait(true);

                        var oldProgram = SelectedProgram;
                        SelectedProgram = _allProgramModel.FirstOrDefault(x => x.Uuid == res);
                        OnProgramSelectedChanged(oldProgram, SelectedProgram);
                    }
                    finally
                    {
                        _importSemaphore.Release();
                        NLogHelper.LogDebug($"节目测试：CreateNewProgramAction end {res} {refresh}");
                    }
                };
            }

            window.ShowDialog();
        }


        private ICommand _showSearchTextCommand;

        public ICommand ShowSearchTextCommand
        {
            get
            {
                if (_showSearchTextCommand == null)
                    _showSearchTextCommand = new DelegateCommand<object>(OnShowSearchTextCommand, arg => true);

                return _showSearchTextCommand;
            }
        }


        /// <summary>
        /// Switches the header from the search button to the search box; OnHiddenSearchTextCommand
        /// switches it back and leaves SearchText and the filter as they are.
        /// </summary>
        public void OnShowSearchTextCommand(object obj)
        {
            IsShowSearchText = true;
            IsShowSearchBtn = false;
        }

        private ICommand _hiddenSearchTextCommand;

        public ICommand HiddenSearchTextCommand
        {
            get
            {
                if (_hiddenSearchTextCommand == null)
                    _hiddenSearchTextCommand = new DelegateCommand<object>(OnHiddenSearchTextCommand, arg => true);

                return _hiddenSearchTextCommand;
            }
        }

        public void OnHiddenSearchTextCommand(object obj)
        {
            IsShowSearchText = false;
            IsShowSearchBtn = true;
        }

        /// <summary>
        /// 加载节目列表
        /// </summary>
        protected async Task LoadPlayListFromDB()
        {
            NLogHelper.LogDebug("节目测试：LoadPlayListFromDB 开始");
            try
            {
                NLogHelper.LogInfo("节目测试：InitPlayLists 开始");
                // 将耗时操作移到后台线程
                var playlists = await Task.Run(InitPlayLists);
                if (playlists == null)
                {
                    NLogHelper.LogDebug("节目测试：InitPlayLists 返回空结果");

                    return;
                }

                NLogHelper.LogInfo("节目测试：InitPlayLists 结束");


                // UI更新到主线程
                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    // Clearing SearchText and setting IsAll here both refresh the view of the old
                    // PlayLists; the new collection assigned below builds its own filtered view.
                    _allProgramModel = playlists;
                    SearchText = string.Empty;
                    IsAll = true;
                    ObservableCollection<ProgramModel> temp = new ObservableCollection<ProgramModel>();
                    foreach (var program in _allProgramModel)
                    {
                        temp.Add(program);
                    }

                    PlayLists = temp;
                    NLogHelper.LogDebug($"节目测试：PlayLists数量={PlayLists.Count}");
                }, DispatcherPriority.Normal);

                // 处理关联节目
                var related = await Task.Run(() => DeviceManager.Instance.QueryDeviceRelatedPrograms(DeviceModel.Sn));

                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    // With no relation record, or a related uuid that is no longer listed,
                    // AddPlayList(false) creates a default program for the device without entering
                    // rename mode. It links that program as related, so the next load finds it.
                    if (related != null)
                    {
                        var relatedProgram = PlayLists?.FirstOrDefault(x => x.Uuid == related.ProgramId);
                        if (relatedProgram != null)
                        {
                            NLogHelper.LogDebug("找到关联节目，置顶节目");
                            ClearRelatedPrograms();
                            TopSelectedRelatedProgram(relatedProgram);
                        }
                        else
                        {
                            NLogHelper.LogDebug("未找到关联节目，添加节目");
                            AddPlayList(false);
                        }
                    }
                    else
                    {
                        NLogHelper.LogDebug("数据库无关联记录，添加节目");
                        AddPlayList(false);
                    }

                    // The selection captured here may be from before the reload.
                    // RefreshInterfaceDisplay keeps it when its uuid is still listed and otherwise
                    // falls back to the first row.
                    var selectUuid = SelectedProgram?.Uuid;
                    NLogHelper.LogDebug($"节目测试：RefreshInterfaceDisplay 开始 PlayLists {PlayLists?.Count} {selectUuid}");
                    RefreshInterfaceDisplay(true, selectUuid);
                    NLogHelper.LogDebug($"节目测试：RefreshInterfaceDisplay 完成");
                }, DispatcherPriority.Background);
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("加载节目列表失败", ex);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread and reads IsJT at that moment to choose between JT and
        /// common programs.
        /// </summary>
        private List<ProgramModel> InitPlayLists()
        {
            NLogHelper.LogDebug("节目测试：GetPlayListFromDB 开始");
            var playListDatas = GetPlayListFromDB(IsJT ? ProgramType.JtProgram : ProgramType.Common);
            NLogHelper.LogDebug("节目测试：GetPlayListFromDB 结束");

            NLogHelper.LogDebug("节目测试：ProgramModelsByDB 开始");
            var programModels = ProgramModelsByDB(playListDatas);
            NLogHelper.LogDebug("节目测试：ProgramModelsByDB 结束");
            return programModels;
        }

        /// <summary>
        /// Subclasses return the stored playlists of the given type; a null or empty result gives
        /// an empty list.
        /// </summary>
        abstract protected List<PlayListData> GetPlayListFromDB(ProgramType programType);
        /// <summary>
        /// Host callback that shows the edit page for a playlist (null when there is nothing to
        /// show), with a scene-change callback, a page index and an optional screen uuid.
        /// </summary>
        public Action<PlayListData, Action, int, Guid?> LoadEditPageAction
        {
            get;
            set;
        }

        public Action<PlayListData> UpdatePlayListModelAction
        {
            get;
            set;
        }

        public Func<Task> OnScreenShot
        {
            get;
            set;
        }

        public Action<string, string> RenamePlayListNameAction
        {
            get;
            set;
        }
        /// <summary>
        /// Called on every LoadEditPage call, before the duplicate check, so the resolution check
        /// runs even when the page is not reloaded.
        /// </summary>
        public Action<DeviceModel, PlayListData> CheckResolutionIsAdaptiveAction
        {
            get;
            set;
        }
        

        //playListData事件触发数据，screenDataChange场景数据修改回调，index当前节目索引，screenUuid屏数据
        private void LoadEditPage(PlayListData playListData, Action screenDataChange, int index = 0, Guid? screenUuid = null)
        {
            NLogHelper.LogDebug("节目测试：LoadEditPage 开始");
            if (LoadEditPageAction == null)
            {
                NLogHelper.LogDebug("节目测试：LoadEditPage LoadEditPageAction == null");
                return;
            }

            NLogHelper.LogDebug($"节目测试：LoadEditPage _lastLoadProgramUuid:{_lastLoadProgramUuid};playListData.Uuid:{playListData?.Uuid};\n_lastLoadScreenUuid:{_lastLoadScreenUuid};screenUuid:{screenUuid};\n_lastLoadImportStatus:{_lastLoadImportStatus};importStatus:{playListData?.ImportTaskStatus}\nplayListData?.SceneItems.Count:{playListData?.SceneItems.Count}\nIndex:{index}");
            if (playListData == null)
            {
                NLogHelper.LogDebug("节目测试：LoadEditPage playListData == null");
            }

            // When playListData is null the lifted comparison is false, so only a real playlist
            // with no scene items is logged here.
            if (playListData?.SceneItems.Count == 0)
            {
                NLogHelper.LogDebug("节目测试：LoadEditPage playListData.SceneItems.Count == 0");
            }

            NLogHelper.LogDebug(LogModuleType.Resolution, "分辨率闪烁: LocalProgramListUCViewModel 调用分辨率检查，DeviceModel="
                + (DeviceModel == null ? "null" : $"{DeviceModel.Sn}({DeviceModel.Width}x{DeviceModel.Height})")
                + "，playListData=" + (playListData == null ? "null" : $"{playListData.Uuid}({playListData.Width}x{playListData.Height})"));

            CheckResolutionIsAdaptiveAction?.Invoke(DeviceModel, playListData);

            if (playListData != null &&
                !string.IsNullOrEmpty(_lastLoadProgramUuid) &&
                _lastLoadProgramUuid == (playListData?.Uuid ?? string.Empty) &&
                _lastLoadScreenUuid == screenUuid &&
                _lastLoadImportStatus == playListData?.ImportTaskStatus)
            {
                NLogHelper.LogDebug("节目测试：选中的节目一致，不用更新");
                return;
            }

            _lastLoadScreenUuid = screenUuid;
            _lastLoadProgramUuid = playListData?.Uuid ?? string.Empty;
            _lastLoadImportStatus = playListData?.ImportTaskStatus;
            LoadEditPageAction(playListData, screenDataChange, index, screenUuid);
            NLogHelper.LogDebug("节目测试：LoadEditPage 完成");
        }

        /// <summary>
        /// Key of the last page handed to LoadEditPageAction, compared by LoadEditPage and reset by
        /// ClearLoadRecord to force the next load.
        /// </summary>
        private Guid? _lastLoadScreenUuid;
        private int? _lastLoadImportStatus;
        private string _lastLoadProgramUuid = string.Empty;

        public void ClearLoadRecord()
        {
            _lastLoadProgramUuid = string.Empty;
            _lastLoadScreenUuid = null;
            _lastLoadImportStatus = null;
        }

        /// <summary>
        /// Applies a new resolution from the editor to the selected row only, truncating the
        /// doubles to int. The filter is re-run because both the size groups and the search text
        /// test width and height.
        /// </summary>
        public void ProgramChanged(PlayListData model)
        {
            if (SelectedProgram == null || SelectedProgram.Uuid != model.Uuid)
                return;
            SelectedProgram.Height = (int)model.Height;
            SelectedProgram.Width = (int)model.Width;
            RefreshPlaylists();
        }

        private DeviceModel _oldDeviceModel;
        private DeviceModel _deviceModel;
        /// <summary>
        /// Read-only for subclasses; only OnTreeItemSelectChanged assigns the backing field.
        /// </summary>
        protected DeviceModel DeviceModel
        {
            get => _deviceModel;
        }

        private ObservableCollection<ProgramModel> _playLists;

        /// <summary>
        /// A null assignment leaves _itemsView pointing at the previous collection. Each non-null
        /// collection gets its default view, this class's filter and a CollectionChanged handler
        /// that keeps the "no search results" hint current.
        /// </summary>
        public ObservableCollection<ProgramModel> PlayLists
        {
            get => _playLists;
            set
            {
                SetProperty(ref _playLists, value);
                if (value == null)
                {
                    return;
                }

                _itemsView = CollectionViewSource.GetDefaultView(PlayLists);
                _itemsView.Filter = SetProgramModelVisibility;
                _itemsView.CollectionChanged += _itemsView_CollectionChanged;
            }
        }

        /// <summary>
        /// The hint shows when the filtered view is empty and search text exists. Otherwise it
        /// shows only for non-blank search text when no row has Visibility set to Visible; a null
        /// PlayLists gives null from "!", which does not equal true.
        /// </summary>
        private void _itemsView_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (_itemsView.Cast<object>().Count() == 0 && !string.IsNullOrEmpty(SearchText))
            {
                IsShowSearchNoneText = true;
            }
            else
            {
                IsShowSearchNoneText = !string.IsNullOrWhiteSpace(SearchText) && !PlayLists?.Any(x => x.Visibility == Visibility.Visible) == true;
            }
        }


        private ProgramModel _selectedProgram;

        /// <summary>
        /// Leaving a program turns off its inline rename mode. The setter does not run selection
        /// handling, so callers follow it with OnProgramSelectedChanged, as ItemClickCommand and
        /// RefreshInterfaceDisplay do.
        /// </summary>
        public ProgramModel SelectedProgram
        {
            get => _selectedProgram;
            set
            {
                if (value != _selectedProgram && _selectedProgram != null)
                {
                    _selectedProgram.IsEdit = false;
                }

                NLogHelper.LogDebug("节目测试：SelectedProgram 变化旧：" + _selectedProgram?.Name + "；新：" + value?.Name);
                SetProperty(ref _selectedProgram, value);
            }
        }

        private bool _isMultiSelect;
        /// <summary>
        /// Raises a change notification on every set, even when the value is unchanged.
        /// </summary>
        public bool IsMultiSelect
        {
            get => _isMultiSelect;
            set
            {
                _isMultiSelect = value;
                RaisePropertyChanged(nameof(IsMultiSelect));
            }
        }
        /// <summary>
        /// True when at least two rows in PlayLists are marked IsSelected; with no PlayLists the
        /// lifted comparison gives false.
        /// </summary>
        public void CheckIsMultiSelect()
        {
            IsMultiSelect = PlayLists?.Count(r => r.IsSelected) >= 2;
        }

        /// <summary>
        /// Both arguments are ignored; selection handling always reads the current SelectedProgram.
        /// </summary>
        internal void OnProgramSelectedChanged(ProgramModel oldProgram, ProgramModel newProgram)
        {
            SelectionChanged();
        }

        /// <summary>
        /// Drives the edit page from the current selection. With no selection and an empty list,
        /// the load record is cleared and a null playlist is pushed so the editor empties; with no
        /// selection but rows present, nothing happens. A selection that is not in PlayLists is
        /// ignored. Otherwise the row flags are updated at once and the page load is queued at
        /// Background priority.
        /// </summary>
        private void SelectionChanged()
        {
            if (SelectedProgram == null)
            {
                if (PlayLists == null || PlayLists.Count == 0)
                {
                    ClearLoadRecord();
                    // 没有节目后会返回 null
                    LoadEditPage(
                            null, SceneDataChanged
                    );
                }

                return;
            }

            // 当此时 SelectedProgram 不在列表中是不进行更改
            if (PlayLists == null || PlayLists.All(x => x.Uuid != SelectedProgram.Uuid))
            {
                return;
            }

            var item = PlayListService.Instance.GetPlayListDataByUuid(
    SelectedProgram.Uuid);

            SelectedProgramModel(SelectedProgram);
            int pageIndex = 0;
            Guid? pageUuid = null;
            var playListDataCopy = item;
            var pageIndexCopy = pageIndex;

            // By the time this queued load runs, the list may have been reloaded or the program
            // deleted, so membership is checked again before the page is loaded. The page index is
            // always 0 and the screen uuid always null.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (PlayLists == null || PlayLists.All(x => x.Uuid != SelectedProgram?.Uuid))
                {
                    return;
                }

                LoadEditPage(playListDataCopy, SceneDataChanged, pageIndexCopy, pageUuid);
            }, DispatcherPriority.Background);
        }

        private bool _isShowSearchNoneText;
        public bool IsShowSearchNoneText
        {
            get => _isShowSearchNoneText;
            set => SetProperty(ref _isShowSearchNoneText, value);
        }

        public bool IsShowSearchBtn
        {
            get => _isShowSearchBtn;
            set => SetProperty(ref _isShowSearchBtn, value);
        }

        private bool _isShowSearchText;
        public bool IsShowSearchText
        {
            get => _isShowSearchText;
            set => SetProperty(ref _isShowSearchText, value);
        }

        private bool _isShowProgramNone;
        public bool IsShowProgramNone
        {
            get => _isShowProgramNone;
            set => SetProperty(ref _isShowProgramNone, value);
        }

        private bool _isShowOtherProgram;
        public bool IsShowOtherProgram
        {
            get => _isShowOtherProgram;
            set => SetProperty(ref _isShowOtherProgram, value);
        }

        private bool _isShowCurrentProgram;
        public bool IsShowCurrentProgram
        {
            get => _isShowCurrentProgram;
            set => SetProperty(ref _isShowCurrentProgram, value);
        }

        public bool AddButtonIsEnable
        {
            get => _addButtonIsEnable;
            set => SetProperty(ref _addButtonIsEnable, value);
        }

        private string _searchText;

        /// <summary>
        /// Every change re-runs the filter through RefreshPlaylists.
        /// </summary>
        public string SearchText
        {
            get => _searchText;
            set
            {
                if (SetProperty(ref _searchText, value))
                {
                    RefreshPlaylists();
                }
            }
        }

        /// <summary>
        /// Refreshes the filtered view. If the selection was cleared during the refresh, it is
        /// restored to the same uuid from PlayLists, which still holds rows the filter hides, and
        /// selection handling runs again. For example, a selected 1920x1080 program on a 1920x1080
        /// device stays selected after switching to IsOther, though its row is hidden.
        /// </summary>
        public void RefreshPlaylists()
        {
            var uuid = SelectedProgram?.Uuid;
            _itemsView?.Refresh();
            if (uuid != null && SelectedProgram == null)
            {
                var oldProgram = SelectedProgram;
                SelectedProgram = PlayLists?.FirstOrDefault(r => r.Uuid == uuid);
                OnProgramSelectedChanged(oldProgram, SelectedProgram);
            }
        }

        /// <summary>
        /// View filter: a row must match the search and its size group. The search matches the name
        /// case-insensitively in the current culture, or the width, height or "W*H" text, so "1080"
        /// matches 1920x1080 through its height. A row is in "current" when its width and height
        /// equal the device's; with no device the int-to-null comparisons are false, so every row
        /// counts as "other".
        /// </summary>
        private bool SetProgramModelVisibility(object obj)
        {
            if (obj is not ProgramModel model)
            {
                return true;
            }

            var isShowSearch = true;
            if (!string.IsNullOrEmpty(SearchText))
            {
                isShowSearch = model.Name.Contains(SearchText, StringComparison.CurrentCultureIgnoreCase) ||
                    model.Width.ToString().Contains(SearchText) ||
                    model.Height.ToString().Contains(SearchText) ||
                    $"{model.Width}*{model.Height}".Contains(SearchText);
            }

            var isAll = IsAll;
            var currentSizeEquals = model.Width == DeviceModel?.Width && model.Height == DeviceModel?.Height;

            var result = isAll || (IsOther && !currentSizeEquals) || (IsCurrent && currentSizeEquals);

            return isShowSearch && result;
        }
        /// <summary>
        /// Menu codes passed in by each row's RightButtonAction; any code not listed here, such as
        /// 3, goes to RightButtonPlayListAction.
        /// </summary>
        enum RightButtonPlayListSelect
        {
            Copy = 0,
            Delete = 1,
            Rename = 2,
            Export = 4,
            UDiskPlay = 5,
        };

        /// <summary>
        /// Subclass hook for menu codes this class does not handle, called with uuid, code and
        /// name.
        /// </summary>
        protected Action<string, int, string> RightButtonPlayListAction;
        /// <summary>
        /// Dispatches a row's context-menu choice. Delete removes every selected row when several
        /// are selected and the clicked row is one of them; otherwise only the clicked row is
        /// deleted, after the checks in DeletePlayList.
        /// </summary>
        private async Task RightButtonPlayList(string uuid, int type, string name)
        {
            if (type == (int)RightButtonPlayListSelect.Rename)
            {
                RenamePlayList(uuid, name);
            }
            else if (type == (int)RightButtonPlayListSelect.Delete)
            {
                if (IsMultiSelect && CheckIsMultiSelected(uuid))
                {
                    DeletePlayLists();
                }
                else
                {
                    DeletePlayList(uuid, name);
                }
            }
            else if (type == (int)RightButtonPlayListSelect.Copy)
            {
                CopyPlayList(uuid, name);
            }
            else if (type == (int)RightButtonPlayListSelect.Export)
            {
                await ExportPlayList(uuid, name);
            }
            else if (type == (int)RightButtonPlayListSelect.UDiskPlay)
            {
                UDiskPlay(uuid, name);
            }
            else
            {
                RightButtonPlayListAction?.Invoke(uuid, type, name);
            }
        }

        /// <summary>
        /// Name before an inline rename and the row being renamed, kept so ResetPlayListName can
        /// put the old text back after a rejected name.
        /// </summary>
        private string _renamePlayListName;
        private ProgramModel _renameProgramModel;

        /// <summary>
        /// Restores the saved name only when one was recorded and it is not blank.
        /// </summary>
        private void ResetPlayListName()
        {
            if (_renameProgramModel != null && !string.IsNullOrWhiteSpace(_renamePlayListName))
            {
                _renameProgramModel.Name = _renamePlayListName;
            }
        }

        /// <summary>
        /// Puts the matching row into inline edit mode. The edited name is later saved through the
        /// row's RenameSaveAction, which is RenamePlayListModel.
        /// </summary>
        public void RenamePlayList(string uuid, string name)
        {
            var playlist = PlayLists?.FirstOrDefault(x => x.Uuid == uuid);
            if (playlist != null)
            {
                playlist.IsEdit = true;
                _renamePlayListName = name;
                _renameProgramModel = playlist;
            }
        }

        /// <summary>
        /// Saves an inline rename. It first re-links the program to the device and pins it to the
        /// top, which needs a device and happens even when the name is then rejected or unchanged.
        /// The checks run in this order: missing data or an unchanged name returns silently; then
        /// empty, disallowed characters, a name taken within the same program type, and symbols
        /// only, each restoring the old name with a warning. The stored playlist is updated, then
        /// schedule names, and the host is told only when both succeed.
        /// </summary>
        private void RenamePlayListModel(string Uuid, string newName)
        {
            NLogHelper.LogInfo("重命名节目更新关联关系");
            RelatedProgram(DeviceModel.Sn, Uuid);
            var playListData = PlayListService.Instance.GetPlayListDataByUuid(Uuid);
            if (playListData == null || playListData.Name == newName)
            {
                return;
            }

            if (string.IsNullOrEmpty(newName))
            {
                ResetPlayListName();
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Common_RenameEmpty"), ResultType.Warning, 3);
                return;
            }

            // -_～\ 等特殊字符有可能会出现问题，请谨慎添加
            if (!RegexHelper.IsTryMatch(newName, @"^[\p{L}\p{N}\p{M} ~!@#\$^&\-_+=.]{1,64}$"))
            {
                ResetPlayListName();
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Common_RenameFailed"), ResultType.Warning, 3);
                return;
            }

            if (PlayListService.Instance.CheckProgramNameIsExists(playListData.ProgramType, newName))
            {
                ResetPlayListName();
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Program_NameExists"), ResultType.Warning, 3);
                return;
            }

            // Catches names the first pattern allows but that contain no letter or digit: "~#" is
            // made of allowed characters yet consists only of punctuation and symbols, so it is
            // rejected here.
            var pattern = @"^[\p{P}\p{S}]+$";
            if (RegexHelper.IsTryMatch(newName, pattern))
            {
                ResetPlayListName();
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("PureSymbolsNotAllowed"), ResultType.Warning, 3);
                return;
            }

            playListData.Name = newName;
            if (PlayListService.Instance.UpdatePlayList(playListData))
            {
                if (Schedule2PlayListService.Instance.UpdateScheduleNamesByPlaylistUuid(playListData.Uuid, playListData.Name))
                {
                    RenamePlayListNameAction?.Invoke(playListData.Uuid, playListData.Name);
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RenameSuccess"),
                        ResultType.Success, 3);
                }
                else
                {
                    NLogHelper.LogError("Device_RenameFailed！UpdateScheduleNamesByPlaylistUuid error");
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RenameFailed"),
                        ResultType.Warning, 3);
                }
            }
            else
            {
                NLogHelper.LogError("Device_RenameFailed！UpdatePlayList error");
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RenameFailed"),
                    ResultType.Warning, 3);
            }
        }

        /// <summary>
        /// Copying goes through the shared rename-or-copy dialog in copy mode.
        /// </summary>
        public void CopyPlayList(string uuid, string name)
        {
            ShowRenameOrCopyWin(false, false, uuid, name);
        }

        /// <summary>
        /// Asks for a target folder starting at the shared last path, saves the choice, then runs
        /// the export. A cancelled dialog or a path that is empty or missing stops it.
        /// </summary>
        public async Task ExportPlayList(String uuid, string name)
        {
            var fileDialog = new CommonOpenFileDialog()
            {
                Title = ResourceDictionaryManager.GetResource("Program_EditExport"),
                InitialDirectory = GetLastExportPath(),
                AllowNonFileSystemItems = true,
                IsFolderPicker = true,
                Multiselect = false
            };
            if (fileDialog.ShowDialog() != CommonFileDialogResult.Ok)
            {
                return;
            }

            var selectedPath = fileDialog.FileName;
            if (string.IsNullOrEmpty(selectedPath) || !Directory.Exists(selectedPath))
            {
                NLogHelper.LogError("selectedPath unvalid");
                return;
            }

            SaveLastExportPath(selectedPath);
            await ExcuteExportPlayList(uuid, selectedPath);
        }
        /// <summary>
        /// Exports one stored playlist under a cancellable modal progress window. For the selected
        /// program, the host's OnScreenShot is awaited first. Cancel asks for confirmation, and
        /// confirming cancels the token that is given both to ExportPlayList and to the task
        /// runner. The result is tracked whether or not it succeeded; a success tip is shown only
        /// on success.
        /// </summary>
        private async Task ExcuteExportPlayList(String uuid, string selectedPath)
        {
            var playlistData = PlayListService.Instance.GetPlayListDataByUuid(uuid);
            if (playlistData == null)
            {
                return;
            }

            if (SelectedProgram?.Uuid == uuid && OnScreenShot != null)
            {
                await OnScreenShot();
            }

            var progressWindow = new ProgressWindow();
            progressWindow.WindowTitle = ResourceDictionaryManager.GetResource("Program_EditExport");
            progressWindow.StaticText = ResourceDictionaryManager.GetResource("Program_Export_Running");
            progressWindow.IsCancelButtonVisible = true;

            var cts = new CancellationTokenSource();
            progressWindow.CancelCommand = new RelayCommand((_) =>
            {
                var dialogWindow = new DialogWindow(true);
                if (dialogWindow.DataContext is DialogBoxViewModel dialog)
                {
                    dialog.SetDialogType(DialogType.UserDefined, "");
                    dialog.Content = string.Format(ResourceDictionaryManager.GetResource("Program_Export_CancelConfirmTip"), playlistData.Name);
                    dialog.ConfirmCallback = () =>
                    {
                        cts.Cancel();
                    };
                    dialogWindow.ShowDialog();
                }
            });

            //获取参数回调
            Action<ProgressStatus, int, string> reportProgressCommand = (taskStatus, progress, errorMsg) =>
            {
                progressWindow.Dispatcher.Invoke(() =>
                {
                    if (taskStatus == ProgressStatus.Failed)
                    {
                        if (!string.IsNullOrEmpty(errorMsg))
                        {
                            ResultBox.Instance.ShowResult(errorMsg, ResultType.Warning, 3);
                        }
                        else
                        {
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Program_Export_Failed"), ResultType.Warning, 3);
                        }
                    }
                    else
                    {
                        // 计算总体进度并更新ProgressWindow
                        var overallProgress = ImportExportShared.CalculateOverallProgress(taskStatus, progress);
                        progressWindow.ProgressValue = (int)overallProgress;
                    }
                });
            };

            // The false argument is the same position that UDiskExportPlayList passes as true,
            // which separates a plain export from a USB-disk play export.
            TaskAsyncHelper.RunWithParam(
                    param => PlayListExportBLL.ExportPlayList(playlistData, DeviceModel, selectedPath, false, param, cts.Token),
                    reportProgressCommand,
                    result =>
                    {
                        progressWindow.Close();
                        TrackingPointManager.Instance.TryTrackProgramManagement(ProgramManagementOperationType.ExportProgram, () =>
                            TrackingPointBuilder.BuildExportProgramProperties(
                                GetTerminalType(),
                                DeviceModel?.Sn ?? "",
                                playlistData.Name,
                                result,
                                result ? "" : "导出失败",
                                DeviceModel?.ModelId.ToString() ?? ""
                            )
                        );
                        if (result)
                        {
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Program_Export_SuccessTip"),
                                ResultType.Success, 3);
                        }
                    }, false, DispatcherPriority.Normal, cts)
                ;
            // 在这里调用 ShowDialog()
            progressWindow.ShowDialog();
        }
        /// <summary>
        /// Falls back to the Desktop when no path was saved or the saved folder no longer exists.
        /// </summary>
        private string GetLastExportPath()
        {
            var path = SharePreference
                .GetInstance("EvtavoSharePreference.json")
                .GetValue(ConfigKey_LastProgramExportPath);
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
            {
                path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            }

            return path;
        }

        private void SaveLastExportPath(string path)
        {
            SharePreference
                .GetInstance("EvtavoSharePreference.json")
                .SetValue(ConfigKey_LastProgramExportPath, path);
        }

        /// <summary>
        /// Records the clicked uuid in a field because the shared confirm command takes only the
        /// window as its parameter. The password box is pre-filled from the device.
        /// </summary>
        private void UDiskPlay(string uuid, string name)
        {
            _uDiskPlayUuid = uuid;
            var window = new UDiskPlayWindow()
            {
                WindowTitle = ResourceDictionaryManager.GetResource("Program_UDiskPlay"),
                ConfirmCommand = UDiskPlayConfirmCommand,
                PlayPassword = GetPlayPassword(),
            };
            window.ShowDialog();
        }

        /// <summary>
        /// Uuid of the right-clicked program that USB-disk play exports.
        /// </summary>
        private string _uDiskPlayUuid;

        /// <summary>
        /// Gives an empty string when no device is selected or the device has no password.
        /// </summary>
        private string GetPlayPassword()
        {
            if (DeviceModel == null || DeviceModel.Password == null)
            {
                return string.Empty;
            }

            return DeviceModel.Password;
        }

        /// <summary>
        /// A new command object is created on each get. It exports the right-clicked program that
        /// UDiskPlay was handed, whichever row is selected, and a device password is required.
        /// </summary>
        public ICommand UDiskPlayConfirmCommand
        {
            get => new DelegateCommand<object>(async (res) =>
            {
                // Does nothing unless the command parameter is the play window. A blank password
                // keeps the window open with a warning; otherwise the window closes before the
                // export starts.
                var window = res as UDiskPlayWindow;
                if (window != null)
                {
                    var playmode = window.PlayMode;
                    var copymode = window.CopyMode;
                    var password = window.PlayPassword;
                    var selectedPath = window.SelectedPath;
                    if (string.IsNullOrEmpty(password))
                    {
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("UDiskPlay_PleaseInputDevicePwd"), ResultType.Warning, 3);
                        return;
                    }

                    window.Close();
                    await UDiskExportPlayList(_uDiskPlayUuid, selectedPath, playmode, copymode, password);
                }
            }, arg => true);
        }

        /// <summary>
        /// Works like ExcuteExportPlayList but with the USB-disk flag. When the export succeeds it
        /// also writes command.json, holding the play mode, copy mode and password, into the export
        /// folder. Only successful runs are tracked.
        /// </summary>
        private async Task UDiskExportPlayList(string uuid, string selectedPath, bool playmode, bool copymode, string password)
        {
            var playlistData = PlayListService.Instance.GetPlayListDataByUuid(uuid);
            if (playlistData == null)
            {
                return;
            }

            if (SelectedProgram?.Uuid == uuid && OnScreenShot != null)
            {
                await OnScreenShot();
            }

            var progressWindow = new ProgressWindow();
            progressWindow.WindowTitle = ResourceDictionaryManager.GetResource("Program_EditExport");
            progressWindow.StaticText = ResourceDictionaryManager.GetResource("Program_Export_Running");
            progressWindow.IsCancelButtonVisible = true;

            var cts = new CancellationTokenSource();
            progressWindow.CancelCommand = new RelayCommand((_) =>
            {
                var dialogWindow = new DialogWindow(true);
                if (dialogWindow.DataContext is DialogBoxViewModel dialog)
                {
                    dialog.SetDialogType(DialogType.UserDefined, "");
                    dialog.Content = string.Format(ResourceDictionaryManager.GetResource("Program_Export_CancelConfirmTip"), playlistData.Name);
                    dialog.ConfirmCallback = () =>
                    {
                        cts.Cancel();
                    };
                    dialogWindow.ShowDialog();
                }
            });

            //获取参数回调
            Action<ProgressStatus, int, string> reportProgressCommand = (taskStatus, progress, errorMsg) =>
            {
                progressWindow.Dispatcher.Invoke(() =>
                {
                    if (taskStatus == ProgressStatus.Failed)
                    {
                        if (!string.IsNullOrEmpty(errorMsg))
                        {
                            ResultBox.Instance.ShowResult(errorMsg, ResultType.Warning, 3);
                        }
                        else
                        {
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Program_Export_Failed"), ResultType.Warning, 3);
                        }
                    }
                    else
                    {
                        // 计算总体进度并更新ProgressWindow
                        var overallProgress = ImportExportShared.CalculateOverallProgress(taskStatus, progress);
                        progressWindow.ProgressValue = (int)overallProgress;
                    }
                });
            };

            TaskAsyncHelper.RunWithParam(
                    param =>
                    {
                        // Runs on the worker thread, so command.json is written before the
                        // completion callback closes the progress window; a failed export writes
                        // no command file.
                        var result = PlayListExportBLL.ExportPlayList(playlistData, DeviceModel, selectedPath, true, param, cts.Token);
                        if (result)
                        {
                            PlayListExportBLL.SetUDiskPlayCommandFile(Path.Combine(ImportExportShared.GetExportPath(selectedPath, ""), @"command.json"),
                                playmode, copymode, password);
                        }

                        return result;
                    },
                    reportProgressCommand,
                    result =>
                    {
                        progressWindow.Close();
                        if (result)
                        {
                            // Tracking label: plug-and-play wins when both modes are set,
                            // copy-play is used otherwise, and an empty label when neither is set.
                            string playMode = playmode ? "即插即播" : (copymode ? "拷贝播放" : "");
                            TrackingPointManager.Instance.TryTrackProgramManagement(ProgramManagementOperationType.UsbPlay, () =>
                                TrackingPointBuilder.BuildUsbPlayProperties(
                                    GetTerminalType(),
                                    DeviceModel?.Sn ?? "",
                                    playlistData.Name,
                                    playMode,
                                    true,
                                    "",
                                    ""
                                )
                            );
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Program_Export_SuccessTip"),
                                ResultType.Success, 3);
                        }
                    }, false, DispatcherPriority.Normal, cts)
                ;

            // 在这里调用 ShowDialog()
            progressWindow.ShowDialog();
        }
        private ICommand _itemClickCommand;

        public ICommand ItemClickCommand
        {
            get
            {
                // Selects the clicked row and always runs selection handling, even when the same
                // row is clicked again; LoadEditPage then skips the repeat load.
                if (_itemClickCommand == null)
                    _itemClickCommand = new DelegateCommand<object>((obj) =>
                    {
                        if (obj is ProgramModel model)
                        {
                            var oldProgram = SelectedProgram;
                            SelectedProgram = model;
                            OnProgramSelectedChanged(oldProgram, model);
                        }
                    }, arg => true);

                return _itemClickCommand;
            }
        }

        private ICommand _addPlayListCommand;
        public ICommand AddPlayListCommand
        {
            get
            {
                // The command parameter reaches AddPlayList unchanged, so any value that is not a
                // bool opens the new program in rename mode.
                if (_addPlayListCommand == null)
                    _addPlayListCommand = new DelegateCommand<object>(AddPlayList, arg => true);

                return _addPlayListCommand;
            }
        }


        /// <summary>
        /// A new command is built on every read. It does nothing unless at least one row is marked
        /// IsSelected, and then asks through DeletePlayLists.
        /// </summary>
        public ICommand DeleteCommand
        {
            get => new DelegateCommand<object>((res) =>
            {
                if (PlayLists == null || PlayLists.Count == 0)
                {
                    return;
                }

                if (PlayLists.Where(r => r.IsSelected).ToList().Count == 0)
                {
                    return;
                }

                DeletePlayLists();
            }, arg => true);
        }

        /// <summary>
        /// Deletes without asking when CheckProgramIsNull reports true for the uuid and the delete
        /// succeeds. In every other case, including that check passing but the delete failing, a
        /// confirmation warning with the quoted name is shown, and the delete is attempted again
        /// only on confirm.
        /// </summary>
        public void DeletePlayList(string uuid, string name)
        {
            if (PlayListService.Instance.CheckProgramIsNull(uuid) &&
                PlayListService.Instance.DeletePlayList(uuid))
            {
                TrackingPointManager.Instance.TryTrackProgramManagement(ProgramManagementOperationType.DeleteProgram, () =>
                    TrackingPointBuilder.BuildDeleteProgramProperties(
                        GetTerminalType(),
                        DeviceModel?.Sn ?? "",
                        name,
                        true,
                        "",
                        ""
                    )
                );

                PostDeletionProcessingOfPrograms(uuid);
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Common_DeleteSuccess"),
                    ResultType.Success, 3);
                return;
            }

            var dialogWindow = new DialogWindow(true);
            if (dialogWindow.DataContext is DialogBoxViewModel model)
            {
                model.SetDialogType(DialogType.Warning, "");
                model.Content = string.Format(ResourceDictionaryManager.GetResource("Program_DeleteTip1") ?? "",
                    "\"" + name + "\"");
                model.ContentTip = ResourceDictionaryManager.GetResource("Program_DeleteTip2");
                model.TipsVisibility = Visibility.Visible;
                model.ConfirmCallback = () =>
                {
                    if (PlayListService.Instance.DeletePlayList(uuid))
                    {
                        TrackingPointManager.Instance.TryTrackProgramManagement(ProgramManagementOperationType.DeleteProgram, () =>
                            TrackingPointBuilder.BuildDeleteProgramProperties(
                                GetTerminalType(),
                                DeviceModel?.Sn ?? "",
                                name,
                                true,
                                "",
                                ""
                            )
                        );
                        PostDeletionProcessingOfPrograms(uuid);
                        ResultBox.Instance.ShowResult(
                            ResourceDictionaryManager.GetResource("Common_DeleteSuccess"),
                            ResultType.Success, 3);
                    }
                };
                dialogWindow.ShowDialog();
            }
        }


        /// <summary>
        /// 检查已选择节目冲指定的节目是否包含
        /// </summary>
        /// <param name="uuid"></param>
        /// <returns></returns>
        public bool CheckIsMultiSelected(string uuid)
        {
            if (PlayLists == null || PlayLists.Count == 0)
            {
                return false;
            }

            var selected = PlayLists.ToList().FindAll(r => r.IsSelected).ToList();
            if (selected == null || selected.Count == 0)
            {
                return false;
            }

            // 包含选中
            if (selected.Exists(r => r.Uuid == uuid))
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// 删除已选择的节目方案
        /// </summary>
        public void DeletePlayLists()
        {
            if (PlayLists == null || PlayLists.Count == 0)
            {
                return;
            }

            var selected = PlayLists.ToList().FindAll(r => r.IsSelected).ToList();
            if (selected == null || selected.Count == 0)
            {
                return;
            }

            var name = ResourceDictionaryManager.GetResource("Program_DeleteTip3");
            if (selected.Count == 1)
            {
                name = string.Format(ResourceDictionaryManager.GetResource("Program_DeleteTip1"),
                    selected[0].Name);
            }

            var uuidList = selected.Select(r => r.Uuid).ToList();
            var dialogWindow = new DialogWindow(true);
            if (dialogWindow.DataContext is DialogBoxViewModel model)
            {
                model.SetDialogType(DialogType.Warning, "");
                model.Content = name;
                model.ContentTip = ResourceDictionaryManager.GetResource("Program_DeleteTip2");
                model.TipsVisibility = Visibility.Visible;
                model.ConfirmCallback = () =>
                {
                    foreach (var uuid in uuidList)
                    {
                        if (PlayListService.Instance.DeletePlayList(uuid))
                        {
                            // Rows are removed through the backing field, so the PlayLists setter
                            // does not run and the existing view and filter stay in place; the
                            // change is announced below.
                            var playlist = _playLists?.FirstOrDefault(x => x.Uuid == uuid);
                            if (playlist != null)
                            {
                                _playLists?.Remove(playlist);
                            }

                            _allProgramModel.RemoveAll(x => x.Uuid == uuid);
                        }
                    }


                    RaisePropertyChanged(nameof(PlayLists));

                    var needCallRefresh = SelectedProgram == null ||
                                          !_allProgramModel.Exists(x => x.Uuid == SelectedProgram?.Uuid);
                    if (PlayLists?.Count == 0)
                    {
                        var oldProgram = SelectedProgram;
                        SelectedProgram = null;
                        ClearLoadRecord();
                        OnProgramSelectedChanged(oldProgram, null);
                    }
                    else
                    {
                        RefreshInterfaceDisplay(needCallRefresh);
                    }

                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Common_DeleteSuccess"),
                        ResultType.Success, 3);
                };
                dialogWindow.ShowDialog();
            }
        }
        /// <summary>
        /// Drops a deleted program from both lists. With refresh on, the first row is selected only
        /// when nothing was selected or the deleted program was the selected one.
        /// </summary>
        private void PostDeletionProcessingOfPrograms(string uuid, bool refresh = true)
        {
            var playlist = PlayLists?.FirstOrDefault(x => x.Uuid == uuid);
            if (playlist != null)
            {
                PlayLists?.Remove(playlist);
            }

            _allProgramModel.RemoveAll(x => x.Uuid == uuid);
            if (refresh)
                RefreshInterfaceDisplay(SelectedProgram == null || SelectedProgram.Uuid == uuid);
        }

        /// <summary>
        /// Creates a default program sized to the device, of JT type when IsJT is set, and puts it
        /// at the top of both lists as the related, selected row. The add button is disabled for
        /// one second from a worker thread to absorb repeated clicks. The new name is saved as the
        /// rename baseline, so a rejected first rename restores the default name. A bool argument
        /// sets rename mode; anything else turns it on.
        /// </summary>
        public void AddPlayList(object obj)
        {
            // 开启等待
            Brireria.Base.Log.NLogHelper.LogDebug("开始添加节目AddPlayList");
            AddButtonIsEnable = false;
            Task.Run(async () =>
            {
                await Task.Delay(1000);
                AddButtonIsEnable = true;
            });

            if (_deviceModel == null)
            {
                Brireria.Base.Log.NLogHelper.LogDebug("未选择设备");
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RenameFailed"), ResultType.Warning, 3);
                return;
            }
            PlayListData playListData = null;
            Guid uuid = default;
            if (PlayListService.Instance.CreateDefaultPlayList(_deviceModel.Width, _deviceModel.Height, out playListData, out uuid, IsJT))
            {
                playListData.GroupType = ProgramGroupEnum.Current;
                var model = new ProgramModel(playListData.Name,
                    playListData.DesktopUpdatetime,
                    (int)playListData.Width,
                    (int)playListData.Height,
                    playListData.Uuid,
                    playListData.DesktopCreatetime,
                    playListData.OwnFileSize)
                {
                    Pages = new ObservableCollection<PageInfo>(),
                    Size = playListData.OwnFileSize,
                    DesktopUpdatetime = playListData.DesktopUpdatetime,
                    RightButtonAction = RightButtonPlayList,
                    RenameSaveAction = RenamePlayListModel,
                    IsJTProgram = playListData.ProgramType.IsJtProgram(),
                    ImportTask = ProgramImportFromDeviceTaskManager.Instance.FindTask(playListData.Uuid)
                };
                if (playListData is JtPlayListData jtPlayListData)
                {
                    model.JTProgramId = jtPlayListData.JTProgramId;
                }

                if (obj is bool b)
                {
                    model.IsEdit = b;
                }
                else
                {
                    model.IsEdit = true;
                }

                model.IsRelatedPrograms = true;
                model.Visibility = Visibility.Visible;
                _renamePlayListName = model.Name;
                _renameProgramModel = model;
                NLogHelper.LogDebug("添加节目更新关联关系");
                string solutionSizeType = "指定终端";

                TrackingPointManager.Instance.TryTrackProgramManagement(ProgramManagementOperationType.NewProgram, () => TrackingPointBuilder.BuildNewProgramProperties(
                    GetTerminalType(),
                    DeviceModel?.Sn ?? "",
                    playListData.Name,
                    (int)playListData.Height,
                    (int)playListData.Width,
                    solutionSizeType,
                    true,
                    "",
                    DeviceModel?.ModelId.ToString() ?? ""
                ));

                // Runs while the new model is not yet in PlayLists, so ClearRelatedPrograms inside
                // it clears the old pins but leaves this model's flag set; with isTop false, only
                // the device relation is stored.
                RelatedProgram(DeviceModel.Sn, model.Uuid, false);

                PlayLists?.Insert(0, model);
                _allProgramModel.Insert(0, model);
                ClearSearch();
                IsShowCurrentProgram = true;
                // The new program sits at index 0 and no old uuid is passed, so
                // RefreshInterfaceDisplay selects it and loads its edit page.
                RefreshInterfaceDisplay(true);
                NLogHelper.LogDebug("添加节目成功AddPlayList");
            }
            else
            {
                NLogHelper.LogDebug("创建节目列表CreateDefaultPlayList失败");
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RenameFailed"), ResultType.Warning, 3);
            }
        }

        /// <summary>
        /// Selecting a program withdraws its device import task while the task is still waiting.
        /// IsSelected is then set on that row alone in both lists, which also ends any
        /// multi-selection.
        /// </summary>
        private void SelectedProgramModel(ProgramModel programModel)
        {
            if (programModel.ImportTask != null && programModel.ImportTask.Status == ProgramImportFromDeviceTaskStatus.Wait)
            {
                ProgramImportFromDeviceTaskManager.Instance.RemoveTask(programModel.ImportTask);
                programModel.ImportTask = null;
            }

            if (PlayLists != null)
            {
                foreach (var model in PlayLists)
                {
                    model.IsSelected = model.Uuid == programModel.Uuid;
                }
            }
            foreach (var model in _allProgramModel)
            {
                model.IsSelected = model.Uuid == programModel.Uuid;
            }
        }

        /// <summary>
        /// Reacts only to device nodes. It stores the device, passes it to PartialUpdateService and
        /// updates the import button. The list is reloaded, without waiting, only when the device's
        /// JT support matches this view's IsJT; a JT view runs the UpdataPorgramList hook first. On
        /// a mismatch the device is still stored but the list is left as it was.
        /// </summary>
        protected void OnTreeItemSelectChanged(TreeItemModel model)
        {
            if (model is not TreeDeviceItemModel item)
            {
                return;
            }

            _deviceModel = item.DeviceModel;
            PartialUpdateService.Instance.SetDeviceModel(_deviceModel);
            DeviceImportBtnVisibility = _deviceModel?.SFConfig?.ConfigInfo?.PlayManager?.ProgramImport == true ? Visibility.Visible : Visibility.Collapsed;

            // 判断节目类型是否发生变化，需要重新加载列表
            // 有可能前面存在设备，设备和当前存在区别，导致不刷新
            var isJT = item.DeviceModel.GetIsSupportProtocolDebugging();
            NLogHelper.LogDebug($"{this.GetHashCode()} 节目测试：OnTreeItemSelectChanged {_deviceModel?.Sn} device is JT: {isJT}, IsJT: {IsJT}");

            // 只有国标或客户端页面才加载数据，其它页面不用加载
            if (isJT && IsJT)
            {
                UpdataPorgramList();
                LoadPlayListFromDB();
            }
            if (!isJT && !IsJT)
            {
                LoadPlayListFromDB();
            }
        }

        /// <summary>
        /// Converts records in parallel and orders them by desktop update time, newest first. For
        /// example, records updated on days 1, 3 and 2 are listed as 3, 2, 1. ConvertToProgramModel
        /// therefore runs on several threads at once, including its calls into the import task
        /// manager.
        /// </summary>
        protected List<ProgramModel> ProgramModelsByDB(List<PlayListData> playListDatas)
        {
            if (playListDatas == null || playListDatas.Count == 0)
            {
                return [];
            }

            return playListDatas
                .AsParallel()
                .Select(ConvertToProgramModel)
                .OrderByDescending(x => x.DesktopUpdatetime)
                .ToList();
        }

        /// <summary>
        /// Builds a row model and attaches the device import task for the uuid. If no task is in
        /// memory but the record names a source device and stores a status other than Wait, a task
        /// is rebuilt from the stored status and fail code. A stored Importing status becomes
        /// ImportFailed with TaskInterrupt, because nothing in memory is carrying that import on.
        /// </summary>
        ProgramModel ConvertToProgramModel(PlayListData playListData)
        {
            // 如果数据库中未保存导入状态，尝试根据状态构造导入记录
            var importTask = ProgramImportFromDeviceTaskManager.Instance.FindTask(playListData.Uuid);
            if (importTask == null && playListData.ImportTaskStatus != (int)ProgramImportFromDeviceTaskStatus.Wait &&
                !string.IsNullOrEmpty(playListData.ImportBySn))
            {
                importTask = new ProgramImportFromDeviceTask(
                    playListData.ImportBySn,
                    playListData.Uuid,
                    playListData,
                    playListData.ProgramId,
                    (ProgramImportFromDeviceTaskStatus)playListData.ImportTaskStatus,
                    (ProgramImportFromDeviceFailCode)playListData.ImportTaskFailCode
                );
                // 区分程序重启和失败两种状态
                if (playListData.ImportTaskStatus == (int)ProgramImportFromDeviceTaskStatus.Importing ||
                    playListData.ImportTaskStatus == (int)ProgramImportFromDeviceTaskStatus.Wait)
                {
                    importTask.Status = ProgramImportFromDeviceTaskStatus.ImportFailed;
                    importTask.FailCode = ProgramImportFromDeviceFailCode.TaskInterrupt;
                }

                ProgramImportFromDeviceTaskManager.Instance.AddTaskRecord(importTask);
            }

            var program = new ProgramModel(playListData.Name,
                        playListData.DesktopUpdatetime,
                        (int)playListData.Width,
                        (int)playListData.Height,
                        playListData.Uuid,
                        playListData.DesktopCreatetime,
                        playListData.OwnFileSize)
            {
                Size = playListData.OwnFileSize,
                DesktopUpdatetime = playListData.DesktopUpdatetime,
                RightButtonAction = RightButtonPlayList,
                RenameSaveAction = RenamePlayListModel,
                IsJTProgram = playListData.ProgramType.IsJtProgram(),
                ImportTask = importTask
            };
            if (playListData is JtPlayListData jtData)
            {
                program.JTProgramId = jtData.JTProgramId;
            }

            program.TotalDuration = playListData.TotalDuration;
            return program;
        }

        /// <summary>
        /// With isSelected, the row whose uuid equals oldSelectedProgramUuid is selected, falling
        /// back to the first row; with no uuid the first row is taken. For example, old uuid B in
        /// [A, B, C] keeps B, but if B was deleted A is chosen. An empty list clears the selection
        /// and blanks the editor. The "no search results" hint is recomputed in every case.
        /// </summary>
        protected void RefreshInterfaceDisplay(bool isSelected = true, string oldSelectedProgramUuid = null)
        {
            // 当旧节目被删除时，默认展示第一个
            if (isSelected)
            {
                if (PlayLists?.Count > 0)
                {
                    var oldProgram = SelectedProgram;

                    // 改成支持默认加载旧节目uuid；若不存在，再使用第一个节目
                    if (string.IsNullOrWhiteSpace(oldSelectedProgramUuid))
                    {
                        SelectedProgram = PlayLists[0];
                    }
                    else
                    {
                        SelectedProgram = PlayLists.FirstOrDefault(x => x.Uuid == oldSelectedProgramUuid) ?? PlayLists.FirstOrDefault();
                    }

                    OnProgramSelectedChanged(oldProgram, SelectedProgram);
                }
                else
                {
                    var oldProgram = SelectedProgram;

                    SelectedProgram = null;
                    OnProgramSelectedChanged(oldProgram, SelectedProgram);
                }
            }


            IsShowSearchNoneText = !string.IsNullOrWhiteSpace(SearchText) && !PlayLists?.Any(x => x.Visibility == Visibility.Visible) == true;
        }

        /// <summary>
        /// Passed to the edit page as its scene-change callback. It refreshes the selected row's
        /// update time, its size (after the stored data recomputes its own file size) and the total
        /// duration computed from the stored data.
        /// </summary>
        public void SceneDataChanged()
        {
            if (SelectedProgram == null)
            {
                return;
            }

            var programEditModel = PlayListService.Instance.GetPlayListDataByUuid(SelectedProgram?.Uuid);
            if (programEditModel != null)
            {
                SelectedProgram.DesktopUpdatetime = programEditModel.DesktopUpdatetime;
                programEditModel.UpdateOwnFileSize();
                SelectedProgram.Size = programEditModel.OwnFileSize;
                SelectedProgram.TotalDuration = Brireria.Core.Program.Utils.GetTotalDurationByPlayListData(programEditModel);
            }
        }

        //重命名节目/复制节目
        private void ShowRenameOrCopyWin(bool isRename = true, bool isPage = false, string uuid = "", string programName = "")
        {
            if (isPage)
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RenameFailed"), ResultType.Warning, 3);
                return;
            }

            var win = new Brireria.UI.Common.View.GeneralPromptBox()
            {
                Owner = Application.Current.MainWindow,
                ResizeMode = ResizeMode.CanResize,
                Width = Application.Current.MainWindow.ActualWidth,
                Height = Application.Current.MainWindow.ActualHeight,
            };

            if (win.DataContext is GeneralPromptBoxViewModel viewModel)
            {
                var customVerificationResult = new CustomVerificationResult();
                customVerificationResult.ReminderInformation = ResourceDictionaryManager.GetResource("Program_NameExists");
                if (isRename)
                {
                    viewModel.Title = ResourceDictionaryManager.GetResource("Text_Device_Rename");
                    viewModel.TextBoxText = programName;
                    viewModel.TextBoxCustomVerification = res =>
                    {
                        customVerificationResult.IsVerificationPassed = !ProgramNameIsExist(res, programName);

                        return customVerificationResult;
                    };
                }
                else
                {
                    viewModel.Title = ResourceDictionaryManager.GetResource("Common_Copy_Text");
                    viewModel.SecondTitle = ResourceDictionaryManager.GetResource("DeviceProgram_Name");
                    viewModel.SecondHeadVisibility = true;
                    viewModel.TextBoxText = CreateCopyPlayListDataName(programName);
                    viewModel.TextBoxCustomVerification = res =>
                    {
                        customVerificationResult.IsVerificationPassed = !ProgramNameIsExist(res, "");

                        return customVerificationResult;
                    };
                }

                viewModel.CallBack = res =>
                {
                    if (res == GeneralPromptBoxResultType.Confirm)
                    {
                        ShowRenameOrCopyWinConfirm(uuid, viewModel.TextBoxText, isRename, isPage);
                    }
                };
            }

            win.ShowDialog();
        }

        /// <summary>
        /// 重命名节目名称验证
        /// </summary>
        /// <param name="name"></param>
        /// <param name="rename"></param>
        /// <returns></returns>
        private bool ProgramNameIsExist(string name, string rename = "")
        {
            return _allProgramModel.Any(x => x.Name == name) && name != rename;
        }

        /// <summary>
        /// 重命名/复制方案确认
        /// </summary>
        /// <param name="uuid"></param>
        /// <param name="newName"></param>
        /// <param name="isRename"></param>
        /// <param name="isPage"></param>
        private void ShowRenameOrCopyWinConfirm(string uuid, string newName, bool isRename = true, bool isPage = false)
        {
            if (isPage)
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RenameFailed"), ResultType.Warning, 3);
                return;
            }

            if (!string.IsNullOrEmpty(uuid) && RenameOrCopyPlayListData(uuid, newName, isRename))
            {
                return;
            }

            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RenameFailed"), ResultType.Warning, 3);
        }

        /// <summary>
        /// 复制或重命名数据库数据
        /// </summary>
        /// <param name="uuid"></param>
        /// <param name="newName"></param>
        /// <param name="isRename"></param>
        private bool RenameOrCopyPlayListData(string uuid, string newName, bool isRename)
        {
            var playlist = PlayLists?.FirstOrDefault(x => x.Uuid == uuid);
            if (playlist != null && !string.IsNullOrEmpty(newName))
            {
                var playListData = PlayListService.Instance.GetPlayListDataByUuid(playlist.Uuid);
                if (playListData != null)
                {
                    playListData.Name = newName;
                    if (isRename)
                    {
                        return RenamePlayListData(playListData, playlist, newName);
                    }

                    return CopyPlayListData(playListData, playlist);
                }
            }
            return false;
        }

        /// <summary>
        /// After a stored rename succeeds, the row takes the new name. With a search active, a row
        /// whose new name and "W*H" text no longer match the search is removed from PlayLists only,
        /// so it stays in the master list and reappears at the next reload.
        /// </summary>
        private bool RenamePlayListData(PlayListData playListData, ProgramModel playlist, string newName)
        {
            if (PlayListService.Instance.UpdatePlayList(playListData))
            {
                playlist.Name = newName;
                if (!string.IsNullOrWhiteSpace(SearchText) && !playlist.Name.Contains(SearchText, StringComparison.CurrentCultureIgnoreCase))
                {
                    if (!($"{playlist.Width}*{playlist.Height}").Contains(SearchText))
                    {
                        PlayLists?.Remove(playlist);
                    }
                }
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RenameSuccess"), ResultType.Success, 3);
                return true;
            }
            return false;
        }

        /// <summary>
        /// CopyPlayList takes the data by ref, and the copy is then read back by the Uuid left in
        /// playListData. The new row takes the source's width, height and duration but the copy's
        /// size and times. The copy is linked to the device before it is inserted, so its related
        /// flag survives, its thumbnail folder is copied, and RefreshInterfaceDisplay selects it as
        /// the first row.
        /// </summary>
        private bool CopyPlayListData(PlayListData playListData, ProgramModel playlist)
        {
            if (PlayListService.Instance.CopyPlayList(ref playListData))
            {
                var copy = PlayListService.Instance.GetPlayListDataByUuid(playListData.Uuid);
                if (copy != null)
                {
                    TrackingPointManager.Instance.TryTrackProgramManagement(ProgramManagementOperationType.CopyProgram, () =>
                        TrackingPointBuilder.BuildCopyProgramProperties(
                            GetTerminalType(),
                            DeviceModel?.Sn ?? "",
                            playlist.Name,
                            true,
                            "",
                            ""
                        )
                    );

                    var model = new ProgramModel(copy.Name,
                        copy.DesktopUpdatetime,
                        playlist.Width,
                        playlist.Height,
                        copy.Uuid,
                        copy.DesktopCreatetime,
                        playlist.Size)
                    {
                        TotalDuration = playlist.TotalDuration,
                        Size = copy.OwnFileSize,
                        DesktopUpdatetime = copy.DesktopUpdatetime,
                        RightButtonAction = RightButtonPlayList,
                        RenameSaveAction = RenamePlayListModel,
                        ImportTask = ProgramImportFromDeviceTaskManager.Instance.FindTask(copy.Uuid)
                    };

                    if (copy is JtPlayListData jtData)
                    {
                        model.IsJTProgram = true;
                        model.JTProgramId = jtData.JTProgramId;
                    }
                    model.IsRelatedPrograms = true;
                    NLogHelper.LogInfo("复制节目更新关联关系");
                    RelatedProgram(DeviceModel.Sn, model.Uuid, false);
                    PlayLists?.Insert(0, model);
                    _allProgramModel.Insert(0, model);
                    // 复制文件
                    CopyThumbnail(playlist.Uuid, copy.Uuid);


                    ClearSearch();
                    RefreshInterfaceDisplay();
                    ResultBox.Instance.ShowResult(
                        ResourceDictionaryManager.GetResource("Device_RenameSuccess"),
                        ResultType.Success, 3);
                    return true;
                }
            }

            return false;
        }

        private void CopyThumbnail(string oldProgramUuid, string newProgramUuid)
        {
            FileHelper.CopyFolder(CommonFolderHelper.GetProgramThumbnailPath(oldProgramUuid),
                CommonFolderHelper.GetProgramThumbnailPath(newProgramUuid));
        }

        /// <summary>
        /// Appends "_" and the localized duplicate text, then a number one above the highest
        /// positive number found after that prefix in the master list. With the text written as D:
        /// "Lobby_D1" and "Lobby_D3" give "Lobby_D4", and none gives "Lobby_D1". "Lobby_D" and
        /// "Lobby_D0" are not counted. With no PlayLists the name is returned unchanged.
        /// </summary>
        private string CreateCopyPlayListDataName(string name)
        {
            if (PlayLists != null)
            {
                name += "_" + ResourceDictionaryManager.GetResource("Program_DuplicateText");
                var nums = new List<int>();
                foreach (var model in _allProgramModel)
                {
                    if (int.TryParse(GetSuffixAfterPrefix(model.Name, name), out var num))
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
                    name += (1).ToString();
                }
            }

            return name;
        }

        /// <summary>
        /// Returns whatever follows an escaped, anchored prefix, stopping at the first newline
        /// because "." does not match it. An input that lacks the prefix gives an empty string. A
        /// regex timeout after one second or a null input throws, is logged, and also gives an
        /// empty string.
        /// </summary>
        public static string GetSuffixAfterPrefix(string input, string prefix)
        {
            // 构建正则表达式模式
            string pattern = @"^" + Regex.Escape(prefix) + "(.*)";

            try
            {
                // 设置超时时间为1秒
                Match match = Regex.Match(input, pattern, RegexOptions.None, TimeSpan.FromSeconds(1));

                if (match.Success && match.Groups.Count > 1)
                {
                    // 返回截取到的后缀部分
                    return match.Groups[1].Value;
                }
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("GetSuffixAfterPrefix Exception", ex);
            }
            // 如果不满足截取条件或者超时，返回空字符串
            return string.Empty;
        }

        private void ClearSearch()
        {
            SearchText = string.Empty;
        }

        /// <summary>
        /// Hook run before a JT view reloads its list in OnTreeItemSelectChanged.
        /// </summary>
        public virtual void UpdataPorgramList()
        {
        }

        /// <summary>
        /// Loading the view handles the given device node exactly as a tree selection would.
        /// </summary>
        public virtual void OnLoaded(TreeDeviceItemModel deviceItemModel)
        {
            OnTreeItemSelectChanged(deviceItemModel);
        }

        public virtual void OnUnLoad()
        {
        }

        /// <summary>
        /// 外部方案变化时更新显示关联节目向上置顶
        /// </summary>
        public void ClearRelatedPrograms()
        {
            PlayLists?
                .Where(x => x.IsRelatedPrograms)
                .ToList()
                .ForEach(x => x.IsRelatedPrograms = false);
        }

        /// <summary>
        /// 置顶关联节目
        /// </summary>
        /// <param name="related"></param>
        public void TopSelectedRelatedProgram(ProgramModel related)
        {
            NLogHelper.LogInfo("置顶移动关联节目" + related.Uuid);
            TaskAsyncHelper.ToUiDispatcher(() =>
            {
                related.IsRelatedPrograms = true;
                PlayLists?.Move(PlayLists.IndexOf(related), 0);
                SelectedProgram = related;
                SelectedProgram.IsSelected = true;
            }, false, DispatcherPriority.Normal);
        }

        /// <summary>
        /// 关联节目引用处
        /// </summary>
        public void RelatedProgram(String sn,string uuid,bool isTop = true)
        {
            NLogHelper.LogDebug($"关联节目sn={sn},uuid={uuid},isTop={isTop}");
            ClearRelatedPrograms();
            if (isTop)
            {
                var selectProgram = PlayLists?.FirstOrDefault(x => x.Uuid == uuid);
                if (selectProgram != null)
                {
                    TopSelectedRelatedProgram(selectProgram);
                }
            }

            DeviceManager.Instance.UpdateDeviceRelatedPrograms(sn, uuid);
        }
    }
}
