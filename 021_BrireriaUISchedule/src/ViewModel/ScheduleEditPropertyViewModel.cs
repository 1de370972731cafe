/*
 * A view model that edits the playlist relations of one schedule and keeps its property panel in
 * step with the chosen relation. It subscribes to "ScheduleCheckMessage" to highlight relations
 * with check errors. It also registers OnScheduleCheckDeleteAction with ProgramCheckManager, so a
 * chosen fix removes a relation, page, widget container or widget from stored data and then runs
 * the check again. SelectedSchedule2Playlist is the hub of shared state: setting it rebuilds
 * RepeatModeInfo, toggles IsShowScheduleRelationNone and PropertyExpanderVisibility, notifies the
 * owner and updates the entries' selected flags. The device must be chosen in the tree before
 * ScheduleModel is assigned, because the schedule's change callbacks are only wired while
 * DeviceModel is non-null.
 */
using Base.MessageCenter;
using BLL.Program;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models;
using Brireria.Bll.Model.Device;
using Brireria.Bll.Schedule;
using brireria.Core.Device.Model.Device;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.ProgramCheck;
using Brireria.Core.Program.ProgramCheck.Models;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Schedule.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Brireria.UI.Schedule.ViewModel
{
    /// <summary>
    /// Holds three pieces of state: the schedule being edited, the relation currently chosen in it,
    /// and the device chosen in the tree. The two constructor callbacks hand replace and selection
    /// work back to the owner.
    /// </summary>
    public class ScheduleEditPropertyViewModel : Brireria.UI.Common.ViewModel.UiDeviceSelectedViewModel
    {
        /// <summary>
        /// Called with the playlist uuid of the relation to replace and with ReplaceProgramResult,
        /// which receives the playlist that was picked.
        /// </summary>
        private readonly Action<string, Action<PlayListData>> _replaceProgramAction;

        /// <summary>
        /// Invoked with the new value every time SelectedSchedule2Playlist is set, including when
        /// it is set to null.
        /// </summary>
        private readonly Action<Schedule2Playlist> _selectedSchedule2PlaylistChangeAction;

        /// <summary>
        /// Until LoadParams assigns a schedule, the message handler returns early because
        /// ScheduleModel is still null.
        /// </summary>
        public ScheduleEditPropertyViewModel(Action<string, Action<PlayListData>> replaceProgramAction, Action<Schedule2Playlist> selectedSchedule2PlaylistChangeAction) : base(true)
        {
            //设置已发布排期信息
            MessageCenter.Instance.Subscribe("ScheduleCheckMessage", OnScheduleCheckMessageAction, false,
                                             System.Windows.Threading.DispatcherPriority.DataBind);

            ProgramCheckManager.GetInstance().SetScheduleCheckAction(OnScheduleCheckDeleteAction);

            _replaceProgramAction = replaceProgramAction;
            _selectedSchedule2PlaylistChangeAction = selectedSchedule2PlaylistChangeAction;
        }

        /// <summary>
        /// Unsubscription happens only here in the finalizer, so it depends on when the garbage
        /// collector runs rather than on an explicit teardown call.
        /// </summary>
        ~ScheduleEditPropertyViewModel()
        {
            MessageCenter.Instance.Unsubscribe("ScheduleCheckMessage", OnScheduleCheckMessageAction);
        }

        /// <summary>
        /// 收到设备已发布排期检测消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="message"></param>
        private void OnScheduleCheckMessageAction(object sender, MessageEventArgs message)
        {
            // Any payload that is not the expected error collection is ignored.
            if (message.Data is not ObservableCollection<ScheduleErrorData> schErrDataList)
            {
                return;
            }

            // Errors cannot be mapped to entries without a loaded schedule.
            if (ScheduleModel == null)
            {
                return;
            }

            //清空之前的检测结果
            foreach (var schedule2Playlist in ScheduleModel.RelationList)
            {
                // Every entry is reset on each message, so each check result replaces the previous
                // one instead of adding to it, and an entry that has been fixed loses its
                // highlight.
                schedule2Playlist.IsDeleted = false;
                schedule2Playlist.IsCheckError = false;
                schedule2Playlist.CheckErrorTip = null;
            }

            //设置新的检测结果
            foreach (var schErrData in schErrDataList)
            {
                // Errors are nested three levels deep: per schedule, then per page, then per
                // individual error.
                foreach (var pageErrData in schErrData.PageErrors)
                {
                    // Only these four error types mark entries; any other type leaves the entry
                    // unflagged.
                    foreach (var errorInfo in pageErrData.Errors.Where(x => x.PublishErrorType == PublishErrorType.ScheduleProgramNotExist ||
                                                                            x.PublishErrorType == PublishErrorType.PageExistEmpty ||
                                                                            x.PublishErrorType == PublishErrorType.WidgetExistEmpty ||
                                                                            x.PublishErrorType == PublishErrorType.MediaNotExist))
                    {
                        // Matching uses PlaylistUuid, so every relation that points at the same
                        // playlist is flagged by one error.
                        var schedule2PlaylistList = ScheduleModel.RelationList.Where(x => x.PlaylistUuid == errorInfo.PageErrorData.PlayListUuid);
                        foreach (var schedule2Playlist in schedule2PlaylistList)
                        {
                            schedule2Playlist.IsCheckError = true;

                            //节目不存在，高亮标识并可删除
                            string checkErrorTip = string.Empty;
                            // Only a missing program sets IsDeleted, which marks the entry as
                            // removable; the other types only highlight it.
                            if (errorInfo.PublishErrorType == PublishErrorType.ScheduleProgramNotExist)
                            {
                                schedule2Playlist.IsDeleted = true;
                                checkErrorTip = "PublishCheck_ScheduleCheck_HoverTip_ProgramNotExist";
                            }
                            else if (errorInfo.PublishErrorType == PublishErrorType.PageExistEmpty)
                            {
                                checkErrorTip = "PublishCheck_ScheduleCheck_HoverTip_PageEmpty";
                            }
                            else if (errorInfo.PublishErrorType == PublishErrorType.WidgetExistEmpty)
                            {
                                checkErrorTip = "PublishCheck_ScheduleCheck_HoverTip_WidgetEmpty";
                            }
                            else if (errorInfo.PublishErrorType == PublishErrorType.MediaNotExist)
                            {
                                checkErrorTip = "PublishCheck_ScheduleCheck_HoverTip_MediaNotExist";
                            }

                            // The first tip wins, because all tips were reset to null above. For
                            // example, if PageExistEmpty is reported before MediaNotExist for the
                            // same playlist, the PageEmpty key is kept. A later
                            // ScheduleProgramNotExist can still set IsDeleted, even though its tip
                            // is not shown.
                            if (schedule2Playlist.CheckErrorTip == null)
                            {
                                schedule2Playlist.CheckErrorTip = checkErrorTip;
                            }
                        }
                    }
                }
            }
        }

        private bool _isShowScheduleRelationNone;

        /// <summary>
        /// True while no relation is selected; it is set from the selection setter and from
        /// LoadParams when no schedule is given.
        /// </summary>
        public bool IsShowScheduleRelationNone
        {
            get { return _isShowScheduleRelationNone; }
            set { SetProperty(ref _isShowScheduleRelationNone, value); }
        }

        private ScheduleData _scheduleModel;

        public ScheduleData ScheduleModel
        {
            get { return _scheduleModel; }
            set
            {
                // The two callbacks are attached only if a device is already known at this moment.
                // If the device is chosen afterwards, this schedule keeps no callbacks until it is
                // assigned again.
                SetProperty(ref _scheduleModel, value);
                if (_scheduleModel != null && DeviceModel != null)
                {
                    // The lambda reads the _scheduleModel field when it runs, so the check uses
                    // whichever schedule is current then, not necessarily the one the lambda was
                    // attached to.
                    _scheduleModel.RelationChangeAction = (schedule) =>
                    {
                        //排期改变后，检测是否有排期异常问题，并解决
                        ProgramCheckManager.GetInstance().ProgramCheck(_scheduleModel, DeviceModel);

                        if (SelectedSchedule2Playlist == null)
                        {
                            SelectedSchedule2Playlist = ScheduleModel?.RelationList.FirstOrDefault();
                        }
                    };
                    // A newly added relation gets its callbacks wired and then becomes the
                    // selection.
                    _scheduleModel.BindSchedule2PlaylistActions = (relation) =>
                    {
                        BindSchedule2PlaylistActions(relation);
                        SelectedSchedule2Playlist = relation;
                    };
                }
            }
        }

        /// <summary>
        /// Backed by _deviceModel, which only OnTreeItemSelectChanged assigns.
        /// </summary>
        protected DeviceModel DeviceModel
        {
            get { return _deviceModel; }
        }

        /// <summary>
        /// The first relation is selected before the entries are wired. For an empty list,
        /// FirstOrDefault gives null, and the selection setter then sets IsShowScheduleRelationNone
        /// to true.
        /// </summary>
        public void LoadParams(ScheduleData data)
        {
            ScheduleModel = data;

            if (ScheduleModel != null)
            {
                SelectedSchedule2Playlist = ScheduleModel.RelationList.FirstOrDefault();
                // ToList produces a List so ForEach can be used, and it iterates a snapshot of the
                // entries taken at this moment.
                ScheduleModel.RelationList.ToList().ForEach(r =>
                {
                    BindSchedule2PlaylistActions(r);
                    // ConstraintName is overwritten only when the playlist has a non-blank name;
                    // otherwise it is left as it was.
                    if (r.PlayListModel != null && !string.IsNullOrWhiteSpace(r.PlayListModel.Name))
                    {
                        r.ConstraintName = r.PlayListModel.Name;
                    }
                });
            }
            else
            {
                //当Schedule没有关联列表时，属性框显示整个排期属性
                IsShowScheduleRelationNone = true;
            }
        }

        /// <summary>
        /// Attaches the per-entry callbacks that route area and selection changes from an entry
        /// back into this view model.
        /// </summary>
        private void BindSchedule2PlaylistActions(Schedule2Playlist sp)
        {
            // The selection setter already builds a RepeatMode; the one built here afterwards
            // replaces it as RepeatModeInfo.
            sp.AreaChangeAction = (a) =>
            {
                SelectedSchedule2Playlist = a;

                RepeatMode repeatMode = new RepeatMode();
                RepeatModeExpand.Init(repeatMode, a);
                RepeatModeInfo = repeatMode;

                // Edits are written back to whichever relation is selected when the callback
                // fires, which is not necessarily the entry a.
                repeatMode.CallbackAction = (repeatMode) =>
                {
                    if (SelectedSchedule2Playlist != null)
                    {
                        RepeatModeExpand.ConvertTo(repeatMode, SelectedSchedule2Playlist);
                    }
                };
            };
            // Only selection reacts here; deselecting an entry does not clear
            // SelectedSchedule2Playlist.
            sp.SelectChangedAction = (e) =>
            {
                if (e.IsSelected)
                {
                    SelectedSchedule2Playlist = e;
                }
            };

            if (sp.PlayListModel != null && !string.IsNullOrWhiteSpace(sp.PlayListModel.Name))
            {
                sp.ConstraintName = sp.PlayListModel.Name;
            }
        }

        private Schedule2Playlist _selectedSchedule2Playlist;

        public Schedule2Playlist SelectedSchedule2Playlist
        {
            get { return _selectedSchedule2Playlist; }
            set
            {
                // Every line after SetProperty runs on each assignment, even if the value is
                // unchanged, so the RepeatMode rebuild, the owner callback and the flag reset all
                // happen again.
                SetProperty(ref _selectedSchedule2Playlist, value);
                // PropertyExpanderVisibility has no setter, so its change is raised here by hand.
                RaisePropertyChanged("PropertyExpanderVisibility");

                if (value != null)
                {
                    IsShowScheduleRelationNone = false;

                    // A fresh RepeatMode is built for each selection. Its callback pushes UI edits
                    // back into the currently selected relation through
                    // RepeatModeExpand.ConvertTo.
                    RepeatMode repeatMode = new RepeatMode();
                    RepeatModeExpand.Init(repeatMode, value);
                    repeatMode.CallbackAction = (repeatMode) =>
                    {
                        if (SelectedSchedule2Playlist != null)
                        {
                            RepeatModeExpand.ConvertTo(repeatMode, SelectedSchedule2Playlist);
                        }
                    };
                    RepeatModeInfo = repeatMode;
                }
                else
                {
                    IsShowScheduleRelationNone = true;
                }

                // Called for null as well, so the owner also learns when the selection is cleared.
                _selectedSchedule2PlaylistChangeAction(_selectedSchedule2Playlist);

                SetSelectedSchedule2Playlist(_selectedSchedule2Playlist);
            }
        }

        /// <summary>
        /// With a null entry or no relation list, the existing selected flags are left unchanged.
        /// </summary>
        private void SetSelectedSchedule2Playlist(Schedule2Playlist sp)
        {
            if (sp == null)
            {
                return;
            }

            if ((ScheduleModel == null) || (ScheduleModel.RelationList is null))
            {
                return;
            }

            // Every entry is cleared first so that exactly one is marked selected. An entry that
            // is not in RelationList still gets marked.
            foreach (var schedule2Playlist in ScheduleModel.RelationList)
            {
                schedule2Playlist.SetSelected(false);
            }

            sp.SetSelected(true);
        }

        public Visibility PropertyExpanderVisibility
        {
            get { return SelectedSchedule2Playlist != null ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Starts as a non-null instance, so the go-to-today commands act even before any relation
        /// is selected.
        /// </summary>
        private RepeatMode _repeatModeInfo = new RepeatMode();

        public RepeatMode RepeatModeInfo
        {
            get { return _repeatModeInfo; }
            set
            {
                SetProperty(ref _repeatModeInfo, value);
            }
        }

        private bool _isPriorityPlayChecked;

        public bool IsPriorityPlayChecked
        {
            get { return _isPriorityPlayChecked; }
            set
            {
                SetProperty(ref _isPriorityPlayChecked, value);
            }
        }

        private DeviceModel _deviceModel;

        /// <summary>
        /// Tree items that are not devices are ignored and the previous device is kept. Choosing a
        /// device runs the check but does not rewire the callbacks on an already assigned
        /// ScheduleModel.
        /// </summary>
        protected override void OnTreeItemSelectChanged(TreeItemModel model)
        {
            if (model is not TreeDeviceItemModel treeModel)
            {
                return;
            }

            _deviceModel = treeModel.DeviceModel;

            if (DeviceModel != null)
            {
                ProgramCheckManager.GetInstance().ProgramCheck(_scheduleModel, DeviceModel);
            }
        }

        /// <summary>
        /// A new DelegateCommand is created on every get, unlike the cached commands below.
        /// </summary>
        public ICommand ReplaceProgramBtnCommand
        {
            get { return new DelegateCommand<object>(OnReplaceProgramBtnCommand); }
        }

        private void OnReplaceProgramBtnCommand(object parameter)
        {
            if (parameter is Schedule2Playlist schedule2Playlist)
            {
                // Only the uuid of the relation whose button was pressed is passed on; the result
                // is applied to the selection instead.
                _replaceProgramAction(schedule2Playlist.PlaylistUuid, ReplaceProgramResult);
            }
        }

        /// <summary>
        /// Applies to whatever relation is selected when the callback runs, which can differ from
        /// the relation whose button was pressed. When either value is null, nothing happens.
        /// Otherwise the relation is pointed at the chosen playlist, takes its name and is saved
        /// through ScheduleEditAreaViewModel.UpdateData.
        /// </summary>
        public void ReplaceProgramResult(PlayListData playListData)
        {
            if (playListData is not null && SelectedSchedule2Playlist is not null
                && playListData.Uuid != SelectedSchedule2Playlist.Uuid)
            {
                //1、更改oldS2phere为选定Schedule2playlist
                SelectedSchedule2Playlist.PlaylistUuid = playListData.Uuid;
                SelectedSchedule2Playlist.ConstraintName = playListData.Name;

                //3、更改数据库排期信息
                ScheduleEditAreaViewModel.UpdateData(SelectedSchedule2Playlist);
            }
        }

        private ICommand _deleteProgramCommand;

        public ICommand DeleteProgramCommand
        {
            get
            {
                // Created lazily on the first get and reused afterwards.
                if (_deleteProgramCommand == null)
                {
                    _deleteProgramCommand = new DelegateCommand<object>(OnDeleteProgramCommand);
                }
                return _deleteProgramCommand;
            }
        }

        private ICommand _goToTodayCommand;

        public ICommand GoToTodayCommand
        {
            get
            {
                // CanExecute always returns true, so the button is never disabled by this command.
                return _goToTodayCommand ??= new DelegateCommand<object>(GoToToday, (arg) => { return true; });
            }
        }

        private ICommand _endTimeGoToTodayCommand;

        public ICommand EndTimeGoToTodayCommand
        {
            get
            {
                return _endTimeGoToTodayCommand ??= new DelegateCommand<object>(EndGoToToday, (arg) => { return true; });
            }
        }

        /// <summary>
        /// 点击删除节目
        /// </summary>
        /// <param name="parameter"></param>
        private void OnDeleteProgramCommand(object parameter)
        {
            if (parameter is Schedule2Playlist schedule2Playlist)
            {
                if (ScheduleModel == null || ScheduleModel.RelationList == null)
                {
                    return;
                }

                // The stored relation is deleted first; the in-memory list changes only if that
                // call reports success.
                var suc = NormalSingleton<Schedule2PlayListService>.Instance.DeleteScheduleRelation(schedule2Playlist.Uuid);
                if (suc)
                {
                    ScheduleModel?.RelationList.Remove(schedule2Playlist);
                    // DeleteAction runs after the entry has left RelationList, and the selection
                    // then moves to the first remaining entry, or to null if none remain.
                    schedule2Playlist.DeleteAction?.Invoke(schedule2Playlist);

                    SelectedSchedule2Playlist = ScheduleModel?.RelationList.FirstOrDefault();
                }
                else
                {
                    // On failure the list and the selection stay as they were, and the error is
                    // only logged.
                    NLogHelper.LogError(LogModuleType.Program, "DeleteProgram Failed Uuid=" + schedule2Playlist.Uuid);
                }
            }
        }

        /// <summary>
        /// 到今天
        /// </summary>
        /// <param name="obj"></param>
        private void GoToToday(object obj)
        {
            if (RepeatModeInfo != null)
            {
                // DateTime.Now includes the time of day, not just the date.
                RepeatModeInfo.StartDate = DateTime.Now;
            }
        }

        /// <summary>
        /// 结束时间的到今天
        /// </summary>
        /// <param name="obj"></param>
        private void EndGoToToday(object obj)
        {
            if (RepeatModeInfo != null)
            {
                RepeatModeInfo.EndDate = DateTime.Now;
            }
        }

        /// <summary>
        ///  已发布排期,实时检测结果，选择删除操作
        /// </summary>
        /// <param name="errorContent"></param>
        public void OnScheduleCheckDeleteAction(ErrorContent errorContent)
        {
            // Every identifier comes from PageErrorData, so that must be filled in for each kind
            // of error.
            string scheduleUuid = errorContent.PageErrorData.ScheduleUuid;
            string playListUuid = errorContent.PageErrorData.PlayListUuid;
            Guid sceneUuid = errorContent.PageErrorData.SceneUuid;

            var playListData = NormalSingleton<PlayListService>.Instance.GetPlayListDataByUuid(playListUuid);
            // If the playlist can no longer be loaded, only a missing-program error is acted on,
            // by dropping the relation; every other error type is ignored.
            if (playListData == null)
            {
                if (errorContent.PublishErrorType == PublishErrorType.ScheduleProgramNotExist)
                {
                    ScheduleCheck_DeleteProgramRelation(scheduleUuid, playListUuid);
                }

                return;
            }

            // Each helper repeats its own type check, so it returns harmlessly if it is called
            // with a different error type.
            switch (errorContent.PublishErrorType)
            {
                case PublishErrorType.MediaNotExist:
                    {
                        ScheduleCheck_DeleteMedia(playListData, sceneUuid, errorContent);
                        break;
                    }

                case PublishErrorType.PageExistEmpty:
                    {
                        ScheduleCheck_DeletePage(playListData, sceneUuid, errorContent);
                        break;
                    }

                // A widget error removes the entire container that the error points to, not just
                // a single widget.
                case PublishErrorType.WidgetExistEmpty:
                    {
                        ScheduleCheck_DeleteWidgetContainer(playListData, sceneUuid, errorContent);

                        break;
                    }
                default:
                    break;
            }
        }

        private void ScheduleCheck_DeleteProgramRelation(string scheduleUuid, string playListUuid)
        {
            // Removes every stored relation between this schedule and this playlist, not only the
            // selected one.
            NormalSingleton<Schedule2PlayListService>.Instance.DeleteScheduleRelationByPlayListUuid(scheduleUuid, playListUuid);

            //重排已发布删除节目列表
            //需要删除ScheduleDataModel里面的节目
            if (ScheduleModel != null)
            {
                // ToList takes a snapshot first, because removing items while enumerating a Where
                // over the same collection would throw.
                var willRemoveS2P = ScheduleModel.RelationList.Where(x => x.PlaylistUuid == playListUuid).ToList();
                foreach (var item in willRemoveS2P)
                {
                    // Here DeleteAction runs before the entry is removed, which is the reverse of
                    // the order in OnDeleteProgramCommand.
                    item.DeleteAction?.Invoke(item);
                    ScheduleModel.RelationList.Remove(item);
                }
            }


            // The selection is replaced when it is null or when the selected entry was just
            // removed.
            if (SelectedSchedule2Playlist == null || ScheduleModel?.RelationList.Contains(SelectedSchedule2Playlist) != true)
            {
                SelectedSchedule2Playlist = ScheduleModel?.RelationList.FirstOrDefault();
            }

            // Runs the check again so the highlights reflect the deletion.
            ScheduleRealTimeCheck();

            return;
        }

        /// <summary>
        /// Removes each widget named in the error, then saves the whole playlist once. A failed
        /// save is only logged, and the check still runs again.
        /// </summary>
        private void ScheduleCheck_DeleteMedia(PlayListData playListData, Guid sceneUuid, ErrorContent errorContent)
        {
            if (errorContent.PublishErrorType != PublishErrorType.MediaNotExist)
            {
                return;
            }

            //遍历可能出错的Widget
            foreach (var singleErrorData in errorContent.ErrorDataLists)
            {
                var widgetContainerUuid = singleErrorData.WidgetContainerUuid;
                var widgetUuid = singleErrorData.WidgetUuid;

                // Guids are converted to strings and compared against uuid.ToString() further
                // down, so both sides use the same default format.
                DeleteAllPlaylistWidgetById(playListData, sceneUuid.ToString(), widgetContainerUuid.ToString(), widgetUuid.ToString());
            }

            var updateSuc = NormalSingleton<PlayListService>.Instance.UpdatePlayList(playListData);
            if (!updateSuc)
            {
                NLogHelper.LogInfo(LogModuleType.UiFramework, "实时更新排期节目数据失败");
            }

            ScheduleRealTimeCheck();
        }

        /// <summary>
        /// 删除节目中指定的Widget
        /// </summary>
        /// <param name="playListData"></param>
        /// <param name="sceneUuid"></param>
        /// <param name="widgetContainerUuid"></param>
        /// <param name="widgetUuid"></param>
        private void DeleteAllPlaylistWidgetById(PlayListData playListData, string sceneUuid, string widgetContainerUuid, string widgetUuid)
        {
            if (string.IsNullOrEmpty(sceneUuid)
                || string.IsNullOrEmpty(widgetContainerUuid)
                || string.IsNullOrEmpty(widgetUuid))
            {
                return;
            }

            // Takes the first scene whose uuid matches; a null playlist yields null here through
            // the null-conditional operator.
            var sceneData = playListData?.SceneItems.FirstOrDefault(x => x.Uuid.ToString() == sceneUuid);
            if (sceneData is null || sceneData.Page is null)
            {
                return;
            }

            var widgetContainerData = sceneData.Page.WidgetContainers.FirstOrDefault(x => x.Uuid.ToString() == widgetContainerUuid);

            if (widgetContainerData is null)
            {
                return;
            }


            DeleteWidgetById(widgetUuid, widgetContainerData);
        }

        /// <summary>
        /// Removes the first widget whose uuid matches; if there is no match, the container is left
        /// untouched.
        /// </summary>
        private void DeleteWidgetById(string uuid, WidgetContainerData widgetContainer)
        {
            if (string.IsNullOrEmpty(uuid) || widgetContainer == null)
            {
                return;
            }

            var targetWidgetData = widgetContainer.Contents.Widgets.FirstOrDefault(r => r.Uuid.ToString() == uuid);

            if (targetWidgetData != null)
            {
                widgetContainer.Contents?.Widgets?.Remove(targetWidgetData);
            }
        }

        private void ScheduleCheck_DeletePage(PlayListData playListData, Guid sceneUuid, ErrorContent errorContent)
        {
            if (errorContent.PublishErrorType != PublishErrorType.PageExistEmpty)
            {
                return;
            }

            // A playlist with one or zero scenes is left unchanged. For example, with one scene
            // only the warning is shown, and there is no save and no re-check.
            if (playListData.SceneItems.Count <= 1)
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager
                       .GetResource("PublishCheck_Tips_PageOnlyOne_CannotDelete"), ResultType.Warning);
                return;
            }

            // This compares Guids directly, unlike the string comparisons in the widget helpers.
            // If no scene matches, the playlist is still saved and the check still runs again.
            var sceneData = playListData.SceneItems.FirstOrDefault(x => x.Uuid == sceneUuid);
            if (sceneData != null)
            {
                playListData.SceneItems.Remove(sceneData);
            }

            var updateSuc = NormalSingleton<PlayListService>.Instance.UpdatePlayList(playListData);
            if (!updateSuc)
            {
                NLogHelper.LogInfo(LogModuleType.UiFramework, "实时更新排期节目数据失败");
            }

            ScheduleRealTimeCheck();
        }

        /// <summary>
        /// 删除WidgetContainer
        /// </summary>
        /// <param name="playListData"></param>
        /// <param name="sceneUuid"></param>
        /// <param name="errorContent"></param>
        private void ScheduleCheck_DeleteWidgetContainer(PlayListData playListData, Guid sceneUuid, ErrorContent errorContent)
        {
            if (errorContent.PublishErrorType != PublishErrorType.WidgetExistEmpty)
            {
                return;
            }

            // If two error items name the same container, the second lookup finds nothing and
            // returns without changes.
            foreach (var widgetContainerUuid in errorContent.ErrorDataLists.Select(x => x.WidgetContainerUuid).ToList())
            {
                DeleteAllWidgetContainerById(playListData, sceneUuid.ToString(), widgetContainerUuid.ToString());
            }

            var updateSuc = NormalSingleton<PlayListService>.Instance.UpdatePlayList(playListData);
            if (!updateSuc)
            {
                NLogHelper.LogInfo(LogModuleType.UiFramework, "实时更新排期节目数据失败");
            }

            ScheduleRealTimeCheck();
        }

        /// <summary>
        /// Resolves the scene by uuid and then removes the named container from that scene's page.
        /// </summary>
        private void DeleteAllWidgetContainerById(PlayListData playListData, string sceneUuid, string widgetContainerUuid)
        {
            if (string.IsNullOrEmpty(sceneUuid)
                || string.IsNullOrEmpty(widgetContainerUuid))
            {
                return;
            }

            var sceneData = playListData?.SceneItems.FirstOrDefault(x => x.Uuid.ToString() == sceneUuid);
            if (sceneData is null || sceneData.Page is null)
            {
                return;
            }

            DeleteWidgetContainerById(widgetContainerUuid, sceneData);
        }

        /// <summary>
        /// Relies on the caller having checked that sceneData.Page is not null.
        /// </summary>
        private void DeleteWidgetContainerById(string uuid, SceneData sceneData)
        {
            if (string.IsNullOrEmpty(uuid) || sceneData == null)
            {
                return;
            }

            var wvTargetWidgetContainer = sceneData.Page.WidgetContainers.FirstOrDefault(x => x.Uuid.ToString() == uuid);

            if (wvTargetWidgetContainer == null)
            {
                return;
            }

            sceneData.Page.WidgetContainers.Remove(wvTargetWidgetContainer);
        }

        /// <summary>
        /// 排期检测（为了在实时检测节目进行更新，从而实时检测节目是否还有问题）
        /// </summary>
        private void ScheduleRealTimeCheck()
        {
            // Uses the tree selection directly rather than _deviceModel. If the selected tree item
            // is not a device, no check runs.
            if (SelectedTreeItemModel is TreeDeviceItemModel deviceSelectedItemModel)
            {
                ProgramCheckManager.GetInstance().ProgramCheck(ScheduleModel, deviceSelectedItemModel.DeviceModel);
            }
        }
    }
}
