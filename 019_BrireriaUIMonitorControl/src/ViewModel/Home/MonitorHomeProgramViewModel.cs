/*
 * Backs a view that lists the programs on one selected display device, lets the user play, pause
 * or resume them, and keeps the list in step with device messages. The device choice arrives
 * either as one device or as a tree group, and each selection change goes through a 300 ms
 * debouncer into UpdateDeviceProgramList. That method awaits LoadDeviceProgram, a task wrapper
 * around the callback-based DeviceProgramService, and turns each returned page into PlayListData
 * rows. Paging lives in the shared request object, while _loadVersion, _isLoading and
 * _isUpdateDeviceProgramListSuccess let later loads and incoming play events tell whether earlier
 * results are still current. Message subscriptions are added in OnLoaded and removed in OnUnLoad.
 */
using Base.MessageCenter;
using Microsoft.Practices.Composite;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Log;
using Brireria.Base.Utils;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models;
using Brireria.Bll.Device.Control;
using Brireria.Bll.Model.Device;
using Brireria.Bll.Program;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Model.Publish;
using Brireria.Core.Device.Program.Model;
using Brireria.Core.Device.WebSocketChannel.Model.Device;
using Brireria.Core.Device.WebSocketChannel.Model.Program;
using Brireria.Core.Program.Model.Data;
using Brireria.UI.Common.Enum;

using Brireria.UI.Common.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Brireria.UI.MonitorControl.ViewModel.Home
{
    /// <summary>
    /// The overrides of OnUpdateDeviceModel and OnUpdateTreeDeviceModelList replace the device list
    /// and selection, and everything else here works on the selected device's program list.
    /// </summary>
    public class MonitorHomeProgramViewModel : AbsSettingViewModel
    {
        #region property

        /// <summary>
        /// 没有数据时的提示文本
        /// </summary>
        private string _noDataTips = ResourceDictionaryManager.GetResource("Program_NoneText");

        /// <summary>
        /// 是否有更多数据
        /// </summary>
        private bool _hasMoreData;

        /// <summary>
        /// 是否有更多数据
        /// </summary>
        public bool HasMoreData
        {
            get => _hasMoreData;
            // Set from the last page's total and reset to false by the early exits of a load;
            // LoadMoreItems does nothing while it is false.
            set => SetProperty(ref _hasMoreData, value);
        }

        /// <summary>
        /// 没有数据时的提示文本
        /// </summary>
        public string NoDataTips
        {
            get => _noDataTips;
            set
            {
                // Each load path sets it to the text for its outcome: no device, offline, logged
                // out, or the ordinary empty-list text.
                SetProperty(ref _noDataTips, value);
            }
        }

        /// <summary>
        /// 设备列表
        /// </summary>
        private ObservableCollection<TreeDeviceItemModel> _deviceList = new ObservableCollection<TreeDeviceItemModel>();

        /// <summary>
        /// 设备列表
        /// </summary>
        public ObservableCollection<TreeDeviceItemModel> DeviceList
        {
            get => _deviceList;
            set => SetProperty(ref _deviceList, value);
        }

        /// <summary>
        /// 最后一次搜索的关键字
        /// </summary>
        private string _lastSearchText = string.Empty;

        /// <summary>
        /// 搜索文本
        /// </summary>
        private string _searchText = string.Empty;

        /// <summary>
        /// 搜索文本
        /// </summary>
        public string SearchText
        {
            get => _searchText;
            // Setting the text starts no request; OnSearchAction compares it with _lastSearchText,
            // and every later request copies it into CompleteKeyword.
            set => SetProperty(ref _searchText, value);
        }

        /// <summary>
        /// 惰性方法，用于终端列表项切换
        /// </summary>
        private readonly ActionDebouncer<TreeDeviceItemModel?> _deviceProgramListDebouncer = new ActionDebouncer<TreeDeviceItemModel?>(
            TimeSpan.FromMilliseconds(300),
            null);

        /// <summary>
        /// 选择的设备SN
        /// </summary>
        private string _selectedDeviceSn = string.Empty;

        /// <summary>
        /// 选择的设备列表
        /// </summary>
        private TreeDeviceItemModel? _selectDeviceModel;

        /// <summary>
        /// 选择的设备列表
        /// </summary>
        public TreeDeviceItemModel? SelectDeviceModel
        {
            get => _selectDeviceModel;
            set
            {
                // The result of SetProperty decides whether to reload, so assigning the same item
                // again does not queue a request.
                bool selectSuccess = SetProperty(ref _selectDeviceModel, value);
                if (selectSuccess)
                {
                    InitDeviceProgramList(_selectDeviceModel);
                }
                // The SN is written after the reload is queued and even when the value did not
                // change; assigning null clears it, which is why OnUpdateTreeDeviceModelList
                // copies it before clearing the selection.
                _selectedDeviceSn = value?.SN ?? string.Empty;
            }
        }

        /// <summary>
        /// 加载类型
        /// </summary>
        private LoadType _loadType = LoadType.Success;

        /// <summary>
        /// 加载类型
        /// </summary>
        public LoadType LoadType
        {
            get => _loadType;
            set => SetProperty(ref _loadType, value);
        }

        /// <summary>
        /// 是否正在加载
        /// </summary>
        private bool _isLoading;

        /// <summary>
        /// 加载版本号
        /// </summary>
        private int _loadVersion;

        /// <summary>
        /// 节目列表
        /// </summary>
        private ObservableCollection<PlayListData> _programList = new ObservableCollection<PlayListData>();

        /// <summary>
        /// 节目列表
        /// </summary>
        public ObservableCollection<PlayListData> ProgramList
        {
            get => _programList;
            set => SetProperty(ref _programList, value);
        }

        /// <summary>
        /// 是否是分组
        /// </summary>
        private bool _isSelectedGroup;

        /// <summary>
        /// 是否是分组
        /// </summary>
        public bool IsSelectedGroup
        {
            // True after a tree group replaces the device list, false after a single device does.
            get => _isSelectedGroup;
            set => SetProperty(ref _isSelectedGroup, value);
        }

        /// <summary>
        /// 刷新命令
        /// </summary>
        public ICommand ReadBackCommand => new DelegateCommand<object>(OnReadBackAction, _ => true);

        /// <summary>
        /// 获取设备节目列表的请求参数
        /// </summary>
        private readonly GetDeviceProgramRequest _getDeviceProgramRequest = new GetDeviceProgramRequest();

        /// <summary>
        /// 刷新节目列表
        /// </summary>
        /// <param name="obj">参数</param>
        private void OnReadBackAction(object? obj)
        {
            // A refresh is a full reload from page 1 of the current selection through the
            // debouncer, using whatever SearchText holds now.
            InitDeviceProgramList(SelectDeviceModel);
        }

        /// <summary>
        /// 监听终端单击或双击  消息中心传递过来的sn
        /// </summary>
        public override void OnLoaded()
        {
            base.OnLoaded();
            // Three topics are subscribed: a device SN to select, a play event to reflect in the
            // status column, and a program-list change that removes rows or reloads.
            MessageCenter.Instance.Subscribe(
                "ScreenShotSelectDevice",
                OnDeviceChangeAction,
                false,
                System.Windows.Threading.DispatcherPriority.DataBind);// 播放状态改变
            MessageCenter.Instance.Subscribe(
               "DEVICE_PLAY_STATUS_CHANGED",
               OnDevicePlayStatusChangedAction,
               false,
               System.Windows.Threading.DispatcherPriority.DataBind);// 刷新播放进度
            MessageCenter.Instance.Subscribe(
                "DEVICE_PLAY_Count_CHANGED",
                OnDeviceProgramListChangedAction,
                false,
                System.Windows.Threading.DispatcherPriority.DataBind);
        }


        /// <summary>
        /// 取消所有消息监听中心的事件订阅
        /// </summary>
        public override void OnUnLoad()
        {
            // Each Unsubscribe names the same topic and handler as its Subscribe in OnLoaded, so
            // these handlers stop running once the view unloads.
            base.OnUnLoad();
            MessageCenter.Instance.Unsubscribe("ScreenShotSelectDevice",
                OnDeviceChangeAction);
            MessageCenter.Instance.Unsubscribe(
               "DEVICE_PLAY_STATUS_CHANGED",
               OnDevicePlayStatusChangedAction);
            MessageCenter.Instance.Unsubscribe(
                "DEVICE_PLAY_Count_CHANGED",
                OnDeviceProgramListChangedAction);
        }

        /// <summary>
        /// 设备播放列表变化
        /// </summary>
        /// <param name="sender">消息发送者</param>
        /// <param name="e">消息体</param>
        private void OnDeviceProgramListChangedAction(object? sender, MessageEventArgs e)
        {
            // A SolutionData list removes every row whose Identifier matches any of its
            // identifiers, whichever device is selected; duplicates collapse in the hash set, and
            // identifiers absent from ProgramList are ignored.
            if (e.Data is List<SolutionData> solutionDataList)
            {
                // 1. 获取需要移除的 identifier 集合
                var identifiersToRemove = solutionDataList
                    .Select(s => s.identifier)
                    .ToHashSet();

                // 2. 过滤 ProgramList 中有 identifier 在 identifiersToRemove 中的
                var itemsToRemove = ProgramList
                    .Where(x => identifiersToRemove.Contains(x.Identifier))
                    .ToList();

                // 3. 移除找到的项目
                foreach (var item in itemsToRemove)
                {
                    ProgramList.Remove(item);
                }
            }
            else if (e.Data is DeviceModel deviceModel)
            {
                // A DeviceModel payload reloads only when its Sn equals _selectedDeviceSn, which
                // OnDeviceChangeAction may have set to a device that is not the selected item.
                if (deviceModel.Sn == _selectedDeviceSn)
                {
                    InitDeviceProgramList(SelectDeviceModel);
                }
            }
        }

        /// <summary>
        /// 处理设备播放状态更改事件
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">包含消息数据的事件参数</param>
        private void OnDevicePlayStatusChangedAction(object? sender, MessageEventArgs e)
        {
            var oData = e.Data;
            if (oData is WSPlayEvent playEvent)
            {
                // Events are matched against the selected item's SN, not against
                // _selectedDeviceSn.
                if (playEvent.Sn == SelectDeviceModel?.SN)
                {
                    // While a click-started command is pending, events are ignored so this handler
                    // does not overwrite the status the command callback sets.
                    if (!_clickChangePlayStatus)
                    {
                        var playListData = ProgramList.FirstOrDefault(x => x.Uuid == playEvent.Id);
                        if (playListData == null)
                        {
                            // An unknown program reloads the list only after a load has succeeded
                            // since the last full load began; during a load or after a failed one
                            // it is only logged, so a stream of such events cannot keep restarting
                            // loads.
                            if (_isUpdateDeviceProgramListSuccess)
                            {
                                InitDeviceProgramList(SelectDeviceModel);
                            }
                            else
                            {
                                Brireria.Base.Log.NLogHelper.LogInfo(LogModuleType.Device, $"{playEvent.Sn} playListData is null");
                            }
                            return;
                        }

                        // PlayType 0, 1 or 3 maps to status 1, the state a click pauses; 4 maps to
                        // 2, the state a click resumes; any other value maps to 0. For example
                        // PlayType 3 gives 1 and PlayType 2 gives 0.
                        int playStatus = playEvent.PlayType switch
                        {
                            0 or 1 or 3 => 1,
                            4 => 2,
                            _ => 0
                        };

                        // Rows at 1 are reset first so that at most one row stays at 1 after this
                        // update; rows at 2 keep their status.
                        foreach (var item in ProgramList.Where(x => x.StatusCode == 1))
                        {
                            item.StatusCode = 0;
                        }

                        playListData.StatusCode = playStatus;
                        // Rows are found by Uuid, but play commands and removal use Identifier, so
                        // a non-empty identifier from the event replaces a different stored one.
                        if (!string.IsNullOrEmpty(playEvent.Identifier) && playListData.Identifier != playEvent.Identifier)
                        {
                            playListData.Identifier = playEvent.Identifier;
                        }
                    }
                }
            }

            // Any play-status message clears the click flag, including one for another device or
            // with another payload, so only the first message after a click is skipped.
            if (_clickChangePlayStatus)
            {
                _clickChangePlayStatus = false;
            }
        }

        /// <summary>
        /// 设备发生改变
        /// </summary>
        /// <param name="sender">消息发送者</param>
        /// <param name="e">消息体</param>
        private void OnDeviceChangeAction(object? sender, MessageEventArgs e)
        {
            // The SN is kept even when no row in DeviceList has it; a later tree update then uses
            // it as previousSn to select that device once it appears.
            if (e.Data is string selectDeviceSn)
            {
                _selectedDeviceSn = selectDeviceSn;
                var deviceModel = DeviceList.FirstOrDefault(x => x.SN == _selectedDeviceSn);
                if (deviceModel != null)
                {
                    SelectDeviceModel = deviceModel;
                }
            }
        }

        /// <summary>
        /// 消息处理-设备列表设备更新
        /// </summary>
        /// <param name="deviceModel">终端模型</param>
        protected override void OnUpdateDeviceModel(DeviceModel? deviceModel)
        {
            base.OnUpdateDeviceModel(deviceModel);
            IsSelectedGroup = false;
            // Clearing the selection and then assigning the new item gives up to two selection
            // changes, and both pass through the debouncer.
            SelectDeviceModel = null;
            DeviceList.Clear();
            if (deviceModel != null)
            {
                _selectedDeviceSn = deviceModel.Sn;
                CurrnetDeviceModel = deviceModel;
                SelectDeviceModel = new TreeDeviceItemModel(deviceModel);
                DeviceList.Add(SelectDeviceModel);
            }
            else
            {
                // With no device the selection is already null, so the setter may report no
                // change; this call makes the load path show the select-a-screen text.
                InitDeviceProgramList(SelectDeviceModel);
            }
        }

        /// <summary>
        /// 消息处理-设备树节点被选中
        /// </summary>
        /// <param name="treeDeviceModelList">终端树列表</param>
        protected override void OnUpdateTreeDeviceModelList(List<TreeDeviceItemModel>? treeDeviceModelList)
        {
            base.OnUpdateTreeDeviceModelList(treeDeviceModelList);
            IsSelectedGroup = true;
            // The SN is copied before SelectDeviceModel is set to null, because that setter clears
            // _selectedDeviceSn.
            string previousSn = _selectedDeviceSn;
            SelectDeviceModel = null;
            DeviceList.Clear();
            if (treeDeviceModelList != null)
            {
                DeviceList.AddRange(treeDeviceModelList);
            }

            // 更新设备树节点列表后，需要通知设备节目列表列表框重新绑定数据选中事件
            RaisePropertyChanged(nameof(DeviceList));
            // A previous SN that is not in the new list leaves the selection null rather than
            // falling back to the first item; the first item is picked only when no SN was set.
            if (!string.IsNullOrEmpty(previousSn))
            {
                SelectDeviceModel = DeviceList.FirstOrDefault(x => x.SN == previousSn);
            }
            else
            {
                SelectDeviceModel = DeviceList.FirstOrDefault();
            }

            // When nothing could be selected, the setter may have seen no change from the null
            // assigned above, so the empty state is loaded explicitly.
            if (SelectDeviceModel is null)
            {
                InitDeviceProgramList(null);
            }
        }

        /// <summary>
        /// 防抖初始化设备节目列表
        /// </summary>
        /// <param name="deviceModel">终端模型</param>
        private void InitDeviceProgramList(TreeDeviceItemModel? deviceModel)
        {
            // The debouncer hands over the device and a completion callback; result is invoked in
            // a continuation on the captured synchronization context once the update task ends,
            // whether it completed or faulted. Every debounced load is a full load, never a
            // load-more.
            _deviceProgramListDebouncer.Debounce((device, result) =>
            {
                UpdateDeviceProgramList(device, false).ContinueWith(
                    _ => result.Invoke(),
                    TaskScheduler.FromCurrentSynchronizationContext());
            }, deviceModel);
        }

        /// <summary>
        /// 是否已经更新过设备节目列表数据
        /// </summary>
        private bool _isUpdateDeviceProgramListSuccess;

        /// <summary>
        /// 更新设备节目列表
        /// </summary>
        /// <param name="treeDeviceModel">设备节点数据</param>
        /// <param name="isLoadMore">是否是加载更多</param>
        private async Task UpdateDeviceProgramList(TreeDeviceItemModel? treeDeviceModel, bool isLoadMore)
        {
            Brireria.Base.Log.NLogHelper.LogInfo("开始UpdateDeviceProgramList");
            // This guard drops a load-more request that arrives while another load is running,
            // rather than queuing it. A full load always starts, and the results of older loads
            // are then discarded. Every return below, except that of a superseded load, must
            // clear _isLoading, or the list would never load again.
            if (_isLoading && isLoadMore)
            {
                return;
            }

            // Example: load 4 is running when the user picks another device; the new full load
            // takes version 5, and when load 4's await returns it finds 4 != 5 and exits without
            // touching the list or _isLoading. A load-more shares the current version, so a new
            // full load supersedes it too.
            int loadVersion = isLoadMore ? _loadVersion : ++_loadVersion;
            _isLoading = true;

            // 节点设备为null时，不请求数据
            if (treeDeviceModel == null)
            {
                // 先显示未有设备文本
                NoDataTips = ResourceDictionaryManager.GetResource("BatchPublish_PleaseSelectScreen");
                // With no device nothing is requested, and LoadType is left at Success so the tip
                // text can show.
                HasMoreData = false;
                LoadType = LoadType.Success;
                RaisePropertyChanged(nameof(ProgramList));
                _isLoading = false;
                return;
            }

            // 如果是非加载更多才显示loading
            if (!isLoadMore)
            {
                // Only a full load clears the rows and the success flag; a load-more appends to
                // the rows already shown.
                LoadType = LoadType.Loading;
                ProgramList.Clear();
                _isUpdateDeviceProgramListSuccess = false;
            }

            // 只有上线时才请求数据
            if (treeDeviceModel.Status != DeviceStatus.OnlineLogged)
            {
                // Any status other than OnlineLogged skips the request; Offline gets its own text
                // and every other status gets the logged-out text.
                if (treeDeviceModel.Status == DeviceStatus.Offline)
                {
                    NoDataTips = ResourceDictionaryManager.GetResource("ScreenShotText_Offline");
                }
                else
                {
                    NoDataTips = ResourceDictionaryManager.GetResource("ScreenShotText_LogOut");
                }
                HasMoreData = false;
                _loadType = LoadType.Success;
                RaisePropertyChanged(nameof(ProgramList));
                RaisePropertyChanged(nameof(LoadType));
                _isLoading = false;
                return;
            }
            else
            {
                NoDataTips = ResourceDictionaryManager.GetResource("Program_NoneText");
                DevicePlayListData? playListInfo = await LoadDeviceProgram(treeDeviceModel, isLoadMore);
                if (loadVersion != _loadVersion)
                {
                    return;
                }
                // A failed full load shows the error state; a failed load-more keeps the rows
                // already shown, and LoadDeviceProgram has already stepped the page back.
                if (!isLoadMore && playListInfo == null)
                {
                    LoadType = LoadType.Error;
                    _isLoading = false;
                    Brireria.Base.Log.NLogHelper.LogInfo("结束UpdateDeviceProgramList");
                    return;
                }
                
                if (playListInfo != null)
                {
                    // The search text is recorded only when a page arrives, so OnSearchAction will
                    // run again for a text whose search failed.
                    _lastSearchText = SearchText;
                    // Example: with a PageSize of 20, a total of 45 on page 2 gives 45 > 40, so
                    // more data remains; on page 3 it gives 45 > 60, which is false.
                    HasMoreData = playListInfo.total > _getDeviceProgramRequest.PageSize * _getDeviceProgramRequest.Page;
                    // Snapshot-type programs are dropped. Duration is divided by 1000 before
                    // formatting; a missing or non-positive duration, or one that formats as
                    // 00:00, shows ---. ProgramType is read from the current selection, not from
                    // treeDeviceModel, when AddRange runs the query.
                    var list = (playListInfo.programInfos ?? new List<ProgramInfo>()).Where(x=>x.programType!=DeviceProgramType.EduScreenSnapshot).Select(x => new PlayListData
                    {
                        Uuid = x?.id ?? "",
                        Identifier = x?.identifier ?? "",
                        Duration = (x?.programBaseInfo?.duration > 0) ? FormatSeconds.FormatSecondsConvert((x!.programBaseInfo!.duration) / 1000) == "00:00" ? "---" : FormatSeconds.FormatSecondsConvert((x!.programBaseInfo!.duration) / 1000) : "---",
                        ProgramType = SelectDeviceModel?.DeviceModel?.IsJtDevice()==true?ProgramType.JtProgram:ProgramType.Common,
                        Name = x?.name ?? "",
                        StatusCode = x?.statusCode ?? 0,
                        IsSchedule = x?.programType == DeviceProgramType.schedule,
                        Thumbpath= x?.thumbnailUrl??""
                    });
                    ProgramList.AddRange(list);
                }

                // The list is announced as changed and LoadType set to Success even when the page
                // held no rows.
                RaisePropertyChanged(nameof(ProgramList));
                LoadType = LoadType.Success;
                if (!_isUpdateDeviceProgramListSuccess)
                {
                    // Set once any page has loaded since the last full load began;
                    // OnDevicePlayStatusChangedAction reads it before reloading for an unknown
                    // program.
                    _isUpdateDeviceProgramListSuccess = true;
                }
            }
            _isLoading = false;
            Brireria.Base.Log.NLogHelper.LogInfo("结束UpdateDeviceProgramList");
        }

        /// <summary>
        /// 请求设备节目列表
        /// </summary>
        /// <param name="treeDeviceModel">设备树节点模型</param>
        /// <param name="isLoadMore">是否是刷新更多</param>
        /// <returns>节目列表数据</returns>
        private Task<DevicePlayListData?> LoadDeviceProgram(TreeDeviceItemModel? treeDeviceModel, bool isLoadMore)
        {
            if (treeDeviceModel == null)
            {
                // A null node yields an already completed null result without calling the service.
                return Task.FromResult<DevicePlayListData?>(null);
            }

            // The service reports through a callback, so this TaskCompletionSource turns that
            // callback into the awaited task. Before the request, Page is reset to 1 for a full
            // load or advanced by one for a load-more, with a null Page counted as 1.
            var tcs = new TaskCompletionSource<DevicePlayListData?>();

            // 获取要刷新的设备程序
            NormalSingleton<DeviceProgramService>.Instance.SetDeviceModel(treeDeviceModel.DeviceModel!);

            // 设置获取节目列表的参数
            _getDeviceProgramRequest.Page = Math.Max(1, isLoadMore ? ((_getDeviceProgramRequest.Page != null ? _getDeviceProgramRequest.Page!.Value : 1) + 1) : 1);
            // The keyword is read at request time, so a load-more keeps whatever text is typed
            // now, even if it differs from the text that produced the earlier pages.
            _getDeviceProgramRequest.CompleteKeyword = SearchText;
            // The version is captured so that a failed load-more from an older generation does not
            // step back a Page that a newer full load has reset; without the check, Page 1 could
            // drop to 0.
            int loadVersion = _loadVersion;
            NormalSingleton<DeviceProgramService>.Instance.GetDeviceProgramList(result =>
            {
                // A successful reply without programInfos is handled as a failure.
                if (result.IsSuccess && result.Data?.programInfos != null)
                {
                    tcs.SetResult(result.Data);
                }
                else
                {
                    if (isLoadMore && loadVersion == _loadVersion)
                    {
                        // Example: Page 2 is advanced to 3, the request fails, and Page goes back
                        // to 2 so the next load-more asks for page 3 again.
                        _getDeviceProgramRequest.Page = _getDeviceProgramRequest.Page - 1;
                    }
                    tcs.SetResult(null);
                }
            }, GetDeviceProgramRequest.ToDictionary(_getDeviceProgramRequest));
            return tcs.Task;
        }

        /// <summary>
        /// 用来记录是否正在进行节目切换
        /// </summary>
        private bool _clickChangePlayStatus;

        /// <summary>
        /// 节目单击事件
        /// </summary>
        /// <param name="playListData">节目数据</param>
        public void OnProgramClick(PlayListData playListData)
        {
            // The flag makes the play-status handler skip the next status message, since the
            // command callback sets the clicked row's status itself.
            _clickChangePlayStatus = true;
            // Status 1 is paused, status 2 is resumed, and any other value, including 0, starts
            // the program.
            if (playListData.StatusCode == 1)
            {
                PauseProgram(playListData);
            }
            else if (playListData.StatusCode == 2)
            {
                ResumeProgram(playListData);
            }
            else
            {
                PlayProgram(playListData);
            }
        }

        /// <summary>
        /// 播放节目
        /// </summary>
        /// <param name="playListData">节目数据</param>
        private void PlayProgram(PlayListData playListData)
        {
            if (SelectDeviceModel == null)
            {
                Brireria.Base.Log.NLogHelper.LogInfo($"PlayProgram {playListData.Name} 节目未找到设备");
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Program_play_fail"), ResultType.Error);
                return;
            }
            // The shared PlayControlService is pointed at the selected device before each command,
            // and the command names the program by Identifier, not Uuid.
            PlayControlService.Instance.SetDeviceModel(SelectDeviceModel.DeviceModel!);
            PlayControlService.Instance.StartPlay(result =>
            {
                if (result.IsSuccess)
                {
                    // On success every row with the clicked Identifier becomes 1 and every other
                    // row becomes 0, including paused ones.
                    foreach (var item in ProgramList)
                    {
                        item.StatusCode = item.Identifier == playListData.Identifier ? 1 : 0;
                    }
                }
                else
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Program_play_fail"), ResultType.Error);
                }
            }, playListData.Identifier);
        }

        /// <summary>
        /// 继续节目
        /// </summary>
        /// <param name="playListData">节目数据</param>
        private void ResumeProgram(PlayListData playListData)
        {
            if (SelectDeviceModel == null)
            {
                Brireria.Base.Log.NLogHelper.LogInfo($"resumeProgram {playListData.Name} 节目未找到设备");
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Program_play_fail"), ResultType.Error);
                return;
            }
            PlayControlService.Instance.SetDeviceModel(SelectDeviceModel.DeviceModel!);
            PlayControlService.Instance.ResumePlay(result =>
            {
                if (result.IsSuccess)
                {
                    // Resume success sets only the clicked row to 1, so the next click on it
                    // pauses.
                    playListData.StatusCode = 1;
                }
                else
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Program_play_fail"), ResultType.Error);
                }
            }, playListData.Identifier);
        }

        /// <summary>
        /// 暂停节目
        /// </summary>
        /// <param name="playListData">节目数据</param>
        private void PauseProgram(PlayListData playListData)
        {
            if (SelectDeviceModel == null)
            {
                Brireria.Base.Log.NLogHelper.LogInfo($"PauseProgram {playListData.Name} 节目未找到设备");
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Program_pause_fail"), ResultType.Error);
                return;
            }
            PlayControlService.Instance.SetDeviceModel(SelectDeviceModel.DeviceModel!);
            PlayControlService.Instance.PausePlay(result =>
            {
                if (result.IsSuccess)
                {
                    // Pause success sets only the clicked row to 2, so the next click on it
                    // resumes.
                    playListData.StatusCode = 2;
                }
                else
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Program_pause_fail"), ResultType.Error);
                }
            }, playListData.Identifier);
        }

        /// <summary>
        /// 搜索动作
        /// </summary>
        public void OnSearchAction()
        {
            // 如果数据没变，则不做搜索
            if (SearchText == _lastSearchText)
            {
                Brireria.Base.Log.NLogHelper.LogInfo($"OnSearchAction search text is not change");
                return;
            }
            // A changed search text starts a full debounced reload from page 1 of the current
            // selection.
            InitDeviceProgramList(SelectDeviceModel);
        }

        /// <summary>
        /// 加载更多项目
        /// </summary>
        public void LoadMoreItems()
        {
            if (!HasMoreData)
            {
                Brireria.Base.Log.NLogHelper.LogInfo($"LoadMoreItems not has more data");
                return;
            }

            // The load-more is not debounced and its task is not awaited; UpdateDeviceProgramList
            // drops it while another load is running.
            UpdateDeviceProgramList(SelectDeviceModel, true);
        }

        #endregion 方法
    }
}
