/*
 * Backs the time-synchronization settings page for one selected device, by reading the device's
 * time settings, showing them as bindable properties and writing the user's changes back. When the
 * device changes or a read-back is requested, init reads the capability config, then awaits in
 * turn the NTP server list, the terminal zone and time, the correct-time configuration, the NTP
 * service state, the network module, the RF/Lora state and the GPS data. A dispatcher timer
 * advances the shown terminal time every second and re-reads the sync status on every fifth tick.
 * OnApply writes the chosen sync mode, the base-device NTP or Lora master service, a manual time
 * if one was chosen, and the time zone. Several setters call each other so that TimeBaseDeviceOpen
 * and the two primary-service flags stay consistent.
 */
using Config;
using Microsoft.Practices.Composite.Presentation.Commands;
using NodaTime;
using Brireria.Base.Log;
using Brireria.Base.Network.WebSocket;
using Brireria.Base.Utils;
using Brireria.Base.Utils.Models;
using Brireria.Bll.Device;
using Brireria.Bll.Device.Control;
using Brireria.Bll.Device.Monitor;
using Brireria.Core.Device.Control.NetWork.model;
using Brireria.Core.Device.Control.TimeManager.Model;
using Brireria.Core.Device.Model.Device;
using Brireria.Core.Device.WebSocketChannel.Model;
using Brireria.Core.Device.WebSocketChannel.Model.Network;
using Brireria.Core.Device.WebSocketChannel.Model.Peripheral;
using WSGpsInfo = Brireria.Core.Device.WebSocketChannel.Model.Network.WSGpsInfo;
using Helper = Brireria.Base.Utils.Helper;
using Brireria.UI.Common.Component;
using Brireria.UI.Common.Component.Controls;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.MonitorControl.View;
using Brireria.UI.MonitorControl.ViewModel.Home;
using brireria.Core.Device.Control.PlayControl;
using brireria.Core.Device.DAL.DBModel;
using brireria.Core.Device.Model.Device;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Brireria.UI.MonitorControl.ViewModel.Time
{
    /// <summary>
    /// Settings view model driven by AbsSettingControlViewModel through its overrides GetTitle,
    /// OnReadBack, OnApply, OnUpdateDeviceModel and OnUnLoad. Fields ending in Record keep raw
    /// values or resource keys rather than localized text, so LanguageChanged can rebuild every
    /// localized string after the UI language switches.
    /// </summary>
    public class ScreenCtrlTimeSettingViewMode : AbsSettingControlViewModel
    {
        private const string Websocket_Tag_ExternalDevice = "ExternalDevice";
        /// <summary>
        /// Last NTP server the user picked, matched by Name. RefreshNTPServerList uses it to select
        /// the same server again after it clears and rebuilds NtpServerList.
        /// </summary>
        private ComboBoxMenuItem recordSelectedNtpServer;
        /// <summary>
        /// Item created from the server the device reported when that server was not in the local
        /// list. RefreshNTPServerList appends it again after each rebuild, so the device's own
        /// setting stays selectable.
        /// </summary>
        private ComboBoxMenuItem deviceNTPService;
        /// <summary>
        /// Set only by the success callback of OnServesDeleted. OnServesDeletedAfter then removes
        /// it from NtpServerList, so a deletion takes two commands: confirm on the device, then
        /// update the list.
        /// </summary>
        private ComboBoxMenuItem deletedComboBoxMenuItem;
        private DeviceModel _deviceModelRecord;
        private bool _isGPSModuleInstallRecord;
        private bool _isRfExpandedRecord;
        private int _gPSSignalStateRecord;
        private SFConfigInfo sfConfigItem;
        /// <summary>
        /// Replaced with a new instance at the start of every init; the read-back callbacks set its
        /// completion and success flags.
        /// </summary>
        private ReadResult _readResult;
        /// <summary>
        /// Replaced at the start of every apply and also by init; the write callbacks mark
        /// completion and failure on it.
        /// </summary>
        private SetResult _setResult;
        private bool _isLoadingCorrectTimeMode;
        private bool _isSupportTimeCtr;
        private bool _isApplying;
        private bool _isApplyEnabled;
        private bool _isShowLoadingPic;
        private bool _hasPartContent;
        private UserControl _partContent;
        private string _errMsg;
        private System.Windows.Threading.DispatcherTimer timer;
        private CorrectTimeTypeEnum _correctTimeType;
        private bool _isLoraPGroupIdError;
        private bool _isLoraSGroupIdError;
        private bool _isReadComplete;
        private List<CustomeTimeZone> _originalTimeZoneList;
        /// <summary>
        /// True only while SetCurrentTime runs. The SelectedTimeZone setter then leaves LastZoneId
        /// alone and does not recompute the displayed time from the PC clock, because
        /// SetCurrentTime writes the time read back from the device right afterwards.
        /// </summary>
        private bool _isSetTime;
        private string _currentTerminalTime;
        private string _terminalTime;
        private bool _isRadioNtpChecked;
        private bool _isRadioGPSChecked;
        private bool _isRadioLoraChecked;
        private bool _isRadioHandChecked;
        private bool _isSupportRadioFrequency;
        private bool _isHardwareExist;
        private bool _isSupportGPS;
        private bool _isSupportLora;
        private bool _isDisplayLora;
        private bool _isDisplayPrimaryLora;
        private bool _isOpenSummerTime;
        private bool _isLoadingTime;
        private bool _syncPlay;
        private bool _isSupportSyncPlay;
        private bool _isRfExpanded;
        private string _rfExpandedString;
        private bool _ntpService;
        private bool _timeBaseDeviceOpen;
        private bool _isSupportSetBaseDevice;
        private bool _openLoraPrimaryTimeService;
        private bool _openNTPPrimaryTimeService;
        private LoadType _loadType;
        /// <summary>
        /// Id of the zone selected last. LanguageChanged uses it to select the same zone in the
        /// rebuilt, re-localized list.
        /// </summary>
        private string recordSelectedTimeZoneId = string.Empty;
        private ImageSource _syncIcon;
        /// <summary>
        /// Id of the zone that was selected before the latest user or language change. It starts as
        /// Europe/London and is not updated by changes made inside SetCurrentTime.
        /// </summary>
        public string LastZoneId { get; private set; } = "Europe/London";
        private string _lastSyncTime;
        /// <summary>
        /// These hold resource keys, not display text. LanguageChanged resolves them again so the
        /// sync-status labels follow the current language.
        /// </summary>
        private string lastNTpSyncTimeRecord = "Time_SyncErr";
        private string lastLoraSyncTimeRecord = "Time_SyncErr";
        private string lastGpsSyncTimeRecord = "Time_SyncErr";
        private SolidColorBrush _syncTimeColor;
        private SolidColorBrush _loarConnectStatusColor;
        private SolidColorBrush _gpsConnectStatusColor;
        private ObservableCollection<TimeZoneForUI> _timeZoneList = new ObservableCollection<TimeZoneForUI>();
        private TimeZoneForUI _selectedTimeZone = new TimeZoneForUI();
        public DateTime SelectTime { get; set; } = DateTime.Now;
        /// <summary>
        /// The per-mode icons, colours and texts start in the error state and only switch to the OK
        /// state once a read-back reports a successful sync.
        /// </summary>
        private ImageSource _syncGpsIcon = Helper.ResourceDictionaryManager.GetResourceObj<ImageSource>("TimeSyncErrDrawingImage", null);
        private ImageSource _syncLoraIcon = Helper.ResourceDictionaryManager.GetResourceObj<ImageSource>("TimeSyncErrDrawingImage", null);
        private ImageSource _syncNtpIcon = Helper.ResourceDictionaryManager.GetResourceObj<ImageSource>("TimeSyncErrDrawingImage", null);
        private string _lastGPSSyncTime = Helper.ResourceDictionaryManager.GetResource("Time_SyncErr");
        private SolidColorBrush _lastGPSColor = Helper.ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("WarningColor1", null);
        private SolidColorBrush _lastNtpColor = Helper.ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("WarningColor1", null);
        private SolidColorBrush _lastLoraColor = Helper.ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("WarningColor1", null);
        private string _lastNTPSyncTime = Helper.ResourceDictionaryManager.GetResource("Time_SyncErr");
        private string _lastLoraSyncTime = Helper.ResourceDictionaryManager.GetResource("Time_SyncErr");
        private WSLoraState _loraState = new WSLoraState();
        private WSGpsInfo _wsGpsModel = new WSGpsInfo();
        private bool _isFastInit = true;
        private RFManageInfo _rfManageInfo = new RFManageInfo();
        public ScreenCtrlTimeSettingViewMode()
        {
            // Removing the handler before adding it leaves at most one registration of this
            // instance on the static language event.
            CommonAppConfig.AppLanguageChanged -= LanguageChanged;
            CommonAppConfig.AppLanguageChanged += LanguageChanged;
        }

        /// <summary>
        /// Rebuilds the time-zone list in the new language, because the display names are read from
        /// per-language properties. It then selects the recorded zone again or falls back to the
        /// first entry. Assigning a new WSGpsInfo built from the recorded values makes bindings
        /// that depend on the GPS model re-evaluate.
        /// </summary>
        private void LanguageChanged(object sender, LanguageType e)
        {
            LoadTimeZone(this._deviceModelRecord?.Platform ?? string.Empty);
            SelectedTimeZone = TimeZoneList.FirstOrDefault(x => x.Id == recordSelectedTimeZoneId) ?? TimeZoneList[0];
            LastNTPSyncTime = Helper.ResourceDictionaryManager.GetResource(lastNTpSyncTimeRecord);
            LastGPSSyncTime= Helper.ResourceDictionaryManager.GetResource(lastGpsSyncTimeRecord);
            LastLoraSyncTime = Helper.ResourceDictionaryManager.GetResource(lastLoraSyncTimeRecord);
            WSGpsModel = new WSGpsInfo { GPSSignalState = _gPSSignalStateRecord, IsGPSModuleInstall = _isGPSModuleInstallRecord };
            RfExpandedString = _isRfExpandedRecord ? Helper.ResourceDictionaryManager.GetResource("External_RFConnect_Connected") : Helper.ResourceDictionaryManager.GetResource("External_RFConnect_DisConnected");
        }
        #region Property

        /// <summary>
        /// 是否支持对时功能
        /// </summary>
        public bool IsSupportTimeCtr
        {
            get { return _isSupportTimeCtr; }
            set { SetProperty(ref _isSupportTimeCtr, value); }
        }
        /// <summary>
        /// 是否正在提交
        /// </summary>
        public bool IsApplying
        {
            get { return this._isApplying; }
            // Each change re-runs CheckApplyEnabled, so the Apply button is disabled for the whole
            // time an apply is in progress.
            set { SetProperty(ref _isApplying, value); CheckApplyEnabled(); }
        }
        public bool IsApplyEnabled
        {
            get { return this._isApplyEnabled; }
            set { SetProperty(ref _isApplyEnabled, value); }
        }
        public bool IsShowLoadingPic
        {
            get => this._isShowLoadingPic;
            set => SetProperty(ref _isShowLoadingPic, value);
        }
        public bool HasPartContent
        {
            get => this._hasPartContent;
            set => SetProperty(ref _hasPartContent, value);
        }
        public UserControl PartContent
        {
            get => this._partContent;
            set => SetProperty(ref _partContent, value);
        }
        public string ErrMsg
        {
            get => this._errMsg;
            set => SetProperty(ref _errMsg, value);
        }

        public CorrectTimeTypeEnum CorrectTimeType
        {
            get => this._correctTimeType;
            // Changing the sync type also re-evaluates whether Apply is allowed, because the NTP
            // type requires a selected server.
            set { SetProperty(ref _correctTimeType, value); CheckApplyEnabled(); }
        }

        public bool IsLoraPGroupIdError
        {
            get { return _isLoraPGroupIdError; }
            set { SetProperty(ref _isLoraPGroupIdError, value); }
        }
        public bool IsLoraSGroupIdError
        {
            get { return _isLoraSGroupIdError; }
            set { SetProperty(ref _isLoraSGroupIdError, value); }
        }

        public ObservableCollection<TimeZoneForUI> TimeZoneList
        {
            get { return _timeZoneList; }
            set
            {
                SetProperty(ref _timeZoneList, value);
            }
        }
        public TimeZoneForUI SelectedTimeZone
        {
            get { return _selectedTimeZone; }
            set
            {
                // 终端的时区变化就走这个方法
                // 如果触发了第二次，则以最后一次为准。 1.是【获取】的情况，防止【设置时间】执行【GetZone】时被覆盖；2.是【设置】的情况，防止回退时被覆盖
                if (!_isSetTime && SelectedTimeZone != null)
                {
                    // Saves the Id of the selection that is being replaced, before SetProperty
                    // overwrites it.
                    this.LastZoneId = SelectedTimeZone.Id;
                }
                SetProperty(ref _selectedTimeZone, value);
                // Recorded for LanguageChanged; a null value keeps the previous Id.
                if (value != null)
                    recordSelectedTimeZoneId = value.Id;
                if (_selectedTimeZone != null)
                {
                    // Daylight-saving flag for the present moment in the newly selected zone; the
                    // CurrentTerminalTime setter below then replaces it with the value for the
                    // displayed time.
                    IsOpenSummerTime = Helper.TimeZoneTool.GetNowIsDst(_selectedTimeZone.Id);
                }
                if (!_isSetTime)
                {
                    // When the user picks a zone, the displayed date and time are recalculated
                    // from the PC's current UTC time plus the zone's current offset.
                    // CalcTimeString returns null when no zone is selected, which leaves both
                    // strings empty.
                    CurrentTerminalTime = CalcTimeString()?.ToString("yyyy-MM-dd")??"";
                    TerminalTime = CalcTimeString()?.ToString("HH:mm:ss")??"";
                }
            }
        }
        public string CurrentTerminalTime
        {
            get => this._currentTerminalTime;
            set
            {
                // Setting the date re-parses SelectTime and then recomputes daylight saving for
                // that parsed local time in the selected zone. The TerminalTime setter does not
                // update the daylight-saving flag.
                SetProperty(ref _currentTerminalTime, value);
                UpdateSelectTime();
                IsOpenSummerTime = SelectedTimeZone != null && Helper.TimeZoneTool.IsDaylightSavingTime(this.SelectTime, this.SelectedTimeZone.Id);
            }
        }
        public string TerminalTime
        {
            get { return this._terminalTime; }
            set
            {
                SetProperty(ref _terminalTime, value);
                UpdateSelectTime();
            }
        }

        /// <summary>
        /// Joins the date and time strings and parses them strictly as yyyy-MM-dd HH:mm:ss with the
        /// invariant culture. It does nothing until both parts are set, because the two setters
        /// fire one after the other. On a parse failure SelectTime keeps its earlier value and only
        /// a log line is written.
        /// </summary>
        public void UpdateSelectTime()
        {
            if (string.IsNullOrEmpty(CurrentTerminalTime) || string.IsNullOrEmpty(TerminalTime))
            {
                return;
            }
            string timeString = $"{CurrentTerminalTime} {TerminalTime}";
            if (DateTime.TryParseExact(timeString,"yyyy-MM-dd HH:mm:ss",CultureInfo.InvariantCulture,DateTimeStyles.None,out DateTime date))
            {
                SelectTime = date;
            }
            else
            {
                NLogHelper.LogInfo(LogModuleType.UI, $"时间转换失败：{timeString}");
            }
        }

        public bool IsRadioNtpChecked
        {
            get { return _isRadioNtpChecked; }
            set { SetProperty(ref _isRadioNtpChecked, value); }
        }
        public bool IsRadioGPSChecked
        {
            get { return _isRadioGPSChecked; }
            set { SetProperty(ref _isRadioGPSChecked, value); }
        }
        public bool IsRadioLoraChecked
        {
            get { return _isRadioLoraChecked; }
            set { SetProperty(ref _isRadioLoraChecked, value); }
        }
        public bool IsRadioHandChecked
        {
            get { return _isRadioHandChecked; }
            set { SetProperty(ref _isRadioHandChecked, value); }
        }

        public bool IsSupportRadioFrequency
        {
            get { return _isSupportRadioFrequency; }
            set { SetProperty(ref _isSupportRadioFrequency, value); }
        }

        public bool IsHardwareExist
        {
            get { return _isHardwareExist; }
            set { SetProperty(ref _isHardwareExist, value); }
        }
        /// <summary>
        /// 当前终端是否支持GPS
        /// </summary>
        public bool IsSupportGPS
        {
            get { return _isSupportGPS; }
            set { SetProperty(ref _isSupportGPS, value); }
        }

        /// <summary>
        /// 当前终端是否支持Lora
        /// </summary>
        public bool IsSupportLora
        {
            get { return _isSupportLora; }
            set
            {
                SetProperty(ref _isSupportLora, value);
            }
        }

        /// <summary>
        /// 显示从Lora的控件
        /// </summary>
        public bool IsDisplayLora
        {
            get { return _isDisplayLora; }
            set { SetProperty(ref _isDisplayLora, value); }
        }
        /// <summary>
        /// 显示主Lora的控件
        /// </summary>
        public bool IsDisplayPrimaryLora
        {
            get { return _isDisplayPrimaryLora; }
            set { SetProperty(ref _isDisplayPrimaryLora, value); }
        }

        public bool IsOpenSummerTime
        {
            get { return _isOpenSummerTime; }
            set { SetProperty(ref _isOpenSummerTime, value); }
        }

        public bool IsLoadingTime
        {
            get { return _isLoadingTime; }
            set { SetProperty(ref _isLoadingTime, value); }
        }

        public bool SyncPlay
        {
            get { return _syncPlay; }
            set { SetProperty(ref _syncPlay, value); }
        }

        public bool IsSupportSyncPlay
        {
            get { return _isSupportSyncPlay; }
            set { SetProperty(ref _isSupportSyncPlay, value); }
        }

        public bool IsRfExpanded
        {
            get { return _isRfExpanded; }
            set
            {
                // The record is updated only on a real change; the connected or disconnected text
                // is re-localized on every set.
                if (_isRfExpanded != value)
                {
                    _isRfExpandedRecord = value;
                }
                SetProperty(ref _isRfExpanded, value);
                RfExpandedString = value ? Helper.ResourceDictionaryManager.GetResource("External_RFConnect_Connected") : Helper.ResourceDictionaryManager.GetResource("External_RFConnect_DisConnected");
            }
        }
        public string RfExpandedString
        {
            get { return _rfExpandedString; }
            set { SetProperty(ref _rfExpandedString, value); }
        }

        public bool NTPService
        {
            get { return _ntpService; }
            set
            {
                SetProperty(ref _ntpService, value);
                // Turning off the NTP server capability while the Lora primary service is off also
                // closes the base-device option.
                if (!value && !OpenLoraPrimaryTimeService)
                {
                    TimeBaseDeviceOpen = false;
                }
            }
        }

        /// <summary>
        /// Controls the base-device (time-server) role. Opening it hides the Lora slave controls,
        /// moves a Lora radio selection to NTP, and turns on one primary service if none is on,
        /// preferring NTP when the NTP capability exists and otherwise Lora. Closing it turns off
        /// NTP first and otherwise Lora. Example close with NTP on: setting
        /// OpenNTPPrimaryTimeService to false calls this setter again with false; both services are
        /// now off, so neither branch fires and the recursion stops.
        /// </summary>
        public bool TimeBaseDeviceOpen
        {
            get { return _timeBaseDeviceOpen; }
            set
            {
                SetProperty(ref _timeBaseDeviceOpen, value);
                IsDisplayLora = !value && IsSupportLora;
                if (value)
                {
                    if (IsRadioLoraChecked)
                    {
                        IsRadioNtpChecked = true;
                    }
                    if (NTPService && !OpenLoraPrimaryTimeService && !OpenNTPPrimaryTimeService)
                    {
                        OpenNTPPrimaryTimeService = true;
                    }
                    else if (!OpenNTPPrimaryTimeService && !OpenLoraPrimaryTimeService)
                    {
                        OpenLoraPrimaryTimeService = true;
                    }
                }
                else
                {
                    if (OpenNTPPrimaryTimeService)
                    {
                        OpenNTPPrimaryTimeService = false;
                    }
                    else if (OpenLoraPrimaryTimeService)
                    {
                        OpenLoraPrimaryTimeService = false;
                    }
                }
            }
        }
        public bool IsSupportSetBaseDevice
        {
            get { return _isSupportSetBaseDevice; }
            set { SetProperty(ref _isSupportSetBaseDevice, value); }
        }
        /// <summary>
        /// Turning the Lora primary service on opens the base device. Turning it off closes the
        /// base device only when NTP is also off, so one remaining service keeps the role open.
        /// </summary>
        public bool OpenLoraPrimaryTimeService
        {
            get { return _openLoraPrimaryTimeService; }
            set
            {
                SetProperty(ref _openLoraPrimaryTimeService, value);
                if (value && !TimeBaseDeviceOpen)
                {
                    TimeBaseDeviceOpen = true;
                }
                else
                {
                    if (!value && !OpenNTPPrimaryTimeService && TimeBaseDeviceOpen)
                    {
                        TimeBaseDeviceOpen = false;
                    }
                }
            }
        }
        /// <summary>
        /// Like the Lora setter, except that turning NTP off with Lora also off writes
        /// TimeBaseDeviceOpen false even when it is already closed; that nested set finds both
        /// services off and stops.
        /// </summary>
        public bool OpenNTPPrimaryTimeService
        {
            get { return _openNTPPrimaryTimeService; }
            set
            {
                SetProperty(ref _openNTPPrimaryTimeService, value);
                if (value && !TimeBaseDeviceOpen)
                {
                    TimeBaseDeviceOpen = true;
                }
                else if (!value && !OpenLoraPrimaryTimeService)
                {
                    TimeBaseDeviceOpen = false;
                }
            }
        }
        public LoadType LoadType
        {
            get { return _loadType; }
            set { SetProperty(ref _loadType, value); }
        }
        public ImageSource SyncIcon
        {
            get { return _syncIcon; }
            set { SetProperty(ref _syncIcon, value); }
        }

        public ImageSource SyncGpsIcon
        {
            get { return _syncGpsIcon; }
            set { SetProperty(ref _syncGpsIcon, value); }
        }
        public ImageSource SyncLoraIcon
        {
            get { return _syncLoraIcon; }
            set { SetProperty(ref _syncLoraIcon, value); }
        }
        public ImageSource SyncNTPIcon
        {
            get { return _syncNtpIcon; }
            set { SetProperty(ref _syncNtpIcon, value); }
        }

        public string lastSyncTime
        {
            get { return _lastSyncTime; }
            set { SetProperty(ref _lastSyncTime, value); }
        }
        public string LastGPSSyncTime
        {
            get { return _lastGPSSyncTime; }
            set { SetProperty(ref _lastGPSSyncTime, value); }
        }
        public SolidColorBrush LastGPSColor
        {
            get { return _lastGPSColor; }
            set { SetProperty(ref _lastGPSColor, value); }
        }
        public SolidColorBrush LastNtpColor
        {
            get { return _lastNtpColor; }
            set { SetProperty(ref _lastNtpColor, value); }
        }
        public SolidColorBrush LastLoraColor
        {
            get { return _lastLoraColor; }
            set { SetProperty(ref _lastLoraColor, value); }
        }
        public string LastNTPSyncTime
        {
            get { return _lastNTPSyncTime; }
            set { SetProperty(ref _lastNTPSyncTime, value); }
        }
        public string LastLoraSyncTime
        {
            get { return _lastLoraSyncTime; }
            set { SetProperty(ref _lastLoraSyncTime, value); }
        }
        public SolidColorBrush SyncTimeColor
        {
            get { return _syncTimeColor; }
            set { SetProperty(ref _syncTimeColor, value); }
        }
        public SolidColorBrush LoarConnectStatusColor
        {
            get { return _loarConnectStatusColor; }
            set { SetProperty(ref _loarConnectStatusColor, value); }
        }
        public SolidColorBrush GpsConnectStatusColor
        {
            get { return _gpsConnectStatusColor; }
            set { SetProperty(ref _gpsConnectStatusColor, value); }
        }

        public bool IsGPSExsit
        {
            get => _isGPSExsit;
            set => SetProperty(ref _isGPSExsit, value);
        }

        public bool IsGPSReading
        {
            get => _isGPSReading;
            set => SetProperty(ref _isGPSReading, value);
        }

        public WSLoraState LoraState
        {
            get { return this._loraState; }
            set
            {
                _loraState = value;
                // Raises the notification by hand because the object is replaced without
                // SetProperty's equality check.
                base.RaisePropertyChanged("LoraState");
            }
        }
        public WSGpsInfo WSGpsModel
        {
            get => _wsGpsModel;
            set
            {
                // The record fields change only when the install or signal state differs, and they
                // feed LanguageChanged. The connection colour shows the success colour when a GPS
                // module is installed and the warning colour otherwise.
                if (value != null && (_isGPSModuleInstallRecord != value.IsGPSModuleInstall || _gPSSignalStateRecord != value.GPSSignalState))
                {
                    _isGPSModuleInstallRecord = value.IsGPSModuleInstall;
                    _gPSSignalStateRecord = value.GPSSignalState;
                }
                SetProperty(ref _wsGpsModel, value);
                if (value != null)
                {
                    GpsConnectStatusColor = value.IsGPSModuleInstall ? Helper.ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("SucessColor1", null) : Helper.ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("WarningColor1", null);
                }
            }
        }

        #endregion

        private bool _isGPSExsit;
        private bool _isGPSReading;
        /// <summary>
        /// Each read returns a new command whose canExecute is always true; executing it pushes the
        /// current SyncPlay value to the device.
        /// </summary>
        public ICommand ApplySyncPlay
        {
            get
            {
                return new DelegateCommand<object>(OnApplySyncPlay, arg => true);
            }
        }
        public void OnApplySyncPlay(object obj)
        {
            SetSyncPlay();
        }
        /// <summary>
        /// 判断机型是否支持GPS
        /// </summary>
        /// <returns></returns>
        private bool IsGPSSupport()
        {
            // Reads GPS support from the device's capability config; a missing device or missing
            // config counts as unsupported.
            if (DeviceModel != null)
            {
                return DeviceModel.SFConfig?.ConfigInfo.TimeControl.GPS ?? false;
            }
            return false;
        }


        /// <summary>
        /// 加载GPS信息，数据同步放前面阻塞用，数据监听放后面的监听ReadMGS消息
        /// </summary>
        /// <returns></returns>
        private void LoadGPSInfo()
        {
            // 设置默认值
            IsGPSExsit = IsGPSSupport();
            // Stops when the device lacks GPS support. Otherwise it clears the model and starts
            // the read-back without awaiting it, so init returns before the GPS data arrives and
            // IsGPSReading stays true until it does.
            if (!IsGPSExsit) return;
            IsGPSReading = true;
            WSGpsModel = new WSGpsInfo();
            GetGPSDataSync();
        }
        /// <summary>
        /// Subscribes to live GPS messages only after the one-time read-back succeeds; on failure
        /// it logs, clears the reading flag and never subscribes.
        /// </summary>
        private async Task GetGPSDataSync()
        {
            if (IsGPSExsit && !await GetGPSInfo())
            {
                NLogHelper.LogError("GetGPSInfo Failed！");
                IsGPSReading = false;
                return;
            }
            NLogHelper.LogDebug("GetGPSInfo Success");
            IsGPSReading = false;
            // 同步GPS数据成功再监听MSG消息
            SubscribeGPSData();
        }
        private Task<bool> GetGPSInfo()
        {
            // Wraps the callback API in a Task. Both branches complete it, so the await in
            // GetGPSDataSync ends whether the read succeeds or fails.
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            NetWorkService.Instance.GetGPSInfo((result) =>
            {
                if (result != null && result.IsSuccess && result.Data != null)
                {
                    NLogHelper.LogDebug("回读GPS数据成功！");
                    WSGpsModel = result.Data;
                    tcs.SetResult(true);
                }
                else
                {
                    NLogHelper.LogError("回读GPS数据失败");
                    tcs.SetResult(false);
                }
            });
            return tcs.Task;
        }

        private void SubscribeGPSData()
        {
            IsGPSExsit = IsGPSSupport();
            if (!IsGPSExsit) return;
            // Incoming payloads are UTF-8 JSON wrapped in WSMessage. Messages for another serial
            // number or another topic are dropped, and a null message or null data is logged and
            // leaves WSGpsModel unchanged.
            DeviceWebSocketService.Instance.Subscribe(MessageTopic.monitor_gps_data, true, (topic, sn, data) =>
            {
                if (DeviceModel?.Sn != sn)
                {
                    NLogHelper.LogDebug("收到消息:GPS message，DeviceModel?.SN != sn");
                    return;
                }
                if (topic == MessageTopic.monitor_gps_data.ToString())
                {
                    string dataStr = Encoding.UTF8.GetString(data.ToArray());
                    NLogHelper.LogDebug("收到消息:GPS message=" + dataStr);
                    var message = Helper.iJsonConvert.DeserializeObject<WSMessage<WSGpsInfo>>(dataStr);
                    if (message != null)
                    {
                        WSGpsInfo wsGpsInfo = message.data;
                        if (wsGpsInfo != null)
                        {
                            WSGpsModel = wsGpsInfo;
                        }
                        else
                        {
                            NLogHelper.LogError("GPS wsGpsInfo == null");
                        }
                    }
                    else
                    {
                        NLogHelper.LogError("GPS message == null");
                    }
                }
            });
        }

        #region NTP

        private ObservableCollection<ComboBoxMenuItem> _ntpServerList;
        List<ServerAddress> originServerAddresses = new List<ServerAddress>();
        private List<ServerAddress> _cloudNtpServerList;
        private ComboBoxMenuItem _selectedNTPServer;
        private long _dstOffset;
        private string _readbackTimeZone;
        /// <summary>
        /// Host name put at the top of the list only when there is no cloud server list and the
        /// local list lacks an entry with this Url.
        /// </summary>
        private const string DEFAULT_NTP_SERVER = "ntp.timeservice.example";
        /// <summary>
        /// Sync timestamp kept back when SetSyncInfo runs before a zone is selected; SetCurrentTime
        /// formats it later with the zone's offset. Cleared at the start of every
        /// GetCorrectTimeMode.
        /// </summary>
        private long? _lastMessageTime = null;
        public ObservableCollection<ComboBoxMenuItem> NtpServerList
        {
            get { return _ntpServerList; }
            set { SetProperty(ref _ntpServerList, value); }
        }

        public List<ServerAddress> CloudNtpServerList
        {
            get { return _cloudNtpServerList; }
            set { SetProperty(ref _cloudNtpServerList, value); }
        }

        /// <summary>
        /// 当前选中的NTP服务器
        /// </summary>
        public ComboBoxMenuItem SelectedNTPServer
        {
            get { return _selectedNTPServer; }
            set
            {
                SetProperty(ref _selectedNTPServer, value);
                // Only non-null values are recorded, so the list being cleared during a rebuild
                // does not lose the user's choice.
                if (value != null)
                {
                    if (value.Name != recordSelectedNtpServer?.Name)
                    {
                        recordSelectedNtpServer = value;
                    }
                }
            }
        }

        /// <summary>
        /// 终端的夏令时偏移
        /// </summary>
        public long DSTOffset
        {
            get { return _dstOffset; }
            set { SetProperty(ref _dstOffset, value); }
        }

        /// <summary>
        /// 回读过来的时区
        /// </summary>
        public string ReadbackTimeZone
        {
            get { return _readbackTimeZone; }
            set { SetProperty(ref _readbackTimeZone, value); }
        }
        public RFManageInfo RFManageInfo
        {
            get { return _rfManageInfo; }
            set { SetProperty(ref _rfManageInfo, value); }
        }
        #endregion


        #region Command


        /// <summary>
        /// 失败后重试
        /// </summary>
        public ICommand FailedReTry
        {
            get
            {
                return new DelegateCommand<object>(OnRetryCommand, arg => true);
            }
        }


        /// <summary>
        /// 添加NTP服务器地址
        /// </summary>
        public ICommand AddServerCommon
        {
            get
            {
                return new DelegateCommand<object>(OnAddServerCommon, arg => true);
            }
        }

        /// <summary>
        /// 删除NTP服务器地址
        /// </summary>
        public ICommand DeleteServerCommand
        {
            get
            {
                return new DelegateCommand<object>(OnServesDeleted, arg => true);
            }
        }
        /// <summary>
        /// 删除NTP服务器地址后
        /// </summary>
        public ICommand DeleteServerAfterCommand
        {
            get
            {
                return new DelegateCommand<object>(OnServesDeletedAfter, arg => true);
            }
        }

        public ICommand LoraSettingCommand
        {
            get
            {
                return new DelegateCommand<object>(LoraSetting, arg => true);
            }
        }
        /// <summary>
        /// Opens the external-device settings detail page on tab index 2, passing the view type and
        /// tab through the parameter dictionary.
        /// </summary>
        private void LoraSetting(object o)
        {
            Dictionary<string, object> parameter = new Dictionary<string, object>();
            parameter.Add("ViewType", MonitorHomeSettingDetailsViewType.ExternalDevces);
            parameter.Add("DisplayTab", 2);
            RouterManager.Instance.MonitorHomeSettingRouter?.NavigateTo(UI.Common.Component.MonitorHomeSettingNavigationRouterName.MonitorHomeSettingDetails, parameter);
        }
        /// <summary>
        /// Sends the item to the device as a ServerAddress to be deleted. On success it keeps the
        /// item for OnServesDeletedAfter and drops from originServerAddresses the entry whose
        /// DeviceSN equals the current device's serial. OnDeleteNTPServiceSuc also calls this
        /// method with an item it builds.
        /// </summary>
        private void OnServesDeleted(object parameter)
        {
            //点击删除弹框
            var comboBoxMenu = parameter as ComboBoxMenuItem;
            if (comboBoxMenu != null && DeviceModel != null)
            {
                new TimeManagerService(DeviceModel).DeletedServers(new ServerAddress() { Name = comboBoxMenu.Name, Url = comboBoxMenu.Value, IsUserDefined = comboBoxMenu.CanDelete }, (result) =>
                {
                    if (result)
                    {
                        deletedComboBoxMenuItem = comboBoxMenu;
                        var serverAddress = originServerAddresses.FirstOrDefault(x => x.DeviceSN == DeviceModel?.Sn);
                        if (serverAddress != null)
                        {
                            originServerAddresses.Remove(serverAddress);
                        }
                    }
                    else
                    {
                        NLogHelper.LogInfo(LogModuleType.UI, "删除ntp服务器失败");
                    }
                });
            }
            else
            {
                NLogHelper.LogInfo(LogModuleType.UI, "删除ntp服务器的其他场景");
            }
        }
        /// <summary>
        /// Only a delete that succeeded has set deletedComboBoxMenuItem; while it is null nothing
        /// happens.
        /// </summary>
        private void OnServesDeletedAfter(object obj)
        {
            //删除成功
            if (deletedComboBoxMenuItem != null)
            {
                NtpServerList.Remove(deletedComboBoxMenuItem);
                ResultBox.Instance.ShowResult(Helper.ResourceDictionaryManager.GetResource("Common_DeleteSuccess"), ResultType.Success);
            }
        }

        private void OnAddServerCommon(object obj)
        {
            if (DeviceModel == null) return;
            // The dialog gets the names already in the list. Its confirm callback stores a custom
            // server with the current time, and only a successful store closes the dialog and
            // rebuilds the list from the database.
            AddCustomServer add = new AddCustomServer();
            AddServerViewModel addNeiCtrlViewModel = (AddServerViewModel)add.DataContext;
            addNeiCtrlViewModel.AddressList = NtpServerList.Select(x => x.Name).ToList();
            addNeiCtrlViewModel.ConfirmCallback = new Action<string>((newAddress) =>
            {
                if (!string.IsNullOrEmpty(newAddress))
                {
                    CustomServerEntity customServerEntity = new CustomServerEntity(newAddress, DateTime.Now);
                    if (new TimeManagerService(DeviceModel).AddCustomServer(customServerEntity))
                    {
                        add.Close();
                        RefreshNTPServerList();
                        ResultBox.Instance.ShowResult(Helper.ResourceDictionaryManager.GetResource("Time_AddSuccess"), ResultType.Success);
                    }
                    else
                    {
                        ResultBox.Instance.ShowResult(Helper.ResourceDictionaryManager.GetResource("Time_AddFail"), ResultType.Success);
                    }
                }
            });
            add.Show();
        }

        /// <summary>
        /// 重试命令
        /// </summary>
        /// <param name="obj"></param>
        private async void OnRetryCommand(object obj)
        {
            // Runs the full read-back again and maps its result to the Success or Error load
            // state.
            LoadType = UI.Common.View.LoadType.Loading;
            var r = await init();
            LoadType = r ? UI.Common.View.LoadType.Success : UI.Common.View.LoadType.Error;
        }

        /// <summary>
        /// 是否可以提交
        /// </summary>
        private void CheckApplyEnabled()
        {
            if (IsApplying)
            {
                IsApplyEnabled = false;
                return;
            }
            if (!IsRadioNtpChecked && !IsRadioGPSChecked)
            {
                IsApplyEnabled = false;
                return;
            }
            if (CorrectTimeType == CorrectTimeTypeEnum.NTP || IsRadioNtpChecked)
            {
                if (SelectedNTPServer == null)
                {
                    IsApplyEnabled = false;
                    return;
                }
            }

            IsApplyEnabled = true;
        }
        #endregion

        public override void OnUnLoad()
        {
            base.OnUnLoad();
            NLogHelper.LogDebug($"==============timer OnUnLoad {this.GetHashCode()} timerHashCode:{this.timer?.GetHashCode()}");
            // Stops the timer and drops it, so the next successful time read-back creates a new
            // one.
            this.timer?.Stop();
            this.timer = null;
        }

        #region Init

        /// <summary>
        /// Full read-back. It fails early with a localized ErrMsg when there is no device or the
        /// device does not support time control. The server list is recreated before the capability
        /// config is read. After all reads, having neither primary service on closes the base
        /// device, which also shows the Lora slave controls again when Lora is supported; otherwise
        /// the Lora slave controls stay hidden.
        /// </summary>
        public async Task<bool> init()
        {

            if (DeviceModel == null)
            {
                NLogHelper.LogInfo(LogModuleType.UI, "ScreenCtrlTimeSettingViewMode 加载失败");
                ErrMsg = Helper.ResourceDictionaryManager.GetResource("Time_DeviceError");
                return false;
            }
            NtpServerList = new ObservableCollection<ComboBoxMenuItem>();
            initSFConfig();
            if (!IsSupportTimeCtr)
            {
                ErrMsg = Helper.ResourceDictionaryManager.GetResource("Time_DeviceUnSupport");
                return false;
            }
            
            _readResult = new ReadResult();
            _setResult = new SetResult();
            await getDeviceInfo();
            if (!OpenNTPPrimaryTimeService && !OpenLoraPrimaryTimeService)
            {
                TimeBaseDeviceOpen = false;
            }
            else
            {
                IsDisplayLora = false;
            }
            return true;
        }

        /// <summary>
        /// 获取设备时间相关信息
        /// </summary>
        private async Task getDeviceInfo()
        {
            // The server list is loaded first so the correct-time read-back can match
            // config.Ntp.Server against it. GPS comes last and is not awaited.
            RefreshNTPServerList();
            await GetTimeInfo();
            await HasNetModule();
            await GetRFInfo();
            LoadGPSInfo();
        }

        /// <summary>
        /// RF settings are read only when both RF management and Lora info are supported; otherwise
        /// the RF part is marked complete and successful. The external Lora device check runs in
        /// both cases.
        /// </summary>
        private async Task GetRFInfo()
        {
            NLogHelper.LogInfo(LogModuleType.UI, "TimeManager 回读RF \n");
            // 确保loar支持回读后再回读rf
            if (IsSupportRadioFrequency && _isSupportLora)
            {
                var tcs = new TaskCompletionSource();
                new TimeManagerService(DeviceModel).GetRFInfo(async (result) =>
                {
                    onGetRFSuccess(result);
                    tcs.SetResult();
                }, (code) =>
                {
                    _readResult.IsReadSuccess = false;
                    NLogHelper.LogInfo(LogModuleType.UI, "TimeManager 回读RF onGetRFError ");
                    ParseResultCodeToDetails((int)code);
                    tcs.SetResult();
                });
                await tcs.Task;
            }
            else
            {
                _readResult.IsReadRFComplete = true;
                _readResult.IsReadSuccess = true;
            }
            await GetIsLoraSupport();

        }

        private Task GetIsLoraSupport()
        {
            // Whether an external Lora device is attached decides IsRfExpanded, its connected text
            // and the success or warning colour.
            var tcs = new TaskCompletionSource();
            ExternalDeviceService.Instance.IsSupportLora((support) =>
            {
                if (!support)
                {
                    NLogHelper.LogInfo($"Lore NotExist");
                    IsRfExpanded = false;
                    LoarConnectStatusColor = Helper.ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("WarningColor1", null);
                }
                else
                {
                    NLogHelper.LogInfo($"Lore Exist");
                    IsRfExpanded = true;
                    LoarConnectStatusColor = Helper.ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("SucessColor1", null);
                }
                tcs.SetResult();
            });
            return tcs.Task;
        }

        /// <summary>
        /// 回读时间和对时方式
        /// </summary>
        /// <returns></returns>
        private async Task GetTimeInfo()
        {
            // Zones must be loaded before the terminal time so SetCurrentTime can find the
            // device's zone in TimeZoneList. The terminal time is read before the correct-time
            // mode so SetSyncInfo usually has a selected zone; if not, it stores the timestamp in
            // _lastMessageTime.
            LoadTimeZone(DeviceModel?.Platform ?? string.Empty);
            await GetTerminalTime();
            await GetCorrectTimeMode();
            var tcs = new TaskCompletionSource();
            new TimeManagerService(DeviceModel).GetNTPServiceInfo((config) =>
            {
                OnGetNtpServiceInfoSuccess(config);
                tcs.SetResult();
            }, (code) =>
            {
                OnGetNtpServiceFailed(code);
                tcs.SetResult();
            });
            await tcs.Task;
        }

        /// <summary>
        /// 初始化设备能力支持配置
        /// </summary>
        private void initSFConfig()
        {
            // With no capability config nothing is set here, so IsSupportTimeCtr keeps its earlier
            // value. The slave Lora controls show only when the config allows Lora time control
            // and Lora info. The base-device option is offered when there is an NTP server
            // capability or Lora is displayed.
            sfConfigItem = DeviceModel?.SFConfig?.ConfigInfo;
            if (sfConfigItem != null)
            {
                NLogHelper.LogInfo(LogModuleType.UI, $"TimeManager 获取能力集 \n" + Helper.iJsonConvert.SerializeObject(sfConfigItem));
                this.NTPService = sfConfigItem.TimeControl.NTPServer;
                this.IsSupportSyncPlay = sfConfigItem.SyncPlay;
                this.IsSupportTimeCtr = sfConfigItem.TimeControl.IsSupport;
                this.IsSupportLora = sfConfigItem.RadioFrequencyManage.IsSupportLoraInfo;
                this.IsDisplayLora = sfConfigItem.TimeControl.Lora && IsSupportLora;
                this.IsDisplayPrimaryLora = this.IsDisplayLora;
                this.IsSupportRadioFrequency = sfConfigItem.RadioFrequencyManage.IsSupport;
                NLogHelper.LogDebug(DeviceModel?.Sn + "是否支持同步播放:" + IsSupportSyncPlay);
                if (IsSupportSyncPlay)
                {
                    GetSyncPlay();
                }
                IsSupportSetBaseDevice = NTPService || IsDisplayLora;
            }
        }

        private void GetSyncPlay()
        {
            // Fire-and-forget read. A failed or null result sets SyncPlay to false, and a success
            // assumes Data is present.
            PlayControlService.Instance.GetSyncPlay((result) =>
            {
                if (result != null && result.IsSuccess)
                {
                    NLogHelper.LogDebug("获取同步播放成功:");
                    this.SyncPlay = result.Data.enable;
                }
                else
                {
                    NLogHelper.LogDebug("获取同步播放失败:");
                    this.SyncPlay = false;
                }
            });
        }
        private void SetSyncPlay()
        {
            PlayControlService.Instance.SetSyncPlay(this.SyncPlay, (result) =>
            {
                if (result != null && result.IsSuccess)
                {
                    NLogHelper.LogDebug("设置同步播放成功:");
                    ResultBox.Instance.ShowResult(Helper.ResourceDictionaryManager.GetResource("Debug_SetSuccessTip"), ResultType.Success);
                }
                else
                {
                    NLogHelper.LogDebug("设置同步播放失败:");

                    // -1004 gets the timeout message; any other failure, including a null result,
                    // gets the generic error-code message.
                    if (result?.Code == -1004)
                    {
                        ResultBox.Instance.ShowResult(Helper.ResourceDictionaryManager.GetResource("ScreenCtl_SetErrorTimeout"), ResultType.Error);
                    }
                    else
                    {
                        ResultBox.Instance.ShowResult(Helper.ResourceDictionaryManager.GetResource("ScreenCtl_SetReturnErrorCode"), ResultType.Error);
                    }
                }
            });
        }

        private Task HasNetModule()
        {
            NLogHelper.LogInfo(LogModuleType.UI, " HasNetModule 检测是否存在网络模块");
            var tcs = new TaskCompletionSource();
            // When a network module exists, the task completes only after the mobile module type
            // has been checked. Without a module, GPS support comes from the capability config
            // alone.
            new TimeManagerService(DeviceModel).GetHardwareExisted(async (result) =>
            {
                if (result.IsExisted)
                {
                    this.IsHardwareExist = true;
                    await GetMobileNetInfo();
                    tcs.SetResult();
                }
                else
                {
                    IsSupportGPS = sfConfigItem.TimeControl.GPS;
                    this.IsHardwareExist = false;
                    tcs.SetResult();
                }
            }, (code) =>
            {
                this.IsHardwareExist = false;
                ParseResultCodeToDetails(code);
                tcs.TrySetResult();
            });
            return tcs.Task;
        }

        private Task GetMobileNetInfo()
        {

            // GPS counts as supported only when the config allows it and the module type,
            // lower-cased, is in the supported list; for example a reported EC20F matches ec20f. A
            // missing module type or an unsupported one selects the NTP radio.
            List<string> moduleTypeList = GetSupportedMobileModuleTypeList();
            NLogHelper.LogInfo(LogModuleType.UI, $" GetMobileNetInfo ModuleType");

            var tcs = new TaskCompletionSource();
            new TimeManagerService(DeviceModel).GetMobileNetInfo(modeState =>
            {
                //MoudleType为null不支持GPS
                if (modeState.ModuleType == null)
                {
                    IsSupportGPS = false;
                    IsRadioNtpChecked = true;
                    tcs.TrySetResult();
                    return;
                }
                IsSupportGPS = sfConfigItem.TimeControl.GPS && moduleTypeList.Contains(modeState.ModuleType.ToLower());

                if (!IsSupportGPS)
                {
                    IsRadioNtpChecked = true;
                }
                tcs.SetResult();
            }, code =>
            {
                IsSupportGPS = false;
                NLogHelper.LogInfo(LogModuleType.UI, $" GetMobileNetInfo ModuleType ERR ");

                ParseResultCodeToDetails(code);
                tcs.SetResult();
            });
            return tcs.Task;
        }

        /// <summary>
        /// 获取设备支持的移动网络模块类型
        /// </summary>
        /// <returns></returns>
        private List<string> GetSupportedMobileModuleTypeList()
        {
            // Starts from four built-in module types and adds comma-separated extras from the
            // shared preference value, lower-cased but not trimmed. Example: EG25,abc adds eg25
            // and abc, and Distinct then removes the duplicate eg25.
            var pvalue = Helper.SharePreference.GetInstance("EvtavoSharePreference.json").GetValue("SupportedMobileModuleType");
            List<string> typeList = new List<string>();
            typeList.Add("ec20f");
            typeList.Add("ec200s");
            typeList.Add("eg25");
            typeList.Add("mc660-cn");
            if (!string.IsNullOrEmpty(pvalue))
            {
                var serverArr = pvalue.Split(',');
                foreach (var s in serverArr)
                {
                    typeList.Add(s.ToLower());
                }
            }
            return typeList.Distinct().ToList();
        }

        private void onGetRFSuccess(RFManageInfo _rfManageInfo)
        {
            // LastMessageTime is milliseconds since the Unix epoch, shown in the PC's local time.
            // A value of 0 means no message was received, so the label, colour and icon show the
            // error state instead.
            NLogHelper.LogInfo(LogModuleType.UI, $"TimeManager 回读RF onGetRFSuccess：{Helper.iJsonConvert.SerializeObject(_rfManageInfo)}");
            this.RFManageInfo = _rfManageInfo;
            DateTime dateTime = DateTimeOffset.FromUnixTimeMilliseconds(_rfManageInfo.SyncStatus.LastMessageTime).LocalDateTime;
            this.LastLoraSyncTime = _rfManageInfo.SyncStatus.LastMessageTime != 0 ? Helper.ResourceDictionaryManager.GetResource("External_SignalRecvTime") + dateTime.ToString("yyyy-MM-dd HH:mm:ss") : Helper.ResourceDictionaryManager.GetResource("Time_SyncErr");
            this.LastLoraColor = _rfManageInfo.SyncStatus.LastMessageTime != 0 ? Helper.ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("SucessColor1", null) : Helper.ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("WarningColor1", null);
            this.SyncLoraIcon = _rfManageInfo.SyncStatus.LastMessageTime != 0 ? Helper.ResourceDictionaryManager.GetResourceObj<ImageSource>("TimeSyncOkDrawingImage", null) : Helper.ResourceDictionaryManager.GetResourceObj<ImageSource>("TimeSyncErrDrawingImage", null);
            _readResult.IsReadRFComplete = true;
        }

        private void RefreshNTPServerList()
        {
            if (DeviceModel == null)
            {
                return;
            }
            // Local servers come from the database and cloud servers from the service. Each cloud
            // entry is inserted at index 0, so with cloud [A, B] and local [L] the result is [B,
            // A, L]. When the local list is null the cloud entries are not added.
            List<ServerAddress> localServerList = new TimeManagerService(DeviceModel).GetServerListFromDB(true);
            var cloudNTPServerList = new TimeManagerService(DeviceModel).GetCloudServerAddr();
            CloudNtpServerList = cloudNTPServerList;
            if (cloudNTPServerList != null)
            {
                foreach (var serverAddress in cloudNTPServerList)
                {
                    localServerList?.Insert(0, serverAddress);
                }
            }
            else if (localServerList != null)
            {
                if (!localServerList.Any(x => x.Url == DEFAULT_NTP_SERVER))
                {
                    localServerList.Insert(0, new ServerAddress() { Name = DEFAULT_NTP_SERVER, Url = DEFAULT_NTP_SERVER, IsUserDefined = false });
                }
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Runs on the UI thread because it changes the bound collection. Entries whose
                // DeviceSN is this device's own serial are hidden, so a device is not offered
                // itself as a time source.
                if (localServerList != null)
                {
                    originServerAddresses = localServerList;
                    NtpServerList.Clear();
                    localServerList.ForEach(x => {
                        if (x.DeviceSN != DeviceModel.Sn)
                            NtpServerList.Add(new ComboBoxMenuItem { Name = x.Name, Value = x.Url, Data = x.DeviceSN, IsCustom = x.IsUserDefined, CanEdit = false, CanDelete = x.IsUserDefined });
                    });
                }
                if (deviceNTPService != null)
                {
                    if (NtpServerList.FirstOrDefault(x => x.Value == deviceNTPService.Value) == null)
                    {
                        NtpServerList.Add(deviceNTPService);
                    }
                }
                // The recorded choice is found again by Name; if no item has that name the
                // selection becomes null, and without a recorded choice the first item is
                // selected.
                this.SelectedNTPServer = recordSelectedNtpServer != null ? NtpServerList.FirstOrDefault(x => x.Name == recordSelectedNtpServer?.Name) : NtpServerList.FirstOrDefault();
            });
        }


        /// <summary>
        /// 时区加载
        /// </summary>
        private void LoadTimeZone(string plateform)
        {
            // Rebuilt on the UI thread. The current language is mapped to the name of a property
            // of CustomeTimeZone, read through reflection. An unmapped language uses TimeZoneID as
            // the property name, and a missing or non-string value falls back to the zone Id. Each
            // display name is prefixed with its UTC offset in parentheses.
            Application.Current.Dispatcher.Invoke(() =>
            {
                TimeZoneList.Clear();
                _originalTimeZoneList = Helper.TimeZoneTool.GetTimeZoneList(Helper.TimeZoneTool.GetDeviceTimeZoneType(plateform), DeviceModel?.SFConfig?.ConfigInfo.TimeControl.UnifiedTimeZoneV1);
                var lanugageDict = new Dictionary<string, string> { { "ZH", "ChineseName" }, { "JP", "JPName" }, { "ES", "ESName" }, { "FR", "FRName" }, { "KO", "KRName" }, { "EN", "ENName" },{ "AR", "ArabicName" }, { "IT", "ItalianName" }, { "PT", "PTName" } };
                foreach (var customeTimeZone in _originalTimeZoneList)
                {
                    string name;
                    if(!lanugageDict.TryGetValue(CommonAppConfig.AppCurrentLanguage.ToString(), out name))
                    {
                        name = "TimeZoneID";
                    }

                    var customeRegionName = customeTimeZone.GetType().GetProperty(name)?.GetValue(customeTimeZone) as string ?? customeTimeZone.TimeZoneID;
                    TimeZoneList.Add(new TimeZoneForUI
                    {
                        Id = customeTimeZone.TimeZoneID,
                        Name = $"({customeTimeZone.UTCOffset}) " + customeRegionName,
                        Gmt = customeTimeZone.Offset
                    });
                }
            });
        }

        /// <summary>
        /// 获取终端时区和时间
        /// </summary>
        private Task GetTerminalTime()
        {
            // Stops the ticking clock while a fresh time is being read, so a tick cannot change
            // TerminalTime in the meantime.
            this.timer?.Stop();
            var tcs = new TaskCompletionSource();
            NLogHelper.LogInfo(LogModuleType.UI, $"GetTerminalTime 异步获取终端时区和时间");
            new TimeManagerService(DeviceModel).GetZone((timeZone) =>
            {
                OnGetTerminalTimeSuccess(timeZone);
                tcs.SetResult();
            }, (code) =>
            {
                OnGetTerminalTimeFailed(code);
                tcs.SetResult();
            });
            return tcs.Task;
        }

        /// <summary>
        /// 获取设备的时区和时间
        /// </summary>
        private Task GetCorrectTimeMode()
        {
            // The read runs only for a device that is online and logged in; otherwise it returns
            // an already completed task and changes nothing. The timer also calls it on every
            // fifth tick.
            if (DeviceModel != null && DeviceModel.Status == DeviceStatus.OnlineLogged)
            {
                _isLoadingCorrectTimeMode = true;
                _lastMessageTime = null;
                NLogHelper.LogInfo(LogModuleType.UI, $"GetCorrectTimeInfo 异步获取终端时区和时间");
                var tcs = new TaskCompletionSource();
                new TimeManagerService(DeviceModel).GetCorrectTimeInfo(async (config) =>
                {
                    await OnGetCorrectInfoSuccess(config);
                    tcs.SetResult();
                }, (code) =>
                {
                    OnGetCorrectInfoFailed(code);
                    tcs.SetResult();
                });
                return tcs.Task;
            }
            else
            {
                NLogHelper.LogInfo(LogModuleType.UI, $"GetCorrectTimeInfo 设备不在线，不获取对时信息");
                return Task.CompletedTask;
            }
        }
        private void OnGetNtpServiceFailed(int obj)
        {
            _readResult.IsReadSuccess = false;
            this._readResult.ErrorInfo = string.Empty;
            // Turning NTP off through the setter may also close the base device when Lora primary
            // is off.
            this.OpenNTPPrimaryTimeService = false;
        }


        private void OnGetNtpServiceInfoSuccess(NTPServiceInfo service)
        {
            // Turning NTP on turns Lora off. Trace: NTP true opens the base device if it was
            // closed; the Lora false that follows finds NTP on, so the base device stays open.
            this.OpenNTPPrimaryTimeService = service.Enable;
            if (OpenNTPPrimaryTimeService)
            {
                OpenLoraPrimaryTimeService = false;
            }
        }

        private void OnGetCorrectInfoFailed(int obj)
        {
            _isLoadingCorrectTimeMode = false;
            SyncIcon = Helper.ResourceDictionaryManager.GetResourceObj<ImageSource>("TimeSyncErrDrawingImage", null);
            SyncTimeColor = Helper.ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("WarningColor1", null);
            lastSyncTime = Helper.ResourceDictionaryManager.GetResource("Time_TimeCheckStatusNoReceive");
            _readResult.IsReadSuccess = false;
            this._readResult.ErrorInfo = string.Empty;
            ParseResultCodeToDetails(obj);
        }

        #region Time Sync

        /// <summary>
        /// 获取当前对时方式成功
        /// </summary>
        /// <param name="obj"></param>
        private Task OnGetCorrectInfoSuccess(CorrectTimeConfig obj)
        {
            // The first call after init applies the device's NTP server, sync type and Lora
            // primary flag, then sets IsReadConfigComplete. Later calls from the timer skip that
            // block and leave the user's unsaved choices alone, but every call refreshes the sync
            // status display.
            TaskCompletionSource tcs = new TaskCompletionSource();
            _isLoadingCorrectTimeMode = false;
            CorrectTimeConfig config = obj;
            if (!_readResult.IsReadConfigComplete)
            {
                if (NtpServerList.Count == 0)
                {
                    RefreshNTPServerList();
                }
                if (!string.IsNullOrEmpty(config.Ntp.Server))
                {
                    var item = NtpServerList.FirstOrDefault(x => x.Value == config.Ntp.Server);
                    if (item == null)
                    {
                        item = new ComboBoxMenuItem()
                        {
                            CanDelete = false,
                            Data = config.Ntp.NtpDeviceSN,
                            Name = !string.IsNullOrEmpty(config.Ntp.NtpDeviceSN) ? config.Ntp.NtpDeviceSN : config.Ntp.Server,
                            Value = config.Ntp.Server,
                            IsCustom = false
                        };
                        NtpServerList.Add(item);
                        this.SelectedNTPServer = item;
                        deviceNTPService = item;
                    }
                }
                // Falls back to the first server, or null if the list is still empty, for example
                // when there is no local or cloud server and no configured server.
                this.SelectedNTPServer = NtpServerList.FirstOrDefault(x => x.Value == config.Ntp.Server) ?? NtpServerList.FirstOrDefault();
                _readResult.IsReadConfigComplete = true;
                UpdateCorrectType(config);
                if (IsDisplayLora)
                {
                    var lora = config.Lora;
                    // Lora primary is on only when Lora is enabled and the device is the Lora
                    // master.
                    this.OpenLoraPrimaryTimeService = lora != null && lora.Enable && lora.Mode == ModeType.MASTER;
                }
                else
                {
                    this.OpenLoraPrimaryTimeService = false;
                }
            }
            updateCorrectTime(config);
            tcs.SetResult();
            return tcs.Task;
        }

        /// <summary>
        /// 更新当前对时方向
        /// </summary>
        /// <param name="config"></param>
        private void UpdateCorrectType(CorrectTimeConfig config)
        {
            if (!config.Enabled)
            {
                CorrectTimeType = CorrectTimeTypeEnum.Manual;
                IsRadioHandChecked = true;
            }
            else if (config.Gps.Enable)
            {
                CorrectTimeType = CorrectTimeTypeEnum.GPS;
                IsRadioGPSChecked = true;
            }
            else if (config.Ntp.Enable)
            {
                CorrectTimeType = CorrectTimeTypeEnum.NTP;
                IsRadioNtpChecked = true;
            }
            else if (config.Lora.Enable && IsSupportLora)
            {
                CorrectTimeType = CorrectTimeTypeEnum.Lora;
                if (config.Lora.Mode == ModeType.MASTER)
                {
                    if (!this.IsRadioNtpChecked && !this.IsRadioGPSChecked)
                    {
                        IsRadioHandChecked = true;
                    }
                    else
                    {
                        IsRadioNtpChecked = true;
                    }
                }
                else
                {
                    IsRadioLoraChecked = true;
                }
            }
            else
            {
                CorrectTimeType = CorrectTimeTypeEnum.Manual;
                IsRadioHandChecked = true;
            }
        }

        //获取到各个对时方式的状态
        private void updateCorrectTime(CorrectTimeConfig config)
        {
            // Only the enabled mode's status is refreshed, with GPS before NTP before Lora.
            // SetSyncInfo writes the shared SyncIcon, lastSyncTime and SyncTimeColor, which are
            // then copied to that mode's own properties.
            if (config.Gps.Enable)
            {
                SetSyncInfo(config.Gps.SyncStatus?.Status == 1, config.Gps.SyncStatus?.LastMessageTime);
                LastGPSSyncTime = lastSyncTime;
                SyncGpsIcon = SyncIcon;
                LastGPSColor = SyncTimeColor;
            }
            else if (config.Ntp.Enable)
            {
                SetSyncInfo(config.Ntp.SyncStatus?.Status == 1 , config.Ntp.SyncStatus?.LastMessageTime);
                SyncNTPIcon = SyncIcon;
                LastNTPSyncTime = lastSyncTime;
                LastNtpColor = SyncTimeColor;
            }
            else if (config.Lora.Enable)
            {
                SetSyncInfo(config.Lora.SyncStatus?.Status == 1, config.Lora.SyncStatus?.LastMessageTime);
                SyncLoraIcon = SyncIcon;
                LastLoraSyncTime = lastSyncTime;
                LastLoraColor = SyncTimeColor;
            }
            else
            {
                SetSyncInfo(false, null);
            }
        }

        /// <summary>
        /// OK status with a timestamp shows the sync time moved by the selected zone's current
        /// offset, or keeps the timestamp back until a zone exists. OK without a timestamp, and any
        /// non-OK status, show the error state and reset the checked radio's record key to
        /// Time_SyncErr.
        /// </summary>
        private void SetSyncInfo(bool isSyncOk, long? lastMessageTime)
        {
            if (isSyncOk)
            {
                SyncIcon = Helper.ResourceDictionaryManager.GetResourceObj<ImageSource>("TimeSyncOkDrawingImage", null);
                SyncTimeColor = Helper.ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("SucessColor1", null);
                if (lastMessageTime != null)
                {
                    if(SelectedTimeZone != null)
                    {
                        _lastMessageTime = null;
                        DateTime? now = ConvertIntDateTime(lastMessageTime.Value.ToString());
                        now = AddZoneOffsetTime(now, GetSelectedTimeZoneOffset());
                        this.lastSyncTime = $"{Helper.ResourceDictionaryManager.GetResource("Time_SyncOK")}{now}";
                    }
                    else
                    {
                        _lastMessageTime = lastMessageTime;
                    }
                    
                }
                else
                {
                    SyncIcon = Helper.ResourceDictionaryManager.GetResourceObj<ImageSource>("TimeSyncErrDrawingImage", null);
                    SyncTimeColor = Helper.ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("WarningColor1", null);
                    lastSyncTime = Helper.ResourceDictionaryManager.GetResource("Time_SyncErr");
                    if (IsRadioNtpChecked)
                    {
                        lastNTpSyncTimeRecord = "Time_SyncErr";
                    }
                    else if (IsRadioLoraChecked)
                    {
                        lastLoraSyncTimeRecord = "Time_SyncErr";
                    }
                    else if (IsRadioGPSChecked)
                    {
                        lastGpsSyncTimeRecord = "Time_SyncErr";
                    }
                }
            }
            else
            {
                SyncIcon = Helper.ResourceDictionaryManager.GetResourceObj<ImageSource>("TimeSyncErrDrawingImage", null);
                SyncTimeColor = Helper.ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("WarningColor1", null);
                lastSyncTime = Helper.ResourceDictionaryManager.GetResource("Time_SyncErr");
                if (IsRadioNtpChecked)
                {
                    lastNTpSyncTimeRecord = "Time_SyncErr";
                }
                else if (IsRadioLoraChecked)
                {
                    lastLoraSyncTimeRecord = "Time_SyncErr";
                }
                else if (IsRadioGPSChecked)
                {
                    lastGpsSyncTimeRecord = "Time_SyncErr";
                }
            }
        }

        private DateTime? CalcTimeString(DateTime? datetime = null)
        {
            // Offsets have the form UTC±HH:mm. Example UTC+05:30: Substring(3) gives +05:30, hours
            // 05 and minutes 30 give 5.5, the sign keeps it positive, and a UTC time of 10:00:00
            // becomes 15:30:00. A null argument uses the current UTC time.
            if (SelectedTimeZone == null) return null;
            var now = datetime == null ? DateTime.UtcNow : (DateTime)datetime;
            var offsetStr = GetSelectedTimeZoneOffset().Substring(3);
            double offsetInt = double.Parse(offsetStr.Substring(1, 2));
            double offsetDecimal = double.Parse(offsetStr.Substring(4, 2));
            offsetInt = offsetInt + ((double)offsetDecimal / 60);
            if (offsetStr[0].ToString() == "-")
            {
                offsetInt = offsetInt * -1;
            }
            now = now.AddHours(offsetInt);
            return now;
        }

        private DateTime? AddZoneOffsetTime(DateTime? now, string offset)
        {
            // Uses the same ±HH:mm parsing as CalcTimeString, but on the offset string passed in.
            // It returns null when no zone is selected, even if an offset was given.
            if (SelectedTimeZone != null)
            {
                var offsetStr = offset.Substring(3);
                double offsetInt = double.Parse(offsetStr.Substring(1, 2));
                double offsetDecimal = double.Parse(offsetStr.Substring(4, 2));
                offsetInt = offsetInt + ((double)offsetDecimal / 60);
                if (offsetStr[0].ToString() == "-")
                {
                    offsetInt = offsetInt * -1;
                }
                now = now?.AddHours(offsetInt);
                return now;
            }
            return null;
        }

        /// <summary>
        /// 时间戳转日期
        /// </summary>
        /// <param name="stamp"></param>
        private static DateTime ConvertIntDateTime(string stamp)
        {
            // 时间戳为毫秒，截取前10位时间戳单位变为秒
            stamp = stamp.Substring(0, stamp.Length - 3);
            // Dropping the last three digits turns milliseconds into whole seconds: 5000123
            // becomes 5000, that is 5000 seconds after the epoch. The result is treated as UTC by
            // callers that add a zone offset.
            double timeStamp = Helper.CustomConvert.ToDouble(stamp);
            DateTime dateTime = new DateTime(1970, 1, 1);
            return dateTime.AddSeconds(timeStamp);
        }

        /// <summary>
        /// 获取终端时区和时间失败
        /// </summary>
        /// <param name="resultCode"></param>
        private void OnGetTerminalTimeFailed(int resultCode)
        {
            ParseResultCodeToDetails(resultCode);
            // Marks the time read as finished but failed, after showing the mapped error message.
            _readResult.IsReadTimeComplete = true;
            _readResult.IsReadSuccess = false;
            this._readResult.ErrorInfo = string.Empty;
        }

        /// <summary>
        ///获取终端时区和时间
        /// </summary>
        /// <param name="obj"></param>
        private void OnGetTerminalTimeSuccess(TimeAndZone obj)
        {
            _readResult.IsReadTimeComplete = true;
            _readResult.IsReadSuccess = true;
            SetCurrentTime(obj);
            NLogHelper.LogInfo($"============== OnGetTerminalTimeSuccess:{this.GetHashCode()} 旧的timer:{this.timer?.GetHashCode()}");

            this.timer?.Stop();
            // No timer is created when the page is no longer loaded, so a late callback cannot
            // start a clock for a page that has gone away. An existing timer is reused and
            // restarted.
            if (!this.IsLoaded)
            {
                NLogHelper.LogInfo($"============== 页面没有Loaded不再创建timer:{this.GetHashCode()}");

                return;
            }
            if(this.timer == null) {
                // Ticks once per second on the dispatcher of the thread running this callback.
                this.timer = new(TimeSpan.FromMilliseconds(1000), System.Windows.Threading.DispatcherPriority.Normal, OnChangeComputerTime, System.Windows.Threading.Dispatcher.CurrentDispatcher);
            }
            this.timer.Start();

            NLogHelper.LogDebug($"============== 页面已Loaded创建timer:{this.GetHashCode()} timerHashCode:{this.timer.GetHashCode()}");

        }

        /// <summary>
        /// 设置当前时间
        /// </summary>
        /// <param name="obj"></param>
        private void SetCurrentTime(TimeAndZone obj)
        {
            // The guard keeps the SelectedTimeZone setter from overwriting LastZoneId and from
            // recomputing the time from the PC clock. A zone unknown to the tz database falls back
            // to Europe/London. A known zone missing from TimeZoneList gets a temporary entry that
            // is not added to the list.
            _isSetTime = true;
            this.DSTOffset = obj.TimeOffsetValue;
            var z = DateTimeZoneProviders.Tzdb.GetZoneOrNull(obj.timeZone);
            if (z == null)
            {
                obj.timeZone = "Europe/London";
                z = DateTimeZoneProviders.Tzdb.GetZoneOrNull(obj.timeZone);
                SelectedTimeZone = TimeZoneList.First(x => x.Id == obj.timeZone);
            }
            var nowInstant = SystemClock.Instance.GetCurrentInstant();
            var zi = z.GetZoneInterval(nowInstant);
            // Offset in effect now, formatted like UTC+05:30 so the parsing helpers can read it.
            var checkOffset = "UTC" + zi.WallOffset.ToString(@"+HH:mm", null);
            if (TimeZoneList.All(x => x.Id != obj.timeZone))
            {
                SelectedTimeZone = new TimeZoneForUI { Id = obj.timeZone, Name = $"(" + checkOffset + ") " + obj.timeZone, Gmt = obj.Gmt };
            }
            else
            {
                SelectedTimeZone = TimeZoneList.First(x => x.Id == obj.timeZone);
            }

            if (_lastMessageTime != null)
            {
                // Formats a sync timestamp that SetSyncInfo kept back because no zone was selected
                // at that moment.
                DateTime? now = ConvertIntDateTime(_lastMessageTime.Value.ToString());
                now = AddZoneOffsetTime(now, checkOffset);
                this.lastSyncTime = $"{Helper.ResourceDictionaryManager.GetResource("Time_SyncOK")}{now}";
            }
            this.ReadbackTimeZone = SelectedTimeZone.Name;
            // The device's UTC milliseconds plus the zone offset give the wall time, split into
            // time and date. Writing the date last runs UpdateSelectTime with both parts present,
            // and that setter replaces the daylight-saving flag computed just above.
            DateTime? nowDatetime = ConvertIntDateTime(obj.utcTimeMillis.ToString());
            nowDatetime = AddZoneOffsetTime(nowDatetime, checkOffset);
            this.IsOpenSummerTime = Helper.TimeZoneTool.FromUnixTimeMilliseconds(obj.utcTimeMillis, SelectedTimeZone.Id);
            this.TerminalTime = nowDatetime?.ToString("HH:mm:ss") ?? string.Empty;
            this.CurrentTerminalTime = nowDatetime?.ToString("yyyy-MM-dd") ?? string.Empty;
            _isSetTime = false;
        }

        /// <summary>
        /// 更新当前时间
        /// </summary>
        /// <param name="obj"></param>
        private void UpdateCurrentTime(TimeAndZone obj)
        {
            // Same time conversion as SetCurrentTime, but the selected zone is left unchanged. The
            // offset comes from the device's zone while daylight saving is checked against the
            // selected zone.
            var z = DateTimeZoneProviders.Tzdb.GetZoneOrNull(obj.timeZone);
            var nowInstant = SystemClock.Instance.GetCurrentInstant();
            var zi = z.GetZoneInterval(nowInstant);
            var checkOffset = "UTC" + zi.WallOffset.ToString(@"+HH:mm", null);
            DateTime? nowDatetime = ConvertIntDateTime(obj.utcTimeMillis.ToString());
            nowDatetime = AddZoneOffsetTime(nowDatetime, checkOffset);
            this.IsOpenSummerTime = Helper.TimeZoneTool.FromUnixTimeMilliseconds(obj.utcTimeMillis, SelectedTimeZone.Id);
            this.TerminalTime = nowDatetime?.ToString("HH:mm:ss") ?? string.Empty;
            this.CurrentTerminalTime = nowDatetime?.ToString("yyyy-MM-dd") ?? string.Empty;
        }

        /// <summary>
        /// 当前时间系统时钟自动增加
        /// </summary>
        /// <param name="state"></param>
        private async void OnChangeComputerTime(object state, EventArgs eventArgs)
        {
            try
            {
                // Adds one second to the displayed time on each tick. After five ticks it re-reads
                // the sync status and, for the NTP or Lora radio, also re-reads the device's zone
                // and time, then resets the counter. Errors such as an unparsable TerminalTime are
                // caught and only logged.
                var now = Convert.ToDateTime(this.TerminalTime);
                this.TerminalTime = now.AddSeconds(1).ToString("HH:mm:ss");
                this._timeCount++;
                if (this._timeCount == 5)
                {
                    await GetCorrectTimeMode();
                    if (this.IsRadioNtpChecked || this.IsRadioLoraChecked)
                    {
                        new TimeManagerService(DeviceModel).GetZone(UpdateCurrentTime, (code) => NLogHelper.LogDebug("更新时间异常"));
                    }
                    _timeCount = 0;
                }
            }
            catch (Exception)
            {
                NLogHelper.LogDebug("更新时间异常");
            }
        }
        #endregion

        #endregion
        /// <summary>
        /// Tick counter for the five-tick refresh; reset to 0 after a successful apply.
        /// </summary>
        private int _timeCount;

        #region Apply Config

        /// <summary>
        /// 应用时间设置
        /// </summary>
        /// <returns></returns>
        private async Task<bool> ApplyTimeInfo()
        {
            // Steps run in order and the first failure returns false; changes already written to
            // the device stay in place. The sync type follows the radios: manual, then NTP, then
            // GPS if supported.
            _setResult = new SetResult();

            IsShowLoadingPic = true;
            if (IsRadioHandChecked)
            {
                CorrectTimeType = CorrectTimeTypeEnum.Manual;
            }
            else if (IsRadioNtpChecked)
            {
                CorrectTimeType = CorrectTimeTypeEnum.NTP;
            }
            else if (IsSupportGPS)
            {
                CorrectTimeType = CorrectTimeTypeEnum.GPS;
            }
            if (IsRadioNtpChecked || IsRadioGPSChecked || IsRadioHandChecked)
            {
                // When time comes from NTP, GPS or manual and the device is not a Lora master, RF
                // is turned off on Lora-capable devices. The result of that call does not stop the
                // apply; errors are only shown.
                if (!OpenLoraPrimaryTimeService)
                {
                    if (IsSupportLora)
                    {
                        RFManageInfo.Enable = false;
                        var tcs = new TaskCompletionSource<bool>();
                        ExternalDeviceService.Instance.SetRFInfo(RFManageInfo, (success) =>
                        {
                            tcs.SetResult(true);
                        }, (error) =>
                        {
                            ParseResultCodeToDetails((int)error);
                            tcs.SetResult(false);
                        });
                        await tcs.Task;
                    }
                }
            }
            if (!IsRadioLoraChecked)
            {
                // With RF support and the NTP radio the configuration is written through
                // SetNtpConfig; otherwise the current config is read and written back modified. A
                // Lora slave choice skips both.
                if (sfConfigItem.RadioFrequencyManage.IsSupport && this.IsRadioNtpChecked)
                {
                    var flag = await SetNtpConfig();
                    if (!flag)
                    {
                        return false;
                    }
                }
                else
                {
                    var flag = await ReadAndSetConfig();
                    if (!flag)
                    {
                        return false;
                    }
                }
            }
            
            if (NTPService)
            {
                // The device's NTP service is switched on only when the NTP primary service and
                // the base device are both on; every other case switches it off explicitly.
                if (OpenNTPPrimaryTimeService && TimeBaseDeviceOpen)
                {
                    var flag = await SetNtpServiceAddServiceList();
                    if (!flag)
                    {
                        return false;
                    }
                }
                else if (!OpenNTPPrimaryTimeService || !TimeBaseDeviceOpen)
                {
                    var tcs = new TaskCompletionSource<bool>();
                    var ntpInfo = new NTPServiceInfo() { Enable = false };
                    new TimeManagerService(DeviceModel).SetNTPServiceInfo(ntpInfo, () =>
                    {
                        tcs.SetResult(true);
                    }, (code) =>
                    {
                        onSetNTPFailed(code);
                        tcs.SetResult(false);
                    });
                    var flag = await tcs.Task;
                    if (!flag)
                    {
                        return false;
                    }
                }
            }
            // When this device no longer serves NTP, its own entry is removed from the stored
            // server list.
            if (!OpenNTPPrimaryTimeService && originServerAddresses.Select(x => x.DeviceSN).Contains(DeviceModel?.Sn))
            {
                OnDeleteNTPServiceSuc();
            }

            // A Lora master or slave role is written with validation. Otherwise, when the base
            // device is closed, RF is set to slave mode.
            if (OpenLoraPrimaryTimeService || IsRadioLoraChecked)
            {
                var flag = await ApplyLoraSetting();
                if (!flag)
                {
                    return false;
                }
            } else if (!this.TimeBaseDeviceOpen && IsSupportLora)
            {
                var tcs = new TaskCompletionSource<bool>();
                RFManageInfo.Mode = RFModel.SLAVE;
                ExternalDeviceService.Instance.SetRFInfo(RFManageInfo, (success) =>
                {
                    tcs.SetResult(true);
                }, (error) =>
                {
                    ParseResultCodeToDetails((int)error);
                    tcs.SetResult(false);
                });
                var flag = await tcs.Task;
                if (!flag)
                {
                    return false;
                }
            }

            //手动对时
            if (CorrectTimeType == CorrectTimeTypeEnum.Manual)
            {
                var flag = await SetTimeToTerminal();
                if (!flag)
                {
                    return false;
                }
            }
            else
            {
                _setResult.SetTimeComplete = true;
            }
            Thread.Sleep(100);
            // A Lora slave takes its zone from the Lora master, so the zone is written only for
            // the other modes.
            if (!IsRadioLoraChecked && !await SetTimeZone())
            {
                return false;
            }

            _timeCount = 0;
            _isLoadingCorrectTimeMode = false;
            return true;
        }

        private async Task<bool> ApplyLoraSetting()
        {
            // The slave role validates the group ID and sets IsLoraPGroupIdError; the master role
            // sets IsLoraSGroupIdError instead. With neither role the mode is left as it was.
            if (this.IsRadioLoraChecked)
            {
                RFManageInfo.Mode = RFModel.SLAVE;
                if (!LoraPGroupIDVertify())
                {
                    return false;
                }
            }
            else if (this.OpenLoraPrimaryTimeService)
            {
                RFManageInfo.Mode = RFModel.MASTER;
                if (!LoraSGroupIDVertify())
                {
                    return false;
                }
            }
            RFManageInfo.Enable = true;
            if (RFManageInfo.SynchroEnable!= null) {
                // When RF is enabled but all four sync features are off, time sync is switched on
                // so the RF link carries at least the time.
                if (!RFManageInfo.SynchroEnable.TimeEnable && !RFManageInfo.SynchroEnable.BrightnessEnable && !RFManageInfo.SynchroEnable.EnvironmentalMonitoring && !RFManageInfo.SynchroEnable.VolumeEnable)
                {
                    RFManageInfo.SynchroEnable.TimeEnable = true;
                }
            }

            var tcs = new TaskCompletionSource<bool>();
            ExternalDeviceService.Instance.SetRFInfo(RFManageInfo, (success) =>
            {
                tcs.SetResult(true);
            }, (error) =>
            {
                ParseResultCodeToDetails((int)error);
                tcs.SetResult(false);
            });
            return await tcs.Task;
        }

        private Task<bool> SetNtpServiceAddServiceList()
        {
            var tcs = new TaskCompletionSource<bool>();
            var ntpInfo = new NTPServiceInfo()
            {
                Enable = true,
            };
            // Enabling the service registers this device's IP in the server database through
            // OnSetNTPServiceSuc, so other devices can choose it as their server.
            new TimeManagerService(DeviceModel).SetNTPServiceInfo(ntpInfo, () =>
            {
                OnSetNTPServiceSuc();
                tcs.SetResult(true);
            }, (code) =>
            {
                onSetNTPFailed(code);
                tcs.SetResult(false);
            });
            return tcs.Task;
        }

        private Task<bool> ReadAndSetConfig()
        {
            var tcs = new TaskCompletionSource<bool>();
            // Reads the device's current configuration first, so the write-back keeps the fields
            // this page does not edit.
            new TimeManagerService(DeviceModel).GetCorrectTimeInfo(async success =>
            {
                tcs.SetResult(await SetCorrectTimeConfig(success));
            }, (error) =>
            {
                OnReadFailed(error);
                tcs.SetResult(false);
            });
            return tcs.Task;
        }

        private void OnReadFailed(int obj)
        {
            ParseResultCodeToDetails(obj);
            _setResult.SetParaComplete = true;
            _setResult.IsSuccess = false;
        }

        private async Task<bool> SetNtpConfig()
        {
            // When called with the NTP radio checked it uses the read-and-write path. Otherwise it
            // writes only the NTP part, marking the server as a local device when its Value
            // matches the serial of an online logged-in device.
            if (this.IsRadioNtpChecked)
            {
                return await ReadAndSetConfig();
            }
            var ntp = new Ntp();
            ntp.Enable = CorrectTimeType == CorrectTimeTypeEnum.NTP;
            ntp.Server = SelectedNTPServer?.Value;
            if (this.SelectedNTPServer != null)
            {
                var deList = Brireria.Bll.Device.DeviceListService.Instance.QueryDeviceModels((d) => d.Status == DeviceStatus.OnlineLogged)?.ToList();
                if (deList != null)
                {
                    if (deList.Select(x => x.Sn).Contains(this.SelectedNTPServer.Value))
                    {
                        ntp.NtpDeviceSN = this.SelectedNTPServer.Value;
                        ntp.NtpLocal = true;
                    }
                }
            }
            var tcs = new TaskCompletionSource<bool>();
            new TimeManagerService(DeviceModel).SetNTPInfo(ntp, () =>
            {
                OnSetNTPSuc();
                tcs.SetResult(true);
            }, (error) =>
            {
                onSetNTPFailed(error);
                tcs.SetResult(false);
            });
            return await tcs.Task;
        }

        private void OnSetNTPSuc()
        {
            _setResult.SetParaComplete = true;
        }

        private void onSetNTPFailed(int code)
        {
            ParseResultCodeToDetails(code);
            _setResult.SetParaComplete = true;
            _setResult.IsSuccess = false;
        }


        /// <summary>
        /// 保存完时间配置，把NTP服务器IP地址添加到库中
        /// </summary>
        private async void OnSetNTPServiceSuc()
        {
            // Stores the device's IP with its serial as a Device-type server. The rebuild hides
            // this entry in this device's own list because entries carrying its own serial are
            // skipped.
            CustomServerEntity customServerEntity = new CustomServerEntity(DeviceModel.IpAddress, DateTime.Now,DeviceModel.Sn,NTPServiceType.Device);
            if (new TimeManagerService(DeviceModel).AddCustomServer(customServerEntity))
            {
                RefreshNTPServerList();
            }
            _setResult.SetParaComplete = true;
        }

        private void OnDeleteNTPServiceSuc()
        {
            // Looks up this device's own entry and deletes it through OnServesDeleted. The
            // parameter step is marked complete whether or not an entry was found.
            var serverAddress = originServerAddresses.FirstOrDefault(x => x.DeviceSN == DeviceModel?.Sn);
            if (serverAddress != null)
            {
                OnServesDeleted(new ComboBoxMenuItem
                {
                    Name = serverAddress.Name,
                    Value = serverAddress.Url,
                    CanDelete = serverAddress.IsUserDefined
                });
            }
            _setResult.SetParaComplete = true;
        }
        /// <summary>
        /// 保存时区和对时方式
        /// </summary>
        private Task<bool> SetCorrectTimeConfig(CorrectTimeConfig config)
        {
            // NTP is enabled only for the NTP sync type. A server whose Data holds a device serial
            // is marked as a local device source, and an empty server is sent when none is
            // selected.
            var ntp = new Ntp();
            ntp.Enable = CorrectTimeType == CorrectTimeTypeEnum.NTP;
            if (SelectedNTPServer == null)
            {
                ntp.Server = "";
            }
            else
            {
                ntp.Server = SelectedNTPServer.Value;
                ntp.NtpDeviceSN = Convert.ToString(SelectedNTPServer.Data)??string.Empty;
                ntp.NtpLocal = SelectedNTPServer.Data != null;
            }


            if (IsRadioLoraChecked)
            {
                if (!LoraPGroupIDVertify())
                    return Task.FromResult(false);
                config.Lora.Mode = ModeType.SLAVE;
            }
            else if (OpenLoraPrimaryTimeService)
            {
                if (!LoraSGroupIDVertify())
                    return Task.FromResult(false);
                config.Lora.Mode = ModeType.MASTER;
            }

            config.Ntp = ntp;
            // GPS is on only for the GPS radio without NTP; the Lora group ID is taken from
            // RFManageInfo.
            config.Gps.Enable = IsRadioGPSChecked && !ntp.Enable;
            config.Enabled = ntp.Enable || config.Lora.Enable || config.Gps.Enable;
            config.Lora.Enable = this.IsRadioLoraChecked || OpenLoraPrimaryTimeService;
            config.Lora.GroupID= RFManageInfo.GroupID;
            var tcs = new TaskCompletionSource<bool>();
            new TimeManagerService(DeviceModel).SetCorrectTimeConfig<SetResult>(config, (success) =>
            {
                OnSetCorrectTimeConfigSuccess(success);
                tcs.SetResult(true);
            }, (code) =>
            {
                OnSetCorrectTimeConfigFailed(code);
                tcs.SetResult(false);
            });
            return tcs.Task;
        }

        private void OnSetCorrectTimeConfigSuccess(SetResult obj)
        {
            _setResult.SetParaComplete = true;
        }

        private void OnSetCorrectTimeConfigFailed(int obj)
        {
            _setResult.SetParaComplete = true;
            _setResult.IsSuccess = false;
            ParseResultCodeToDetails(obj);
        }
        /// <summary>
        /// 手动对时到终端
        /// </summary>
        /// <returns></returns>
        private Task<bool> SetTimeToTerminal()
        {
            var tcs = new TaskCompletionSource<bool>();
            // Sends the user's displayed date and time, converted to UTC milliseconds, as the new
            // device clock.
            new TimeManagerService(DeviceModel).CalibrateTime<SetResult>((success) =>
            {
                OnCorrectTimeSuccess(success);
                tcs.SetResult(true);
            }, (code) =>
            {
                OnCorrectTimeFailed(code);
                tcs.SetResult(false);
            }, CalcUTC());
            return tcs.Task;
        }

        private void OnCorrectTimeSuccess(SetResult setResult)
        {
            _setResult.SetTimeComplete = true;
        }

        private void OnCorrectTimeFailed(int code)
        {
            ParseResultCodeToDetails(code);
            _setResult.SetTimeComplete = true;
            _setResult.IsSuccess = false;
        }
        /// <summary>
        /// 转成13位UTC
        /// </summary>
        /// <returns></returns>
        private long CalcUTC()
        {
            // Combines the two display strings into one DateTime before converting it to UTC.
            DateTime now = Convert.ToDateTime(this.CurrentTerminalTime + " " + this.TerminalTime);
            return CalcUtcByGTMString(now);
        }

        private long CalcUtcByGTMString(DateTime datetime)
        {
            var now = datetime;
            // The reverse of CalcTimeString: a plus sign turns the offset negative. Example: 15:30
            // with UTC+05:30 subtracts 5.5 hours to give 10:00 UTC, then returns milliseconds
            // since the epoch. It uses the offset in effect now, not the offset at the entered
            // time.
            var offsetStr = GetSelectedTimeZoneOffset().Substring(3);
            double offsetInt = double.Parse(offsetStr.Substring(1, 2));
            double offsetDecimal = double.Parse(offsetStr.Substring(4, 2));
            offsetInt = offsetInt + ((double)offsetDecimal / 60);
            if (offsetStr[0].ToString() == "+")
            {
                offsetInt = offsetInt * -1;
            }
            now = now.AddHours(offsetInt);
            TimeSpan nTimes = new TimeSpan(now.Ticks - new DateTime(1970, 1, 1, 0, 0, 0).Ticks);
            return (long)nTimes.TotalMilliseconds;
        }

        private Task<bool> SetTimeZone()
        {
            var tcs = new TaskCompletionSource<bool>();
            // Sends the selected zone's Id and Gmt; on success the shown read-back zone becomes
            // the selected zone's name.
            TimeAndZone config = new TimeAndZone
            {
                timeZone = SelectedTimeZone.Id,
                Gmt = SelectedTimeZone.Gmt,
            };
            new TimeManagerService(DeviceModel).SetZone<SetResult>(config, (success) =>
            {
                this.ReadbackTimeZone = SelectedTimeZone.Name;
                tcs.SetResult(true);
            }, (code) =>
            {
                ParseResultCodeToDetails(code);
                tcs.SetResult(false);
            });
            return tcs.Task;
        }
        #endregion

        #region UI Event
        /// <summary>
        /// 退出定时器
        /// </summary>
        public void Uc_StopEvent()
        {
            // Stops and drops the timer so the ticking clock ends when the view leaves.
            this.timer?.Stop();
            this.timer = null;
            NLogHelper.LogDebug($"==============timer Uc_StopEvent {this.timer?.GetHashCode()}");

        }
        #endregion

        private string GetSelectedTimeZoneOffset()
        {
            // Gives the selected zone's offset in effect now as UTC±HH:mm, for example UTC-03:00.
            // It requires a selected zone whose Id is known to the tz database.
            var z = DateTimeZoneProviders.Tzdb.GetZoneOrNull(SelectedTimeZone.Id);
            var nowInstant = SystemClock.Instance.GetCurrentInstant();
            var zi = z.GetZoneInterval(nowInstant);
            return "UTC" + zi.WallOffset.ToString(@"+HH:mm", null);
        }


        public override string GetTitle()
        {
            return Helper.ResourceDictionaryManager.GetResource("Control_TimeSynchronization");
        }

        public override async Task<bool> OnReadBack()
        {
            // Reading back runs the same full init as a device change.
            return await init();
        }

        public override async Task<bool> OnApply()
        {
            return await ApplyTimeInfo();
        }

        protected override async void OnUpdateDeviceModel(DeviceModel deviceModel)
        {
            // Shows the loading state, keeps the device for LanguageChanged, then runs init and
            // maps its result to the Success or Error load state.
            LoadType = UI.Common.View.LoadType.Loading;
            base.OnUpdateDeviceModel(deviceModel);
            this._deviceModelRecord = deviceModel;
        
            NLogHelper.LogDebug(LogModuleType.UI, $"ScreenCtrlTimeSettingViewMode OnTreeItemSelectChanged 开始加载");
            var r = await init();
            LoadType = r ? UI.Common.View.LoadType.Success : UI.Common.View.LoadType.Error;
        }

        /// <summary>
        /// 结果码解析
        /// </summary>
        /// <param name="resultCode"></param>
        private void ParseResultCodeToDetails(int resultCode)
        {
            // Maps a device result code to a localized error popup: -1004 shows the timeout
            // message, -1002 is logged and shows the generic failure, 37 shows the Lora_SyncTip
            // message, the unsupported-operation code shows the not-supported message, and any
            // other code is logged with the generic failure.
            if (resultCode == -1004)
            {
                ResultBox.Instance.ShowResult(Helper.ResourceDictionaryManager.GetResource("Device_Operation_Timeout"), ResultType.Error);
            }
            else if (resultCode == -1002)
            {
                NLogHelper.LogInfo("ParseResultCodeToDetails ERROR_REQUEST");
                ResultBox.Instance.ShowResult(Helper.ResourceDictionaryManager.GetResource("Device_Operation_Failed"), ResultType.Error);
            }
            else if (resultCode == 37)
            {
                ResultBox.Instance.ShowResult(Helper.ResourceDictionaryManager.GetResource("Lora_SyncTip"), ResultType.Error);
            }
            else if(resultCode == PlayControlRepository.UNSUPPORT_PAUSE_ERROR) 
            {
                ResultBox.Instance.ShowResult(Helper.ResourceDictionaryManager.GetResource("Device_Operation_NotSupport"), ResultType.Error);

            }
            else
            {
                NLogHelper.LogInfo($"ParseResultCodeToDetails {resultCode}");
                ResultBox.Instance.ShowResult(Helper.ResourceDictionaryManager.GetResource("Device_Operation_Failed"), ResultType.Error);
            }
        }
        
        private bool LoraPGroupIDVertify()
        {
            // A valid group ID is 1 to 64 ASCII letters or digits, matched with a one-second regex
            // timeout. Grp01 passes, while grp-1 or a blank value fails and sets the slave-side
            // error flag.
            if (string.IsNullOrWhiteSpace(RFManageInfo.GroupID) || !System.Text.RegularExpressions.Regex.Match(RFManageInfo.GroupID, "^[a-zA-Z0-9]{1,64}$", System.Text.RegularExpressions.RegexOptions.None, TimeSpan.FromSeconds(1)).Success)
            {
                IsLoraPGroupIdError = true;
                return false;
            }
            IsLoraPGroupIdError = false;
            return true;
        }
        private bool LoraSGroupIDVertify()
        {
            // Same rule as LoraPGroupIDVertify, but used for the master role and sets the
            // master-side error flag.
            if (string.IsNullOrWhiteSpace(RFManageInfo.GroupID) || !System.Text.RegularExpressions.Regex.Match(RFManageInfo.GroupID, @"^[a-zA-Z0-9]{1,64}$", System.Text.RegularExpressions.RegexOptions.None, TimeSpan.FromSeconds(1)).Success)
            {
                IsLoraSGroupIdError = true;
                return false;
            }
            IsLoraSGroupIdError = false;
            return true;
        }

        ~ScreenCtrlTimeSettingViewMode()
        {
            if (this.timer == null)
            {
                return;
            }
            this.timer.Stop();
            this.timer = null;
        }
    }
}
