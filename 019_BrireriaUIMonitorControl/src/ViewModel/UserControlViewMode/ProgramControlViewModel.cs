/*
 * Backs a play-management panel. Tab 0 lists the programs stored on the selected device, with type
 * filters, a debounced search, single and bulk delete, clear-all, play, and local and removable
 * storage figures; other tabs pass load and apply to commands injected from outside. A device
 * change enters through OnUpdateDeviceModel, which hands the device to the service singletons,
 * refreshes storage and then runs the search, whose callbacks fill DeviceProgram and the per-type
 * counts. The four mutually exclusive IsChecked flags are the shared state that GetCurrentType,
 * the list title and every reload read. OnLoaded and OnUnLoad must pair up so play-status messages
 * update row status only while the view is loaded.
 */
#region

using System.Collections.ObjectModel;
using System.IO;
using System.Resources;
using System.Windows;
using System.Windows.Input;
using Base.MessageCenter;
using Config;
using Microsoft.Practices.Composite.Presentation.Commands;
using NodaTime;
using Brireria.Base.Log;
using Brireria.Base.Network.Http;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models;
using Brireria.Bll.Device;
using Brireria.Bll.Device.Control;
using Brireria.Bll.JTTraffic;
using Brireria.Bll.Program;
using brireria.Core.Device.Control.PlayControl.Model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Model.Publish;
using Brireria.Core.Device.Program.Model;
using Brireria.Core.Device.WebSocketChannel.Model.Program;
using Brireria.Core.Program.Model.Data;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Device.ViewModel;
using Brireria.UI.MonitorControl.Models;
using Brireria.UI.MonitorControl.ViewModel.Home;
using Brireria.UI.Resource;
using File = System.IO.File;

#endregion


namespace Brireria.UI.MonitorControl.ViewModel.UserControlViewMode;

public class ProgramControlViewModel : AbsSettingControlViewModel
{
    /// <summary>
    /// Placeholder text for a size, duration or resolution the device did not report; on JT devices
    /// a placeholder duration is replaced by an empty string after the row is added.
    /// </summary>
    private const string DefaultSymbol = "---";

    /// <summary>
    /// Called by RefreshDeviceProgramType with the type just queried, so the view can follow the
    /// active filter.
    /// </summary>
    public Action<DeviceProgramType> SelectListTypeAction { get; set; }
    /// <summary>
    /// Public flag that the GetDeviceProgram callback resets to false once a list response has been
    /// handled, whether or not it succeeded.
    /// </summary>
    public bool IsLoading = false;

    /// <summary>
    /// Receives IsAllSelected from RefreshSelect and false from RefreshDeviceProgramType, keeping
    /// the grid's header checkbox in step with the row selections.
    /// </summary>
    public Action<bool> DataGridHeaderAllCheckAction { get; set; }

    private int _uniformGridColumns;

    /// <summary>
    /// UniformGrid的列数
    /// </summary>
    public int UniformGridColumns
    {
        get => _uniformGridColumns;
        set => SetProperty(ref _uniformGridColumns, value);
    }

    /// <summary>
    /// 更新UniformGrid的列数
    /// </summary>
    public void UpdateUniformGridColumns(bool isWindowMaximized)
    {
        // 根据窗口状态设置列数
        // 窗口最大化：显示3列
        // 窗口普通状态：显示2列
        UniformGridColumns = isWindowMaximized ? 3 : 2;
        NLogHelper.LogDebug("更新 UniformGrid 列数为：" + UniformGridColumns.ToString());
    }

    /// <summary>
    /// The device whose programs are listed; SetThumbnail and OnClear dereference it, so it must be
    /// set before a list response is processed or the clear dialog is opened.
    /// </summary>
    private DeviceModel _currentDevice;

    public DeviceModel CurrentDevice
    {
        get => _currentDevice;
        set => SetProperty(ref _currentDevice, value);
    }

    /// <summary>
    /// Three-state indicator (Loading, Success, Error) for the storage read-back area, written by
    /// DiskReadBackCommand and UpdateStorageInfo.
    /// </summary>
    private LoadType _diskLoadType;

    public LoadType DiskLoadType
    {
        get => _diskLoadType;
        set => SetProperty(ref _diskLoadType, value);
    }

    /// <summary>
    /// Expression-bodied, so every read of the property builds a new command instead of caching one
    /// like the ??= commands below; UpdateStorageInfo already sets the same DiskLoadType values, so
    /// the outer assignments produce the same final state.
    /// </summary>
    public ICommand DiskReadBackCommand => new DelegateCommand<object>(async _ =>
    {
        DiskLoadType = LoadType.Loading;
        bool isSuccess = await UpdateStorageInfo();
        DiskLoadType = isSuccess ? LoadType.Success : LoadType.Error;
    }, _ => true);

    /// <summary>
    /// 更新播放列表控件的回调
    /// </summary>
    private Action<MonitorHomeSettingUpdateInfo> onUpdateParentHandle;

    /// <summary>
    /// Tab 0 has nothing to apply, so the parent is told straight away to hide its Apply button;
    /// the handler is kept so the SelectedTabIndex setter can show or hide that button on later tab
    /// changes.
    /// </summary>
    public override void SetOnUpdateParentHandle(Action<MonitorHomeSettingUpdateInfo> onUpdateParentHandle)
    {
        base.SetOnUpdateParentHandle(onUpdateParentHandle);
        onUpdateParentHandle?.Invoke(new MonitorHomeSettingUpdateInfo() { IsShowApplyBtn = false });
        this.onUpdateParentHandle = onUpdateParentHandle;
    }

    /// <summary>
    /// async void entry point for a device change. On tab 0 it resets the filter visibility, sets
    /// the default filter, points the services at the device, reloads storage and starts a search.
    /// On other tabs it only records the device, marks the program list stale if the device
    /// changed, and reruns the injected load command, so returning to tab 0 reloads through the
    /// SelectedTabIndex setter.
    /// </summary>
    protected override async void OnUpdateDeviceModel(DeviceModel deviceModel)
    {
        if (deviceModel != null)
        {
            if (SelectedTabIndex == 0)
            {
                // The list is reloaded right here, so any pending stale mark from a device change
                // on another tab is dropped.
                _programListNeedsReload = false;
                CurrentDevice = deviceModel;
                AllTypeCountVisibility = true;
                // Monitoring-control devices offer only the program and partial-update filters;
                // others offer all, program and schedule. Setting an IsChecked flag also unchecks
                // the other three and rebuilds the title.
                if (CurrentDevice.GetIsSupportMonitoringControl())
                {
                    ProgramTypeIsChecked = true;
                    IsJtDevice = true;
                    AllTypeVisibility = false;
                    ProgramTypeVisibility = true;
                    ScheduleTypeVisibility = false;
                    PartialUpdateTypeVisibility = true;
                }
                else
                {
                    AllTypeIsChecked = true;
                    IsJtDevice = false;
                    AllTypeVisibility = true;
                    ProgramTypeVisibility = true;
                    ScheduleTypeVisibility = true;
                    PartialUpdateTypeVisibility = false;
                }

                // When the device config is absent, playManager is null and the visibility chosen
                // above stays; only an explicit GetProgramCount of false hides the type filters
                // and their counts.
                PlayManager playManager = CurrentDevice.SFConfig?.ConfigInfo.PlayManager;
                if (playManager != null && !playManager.GetProgramCount)
                {
                    ProgramTypeVisibility = false;
                    ScheduleTypeVisibility = false;
                    PartialUpdateTypeVisibility = false;
                    AllTypeCountVisibility = false;
                }

                // Both services get the device before the storage read and search below, because
                // those requests go through the services.
                PlayControlService.Instance.SetDeviceModel(deviceModel);
                DeviceProgramService.Instance.SetDeviceModel(deviceModel);
                // UpdateStorageInfo also clears DeviceProgram and toggles the loading flag; the
                // search runs only after it finishes and refills the list 300 ms later.
                await UpdateStorageInfo();
                SearchDeviceProgram.Execute(null);
            }
            else
            {
                // Only a different device makes the program list stale; re-selecting the same
                // device on another tab leaves the loaded list in place.
                if (CurrentDevice != deviceModel)
                {
                    CurrentDevice = deviceModel;
                    DeviceProgramService.Instance.SetDeviceModel(deviceModel);
                    _programListNeedsReload = true;
                }

                PlayControlService.Instance.SetDeviceModel(deviceModel);
                PartialUpdateService.Instance.SetDeviceModel(deviceModel);
                // The load command stays null until SetPlayControlLoadDataCommand is called, so
                // nothing is loaded for the other tabs before then.
                if (_playControlLoadDataCommand != null && _playControlLoadDataCommand.CanExecute(null))
                {
                    _playControlLoadDataCommand.Execute(null);
                }
            }
        }
        else
        {
            // A null device changes no state, so the previous device's list and storage figures
            // stay visible.
            NLogHelper.LogDebug("选中分组不支持播放功能");
        }
    }

    /// <summary>
    /// Set when the device changes while a tab other than 0 is shown; the SelectedTabIndex setter
    /// checks it on returning to tab 0 and, if set, re-runs OnUpdateDeviceModel, which clears it.
    /// </summary>
    private bool _programListNeedsReload;

    public ProgramControlViewModel()
    {
        DeviceProgram = new ObservableCollection<PlayListData>();
        // Removing before adding keeps each handler registered at most once for this instance,
        // even if this code runs again.
        CommonAppConfig.AppLanguageChanged -= LanguageChanged;
        CommonAppConfig.AppLanguageChanged += LanguageChanged;
        CommonAppConfig.AppThemeTypeChanged -= ThemeTypeChanged;
        CommonAppConfig.AppThemeTypeChanged += ThemeTypeChanged;
    }

    /// <summary>
    /// Re-reads storage so StorageInfos and the capacity properties are set again after a theme
    /// switch.
    /// </summary>
    private void ThemeTypeChanged(object sender, AppThemeType e)
    {
        OnGetStoreSpace(new object());
    }

    /// <summary>
    /// Both the list title and the capacity text come from localized resources, and unnamed
    /// removable storage gets a localized generated name, so all of them are rebuilt in the new
    /// language.
    /// </summary>
    private void LanguageChanged(object sender, LanguageType e)
    {
        UpdateProgramListTitle();
        OnGetStoreSpace(new object());
    }

    #region 页面可见性属性

    private bool _partialUpdateTypeVisibility = false;

    /// <summary>
    /// 局部更新可见性
    /// </summary>
    public bool PartialUpdateTypeVisibility
    {
        get => _partialUpdateTypeVisibility;
        set => SetProperty(ref _partialUpdateTypeVisibility, value);
    }

    private bool _scheduleTypeVisibility = false;

    /// <summary>
    /// 时间表任务可见性
    /// </summary>
    public bool ScheduleTypeVisibility
    {
        get => _scheduleTypeVisibility;
        set => SetProperty(ref _scheduleTypeVisibility, value);
    }

    private bool _programTypeVisibility = false;

    /// <summary>
    /// 节目任务可见性
    /// </summary>
    public bool ProgramTypeVisibility
    {
        get => _programTypeVisibility;
        set => SetProperty(ref _programTypeVisibility, value);
    }

    private bool _allTypeVisibility = false;

    /// <summary>
    /// 全部任务可见性
    /// </summary>
    public bool AllTypeVisibility
    {
        get => _allTypeVisibility;
        set => SetProperty(ref _allTypeVisibility, value);
    }

    /// <summary>
    /// Besides showing the count badges, this flag decides whether UpdateProgramListTitle appends
    /// "(count)" to the title.
    /// </summary>
    private bool _allTypeCountVisibility = false;

    /// <summary>
    /// 全部任务可见性（包含数量）
    /// </summary>
    public bool AllTypeCountVisibility
    {
        get => _allTypeCountVisibility;
        set => SetProperty(ref _allTypeCountVisibility, value);
    }

    #endregion 页面可见性属性

    #region 页面选中状态属性

    private bool _programTypeIsChecked = false;

    /// <summary>
    /// 节目任务是否选中
    /// </summary>
    public bool ProgramTypeIsChecked
    {
        get => _programTypeIsChecked;
        set
        {
            // Setting a flag true sets the other three false; those setters receive false and do
            // not cascade further. Setting a flag false changes nothing else, so all four can be
            // false, in which case GetCurrentType falls back to all.
            SetProperty(ref _programTypeIsChecked, value);
            if (value)
            {
                PartialUpdateTypeIsChecked = ScheduleTypeIsChecked = AllTypeIsChecked = !value;
                UpdateProgramListTitle();
            }
        }
    }

    private bool _allTypeIsChecked = false;

    /// <summary>
    /// 全部任务是否选中
    /// </summary>
    public bool AllTypeIsChecked
    {
        get => _allTypeIsChecked;
        set
        {
            SetProperty(ref _allTypeIsChecked, value);
            if (value)
            {
                PartialUpdateTypeIsChecked = ScheduleTypeIsChecked = ProgramTypeIsChecked = !value;
                UpdateProgramListTitle();
            }
        }
    }

    private bool _scheduleTypeIsChecked = false;

    /// <summary>
    /// 时间表任务是否选中
    /// </summary>
    public bool ScheduleTypeIsChecked
    {
        get => _scheduleTypeIsChecked;
        set
        {
            SetProperty(ref _scheduleTypeIsChecked, value);
            if (value)
            {
                PartialUpdateTypeIsChecked = ProgramTypeIsChecked = AllTypeIsChecked = !value;
                UpdateProgramListTitle();
            }
        }
    }

    private bool _partialUpdateTypeIsChecked = false;

    /// <summary>
    /// 局部更新是否选中
    /// </summary>
    public bool PartialUpdateTypeIsChecked
    {
        get => _partialUpdateTypeIsChecked;
        set
        {
            SetProperty(ref _partialUpdateTypeIsChecked, value);
            if (value)
            {
                ScheduleTypeIsChecked = ProgramTypeIsChecked = AllTypeIsChecked = !value;
                UpdateProgramListTitle();
            }
        }
    }

    #endregion 页面选中状态属性

    private string _programListTitle;

    public string ProgramListTitle
    {
        get => _programListTitle;
        set => SetProperty(ref _programListTitle, value);
    }

    private bool _isJtDevice;

    /// <summary>
    /// 是否是JT设备
    /// </summary>
    public bool IsJtDevice
    {
        get => _isJtDevice;
        set => SetProperty(ref _isJtDevice, value);
    }

    /// <summary>
    /// Each write recomputes UsedDiskCapacity and the formatted capacity text from both fields.
    /// Storage handling writes Total first, then Available, so the last recomputation sees both new
    /// values. Example: Total 31.25 and Available 10.5 give Used 20.75 and the template filled with
    /// "10.50" and "31.25".
    /// </summary>
    private double _availableDiskCapacity;

    public double AvailableDiskCapacity
    {
        get => _availableDiskCapacity;
        set
        {
            _availableDiskCapacity = value;
            UsedDiskCapacity = Math.Round(TotalDiskCapacity - AvailableDiskCapacity, 2);
            StringDiskCapacity =
                string.Format(ResourceDictionaryManager.GetResource("StringDiskCapacity"),
                    $"{AvailableDiskCapacity:F2}", $"{TotalDiskCapacity:F2}");
            RaisePropertyChanged();
        }
    }

    // 磁盘容量总大小
    private double _totalDiskCapacity = 1;

    public double TotalDiskCapacity
    {
        get => _totalDiskCapacity;
        set
        {
            _totalDiskCapacity = value;
            UsedDiskCapacity = Math.Round(TotalDiskCapacity - AvailableDiskCapacity, 2);
            StringDiskCapacity =
                string.Format(ResourceDictionaryManager.GetResource("StringDiskCapacity"),
                    $"{AvailableDiskCapacity:F2}", $"{TotalDiskCapacity:F2}");
            RaisePropertyChanged();
        }
    }

    private double _usedDiskCapacity;

    public double UsedDiskCapacity
    {
        get => _usedDiskCapacity;
        set
        {
            _usedDiskCapacity = value;
            RaisePropertyChanged();
        }
    }

    private string _stringDiskCapacity;

    public string StringDiskCapacity
    {
        get => _stringDiskCapacity;
        set
        {
            _stringDiskCapacity = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Holds only non-LOCAL storages (removable or external); LOCAL entries are summed into the
    /// capacity properties instead. It is replaced by a new sorted list after filling, because
    /// Clear and Add on a List raise no change notification.
    /// </summary>
    private List<StorageInfo> _storageInfos = [];

    /// <summary>
    /// 获取设备存储空间信息
    /// </summary>
    public List<StorageInfo> StorageInfos
    {
        get => _storageInfos;
        set
        {
            _storageInfos = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// True when at least one non-local storage was reported in the last successful storage read.
    /// </summary>
    private bool _hasUDisk;

    /// <summary>
    /// 设备是否有U盘或可用存储器
    /// </summary>
    public bool HasUDisk
    {
        get => _hasUDisk;
        set => SetProperty(ref _hasUDisk, value);
    }

    /// <summary>
    /// Expression-bodied like DiskReadBackCommand, so each read yields a new command instance.
    /// </summary>
    public ICommand GetStoreSpaceCommand => new DelegateCommand<object>(OnGetStoreSpace, _ => true);

    // 获取存储信息
    public void OnGetStoreSpace(object obj)
    {
        // Callback version of GetStorageInfo, with the same grouping, naming and sorting, but it
        // leaves DiskLoadType and IsProgramListLoading alone and returns nothing; on failure it
        // only logs and the previous figures stay.
        PlayControlService.Instance.GetStorageInfo(result =>
        {
            if (result != null && result.IsSuccess && result.Data != null)
            {
                NLogHelper.LogDebug("获取存储信息成功");
                double totalSize = 0;
                double freeSize = 0;
                // StorageInfos is cleared and refilled in place, then replaced below if anything
                // was added.
                StorageInfos.Clear();

                // Counts only unnamed non-local storages, so names are numbered in arrival order:
                // the first unnamed one gets the localized prefix plus 1, the second plus 2; named
                // ones keep their names and do not advance the counter.
                int index = 0;
                foreach (var storageInfo in result.Data.StorageInfos)
                {
                    // 本地存储
                    if (storageInfo.Type == "LOCAL")
                    {
                        totalSize += storageInfo.DiskTotalSize;
                        freeSize += storageInfo.DiskAvailableSize;
                    }
                    // 非本地存储
                    else
                    {
                        // 如果名称为空
                        if (string.IsNullOrEmpty(storageInfo.Name))
                        {
                            storageInfo.Name =
                                ResourceDictionaryManager.GetResource("PlayList_OtherStore") +
                                (++index);
                        }

                        StorageInfos.Add(storageInfo);
                    }
                }

                // Byte totals are converted to GiB by dividing by 1024³ = 1,073,741,824 and
                // rounded to two places; for example 16,106,127,360 bytes becomes 15.00.
                TotalDiskCapacity = Math.Round(totalSize / (1024.0 * 1024 * 1024), 2);
                AvailableDiskCapacity = Math.Round(freeSize / (1024.0 * 1024 * 1024), 2);

                if (StorageInfos.Count > 0)
                {
                    // OrderByDescending on a bool puts IsExtend == true first, and a null IsExtend
                    // counts as false; LINQ ordering is stable, so the device's order is kept
                    // within each group.
                    HasUDisk = true;
                    // U盘向上排，外置存储向下排
                    StorageInfos =  StorageInfos.OrderByDescending(a => a.IsExtend == true).ToList();
                }
                else
                {
                    HasUDisk = false;
                }
            }
            else
            {
                NLogHelper.LogDebug("获取存储信息失败");
            }
        });
    }

    /// <summary>
    /// Public page number, reset to 2 whenever a search or a type switch starts a new query.
    /// </summary>
    public int page = 2;

    /// <summary>
    /// Clears the visible list and wraps GetStorageInfo in the loading flag and DiskLoadType,
    /// returning whether storage was read; callers on tab 0 then run a search to refill the list.
    /// </summary>
    private async Task<bool> UpdateStorageInfo()
    {
        IsProgramListLoading = true;
        DeviceProgram?.Clear();
        DiskLoadType = LoadType.Loading;
        var resultData = await GetStorageInfo();
        if (resultData)
        {
            DiskLoadType = LoadType.Success;
        }
        else
        {
            DiskLoadType = LoadType.Error;
        }

        IsProgramListLoading = false;

        return resultData;
    }


    public async Task<bool> GetStorageInfo()
    {
        try
        {
            // Turns the callback-based service call into an awaitable result; the await below
            // completes only when the service invokes the callback, and a failed or empty result
            // is passed as null.
            TaskCompletionSource<ResultData<StorageJson>> tcs = new();
            PlayControlService.Instance.GetStorageInfo(result =>
            {
                if (result != null && result.IsSuccess && result.Data != null)
                {
                    tcs.SetResult(result);
                }
                else
                {
                    tcs.SetResult(null);
                    NLogHelper.LogDebug("获取存储信息失败");
                }
            });

            var resultData = await tcs.Task;
            // A null here means the callback rejected the result, so the storage figures are left
            // as they were.
            if (resultData == null)
            {
                return false;
            }

            NLogHelper.LogDebug("获取存储信息成功");

            double totalSize = 0;
            double freeSize = 0;
            StorageInfos.Clear();

            int index = 0;
            // Data is non-null here because the callback passes on only successful results that
            // carry data.
            foreach (var storageInfo in resultData.Data.StorageInfos)
            {
                // 本地存储
                if (storageInfo.Type == "LOCAL")
                {
                    totalSize += storageInfo.DiskTotalSize;
                    freeSize += storageInfo.DiskAvailableSize;
                }
                // 非本地存储
                else
                {
                    // 如果名称为空
                    if (string.IsNullOrEmpty(storageInfo.Name))
                    {
                        storageInfo.Name =
                            ResourceDictionaryManager.GetResource("PlayList_OtherStore") + (++index);
                    }

                    StorageInfos.Add(storageInfo);
                }
            }

            TotalDiskCapacity = Math.Round(totalSize / (1024.0 * 1024 * 1024), 2);
            AvailableDiskCapacity = Math.Round(freeSize / (1024.0 * 1024 * 1024), 2);

            if (StorageInfos.Count > 0)
            {
                HasUDisk = true;
                // U盘向上排，外置存储向下排
                StorageInfos = StorageInfos.OrderByDescending(a => a.IsExtend == true).ToList();
            }
            else
            {
                HasUDisk = false;
            }

            return true;
        }
        catch (Exception e)
        {
            NLogHelper.LogError("获取存储信息失败: " + e.Message + e.StackTrace);
            return false;
        }
    }

    /// <summary>
    /// Each count setter rebuilds the title, so one count response rebuilds it four times; only the
    /// count matching the checked filter appears in the title.
    /// </summary>
    private int _totalCount;

    public int TotalCount
    {
        get => _totalCount;
        set
        {
            SetProperty(ref _totalCount, value);
            UpdateProgramListTitle();
        }
    }

    private int _programCount;

    public int ProgramCount
    {
        get => _programCount;
        set
        {
            SetProperty(ref _programCount, value);
            UpdateProgramListTitle();
        }
    }

    private int _scheduleCount;

    public int ScheduleCount
    {
        get => _scheduleCount;
        set
        {
            SetProperty(ref _scheduleCount, value);
            UpdateProgramListTitle();
        }
    }

    private int _partialUpdateCount;

    public int PartialUpdateCount
    {
        get => _partialUpdateCount;
        set
        {
            SetProperty(ref _partialUpdateCount, value);
            UpdateProgramListTitle();
        }
    }

    /// <summary>
    /// Keyword used by refresh, delete and type-switch reloads; the search command takes its
    /// keyword from its parameter instead.
    /// </summary>
    private string _searchText;

    public string SearchText
    {
        get => _searchText;
        set => SetProperty(ref _searchText, value);
    }

    /// <summary>
    /// Rows bound to the grid; list callbacks, deletes and play-status messages change it in place,
    /// and Identifier is kept unique among rows that have one.
    /// </summary>
    private ObservableCollection<PlayListData> _deviceProgram;

    public ObservableCollection<PlayListData> DeviceProgram
    {
        get => _deviceProgram;
        set => SetProperty(ref _deviceProgram, value);
    }

    private PlayListData _selectDeviceProgram;

    public PlayListData SelectDeviceProgram
    {
        get => _selectDeviceProgram;
        set => SetProperty(ref _selectDeviceProgram, value);
    }


    private bool _areAllItemsSelected;

    public bool AreAllItemsSelected
    {
        get => _areAllItemsSelected;
        set => SetProperty(ref _areAllItemsSelected, value);
    }

    private bool _isShowOverlay;

    public bool IsShowOverlay
    {
        get => _isShowOverlay;
        set => SetProperty(ref _isShowOverlay, value);
    }

    /// <summary>
    /// Set by each list response: true when it carried 20 or more items, false when it carried
    /// fewer or none.
    /// </summary>
    public bool HasMoreData;

    public bool isScrollData;

    /// <summary>
    /// 节目刷新事件是否可用
    /// </summary>
    private bool _isProgramListBtnEnabled = true;

    public bool IsProgramListBtnEnabled
    {
        get => _isProgramListBtnEnabled;
        set => SetProperty(ref _isProgramListBtnEnabled, value);
    }

    /// <summary>
    /// 节目刷新按钮是否旋转
    /// </summary>
    private bool _isProgramListBtnRotating;

    public bool IsProgramListBtnRotating
    {
        get => _isProgramListBtnRotating;
        set => SetProperty(ref _isProgramListBtnRotating, value);
    }

    /// <summary>
    /// 节目列表是否正在加载
    /// </summary>
    private bool _isProgramListLoading;

    public bool IsProgramListLoading
    {
        get => _isProgramListLoading;
        set => SetProperty(ref _isProgramListLoading, value);
    }

    /// <summary>
    /// 节目列表是否错误
    /// </summary>
    private bool _isProgramListError;

    public bool IsProgramListError
    {
        get => _isProgramListError;
        set => SetProperty(ref _isProgramListError, value);
    }

    /// <summary>
    /// 节目列表错误信息
    /// </summary>
    private string _ProgramListErrorMsg;

    public string ProgramListErrorMsg
    {
        get => _ProgramListErrorMsg;
        set => SetProperty(ref _ProgramListErrorMsg, value);
    }

    private ICommand _searchDeviceProgram;

    /// <summary>
    /// Cached with ??=, unlike the expression-bodied commands above, so OnUpdateDeviceModel and
    /// OnReadBack execute the same instance the view binds to.
    /// </summary>
    public ICommand SearchDeviceProgram => _searchDeviceProgram ??=
        new DelegateCommand<object>(OnSearchDeviceProgram, _ => true);

    private CancellationTokenSource _cancellationTokenSource;

    /// <summary>
    /// Debounced search: each call cancels the pending delay of the previous one, so only the last
    /// call within 300 ms runs. Example: calls at 0 ms and 100 ms cancel the first; the query runs
    /// about 400 ms in, with the second keyword. Passing the token to ContinueWith also drops the
    /// continuation when cancelled.
    /// </summary>
    public void OnSearchDeviceProgram(object obj)
    {
        // 对内容进行关键字处理
        var keyword = "";
        // A null or empty parameter becomes an empty keyword, which searches without a filter.
        if (obj != null && !string.IsNullOrEmpty(obj.ToString()))
        {
            keyword = obj.ToString();
        }

        NLogHelper.LogDebug("搜索设备程序关键字：" + keyword);

        // 销毁之前的token对象
        _cancellationTokenSource?.Cancel();

        // 重置token对象
        _cancellationTokenSource = new CancellationTokenSource();
        TimeSpan delayTimeSpan = TimeSpan.FromMilliseconds(300);
        var cancellationToken = _cancellationTokenSource.Token;

        Task.Delay(delayTimeSpan, cancellationToken).ContinueWith(t =>
        {
            if (!t.IsCanceled)
            {
                page = 2; //设置为初始值
                GetDeviceProgramRequest requestParam = new()
                {
                    ProgramType = GetCurrentType(),
                    CompleteKeyword = keyword,
                };
                // Counts are zeroed before the requests so the title shows 0 until the count
                // response arrives; a failed count request leaves them at 0.
                TotalCount = ScheduleCount = ProgramCount = PartialUpdateCount = 0;
                NLogHelper.LogDebug("滚轮查询不清除");
                // 查询前先清空 等待查询之后替换
                Application.Current.Dispatcher.Invoke(() => { DeviceProgram?.Clear(); });
                
                // The list and count requests are sent together and finish independently; each
                // callback updates only its own part.
                GetDeviceProgram(GetDeviceProgramRequest.ToDictionary(requestParam));
                GetProgramCounts(keyword);
                Application.Current.Dispatcher.Invoke(() => { RefreshDeviceProgramType(requestParam.ProgramType); });
            }
        }, cancellationToken).ConfigureAwait(false);
    }


    /// <summary>
    /// 获取各类节目查询数量
    /// </summary>
    /// <param name="key"></param>
    public void GetProgramCounts(string key = null)
    {
        // A fixed source list is sent with every count request; only the keyword varies.
        DeviceProgramCountRequest request = new DeviceProgramCountRequest()
        {
            SourceList = "0,1,3,4,5,6,7",
            CompleteKeyword = key
        };

        DeviceProgramService.Instance.GetDeviceProgramCounts(delegate(ResultData<ProgramCountInfo> result)
        {
            // Counts are applied only for Code 0 with data; on any other response they keep their
            // previous values.
            if (result is { Code: 0, Data: not null })
            {
                TotalCount = result.Data.AllCount;
                ProgramCount = result.Data.ProgramCount;
                ScheduleCount = result.Data.ScheduleCount;
                PartialUpdateCount = result.Data.PartialUpdateCount;
            }
        }, request);
    }

    /// <summary>
    /// Requests one list for the given query parameters. With isDelete true the response replaces
    /// the rows; with false it is appended. Each item becomes a row in one of three ways: full base
    /// info, identifier only, or a partial update with neither; items matching none are skipped.
    /// The overlay is hidden whatever the outcome.
    /// </summary>
    public void GetDeviceProgram(Dictionary<string, string> paramInfo, Boolean isDelete = true)
    {
        NLogHelper.LogDebug("开始获取节目列表");

        DeviceProgramService.Instance.GetDeviceProgramList(delegate(ResultData<DevicePlayListData> result)
        {
            NLogHelper.LogDebug("获取节目列表");
            if (result.Code == 0)
            {
                if (isDelete)
                {
                    DeviceProgram?.Clear();
                }

                List<ProgramInfo> programInfos = result?.Data?.programInfos;
                if (programInfos == null || programInfos.Count == 0)
                {
                    HasMoreData = false;
                    IsShowOverlay = false;
                    return;
                }

                // A response of 20 or more items is taken to mean further data may exist.
                if (programInfos.Count >= 20)
                {
                    HasMoreData = true;
                }
                else
                {
                    HasMoreData = false;
                }

                foreach (ProgramInfo item in programInfos)
                {
                    if (item?.programBaseInfo != null)
                    {
                        ProgramBaseInfo programBaseInfo = item?.programBaseInfo;
                        if (programBaseInfo == null)
                        {
                            continue;
                        }

                        PlayListData programDetaile = new PlayListData();
                        programDetaile.Width = programBaseInfo.width;
                        programDetaile.Height = programBaseInfo.height;

                        programDetaile.Uuid = programBaseInfo.uuid;
                        programDetaile.Identifier = item.identifier;
                        programDetaile.ProgramId = item.id ?? "";
                        programDetaile.Name = item.name ?? "";
                        programDetaile.DeviceProgramType = item.programType;
                        // A size that formats as "0 B" is treated as unknown and shown as the
                        // placeholder.
                        if (ByteConverter.FormatBytes(programBaseInfo.size) == "0 B")
                        {
                            NLogHelper.LogDebug("没有找到文件大小，默认--");
                            programDetaile.OwnFileSize = DefaultSymbol;
                        }
                        else
                        {
                            programDetaile.OwnFileSize = ByteConverter.FormatBytes(programBaseInfo.size);
                        }

                        // The duration is divided by 1000, so it is treated as milliseconds, and
                        // formatted once as seconds; a formatted result of "00:00" is shown as the
                        // placeholder.
                        programDetaile.Duration =
                            FormatSeconds.FormatSecondsConvert(programBaseInfo.duration / 1000) == "00:00"
                                ? DefaultSymbol
                                : FormatSeconds.FormatSecondsConvert(programBaseInfo.duration / 1000);

                        // Only when both dimensions are 0 is the resolution unknown; a single zero
                        // still prints, for example "1920×0".
                        if (programBaseInfo.width == 0 && programBaseInfo.height == 0)
                        {
                            NLogHelper.LogDebug("没有找到分辨率，默认--");
                            programDetaile.Resolution = DefaultSymbol;
                        }
                        else
                        {
                            programDetaile.Resolution = $"{programBaseInfo.width}×{programBaseInfo.height}";
                        }

                        SetThumbnail(programDetaile, item); 
                        programDetaile.StatusCode = item.statusCode;
                        programDetaile.IsSchedule = item.programBaseInfo.isSchedule;
                        // A row with the same Identifier is removed first, so the newer data wins
                        // and the row moves to the end of the list instead of appearing twice.
                        if (DeviceProgram.Count(a => a.Identifier == programDetaile.Identifier) > 0)
                        {
                            NLogHelper.LogDebug("已存在相同的节目，不添加：" + programDetaile.Identifier);
                            DeviceProgram.Remove(DeviceProgram.FirstOrDefault(a =>
                                a.Identifier == programDetaile.Identifier));
                        }

                        // Every row calls back into RefreshSelect when its selection changes,
                        // which keeps the Clear button and the header checkbox current.
                        programDetaile.SelectedAction = RefreshSelect;

                        DeviceProgram?.Add(programDetaile);
                        if (IsJtDevice && programDetaile.Duration == DefaultSymbol)
                        {
                            programDetaile.Duration = string.Empty;
                        }
                    }
                    else if (!string.IsNullOrEmpty(item.identifier))
                    {
                        NLogHelper.LogDebug("老设备节目：" + item.identifier);
                        PlayListData programDetaile = new PlayListData();
                        programDetaile.Identifier = item.identifier;
                        programDetaile.Name = item.name ?? "";
                        programDetaile.StatusCode = item.statusCode;
                        programDetaile.DeviceProgramType = item.programType;
                        programDetaile.IsSchedule = false;
                        programDetaile.OwnFileSize = DefaultSymbol;
                        programDetaile.Duration = DefaultSymbol;
                        programDetaile.Resolution = DefaultSymbol;
                        // SetThumbnail below always overwrites this path, with an empty path on
                        // monitoring-control devices and otherwise with the item's URL or the same
                        // default image.
                        programDetaile.Thumbpath = "/UI.Resource;component/Image/Common/mediaLoad.png";

                        SetThumbnail(programDetaile, item);

                        if (DeviceProgram.Count(a => a.Identifier == programDetaile.Identifier) > 0)
                        {
                            NLogHelper.LogDebug("已存在相同的节目，不添加：" + programDetaile.Identifier);
                            DeviceProgram.Remove(DeviceProgram.FirstOrDefault(a =>
                                a.Identifier == programDetaile.Identifier));
                        }

                        programDetaile.SelectedAction = RefreshSelect;

                        DeviceProgram?.Add(programDetaile);
                        if (IsJtDevice && programDetaile.Duration == DefaultSymbol)
                        {
                            programDetaile.Duration = string.Empty;
                        }
                    }
                    else if (item.programType == DeviceProgramType.partialUpdate)
                    {
                        PlayListData programDetaile = new PlayListData();
                        programDetaile.Name = item.name ?? "";
                        programDetaile.StatusCode = 1;
                        programDetaile.OwnFileSize = DefaultSymbol;
                        programDetaile.Duration = string.Empty;
                        programDetaile.DeviceProgramType = item.programType;
                        SetThumbnail(programDetaile, item);

                        programDetaile.SelectedAction = RefreshSelect;
                        DeviceProgram?.Add(programDetaile);
                    }
                }

                IsShowOverlay = false;
            }
            else
            {
                IsShowOverlay = false;
            }

            // ClearButtonIsEnabled is computed, so the view must be told to re-evaluate it
            // whenever the rows change.
            RaisePropertyChanged("ClearButtonIsEnabled");
            IsLoading = false;

            NLogHelper.LogDebug("结束获取节目列表");
        }, paramInfo);
    }

    /// <summary>
    /// Thumbnail choice: monitoring-control devices get no image; others use the escaped thumbnail
    /// URL when it is a well-formed absolute URI, and fall back to the bundled default image
    /// otherwise.
    /// </summary>
    private void SetThumbnail(PlayListData programDetaile, ProgramInfo item)
    {
        if (CurrentDevice.GetIsSupportMonitoringControl())
        {
            programDetaile.Thumbpath = string.Empty;
            return;
        }

        if (!string.IsNullOrEmpty(item.thumbnailUrl))
        {
            string thumbnailUrl = URLEscapeDataStringHelper.GetEscapeDataString(item.thumbnailUrl);
            if (thumbnailUrl != null && Uri.IsWellFormedUriString(thumbnailUrl, UriKind.Absolute))
            {
                programDetaile.Thumbpath = thumbnailUrl;
                return;
            }
        }

        NLogHelper.LogDebug("没有找到缩略图,使用默认图片");

        programDetaile.Thumbpath = "/UI.Resource;component/Image/Common/mediaLoad.png";
    }

    /// <summary>
    /// True when any row is selected; false for an empty or null list.
    /// </summary>
    public bool ClearButtonIsEnabled => DeviceProgram?.Any(x => x.IsSelected) ?? false;


    /// <summary>
    /// False for an empty or null list; otherwise true only when no row is unselected. Example: 3
    /// rows with 2 selected gives false, and all 3 selected gives true.
    /// </summary>
    public bool IsAllSelected => DeviceProgram?.Count == 0 ? false : !DeviceProgram?.Any(x => !x.IsSelected) ?? false;


    /// <summary>
    /// Runs when a row's selection changes and after deletes, updating the Clear button and pushing
    /// IsAllSelected to the header checkbox.
    /// </summary>
    public void RefreshSelect()
    {
        RaisePropertyChanged("ClearButtonIsEnabled");
        DataGridHeaderAllCheckAction.Invoke(IsAllSelected);
    }

    private ICommand _refreshDeviceProgram;

    public ICommand RefreshDeviceProgram => _refreshDeviceProgram ??=
        new DelegateCommand<object>(OnRefreshDeviceProgram, _ => true);

    /// <summary>
    /// Reloads the current filter with SearchText, replacing the rows; the overlay shown here is
    /// hidden by the list callback. The counts and page number are left unchanged.
    /// </summary>
    public void OnRefreshDeviceProgram(object obj)
    {
        IsShowOverlay = true;
        GetDeviceProgramRequest requestParam = new();
        requestParam.ProgramType = GetCurrentType();
        if (!string.IsNullOrEmpty(SearchText))
        {
            requestParam.CompleteKeyword = SearchText;
        }
        GetDeviceProgram(GetDeviceProgramRequest.ToDictionary(requestParam));
    }

    private ICommand _playCommand;
    private ICommand _deleteCommand;

    public ICommand PlayCommand => _playCommand ??= new DelegateCommand<object>(OnPlayCommand, _ => true);

    /// <summary>
    /// Asks the device to play the chosen row by identifier; on success the rows are marked
    /// locally, the played one with 1 and all others with 0, without waiting for a play-status
    /// message.
    /// </summary>
    public void OnPlayCommand(object obj)
    {
        if (obj is not PlayListData playListData)
        {
            return;
        }

        Dictionary<string, string> param = new()
        {
            { "identifier", playListData.Identifier }
        };
        PlayControlService.Instance.StartPlay(result =>
        {
            if (result.IsSuccess)
            {
                NLogHelper.LogDebug("播放成功");
                // The loop runs backwards, but it only assigns StatusCode and never removes rows,
                // so the order has no effect on the result.
                for (int i = DeviceProgram.Count - 1; i >= 0; i--)
                {
                    //遍历播放列表
                    PlayListData x = DeviceProgram[i];
                    if (playListData.Identifier == x.Identifier)
                    {
                        x.StatusCode = 1;
                    }
                    else
                    {
                        x.StatusCode = 0;
                    }
                }
            }
            else
            {
                NLogHelper.LogDebug("播放失败");
            }
        }, playListData.Identifier);
    }

    public ICommand DeleteCommand => _deleteCommand ??= new DelegateCommand<object>(OnDeleteCommand, _ => true);


    /// <summary>
    /// Deletes one row after confirmation. A partial update is sent as its numeric Name; if Name is
    /// not an integer the error is logged and the request still goes out without that entry. Any
    /// other row is sent as a name and identifier pair.
    /// </summary>
    public void OnDeleteCommand(object obj)
    {
        if (obj is not PlayListData playListData)
        {
            return;
        }

        ShowDialogWindow(DialogType.Cancel,
            ResourceDictionaryManager.GetResource("Control_ProgramDeleteWarning"),
            ResourceDictionaryManager.GetResource("Control_ProgramDeleteTips"),
            delegate
            {
                SolutionListData solutionListData = new SolutionListData();
                if (playListData.DeviceProgramType == DeviceProgramType.partialUpdate)
                {
                    try
                    {
                        solutionListData.PartialUpdates.Add(Convert.ToInt32(playListData.Name));
                    }
                    catch (Exception ex)
                    {
                        NLogHelper.LogError("PartialUpdates Add Exception" + ex.Message + ex.StackTrace);
                    }
                }
                else
                {
                    solutionListData.Solutions.Add(new SolutionData
                    {
                        name = playListData.Name,
                        identifier = playListData.Identifier
                    });
                }

                // On success: recount with the current keyword, reload the active filter, re-read
                // storage, update the selection state, tell other listeners with the deleted
                // solutions (partial-update ids are not included), and rebuild the title.
                DeviceProgramService.Instance.Delete(solutionListData, delegate(ResultData<object> result)
                {
                    if (result.IsSuccess)
                    {
                        NLogHelper.LogDebug("删除成功");
                        
                        GetProgramCounts(SearchText);
                        
                        RefreshCuurentList();
                        OnGetStoreSpace(null);
                        RefreshSelect();
                        MessageCenter.Instance.Publish("DEVICE_PLAY_Count_CHANGED",
                            new MessageEventArgs("DEVICE_PLAY_Count_CHANGED", solutionListData.Solutions));
                        UpdateProgramListTitle();
                    }
                    else
                    {
                        NLogHelper.LogDebug("删除失败");
                    }
                });
            }, delegate { NLogHelper.LogDebug("用户取消操作"); });
    }

    private ICommand _AreAllItemsSelectedCommand;

    public ICommand AreAllItemsSelectedCommand =>
        _AreAllItemsSelectedCommand ??= new DelegateCommand<object>(OnAreAllItemsSelected, _ => true);

    /// <summary>
    /// Deletes every selected row after one confirmation, splitting them into partial-update ids
    /// and name/identifier pairs as the single delete does. Here Convert.ToInt32 is not wrapped, so
    /// a non-numeric partial-update Name throws out of this method before the dialog is shown.
    /// </summary>
    public void OnAreAllItemsSelected(object obj)
    {
        NLogHelper.LogDebug("进行多选删除");
        if (DeviceProgram == null || DeviceProgram.Count == 0)
        {
            NLogHelper.LogDebug("列表为空");
            return;
        }

        SolutionListData solutionListData = new SolutionListData();
        foreach (PlayListData item in DeviceProgram)
        {
            if (item.IsSelected)
            {
                if (item.DeviceProgramType == DeviceProgramType.partialUpdate)
                {
                    solutionListData.PartialUpdates.Add(Convert.ToInt32(item.Name));
                }
                else
                {
                    solutionListData.Solutions.Add(new SolutionData
                    {
                        name = item.Name,
                        identifier = item.Identifier
                    });
                }
            }
        }

        // Nothing selected means no dialog and no request.
        if (solutionListData.Solutions.Count <= 0 && solutionListData.PartialUpdates.Count <= 0)
        {
            NLogHelper.LogDebug("未选择节目进行删除");
            return;
        }

        ShowDialogWindow(DialogType.Cancel,
            ResourceDictionaryManager.GetResource("Control_ProgramDeleteWarning"),
            ResourceDictionaryManager.GetResource("Control_ProgramDeleteTips"),
            delegate
            {
                DeviceProgramService.Instance.Delete(solutionListData, delegate(ResultData<object> result)
                {
                    if (result.IsSuccess)
                    {
                        NLogHelper.LogDebug("删除成功");
                        // With every row selected, the list is cleared at once; RefreshCuurentList
                        // below then reloads it from the device. The counts are requested without
                        // the search keyword.
                        if (IsAllSelected)
                        {
                            DeviceProgram.Clear();
                        }

                        GetProgramCounts();
                        
                        RefreshCuurentList();
                        OnGetStoreSpace(null);
                        RefreshSelect();
                        MessageCenter.Instance.Publish("DEVICE_PLAY_Count_CHANGED",
                            new MessageEventArgs("DEVICE_PLAY_Count_CHANGED", solutionListData.Solutions));
                    }
                    else
                    {
                        NLogHelper.LogDebug("删除失败");
                    }
                });
            }, delegate { NLogHelper.LogDebug("用户取消操作"); });
    }

    private ICommand _ClearCommand;

    public ICommand ClearCommand => _ClearCommand ??= new DelegateCommand<object>(OnClear, _ => true);

    /// <summary>
    /// Offers two clear choices whose texts depend on whether the device supports monitoring
    /// control; the requests are the same for both device kinds. Choice 0 calls
    /// DeleteDeviceAllMediaNotContainPlay and, on success, removes only rows whose StatusCode is
    /// not 1. Any other choice calls DeleteAllMedia and empties the list.
    /// </summary>
    public void OnClear(object obj)
    {
        ObservableCollection<DialogSelectTypeViewModel.DialogSelectedItem> dialogSelectTypes = new();
        if (CurrentDevice.GetIsSupportMonitoringControl())
        {
            dialogSelectTypes.Add(new DialogSelectTypeViewModel.DialogSelectedItem()
            {
                Index = 0,
                Content = ResourceDictionaryManager.GetResource("Control_ClearPartialUpdateTips")
            });
            dialogSelectTypes.Add(new DialogSelectTypeViewModel.DialogSelectedItem()
            {
                Index = 1,
                Content = ResourceDictionaryManager.GetResource("Control_ClearAllPartialUpdateTips")
            });
        }
        else
        {
            dialogSelectTypes.Add(new DialogSelectTypeViewModel.DialogSelectedItem()
            {
                Index = 0,
                Content = ResourceDictionaryManager.GetResource("Control_ClearProgramTips")
            });
            dialogSelectTypes.Add(new DialogSelectTypeViewModel.DialogSelectedItem()
            {
                Index = 1,
                Content = ResourceDictionaryManager.GetResource("Control_ClearAllProgramTips")
            });
        }

        ShowDialogSelectTypeWindow(DialogType.Warning,
            ResourceDictionaryManager.GetResource("Control_ClearTips"),
            dialogSelectTypes, dialogSelectedItem =>
            {
                if (dialogSelectedItem.Index == 0)
                {
                    DeviceProgramService.Instance.DeleteDeviceAllMediaNotContainPlay(result =>
                    {
                        if (result.IsSuccess)
                        {
                            List<SolutionData> solutions = new();
                            NLogHelper.LogDebug("删除成功");
                            ResultBox.Instance.ShowResult(
                                ResourceDictionaryManager.GetResource("Debug_SetSuccessTip").ToString(),
                                ResultType.Success);
                            // The rows are captured before removal so the published message can
                            // carry the names and identifiers of what was removed.
                            if (DeviceProgram != null)
                            {
                                //遍历播放列表
                                List<PlayListData> waitDeletePlayListData =
                                    DeviceProgram?.Where(x => x.StatusCode != 1).ToList();
                                waitDeletePlayListData?.ForEach(x => { DeviceProgram?.Remove(x); });
                                solutions = GetDeleteSolutionData(waitDeletePlayListData);
                            }

                            GetProgramCounts();
                            OnGetStoreSpace(null);
                            MessageCenter.Instance.Publish("DEVICE_PLAY_Count_CHANGED",
                                new MessageEventArgs("DEVICE_PLAY_Count_CHANGED", solutions));
                            UpdateProgramListTitle();
                        }
                        else
                        {
                            NLogHelper.LogDebug("删除失败");
                            ResultBox.Instance.ShowResult(
                                ResourceDictionaryManager.GetResource("Debug_SetFailedTip").ToString(),
                                ResultType.Error);
                        }
                    });
                }
                else
                {
                    DeviceProgramService.Instance.DeleteAllMedia(result =>
                    {
                        if (result.IsSuccess)
                        {
                            NLogHelper.LogDebug("删除成功");
                            ResultBox.Instance.ShowResult(
                                ResourceDictionaryManager.GetResource("Debug_SetSuccessTip").ToString(),
                                ResultType.Success);
                            // The deleted list must be built before DeviceProgram.Clear(), or the
                            // message would carry no solutions.
                            List<SolutionData> solutionDatas = GetDeleteSolutionData(DeviceProgram);
                            DeviceProgram?.Clear();
                            
                            GetProgramCounts();
                            
                            OnGetStoreSpace(null);
                            MessageCenter.Instance.Publish("DEVICE_PLAY_Count_CHANGED",
                                new MessageEventArgs("DEVICE_PLAY_Count_CHANGED", solutionDatas));
                            UpdateProgramListTitle();
                        }
                        else
                        {
                            NLogHelper.LogDebug("删除失败");
                            ResultBox.Instance.ShowResult(
                                ResourceDictionaryManager.GetResource("Debug_SetFailedTip").ToString(),
                                ResultType.Error);
                        }
                    });
                }

                // Raised right after the request is started, before its callback has changed the
                // rows.
                RaisePropertyChanged("ClearButtonIsEnabled");
            }, delegate { NLogHelper.LogDebug("用户取消操作"); });
    }

    private ICommand _getAllTypeDataCommand;

    public ICommand GetAllTypeDataCommand => _getAllTypeDataCommand ??=
        new DelegateCommand<object>(OnGetAllTypeData, _ => true);


    /// <summary>
    /// Leaves ProgramType at the request's default, unlike the three typed loaders below. Like
    /// them, it requests counts and the list with SearchText, resets page to 2, and notifies the
    /// view and header checkbox.
    /// </summary>
    private void OnGetAllTypeData(object obj)
    {
        NLogHelper.LogDebug("切换全部节目");
        GetDeviceProgramRequest requestParam = new();
        if (!string.IsNullOrEmpty(SearchText))
        {
            requestParam.CompleteKeyword = SearchText;
        }
        GetProgramCounts(SearchText);

        GetDeviceProgram(GetDeviceProgramRequest.ToDictionary(requestParam));
        page = 2; //设置为初始值
        RefreshDeviceProgramType(DeviceProgramType.all);
    }

    private ICommand _getProgramTypeDataCommand;

    public ICommand GetProgramTypeDataCommand => _getProgramTypeDataCommand ??=
        new DelegateCommand<object>(OnGetProgramTypeData, _ => true);

    private void OnGetProgramTypeData(object obj)
    {
        NLogHelper.LogDebug("切换节目");
        GetDeviceProgramRequest requestParam = new();
        if (!string.IsNullOrEmpty(SearchText))
        {
            requestParam.CompleteKeyword = SearchText;
        }
        GetProgramCounts(SearchText);

        requestParam.ProgramType = DeviceProgramType.program;
        GetDeviceProgram(GetDeviceProgramRequest.ToDictionary(requestParam));
        page = 2; //设置为初始值
        RefreshDeviceProgramType(DeviceProgramType.program);
    }

    private ICommand _getScheduleTypeDataCommand;

    public ICommand GetScheduleTypeDataCommand => _getScheduleTypeDataCommand ??=
        new DelegateCommand<object>(OnGetScheduleTypeData, _ => true);


    private void OnGetScheduleTypeData(object obj)
    {
        NLogHelper.LogDebug("切换排期节目");
        GetDeviceProgramRequest requestParam = new();
        if (!string.IsNullOrEmpty(SearchText))
        {
            requestParam.CompleteKeyword = SearchText;
        }
        GetProgramCounts(SearchText);

        requestParam.ProgramType = DeviceProgramType.schedule;
        GetDeviceProgram(GetDeviceProgramRequest.ToDictionary(requestParam));
        page = 2; //设置为初始值
        RefreshDeviceProgramType(DeviceProgramType.schedule);
    }

    private ICommand _getPartialUpdateTypeDataCommand;


    public ICommand GetPartialUpdateTypeDataCommand => _getPartialUpdateTypeDataCommand ??=
        new DelegateCommand<object>(OnGetPartialUpdateTypeData, _ => true);

    private void OnGetPartialUpdateTypeData(object obj)
    {
        NLogHelper.LogDebug("切换局部更新");
        GetDeviceProgramRequest requestParam = new();
        if (!string.IsNullOrEmpty(SearchText))
        {
            requestParam.CompleteKeyword = SearchText;
        }

        GetProgramCounts(SearchText);
        
        requestParam.ProgramType = DeviceProgramType.partialUpdate;
        GetDeviceProgram(GetDeviceProgramRequest.ToDictionary(requestParam));
        page = 2; //设置为初始值
        RefreshDeviceProgramType(DeviceProgramType.partialUpdate);
    }

    /// <summary>
    /// 获取当前节目类型
    /// </summary>
    public DeviceProgramType GetCurrentType()
    {
        // The flags are tested in the order program, all, schedule, partial update; if none is set
        // the result is all.
        return ProgramTypeIsChecked ? DeviceProgramType.program
            : AllTypeIsChecked ? DeviceProgramType.all
            : ScheduleTypeIsChecked ? DeviceProgramType.schedule
            : PartialUpdateTypeIsChecked ? DeviceProgramType.partialUpdate
            : DeviceProgramType.all;
    }

    /// <summary>
    /// Tells the view which type is shown, re-evaluates the Clear button and unchecks the header
    /// checkbox, since a new list starts with nothing selected.
    /// </summary>
    private void RefreshDeviceProgramType(DeviceProgramType deviceProgramType)
    {
        SelectListTypeAction?.Invoke(deviceProgramType);
        RaisePropertyChanged("ClearButtonIsEnabled");
        DataGridHeaderAllCheckAction?.Invoke(false);
    }

    /// <summary>
    /// Reruns the loader of the checked filter, so after a delete the list, counts and page match
    /// the active tab; a type outside these four does nothing.
    /// </summary>
    private void RefreshCuurentList()
    {
        switch (GetCurrentType())
        {
            case DeviceProgramType.all:
                OnGetAllTypeData(null);
                break;
            case DeviceProgramType.program:
                OnGetProgramTypeData(null);
                break;
            case DeviceProgramType.schedule:
                OnGetScheduleTypeData(null);
                break;
            case DeviceProgramType.partialUpdate:
                OnGetPartialUpdateTypeData(null);
                break;
        }
    }

    /// <summary>
    /// Shows a modal choice dialog; the callbacks run from inside it. If the window's DataContext
    /// is not the expected view model, nothing is shown and neither callback runs.
    /// </summary>
    private void ShowDialogSelectTypeWindow(DialogType dialogType, string content,
        ObservableCollection<DialogSelectTypeViewModel.DialogSelectedItem> observable,
        Action<DialogSelectTypeViewModel.DialogSelectedItem> confirmCallback = null,
        Action cancelCallback = null)
    {
        DialogSelectTypeWindow diag = new();
        DialogSelectTypeViewModel viewModel = diag.DataContext as DialogSelectTypeViewModel;
        if (viewModel != null)
        {
            viewModel.SetSeeting(dialogType, content, observable, confirmCallback, cancelCallback);
            diag.ShowDialog();
        }
    }

    /// <summary>
    /// Shows a modal confirm dialog. Empty content or tip texts fall back to generic localized
    /// warning strings. As above, a DataContext of another type means no dialog and no callback.
    /// </summary>
    private void ShowDialogWindow(DialogType dialogType, string content = "", string contentTip = "",
        Action confirmCallback = null, Action cancelCallback = null)
    {
        DialogWindow diag = new(true);
        DialogBoxViewModel viewModel = diag.DataContext as DialogBoxViewModel;
        if (viewModel != null)
        {
            viewModel.SetDialogType(dialogType);
            if (string.IsNullOrEmpty(content))
            {
                content = ResourceDictionaryManager.GetResource("ScreenCtl_CommonWarning");
            }

            if (string.IsNullOrEmpty(contentTip))
            {
                contentTip = ResourceDictionaryManager.GetResource("ScreenCtl_CommonWarningmsg");
            }

            viewModel.Content = content;
            viewModel.ContentTip = contentTip;
            viewModel.TipsVisibility = Visibility.Visible;
            viewModel.CancelCallback = cancelCallback;
            viewModel.ConfirmCallback = confirmCallback;
            diag.ShowDialog();
        }
    }

    public override string GetTitle()
    {
        return ResourceDictionaryManager.GetResource("Control_PlayManagement");
    }

    /// <summary>
    /// On tab 0 it starts a debounced search and returns whether storage was read. On other tabs it
    /// runs the injected load command and returns false whether or not that command exists.
    /// </summary>
    public override async Task<bool> OnReadBack()
    {
        if (SelectedTabIndex == 0)
        {
            SearchDeviceProgram.Execute(null);
            return await UpdateStorageInfo();
        }

        if (_playControlLoadDataCommand != null && _playControlLoadDataCommand.CanExecute(null))
        {
            _playControlLoadDataCommand.Execute(null);
        }

        return false;
    }

    /// <summary>
    /// Tab 0 has nothing to apply and reports true; other tabs run the injected set command and
    /// report false.
    /// </summary>
    public override Task<bool> OnApply()
    {
        if (SelectedTabIndex == 0)
        {
            return Task.FromResult(true);
        }

        if (_playControlSetDataCommand != null && _playControlSetDataCommand.CanExecute(null))
        {
            _playControlSetDataCommand.Execute(null);
        }

        return Task.FromResult(false);
    }

    private int _selectIndex;

    /// <summary>
    /// Raises the change on every set, even for the same value. Tab 0 hides Apply and reloads only
    /// if a device change was recorded while away; any other tab shows Apply and runs the injected
    /// load command.
    /// </summary>
    public int SelectedTabIndex
    {
        get => _selectIndex;
        set
        {
            _selectIndex = value;
            RaisePropertyChanged("SelectedTabIndex");
            if (value == 0)
            {
                onUpdateParentHandle?.Invoke(new MonitorHomeSettingUpdateInfo() { IsShowApplyBtn = false });
                if (_programListNeedsReload && CurrentDevice != null)
                {
                    OnUpdateDeviceModel(CurrentDevice);
                }
                return;
            }

            onUpdateParentHandle?.Invoke(new MonitorHomeSettingUpdateInfo() { IsShowApplyBtn = true });
            if (_playControlLoadDataCommand != null && _playControlLoadDataCommand.CanExecute(null))
            {
                _playControlLoadDataCommand.Execute(null);
            }
        }
    }


    /// <summary>
    /// Supplied from outside for the non-list tabs; used by device changes, tab switches and
    /// read-back.
    /// </summary>
    private ICommand _playControlLoadDataCommand;

    public void SetPlayControlLoadDataCommand(ICommand command)
    {
        _playControlLoadDataCommand = command;
    }

    /// <summary>
    /// Supplied from outside and run only by OnApply on tabs other than 0.
    /// </summary>
    private ICommand _playControlSetDataCommand;

    public void SetPlayControlSetDataCommand(ICommand command)
    {
        _playControlSetDataCommand = command;
    }

    /// <summary>
    /// Builds the title from the checked filter's localized label, adding its count when counts are
    /// visible. Example: count badges shown, All checked and TotalCount 12 give "All(12)" in the
    /// current language. With no filter checked the title is left unchanged.
    /// </summary>
    private void UpdateProgramListTitle()
    {
        string stringFormat = string.Empty;
        if (AllTypeCountVisibility)
        {
            stringFormat = "{0}({1})";
        }
        else
        {
            stringFormat = "{0}";
        }

        if (AllTypeIsChecked)
        {
            ProgramListTitle = string.Format(stringFormat,
                ResourceDictionaryManager.GetResource("All"), TotalCount);
        }
        else if (ProgramTypeIsChecked)
        {
            ProgramListTitle = string.Format(stringFormat,
                ResourceDictionaryManager.GetResource("Text_Program"), ProgramCount);
        }
        else if (ScheduleTypeIsChecked)
        {
            ProgramListTitle = string.Format(stringFormat,
                ResourceDictionaryManager.GetResource("Text_Schedule"), ScheduleCount);
        }
        else if (PartialUpdateTypeIsChecked)
        {
            ProgramListTitle = string.Format(stringFormat,
                ResourceDictionaryManager.GetResource("Text_PartialUpdate"), PartialUpdateCount);
        }
    }

    #region 生命周期方法

    public override void OnLoaded()
    {
        // Must pair with OnUnLoad so play-status messages update rows only while the view is
        // loaded.
        MessageCenter.Instance.Subscribe("DEVICE_PLAY_STATUS_CHANGED", OnDevicePlayStatusChangedAction);
    }

    public override void OnUnLoad()
    {
        MessageCenter.Instance.Unsubscribe("DEVICE_PLAY_STATUS_CHANGED", OnDevicePlayStatusChangedAction);
    }

    #endregion

    #region 辅助方法

    /// <summary>
    /// Maps rows to name/identifier pairs for the count-changed message; a null or empty input
    /// gives an empty list.
    /// </summary>
    private List<SolutionData> GetDeleteSolutionData(IEnumerable<PlayListData> playListDatas)
    {
        List<SolutionData> solutionData = new();
        if (playListDatas == null)
        {
            return solutionData;
        }

        if ((playListDatas as PlayListData[] ?? playListDatas.ToArray()) is {Length: 0})
        {
            return solutionData;
        }

        if (playListDatas != null)
        {
            foreach (var item in playListDatas)
            {
                solutionData.Add(new SolutionData { name = item.Name, identifier = item.Identifier });
            }
        }

        return solutionData;
    }

    /// <summary>
    /// Applies play-status messages for the current device only, matching a row by ProgramId.
    /// PlayType 0, 1 and 3 map to status 1, 4 maps to 2, and anything else to 0. Every row that has
    /// status 1 is reset to 0 first, so after a status-1 event only the matched row has status 1;
    /// rows with status 2 keep it. A message for an unlisted program changes nothing.
    /// </summary>
    private void OnDevicePlayStatusChangedAction(object sender, MessageEventArgs e)
    {
        var data = e.Data;
        if (data is WSPlayEvent playEvent)
        {
            if (playEvent.Sn == CurrentDevice?.Sn)
            {
                PlayListData matchingItem = DeviceProgram?.FirstOrDefault(x => x.ProgramId == playEvent.Id);
                if (matchingItem != null)
                {
                    int statusCode = 0;
                    switch (playEvent.PlayType)
                    {
                        case 0:
                        case 1:
                        case 3:
                            statusCode = 1;
                            break;
                        case 4:
                            statusCode = 2;
                            break;
                        default:
                            statusCode = 0;
                            break;
                    }
                    foreach (var item in DeviceProgram?.Where(x => x.StatusCode == 1))
                    {
                        item.StatusCode = 0;
                    }

                    matchingItem.StatusCode = statusCode;
                }
            }
        }
    }

    #endregion
}
