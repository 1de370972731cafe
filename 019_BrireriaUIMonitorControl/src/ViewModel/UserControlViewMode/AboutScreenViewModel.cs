/*
 * Loads and shows a device's about-page details: firmware version, receive-card info, local and
 * external disk usage, memory, time zone and a live terminal clock. When a device model arrives,
 * GetInfo starts five independent fetches through singleton services and callback APIs, each
 * wrapped in a TaskCompletionSource so that OnReadBack can await them all together. The callbacks
 * write straight into bindable properties, and the capacity and memory setters turn raw byte
 * counts into "MB"/"GB" strings and a usage percentage. The time-zone list has to be loaded before
 * the terminal time arrives, because the success handler looks up the display name in it. A
 * DispatcherTimer then advances the shown time once per second until OnUnLoad stops it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using JetBrains.Annotations;
using NodaTime;
using NodaTime.TimeZones;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models;
using Brireria.Bll.Device;
using Brireria.Bll.Device.Control;
using Brireria.Core.Device;
using brireria.Core.Device.Control.PlayControl.Model;
using Brireria.Core.Device.Control.ScreenConfig.Model;
using Brireria.Core.Device.Control.TimeManager.Model;
using brireria.Core.Device.Model.Auth;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using Brireria.UI.MonitorControl.Models;
using Brireria.UI.MonitorControl.ViewModel.Home;
using DeviceManager = brireria.Core.Device.DeviceManager;
using Task = System.Threading.Tasks.Task;

namespace Brireria.UI.MonitorControl.ViewModel.UserControlViewMode;

public class AboutScreenViewModel : AbsSettingControlViewModel
{
    #region 磁盘类型

    /// <summary>
    /// These values are compared against the Type of each StorageInfos entry to pick the local disk
    /// and the external disk.
    /// </summary>
    private const string DiskLocal = "LOCAL";
    private const string DiskExternal = "EXTERNAL";

    #endregion

    #region Properties

    private FirmwareVersionInfo? _currentVersionInfo;

    public FirmwareVersionInfo? CurrentVersionInfo
    {
        get { return _currentVersionInfo; }
        set { SetProperty(ref _currentVersionInfo, value); }
    }

    private DeviceModel? _currentDevice;

    public DeviceModel? CurrentDevice
    {
        get { return _currentDevice; }
        set { SetProperty(ref _currentDevice, value); }
    }

    private ReceiveCard? _currentReceiveCardInfo;

    public ReceiveCard? CurrentReceiveCardInfo
    {
        get { return _currentReceiveCardInfo; }
        set { SetProperty(ref _currentReceiveCardInfo, value); }
    }

    private bool _isExtendDisk = false;
    /// <summary>
    /// 是否插入u盘（true：插入，false：未插入）
    /// </summary>
    public bool IsExtendDisk
    {
        get { return _isExtendDisk; }
        set { SetProperty(ref _isExtendDisk, value); }
    }

    private bool _isShowSenderCardFpga = true;
    /// <summary>
    /// 是否显示发送卡FPGA
    /// </summary>
    public bool IsShowSenderCardFpga
    {
        get { return _isShowSenderCardFpga; }
        set { SetProperty(ref _isShowSenderCardFpga, value); }
    }


    private bool _isShowReceiveCardInfo;

    /// <summary>
    /// 发送卡才需要显示接收卡信息
    /// </summary>
    public  bool IsShowReceiveCardInfo
    {
        get { return _isShowReceiveCardInfo; }
        set { SetProperty(ref _isShowReceiveCardInfo, value); }
    }
    #endregion

    public AboutScreenViewModel()
    {
    }

    #region Method

    /// <summary>
    /// The parent is told to hide its apply button, since OnApply has nothing to write back.
    /// </summary>
    public override void SetOnUpdateParentHandle(Action<MonitorHomeSettingUpdateInfo>? onUpdateParentHandle)
    {
        base.SetOnUpdateParentHandle(onUpdateParentHandle);
        OnUpdateParentHandle?.Invoke(new MonitorHomeSettingUpdateInfo()
        {
            IsShowApplyBtn = false
        });
    }


    protected override void OnUpdateDeviceModel(DeviceModel? deviceModel)
    {
        base.OnUpdateDeviceModel(deviceModel);
        // CurrentDevice must be set before GetInfo runs, because LoadTimeZone and GetVersionInfo
        // read it with a null-forgiving operator.
        CurrentDevice = deviceModel;

        NLogHelper.LogDebug("更新设备信息");
        // The returned task is not awaited, so the fetches finish in the background and their
        // callbacks fill in the properties as they arrive.
        this.GetInfo(deviceModel);

        //关于页面左侧信息重置
        IsExtendDisk = false;
    }

    /// <summary>
    /// The five fetches start together, and Task.WhenAll yields their results in argument order:
    /// time zone, storage, memory, receive card, then version. OnReadBack reports success only if
    /// every one of them is true.
    /// </summary>
    Task<bool[]> GetInfo(DeviceModel deviceModel)
    {
        var timeZoneTask = this.LoadTimeZone(this.CurrentDevice!.Platform);

        
        // If any link in the config chain is null, the sender-card FPGA version stays visible.
        IsShowSenderCardFpga =
            CurrentDevice?.SFConfig?.ConfigInfo?.DeviceInfo?.DisplaySenderFpgaVer ?? true;
        // The network and play-control singletons are pointed at this device before any
        // PlayControlService call below uses it.
        NetWorkService.Instance.SetDeviceModel(deviceModel);
        PlayControlService.Instance.SetDeviceModel(deviceModel);

        var storageTask = this.GetStorageInfo();
        var versionTask = this.GetVersionInfo();
        var memoryTask = this.GetMemoryInfo();
        var cardInfoTask = this.GetReceiveCardInfo(deviceModel);

        return Task.WhenAll(timeZoneTask,storageTask, memoryTask, cardInfoTask,versionTask);
    }

    async Task<bool> GetVersionInfo()
    {
        ResultData<FirmwareVersionInfo?> versionResult = await PlayControlService.Instance.GetFirmwareVersionInfoAsync();
        if (versionResult.IsSuccess && versionResult.Data is not null)
        {
            CurrentVersionInfo = versionResult.Data;
            DeviceManager.Instance.UpdateDeviceStatusInfo(CurrentDevice.Sn, new DeviceUpdateModel(firmwareVersionInfo: CurrentVersionInfo));
            return true;
        }

        
        NLogHelper.LogDebug("获取固件信息失败");
        return false;
        
    }

    /// <summary>
    /// The returned task completes only when a PlayControlService receive-card callback calls
    /// SetResult, so it stays pending if no callback ever comes.
    /// </summary>
    private Task<bool> GetReceiveCardInfo(DeviceModel? deviceModel)
    {
        TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
        ReceiveCardGetInfo info = new ReceiveCardGetInfo();
        // The default request carries one region with PortIndex 255 and ConnectedIndex 65535. It
        // is replaced only when the device reports a linked scan board.
        info.ReceiveCardList.Add(new ReceiveCardRegionModel()
        {
            PortIndex = 255,
            ConnectedIndex = 65535
        });
        // Only devices whose screen config has PortInfoConfiguration set first ask which port has
        // a screen connected, and every other device sends the default request at once.
        if (CurrentDevice is not null && CurrentDevice.SFConfig is not null && CurrentDevice.SFConfig
                .ConfigInfo.ScreenConfig.PortInfoConfiguration)
        {
            //基座配置的获取有屏幕连接的网口获取
            ScreenControlService.Instance.SetDeviceModel(deviceModel);
            // The lambda captures info, so clearing the list and adding a new region changes the
            // same request object that is then sent.
            ScreenControlService.Instance.GetFirstLinkScanBoardCardInfo(result =>
            {
                if (result is { IsSuccess: true })
                {
                    ScanBoardSize? info1 = result.Data;
                    if (info1 is not null)
                    {
                        //获取屏幕有连接的网口成功
                        info.ReceiveCardList.Clear();
                        info.ReceiveCardList.Add(new ReceiveCardRegionModel()
                        {
                            PortIndex = info1.PortIndex,
                            ConnectedIndex = info1.ConnectedIndex
                        });
                        NLogHelper.LogDebug($"获取屏幕有连接的网口成功，获取接收卡{info1.PortIndex}-{info1.ConnectedIndex}信息");
                        // Both the success and failure branches finish with the same request call,
                        // so the shared tcs gets exactly one result either way.
                        GetReceiveCardInfo(info, tcs);
                        return;
                    }
                }

                //获取有屏幕连接的网口失败
                NLogHelper.LogDebug($"获取屏幕有连接的网口失败，默认获取");
                GetReceiveCardInfo(info, tcs);
            });
        }
        else
        {
            NLogHelper.LogDebug("当前设备不支持屏幕控制，默认获取");
            //其他类型直接获取全部
            GetReceiveCardInfo(info, tcs);
        }

        return tcs.Task;
    }

    /// <summary>
    /// Either branch of the callback calls SetResult exactly once. On failure the memory properties
    /// keep their earlier values.
    /// </summary>
    private Task<bool> GetMemoryInfo()
    {
        TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
        PlayControlService.Instance.GetMemoryInfo(result =>
        {
            if (result is {IsSuccess:true} &&  result.Data is not null)
            {
                NLogHelper.LogDebug("获取内存信息成功");
                // 可用内存
                AvailableMemory = result.Data.AvailableMemory;

                //总内存
                TotalMemory = result.Data.TotalMemory;
                // AvailableMemory and TotalMemory are already set by this point, so anything
                // awaiting the task sees the new strings.
                tcs.SetResult(true);
                return;
            }

            NLogHelper.LogDebug("获取内存信息失败");
            tcs.SetResult(false);
        });

        return tcs.Task;
    }

    private Task<bool> GetStorageInfo()
    {
        TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
        // On success all four capacities are zeroed first, so a disk missing from the new reply
        // does not keep an old size.
        PlayControlService.Instance.GetStorageInfo(result =>
        {
            if (result is {IsSuccess:true} &&  result.Data is not null)
            {
                NLogHelper.LogDebug("获取存储信息成功");
                // TotalDiskCapacity is assigned before UsedDiskCapacity, and each setter
                // recomputes Percent from both backing fields.
                TotalDiskCapacity = 0;
                UsedDiskCapacity = 0;

                ExtendTotalDiskCapacity = 0;
                ExtendUsedDiskCapacity = 0;
                // 硬盘总容量
                var local = result.Data.StorageInfos.FirstOrDefault(x => x.Type == DiskLocal);
                
                if (local is not null)
                {
                    TotalDiskCapacity = local.DiskTotalSize;
                    // Total minus DiskAvailableSize is stored as the used capacity and feeds the percentage.
                    UsedDiskCapacity = local.DiskTotalSize - local.DiskAvailableSize;
                }

                // The entry must have Type EXTERNAL and also IsExtend set. Otherwise the external
                // capacities stay at zero and IsExtendDisk is false.
                var external = result.Data.StorageInfos.FirstOrDefault(x => x.Type == DiskExternal && x.IsExtend);
                // U盘
                if (external is not null)
                {
                    IsExtendDisk = true;
                    // Percent is shared by the local and external setters, so its final value
                    // comes from whichever was assigned last. When an external disk is found, that
                    // is the external ratio.
                    ExtendTotalDiskCapacity = external.DiskTotalSize;
                    ExtendUsedDiskCapacity = external.DiskTotalSize - external.DiskAvailableSize;
                }
                else
                {
                    IsExtendDisk = false;
                }
                
                tcs.SetResult(true);
                return;
            }
            //获取存储失败
            NLogHelper.LogDebug("获取存储信息失败");
            tcs.SetResult(false);
        });

        return tcs.Task;
    }

    /// <summary>
    /// The receive-card request is sent with whatever regions info holds, and the tcs passed in is
    /// completed by the callback.
    /// </summary>
    private void GetReceiveCardInfo(ReceiveCardGetInfo info, TaskCompletionSource<bool> tcs)
    {
        PlayControlService.Instance.GetReceiveCardInfo(info, result =>
        {
            if (result is {IsSuccess:true} && result.Data is not null &&
                result.Data.ReceiveCardList is {Count: > 0})
            {
                NLogHelper.LogDebug("获取接收卡信息成功");
                IsShowReceiveCardInfo = true;
                // Only the first card in the reply is shown. An empty or null list counts as
                // failure and hides the receive-card section.
                CurrentReceiveCardInfo = result.Data.ReceiveCardList.FirstOrDefault();
                tcs.SetResult(true);
                return;
            }

            NLogHelper.LogDebug("获取接收卡信息失败");
            IsShowReceiveCardInfo = false;
            tcs.SetResult(false);
        });
    }

    #endregion


    #region 升级APK


    /// <summary>
    /// The APK-upgrade state properties below are bindable flags and a message that nothing in this
    /// class sets.
    /// </summary>
    private bool _isAPLoading;

    public bool IsAPLoading
    {
        get { return _isAPLoading; }
        set { SetProperty(ref _isAPLoading, value); }
    }

    private bool _isAPError;

    public bool IsAPError
    {
        get { return _isAPError; }
        set { SetProperty(ref _isAPError, value); }
    }

    private string? _APErrorMsg;

    public string? APErrorMsg
    {
        get { return _APErrorMsg; }
        set { SetProperty(ref _APErrorMsg, value); }
    }

    #endregion

    #region PRIVATE

    /// <summary>
    /// The ticking clock for CurrentTerminalTime. It is created in OnGetTerminalTimeSuccess and
    /// stopped and cleared in OnUnLoad.
    /// </summary>
    DispatcherTimer _dispatcherTimer;

    #endregion

    #region INFO

    /// <summary>
    /// 已用容量
    /// </summary>
    private double _usedDiskCapacity = 0;

    /// <summary>
    /// The value is treated as bytes. From 1024³ up it is shown in GB, and below that in MB, for
    /// example 1610612736 gives "1.50 GB" and 524288000 gives "500.00 MB".
    /// </summary>
    public double UsedDiskCapacity
    {
        get
        {
            return _usedDiskCapacity;
        }
        set
        {
            _usedDiskCapacity = value;

            // The ratio is rounded to two decimals before scaling, so Percent moves in whole
            // steps: used 1 and total 3 gives 0.33, which becomes 33.
            Percent = Math.Round(_usedDiskCapacity / _totalDiskCapacity, 2) * 100;
            RaisePropertyChanged(nameof(UsedDiskCapacity));
            if (_usedDiskCapacity >= (1024 * 1024 * 1024))
                UsedDiskCapacityString = string.Format("{0:0.00} GB", _usedDiskCapacity / (1024 * 1024 * 1024));
            else
                UsedDiskCapacityString = string.Format("{0:0.00} MB", _usedDiskCapacity / (1024 * 1024));
        }
    }
    
    
    /// <summary>
    /// 已用容量
    /// </summary>
    private double _extendUsedDiskCapacity = 0;

    public double ExtendUsedDiskCapacity
    {
        get
        {
            return _extendUsedDiskCapacity;
        }
        set
        {
            _extendUsedDiskCapacity = value;

            // This writes the same Percent as the local-disk setters.
            Percent = Math.Round(_extendUsedDiskCapacity / _extendTotalDiskCapacity, 2) * 100;
            RaisePropertyChanged(nameof(ExtendUsedDiskCapacity));
            if (_extendUsedDiskCapacity >= (1024 * 1024 * 1024))
                ExtendUsedDiskCapacityString = string.Format("{0:0.00} GB", _extendUsedDiskCapacity / (1024 * 1024 * 1024));
            else
                ExtendUsedDiskCapacityString = string.Format("{0:0.00} MB", _extendUsedDiskCapacity / (1024 * 1024));
        }
    }

    
    private string _usedDiskCapacityString = "---";

    public  string UsedDiskCapacityString
    {
        get {
            return _usedDiskCapacityString;
        }
        set {
            _usedDiskCapacityString = value;
            RaisePropertyChanged(nameof(UsedDiskCapacityString));
        }
    }
    
    
    private string _extendUsedDiskCapacityString;

    public  string ExtendUsedDiskCapacityString
    {
        get {
            return _extendUsedDiskCapacityString;
        }
        set {
            _extendUsedDiskCapacityString = value;
            RaisePropertyChanged(nameof(ExtendUsedDiskCapacityString));
        }
    }

    /// <summary>
    /// 磁盘总容量
    /// </summary>
    private double _totalDiskCapacity = 1;

    /// <summary>
    /// _totalDiskCapacity starts at 1, and Percent divides by it on every assignment of either
    /// local capacity.
    /// </summary>
    public double TotalDiskCapacity
    {
        get
        {
            return _totalDiskCapacity;
        }
        set
        {
            _totalDiskCapacity = value;

            Percent = Math.Round(_usedDiskCapacity / _totalDiskCapacity, 2) * 100;
            RaisePropertyChanged(nameof(TotalDiskCapacity));
            if (_totalDiskCapacity >= (1024 * 1024 * 1024))
                TotalDiskCapacityString = string.Format("{0:0.00} GB", _totalDiskCapacity / (1024 * 1024 * 1024));
            else
                TotalDiskCapacityString = string.Format("{0:0.00} MB", _totalDiskCapacity / (1024 * 1024));
        }
    }

    /// <summary>
    /// _extendTotalDiskCapacity starts at 1, and Percent divides by it whenever either external
    /// capacity is assigned.
    /// </summary>
    private double _extendTotalDiskCapacity = 1;

    public double ExtendTotalDiskCapacity
    {
        get
        {
            return _extendTotalDiskCapacity;
        }
        set
        {
            _extendTotalDiskCapacity = value;

            Percent = Math.Round(_extendUsedDiskCapacity / _extendTotalDiskCapacity, 2) * 100;
            RaisePropertyChanged(nameof(ExtendTotalDiskCapacity));
            if (_extendTotalDiskCapacity >= (1024 * 1024 * 1024))
                ExtendTotalDiskCapacityString = string.Format("{0:0.00} GB", _extendTotalDiskCapacity / (1024 * 1024 * 1024));
            else
                ExtendTotalDiskCapacityString = string.Format("{0:0.00} MB", _extendTotalDiskCapacity / (1024 * 1024));
        }
    }

    private string _totalDiskCapacityString = "---";

    public  string TotalDiskCapacityString
    {
        get {
            return _totalDiskCapacityString;
        }
        set {
            _totalDiskCapacityString = value;
            RaisePropertyChanged(nameof(TotalDiskCapacityString));
        }
    }

    private string _extendTotalDiskCapacityString;

    public  string ExtendTotalDiskCapacityString
    {
        get {
            return _extendTotalDiskCapacityString;
        }
        set {
            _extendTotalDiskCapacityString = value;
            RaisePropertyChanged(nameof(ExtendTotalDiskCapacityString));
        }
    }

    /// <summary>
    /// 存储比
    /// </summary>
    private double _percent;

    public double Percent
    {
        get { return _percent; }
        set {
            _percent = value;
            RaisePropertyChanged(nameof(Percent));
        }
    }


    /// <summary>
    /// 总内存
    /// </summary>
    private double _totalMemory = 1;

    /// <summary>
    /// Memory uses the same byte-to-MB/GB formatting as disk capacity but has no percentage.
    /// </summary>
    public double TotalMemory
    {
        get
        {
            return _totalMemory;
        }
        set
        {
            _totalMemory = value;
            RaisePropertyChanged(nameof(TotalMemory));
            if (_totalMemory >= (1024 * 1024 * 1024))
                TotalMemoryString = string.Format("{0:0.00} GB", _totalMemory / (1024 * 1024 * 1024));
            else
                TotalMemoryString = string.Format("{0:0.00} MB", _totalMemory / (1024 * 1024));

        }
    }

    private string _totalMemoryString = "---";

    public  string TotalMemoryString
    {
        get {
            return _totalMemoryString;
        }
        set {
            _totalMemoryString = value;
            RaisePropertyChanged(nameof(TotalMemoryString));
        }
    }


    /// <summary>
    /// 可用内存
    /// </summary>
    private double _availableMemory = 1;

    public double AvailableMemory
    {
        get
        {
            return _availableMemory;
        }
        set
        {
            _availableMemory = value;
            RaisePropertyChanged(nameof(AvailableMemory));
            if (_availableMemory >= (1024 * 1024 * 1024))
                AvailableMemoryString = string.Format("{0:0.00} GB", _availableMemory / (1024 * 1024 * 1024));
            else
                AvailableMemoryString = string.Format("{0:0.00} MB", _availableMemory / (1024 * 1024));

        }
    }

    private string _availableMemoryString = "---";

    public  string AvailableMemoryString
    {
        get {
            return _availableMemoryString;
        }
        set {
            _availableMemoryString = value;
            RaisePropertyChanged(nameof(AvailableMemoryString));
        }
    }

    private string _selectedTimeZoneName = "---";
    /// <summary>
    /// 当前时区名称
    /// </summary>
    public  string SelectedTimeZoneName
    {
        get { return _selectedTimeZoneName; }
        set { SetProperty(ref _selectedTimeZoneName, value); }
    }

    private DateTime? _currentTerminalTimeDate;
    /// <summary>
    /// Setting this private date also updates the bound CurrentTerminalTime string. Null gives an
    /// empty string, and any other value is formatted as "yyyy-MM-dd HH:mm:ss".
    /// </summary>
    private DateTime? CurrentTerminalTimeDate
    {
        get { return _currentTerminalTimeDate; }
        set { 
            _currentTerminalTimeDate = value;
            CurrentTerminalTime = value is null ? "" :  value.Value.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
    private string _currentTerminalTime = "---";

    public  string CurrentTerminalTime
    {
        get { return _currentTerminalTime; }
        set { SetProperty(ref _currentTerminalTime, value); }
    }
    
    private bool _isOpenSummerTime;
    /// <summary>
    /// 是否开启夏令时
    /// </summary>
    public  bool IsOpenSummerTime
    {
        get { return _isOpenSummerTime; }
        set { SetProperty(ref _isOpenSummerTime, value); }
    }

    /// <summary>
    /// The time-zone list for the current platform. OnGetTerminalTimeSuccess and AddZoneOffsetTime
    /// use it to match the device's zone ID.
    /// </summary>
    private List<CustomeTimeZone>? _originalTimeZoneList;
    
    /// <summary>
    /// 加载时区
    /// </summary>
    /// <param name="plateform"></param>
    private Task<bool> LoadTimeZone(string? plateform)
    {
        // The list is built before the terminal-time request is sent, so it is ready when the
        // success handler searches it.
        _originalTimeZoneList = TimeZoneTool.GetTimeZoneList(TimeZoneTool.GetDeviceTimeZoneType(plateform), 
            CurrentDevice?.SFConfig?.ConfigInfo.TimeControl.UnifiedTimeZoneV1);
        return this.GetTerminalTime();
    }
    
    
    private Task<bool> GetTerminalTime()
    {
        var tcs = new TaskCompletionSource<bool>();
        // The time fields are blanked while the request is in flight. On failure they stay blank
        // because the failure handler only logs.
        SelectedTimeZoneName = "";
        CurrentTerminalTime = "";
        NLogHelper.LogInfo(LogModuleType.MonitorUI, "GetTerminalTime 异步获取终端时区和时间");
        // A new TimeManagerService is created on each call for the current device. Exactly one of
        // the two callbacks completes tcs.
        var service = new TimeManagerService(CurrentDevice);
        service.GetZone(x =>
        {
            this.OnGetTerminalTimeSuccess(x);
            tcs.SetResult(true);
        }, code =>
        {
            this.OnGetTerminalTimeFailed(code);
            tcs.SetResult(false);
        });
        return tcs.Task;
    }

    private void OnGetTerminalTimeFailed(int obj)
    {
        NLogHelper.LogError("GetTerminalTime 异步获取终端时区和时间失败");
    }

    private void OnGetTerminalTimeSuccess(TimeAndZone obj)
    {
        IsOpenSummerTime = obj.IsTimeOffsetEnable;
        // The device's zone ID is resolved through the IANA tz database. An unknown ID leaves the
        // offset at "UTC+00:00".
        var zone = DateTimeZoneProviders.Tzdb.GetZoneOrNull(obj.timeZone); 
        var offset = "UTC+00:00";
        if (zone is not null)
        {
            var instant = SystemClock.Instance.GetCurrentInstant();
            var currentInterval = zone.GetZoneInterval(instant);
            // The offset pattern "+HH:mm" always writes a sign, so the string looks like
            // "UTC+05:30" or "UTC-03:00", which is the layout AddZoneOffsetTime parses.
            offset = "UTC" + currentInterval.WallOffset.ToString("+HH:mm", null);
        }
        var curr = this._originalTimeZoneList?.FirstOrDefault(item => item.TimeZoneID == obj.timeZone);
        SelectedTimeZoneName = curr?.Name ?? "---";
        // TimeOffsetValue is multiplied by 1000 to match the milliseconds in utcTimeMillis before
        // the sum is turned into a DateTime.
        DateTime? now = ConvertIntDateTime((obj.utcTimeMillis + obj.TimeOffsetValue * 1000).ToString());
        // The wall offset, and a DST adjustment if any, are added on top of the UTC-based time.
        now = this.AddZoneOffsetTime(now, curr?.TimeZoneID, offset);
        CurrentTerminalTimeDate = now;
        // A running timer is reused, and a later success only resets the date it ticks forward. A
        // new timer is created only when none exists or the old one was stopped.
        if (_dispatcherTimer is null || _dispatcherTimer.IsEnabled == false)
        {
            _dispatcherTimer = new DispatcherTimer();
            _dispatcherTimer.Tick += (s, e) =>
            {
                if (CurrentTerminalTimeDate is not null)
                {
                    // Each tick adds one second locally, with no new request to the device.
                    CurrentTerminalTimeDate = CurrentTerminalTimeDate!.Value.AddSeconds(1);
                }
            };
            _dispatcherTimer.Interval = TimeSpan.FromSeconds(1);
            _dispatcherTimer.Start();
        }
    }
    
    
    public override void OnUnLoad()
    {
        base.OnUnLoad();
        // Clearing the field lets the next successful time fetch create and start a new timer.
        _dispatcherTimer?.Stop();
        _dispatcherTimer = null;
    }
    
    #region private

        /// <summary>
        /// 转换成时间
        /// </summary>
        /// <param name="stamp"></param>
        /// <returns></returns>
        public DateTime ConvertIntDateTime(string stamp)
        {
            // The last three characters are dropped to turn milliseconds into whole seconds, for
            // example "5123" becomes "5", which is 5 seconds after 1970-01-01. A string shorter
            // than three characters makes the range throw.
            stamp = stamp[..^3];
            var timeStamp = stamp.ToDouble();
            var dtStart = new DateTime(1970, 1, 1);
            return dtStart.AddSeconds(timeStamp);
        }

        /// <summary>
        /// 给时间添加时区偏移时间
        /// </summary>
        /// <param name="now"></param>
        /// <param name="timeZoneId"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        private DateTime? AddZoneOffsetTime(DateTime? now,string timeZoneId, string offset)
        {
            //+8:00
            string time = offset[3..];
            // The offset must have the exact form "UTC±HH:mm". For "UTC-05:30", time is "-05:30",
            // so a is 5 and b is 30, giving 5.5, and the leading "-" makes it -5.5 hours.
            double a = double.Parse(time.Substring(1, 2));
            double b = double.Parse(time.Substring(4, 2));
            a += (b / 60);
            if (time[0].ToString() == "-")
            {
                a *= -1;
            }
            now = now?.AddHours(a);
            // If the zone ID is found in the loaded list and daylight saving is reported on, one
            // more hour is subtracted.
            if (this._originalTimeZoneList?.FirstOrDefault(r => r.TimeZoneID == timeZoneId) is not null && IsOpenSummerTime)
            {
                now = now?.AddHours(-1);
            }

            return now;
        }

        #endregion

        
        #endregion
        
        #region BaseSettingControl

        public override string GetTitle()
        {
            // The title text is looked up from the resource dictionary by key.
            return ResourceDictionaryManager.GetResource("Control_AboutScreen");
        }

        public override async Task<bool> OnReadBack()
        {
            // Read-back runs all five fetches again and reports true only if every one of them
            // succeeded.
            var read = await GetInfo(CurrentDevice!);
            return read.All(x => x);
        }

        public override Task<bool> OnApply()
        {
            return Task.FromResult(true);
        }

        #endregion
}
