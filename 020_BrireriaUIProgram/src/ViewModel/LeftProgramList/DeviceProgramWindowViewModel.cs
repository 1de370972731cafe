/*
 * Lists the programs stored on the selected device page by page and, on confirm, turns the chosen
 * one into a new local playlist entry and queues a task to import its content from the device.
 * Search and refresh reset the page counter and call GetDeviceProgramLoadMore, which clears the
 * list on the first page, asks DeviceProgramService for 20 items and appends the mapped results in
 * its callback. Confirm runs CreateNewProgram, which stamps identity and import fields, gives the
 * program a name unused locally and stores a copy. It then records a tracking event and, only on
 * success, adds an import task and invokes CreateNewProgramAction. Device changes from the tree
 * are pushed into both services through SetService, so later requests target that device.
 */
using BLL.Program;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using Brireria.Base.TrackingPoint;
using Brireria.Base.TrackingPoint.Helper;
using Brireria.Base.TrackingPoint.Models.Enums;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models;
using Brireria.Bll.Model.Device;
using Brireria.Bll.Program;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.ProgramImport;
using Brireria.UI.Common.ViewModel;
using Microsoft.Practices.Composite;
using Microsoft.Practices.Composite.Presentation.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using brireria.Core.Device.Model.Publish;
using Brireria.Base.Log;
using Brireria.Core.ProgramImport.Model;

namespace Brireria.UI.Program.ViewModel.LeftProgramList
{
    internal class DeviceProgramWindowViewModel : UiDeviceSelectedViewModel
    {
        /// <summary>
        /// Local playlist entries, loaded once in the constructor and used only by CheckProgramName
        /// to detect name clashes.
        /// </summary>
        private readonly List<PlayListData> _localPlayList;

        private ObservableCollection<PlayListData> _deviceProgram;

        private PlayListData _selectDeviceProgram;

        /// <summary>
        /// Next page to request, 1-based: refresh sets it to 1 and each response with Code 0
        /// advances it by one.
        /// </summary>
        private int page = 1;

        /// <summary>
        /// Set true by a refresh and false when a page returns no list or fewer than 20 items, so a
        /// caller can stop asking for more.
        /// </summary>
        public bool HasMoreData = false;
        public bool isScrollData = false;
        public DeviceProgramWindowViewModel(DeviceModel deviceModel) : base(true)
        {
            RefreshDeviceProgram = new DelegateCommand<object>(OnRefreshDeviceProgram, arg => true);

            ConfirmCommand = new DelegateCommand<object>(OnConfirmCommand, arg => true);

            ProgramRowCheckCommand = new DelegateCommand<object>(OnProgramRowCheckCommand, arg => true);
            DeviceProgram = new ObservableCollection<PlayListData>();
            _localPlayList = PlayListService.Instance.GetPlayListDatas();
            DeviceModel = deviceModel;
            // Points both services at the initial device before any list request is made.
            SetService();
        }

        private void OnProgramRowCheckCommand(object obj)
        {
        }

        public ObservableCollection<PlayListData> DeviceProgram
        {
            get => _deviceProgram;
            set => SetProperty(ref _deviceProgram, value);
        }

        /// <summary>
        /// Keeps the IsSelected flag in step with this property: the old item is cleared before the
        /// new one is set, so only the current selection carries the flag through this setter.
        /// </summary>
        public PlayListData SelectDeviceProgram
        {
            get => _selectDeviceProgram;
            set
            {
                if (_selectDeviceProgram != null)
                    _selectDeviceProgram.IsSelected = false;

                SetProperty(ref _selectDeviceProgram, value);

                if (value != null)
                    value.IsSelected = true;
            }
        }

        public DeviceModel DeviceModel { get; set; }

        private bool _isShowOverlay;
        public bool IsShowOverlay
        {
            get => _isShowOverlay;
            set => SetProperty(ref _isShowOverlay, value);
        }

        private bool _isPlay;
        public bool ISPlay
        {
            get => _isPlay;
            set => SetProperty(ref _isPlay, value);
        }

        private ICommand _searchDeviceProgram;
        private string _searchKeyword = "";

        public ICommand SearchDeviceProgram => _searchDeviceProgram ??= new DelegateCommand<object>(OnSearchDeviceProgram, arg => true);
        public void OnSearchDeviceProgram(object obj)
        {
            string keyword = obj.ToString() ?? "";
            // Searching again with the same keyword does not reload; an explicit reload goes
            // through OnRefreshDeviceProgram, which reuses the stored keyword.
            if (_searchKeyword == keyword)
            {
                return;
            }

            _searchKeyword = keyword;

            GetDeviceProgramRefresh(keyword);
        }

        /// <summary>
        /// 初始化加载和下拉刷新
        /// </summary>
        /// <param name="keyword"></param>
        private void GetDeviceProgramRefresh(string keyword = "")
        {
            // Starting over from page 1 makes GetDeviceProgramLoadMore clear the list before
            // fetching.
            page = 1;
            HasMoreData = true;

            GetDeviceProgramLoadMore(keyword);
        }

        /// <summary>
        /// 上拉加载更多
        /// </summary>
        /// <param name="keyword"></param>
        public void GetDeviceProgramLoadMore(string keyword = "")
        {
            // Captured before the request so that only a first-page load clears the collection.
            bool bStart = page == 1;

            // The page size of 20 must match the 20 used for HasMoreData in the callback, or
            // paging would stop early or continue past the end.
            var param = new Dictionary<string, string>
            {
                { "page", page.ToString() },
                { "pageSize", "20" },
                { "sourceList", "0,4,5,6" },  // 新系统中"自编节目(source=3)"降级为待启用"VP节目(source=0)"
                { "sortType", "0" },
                { "sortOrder", "DESC" }
            };

            if (!string.IsNullOrWhiteSpace(keyword))
            {
                param.Add("completeKeyword", keyword);
            }

            if (bStart)
            {
                // The list is cleared at once, before the asynchronous request returns, so a
                // refresh shows an empty list until the data arrives.
                DeviceProgram?.Clear();
            }

            DeviceProgramService.Instance.GetDeviceProgramList(result =>
            {
                // On a non-zero code the page counter and HasMoreData stay unchanged, so the same
                // page can be asked for again; the overlay is still hidden below.
                if (result.Code == 0)
                {
                    // The page advances as soon as Code is 0, even if the list is then null.
                    // Example: a first response with 20 items leaves page 2 and HasMoreData true;
                    // a second with 7 items leaves page 3 and HasMoreData false.
                    ++page;
                    var infoList = result?.Data?.programInfos;
                    if (infoList == null)
                    {
                        HasMoreData = false;
                        IsShowOverlay = false;
                        return;
                    }

                    HasMoreData = infoList.Count >= 20;

                    var lstProgram = new List<PlayListData>();
                    foreach (var programInfo in infoList)
                    {
                        if (programInfo?.programBaseInfo != null)
                        {
                            // The base info is round-tripped through JSON into programInfoData,
                            // then again into PlayListData, so fields with matching names are
                            // copied; the lines below then override the display fields.
                            var programInfoData = iJsonConvert.DeserializeObject<programInfoData>(iJsonConvert.SerializeObject(programInfo?.programBaseInfo));
                            if (programInfoData != null)
                            {
                                var program = iJsonConvert.DeserializeObject<PlayListData>(iJsonConvert.SerializeObject(programInfoData));
                                program.ProgramId = programInfo.id ?? "";
                                program.Name = programInfo.name ?? "";
                                // A size that formats as "0 B" shows "---". Duration is divided by
                                // 1000 before formatting, and a result of "00:00" also shows
                                // "---".
                                program.OwnFileSize = ByteConverter.FormatBytes(programInfoData.size) == "0 B" ? "---" : ByteConverter.FormatBytes(programInfoData.size);
                                program.Duration = FormatSeconds.FormatSecondsConvert(programInfoData.duration / 1000) == "00:00" ? "---" : FormatSeconds.FormatSecondsConvert(programInfoData.duration / 1000);
                                // "---" appears only when both sides are 0; a single zero still
                                // shows, for example "0×1080".
                                if (programInfoData.width == 0 && programInfoData.height == 0)
                                {
                                    program.Resolution = "---";
                                }
                                else
                                {
                                    program.Resolution = $"{programInfoData.width}×{programInfoData.height}";
                                }
                                program.Thumbpath = programInfo?.thumbnailUrl ?? "";
                                program.StatusCode = programInfo.statusCode;
                                lstProgram.Add(program);
                            }
                        }
                    }
                    // Items are appended as one batch after the whole page is mapped, so later
                    // pages add to what earlier pages loaded.
                    DeviceProgram?.AddRange(lstProgram);
                }
                // The overlay is hidden for any response code, including failures.
                IsShowOverlay = false;
            }, param);
        }

        public ICommand RefreshDeviceProgram { get; }
        public void OnRefreshDeviceProgram(object obj)
        {
            // The overlay is shown here and hidden by the load callback once the service answers.
            IsShowOverlay = true;
            GetDeviceProgramRefresh(_searchKeyword);
        }

        /// <summary>
        /// Returns the device name unchanged if no local entry has it. Otherwise it appends "_"
        /// plus the localized duplicate text, then a counter from 2 upward until the name is free.
        /// Example: with "Ad" and "Ad_&lt;text&gt;" both present, the result is "Ad_&lt;text&gt;2".
        /// If _localPlayList is null, the first check fails, the loop runs once and the result is
        /// proName plus the suffix.
        /// </summary>
        private string CheckProgramName(PlayListData selectProgram)
        {
            string proName = selectProgram.Name;
            if (_localPlayList != null && !_localPlayList.Any(item => item.Name == proName))
            {
                return proName;
            }

            int copyIndex = 1;
            string newName;
            do
            {
                string suffix = "_" + ResourceDictionaryManager.GetResource("Program_DuplicateText");
                var indexSuffix = copyIndex == 1 ? "" : $"{copyIndex}";
                newName = proName + suffix + indexSuffix;
                copyIndex++;
            } while (_localPlayList != null && _localPlayList.Any(item => item.Name == newName));

            return newName;
        }

        /// <summary>
        /// 创建新节目
        /// </summary>
        /// <param name="selectProgram"></param>
        /// <returns></returns>
        public bool CreateNewProgram(PlayListData selectProgram)
        {
            // The passed-in object is changed in place (Uuid, time, SN, Importing status and a
            // unique Name), so the caller sees these values afterwards. The stored object is a
            // copy with Thumbpath cleared; if the copy fails, the original, thumbnail URL
            // included, is stored. The result is AddPlayList's return value.
            selectProgram.Uuid = System.Guid.NewGuid().ToString();
            selectProgram.DesktopCreatetime = System.DateTime.Now;
            selectProgram.ImportBySn = DeviceModel.Sn ?? "";
            selectProgram.ImportTaskStatus = (int)ProgramImportFromDeviceTaskStatus.Importing;

            selectProgram.Name = CheckProgramName(selectProgram);

            var newProgram = iJsonConvert.CopyObject<PlayListData>(selectProgram);
            if (newProgram != null)
                newProgram.Thumbpath = string.Empty;
            else
                NLogHelper.LogInfo("CreateNewProgram PlayListData转换失败");

            return PlayListService.Instance.AddPlayList(newProgram ?? selectProgram);
        }

        /// <summary>
        /// 添加单节目导入任务
        /// </summary>
        /// <param name="selectProgram"></param>
        private void ProgramInfo(PlayListData selectProgram)
        {
            // The task starts waiting with no fail code.
            ProgramImportFromDeviceTask newProgramImportFromDeviceTask = new ProgramImportFromDeviceTask(
                DeviceModel.Sn,  //设备SN
                selectProgram.Uuid,  //需要导入的本地节目Uuid
                selectProgram, //设备节目的所有属性对象
                selectProgram.ProgramId,  //设备节目的Id
                ProgramImportFromDeviceTaskStatus.Wait, //任务的操作状态
                ProgramImportFromDeviceFailCode.None); //操作任务失败的原因
            // The task links the device SN, the new local Uuid and the device program id, so the
            // importer can fill the local entry created by CreateNewProgram.
            ProgramImportFromDeviceTaskManager.Instance.AddTask(newProgramImportFromDeviceTask);
        }

        /// <summary>
        ///创建新节目回调事件
        /// </summary>
        public Action<string, int, bool, string> CreateNewProgramAction { get; set; }
        public ICommand ConfirmCommand { get; set; }
        public ICommand ProgramRowCheckCommand { get; set; }
        /// <summary>
        /// Only PlayListData arguments are acted on. The tracking event is recorded for both
        /// outcomes, with isCreate and a failure reason, while the import task and callback follow
        /// only a successful create.
        /// </summary>
        private void OnConfirmCommand(object obj)
        {
            if (obj is PlayListData selectProgram)
            {
                var isCreate = CreateNewProgram(selectProgram);
                var terminalType = OperationTypeConverter.ToTerminalTypeString(TerminalType.Tplayer);
                var solutionSizeType = "指定终端";
                // Properties are built lazily through the lambda; Height and Width are cast to int
                // and the device model id is turned into a string.
                TrackingPointManager.Instance.TryTrackProgramManagement(
                    ProgramManagementOperationType.DeviceImportProgram,
                    () => TrackingPointBuilder.BuildDeviceImportProgramProperties(
                        terminalType,
                        DeviceModel?.Sn ?? "",
                        selectProgram.Name,
                        (int)selectProgram.Height,
                        (int)selectProgram.Width,
                        solutionSizeType,
                        isCreate,
                        isCreate ? "" : "播放盒导入，创建本地节目或入库失败",
                        DeviceModel?.ModelId.ToString() ?? "")
                );
                if (isCreate)
                {
                    ProgramInfo(selectProgram);
                    // The callback gets the new Uuid twice, with -1 and true; the same Uuid is
                    // also the one the queued task uses.
                    CreateNewProgramAction?.Invoke(selectProgram.Uuid, -1, true, selectProgram.Uuid);
                }
                else
                {
                    NLogHelper.LogWarn("播放盒导入，创建本地节目或入库失败");
                }
            }
        }

        /// <summary>
        /// Only device nodes change DeviceModel and the service targets; the current list is not
        /// reloaded here.
        /// </summary>
        protected override void OnTreeItemSelectChanged(TreeItemModel model)
        {
            if (model is TreeDeviceItemModel treeDeviceItemModel)
            {
                DeviceModel = treeDeviceItemModel.DeviceModel;
                SetService();
            }
        }

        private void SetService()
        {
            PlayListService.Instance.SetDeviceModel(DeviceModel);
            DeviceProgramService.Instance.SetDeviceModel(DeviceModel);
        }
    }
}
