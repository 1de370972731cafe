/*
 * Applies time synchronization to a group of devices at once. OnUpdateDeviceModelList stores the
 * group and calls init. init fills two displayed clocks from the PC, starts a one-second
 * DispatcherTimer that advances them, and loads the NTP server list and the time zones. OnApply
 * runs ApplyTimeInfo: Lora mode sets up each device's radio as a slave, one device after another,
 * while the other modes read, change and write back each device's correction config concurrently;
 * then the manual time and the zone are pushed. Per-device failures collect in the shared Details
 * list, which each batch clears first and then shows in one failure popup.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Config;
using Microsoft.Practices.Composite.Presentation.Commands;
using NodaTime;
using NodaTime.TimeZones;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models;
using Brireria.Bll.Device;
using Brireria.Bll.Device.Control;
using Brireria.Bll.Model.Device;
using Brireria.Core.Device.Control.NetWork.model;
using brireria.Core.Device.Control.PlayControl;
using Brireria.Core.Device.Control.TimeManager.Model;
using brireria.Core.Device.DAL.DBModel;
using Brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using Brireria.UI.Common.Component.Controls;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.MonitorControl.Models;
using Brireria.UI.MonitorControl.View;
using Brireria.UI.MonitorControl.ViewModel.Home;
using Brireria.UI.MonitorControl.ViewModel.Time;
using Application = System.Windows.Application;

namespace Brireria.UI.MonitorControl.ViewModel.UserControlViewMode;

/// <summary>
/// Backs the group time-synchronization panel. The radio-button flags pick the correction mode, and
/// all device work runs over _deviceModels, the list given to OnUpdateDeviceModelList.
/// </summary>
public class GroupTimeSynchronizationViewModel : AbsSettingControlViewModel
{
    /// <summary>
    /// Last server list loaded into NtpServerList. OnDeleteNTPServiceSuc searches it by DeviceSN to
    /// find an entry that points at a device itself.
    /// </summary>
    private List<ServerAddress> originServerAddresses = new List<ServerAddress>();

    /// <summary>
    /// Devices the panel acts on. While this is null, init fails and shows Time_DeviceError.
    /// </summary>
    private List<DeviceModel> _deviceModels;
    /// <summary>
    /// Device currently handled by LoraCheckTimeSetting. OnDeleteNTPServiceSuc matches server
    /// entries against its Sn.
    /// </summary>
    private DeviceModel? _deviceModel;
    private bool _isLoadingCorrectTimeMode;

    /// <summary>
    /// Failure rows for the current batch. Every batch clears it first, and ApplyTimeInfo treats an
    /// empty list as success. It is also the lock object for concurrent writers.
    /// </summary>
    private readonly List<DeviceOperation> Details = new List<DeviceOperation>();

    private string _errMsg;
    private DispatcherTimer timer;
    private CorrectTimeTypeEnum _correctTimeType;
    private bool _isReadComplete;
    List<CustomeTimeZone> _originalTimeZoneList;
    private bool _isSetTime;
    /// <summary>
    /// While false, OnServesDeleted skips its success and failure toasts. OnDeleteNTPServiceSuc
    /// clears it around its own deletion.
    /// </summary>
    private bool _isNotifyNTPServiceDelected = true;

    public string ErrMsg
    {
        get => _errMsg;
        set => SetProperty(ref _errMsg, value);
    }

    private string _loraDisplayTimeZone = "--";

    public string LoraDisplayTimeZone
    {
        set => SetProperty(ref _loraDisplayTimeZone, value);
        get => _loraDisplayTimeZone;
    }

    public CorrectTimeTypeEnum CorrectTimeType
    {
        // The stored value can be Other, but the getter reads it back as NTP, so bindings never
        // see Other.
        get => _correctTimeType == CorrectTimeTypeEnum.Other ? CorrectTimeTypeEnum.NTP : _correctTimeType;
        set => SetProperty(ref _correctTimeType, value);
    }


    private ObservableCollection<TimeZoneForUI> _timeZoneList = new();

    /// <summary>
    /// When the field is null the getter returns a new empty collection, and that instance is not
    /// stored.
    /// </summary>
    public ObservableCollection<TimeZoneForUI> TimeZoneList
    {
        get => _timeZoneList ?? new ObservableCollection<TimeZoneForUI>();
        set => SetProperty(ref _timeZoneList, value);
    }

    TimeZoneForUI? _selectedTimeZone;

    /// <summary>
    /// Id of the zone that was selected before the last change, captured in the SelectedTimeZone
    /// setter. It starts as Europe/London.
    /// </summary>
    public string LastZoneId { get; private set; } = "Europe/London";

    public TimeZoneForUI? SelectedTimeZone
    {
        get => _selectedTimeZone;
        set
        {
            // This reads the old selection before SetProperty runs, so LastZoneId holds the zone
            // being replaced, not the new one.
            if (!_isSetTime && SelectedTimeZone != null)
            {
                LastZoneId = SelectedTimeZone.Id;
            }

            SetProperty(ref _selectedTimeZone, value);

            LoraDisplayTimeZone = value != null ? value.Name : "--";
            if (_selectedTimeZone != null)
            {
                // Summer time is first set from whether the zone is in daylight saving right now.
                // The CurrentTerminalTime assignment below then recomputes it for SelectTime.
                IsOpenSummerTime = TimeZoneTool.GetNowIsDst(_selectedTimeZone.Id);
            }

            // 如果不是设置时间，不主动刷新界面时间
            if (!_isSetTime)
            {
                // The shown clock becomes the current UTC instant shifted by the new zone's
                // offset. With no zone, CalcTimeString gives null and both strings become empty,
                // which UpdateSelectTime ignores.
                var calcAfterTimeString = CalcTimeString();
                CurrentTerminalTime = calcAfterTimeString?.ToString("yyyy-MM-dd") ?? "";
                TerminalTime = calcAfterTimeString?.ToString("HH:mm:ss") ?? "";
            }
        }
    }

    /// <summary>
    /// Parsed form of the two clock strings, kept by UpdateSelectTime. It changes only when both
    /// strings parse together.
    /// </summary>
    public DateTime SelectTime { set; get; } = DateTime.Now;
    private string _currentTerminalTime;

    public string CurrentTerminalTime
    {
        set
        {
            SetProperty(ref _currentTerminalTime, value);
            // After the date changes, SelectTime joins the new date with the time string still
            // held, and summer time is judged for that moment.
            UpdateSelectTime();
            IsOpenSummerTime = SelectedTimeZone != null &&
                               TimeZoneTool.IsDaylightSavingTime(SelectTime, SelectedTimeZone.Id);
        }
        get => _currentTerminalTime;
    }

    private string _terminalTime;

    public string TerminalTime
    {
        set
        {
            // Each time change parses SelectTime again but, unlike the date setter, leaves summer
            // time as it is.
            SetProperty(ref _terminalTime, value);
            UpdateSelectTime();
        }
        get => _terminalTime;
    }

    private string _loraCurrentTerminalTime;

    public string LoraCurrentTerminalTime
    {
        set => SetProperty(ref _loraCurrentTerminalTime, value);
        get => _loraCurrentTerminalTime;
    }

    private string _loraTerminalTime;

    public string LoraTerminalTime
    {
        set => SetProperty(ref _loraTerminalTime, value);
        get => _loraTerminalTime;
    }

    /// <summary>
    /// Merges the date and time strings into SelectTime. Both must be non-empty and, joined with a
    /// space, must match yyyy-MM-dd HH:mm:ss in the invariant culture. Otherwise SelectTime keeps
    /// its old value, and a failed parse is logged.
    /// </summary>
    public void UpdateSelectTime()
    {
        if (string.IsNullOrEmpty(CurrentTerminalTime) || string.IsNullOrEmpty(TerminalTime))
        {
            return;
        }

        // 合并字符串并解析为DateTime
        string combined = $"{CurrentTerminalTime} {TerminalTime}";
        if (DateTime.TryParseExact(combined,
                "yyyy-MM-dd HH:mm:ss",
                CultureInfo.InvariantCulture,
                DateTimeStyles.None,
                out DateTime parsedTime))
        {
            SelectTime = parsedTime;
        }
        else
        {
            NLogHelper.LogInfo(LogModuleType.UI, "时间转换失败：" + combined);
        }
    }

    private bool _isRadioNtpChecked;

    public bool IsRadioNtpChecked
    {
        get => _isRadioNtpChecked;
        set => SetProperty(ref _isRadioNtpChecked, value);
    }

    private bool _isRadioGPSChecked;

    public bool IsRadioGPSChecked
    {
        get => _isRadioGPSChecked;
        set => SetProperty(ref _isRadioGPSChecked, value);
    }

    private bool _isRadioLoraChecked;

    public bool IsRadioLoraChecked
    {
        get => _isRadioLoraChecked;
        set => SetProperty(ref _isRadioLoraChecked, value);
    }

    /// <summary>
    /// Manual entry is the default mode, and init sets it again.
    /// </summary>
    private bool _isRadioHandChecked = true;

    public bool IsRadioHandChecked
    {
        get => _isRadioHandChecked;
        set => SetProperty(ref _isRadioHandChecked, value);
    }

    private bool _isOpenSummerTime;

    public bool IsOpenSummerTime
    {
        get => _isOpenSummerTime;
        set => SetProperty(ref this._isOpenSummerTime, value);
    }

    private bool _syncPlay;
    private bool _isFastInit = true;

    public bool SyncPlay
    {
        get => _syncPlay;
        set => SetProperty(ref _syncPlay, value);
    }

    LoadType _loadType;

    public LoadType LoadType
    {
        get => _loadType;
        set => SetProperty(ref _loadType, value);
    }

    public ICommand ApplySyncPlay
    {
        get => new DelegateCommand<object>(OnApplySyncPlay, (arg) => { return true; });
    }

    /// <summary>
    /// SetSyncPlay is started without being awaited, so the handler returns while the devices are
    /// still being set.
    /// </summary>
    public void OnApplySyncPlay(object obj)
    {
        SetSyncPlay();
    }

    private ObservableCollection<ComboBoxMenuItem> _ntpServerList = new();

    public ObservableCollection<ComboBoxMenuItem> NtpServerList
    {
        get => _ntpServerList ?? new ObservableCollection<ComboBoxMenuItem>();
        set => SetProperty(ref _ntpServerList, value);
    }

    ComboBoxMenuItem? _selectedNTPServer;

    /// <summary>
    /// Item whose Value is the server Url and whose Data is the serial of the device that provides
    /// it, if any.
    /// </summary>
    public ComboBoxMenuItem? SelectedNTPServer
    {
        get => _selectedNTPServer;
        set => SetProperty(ref _selectedNTPServer, value);
    }
    
    private string? _readbackTimeZone;

    public string? ReadbackTimeZone
    {
        get => _readbackTimeZone;
        set => SetProperty(ref _readbackTimeZone, value);
    }

    /// <summary>
    /// Shared radio settings sent to devices. LoraCheckTimeSetting makes it an enabled slave in
    /// GroupID, and SetRFInfoForDeviceAsync clears Enable on this same object before sending it.
    /// </summary>
    private RFManageInfo _rfManageInfo = new RFManageInfo();

    public RFManageInfo RFManageInfo
    {
        get => _rfManageInfo;
        set => SetProperty(ref _rfManageInfo, value);
    }

    /// <summary>
    /// Group written into RFManageInfo and later matched by SetLoraDateTime.
    /// </summary>
    private string? _groupID = string.Empty;

    public string? GroupID
    {
        get => _groupID;
        set => SetProperty(ref _groupID, value);
    }

    private bool _isLoraGroupIdError;

    public bool IsLoraGroupIdError
    {
        get => _isLoraGroupIdError;
        set => SetProperty(ref _isLoraGroupIdError, value);
    }
    /// <summary>
    /// Put at the top of the server list only when the cloud list is null and no stored entry
    /// already has this Url.
    /// </summary>
    const string DEFAULT_NTP_SERVER="ntp.timeservice.example";
    public ICommand FailedReTry => new DelegateCommand<object>(OnRetryCommand, _ => true);

    public ICommand AddServerCommon => new DelegateCommand<object>(OnAddServerCommon, _ => true);

    public ICommand DeleteServerCommand => new DelegateCommand<object>(OnServesDeleted, _ => true);

    /// <summary>
    /// Deletes a stored server entry, matched by name and Url, through a TimeManagerService built
    /// with no device. On success the list is reloaded from storage, and the toasts depend on
    /// _isNotifyNTPServiceDelected. Any other parameter type is only logged.
    /// </summary>
    private void OnServesDeleted(object parameter)
    {
        if (parameter is ComboBoxMenuItem info)
        {
            new TimeManagerService(null).DeletedServers(new ServerAddress
            {
                Name = info.Name,
                Url = info.Value
            }, result =>
            {
                if (result)
                {
                    RefreshNTPServerList();
                    if (_isNotifyNTPServiceDelected)
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Common_DeleteSuccess"),
                            ResultType.Success);
                }
                else
                {
                    if (_isNotifyNTPServiceDelected)
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Common_DeleteFailed"), ResultType.Error);
                }
            });
        }
        else
        {
            NLogHelper.LogInfo(LogModuleType.UI, "删除ntp服务器的其他场景");
        }
    }

    /// <summary>
    /// Opens the add-server window with the current names as its AddressList. The callback ignores
    /// empty input. A saved entry closes the window and reloads the list; a failed save leaves the
    /// window open with an error toast.
    /// </summary>
    private void OnAddServerCommon(object obj)
    {
        var addServer = new AddCustomServer();
        var viewModel = (AddServerViewModel)addServer.DataContext;
        viewModel.AddressList = NtpServerList.Select(x => x.Name).ToList();
        viewModel.ConfirmCallback = (newAddress) =>
        {
            if (!string.IsNullOrEmpty(newAddress))
            {
                // Saved as a user entry stamped with the local time and no device serial, so it
                // later shows as deletable.
                var address = new CustomServerEntity(newAddress, DateTime.Now, null, NTPServiceType.Service);
                if (new TimeManagerService(null).AddCustomServer(address))
                {
                    addServer.Close();
                    RefreshNTPServerList();
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Time_AddSuccess"),
                        ResultType.Success);
                }
                else
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Time_AddFail"),
                        ResultType.Error);
                }
            }
        };
        addServer.Show();
    }

    private void OnRetryCommand(object obj)
    {
        // init runs synchronously, so Loading is replaced by Success or Error within this same
        // call.
        LoadType = LoadType.Loading;
        LoadType = init() ? LoadType.Success : LoadType.Error;
    }

    /// <summary>
    /// Stopping and dropping the timer makes the next init build a new one on whatever dispatcher
    /// is current then.
    /// </summary>
    public override void OnUnLoad()
    {
        base.OnUnLoad();
        NLogHelper.LogDebug($"==============timer OnUnLoad {timer?.GetHashCode()}");

        timer?.Stop();
        timer = null;
    }

    /// <summary>
    /// Prepares the panel for a new device list. It resets to manual mode, fills the editable clock
    /// and the Lora clock with the PC's local date and time, starts the timer, then loads servers
    /// and time zones. It returns false only when no device list was given.
    /// </summary>
    private bool init()
    {
        if (_deviceModels == null)
        {
            NLogHelper.LogInfo(LogModuleType.UI, "ScreenCtrlTimeSettingViewMode 加载失败");
            ErrMsg = ResourceDictionaryManager.GetResource("Time_DeviceError");
            return false;
        }

        IsRadioHandChecked = true;
        string str;
        // The time is set before the date, so the time setter returns early on first load; the
        // date setter then has both strings and computes SelectTime and summer time.
        TerminalTime = str = DateTime.Now.ToString("HH:mm:ss");
        LoraTerminalTime = str;
        CurrentTerminalTime = str = DateTime.Now.ToString("yyyy-MM-dd");
        LoraCurrentTerminalTime = str;
        InitTimer();
        getDeviceInfo();
        return true;
    }

    private void getDeviceInfo()
    {
        // The server list loads first, then the time zones; both update bound collections on the
        // UI dispatcher.
        RefreshNTPServerList();
        GetTimeInfo();
    }

    private void GetTimeInfo()
    {
        LoadTimeZone();
    }

    /// <summary>
    /// Applies the synchronized-playback setting to all devices one at a time. Devices without the
    /// capability are listed as unsupported and never contacted.
    /// </summary>
    private async Task SetSyncPlay()
    {
        // Starting from an empty list means the popup shows only this run's failures.
        Details.Clear();
        var syncFailedTitle = ResourceDictionaryManager.GetResource("SyncPlayFailedTitle");
        var baseSyncPlay = ResourceDictionaryManager.GetResource("PlayControl_BaseSyncPlay");

        List<Task> tasks = new List<Task>();
        object lockObject = Details;

        foreach (var deviceModel in _deviceModels)
        {
            // Devices whose config does not claim SyncPlay, including those with no config loaded,
            // are recorded as unsupported and never contacted.
            if (deviceModel.SFConfig?.ConfigInfo?.SyncPlay != true)
            {
                lock (lockObject)
                {
                    Details.Add(new DeviceOperation
                    {
                        DeviceName = deviceModel.AliasName,
                        FailureReason = ResourceDictionaryManager.GetResource("Device_Operation_NotSupport")
                    });
                }
                continue;
            }

            var task = Task.Run(async () =>
            {
                // PlayControlService is a singleton whose device is repointed for each device,
                // so each task is awaited before the next device is handled.
                PlayControlService.Instance.SetDeviceModel(deviceModel);
                var tcs = new TaskCompletionSource<bool>();

                PlayControlService.Instance.SetSyncPlay(SyncPlay, result =>
                {
                    try
                    {
                        // A null result is recorded as an external-device error. An unsuccessful
                        // result has its code mapped through ParseResultCodeToDetails. A success
                        // is only logged.
                        if (result != null)
                        {
                            if (result.IsSuccess)
                            {
                                NLogHelper.LogDebug(deviceModel.AliasName + "设置同步播放成功:");
                            }
                            else
                            {
                                ParseResultCodeToDetails(result.Code, deviceModel);
                            }
                        }
                        else
                        {
                            NLogHelper.LogDebug(deviceModel.AliasName + "设置同步播放失败:");
                            lock (lockObject)
                            {
                                Details.Add(new DeviceOperation
                                {
                                    DeviceName = deviceModel.AliasName,
                                    FailureReason = ResourceDictionaryManager.GetResource("Control_ExternalDevice_Error")
                                });
                            }
                        }

                        tcs.SetResult(true);
                    }
                    catch (Exception ex)
                    {
                        // An exception while recording faults tcs. The awaited task rethrows it,
                        // and SetSyncPlay ends without showing any result.
                        tcs.SetException(ex);
                    }
                });

                await tcs.Task;
            });

            await task;
            tasks.Add(task);
        }

        // Every task was already awaited inside the loop, so this only completes.
        await Task.WhenAll(tasks);

        // Any failures open the popup; with none, a success toast is shown instead.
        ShowResult(baseSyncPlay, syncFailedTitle);
        if (Details.Count == 0)
        {
            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetSuccessTip"),
                ResultType.Success);
        }
    }

    private void ShowResult(string baseSyncPlay, string syncFailedTitle)
    {
        if (Details.Count > 0)
        {
            ShowErrorTips(baseSyncPlay, syncFailedTitle, Details);
        }
    }

    /// <summary>
    /// Rebuilds NtpServerList. Cloud entries, when present, are inserted one by one at index 0, so
    /// they end up reversed ahead of the stored ones: cloud [A, B] with stored [L] gives [B, A, L].
    /// With no cloud list, the default server is kept at the top. If the stored list is null, the
    /// cloud entries are dropped.
    /// </summary>
    private void RefreshNTPServerList()
    {
        var mTimeManagerService = new TimeManagerService(null);
        var localServerList = mTimeManagerService.GetServerListFromDB(true);
        var cloudServerList = mTimeManagerService.GetCloudServerAddr();

        if (cloudServerList != null)
        {
            foreach (var serverAddress in cloudServerList)
            {
                localServerList?.Insert(0, serverAddress);
            }
        }
        else if(localServerList!=null)
        {
          // Compared by Url, so a stored entry with the default address under another name still
          // prevents a second copy.
          if(!localServerList.Any(x=>x.Url==DEFAULT_NTP_SERVER))
          {
              localServerList.Insert(0, new ServerAddress()
              {
                  Name = DEFAULT_NTP_SERVER,
                  Url = DEFAULT_NTP_SERVER,
                  IsUserDefined = false,
              });
          }
        }

        // The collection is bound to the UI, so it is replaced on the dispatcher thread. A null
        // stored list leaves the current items in place.
        Application.Current.Dispatcher.Invoke(() =>
        {
            if (localServerList != null)
            {
                NtpServerList.Clear();

                originServerAddresses = localServerList;
                localServerList.ForEach(x =>
                {
                    // Data carries the serial of a device-provided server, which later detects a
                    // device being pointed at itself. Only user-defined entries can be deleted,
                    // and none can be edited.
                    NtpServerList.Add(new ComboBoxMenuItem
                    {
                        Name = x.Name,
                        Value = x.Url,
                        Data = x.DeviceSN,
                        IsCustom = x.IsUserDefined,
                        CanEdit = false,
                        CanDelete = x.IsUserDefined,
                    });
                });
            }
        });
    }

    /// <summary>
    /// Rebuilds TimeZoneList on the UI thread from the Android 11 zone table, labelling each zone
    /// in the app language.
    /// </summary>
    private void LoadTimeZone()
    {
        Application.Current.Dispatcher.Invoke(() =>
        {
            TimeZoneList.Clear();
            _originalTimeZoneList = TimeZoneTool.GetTimeZoneList(TimeZoneTool.DeviceTimeZoneType.Android11, true);
            var languageCodeDictionary = new Dictionary<string, string>
            {
                { "ZH", "ChineseName" },
                { "JP", "JPName" },
                { "ES", "ESName" },
                { "FR", "FRName" },
                { "KR", "KRName" },
                { "EN", "ENName" },
                { "AR", "ArabicName" },
                { "IT", "ItalianName" },
                { "PT", "PTName" }
            };

            foreach (var customeTimeZone in _originalTimeZoneList)
            {
                string propertyName;

                // The language code picks a property of the zone entry by name. A language not in
                // the dictionary falls back to TimeZoneID.
                if (!languageCodeDictionary.TryGetValue(CommonAppConfig.AppCurrentLanguage.ToString(), out propertyName))
                {
                    propertyName = "TimeZoneID";
                }

                // The text is read through reflection. A missing property or a null value falls
                // back to the zone Id, and the label is the UTCOffset in parentheses followed by
                // that text.
                var languageText =
                    (string)customeTimeZone.GetType().GetProperty(propertyName)?.GetValue(customeTimeZone);


                TimeZoneList.Add(new TimeZoneForUI
                {
                    Id = customeTimeZone.TimeZoneID,
                    Name = $"({customeTimeZone.UTCOffset}) {languageText ?? customeTimeZone.TimeZoneID}",
                    Gmt = customeTimeZone.Offset,
                });
            }
        });
    }
    

    /// <summary>
    /// Returns the given time, or UTC now, shifted by the selected zone's current offset, or null
    /// with no zone. "UTC+05:30" is cut to "+05:30", giving 5 + 30/60 = 5.5 hours; "UTC-03:30"
    /// gives -3.5.
    /// </summary>
    private DateTime? CalcTimeString(DateTime? datetime = null)
    {
        if (null == SelectedTimeZone)
        {
            return null;
        }

        var date = datetime ?? DateTime.UtcNow;

        // Dropping the "UTC" prefix leaves "+HH:mm": the sign at index 0, the hours at 1-2 and the
        // minutes at 4-5.
        string offSet = GetSelectedTimeZoneOffset().Substring(3);
        var hours = Double.Parse(offSet.Substring(1, 2));
        var minuts = double.Parse(offSet.Substring(4, 2));
        hours = hours + minuts / 60;
        if (offSet[0].ToString() == "-")
        {
            hours = hours * (-1);
        }

        date = date.AddHours(hours);
        return date;
    }

    /// <summary>
    /// Turns a millisecond Unix timestamp string into a DateTime. It drops the last three digits
    /// and adds the rest as seconds to the Unix epoch: "1234567" becomes 1234 seconds, with the
    /// milliseconds cut off, not rounded. A string shorter than three characters makes Substring
    /// throw.
    /// </summary>
    public DateTime ConvertIntDateTime(string stamp)
    {
        stamp = stamp.Substring(0, stamp.Length - 3);
        var time = CustomConvert.ToDouble(stamp);
        var timeMin = new DateTime(1970, 1, 1);
        return timeMin.AddSeconds(time);
    }

    /// <summary>
    /// Timer tick that moves both displayed clocks on by one second. Convert.ToDateTime reads
    /// "HH:mm:ss" as that time today, so "23:59:59" plus a second gives 00:00:00, and the date
    /// string moves on a day before the time string changes. The Lora clock only advances its time
    /// string. Any parse failure is logged and the tick is skipped.
    /// </summary>
    private void OnChangeComputerTime(object? state, EventArgs eventArgs)
    {
        try
        {
            var theDateTime = Convert.ToDateTime(TerminalTime);
            theDateTime = theDateTime.AddSeconds(1);
            if (theDateTime.TimeOfDay == TimeSpan.Zero)
            {
                CurrentTerminalTime = DateTime.ParseExact(CurrentTerminalTime, "yyyy-MM-dd", CultureInfo.InvariantCulture)
                    .AddDays(1).ToString("yyyy-MM-dd");
            }
            TerminalTime = theDateTime.ToString("HH:mm:ss");

            theDateTime = Convert.ToDateTime(LoraTerminalTime);
            theDateTime = theDateTime.AddSeconds(1);
            LoraTerminalTime = theDateTime.ToString("HH:mm:ss");
        }
        catch (Exception)
        {
            NLogHelper.LogDebug("更新时间异常");
        }
    }

    private void InitTimer()
    {
        timer?.Stop();
        if (null == timer)
        {
            // Created on the dispatcher of the thread that calls init and fires every second at
            // Normal priority. An existing timer is reused and restarted instead.
            timer = new DispatcherTimer(TimeSpan.FromMilliseconds(1000), DispatcherPriority.Normal,
                OnChangeComputerTime,
                Dispatcher.CurrentDispatcher);
        }

        timer.Start();


        NLogHelper.LogDebug($"==============timer created {timer.GetHashCode()}");
    }

    /// <summary>
    /// Checks the input, then applies the chosen mode to every device. A zone is required except in
    /// Lora mode. It returns true only when Details stays empty; the manual-time and zone pushes
    /// only log their failures, so they never change the result.
    /// </summary>
    async Task<bool> ApplyTimeInfo()
    {
        if (SelectedTimeZone == null && !IsRadioLoraChecked)
        {
            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("SelectTimeZoneTip"), ResultType.Warning);
            return false;
        }
        // When flags overlap, manual wins, then NTP, then GPS, and the Lora check below overrides
        // them all. With no flag set, the previous type stays.
        if (IsRadioHandChecked)
            CorrectTimeType = CorrectTimeTypeEnum.Manual;
        else if (IsRadioNtpChecked)
            CorrectTimeType = CorrectTimeTypeEnum.NTP;
        else if (IsRadioGPSChecked)
            CorrectTimeType = CorrectTimeTypeEnum.GPS;
        if (IsRadioLoraChecked)
        {
            CorrectTimeType = CorrectTimeTypeEnum.Lora;
            // GroupID must be 1 to 64 ASCII letters or digits. The one-second timeout makes Regex
            // throw RegexMatchTimeoutException instead of running on. A failed check flags the
            // field for the view and sends nothing.
            if (string.IsNullOrWhiteSpace(GroupID) || !Regex.Match(GroupID, "^[a-zA-Z0-9]{1,64}$", RegexOptions.None, TimeSpan.FromSeconds(1)).Success)
            {
                IsLoraGroupIdError = true;
                return false;
            }

            IsLoraGroupIdError = false;
            await LoraCheckTimeSetting();
        }
        else
        {
            await ReadAndSetConfig();
        }

        // Only manual mode pushes the entered date and time. Lora mode never does, since its type
        // is Lora at this point.
        if (CorrectTimeType == CorrectTimeTypeEnum.Manual)
        {
            SetTimeToTerminal();
        }

        // Blocks the calling thread for 100 ms before the zone is pushed.
        Thread.Sleep(100);
        if (!IsRadioLoraChecked)
            SetTimeZone();
        
        return Details.Count == 0;
    }

    /// <summary>
    /// Handles devices one after another, each awaited, with ExternalDeviceService.Instance pointed
    /// at the device first. Offline and not-logged-in devices, and devices without Lora info
    /// support, are recorded and skipped. Devices with an NTP server have NTP turned off first. The
    /// rest get the shared RFManageInfo as a slave of GroupID. Failures are shown, then device
    /// clocks are read back in the background.
    /// </summary>
    private async Task LoraCheckTimeSetting()
    {
        Details.Clear();
        var baseSyncPlay = ResourceDictionaryManager.GetResource("Time_Lora");
        var syncFailedTitle = ResourceDictionaryManager.GetResource("LoraSettingFailedTitle");

        foreach (var deviceModel in _deviceModels)
        {
            _deviceModel = deviceModel;
            // The singleton's device is set before the status check, and SetRFInfo below sends
            // through it.
            ExternalDeviceService.Instance.SetDeviceModel(new TreeDeviceItemModel(deviceModel));
            //不在线的设备直接失败
            if (!GetDeviceStatus(deviceModel))
                continue;
            //只设置支持中继的
            if (deviceModel.SFConfig?.ConfigInfo?.RadioFrequencyManage is not { IsSupportLoraInfo: true })
            {
                Details.Add(new DeviceOperation
                {
                    DeviceName = deviceModel.AliasName,
                    FailureReason = ResourceDictionaryManager.GetResource("Device_Operation_NotSupport")
                });
                continue;
            }

            //如果是Lora设备，现需要禁用NTP
            if (deviceModel.SFConfig?.ConfigInfo?.TimeControl is { NTPServer: true })
            {
                var tcs = new TaskCompletionSource<bool>();
                var ntpServiceInfo = new NTPServiceInfo
                {
                    Enable = false
                };
                new TimeManagerService(deviceModel).SetNTPServiceInfo(ntpServiceInfo, () => { tcs.SetResult(true); },
                    code =>
                    {
                        ParseResultCodeToDetails(code, deviceModel);
                        tcs.SetResult(false);
                    });
                // If turning NTP off fails, its code is already recorded and this device's radio
                // is left untouched. On success, the server entry naming this device is removed
                // without a toast.
                if (!(await tcs.Task))
                {
                    continue; //如果设置NTP关闭失败 直接Continue
                }
                else
                {
                    OnDeleteNTPServiceSuc();
                }
            }

            RFManageInfo.Mode = RFModel.SLAVE;
            RFManageInfo.Enable = true;
            RFManageInfo.GroupID = GroupID;
            //如果再次点击了确认按钮，要给一个默认选项
            if (RFManageInfo.SynchroEnable is { TimeEnable: false, BrightnessEnable: false, EnvironmentalMonitoring: false, VolumeEnable: false})
            {
                RFManageInfo.SynchroEnable.TimeEnable = true;
            }

            var taskCompletionSource = new TaskCompletionSource();
            // Both callbacks complete the source, so an error is recorded and the loop still moves
            // on.
            ExternalDeviceService.Instance.SetRFInfo(RFManageInfo, success =>
            {
                {
                    NLogHelper.LogInfo(deviceModel.AliasName + " setRFInfo success");
                    taskCompletionSource.SetResult();
                }
            }, error =>
            {
                {
                    ParseResultCodeToDetails((int)error, deviceModel);
                    taskCompletionSource.SetResult(); 
                }
            });
            await taskCompletionSource.Task;
        }

        ShowResult(baseSyncPlay, syncFailedTitle);
        SetLoraDateTime();
    }

    //获取并判断设备的状态，如是否在线、是否登录
    private bool GetDeviceStatus(DeviceModel deviceModel)
    {
        // Under the Details lock, Offline and OnlineNotLogged devices are recorded and return
        // false. Any other status returns true with nothing recorded.
        lock (Details)
        switch (deviceModel.Status)
        {
            case DeviceStatus.Offline:
                Details.Add(new DeviceOperation
                {
                    DeviceName = deviceModel.AliasName,
                    FailureReason = ResourceDictionaryManager.GetResource("ScreenShotText_Offline")
                });
                break;
            case DeviceStatus.OnlineNotLogged:
                Details.Add(new DeviceOperation
                {
                    DeviceName = deviceModel.AliasName,
                    FailureReason = ResourceDictionaryManager.GetResource("ScreenShotText_LogOut")
                });
                break;
            default:
                return true;
        }

        return false;
    }

    /// <summary>
    /// Removes the first server entry whose DeviceSN equals _deviceModel's serial, with its toast
    /// muted. If nothing matches, nothing happens.
    /// </summary>
    void OnDeleteNTPServiceSuc()
    {
        var serverAddress = originServerAddresses.FirstOrDefault(x => x.DeviceSN == _deviceModel?.Sn);
        if (serverAddress != null)
        {
            _isNotifyNTPServiceDelected = false;
            OnServesDeleted(new ComboBoxMenuItem()
            {
                Name = serverAddress.Name,
                Value = serverAddress.Url
            }); //删除Url
            _isNotifyNTPServiceDelected = true;
        }
    }

    /// <summary>
    /// Module types accepted for GPS: four built in, plus a comma-separated list from shared
    /// preferences, split and lowercased as they stand, then deduplicated.
    /// </summary>
    List<string> GetSupportedMobileModuleTypeList()
    {
        var customSupportTypeStr = SharePreference.GetInstance("EvtavoSharePreference.json")
            .GetValue("SupportedMobileModuleType");

        List<string> types = new List<string>();
        //默认支持
        types.Add("ec20f");
        types.Add("ec200s");
        types.Add("eg25");
        types.Add("mc660-cn");

        if (!string.IsNullOrEmpty(customSupportTypeStr))
        {
            foreach (var s in customSupportTypeStr.Split(','))
            {
                types.Add(s.ToLower());
            }
        }

        return types.Distinct().ToList();
    }

    /// <summary>
    /// Runs in the background after a Lora apply. It queries online, logged-in devices that support
    /// Lora info and, for each in turn, reads its radio info. Only a slave in the current GroupID
    /// has its zone and time read into the Lora clock. Each such device overwrites the one before,
    /// so the last one read is shown.
    /// </summary>
    void SetLoraDateTime()
    {
        //读取有效的支持设备

        Task.Run(async () =>
        {
            var devices =
                DeviceListService.Instance.QueryDeviceModels(x =>
                    x is { Status: DeviceStatus.OnlineLogged, SFConfig.ConfigInfo.RadioFrequencyManage.IsSupportLoraInfo: true });
            // A null query result ends the task with no change.
            if (devices == null) return;
            foreach (var device in devices.ToList())
            {
                var tcs = new TaskCompletionSource<bool>();
                new TimeManagerService(device).GetRFInfo(manageInfo =>
                {
                    if (manageInfo.GroupID == GroupID && manageInfo.Mode == RFModel.SLAVE)
                    {
                        tcs.SetResult(true);
                    }
                    else
                    {
                        tcs.SetResult(false);
                    }
                }, error => { tcs.SetResult(false); });


                // Errors and group or mode mismatches skip the device without touching the clock.
                if (await tcs.Task)
                {
                    var deviceTcs = new TaskCompletionSource();
                    new TimeManagerService(device).GetZone(obj =>
                    {
                        // A zone unknown to Tzdb skips this device. Otherwise the offset at the
                        // current instant, such as "UTC+08:00", is added to the device's UTC time,
                        // so 02:00:00 UTC shows as 10:00:00.
                        var timeZone = DateTimeZoneProviders.Tzdb.GetZoneOrNull(obj.timeZone);
                        if (timeZone == null)
                        {
                            deviceTcs.SetResult();
                            return;
                        }

                        Instant instant = SystemClock.Instance.GetCurrentInstant();
                        ZoneInterval zoneCurrent = timeZone.GetZoneInterval(instant);
                        string GMT = "UTC" + zoneCurrent.WallOffset.ToString("+HH:mm", null);
                        var result = ConvertIntDateTime(obj.utcTimeMillis.ToString());
                        DateTime? now;
                        now = AddZoneOffsetTime(result, GMT);

                        LoraCurrentTerminalTime = now?.ToString("yyyy-MM-dd") ?? _loraCurrentTerminalTime;
                        LoraTerminalTime = now?.ToString("HH:mm:ss") ?? _loraTerminalTime;
                        deviceTcs.SetResult();
                    }, code => { deviceTcs.SetResult(); });
                    await deviceTcs.Task;
                } //如果打开监听，从机时间取得主机时间。
            }
        });
    }

    /// <summary>
    /// Applies NTP, GPS or manual mode to all reachable devices concurrently and shows one failure
    /// popup. The popup title follows the mode: GPS and manual have their own texts, and NTP is the
    /// default.
    /// </summary>
    async Task ReadAndSetConfig()
    {
        Details.Clear();
        List<Task> tasks = new List<Task>();
        object lockObject = Details;
        var baseSyncPlay = ResourceDictionaryManager.GetResource("Time_NTP");
        var syncFailedTitle = ResourceDictionaryManager.GetResource("NtpSettingFailedTitle");
        if (IsRadioGPSChecked)
        {
            baseSyncPlay = ResourceDictionaryManager.GetResource("Time_GPS");
            syncFailedTitle = ResourceDictionaryManager.GetResource("GpsSettingFailedTitle");
        }
        else if (IsRadioHandChecked)
        {
            baseSyncPlay = ResourceDictionaryManager.GetResource("Time_Hand");
            syncFailedTitle = ResourceDictionaryManager.GetResource("HandSettingFailedTitle");
        }

        foreach (var deviceModel in _deviceModels)
        {
            //不在线的设备直接失败
            if (!GetDeviceStatus(deviceModel))
                continue;
            // Devices run concurrently and all write to Details. Paths inside the helpers that
            // write through ParseResultCodeToDetails take the same lock.
            var task = ProcessDeviceTimeSettingAsync(deviceModel, lockObject);
            tasks.Add(task);
        }

        await Task.WhenAll(tasks);

        ShowResult(baseSyncPlay, syncFailedTitle);
    }

    private async Task ProcessDeviceTimeSettingAsync(DeviceModel deviceModel, object lockObject)
    {
        // 如果是自己,或者NTP时间和服务器的相等时，不设置（不重启）
        if (deviceModel.Status == DeviceStatus.Offline)
        {
            lock (lockObject)
            {
                Details.Add(new DeviceOperation
                {
                    DeviceName = deviceModel.AliasName,
                    FailureReason = ResourceDictionaryManager.GetResource("ScreenShotText_Offline")
                });
            }

            return;
        }

        // The radio is turned off first when NTP points at this device's own server entry (its
        // Data equals the serial), or when the device supports Lora info and has Lora time on. A
        // failure here skips the rest for this device.
        if ((IsRadioNtpChecked && SelectedNTPServer?.Data?.ToString() == deviceModel.Sn) ||
            ((IsRadioNtpChecked || IsRadioGPSChecked || IsRadioHandChecked) &&
             deviceModel.SFConfig?.ConfigInfo?.RadioFrequencyManage is { IsSupportLoraInfo: true } &&
             deviceModel.SFConfig?.ConfigInfo?.TimeControl is { Lora: true }))
        {
            if (!await SetRFInfoForDeviceAsync(deviceModel))
            {
                return;
            }
        }

        // In GPS mode the device must pass CheckGpsSupportAsync; otherwise it is recorded as
        // unsupported and not configured.
        if (IsRadioGPSChecked)
        {
            if (!await CheckGpsSupportAsync(deviceModel))
            {
                lock (lockObject)
                {
                    Details.Add(new DeviceOperation
                    {
                        DeviceName = deviceModel.AliasName,
                        FailureReason = ResourceDictionaryManager.GetResource("Device_Operation_NotSupport")
                    });
                }

                return;
            }
        }

        await SetTimeConfigForDeviceAsync(deviceModel);
    }

    /// <summary>
    /// Sends the shared RFManageInfo with Enable cleared through a fresh ExternalDeviceService, so
    /// concurrent devices each keep their own target. On error the code is recorded and false is
    /// returned.
    /// </summary>
    private async Task<bool> SetRFInfoForDeviceAsync(DeviceModel deviceModel)
    {
        var tcs = new TaskCompletionSource<bool>();
        RFManageInfo.Enable = false;
        var externalDeviceService = new ExternalDeviceService();
        externalDeviceService.SetDeviceModel(deviceModel);
        // 如果是Lora设备，无论是配置哪种设备，在对时前都要先关闭Lora
        externalDeviceService.SetRFInfo(RFManageInfo, _ => { tcs.SetResult(true); }, error =>
        {
            ParseResultCodeToDetails((int)error, deviceModel);
            tcs.SetResult(false);
        });
        return await tcs.Task;
    }

    /// <summary>
    /// True only when the config claims GPS and the reported mobile module type is in
    /// GetSupportedMobileModuleTypeList. A missing type or a failed query gives false.
    /// </summary>
    private async Task<bool> CheckGpsSupportAsync(DeviceModel deviceModel)
    {
        var tcs = new TaskCompletionSource<bool>();
        if (deviceModel.SFConfig?.ConfigInfo?.TimeControl is not { GPS: true })
        {
            tcs.SetResult(false);
            return await tcs.Task;
        }

        var timeManagerService = new TimeManagerService(deviceModel);
        timeManagerService.GetMobileNetInfo(modeState =>
        {
            if (modeState.ModuleType == null)
            {
                tcs.SetResult(false);
                return;
            }

            // The device type is lowercased before the lookup, and a type not in the list counts
            // as unsupported.
            tcs.SetResult(GetSupportedMobileModuleTypeList().Contains(modeState.ModuleType.ToLower()));
        }, errorStatus =>
        {
            NLogHelper.LogInfo(LogModuleType.UI, " GetMobileNetInfo ModuleType ERR ");
            tcs.SetResult(false);
        });
        return await tcs.Task;
    }

    /// <summary>
    /// Reads the device's correction config, changes it and writes it back, so fields not set here
    /// keep their device values.
    /// </summary>
    private async Task SetTimeConfigForDeviceAsync(DeviceModel deviceModel)
    {
        var tcs = new TaskCompletionSource<bool>();
        new TimeManagerService(deviceModel).GetCorrectTimeInfo(config =>
        {
            // The server is empty when none is selected, the device's existing server when the
            // selection is the device itself, and otherwise the selected Url. A selection with
            // Data "SN1" applied to device SN1 keeps config.Ntp.Server.
            var ntp = new Ntp
            {
                Enable = CorrectTimeType == CorrectTimeTypeEnum.NTP,
                Server = SelectedNTPServer == null ? string.Empty :
                    SelectedNTPServer?.Data?.ToString() == deviceModel.Sn ? config.Ntp.Server : SelectedNTPServer.Value
            };
            config.Ntp = ntp;
            // This reads the device's Lora flag before the lines below overwrite it, so a device
            // that had Lora on stays Enabled even in manual mode.
            config.Enabled = ntp.Enable || config.Lora.Enable || IsRadioGPSChecked;
            // GPS stays off whenever NTP is on. Lora follows the Lora radio button, which is off
            // on this path.
            config.Gps.Enable = IsRadioGPSChecked && !ntp.Enable;
            config.Lora.Enable = IsRadioLoraChecked;
            new TimeManagerService(deviceModel).SetCorrectTimeConfig<SetResult>(config, _ =>
            {
                NLogHelper.LogInfo(deviceModel.AliasName + " 对时设置成功");
                tcs.SetResult(true);
            }, code =>
            {
                ParseResultCodeToDetails(code, deviceModel);
                tcs.SetResult(false);
            });
        }, code =>
        {
            ParseResultCodeToDetails(code, deviceModel);
            tcs.SetResult(false);
        });
        // Read and write failures both map their codes and complete the source, so the caller
        // always resumes.
        await tcs.Task;
    }

    /// <summary>
    /// Pushes the entered date and time, as UTC milliseconds, to every device in the list whatever
    /// its status. CalcUTC runs again for each device, and results are only logged.
    /// </summary>
    void SetTimeToTerminal()
    {
        foreach (var deviceModel in _deviceModels)
        {
            new TimeManagerService(deviceModel).CalibrateTime<SetResult>(_ =>
            {
                NLogHelper.LogDebug(deviceModel.AliasName + "Set Time To Terminal Success");
            }, code =>
            {
                NLogHelper.LogDebug(deviceModel.AliasName + "Set Time To Terminal Failure");
            },
                CalcUTC());
        }
    }

    /// <summary>
    /// Convert.ToDateTime parses the joined strings with the current culture, not with the exact
    /// format UpdateSelectTime uses.
    /// </summary>
    long CalcUTC()
    {
        var theDateTime = Convert.ToDateTime(CurrentTerminalTime + " " + TerminalTime);
        return CalcUtcByGTMString(theDateTime);
    }

    /// <summary>
    /// Turns a wall time in the selected zone into Unix milliseconds by taking the zone's offset
    /// back off: 10:00:00 at "UTC+08:00" becomes 02:00:00, and at "UTC-03:30" becomes 13:30:00. The
    /// offset used is the current one, not the one in force on the given date.
    /// </summary>
    long CalcUtcByGTMString(DateTime datetime)
    {
        var theDateTime = datetime;

        string offSet = GetSelectedTimeZoneOffset().Substring(3);
        double hours = Double.Parse(offSet.Substring(1, 2));
        double minuts = double.Parse(offSet.Substring(4, 2));
        hours = hours + minuts / 60;
        // A positive offset is subtracted and a negative one added, the reverse of CalcTimeString.
        if (offSet[0].ToString() == "+")
        {
            hours = hours * (-1);
        }

        theDateTime = theDateTime.AddHours(hours);

        // Ticks of the shifted time minus ticks of the epoch, turned into milliseconds and
        // truncated by the cast.
        var ts1 = new TimeSpan(theDateTime.Ticks);
        var ts2 = new TimeSpan(new DateTime(1970, 1, 1, 0, 0, 0).Ticks);
        var ts3 = ts1.Subtract(ts2);
        return (long)ts3.TotalMilliseconds;
    }

    /// <summary>
    /// Adds an offset in "UTC±HH:mm" form to a UTC time, the reverse of CalcUtcByGTMString. A null
    /// time passes through unchanged.
    /// </summary>
    DateTime? AddZoneOffsetTime(DateTime? now, string offset)
    {
        var offSet = offset.Substring(3);
        double hours = Double.Parse(offSet.Substring(1, 2));
        double minuts = double.Parse(offSet.Substring(4, 2));
        hours = hours + minuts / 60;
        if (offSet[0].ToString() == "-")
        {
            hours = hours * (-1);
        }

        now = now?.AddHours(hours);
        return now;
    }

    /// <summary>
    /// Runs only with a zone selected, since ApplyTimeInfo requires one outside Lora mode. Sends
    /// the zone Id and its Gmt to every device; failures are only logged.
    /// </summary>
    void SetTimeZone()
    {
        var timeZone = new TimeAndZone()
        {
            timeZone = SelectedTimeZone!.Id,
            Gmt = SelectedTimeZone.Gmt
        };

        foreach (var deviceModel in _deviceModels)
        {
            new TimeManagerService(deviceModel).SetZone<SetResult>(timeZone, _ =>
            {
                NLogHelper.LogDebug(deviceModel.AliasName + "set time zone success");
            }, code =>
            {
                NLogHelper.LogDebug(deviceModel.AliasName + "set time zone failure");
            });
        }
    }

    /// <summary>
    /// Same timer teardown as OnUnLoad, so the next init creates a fresh timer.
    /// </summary>
    public void Uc_StopEvent()
    {
        timer?.Stop();
        timer = null;
        NLogHelper.LogDebug($"==============timer Uc_StopEvent {timer?.GetHashCode()}");
    }

    /// <summary>
    /// Looks up the selected Id in Tzdb and formats the wall offset at the current instant,
    /// daylight saving included, as in "UTC+05:30". An Id unknown to Tzdb gives null, and the next
    /// call throws.
    /// </summary>
    string GetSelectedTimeZoneOffset()
    {
        var timeZone = DateTimeZoneProviders.Tzdb.GetZoneOrNull(SelectedTimeZone!.Id);
        Instant instant = SystemClock.Instance.GetCurrentInstant();
        ZoneInterval zoneInterval = timeZone.GetZoneInterval(instant);
        return "UTC" + zoneInterval.WallOffset.ToString("+HH:mm", null);
    }

    public override string GetTitle()
    {
        return ResourceDictionaryManager.GetResource("Control_TimeSynchronization");
    }

    /// <summary>
    /// Reports success without contacting any device; OnUpdateDeviceModelList hides the read-back
    /// button for this panel.
    /// </summary>
    public override Task<bool> OnReadBack()
    {
        return Task.FromResult(true);
    }

    protected override void OnUpdateDeviceModelList(List<DeviceModel> deviceModelList)
    {
        // Shows Apply and hides Read back, then loads the panel for the new list.
        OnUpdateParentHandle?.Invoke(new MonitorHomeSettingUpdateInfo { IsShowApplyBtn = true, IsShowReadBackBtn = false });
        _deviceModels = deviceModelList;
        _deviceModel = deviceModelList.FirstOrDefault();
        LoadType = LoadType.Loading;
        LoadType = init() ? LoadType.Success : LoadType.Error;
    }

    public override async Task<bool> OnApply()
    {
        return await ApplyTimeInfo();
    }
#region Helper
    /// <summary>
    /// Shows a failed-status popup titled with the mode text plus a fixed suffix. Its action opens
    /// the per-device detail window and does nothing for an empty list.
    /// </summary>
    private void ShowErrorTips(string title, string detailWindowTitle, List<DeviceOperation> details)
    {
        // The rows are copied into a new collection, so clearing Details for a later batch does
        // not empty a detail window already offered.
        var detailsInfo = new ObservableCollection<DeviceOperation>(details);
        BatchOperationResultManager.Instance.ShowPopup(
            BatchOperationResultBox.OperationStatus.Failed,
            title + ResourceDictionaryManager.GetResource("Control_SetFailedTip"),
            () =>
            {
                if (detailsInfo == null || detailsInfo.Count <= 0)
                {
                    return;
                }

                var batchOperationDetail =
                    new BatchOperationDetail(detailWindowTitle, detailsInfo);
                batchOperationDetail.Show();
            }, 5);
    }

    /// <summary>
    /// Maps a device result code to a localized reason. Unknown codes fall back to a generic
    /// failure text. This locks Details and may be called from concurrent callbacks.
    /// </summary>
    void ParseResultCodeToDetails(int resultCode, DeviceModel device)
    {
        // The lock covers the whole if-chain, and each call adds exactly one row. -1002 gets the
        // same generic failed text as any code not matched here.
        lock (Details)
        if (resultCode == (int)ApiResultCode.ResponseTimeout)
        {
            Details.Add(new DeviceOperation()
            {
                DeviceName = device.AliasName,
                FailureReason = ResourceDictionaryManager.GetResource("Device_Operation_Timeout")
            });
        }
        else if (resultCode == -1002)
        {
            Details.Add(new DeviceOperation()
            {
                DeviceName = device.AliasName,
                FailureReason = ResourceDictionaryManager.GetResource("Device_Operation_Failed")
            });
        }
        else if (resultCode == -998)
        {
            Details.Add(new DeviceOperation()
            {
                DeviceName = device.AliasName,
                FailureReason = ResourceDictionaryManager.GetResource("Device_Operation_Device_Offline")
            });
        }
        else if (resultCode == -999)
        {
            Details.Add(new DeviceOperation
            {
                DeviceName = device.AliasName,
                FailureReason = ResourceDictionaryManager.GetResource("Device_Operation_Device_Online_NotLogin")
            });
        }
        else if (resultCode == (int)ApiResultCode.LoraSyncError)
        {
            Details.Add(new DeviceOperation()
            {
                DeviceName = device.AliasName,
                FailureReason = ResourceDictionaryManager.GetResource("Lora_SyncTip")
            });
        }
        else if (resultCode == brireria.Core.Device.Control.PlayControl.PlayControlRepository.UNSUPPORT_PAUSE_ERROR)
        {
            Details.Add(new DeviceOperation()
            {
                DeviceName = device.AliasName,
                FailureReason = ResourceDictionaryManager.GetResource("Device_Operation_NotSupport")
            });
        }
        else
        {
            Details.Add(new DeviceOperation()
            {
                DeviceName = device.AliasName,
                FailureReason = ResourceDictionaryManager.GetResource("Device_Operation_Failed")
            });
        }
    }
#endregion
}
