/*
 * Validates a playlist or a schedule before it is published to a device, and turns the outcome
 * into error lists and button-enable messages. ProgramCheck records the target and marks a check
 * as running. It then runs ProgramCheckTask or ScheduleCheckTask through TaskAsyncHelper.Run,
 * refills the shared _pageErrorList or _scheduleErrorList, and publishes MessageCenter messages
 * for the result and for the publish and batch-publish buttons. A playlist check chains the
 * scene-empty, missing-media, HDMI-support and over-spec checks, grouping ErrorContent entries per
 * scene in one list and finally dropping scenes without errors. A schedule check runs that
 * playlist check for each playlist linked to the schedule. Ignore handlers remove one error from
 * the shared lists, recompute the buttons, and can set IsIgnoreHdmi so that later checks skip the
 * HDMI step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Base.MessageCenter;
using Brireria.Base.Uitls;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Models.JsonModel.Office;
using Brireria.Core.Program.Models.JsonModel.RSS;
using Brireria.Core.Program.Overspec;
using Brireria.Core.Program.Overspec.DAL;
using Brireria.Core.Program.ProgramCheck.Models;

namespace Brireria.Core.Program.ProgramCheck
{
    /// <summary>
    /// Used as one instance through GetInstance; every check and ignore handler works on the same
    /// two error collections and the same IsIgnoreHdmi flag.
    /// </summary>
    public class ProgramCheckManager : ViewModelBase
    {
        /// <summary>
        /// Held by ProgramCheckTask and ScheduleCheckTask so only one check builds its lists at a
        /// time; C# locks are reentrant, so ScheduleCheckTask calling ProgramCheckTask on the same
        /// thread takes it again without blocking.
        /// </summary>
        private readonly object lockObj = new object();
        /// <summary>
        /// Created on the first GetInstance call and returned by every later one.
        /// </summary>
        private static ProgramCheckManager _instance;

        /// <summary>
        /// Shared result lists handed out by GetProgramErrorData and GetScheduleErrorData; being
        /// readonly, they are only cleared and refilled, never replaced, so anyone holding the
        /// instance sees each new result.
        /// </summary>
        private readonly ObservableCollection<PageErrorData> _pageErrorList = new ObservableCollection<PageErrorData>();
        private readonly ObservableCollection<ScheduleErrorData> _scheduleErrorList = new ObservableCollection<ScheduleErrorData>();

        #region Property
        public static ProgramCheckManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new ProgramCheckManager();
            }
            return _instance;
        }

        /// <summary>
        /// Stores the caller's delete handler and fixes the ignore handler to
        /// OnProgramCheckIgnoreAction. ProgramCheck reads both properties when it starts, and every
        /// ErrorContent built in that run keeps those references, so this has to be called before
        /// ProgramCheck for the errors to carry working actions.
        /// </summary>
        public void SetProgramCheckAction(Action<ErrorContent> callback)
        {
            Program_DeleteAction = callback;
            Program_IngoreAction = OnProgramCheckIgnoreAction;
        }
        public Action<ErrorContent> Program_DeleteAction { get; set; }
        public Action<ErrorContent> Program_IngoreAction { get; set; }

        /// <summary>
        /// Schedule counterpart of SetProgramCheckAction; ScheduleCheckTask reads
        /// Schedule_DeleteAction and Schedule_IngoreAction directly while building errors,
        /// including the delete action on missing-playlist errors.
        /// </summary>
        public void SetScheduleCheckAction(Action<ErrorContent> callback)
        {
            Schedule_DeleteAction = callback;
            Schedule_IngoreAction = OnScheduleCheckIgnoreAction;
        }
        public Action<ErrorContent> Schedule_DeleteAction { get; set; }
        public Action<ErrorContent> Schedule_IngoreAction { get; set; }
        #endregion Property

        #region Parament
        /// <summary>
        /// Compared with the next playlist together with LastDeviceModel to decide whether
        /// IsIgnoreHdmi survives into a new check.
        /// </summary>
        private PlayListData _lastPlaylistData;
        /// <summary>
        /// 上一次对发布的校验的节目
        /// </summary>
        public PlayListData LastPlaylistData
        {
            get => _lastPlaylistData;
            set => SetProperty(ref _lastPlaylistData, value);
        }


        /// <summary>
        /// Kept apart from LastPlaylistData, so a schedule check compares only against the previous
        /// schedule.
        /// </summary>
        private ScheduleData _lastScheduleData;
        /// <summary>
        /// 上一次对发布的校验的进度表
        /// </summary>
        public ScheduleData LastScheduleData
        {
            get => _lastScheduleData;
            set => SetProperty(ref _lastScheduleData, value);
        }

        /// <summary>
        /// Shared by the playlist and schedule overloads of ProgramCheck; its Sn is compared with
        /// the new device in both.
        /// </summary>
        private brireria.Core.Device.Model.Device.DeviceModel _lastDeviceModel;
        /// <summary>
        /// 上一次对发布的校验的设备
        /// </summary>
        public brireria.Core.Device.Model.Device.DeviceModel LastDeviceModel
        {
            get => _lastDeviceModel;
            set => SetProperty(ref _lastDeviceModel, value);
        }

        /// <summary>
        /// When true, ProgramCheckTask leaves out GetIsHDMIINSupport, so no UnSupportHDMI errors
        /// appear. It is set by the ignore handlers and cleared by ProgramCheck when the target or
        /// device changes.
        /// </summary>
        private bool _isIgnoreHdmi;
        /// <summary>
        /// 挑选是否忽略HDMI窗口发布支持并发布
        /// </summary>
        public bool IsIgnoreHdmi
        {
            get => _isIgnoreHdmi;
            set => SetProperty(ref _isIgnoreHdmi, value);
        }

        /// <summary>
        /// Read by both button-state methods; while true they report both buttons as disabled.
        /// </summary>
        private bool _isCheckRunning;
        /// <summary>
        /// 是否正在检查
        /// </summary>
        public bool IsCheckRunning
        {
            set => SetProperty(ref _isCheckRunning, value);
            get => _isCheckRunning;
        }

        #endregion

        /// <summary>
        /// 节目
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<PageErrorData> GetProgramErrorData()
        {
            // Returns the live shared collection itself, the same instance that checks refill.
            return _pageErrorList;
        }

        /// <summary>
        /// 进度表
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<ScheduleErrorData> GetScheduleErrorData()
        {
            return _scheduleErrorList;
        }

        /// <summary>
        /// Derives the two button states from IsCheckRunning and _pageErrorList and publishes each
        /// as its own message. Example: after a check that left two pages whose only errors are
        /// OverSpec, publish is off and batch publish stays on; one MediaNotExist error anywhere
        /// turns batch publish off as well.
        /// </summary>
        private void SetIsProgramPublishBtnEnable()
        {
            //发布按钮是否可用
            bool isPublishBtnEnable = false;
            //批量发布按钮是否可用
            bool isBatchPublishBtnEnable = true;
            // While a check is still running, both buttons are reported as disabled. A finished
            // check with remaining errors turns the single-publish button off.
            if (IsCheckRunning)
            {
                isPublishBtnEnable = false;
                isBatchPublishBtnEnable = false;
            }
            else
            {
                // Pages without errors are removed by CleanPageErrorList and by the ignore
                // handler, so an empty list means nothing blocks publishing.
                if (GetProgramErrorData().Count == 0)//没问题 校验完成
                {
                    isPublishBtnEnable = true;
                    isBatchPublishBtnEnable = true;
                }
                else
                {
                    isPublishBtnEnable = false;
                    // Batch publish stays allowed only when every remaining error is an over-spec
                    // error.
                    isBatchPublishBtnEnable = IsProgramErrorDataAllOverSpec();
                }
            }

            MessageCenter.Instance.Publish(this,
                new MessageEventArgs("Program_PublishBtnIsEnableMessage", isPublishBtnEnable),
                System.Windows.Threading.DispatcherPriority.DataBind);

            MessageCenter.Instance.Publish(this,
                new MessageEventArgs("Program_BatchPublishBtnIsEnableMessage", isBatchPublishBtnEnable),
                System.Windows.Threading.DispatcherPriority.DataBind);
        }

        /// <summary>
        /// Mirror of SetIsProgramPublishBtnEnable over _scheduleErrorList, publishing the Schedule_
        /// message names instead.
        /// </summary>
        private void SetIsSchedulePublishBtnEnable()
        {
            //发布按钮是否可用
            bool isPublishBtnEnable = false;
            //批量发布按钮是否可用
            bool isBatchPublishBtnEnable = true;
            if (IsCheckRunning)
            {
                isPublishBtnEnable = false;
                isBatchPublishBtnEnable = false;
            }
            else
            {
                if (GetScheduleErrorData().Count == 0)//没问题 校验完成
                {
                    isPublishBtnEnable = true;
                    isBatchPublishBtnEnable = true;
                }
                else
                {
                    isPublishBtnEnable = false;
                    // Allowed only when every page of every listed playlist holds nothing but
                    // OverSpec errors; a ScheduleProgramNotExist error disables it.
                    isBatchPublishBtnEnable = IsScheduleErrorDataAllOverSpec();
                }
            }

            MessageCenter.Instance.Publish(this,
                new MessageEventArgs("Schedule_PublishBtnIsEnableMessage", isPublishBtnEnable),
                System.Windows.Threading.DispatcherPriority.DataBind);

            MessageCenter.Instance.Publish(this,
                new MessageEventArgs("Schedule_BatchPublishBtnIsEnableMessage", isBatchPublishBtnEnable),
                System.Windows.Threading.DispatcherPriority.DataBind);
        }

        /// <summary>
        /// 节目校验错误列表是否都是超规格错误
        /// </summary>
        /// <returns></returns>
        private bool IsProgramErrorDataAllOverSpec()
        {
            //Schedule中包含的Program全部都是超规格，则可以发布
            return GetProgramErrorData().All(
                (PageErrorData pageErrorData) =>
                {
                    // All over an empty Errors list is true; this does not let empty pages through
                    // because both the cleanup step and the ignore handler drop pages whose error
                    // list is empty.
                    return pageErrorData.Errors.All(x => x.PublishErrorType == PublishErrorType.OverSpec);
                });
        }

        /// <summary>
        /// Nested form of IsProgramErrorDataAllOverSpec: a playlist entry passes only if all of its
        /// pages pass, and the result is true only if all entries pass.
        /// </summary>
        private bool IsScheduleErrorDataAllOverSpec()
        {
            //进度表中所有的节目列表全部是超规格
            return _scheduleErrorList.All(
                (ScheduleErrorData scheduleErrorData) =>
                {
                    return scheduleErrorData.PageErrors.All((PageErrorData pageErrorData) =>
                    {
                        return pageErrorData.Errors.All(x => x.PublishErrorType == PublishErrorType.OverSpec);
                    });
                });
        }

        #region 校验发布的节目

        /// <summary>
        /// 发布节目校验
        /// </summary>
        public void ProgramCheck(PlayListData playListModel, brireria.Core.Device.Model.Device.DeviceModel deviceModel)
        {
            // A null playlist leaves the lists, flags and buttons as they were.
            if (playListModel == null)
            {
                return;
            }

            //如果第二次的发布对象与第一次一致，则保存是否忽略HDMI窗口发布支持
            if (LastPlaylistData?.Uuid != playListModel.Uuid || LastDeviceModel?.Sn != deviceModel.Sn)
            {
                // A playlist Uuid or device Sn different from the last check clears the flag, so
                // an earlier HDMI ignore carries over only to a repeat check of the same target.
                IsIgnoreHdmi = false;
            }

            LastPlaylistData = playListModel;
            LastDeviceModel = deviceModel;
            // Set before the button update so both buttons read as disabled while the check is in
            // progress.
            IsCheckRunning = true;

            SetIsProgramPublishBtnEnable();
            // The first delegate produces the error list and the second receives it. There the
            // shared list is cleared and refilled rather than replaced, and the running flag is
            // cleared before the buttons are recomputed so their final state reflects the new
            // errors.
            TaskAsyncHelper.Run(() =>
            {
                // The delete and ignore actions are read here, when the check starts, and passed
                // down to every error it creates.
                return ProgramCheckTask(playListModel, deviceModel, Program_DeleteAction, Program_IngoreAction);
            }, (ObservableCollection<PageErrorData> result) =>
            {
                _pageErrorList.Clear();
                // The PublishCheckMessage below carries this same shared instance, not a copy of
                // the result.
                _pageErrorList.TryAddAll(result);
                MessageCenter.Instance.Publish(this,
                    new MessageEventArgs("PublishCheckMessage", _pageErrorList),
                    System.Windows.Threading.DispatcherPriority.DataBind);

                IsCheckRunning = false;
                SetIsProgramPublishBtnEnable();
            });
        }

        /// <summary>
        /// Runs the individual checks in a fixed order against one fresh list. GetPlayListEmpty
        /// must go first because it adds one entry per scene with its SceneUuid, which the media
        /// and HDMI checks look up to attach their errors; the over-spec check matches entries by
        /// page name instead.
        /// </summary>
        private ObservableCollection<PageErrorData> ProgramCheckTask(PlayListData playListModel, brireria.Core.Device.Model.Device.DeviceModel deviceModel, Action<ErrorContent> DeleteAction, Action<ErrorContent> IngoreAction)
        {
            //发布前检查
            lock (lockObj)
            {
                // Each run fills its own local list, so the shared _pageErrorList changes only in
                // the completion delegate.
                ObservableCollection<PageErrorData> pageErrorList = [];

                // A playlist with no scenes yields an empty list, which the button logic treats as
                // passing.
                if (playListModel.SceneItems.Count == 0)
                {
                    return pageErrorList;
                }

                //校验播放列表
                GetPlayListEmpty(playListModel, pageErrorList, DeleteAction, IngoreAction);

                //判断节目包含视频，音频是否可用
                GetMediaNotExsit(playListModel, pageErrorList, DeleteAction, IngoreAction);
                //判断节目发布的设备是否支持节目中含有音视频
                if (!IsIgnoreHdmi)
                {
                    //判断节目中的窗口，是否支持发布到此设备，高清设备暂时不支持支持hdmi
                    GetIsHDMIINSupport(playListModel, deviceModel, pageErrorList, DeleteAction, IngoreAction);
                }

                //判断节目编辑是否超规格
                GetOverSpec(playListModel, deviceModel, pageErrorList);

                // GetPlayListEmpty adds every scene whether it has errors or not; removing the
                // empty ones keeps the rule that each returned entry holds at least one error.
                CleanPageErrorList(pageErrorList);
                return pageErrorList;
            }
        }
        #endregion 校验发布的节目

        #region 校验发布的进度表
        /// <summary>
        /// 发布进度表校验
        /// </summary>
        public void ProgramCheck(ScheduleData scheduleModel, brireria.Core.Device.Model.Device.DeviceModel deviceModel)
        {
            // As in the playlist overload, a null schedule changes nothing.
            if (scheduleModel == null)
            {
                return;
            }

            //如果第二次的发布对象与第一次一致，则保存是否忽略HDMI窗口发布支持
            if (LastScheduleData?.Uuid != scheduleModel.Uuid || LastDeviceModel?.Sn != deviceModel.Sn)
            {
                // Compares against LastScheduleData, while the device being compared is the one
                // last used by either overload.
                IsIgnoreHdmi = false;
            }

            LastScheduleData = scheduleModel;
            LastDeviceModel = deviceModel;
            IsCheckRunning = true;

            SetIsSchedulePublishBtnEnable();
            // ScheduleCheckTask returns null when the schedule has no linked playlists, and the
            // completion delegate handles that as its own case.
            TaskAsyncHelper.Run(() =>
            {
                return ScheduleCheckTask(scheduleModel, deviceModel);
            }, (ObservableCollection<ScheduleErrorData> result) =>
            {
                if (result != null)
                {
                    _scheduleErrorList.Clear();
                    _scheduleErrorList.TryAddAll(result);
                    MessageCenter.Instance.Publish(this,
                        new MessageEventArgs("ScheduleCheckMessage", _scheduleErrorList),
                        System.Windows.Threading.DispatcherPriority.DataBind);

                    // Cleared only after the list is refilled, so the button update sees the new
                    // results.
                    IsCheckRunning = false;
                    SetIsSchedulePublishBtnEnable();
                }
                else
                {
                    // No linked playlists: the list is emptied and both schedule buttons are
                    // turned off directly, because SetIsSchedulePublishBtnEnable would enable them
                    // for an empty list. No ScheduleCheckMessage is sent in this case.
                    _scheduleErrorList.Clear();
                    IsCheckRunning = false;
                    MessageCenter.Instance.Publish(this, new MessageEventArgs(
                        "Schedule_PublishBtnIsEnableMessage", false),
                        System.Windows.Threading.DispatcherPriority.DataBind);

                    MessageCenter.Instance.Publish(this, new MessageEventArgs(
                        "Schedule_BatchPublishBtnIsEnableMessage", false),
                        System.Windows.Threading.DispatcherPriority.DataBind);
                }
            });
        }

        /// <summary>
        /// Builds one ScheduleErrorData per problem playlist linked to the schedule. Relations are
        /// fetched by schedule Uuid and reduced to one per PlaylistUuid, then each playlist is
        /// loaded. A playlist that cannot be loaded becomes a ScheduleProgramNotExist entry; a
        /// loaded one runs through ProgramCheckTask with the schedule actions. Returns null rather
        /// than an empty list when no relations exist.
        /// </summary>
        private ObservableCollection<ScheduleErrorData> ScheduleCheckTask(ScheduleData scheduleModel, brireria.Core.Device.Model.Device.DeviceModel deviceModel)
        {
            lock (lockObj)
            {
                //进度表
                ObservableCollection<ScheduleErrorData> scheduleErrorList = [];

                ObservableCollection<Schedule2Playlist> scheduleRelations =
                    new ObservableCollection<Schedule2Playlist>(
                        Brireria.Base.Utils.Models.NormalSingleton<Schedule2PlaylistManager>.Instance
                            .QueryScheduleRelationsByScheduleUuid(scheduleModel.Uuid));


                if (scheduleRelations.Count == 0)
                {
                    return null;
                }

                //预生成发布前检查的节目
                if (scheduleRelations.Any())
                {
                    // Keeps the first relation for each playlist Uuid, so a playlist linked three
                    // times is checked once and ToDictionary cannot meet a duplicate key.
                    Dictionary<string, Schedule2Playlist> scheduleRelationDic = scheduleRelations
                        .GroupBy(r => r.PlaylistUuid)
                        .Select(g => g.First())
                        .ToDictionary(r => r.PlaylistUuid, r => r);

                    //需要发布校验的节目集合
                    Dictionary<string, PlayListData> newPlayListModelDic = scheduleRelationDic.Keys
                        .Select(guid => new
                        {
                            Guid = guid,
                            Model = Brireria.Base.Utils.Models.NormalSingleton<PlayListManager>.Instance.QueryPlayList(guid),
                        })
                        .ToDictionary(x => x.Guid, x => x.Model);


                    // One entry per distinct playlist Uuid, its value being whatever QueryPlayList
                    // returned; a null value is treated as a missing playlist.
                    for (int i = 0; i < newPlayListModelDic.Count; i++)
                    {
                        KeyValuePair<string, PlayListData> newPlayListModelItem = newPlayListModelDic.ElementAt(i);
                        string guid = newPlayListModelItem.Key;
                        PlayListData newPlayListModel = newPlayListModelItem.Value;
                        if (newPlayListModel == null)
                        {
                            // The relation's ConstraintName is the only name available for a
                            // playlist that does not load; it stays empty if the relation lookup
                            // finds nothing.
                            string name = string.Empty;
                            scheduleRelationDic.TryGetValue(guid, out Schedule2Playlist r);
                            if (r != null)
                            {
                                name = r.ConstraintName;
                            }
                            ObservableCollection<PageErrorData> st = [];
                            PageErrorData j = new PageErrorData()
                            {
                                PlayListUuid = guid,
                                ScheduleUuid = scheduleModel.Uuid
                            };
                            // Only a delete action is attached, so this error offers no ignore
                            // handler.
                            ErrorContent _errorContent = new ErrorContent(PublishErrorType.ScheduleProgramNotExist, j)
                            {
                                DeleteAction = Schedule_DeleteAction
                            };
                            j.Errors.Add(_errorContent);

                            st.Add(j);
                            scheduleErrorList.Add(new ScheduleErrorData()
                            {
                                PlayListUuid = guid,
                                PlayListName = name,
                                PageErrors = st
                            });
                        }
                        else
                        {
                            //判断节目中的视频是否存在等问题
                            ObservableCollection<PageErrorData> pageErrorList = ProgramCheckTask(newPlayListModel, deviceModel,
                                Schedule_DeleteAction, Schedule_IngoreAction);

                            // Playlists that pass every check are left out, so an empty result
                            // means the whole schedule passed.
                            if (pageErrorList.Count > 0)
                            {
                                scheduleErrorList.Add(new ScheduleErrorData()
                                {
                                    PlayListUuid = newPlayListModel.Uuid,
                                    PlayListName = newPlayListModel.Name,
                                    PageErrors = pageErrorList
                                });
                            }
                        }
                    }
                }

                return scheduleErrorList;
            }
        }

        /// <summary>
        /// 进度表-节目校验
        /// </summary>
        /// <param name="playListModel"></param>
        public bool ProgramCheckTask_ScheduleProgram(PlayListData playListModel)
        {
            //发布前检查
            ObservableCollection<PageErrorData> pageErrorList = [];

            // Unlike ProgramCheckTask, a playlist with no scenes counts as failing here. Only the
            // scene-empty and missing-media checks run: no lock, no HDMI or over-spec check, and
            // no delete or ignore actions on the errors.
            if (playListModel.SceneItems.Count == 0)
            {
                return false;
            }

            //校验播放列表
            GetPlayListEmpty(playListModel, pageErrorList, null, null);

            //判断节目包含视频，音频是否可用
            GetMediaNotExsit(playListModel, pageErrorList, null, null);

            CleanPageErrorList(pageErrorList);
            // Picks one tip by priority: empty page first, then empty widget, then missing media.
            // Example: a playlist with one empty page and one missing video gets the page-empty
            // tip. Other error types, such as a failed Office conversion, make the method return
            // false without a tip, and ProgramCheckErrorTip keeps its old value when no tip
            // applies.
            if (pageErrorList.Any(x => x.Errors.Any(y => y.PublishErrorType == PublishErrorType.PageExistEmpty)))
            {
                playListModel.ProgramCheckErrorTip = ResourceDictionaryManager
                    .GetResource("PublishCheck_Schedule_Program_PageEmptyTip");
            }
            else if (pageErrorList.Any(x => x.Errors.Any(y => y.PublishErrorType == PublishErrorType.WidgetExistEmpty)))
            {
                playListModel.ProgramCheckErrorTip = ResourceDictionaryManager
                    .GetResource("PublishCheck_Schedule_Program_WidgetEmptyTip");
            }
            else if (pageErrorList.Any(x => x.Errors.Any(y => y.PublishErrorType == PublishErrorType.MediaNotExist)))
            {
                playListModel.ProgramCheckErrorTip = ResourceDictionaryManager
                    .GetResource("PublishCheck_Schedule_Program_MediaNotExistTip");
            }

            // True only when no scene kept an error after cleaning.
            return pageErrorList.Count == 0;
        }
        #endregion 进度表校验

        /// <summary>
        /// 是否超规格
        /// </summary>
        /// <param name="playListModel"></param>
        public bool IsOverSpec(PlayListData playListModel, brireria.Core.Device.Model.Device.DeviceModel deviceModel)
        {
            // Returns false when GetMediaInfo fails, so a playlist whose media info cannot be
            // gathered is reported as not over spec; the over-spec copy filled by IsOverSpec is
            // not used here.
            bool isOverSpec = false;
            //将原始数据反序列化程overspec的格式
            OverspecManager overspecManager = new OverspecManager();
            ProgramData programData = new ProgramData();
            if (overspecManager.GetMediaInfo(playListModel, deviceModel, ref programData))
            {
                ProgramData ovserspecedProgramData = new ProgramData();
                isOverSpec = overspecManager.IsOverSpec(programData, ref ovserspecedProgramData);
            }
            return isOverSpec;
        }

        /// <summary>
        /// Decides emptiness without building errors. JtProgram playlists are never empty and a
        /// playlist with no scenes is; otherwise it is empty as soon as one scene's page reports
        /// IsExistsBlankPage. Example: scenes [normal, blank, normal] stop the loop at the second
        /// and return true.
        /// </summary>
        public bool IsPlayListEmpty(PlayListData playListModel)
        {
            if (playListModel.ProgramType == ProgramType.JtProgram)
            {
                return false;
            }
            if (playListModel.SceneItems.Count == 0)
            {
                return true;
            }
            bool hasBlankPage = false;
            for (int i = 0; i < playListModel.SceneItems.Count; i++)
            {
                SceneData scene = playListModel.SceneItems[i];
                if (scene.Page.IsExistsBlankPage)
                {
                    hasBlankPage = true;
                    break;
                }
            }
            return hasBlankPage;
        }

        #region 检查超规格发布 
        /// <summary>
        /// Converts the playlist into the over-spec ProgramData form for the device and adds an
        /// OverSpec error for each page whose actual window count exceeds its allowed maximum. It
        /// adds nothing when the conversion fails, yields no pages, or IsOverSpec reports nothing
        /// over spec.
        /// </summary>
        public void GetOverSpec(PlayListData playListModel, brireria.Core.Device.Model.Device.DeviceModel deviceModel, ObservableCollection<PageErrorData> pageErrorList)
        {
            OverspecManager overspecManager = new OverspecManager();
            ProgramData programData = new ProgramData();
            if (!overspecManager.GetMediaInfo(playListModel, deviceModel, ref programData))
            {
                return;
            }
            if (programData.PageItems == null || programData.PageItems.Count == 0)
            {
                return;
            }
            ProgramData ovserspecedProgramData = new ProgramData();
            bool isOverSpec = overspecManager.IsOverSpec(programData, ref ovserspecedProgramData);
            if (!isOverSpec)
            {
                return;
            }
            foreach (var pageInfo in ovserspecedProgramData.PageItems.Select(pageWindows => pageWindows.PageInfo))
            {
                // Example: maxWindowCount 4 and ActualWindowCount 6 add an error whose detail text
                // is formatted with 6 and whose suggestion with 4; equal counts add nothing.
                if (pageInfo.overSpecThroughput.maxWindowCount < pageInfo.overSpecThroughput.ActualWindowCount)
                {
                    // Errors attach to the entry with the same page name, or to a new entry named
                    // "default" added to the list when none matches. These errors carry no delete
                    // or ignore action.
                    var span = pageErrorList.FirstOrDefault(p => p.PageName == pageInfo.pageName);
                    if (span == null)
                    {
                        span = new PageErrorData()
                        {
                            PageName = "default"
                        };
                        pageErrorList.Add(span);
                    }
                    var hDMIDataSource = new ErrorContent(PublishErrorType.OverSpec, span)
                    {
                        PlaylistThumbnail = "Program_MediaNotExsitDrawingImage",
                        ErrorTypeDetail = string.Format(ResourceDictionaryManager.GetResource("PublishCheck_Overspec_ErrorTypeDetail"), pageInfo.overSpecThroughput.ActualWindowCount),
                        ErrorSuggestion = string.Format(ResourceDictionaryManager.GetResource("PublishCheck_Overspec_ErrorSuggestion"), pageInfo.overSpecThroughput.maxWindowCount)
                    };
                    span.Errors.Add(hDMIDataSource);
                }
            }
        }
        #endregion 检查超规格发布

        #region 播放列表中的Scene，场景为空判断
        /// <summary>
        /// Scene为空判断（页面错误）
        /// </summary>
        /// <param name="playListModel"></param>
        /// <param name="pageErrorList"></param>
        public void GetPlayListEmpty(PlayListData playListModel, ObservableCollection<PageErrorData> pageErrorList, Action<ErrorContent> DeleteAction, Action<ErrorContent> IngoreAction)
        {
            // JtPlayListData playlists skip the empty-page error; for them a page without
            // containers adds no error at all.
            bool isJtPlaylist = playListModel is JtPlayListData;
            foreach (var sceneItem in playListModel.SceneItems.ToList())
            {
                // An entry is created for every scene, error or not; later checks find it by
                // SceneUuid, and CleanPageErrorList removes it if it stays empty.
                PageErrorData sceneError = new PageErrorData()
                {
                    PlayListUuid = playListModel.Uuid,
                    SceneUuid = sceneItem.Uuid,
                    PageName = sceneItem.Page.Name,
                };
                pageErrorList.Add(sceneError);
                //播通的发布检查的处理逻辑不一样
                if (!isJtPlaylist && sceneItem.Page.WidgetContainers.Count == 0)
                {
                    sceneError.Errors.Add(new ErrorContent(PublishErrorType.PageExistEmpty, sceneError)
                    {
                        DeleteAction = DeleteAction,
                        IngoreAction = IngoreAction
                    });
                }
                else
                {
                    // ToList iterates a snapshot, so changes to the live collection during the
                    // loop do not invalidate the enumerator.
                    foreach (WidgetContainerData widgetContainer in sceneItem.Page.WidgetContainers.ToList())
                    {
                        // A container with no Contents and one whose Contents has no widgets are
                        // both reported as empty. Example: a page with three containers, two of
                        // them empty, gets one WidgetExistEmpty error listing two containers.
                        if (widgetContainer.Contents == null)
                        {
                            SingleErrorData md = new SingleErrorData()
                            {
                                WidgetContainerUuid = widgetContainer.Uuid
                            };
                            SetSingleErrorDataToPageErrorList(md, sceneError, DeleteAction, IngoreAction);
                        }
                        else if (widgetContainer.Contents != null && widgetContainer.Contents.Widgets.Count == 0)
                        {
                            //广告位为空
                            SingleErrorData md = new SingleErrorData()
                            {
                                WidgetContainerUuid = widgetContainer.Uuid
                            };
                            SetSingleErrorDataToPageErrorList(md, sceneError, DeleteAction, IngoreAction);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps at most one WidgetExistEmpty error per page and appends each empty container to
        /// its ErrorDataLists, creating the error with the given actions the first time.
        /// </summary>
        private void SetSingleErrorDataToPageErrorList(SingleErrorData md, PageErrorData pageErrorData, Action<ErrorContent> DeleteAction, Action<ErrorContent> IngoreAction)
        {
            ErrorContent errorContent =
                pageErrorData.Errors.FirstOrDefault(p => p.PublishErrorType == PublishErrorType.WidgetExistEmpty);
            if (errorContent == null)
            {
                errorContent = new ErrorContent(PublishErrorType.WidgetExistEmpty, pageErrorData)
                {
                    DeleteAction = DeleteAction,
                    IngoreAction = IngoreAction
                };
                pageErrorData.Errors.Add(errorContent);
            }

            errorContent.ErrorDataLists.Add(md);
        }
        #endregion 播放列表中的Scene，场景为空判断

        #region 检查素材是否存在
        /// <summary>
        /// 判断节目包含视频，音频是否存在获取不到
        /// </summary>
        public void GetMediaNotExsit(PlayListData playListModel, ObservableCollection<PageErrorData> pageErrorList, Action<ErrorContent> DeleteAction, Action<ErrorContent> IngoreAction)
        {
            // For each scene, checks the widgets in every container and then the background audio,
            // filing both under that scene's Uuid.
            foreach (var sceneItem in playListModel.SceneItems.ToList())
            {
                GetMediaNotExsit_WidgetContainers(sceneItem.Uuid, sceneItem.Page.WidgetContainers, pageErrorList, DeleteAction, IngoreAction);
                GetMediaNotExsit_AudioListData(sceneItem.Uuid, sceneItem.Page.Border, pageErrorList, DeleteAction, IngoreAction);
            }
        }

        /// <summary>
        /// Containers without Contents are skipped here because GetPlayListEmpty has already
        /// reported them.
        /// </summary>
        private void GetMediaNotExsit_WidgetContainers(Guid sceneUuid, ObservableCollection<WidgetContainerData> WidgetContainers, ObservableCollection<PageErrorData> pageErrorList, Action<ErrorContent> DeleteAction, Action<ErrorContent> IngoreAction)
        {
            foreach (WidgetContainerData widgetContainerItem in WidgetContainers.ToList())
            {
                if (widgetContainerItem.Contents == null)
                {
                    continue;
                }
                GetMediaNotExsit_Widgets(sceneUuid, widgetContainerItem.Uuid, widgetContainerItem.Contents.Widgets, pageErrorList, DeleteAction, IngoreAction);
            }
        }

        private void GetMediaNotExsit_Widgets(Guid sceneUuid, Guid WidgetContainerUuid, ObservableCollection<WidgetData> Widgets, ObservableCollection<PageErrorData> pageErrorList, Action<ErrorContent> DeleteAction, Action<ErrorContent> IngoreAction)
        {
            // Routes each widget by Type: HDMI and TABLE are not checked here, while stream, HTML,
            // RSS and Office widgets each get their own check.
            foreach (WidgetData widgetItem in Widgets.ToList())
            {
                if (widgetItem.Type == MediaTypeEnum.HDMI.ToString() || widgetItem.Type == MediaTypeEnum.TABLE.ToString())
                {
                    continue;
                }

                if (widgetItem.Type == MediaTypeEnum.STREAM_MEDIA.ToString())
                {
                    CheckStreamMediaAddressIsEmpty(widgetItem, sceneUuid, WidgetContainerUuid, pageErrorList, DeleteAction, IngoreAction);
                    continue;
                }

                if (widgetItem.Type == MediaTypeEnum.HTML.ToString())
                {
                    CheckHtmlAddressIsEmpty(widgetItem, sceneUuid, WidgetContainerUuid, pageErrorList, DeleteAction, IngoreAction);
                    continue;
                }

                if (widgetItem.Type == MediaTypeEnum.SIMPLE_RSS.ToString())
                {
                    CheckRssAddressIsEmpty(widgetItem, sceneUuid, WidgetContainerUuid, pageErrorList, DeleteAction, IngoreAction);
                    continue;
                }
                if (widgetItem.Type == MediaTypeEnum.OfficeControl.ToString())
                {
                    CheckOfficeToImage(widgetItem, sceneUuid, WidgetContainerUuid, pageErrorList, DeleteAction, IngoreAction);
                    continue;
                }
                // Any other widget fails only when OriginalDataSource is set and no file exists at
                // that path; a widget with an empty OriginalDataSource is not reported.
                if (!string.IsNullOrEmpty(widgetItem.OriginalDataSource) && !FileHelper.IsExistFile(widgetItem.OriginalDataSource))
                {
                    SingleErrorData md = new SingleErrorData()
                    {
                        WidgetContainerUuid = WidgetContainerUuid,
                        WidgetUuid = widgetItem.Uuid,
                        FileName = widgetItem.DataSource,
                        FilePath = widgetItem.OriginalDataSource,
                        Type = widgetItem.Type
                    };
                    SetMediaDataToPageErrorList(sceneUuid, md, PublishErrorType.MediaNotExist, pageErrorList, DeleteAction, IngoreAction);
                }
            }
        }


        /// <summary>
        /// 检查office是否能转换为图片
        /// 通过检查当个元素的ImagePaths数量来判断
        /// </summary>
        /// <param name="widgetItem"></param>
        /// <param name="sceneUuid"></param>
        /// <param name="widgetContainerUuid"></param>
        /// <param name="pageErrorList"></param>
        /// <param name="DeleteAction"></param>
        /// <param name="IngoreAction"></param>
        private void CheckOfficeToImage(WidgetData widgetItem, Guid sceneUuid, Guid widgetContainerUuid, ObservableCollection<PageErrorData> pageErrorList, Action<ErrorContent> DeleteAction, Action<ErrorContent> IngoreAction)
        {
            // The widget passes only when Office metadata exists and lists at least one converted
            // image path; missing metadata or zero paths yield an OfficeAnalysisFailed error.
            OfficeData officeData = widgetItem.GetMetadata<OfficeData>();
            if (officeData != null && officeData.ImagePaths.Count > 0)
            {
                return;
            }
            SingleErrorData md = new SingleErrorData()
            {
                WidgetContainerUuid = widgetContainerUuid,
                WidgetUuid = widgetItem.Uuid,
                FileName = widgetItem.DataSource,
                FilePath = widgetItem.OriginalDataSource,
                Type = widgetItem.Type
            };
            SetMediaDataToPageErrorList(sceneUuid, md, PublishErrorType.OfficeAnalysisFailed, pageErrorList, DeleteAction, IngoreAction);
        }


        /// <summary>
        /// 判断Steam Media为空
        /// </summary>
        /// <param name="widgetItem"></param>
        /// <param name="sceneUuid"></param>
        /// <param name="widgetContainerUuid"></param>
        /// <param name="pageErrorList"></param>
        /// <param name="DeleteAction"></param>
        /// <param name="IngoreAction"></param>
        private void CheckStreamMediaAddressIsEmpty(WidgetData widgetItem, Guid sceneUuid, Guid widgetContainerUuid, ObservableCollection<PageErrorData> pageErrorList, Action<ErrorContent> DeleteAction, Action<ErrorContent> IngoreAction)
        {
            // Without stream-media metadata the widget is not checked. Otherwise the URL fails
            // when it is empty, whitespace only, or longer than MAX_ADDRESS_LENGTH: a
            // 65537-character URL fails and a 65536-character one passes.
            SteamMediaData steamMediaData = widgetItem.GetMetadata<SteamMediaData>();
            if (steamMediaData == null || (!string.IsNullOrWhiteSpace(steamMediaData.ModelData.Url) && steamMediaData.ModelData.Url.Length <= MAX_ADDRESS_LENGTH))
            {
                return;
            }

            SingleErrorData md = new SingleErrorData()
            {
                WidgetContainerUuid = widgetContainerUuid,
                WidgetUuid = widgetItem.Uuid,
                FileName = widgetItem.DataSource,
                FilePath = widgetItem.OriginalDataSource,
                Type = widgetItem.Type
            };
            SetMediaDataToPageErrorList(sceneUuid, md, PublishErrorType.StreamMediaAddressIsEmpty, pageErrorList, DeleteAction, IngoreAction);
        }


        /// <summary>
        /// 判断RSS为空
        /// </summary>
        /// <param name="widgetItem"></param>
        /// <param name="sceneUuid"></param>
        /// <param name="widgetContainerUuid"></param>
        /// <param name="pageErrorList"></param>
        /// <param name="DeleteAction"></param>
        /// <param name="IngoreAction"></param>
        private void CheckRssAddressIsEmpty(WidgetData widgetItem, Guid sceneUuid, Guid widgetContainerUuid, ObservableCollection<PageErrorData> pageErrorList, Action<ErrorContent> DeleteAction, Action<ErrorContent> IngoreAction)
        {
            // The RSS check needs the metadata to exist but validates the widget's DataSource, not
            // a metadata field, with the same blank and length rule as the stream check.
            RssMediaInfo rssMediaData = widgetItem.GetMetadata<RssMediaInfo>();
            if (rssMediaData == null || (!string.IsNullOrWhiteSpace(widgetItem.DataSource) && widgetItem.DataSource.Length <= MAX_ADDRESS_LENGTH))
            {
                return;
            }
            SingleErrorData md = new SingleErrorData()
            {
                WidgetContainerUuid = widgetContainerUuid,
                WidgetUuid = widgetItem.Uuid,
                FileName = widgetItem.DataSource,
                FilePath = widgetItem.OriginalDataSource,
                Type = widgetItem.Type
            };
            SetMediaDataToPageErrorList(sceneUuid, md, PublishErrorType.RssAddressIsEmpty, pageErrorList, DeleteAction, IngoreAction);
        }

        /// <summary>
        /// 判断Html为空
        /// </summary>
        /// <param name="widgetItem"></param>
        /// <param name="sceneUuid"></param>
        /// <param name="widgetContainerUuid"></param>
        /// <param name="pageErrorList"></param>
        /// <param name="DeleteAction"></param>
        /// <param name="IngoreAction"></param>
        private void CheckHtmlAddressIsEmpty(WidgetData widgetItem, Guid sceneUuid, Guid widgetContainerUuid, ObservableCollection<PageErrorData> pageErrorList, Action<ErrorContent> DeleteAction, Action<ErrorContent> IngoreAction)
        {
            // HTML widgets need no metadata; the address is DataSource itself and must be
            // non-blank and at most MAX_ADDRESS_LENGTH characters.
            if (!string.IsNullOrWhiteSpace(widgetItem.DataSource) && widgetItem.DataSource.Length <= MAX_ADDRESS_LENGTH)
            {
                return;
            }

            SingleErrorData md = new SingleErrorData()
            {
                WidgetContainerUuid = widgetContainerUuid,
                WidgetUuid = widgetItem.Uuid,
                FileName = widgetItem.DataSource,
                FilePath = widgetItem.OriginalDataSource,
                Type = widgetItem.Type
            };
            SetMediaDataToPageErrorList(sceneUuid, md, PublishErrorType.HtmlAddressIsEmpty, pageErrorList, DeleteAction, IngoreAction);
        }

        private const int MAX_ADDRESS_LENGTH = 65536; // 最大数据库长度

        /// <summary>
        /// 判断背景音频文件
        /// </summary>
        public void GetMediaNotExsit_AudioListData(Guid sceneUuid, Border border, ObservableCollection<PageErrorData> pageErrorList, Action<ErrorContent> DeleteAction, Action<ErrorContent> IngoreAction)
        {
            // A page border without an audio list adds no errors. Each background track whose
            // originalDataSource is set but missing on disk becomes a MediaNotExist item typed as
            // AUDIO, with no container or widget Uuid.
            AudioListData audioListData = border.AudioListData;
            if (audioListData == null)
            {
                return;
            }
            foreach (AudioDetail currentAudioDetail in audioListData.audioList)
            {
                if (!string.IsNullOrEmpty(currentAudioDetail.originalDataSource) && !FileHelper.IsExistFile(currentAudioDetail.originalDataSource))
                {
                    SingleErrorData md = new SingleErrorData()
                    {
                        FileName = currentAudioDetail.dataSource,
                        FilePath = currentAudioDetail.originalDataSource,
                        Type = MediaTypeEnum.AUDIO.ToString()
                    };
                    SetMediaDataToPageErrorList(sceneUuid, md, PublishErrorType.MediaNotExist, pageErrorList, DeleteAction, IngoreAction);
                }
            }
        }

        private void SetMediaDataToPageErrorList(Guid sceneUuid, SingleErrorData md, PublishErrorType errorType, ObservableCollection<PageErrorData> pageErrorList, Action<ErrorContent> DeleteAction, Action<ErrorContent> IngoreAction)
        {
            // Finds the scene's entry, which GetPlayListEmpty creates for every scene when it runs
            // first, as ProgramCheckTask and ProgramCheckTask_ScheduleProgram do.
            PageErrorData pageErrorData = pageErrorList.FirstOrDefault(p => p.SceneUuid == sceneUuid);
            if (pageErrorData == null)
            {
                pageErrorData = new PageErrorData()
                {
                    SceneUuid = sceneUuid,
                    PageName = "default"
                };
            }
            // At most one error per type per scene; further items of that type join its
            // ErrorDataLists. Example: two missing videos in one scene give one MediaNotExist
            // error with two items.
            ErrorContent errorContent = pageErrorData.Errors.FirstOrDefault(p => p.PublishErrorType == errorType);
            if (errorContent == null)
            {
                errorContent = new ErrorContent(errorType, pageErrorData)
                {
                    DeleteAction = DeleteAction,
                    IngoreAction = IngoreAction
                };
                pageErrorData.Errors.Add(errorContent);
            }
            errorContent.ErrorDataLists.Add(md);
        }
        #endregion 检查素材是否存在

        #region 检查设备是否支持发布HDMI
        /// <summary>
        /// 检查设备是否支持发布HDMI
        /// </summary>
        public void GetIsHDMIINSupport(PlayListData playListModel, brireria.Core.Device.Model.Device.DeviceModel deviceModel, ObservableCollection<PageErrorData> pageErrorList, Action<ErrorContent> DeleteAction, Action<ErrorContent> IngoreAction)
        {
            // Returns without errors when the device or its SFConfig is missing; HDMI widgets are
            // reported only when the device's PlayManager.MediaHdmi setting is false.
            if (playListModel == null || deviceModel == null || deviceModel.SFConfig == null)
            {
                return;
            }
            if (!deviceModel.SFConfig.ConfigInfo.PlayManager.MediaHdmi)
            {
                foreach (var sceneItem in playListModel.SceneItems.ToList())
                {
                    GetHDMI_WidgetContainers(sceneItem.Uuid, sceneItem.Page.WidgetContainers, pageErrorList, DeleteAction,IngoreAction);
                }
            }
        }

        private void GetHDMI_WidgetContainers(Guid sceneUuid, ObservableCollection<WidgetContainerData> WidgetContainers, ObservableCollection<PageErrorData> pageErrorList, Action<ErrorContent> DeleteAction, Action<ErrorContent> IngoreAction)
        {
            foreach (WidgetContainerData widgetContainerItem in WidgetContainers.ToList())
            {
                if (widgetContainerItem.Contents == null)
                {
                    continue;
                }
                GetHDMI_Widgets(sceneUuid, widgetContainerItem.Uuid, widgetContainerItem.Contents.Widgets, pageErrorList, DeleteAction, IngoreAction);
            }
        }

        private void GetHDMI_Widgets(Guid sceneUuid, Guid WidgetContainerUuid, ObservableCollection<WidgetData> Widgets, ObservableCollection<PageErrorData> pageErrorList, Action<ErrorContent> DeleteAction, Action<ErrorContent> IngoreAction)
        {
            // Widgets with a null Type are skipped; each HDMI widget becomes an item of the
            // scene's single UnSupportHDMI error.
            foreach (WidgetData widgetItem in Widgets.ToList())
            {
                if (widgetItem.Type != null)
                {
                    if (widgetItem.Type == MediaTypeEnum.HDMI.ToString())
                    {
                        SingleErrorData md = new SingleErrorData()
                        {
                            WidgetContainerUuid = WidgetContainerUuid,
                            WidgetUuid = widgetItem.Uuid,
                            FileName = widgetItem.DataSource,
                            FilePath = widgetItem.OriginalDataSource,
                            Type = widgetItem.Type
                        };
                        SetMediaDataToPageErrorList(sceneUuid, md, PublishErrorType.UnSupportHDMI, pageErrorList, DeleteAction, IngoreAction);
                    }
                }
            }
        }
        #endregion 检查设备是否支持发布HDMI

        /// <summary>
        /// Collects the error-free entries into a list first, because removing items from an
        /// ObservableCollection while enumerating it would throw.
        /// </summary>
        private void CleanPageErrorList(ObservableCollection<PageErrorData> pageErrorList)
        {
            foreach (var p in pageErrorList.Where(p => !p.Errors.Any()).ToList())
            {
                pageErrorList.Remove(p);
            }
        }

        #region 节目发布校验 忽略继续发布操作

        public void OnProgramCheckIgnoreAction(ErrorContent errorContent)
        {
            // Ignoring an UnSupportHDMI error sets IsIgnoreHdmi. The next ProgramCheck of the
            // same playlist and device then skips the HDMI check. A change of playlist or device
            // clears the flag again.
            if (errorContent.PublishErrorType == PublishErrorType.UnSupportHDMI)
            {
                IsIgnoreHdmi = true;
            }
            // Iterates a copy because entries are removed from _pageErrorList inside the loop. The
            // error leaves whichever entry holds it, and an entry left with no errors is dropped,
            // which keeps listed pages always holding errors.
            _pageErrorList.ToList().ForEach(pageErrorData =>
            {
                if (pageErrorData.Errors.Remove(errorContent))
                {
                    if (pageErrorData.Errors.Count == 0)
                    {
                        _pageErrorList.Remove(pageErrorData);
                    }
                }
            });
            // Recomputes both buttons: ignoring the last non-OverSpec error can re-enable batch
            // publish, and ignoring the last error enables both.
            SetIsProgramPublishBtnEnable();
        }

        #endregion 节目发布校验 忽略继续发布操作

        #region 进度表发布校验 忽略继续发布操作

        /// <summary>
        /// Sets IsIgnoreHdmi for every ignored error type, where the playlist handler does so only
        /// for UnSupportHDMI. The playlist entry is found through the PlayListUuid of the error's
        /// page entry; if nothing matches, the method returns before the button update.
        /// </summary>
        public void OnScheduleCheckIgnoreAction(ErrorContent errorContent)
        {
            IsIgnoreHdmi = true;
            string playListUuid = errorContent.PageErrorData.PlayListUuid;
            ScheduleErrorData md = _scheduleErrorList
                .FirstOrDefault(p => p.PlayListUuid == playListUuid);
            if (md == null)
            {
                return;
            }
            md.PageErrors.ToList().ForEach(pageErrorData =>
            {
                if (pageErrorData.Errors.Remove(errorContent))
                {
                    if (pageErrorData.Errors.Count == 0)
                    {
                        md.PageErrors.Remove(pageErrorData);
                    }
                }
            });
            // A playlist left with no page errors is removed from the schedule list, so an empty
            // list again means the schedule passed.
            if (md.PageErrors.Count == 0)
            {
                _scheduleErrorList.Remove(md);
            }

            SetIsSchedulePublishBtnEnable();
        }

        #endregion 进度表发布校验 忽略继续发布操作
    }
}
