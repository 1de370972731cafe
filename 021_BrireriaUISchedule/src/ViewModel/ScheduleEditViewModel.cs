/*
 * Backs the schedule editing screen. It keeps the program list shown beside the timeline, opens
 * the dialogs that add a schedule entry or pick a program, and tracks the publish tasks of the
 * open schedule. LoadPlaylist fills AllPlayListDatas from the play-list service, checks each
 * program and sorts the programs by whether their size matches the device. SearchText filters that
 * same store into PlayListDatas, which also feeds the drag and drop handlers, and LoadParams hands
 * the selected schedule to the edit area and property view models. Message-center handlers update
 * the device counts, the button states and the running, error and success banners. A success
 * starts a countdown that hides its banner again, and the publish commands act on the device
 * picked in the tree and on ScheduleModel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Base.MessageCenter;
using Microsoft.Practices.Composite.Presentation.Commands;
using brireria.Core.Device.Model.Device;
using Brireria.Base.Log;
using Brireria.Base.TrackingPoint;
using Brireria.Base.TrackingPoint.Helper;
using Brireria.Base.TrackingPoint.Models.Enums;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models;
using Brireria.Bll.Model.Device;
using Brireria.Bll.Schedule;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.TaskCenter;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Device.ViewModel;
using Brireria.UI.Program;
using Brireria.UI.Program.Helper;
using Brireria.UI.Program.View.Component;
using Brireria.UI.Program.ViewModel.Component;
using Brireria.UI.Schedule.Models;
using Brireria.UI.Schedule.View.Component;
using Brireria.UI.Schedule.ViewModel.Component;
using Brireria.UI.TaskCenter.ViewModel;

namespace Brireria.UI.Schedule.ViewModel
{
    /// <summary>
    /// Device-tree selection comes from UiDeviceSelectedViewModel. SelectedTreeItemModel from there
    /// picks the publish target, while _deviceModel, set by LoadPlaylist, only drives program
    /// sorting and the tracking data sent on save.
    /// </summary>
    public class ScheduleEditViewModel : UiDeviceSelectedViewModel
    {
        #region 字段
        /// <summary>
        /// Device counts pushed by the DeviceStateChanged_* messages; only the message handlers
        /// below write them.
        /// </summary>
        private int _allCount;
        private int _onlineLoggedCount;
        private int _onlineNotLoggedCount;
        private int _offlineCount;
        #endregion
        #region 公共属性
        public int AllCount
        {
            get => _allCount;
            set => SetProperty(ref _allCount, value);
        }

        public int OnlineLoggedCount
        {
            get => _onlineLoggedCount;
            set => SetProperty(ref _onlineLoggedCount, value);
        }

        public int OnlineNotLoggedCount
        {
            get => _onlineNotLoggedCount;
            set => SetProperty(ref _onlineNotLoggedCount, value);
        }

        public int OfflineCount
        {
            get => _offlineCount;
            set => SetProperty(ref _offlineCount, value);
        }
        #endregion
        #region 私有变量

        /// <summary>
        /// Starts true, so the "no programs" hint shows until LoadPlaylist finds some.
        /// </summary>
        private bool _unExistProgramVisibility = true;
        /// <summary>
        /// Passed in by the constructor and used as the confirm action of the notice shown when
        /// there is no program to schedule.
        /// </summary>
        private readonly Action _skipProgramPage;
        /// <summary>
        /// Device given to LoadPlaylist; later searches sort against it, but publishing reads the
        /// tree selection instead.
        /// </summary>
        private DeviceModel _deviceModel;
        private ScheduleData _scheduleModel;
        private ScheduleEditAreaViewModel _scheduleEditAreaViewModel;
        private ScheduleEditPropertyViewModel _scheduleEditPropertyViewModel;
        /// <summary>
        /// The list currently shown, filtered by SearchText and sorted; it is null when nothing
        /// matches.
        /// </summary>
        private List<PlayListData> _playListDatas;
        /// <summary>
        /// Unfiltered store from the service. Searches always filter from here, so clearing the
        /// text restores the full list.
        /// </summary>
        private List<PlayListData> _allPlayListDatas;
        private bool _unFindProgramVisibility;
        private string _searchText;
        private ScheduleDragHandler _scheduleDragHandler;
        private ScheduleDropHandler _scheduleDropHandler;
        /// <summary>
        /// Publish banner state for the open schedule, driven by task-center messages.
        /// </summary>
        private bool _isShowTaskRunning;
        private int _publishProgress;
        private int _completedCount;
        private int _taskCount;
        private bool _isShowTaskSuccess;
        private bool _isShowTaskError;
        private int _countdown;
        private string _beforeCountdown;
        private string _afterCountdown;
        /// <summary>
        /// At most one countdown timer is kept; StartCountdown releases any previous one before it
        /// creates a new one.
        /// </summary>
        private DispatcherTimer? _timer;
        private bool _isPublishButtonEnabled;
        private bool _isBatchPublishButtonEnabled;
        /// <summary>
        /// Cached so each get returns the same command, unlike the commands that are rebuilt on
        /// every get.
        /// </summary>
        private ICommand _publishCommand;
        private ICommand _batchPublishCommand;
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="skipProgramPage"></param>
        public ScheduleEditViewModel(Action skipProgramPage) : base(true)
        {
            // The handlers are created before any playlist is set, so the PlayListDatas setter has
            // somewhere to copy the list.
            PlayDragHandler = new ScheduleDragHandler();
            PlayDropHandler = new ScheduleDropHandler();
            // These subscriptions last for the life of the object; the finalizer removes the same
            // handlers under the same message names.
            MessageCenter.Instance.Subscribe("DeviceStateChanged_AllCount", OnAllCountAction);
            MessageCenter.Instance.Subscribe("DeviceStateChanged_OnlineLoggedCount", OnOnlineLoggedCountAction);
            MessageCenter.Instance.Subscribe("DeviceStateChanged_OnlineNotLoggedCount", OnOnlineNotLoggedCountAction);
            MessageCenter.Instance.Subscribe("DeviceStateChanged_OfflineCount", OnOfflineAction);
            MessageCenter.Instance.Subscribe("TaskCenter_TaskStatusChanged", OnTaskCenter_TaskStatusChanged);
            MessageCenter.Instance.Subscribe("TaskCenter_TaskGroupProgressChanged", OnTaskCenter_TaskGroupProgressChanged);
            // 发布按钮是否可用
            MessageCenter.Instance.Subscribe("Schedule_PublishBtnIsEnableMessage", OnPublishBtnIsEnableAction);
            // 批量发布按钮是否可用
            MessageCenter.Instance.Subscribe("Schedule_BatchPublishBtnIsEnableMessage", OnBatchPublishBtnIsEnableAction);
            // The edit area gets AddNewSchedule(DateTime, DateTime) as its callback, so asking it
            // for a new entry opens the dialog here. The property view model gets ReplaceProgram
            // and the area's SelectedSchedule2PlaylistChanged, which links the two sub view
            // models.
            _scheduleEditAreaViewModel = new ScheduleEditAreaViewModel(AddNewSchedule);
            _scheduleEditPropertyViewModel = new ScheduleEditPropertyViewModel(ReplaceProgram, _scheduleEditAreaViewModel.SelectedSchedule2PlaylistChanged);
            _skipProgramPage = skipProgramPage;
        }

        /// <summary>
        /// 析构函数
        /// </summary>
        ~ScheduleEditViewModel()
        {
            // Each Unsubscribe passes the same message name and handler as its Subscribe in the
            // constructor.
            MessageCenter.Instance.Unsubscribe("DeviceStateChanged_AllCount", OnAllCountAction);
            MessageCenter.Instance.Unsubscribe("DeviceStateChanged_OnlineLoggedCount", OnOnlineLoggedCountAction);
            MessageCenter.Instance.Unsubscribe("DeviceStateChanged_OnlineNotLoggedCount", OnOnlineNotLoggedCountAction);
            MessageCenter.Instance.Unsubscribe("DeviceStateChanged_OfflineCount", OnOfflineAction);
            MessageCenter.Instance.Unsubscribe("TaskCenter_TaskStatusChanged", OnTaskCenter_TaskStatusChanged);
            MessageCenter.Instance.Unsubscribe("TaskCenter_TaskGroupProgressChanged", OnTaskCenter_TaskGroupProgressChanged);
            // 发布按钮是否可用
            MessageCenter.Instance.Unsubscribe("Schedule_PublishBtnIsEnableMessage", OnPublishBtnIsEnableAction);
            // 批量发布按钮是否可用
            MessageCenter.Instance.Unsubscribe("Schedule_BatchPublishBtnIsEnableMessage", OnBatchPublishBtnIsEnableAction);
        }

        #region MyRegion
        /// <summary>
        /// 已添加设备数量
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="message"></param>
        private void OnAllCountAction(object sender, MessageEventArgs message)
        {
            // Messages whose Data is not an int are ignored and leave the count unchanged; the
            // three handlers below follow the same rule.
            if (message.Data is int data)
            {
                AllCount = data;
            }
        }
        /// <summary>
        /// 已联网并已登录设备数量
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="message"></param>
        private void OnOnlineLoggedCountAction(object sender, MessageEventArgs message)
        {
            if (message.Data is int data)
            {
                OnlineLoggedCount = data;
            }
        }
        /// <summary>
        /// 已联网未登录设备数量
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="message"></param>
        private void OnOnlineNotLoggedCountAction(object sender, MessageEventArgs message)
        {
            if (message.Data is int data)
            {
                OnlineNotLoggedCount = data;
            }
        }
        /// <summary>
        /// 离线设备数量
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="message"></param>
        private void OnOfflineAction(object sender, MessageEventArgs message)
        {
            if (message.Data is int data)
            {
                OfflineCount = data;
            }
        }
        #endregion

        /// <summary>
        /// 选中播放的设备实体
        /// </summary>
        protected DeviceModel DeviceModel => _deviceModel;

        /// <summary>
        /// 选中播放的日期
        /// </summary>
        public ScheduleData ScheduleModel
        {
            get => _scheduleModel;
            set => SetProperty(ref _scheduleModel, value);
        }

        /// <summary>
        /// 弹窗登录返回
        /// </summary>
        public Action LoginAction { get; set; }

        /// <summary>
        /// 添加新的排期
        /// </summary>
        public void AddNewSchedule(DateTime satrtDateTime, DateTime endDateTime)
        {
            // With no program to schedule, a notice replaces the add dialog and confirming it runs
            // _skipProgramPage. If the dialog's DataContext is not a DialogBoxViewModel, nothing
            // is shown at all.
            if (PlayListDatas == null || PlayListDatas.Count == 0)
            {
                var window = new DialogWindow(true);
                var addModel = window.DataContext as DialogBoxViewModel;
                if (addModel != null)
                {
                    addModel.SetDialogType(DialogType.Notice, "");
                    addModel.Content = ResourceDictionaryManager.GetResource("AddSchedule_Tip1");
                    addModel.ContentTip = ResourceDictionaryManager.GetResource("AddSchedule_Tip2");
                    addModel.TipsVisibility = Visibility.Visible;
                    addModel.ConfirmCallback = _skipProgramPage;
                    window.ShowDialog();
                }
                return;
            }
            // ShowDialog blocks until the window is closed, either by the confirm action or by the
            // user.
            var addScheduleUC = new AddScheduleWindow();
            // 获取ViewModel
            var viewModelObj = addScheduleUC.DataContext;
            AddScheduleViewModel addScheduleViewModel = viewModelObj as AddScheduleViewModel;
            if (addScheduleViewModel != null)
            {
                addScheduleViewModel.InitDateTime(satrtDateTime, endDateTime);
                // Picking a program opens the selection window with the current choice preselected
                // by Uuid; res goes straight back to the dialog's own callback.
                addScheduleViewModel.SelectProgramAction = (res) =>
                {
                    SelectProgram(res, addScheduleViewModel.SelectedProgram?.Uuid);
                };
                // 确认回到
                addScheduleViewModel.ConfirmAction = () =>
                {
                    // Calls the overload that stores the entry, then closes the dialog. The window
                    // closes even when storing failed and an error was shown.
                    AddNewSchedule(addScheduleViewModel.SelectedProgram, addScheduleViewModel.RepeatModeInfo);
                    addScheduleUC.Close();
                };
            }
            addScheduleUC.ShowDialog();
        }

        /// <summary>
        /// 添加新的排期
        /// </summary>
        public void AddNewSchedule(PlayListData playListData, RepeatMode repeatMode)
        {
            // ScheduleModel is null until LoadParams runs, so adding is refused before a schedule
            // is loaded.
            if (playListData == null || ScheduleModel == null)
            {
                NLogHelper.LogInfo("AddNewSchedule playListData is null");
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Time_AddFail"), ResultType.Error);
                return;
            }
            // The new entry gets the next priority, one more than the highest existing one, or 0
            // for the first. For priorities 0, 3 and 1 the new one gets 4, so gaps are kept, not
            // filled.
            var relation = new Schedule2Playlist()
            {
                Uuid = Guid.NewGuid().ToString(),
                PlaylistUuid = playListData.Uuid,
                ScheduleUuid = ScheduleModel.Uuid,
                ConstraintName = playListData.Name,
                PlayListModel = playListData,
                ConstraintPriority = ScheduleModel.RelationList.Count > 0 ? ScheduleModel.RelationList.Select(x => x.ConstraintPriority).Max() + 1 : 0,
            };
            // 转换模式
            RepeatModeExpand.ConvertTo(repeatMode, relation);
            // 存储排期
            if (!NormalSingleton<Schedule2PlayListService>.Instance.AddScheduleRelation(relation))
            {
                // On a failed save the entry is neither added to ScheduleModel.RelationList nor
                // drawn, so the local list and the grid stay as they were.
                NLogHelper.LogInfo("新建排期保存数据库失败！");
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Time_AddFail"), ResultType.Error);
                return;
            }
            // 更新本地排期
            ScheduleModel.RelationList.Add(relation);
            // 绘制图块
            ScheduleEditArea.DrawScheduleToGridSingle(relation);
            // 提示成功
            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Time_AddSuccess"), ResultType.Success);
            // 选中新创建的时间
            relation.SetSelected(true);
        }

        /// <summary>
        /// 替换节目
        /// </summary>
        /// <param name="uuid"></param>
        /// <param name="replaceProgramResult"></param>
        public void ReplaceProgram(string uuid, Action<PlayListData> replaceProgramResult)
        {
            // Opens the selection window with the program identified by uuid preselected;
            // replaceProgramResult receives the program the user confirms.
            SelectProgram(replaceProgramResult, uuid);
        }

        /// <summary>
        /// 选择节目
        /// </summary>
        /// <param name="selectProgramResult"></param>
        public void SelectProgram(Action<PlayListData> selectProgramResult, string? uuid = null)
        {
            // The window's list is rebuilt from PlayListDatas on every call, so it follows the
            // current search filter.
            var selectProgramWindow = new SelectProgramWindow();
            var selectProgramViewModel = selectProgramWindow.DataContext as SelectProgramViewModel;
            if (selectProgramViewModel != null)
            {
                // An empty list is set first, so the window has a list even when PlayListDatas is
                // null.
                selectProgramViewModel.ProgramList = new System.Collections.ObjectModel.ObservableCollection<Core.Program.Model.Data.PlayListData>();
                if (PlayListDatas != null)
                {
                    // Ordering on !IsProgramCheckPass puts programs that passed the check (key
                    // false) before those that failed. OrderBy is stable, so the size grouping and
                    // date order from SortPlaylist are kept within each part.
                    List<PlayListData> targetPlaylistData = PlayListDatas.OrderBy(x => !x.IsProgramCheckPass).ToList();
                    // Sets IsVisibility on every listed program before the window shows them.
                    targetPlaylistData.ForEach(x => x.IsVisibility = true);
                    selectProgramViewModel.ProgramList = new System.Collections.ObjectModel.ObservableCollection<Core.Program.Model.Data.PlayListData>(targetPlaylistData);
                    // FirstOrDefault gives null when uuid is null or not in the list, and then no
                    // program is preselected.
                    selectProgramViewModel.SelectProgram(targetPlaylistData.FirstOrDefault((x) => x.Uuid == uuid));
                }
                // The result callback runs before the window closes. It is only wired when the
                // window's DataContext is a SelectProgramViewModel; otherwise the window shows
                // without it.
                selectProgramViewModel.ConfirmAction = (res) =>
                {
                    selectProgramResult(res);
                    selectProgramWindow.Close();
                };
            };
            selectProgramWindow.ShowDialog();
        }

        /// <summary>
        /// 绘制区视图模型
        /// </summary>
        public ScheduleEditAreaViewModel ScheduleEditArea
        {
            get => _scheduleEditAreaViewModel;
            set
            {
                _scheduleEditAreaViewModel = value;
                RaisePropertyChanged("ScheduleEditArea");
            }
        }

        /// <summary>
        /// 属性视图模型
        /// </summary>
        public ScheduleEditPropertyViewModel ScheduleEditProperty
        {
            get => _scheduleEditPropertyViewModel;
            set
            {
                _scheduleEditPropertyViewModel = value;
                RaisePropertyChanged("ScheduleEditProperty");
            }
        }

        /// <summary>
        /// 节目列表
        /// </summary>
        public List<PlayListData> PlayListDatas
        {
            get => _playListDatas;
            set
            {
                // The value is stored and announced first. The handlers then get their own
                // ObservableCollection copies, so later changes to the List do not reach them, and
                // a null value leaves the handlers' previous lists in place.
                SetProperty(ref _playListDatas, value);
                if (value == null || PlayDragHandler == null || PlayDropHandler == null)
                {
                    return;
                }
                PlayDragHandler.AllFileItems = new ObservableCollection<PlayListData>(value);
                PlayDropHandler.AllFileItems = new ObservableCollection<PlayListData>(value);
            }
        }

        /// <summary>
        /// 节目数据存储
        /// </summary>
        public List<PlayListData> AllPlayListDatas
        {
            get => _allPlayListDatas;
            set => SetProperty(ref _allPlayListDatas, value);
        }

        /// <summary>
        /// 无排期列表
        /// </summary>
        public bool UnExistProgramVisibility
        {
            get => _unExistProgramVisibility;
            set => SetProperty(ref _unExistProgramVisibility, value);
        }

        /// <summary>
        /// 节目列表无结果显示
        /// </summary>
        public bool UnFindProgramVisibility
        {
            get => _unFindProgramVisibility;
            set => SetProperty(ref _unFindProgramVisibility, value);
        }

        /// <summary>
        /// 搜索框
        /// </summary>
        public string SearchText
        {
            get => _searchText;
            set
            {
                // Every change to the text reruns the search at once.
                SetProperty(ref _searchText, value);
                SearchTextChanged(value);
            }
        }

        /// <summary>
        /// 拖拽处理
        /// </summary>
        public ScheduleDragHandler PlayDragHandler
        {
            get => _scheduleDragHandler;
            set
            {
                _scheduleDragHandler = value;
                RaisePropertyChanged("PlayDragHandler");
            }
        }

        /// <summary>
        /// 拖拽处理
        /// </summary>
        public ScheduleDropHandler PlayDropHandler
        {
            get => _scheduleDropHandler;
            set
            {
                _scheduleDropHandler = value;
                RaisePropertyChanged("PlayDropHandler");
            }
        }

        /// <summary>
        /// 搜寻节目
        /// </summary>
        /// <param name="searchText"></param>
        public void SearchTextChanged(string searchText)
        {
            // Before LoadPlaylist runs there is nothing to search, and the "not found" flag is
            // left as it is.
            if (AllPlayListDatas == null)
            {
                return;
            }
            // Empty text restores all programs, sorted again against the last loaded device.
            if (string.IsNullOrEmpty(searchText))
            {
                PlayListDatas = SortPlaylist(AllPlayListDatas, _deviceModel);
            }
            else
            {
                List<PlayListData> playlistDatas = new List<PlayListData>();
                foreach (PlayListData playlistData in AllPlayListDatas)
                {
                    // Case-insensitive substring match on the name under the current culture; for
                    // example "lob" matches "Lobby".
                    if (playlistData.Name.Contains(searchText, StringComparison.CurrentCultureIgnoreCase))
                    {
                        playlistDatas.Add(playlistData);
                    }
                }
                PlayListDatas = SortPlaylist(playlistDatas, _deviceModel);
            }
            // SortPlaylist returns null for an empty list, so both checks are needed.
            UnFindProgramVisibility = PlayListDatas == null || PlayListDatas.Count == 0;
        }

        /// <summary>
        /// 子类重写选项变更处理方法
        /// </summary>
        /// <param name="model"></param>
        protected override void OnTreeItemSelectChanged(TreeItemModel? model)
        {
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        public void LoadParams(ScheduleData data)
        {
            // The schedule is set before the sub view models load it. The publish banner is then
            // rebuilt from the task list, so switching schedules shows the state of the new one.
            ScheduleModel = data;
            ScheduleEditArea.LoadParams(data);
            ScheduleEditProperty.LoadParams(data);
            UpdateTaskRunningVisibility();
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        public void LoadScheduleName(string uuid, string name)
        {
            // Renames the loaded schedule only when uuid matches it; other renames are ignored.
            if (ScheduleModel != null)
            {
                if (ScheduleModel.Uuid == uuid)
                {
                    ScheduleModel.Name = name;
                }
            }
        }


        /// <summary>
        /// 加载数据
        /// </summary>
        public void LoadPlaylist(DeviceModel deviceModel)
        {
            // The device is kept so that later searches sort against it too.
            _deviceModel = deviceModel;
            // Only programs of the Common type are loaded.
            AllPlayListDatas = NormalSingleton<BLL.Program.PlayListService>.Instance.GetPlayListDatasByProgramType(ProgramType.Common);
            // Checks run before sorting, so SelectProgram can later order by IsProgramCheckPass.
            ProgramCheckAll(AllPlayListDatas);
            PlayListDatas = SortPlaylist(AllPlayListDatas, deviceModel);
            // SortPlaylist returns null when no program exists, so the "no programs" hint covers
            // both the null and the empty case, as the "not found" hint does.
            UnExistProgramVisibility = PlayListDatas == null || PlayListDatas.Count == 0;
            // A fresh load has no search applied, so the "not found" hint is cleared.
            UnFindProgramVisibility = false;
        }

        /// <summary>
        /// Writes the check result into each program's IsProgramCheckPass; a null list is ignored.
        /// </summary>
        public void ProgramCheckAll(List<PlayListData>? playListDatas)
        {
            if (playListDatas == null)
            {
                return;
            }
            foreach (var playListData in playListDatas)
            {
                playListData.IsProgramCheckPass = Core.Program.ProgramCheck.ProgramCheckManager.GetInstance().ProgramCheckTask_ScheduleProgram(playListData);
            }
        }

        /// <summary>
        /// Returns the programs whose size matches the device first, then the rest, each group with
        /// the latest DesktopUpdatetime first, and overwrites GroupType on each item. A null or
        /// empty input gives null, never an empty list.
        /// </summary>
        public List<PlayListData>? SortPlaylist(List<PlayListData>? playListDatas, DeviceModel deviceModel)
        {
            if (playListDatas == null)
            {
                return null;
            }
            List<PlayListData> inPlayListData = new List<PlayListData>();
            List<PlayListData> outPlayListData = new List<PlayListData>();
            // Either group can hold at most the input count, so with this capacity adding never
            // has to grow the lists.
            inPlayListData.Capacity = playListDatas.Count;
            outPlayListData.Capacity = playListDatas.Count;
            foreach (PlayListData playListData in playListDatas)
            {
                // A program counts as fitting only when its width and height, truncated to int,
                // both equal the device's. With a null device every program falls into the Other
                // group. For example, 1920.0x1080.0 on a 1920x1080 device goes to Current, and
                // 1080x1920 goes to Other.
                if (deviceModel != null && (int)playListData.Width == deviceModel.Width && (int)playListData.Height == deviceModel.Height)
                {
                    playListData.GroupType = Core.Program.Models.Enums.ProgramGroupEnum.Current;
                    inPlayListData.Add(playListData);
                }
                else
                {
                    playListData.GroupType = Core.Program.Models.Enums.ProgramGroupEnum.Other;
                    outPlayListData.Add(playListData);
                }
            }

            // Comparing b to a gives descending order, so a later DesktopUpdatetime sorts first.
            // List.Sort is not stable, so items with equal times may come in any order.
            inPlayListData.Sort((a, b) => b.DesktopUpdatetime.CompareTo(a.DesktopUpdatetime));
            outPlayListData.Sort((a, b) => b.DesktopUpdatetime.CompareTo(a.DesktopUpdatetime));

            List<PlayListData>? result = new List<PlayListData>(inPlayListData.Count + outPlayListData.Count);
            result.AddRange(inPlayListData);
            result.AddRange(outPlayListData);

            // An empty result becomes null, which the callers treat as "no programs".
            if (result.Count <= 0)
            {
                return null;
            }
            return result;
        }

        #region 属性Enable相关
        /// <summary>
        /// While a publish runs, the property panel, the edit area and both publish buttons are
        /// disabled. When it ends all four are enabled again, which overrides any earlier
        /// Schedule_*BtnIsEnableMessage value.
        /// </summary>
        private void UpdateIsEnable()
        {
            IsPropertyEnable = !IsShowTaskRunning;
            IsAreaEnable = !IsShowTaskRunning;
            IsPublishButtonEnabled = !IsShowTaskRunning;
            IsBatchPublishButtonEnabled = !IsShowTaskRunning;
        }

        private bool _isPropertyEnable = true;

        public bool IsPropertyEnable
        {
            get => _isPropertyEnable;
            set => SetProperty(ref _isPropertyEnable, value);
        }

        private bool _isAreaEnable = true;

        public bool IsAreaEnable
        {
            get => _isAreaEnable;
            set => SetProperty(ref _isAreaEnable, value);
        }

        public bool IsShowTaskRunning
        {
            get => _isShowTaskRunning;
            set
            {
                SetProperty(ref _isShowTaskRunning, value);
                // The enable flags are reapplied on every write, even when the value does not
                // change.
                UpdateIsEnable();
            }
        }

        /// <summary>
        /// 发布进度
        /// </summary>
        public int PublishProgress
        {
            get => _publishProgress;
            set => SetProperty(ref _publishProgress, value);
        }

        /// <summary>
        /// 已完成任务数
        /// </summary>
        public int CompletedCount
        {
            get => _completedCount;
            set => SetProperty(ref _completedCount, value);
        }

        /// <summary>
        /// 任务总数
        /// </summary>
        public int TaskCount
        {
            get => _taskCount;
            set => SetProperty(ref _taskCount, value);
        }

        /// <summary>
        /// 任务进度文本
        /// </summary>
        public string TaskProgressText
        {
            get
            {
                // For 2 of 5 tasks this gives "(2/5)". Without a task count it is empty, and
                // PublishRunningText then drops the placeholder.
                if (_taskCount > 0)
                {
                    return $"({_completedCount}/{_taskCount})";
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 发布中文本
        /// </summary>
        public string PublishRunningText
        {
            get
            {
                // A {0} in the resource is replaced by the progress text, or removed when there is
                // none.
                var resourceString = ResourceDictionaryManager.GetResource("TaskCenter_PublishRunning_Static");
                if (!string.IsNullOrEmpty(TaskProgressText))
                {
                    return string.Format(resourceString, TaskProgressText);
                }
                else
                {
                    return resourceString.Replace("{0}", string.Empty);
                }
            }
        }

        /// <summary>
        /// 是否显示任务成功
        /// </summary>
        public bool IsShowTaskSuccess
        {
            get => _isShowTaskSuccess;
            set => SetProperty(ref _isShowTaskSuccess, value);
        }

        /// <summary>
        /// 是否显示任务失败
        /// </summary>
        public bool IsShowTaskError
        {
            get => _isShowTaskError;
            set => SetProperty(ref _isShowTaskError, value);
        }

        /// <summary>
        /// 发布中任务中心点击命令
        /// </summary>
        public ICommand PublishingTaskCenterClickCommand
        {
            get
            {
                // A new command is built on every get, and it can always execute.
                return new DelegateCommand<object>(OnPublishingTaskCenterClick, arg => true);
            }
        }

        /// <summary>
        /// 发布中任务中心点击事件
        /// </summary>
        public void OnPublishingTaskCenterClick(object obj)
        {
            // Asks the task center to open on its unfinished tab.
            MessageCenter.Instance.Publish(this, new MessageEventArgs("TaskCenterShowMessage", TableItemIndex.Unfinished));
        }

        /// <summary>
        /// 发布错误任务中心点击命令
        /// </summary>
        public ICommand PublishErrorTaskCenterClickCommand
        {
            get
            {
                return new DelegateCommand<object>(OnPublishErrorTaskCenterClick, arg => true);
            }
        }

        /// <summary>
        /// 发布错误任务中心点击事件
        /// </summary>
        public void OnPublishErrorTaskCenterClick(object obj)
        {
            // The error banner is dismissed before the task center opens on its abnormal tab.
            IsShowTaskError = false;
            MessageCenter.Instance.Publish(this, new MessageEventArgs("TaskCenterShowMessage", TableItemIndex.Abnormal));
        }

        /// <summary>
        /// 任务组总进度变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="message"></param>
        private void OnTaskCenter_TaskGroupProgressChanged(object? sender, MessageEventArgs message)
        {
            if (message.Data is TaskGroupProgressInfo info)
            {
                // Progress is matched to the schedule by name, not by Uuid, so only tasks named
                // after the open schedule update it.
                if (ScheduleModel?.Name == info.TaskName)
                {
                    PublishProgress = info.TotalProgress;
                    TaskCount = info.TaskCount;
                    // At 100% every task counts as complete, even if the message's CompletedCount
                    // is lower; for TotalProgress 100 and TaskCount 4 the text reads "(4/4)".
                    if (info.TotalProgress >= 100)
                    {
                        CompletedCount = info.TaskCount;
                    }
                    else
                    {
                        CompletedCount = info.CompletedCount;
                    }
                    // These two are computed properties, so they are raised by hand after their
                    // inputs change.
                    RaisePropertyChanged("TaskProgressText");
                    RaisePropertyChanged("PublishRunningText");
                    NLogHelper.LogInfo($"任务组总进度更新：{info.TaskName}，总进度：{info.TotalProgress}%，任务数：{info.TaskCount}，已完成：{CompletedCount}");
                }
            }
        }

        /// <summary>
        /// 任务状态变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="message"></param>
        private void OnTaskCenter_TaskStatusChanged(object sender, MessageEventArgs message)
        {
            if (message.Data is TaskMetadata taskMetadata)
            {
                // Status changes of other schedules, matched by name, are ignored.
                if (ScheduleModel == null || ScheduleModel.Name != taskMetadata.TaskName)
                {
                    return;
                }
                var TaskStatus_Failure = false;
                if (taskMetadata.TaskStatus == CustomTaskStatus.TaskStatus_Failure)
                {
                    TaskStatus_Failure = true;
                }
                // The banner is rebuilt from the full task list, not from this message alone: any
                // task of this schedule that is neither failed nor ended keeps it in the running
                // state.
                ObservableCollection<TaskMetadata> _taskList = PublichTaskManager.GetInstance().GetAllTasks();
                // 使用Any方法来检查是否有正在发布的任务
                IsShowTaskRunning = _taskList.Any(t => t.TaskName == ScheduleModel.Name &&
                                                     t.TaskStatus != CustomTaskStatus.TaskStatus_Failure &&
                                                     t.TaskStatus != CustomTaskStatus.TaskStatus_End);
                if (IsShowTaskRunning)
                {
                    // While any task still runs, earlier error and success banners are hidden.
                    IsShowTaskError = false;
                    IsShowTaskSuccess = false;
                }
                else
                {
                    // The error is shown when the task in this message or any task of its group
                    // (same schedule name and publish batch) failed; success only when none did.
                    if (TaskStatus_Failure || _taskList.Any(t => t.TaskName == ScheduleModel.Name &&
                                                                 t.BatchId == taskMetadata.BatchId &&
                                                                 t.TaskStatus == CustomTaskStatus.TaskStatus_Failure))
                    {
                        // Clearing IsShowTaskRunning again also reapplies the enable flags through
                        // its setter.
                        IsShowTaskError = true;
                        IsShowTaskRunning = false;
                        IsShowTaskSuccess = false;
                    }
                    else
                    {
                        // Success starts the countdown that hides this banner after a few ticks.
                        IsShowTaskSuccess = true;
                        IsShowTaskRunning = false;
                        IsShowTaskError = false;
                        StartCountdown();
                    }
                }
            }
        }

        /// <summary>
        /// 更新任务运行状态
        /// </summary>
        private void UpdateTaskRunningVisibility()
        {
            // Only the running state comes from the task list here; error and success banners
            // always start hidden for the newly loaded schedule.
            ObservableCollection<TaskMetadata> _taskList = PublichTaskManager.GetInstance().GetAllTasks();
            IsShowTaskRunning = _taskList.Any(t => t.TaskName == ScheduleModel?.Name &&
                                                      t.TaskStatus != CustomTaskStatus.TaskStatus_Failure &&
                                                         t.TaskStatus != CustomTaskStatus.TaskStatus_End);
            IsShowTaskError = false;
            IsShowTaskSuccess = false;
        }
        #endregion

        #region 倒计时

        /// <summary>
        /// Value shown in the success banner; StartCountdown sets it to 5 and each tick lowers it
        /// by one.
        /// </summary>
        public int Countdown
        {
            get => _countdown;
            set => SetProperty(ref _countdown, value);
        }

        /// <summary>
        /// Text before and after the number, split from the localized success string so the view
        /// can show the live count between them.
        /// </summary>
        public string BeforeCountdown
        {
            get => _beforeCountdown;
            set => SetProperty(ref _beforeCountdown, value);
        }

        public string AfterCountdown
        {
            get => _afterCountdown;
            set => SetProperty(ref _afterCountdown, value);
        }

        private void StartCountdown()
        {
            // Stopping an earlier timer first means a new success restarts the count at 5 instead
            // of running two timers.
            StopAndDisposeTimer();
            Countdown = 5;

            NLogHelper.LogDebug(LogModuleType.ProgramPublish, "计时器：开始启动倒计时流程");

            // The timer belongs to the dispatcher of the thread calling this method, so its ticks
            // run on that thread.
            _timer = new DispatcherTimer(DispatcherPriority.Render, Dispatcher.CurrentDispatcher);
            _timer.Interval = TimeSpan.FromSeconds(1);
            _timer.Tick += Timer_Tick;
            // 获取翻译前缀和后缀
            string localizedString = GetLocalizedCountdownString();
            // 使用正则表达式提取数字前后的文本
            CountdownResult result = ExtractNumberAndSurroundingStrings(localizedString);
            // The text is set before the first tick, so the banner shows at once.
            BeforeCountdown = result.BeforeNumber;
            AfterCountdown = result.AfterNumber;

            NLogHelper.LogDebug(LogModuleType.ProgramPublish, $"计时器：提取倒计时字符串结果 - 数字前: '{result.BeforeNumber}', 数字后: '{result.AfterNumber}'");
            _timer.Start();

            NLogHelper.LogDebug(LogModuleType.ProgramPublish, $"计时器：已成功启动，开始倒计时，初始值：{Countdown}");
        }

        /// <summary>  
        /// 获取本地化的倒计时翻译  
        /// </summary>  
        /// <returns>本地化的倒计时字符串</returns>  
        private string GetLocalizedCountdownString()
        {
            return ResourceDictionaryManager.GetResource("TaskCenter_PublishSuccess_Static");
        }

        /// <summary>
        /// Holds the text around the {0} placeholder of the success string.
        /// </summary>
        public class CountdownResult
        {
            public int Number { get; set; }

            public string BeforeNumber { get; set; }

            public string AfterNumber { get; set; }
        }

        /// <summary>  
        /// 使用正则表达式从本地化的翻译中提取数字占位符前后的具体字符串  
        /// </summary>  
        /// <returns>包含数字前后文本的结果</returns>  
        private CountdownResult ExtractNumberAndSurroundingStrings(string input)
        {
            // 初始化默认结果
            CountdownResult result = new CountdownResult();
            // 匹配0前后的字符串
            string pattern = @"^(.*?)\{0\}(.*)$";
            // The lazy first group takes the text up to the first {0}, and the second group takes
            // the rest. For "Done, closing in {0}s" this gives "Done, closing in " and "s".
            // Without {0}, or with a line break, which "." does not match, there is no match and
            // both parts stay null. Matching longer than one second throws
            // RegexMatchTimeoutException.
            var match = Regex.Match(input, pattern, RegexOptions.None, TimeSpan.FromSeconds(1));
            if (match.Success)
            {
                // A successful match always has three groups, the whole match plus two captures,
                // so both checks pass.
                if (match.Groups.Count >= 2)
                {
                    result.BeforeNumber = match.Groups[1].Value; // 数字前的文本
                }
                if (match.Groups.Count >= 3)
                {
                    result.AfterNumber = match.Groups[2].Value; // 数字后的文本
                }
            }
            return result;
        }

        private void StopAndDisposeTimer()
        {
            if (_timer != null)
            {
                NLogHelper.LogDebug(LogModuleType.ProgramPublish, $"计时器：StopAndDisposeTimer 被调用，当前倒计时值: {Countdown}");
                _timer.Stop();
                _timer.Tick -= Timer_Tick;
                // A null field tells Timer_Tick and the next StartCountdown that no timer is
                // running.
                _timer = null;
                NLogHelper.LogDebug(LogModuleType.ProgramPublish, "计时器：已释放定时器资源，设置为 null");
            }
            else
            {
                NLogHelper.LogDebug(LogModuleType.ProgramPublish, "计时器：StopAndDisposeTimer 被调用，但定时器为 null，无需处理");
            }
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // 记录Tick事件开始时间
            var tickStartTime = DateTime.Now;
            NLogHelper.LogDebug(LogModuleType.ProgramPublish, $"计时器：Tick 事件触发，当前倒计时值: {Countdown}，时间戳: {tickStartTime:HH:mm:ss.ffff}");

            // A tick that was already queued when the timer stopped is dropped here.
            if (_timer == null || !_timer.IsEnabled)
            {
                return;
            }
            // 提前获取本地化字符串和分解结果
            string localizedString = GetLocalizedCountdownString();
            // The text is read again on every tick, so a language change during the countdown
            // shows on the next tick.
            var result = ExtractNumberAndSurroundingStrings(localizedString);

            // Starting from 5, the ticks lower the count to 4, 3, 2, 1 and 0. The sixth tick finds
            // 0 and hides the banner, about six seconds after the start.
            if (Countdown > 0)
            {
                Countdown--;
                BeforeCountdown = result.BeforeNumber;
                AfterCountdown = result.AfterNumber;

                var tickEndTime = DateTime.Now;
                var duration = (tickEndTime - tickStartTime).TotalMilliseconds;
                NLogHelper.LogDebug(LogModuleType.ProgramPublish, $"计时器：倒计时减 1，当前值: {Countdown}，更新显示 - BeforeCountdown: '{BeforeCountdown}', AfterCountdown: '{AfterCountdown}'，Tick执行耗时: {duration:F2}ms");
                return;
            }
            {
                var tickEndTime = DateTime.Now;
                var duration = (tickEndTime - tickStartTime).TotalMilliseconds;
                NLogHelper.LogDebug(LogModuleType.ProgramPublish, $"计时器：倒计时已归零，准备停止定时器并恢复工具栏显示，Tick执行耗时: {duration:F2}ms");

                // The timer is stopped before the banner is hidden, so no further tick runs.
                StopAndDisposeTimer();
                IsShowTaskSuccess = false;

                NLogHelper.LogDebug(LogModuleType.ProgramPublish, "计时器：已恢复工具栏显示，倒计时流程完成");
            }
        }

        #endregion

        /// <summary>
        /// 发布是否可用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="message"></param>
        private void OnPublishBtnIsEnableAction(object sender, MessageEventArgs message)
        {
            // Non-bool data is ignored. A later change of IsShowTaskRunning overwrites this value
            // through UpdateIsEnable, and the batch handler below works the same way.
            if (message.Data is bool data)
            {
                IsPublishButtonEnabled = data;
            }
        }

        /// <summary>
        /// 批量发布是否可用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="message"></param>
        private void OnBatchPublishBtnIsEnableAction(object sender, MessageEventArgs message)
        {
            if (message.Data is bool data)
            {
                IsBatchPublishButtonEnabled = data;
            }
        }

        public bool IsPublishButtonEnabled
        {
            get => _isPublishButtonEnabled;
            set => SetProperty(ref _isPublishButtonEnabled, value);
        }

        public bool IsBatchPublishButtonEnabled
        {
            get => _isBatchPublishButtonEnabled;
            set => SetProperty(ref _isBatchPublishButtonEnabled, value);
        }

        #region 按钮命令

        public ICommand SaveCommand
        {
            get
            {
                // OnSave itself stores nothing; it records a tracking event and shows the save
                // message.
                return new DelegateCommand<object>(OnSave, arg => true);
            }
        }

        private void OnSave(object obj)
        {
            string terminalType = OperationTypeConverter.ToTerminalTypeString(TerminalType.Tplayer);
            // The tracking properties come from a lambda handed to the tracking manager; a missing
            // device or schedule becomes an empty string.
            TrackingPointManager.Instance.TryTrackSuperProgram(
                SuperProgramOperationType.GenerateSchedule,
                () => TrackingPointBuilder.BuildGenerateScheduleProperties(terminalType, DeviceModel?.Sn ?? "", ScheduleModel?.Name ?? "", true)
            );
            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Schedule_SaveSuccess"), ResultType.Success);
        }

        public ICommand PublishCommand
        {
            get
            {
                if (_publishCommand == null)
                {
                    // Created on the first get and reused; no can-execute check is passed.
                    _publishCommand = new DelegateCommand<object>(OnPublishCommand);
                }
                return _publishCommand;
            }
        }

        public ICommand BatchPublishCommand
        {
            get
            {
                if (_batchPublishCommand == null)
                {
                    _batchPublishCommand = new DelegateCommand<object>(OnBatchPublishCommand);
                }
                return _batchPublishCommand;
            }
        }

        private void OnPublishCommand(object obj)
        {
            // Publishing needs a device item selected in the tree and a loaded schedule; otherwise
            // the command does nothing.
            if (SelectedTreeItemModel == null) return;
            var deviceModel = (SelectedTreeItemModel as TreeDeviceItemModel)?.DeviceModel;
            if (deviceModel == null) return;
            if (ScheduleModel == null) return;
            // Both tests read the device taken from the tree selection, the one that is published
            // to. When the user cannot publish yet, LoginAction is invoked to show the login popup
            // and nothing is published.
            if (deviceModel.Status == DeviceStatus.OnlineNotLogged || deviceModel.Status == DeviceStatus.Offline)
            {
                // Logs whether a login callback is set before trying to invoke it.
                NLogHelper.LogInfo($"LoginAction == null?{LoginAction == null}");
                LoginAction?.Invoke();
                return;
            }
            // 生成uuid
            var uuid = Guid.NewGuid().ToString();
            // Every publish gets a newly generated uuid.
            Core.Program.Publish.Publish.StartPublish(deviceModel, ScheduleModel, uuid);
        }

        private void OnBatchPublishCommand(object obj)
        {
            if (SelectedTreeItemModel == null) return;
            var deviceModel = (SelectedTreeItemModel as TreeDeviceItemModel)?.DeviceModel;
            if (deviceModel == null || ScheduleModel == null) return;
            // The batch window is owned by the main window and shown modally; both the device and
            // the schedule must be present.
            var batchPublishWindow = new Brireria.UI.Program.View.BatchPublishWindow(deviceModel, ScheduleModel)
            {
                Owner = Application.Current.MainWindow
            };
            // Closed fires however the window is closed, so PopupPublishAction runs whether the
            // batch publish was confirmed or cancelled.
            batchPublishWindow.Closed += BatchPublishWindow_Close;
            batchPublishWindow.ShowDialog();
        }

        /// <summary>
        /// Set by the owner of this view model; when it is null, closing the batch window has no
        /// follow-up.
        /// </summary>
        public Action PopupPublishAction { get; set; }

        private void BatchPublishWindow_Close(object sender, EventArgs e)
        {
            PopupPublishAction?.Invoke();
        }


        #endregion
    }
}
