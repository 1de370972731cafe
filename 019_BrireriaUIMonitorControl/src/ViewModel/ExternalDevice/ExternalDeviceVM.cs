/*
 * Drives a per-device peripherals settings page with four sections: multifunction card relays and
 * their sensors, on-board sensors, the RF (Lora) link, and terminal config files over FTP. When a
 * device arrives, each section checks its support flag in the device's SFConfig and reads back in
 * turn. Each read wraps a callback-based service call in a TaskCompletionSource so the steps can
 * be awaited one after another. Apply writes only the section whose tab tag is selected. Live
 * values arrive through websocket subscriptions filtered by device serial, and a language change
 * rebuilds localized lists and reloads every section.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Input;
using BaseComponent.Services.NetworkServices;
using ICSharpCode.SharpZipLib.Core;
using Brireria.Base.Log;
using Brireria.Base.Network.WebSocket;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device.Control;
using Brireria.Bll.Device.Monitor;
using Brireria.Core.Device.Control.ExternalDevice.Model;
using Brireria.Core.Device.Control.Power.Model;
using Brireria.Core.Device.Control.TimeManager.Model;
using Brireria.Core.Device.Model.Device;
using Brireria.Core.Device.WebSocketChannel.Model;
using Brireria.Core.Device.WebSocketChannel.Model.Peripheral;
using Brireria.UI.Common.Component.Controls;
using Brireria.Bll.Model.Device;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Device.ViewModel;
using Brireria.UI.MonitorControl.ViewModel.Home;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using brireria.Core.Device.Model.Device;
using Brireria.UI.MonitorControl.Models;
using Microsoft.Practices.Composite;
using Microsoft.Practices.Composite.Presentation.Commands;
using System.Windows.Controls;
using System.Text;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;
using Brireria.UI.MonitorControl.ViewModel;
using System.Text.RegularExpressions;
using Brireria.Core.Program.Models.JsonModel;
using Config;
using Newtonsoft.Json;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Media;

namespace Brireria.UI.MonitorControl.ViewModel.ExternalDevice
{
    /// <summary>
    /// The overridden lifecycle hooks are the entry points: OnAttached, OnUpdateDeviceModel,
    /// OnReadBack, OnApply and OnUnLoad. All four sections keep their state in fields of this one
    /// instance.
    /// </summary>
    public class ExternalDeviceVM : AbsSettingControlViewModel
    {
        /// <summary>
        /// These four values are the tab tags OnApply switches on. nameof makes each equal to its
        /// own identifier, so a tab tagged "Sensor" routes Apply to SetSensorDataSync.
        /// </summary>
        private const string MultiFunctionCard = nameof(MultiFunctionCard);
        private const string Sensor = nameof(Sensor);
        private const string RF = nameof(RF);
        private const string ConfigFiles = nameof(ConfigFiles);

        /// <summary>
        /// Passed both when SubscribeRFSyncTime unsubscribes the RF status topic and when it
        /// subscribes again, so the two calls use the same key.
        /// </summary>
        private const string Websocket_Tag_ExternalDevice = "ExternalDevice";

        /// <summary>
        /// The device whose peripherals are shown; null while no device is selected.
        /// </summary>
        private DeviceModel? TreeDeviceItemModel { get; set; }

        #region CommonProperty

        /// <summary>
        /// Tag text of the tab last reported by TabControlChanged. While it is null, OnApply takes
        /// its default branch and sends nothing.
        /// </summary>
        private string selectedName;
        /// <summary>
        /// Raised by OnAttached right after it forces the RF tab. It makes SelectedTabIndex drop
        /// exactly one later assignment.
        /// </summary>
        private bool _isTimeSyncSkip;
        // 定义一个私有变量来存储属性值
        private int _selectedTabIndex;

        public int SelectedTabIndex
        {
            get { return _selectedTabIndex; }
            set
            {
                // Example: OnAttached sets index 2 and raises the flag. If InitSelectIndex later
                // assigns 0, that assignment lands here: the flag is cleared and index 2 is kept.
                if (_isTimeSyncSkip)
                {
                    _isTimeSyncSkip = false;
                    return;
                }

                SetProperty(ref _selectedTabIndex, value);
            }
        }

        private bool isShowTabControl;

        public bool IsShowTabControl
        {
            get { return isShowTabControl; }
            set
            {
                SetProperty(ref isShowTabControl, value);
            }
        }

        /// <summary>
        /// Page-wide load state. It is Loading while OnUpdateDeviceModel runs its sequential reads
        /// and Success once they finish; the four per-section load types below track each tab on
        /// its own.
        /// </summary>
        private LoadType _mainLoadType;

        public LoadType MainLoadType
        {
            get => _mainLoadType;
            set => SetProperty(ref _mainLoadType, value);
        }

        private LoadType _multiFunctionCardloadType;

        public LoadType MultiFunctionCardLoadType
        {
            get => _multiFunctionCardloadType;
            set => SetProperty(ref _multiFunctionCardloadType, value);
        }

        private LoadType _sensorLoadType;

        public LoadType SensorLoadType
        {
            get => _sensorLoadType;
            set => SetProperty(ref _sensorLoadType, value);
        }

        private LoadType _rfLoadType;
        public LoadType RfLoadType
        {
            get => _rfLoadType;
            set => SetProperty(ref _rfLoadType, value);

        }

        private LoadType _configFilesLoadType;
        public LoadType ConfigFilesLoadType
        {
            get => _configFilesLoadType;
            set => SetProperty(ref _configFilesLoadType, value);


        }

        private ICommand tabSelectionChangedCommand;

        /// <summary>
        /// Cancels the pending 65-second "signal not received" timer for RF status.
        /// SubscribeRFSyncTime replaces it on every RF message, and the finalizer cancels the last
        /// one.
        /// </summary>
        private CancellationTokenSource _cts;

        /// <summary>
        /// Unlike the other command properties, which build a new DelegateCommand on every get,
        /// this one is created once and cached in its field.
        /// </summary>
        public ICommand TabSelectionChangedCommand
        {
            get
            {
                if (tabSelectionChangedCommand == null)
                {
                    tabSelectionChangedCommand = new DelegateCommand<object>(this.TabControlChanged);
                }
                return tabSelectionChangedCommand;
            }
        }

        /// <summary>
        /// The command parameter is the TabControl itself. If the parameter is anything else,
        /// selectedName is left unchanged. A selected tab without a Tag sets selectedName to null.
        /// </summary>
        private void TabControlChanged(object parameter)
        {
            if (parameter == null) return;
            var tabControl = parameter as TabControl;
            if (tabControl == null) return;
            var selectedTab = tabControl.SelectedItem as TabItem;
            selectedName = selectedTab?.Tag?.ToString();
        }

        /// <summary>
        /// 多功能卡重新回读
        /// </summary>
        public ICommand MultiFunctionCardReadBackCommand
        {
            get
            {
                return new DelegateCommand<object>(async (res) =>
                {
                    MultiFunctionCardLoadType = LoadType.Loading;
                    var samSyncSta = await LoadMFNInfo();
                    // The awaited result overrides the load state LoadMFNInfo set internally. A
                    // zero-card reply makes GetMFNDataSync mark Success but return false, and this
                    // line then shows Error. An unsupported card also returns false and shows
                    // Error.
                    MultiFunctionCardLoadType = samSyncSta ? LoadType.Success : LoadType.Error;
                }, (arg) => { return true; });
            }
        }

        /// <summary>
        /// 传感器重新回读
        /// </summary>
        public ICommand SensorReadBackCommand
        {
            get
            {
                return new DelegateCommand<object>(async (res) =>
                {
                    SensorLoadType = LoadType.Loading;
                    var samSyncSta = await LoadSensorInfo();
                    // LoadSensorInfo sets this property itself, but the awaited result decides the
                    // final state. An unsupported sensor board therefore ends as Error here.
                    SensorLoadType = samSyncSta ? LoadType.Success : LoadType.Error;
                }, (arg) => { return true; });
            }
        }

        /// <summary>
        /// Rf重新回读
        /// </summary>
        public ICommand RfReadBackCommand
        {
            get
            {
                return new DelegateCommand<object>(async (res) =>
                {
                    RfLoadType = LoadType.Loading;
                    var samSyncSta = await LoadRFInfo();
                    // As with the other read-back commands, the returned flag decides the final
                    // state. An unsupported RF module returns false and is shown as Error.
                    RfLoadType = samSyncSta ? LoadType.Success : LoadType.Error;
                }, (arg) => { return true; });
            }
        }

        public ICommand ConfigFilesReadBackCommand
        {
            get
            {
                return new DelegateCommand<object>(async (res) =>
                {
                }, (arg) => { return true; });
            }
        }

        #endregion

        #region 多功能卡

        /// <summary>
        /// Holds the Mvalue of the last non-null receive type selected, or -1 until one is chosen.
        /// LanguageChanged uses it to reselect the same entry in the rebuilt list.
        /// </summary>
        private int _mValueRecord = -1;

        public ObservableCollection<MFNModel> MFNLists { get; set; } = new ObservableCollection<MFNModel>();
        public ObservableCollection<ComboBoxMenuItem> RelayLabelItems { get; set; } = new ObservableCollection<ComboBoxMenuItem>();
        public ObservableCollection<ComboBoxMenuItem> MFNSensorTypeItems { get; set; } = new ObservableCollection<ComboBoxMenuItem>();
        /// <summary>
        /// Power capability set. LoadMFNInfo replaces it with the service's copy on each call, and
        /// its flags decide which card reads run in GetMFNDataSync.
        /// </summary>
        public PowerManager PowerConfig = new PowerManager();

        /// <summary>
        /// Two receive-type choices: Mvalue 0 is single and Mvalue 1 is multi. GetLoraInfo indexes
        /// this list as [0] and [1], so the order must stay as built here.
        /// </summary>
        private ObservableCollection<MemberValue> _receiveTypeList = new() { new MemberValue { Member = ResourceDictionaryManager.GetResourceObj<string>("External_ReceiveTypeSingle", "Single") ?? "", Mvalue = 0 }, new MemberValue { Member = ResourceDictionaryManager.GetResourceObj<string>("External_ReceiveTypeMulti", "Multi") ?? "", Mvalue = 1 } };
        private string _TextBoxErrorMsg = "";

        /// <summary>
        /// Key under which the whole relay label list is stored as JSON in the shared preference
        /// file.
        /// </summary>
        const string ConfigKey_RelayLabel = "RelayLabel";
        /// <summary>
        /// Wires OnPropertyChanged so the RF checkboxes and GroupId feed RFManageInfo, builds the
        /// sensor-type menu, and subscribes to language changes. Removing the handler before adding
        /// it keeps a single registration for this instance.
        /// </summary>
        public ExternalDeviceVM()
        {
            PropertyChanged += OnPropertyChanged;
            _cts = new CancellationTokenSource();
            LoadSensorType();
            CommonAppConfig.AppLanguageChanged -= LanguageChanged;
            CommonAppConfig.AppLanguageChanged += LanguageChanged;

        }

        ~ExternalDeviceVM()
        {
            CommonAppConfig.AppLanguageChanged -= LanguageChanged;
            _cts.Cancel();
            _cts.Dispose();

        }

        /// <summary>
        /// Rebuilds every localized list and reloads all four sections in sequence. The
        /// receive-type list is recreated rather than relabeled, so the selection is restored by
        /// Mvalue. With _mValueRecord at 1 the multi entry is reselected; at -1 nothing matches and
        /// the first entry is used.
        /// </summary>
        private async void LanguageChanged(object? sender, LanguageType e)
        {
            RfExpandedString = _isRfExpandedRecord ? ResourceDictionaryManager.GetResource("External_RFConnect_Connected") : ResourceDictionaryManager.GetResource("External_RFConnect_DisConnected");

            ReceiveTypeList = new() { new MemberValue { Member = ResourceDictionaryManager.GetResourceObj<string>("External_ReceiveTypeSingle", "Single") ?? "", Mvalue = 0 }, new MemberValue { Member = ResourceDictionaryManager.GetResourceObj<string>("External_ReceiveTypeMulti", "Multi") ?? "", Mvalue = 1 } };
            SelectedReceiveType = ReceiveTypeList.FirstOrDefault(x => x.Mvalue == _mValueRecord) ?? ReceiveTypeList[0];
            LoadSensorType();
            await LoadMFNInfo();
            await LoadSensorInfo();
            await LoadRFInfo();
            LoadConfigFiles();
            InitSelectIndex();
        }
        /// <summary>
        /// Mirrors the last value IsRfExpanded changed to, so LanguageChanged can rebuild the
        /// connected or disconnected text in the new language.
        /// </summary>
        private bool _isRfExpandedRecord = false;
        private string? _rfExpandedString;
        public string? RfExpandedString
        {
            get => _rfExpandedString;
            set => SetProperty(ref _rfExpandedString, value);
        }

        /// <summary>
        /// Reads every section for the new device one after another and hides the tab control until
        /// all have finished. The individual results are not used here, because each section
        /// reports through its own load type. A null device only clears TreeDeviceItemModel and
        /// leaves the previous device's section data in place. The base handler runs after the
        /// reads.
        /// </summary>
        protected override async void OnUpdateDeviceModel(DeviceModel? deviceModel)
        {
            if (deviceModel != null)
            {
                MainLoadType = LoadType.Loading;
                IsShowTabControl = false;
                TreeDeviceItemModel = deviceModel;

                var mfnInfo = await LoadMFNInfo();

                var sensorInfo = await LoadSensorInfo();

                var rfInfo = await LoadRFInfo();

                // Runs synchronously. It connects FTP and, once connected, starts the file listing
                // in the background before returning.
                LoadConfigFiles();

                // Runs only after all four support flags are known, because it picks the first
                // supported tab.
                InitSelectIndex();

                MainLoadType = LoadType.Success;
                IsShowTabControl = true;

            }
            else
            {
                TreeDeviceItemModel = null;
            }

            base.OnUpdateDeviceModel(deviceModel);
        }

        /// <summary>
        /// Chooses the first supported section in tab order: card 0, sensor 1, RF 2, config files
        /// 3. Example: a device without the card but with a sensor board gets index 1. When no
        /// section is supported, the index is left as it was.
        /// </summary>
        private void InitSelectIndex()
        {
            if (IsMFNExsit)
            {
                SelectedTabIndex = 0;
            }
            else if (IsSensorExsit)
            {
                SelectedTabIndex = 1;
            }
            else if (IsRFExsit)
            {
                SelectedTabIndex = 2;
            }
            else if (IsSuportTextBox)
            {
                SelectedTabIndex = 3;
            }
        }

        /// <summary>
        /// Copies RF checkbox and group-id changes into RFManageInfo, which must exist before any
        /// of these properties change; LoadRFData creates it before GetIsLoraSupport and
        /// GetLoraInfo set them. The main and follow cases react to any change, not only to a
        /// change to true. SetLoraInfo re-derives Mode from IsMainDevChecked before sending, so the
        /// Mode left here is not what gets sent.
        /// </summary>
        private void OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsAutoChecked":
                    RFManageInfo.Enable = IsAutoChecked;
                    break;
                case "IsMainDevChecked":
                    RFManageInfo.Mode = RFModel.MASTER;
                    break;
                case "IsFollowDevChecked":
                    RFManageInfo.Mode = RFModel.SLAVE;
                    break;
                case "GroupId":
                    RFManageInfo.GroupID = GroupId;
                    break;
            }
        }

        private bool _isMFNExsit;

        /// <summary>
        /// Set on each LoadMFNInfo from the device capability. InitSelectIndex and OnReadBack read
        /// it.
        /// </summary>
        public bool IsMFNExsit
        {
            get => _isMFNExsit;
            set
            {
                _isMFNExsit = value;
                base.RaisePropertyChanged("IsMFNExsit");
            }
        }

        /// <summary>
        /// Edit and delete receive the ComboBoxMenuItem as parameter. Add ignores its parameter and
        /// opens a name dialog.
        /// </summary>
        public ICommand AddCommand
        {
            get
            {
                return new DelegateCommand<object>(OnAddRelayLabelItem, (arg) => { return true; });
            }
        }

        public ICommand EditCommand
        {
            get
            {
                return new DelegateCommand<object>(OnEditRelayLabelItem, (arg) => { return true; });
            }
        }

        public ICommand DeleteCommand
        {
            get
            {
                return new DelegateCommand<object>(OnDeleteRelayLabelItem, (arg) => { return true; });
            }
        }

        private bool _isMFNeading;
        public bool IsMFNReading
        {
            get => _isMFNeading;
            set
            {
                _isMFNeading = value;
                base.RaisePropertyChanged("IsMFNReading");
            }
        }

        private bool _mfnModuleStatus;

        public bool MFNModuleStatus
        {
            get => _mfnModuleStatus;
            set
            {
                _mfnModuleStatus = value;
                base.RaisePropertyChanged("MFNModuleStatus");
            }
        }

        private SensorList _mfnSensorModel;

        public SensorList MFNSensorModel
        {
            get => _mfnSensorModel;
            set
            {
                _mfnSensorModel = value;
                base.RaisePropertyChanged("MFNSensorModel");
            }
        }

        private bool _isMFNApplyBtnLoadingShow;

        public bool IsMFNApplyBtnLoadingShow
        {
            get => _isMFNApplyBtnLoadingShow;
            set
            {
                _isMFNApplyBtnLoadingShow = value;
                base.RaisePropertyChanged("IsMFNApplyBtnLoadingShow");
            }
        }

        private int _delayTime;
        public int DelayTime
        {
            get => _delayTime;
            set => SetProperty(ref _delayTime, value);
        }

        /// <summary>
        /// These three flags are copied from PowerConfig by LoadMFNInfo. The delay flag gates the
        /// delay write in SetMFNDataSync, the sensor flag gates the sensor read and the resubscribe
        /// after apply, and the operation flag is only stored here.
        /// </summary>
        private bool _multiFunctionCardDelayEnabled;
        public bool MultiFunctionCardDelayEnabled
        {
            get => _multiFunctionCardDelayEnabled;
            set => SetProperty(ref _multiFunctionCardDelayEnabled, value);
        }

        private bool _multiFunctionCardSensor;
        public bool MultiFunctionCardSensor
        {
            get => _multiFunctionCardSensor;
            set => SetProperty(ref _multiFunctionCardSensor, value);
        }

        private bool _multiFunctionCardOperation;

        public bool MultiFunctionCardOperation
        {
            get => _multiFunctionCardOperation;
            set => SetProperty(ref _multiFunctionCardOperation, value);
        }

        /// <summary>
        /// 多功能卡设置
        /// </summary>
        public ICommand MFNApplyCommand
        {
            get
            {
                return new DelegateCommand<object>(OnMFNApplyCommand, (arg) => { return true; });
            }
        }

        /// <summary>
        /// The returned task is not awaited. SetMFNDataSync clears IsMFNApplyBtnLoadingShow itself
        /// on each of its three exit paths.
        /// </summary>
        private void OnMFNApplyCommand(object obj)
        {
            IsMFNApplyBtnLoadingShow = true;
            SetMFNDataSync();
        }

        /// <summary>
        /// 多功能卡查询
        /// </summary>
        public ICommand MFNSearchCommand
        {
            get
            {
                return new DelegateCommand<object>(OnMFNSearchCommand, (arg) => { return true; });
            }
        }

        /// <summary>
        /// Reruns the full card read-back without awaiting it. The outcome shows only through the
        /// card's load type and MFNModuleStatus.
        /// </summary>
        private void OnMFNSearchCommand(object obj)
        {
            LoadMFNInfo();
        }

        public ICommand OpenCommand
        {
            get { return new DelegateCommand<object>(OnOpenCommand); }
        }

        /// <summary>
        /// Open sends status 0 for this relay's power index, and CloseCommand sends 1. The relay's
        /// stored Status changes only after the device confirms.
        /// </summary>
        public void OnOpenCommand(object obj)
        {
            if (obj is MFNRelayVM MFNRelay)
            {
                SetFunPowerInfo(MFNRelay, 0);
            }
        }

        public ICommand CloseCommand
        {
            get { return new DelegateCommand<object>(OnCloseCommand); }
        }

        public void OnCloseCommand(object obj)
        {
            if (obj is MFNRelayVM MFNRelay)
            {
                SetFunPowerInfo(MFNRelay, 1);
            }
        }

        /// <summary>
        /// 多功能卡是否支持
        /// </summary>
        /// <returns></returns>
        private bool IsMFNSupport()
        {
            // The pattern needs both a device and its SFConfig, so a null TreeDeviceItemModel
            // gives false. The local PowerConfig reads the device capability and leaves the
            // PowerConfig field untouched. Example: FunctionPower false with FunctionPowerManager
            // true still counts as supported.
            if (TreeDeviceItemModel is { SFConfig: { } })
            {
                var PowerConfig = TreeDeviceItemModel.SFConfig.ConfigInfo.PowerManager;
                return PowerConfig is { FunctionPowerManager: true } || PowerConfig is { FunctionPower: true };
            }

            return false;
        }

        /// <summary>
        /// 加载多功能卡信息
        /// </summary>
        private async Task<bool> LoadMFNInfo()
        {
            // Support is rechecked on every call. When the card is unsupported, the method returns
            // false without touching card data. If the service returns no power config, the three
            // flags default to false and the read stops at the null check in GetMFNDataSync.
            IsMFNExsit = IsMFNSupport();
            if (!IsMFNExsit)
            {
                return false;
            }

            PowerConfig = PowerService.Instance.GetPowerConfig();

            MultiFunctionCardDelayEnabled = PowerConfig?.FunctionDelayTime ?? false;
            MultiFunctionCardSensor = PowerConfig?.FunctionSensorConfig ?? false;
            MultiFunctionCardOperation = PowerConfig?.FunctionIndexControl ?? false;
            return await LoadMFNData();
        }

        private async Task<bool> LoadMFNData()
        {
            MultiFunctionCardLoadType = LoadType.Loading;
            return await GetMFNDataSync();
        }
        /// <summary>
        /// 回读多功能卡配置
        /// </summary>
        /// <returns></returns>
        private async Task<bool> GetMFNDataSync()
        {
            // Runs the reads in order: power, then delay time, then sensors, stopping at the first
            // failure, and every failure sets MFNModuleStatus false. A missing power config or a
            // zero-card reply still shows the section as Success while returning false, so only
            // real service failures appear as Error.
            if (PowerConfig == null)
            {
                NLogHelper.LogError("多功能卡电源能力集为空");
                MultiFunctionCardLoadType = LoadType.Success;
                MFNModuleStatus = false;
                return false;
            }

            // GetFunPowerInfo runs every time and rebuilds the labels and card list. Its outcome
            // stops the read only when FunctionPower is set; with FunctionPower false, a failed
            // read still continues to the delay and sensor steps.
            var MfnState = await GetFunPowerInfo();
            if (PowerConfig.FunctionPower && MfnState != MfnState.Success)
            {
                NLogHelper.LogError("GetFunPowerInfo Failed！");
                if (MfnState == MfnState.None)
                {
                    MultiFunctionCardLoadType = LoadType.Success;
                }
                else
                {
                    MultiFunctionCardLoadType = LoadType.Error;
                }
                MFNModuleStatus = false;
                return false;
            }

            if (PowerConfig.FunctionDelayTime && !await GetFunDelayTime())
            {
                NLogHelper.LogError("GetFunDelayTime Failed！");
                MultiFunctionCardLoadType = LoadType.Error;
                MFNModuleStatus = false;
                return false;
            }

            // This check uses the MultiFunctionCardSensor property copied from PowerConfig,
            // whereas the two checks above read PowerConfig directly.
            if (MultiFunctionCardSensor && !await GetMFNSensorInfo())
            {
                NLogHelper.LogError("GetMFNSensorInfo Failed！");
                MultiFunctionCardLoadType = LoadType.Error;
                MFNModuleStatus = false;
                return false;
            }
            NLogHelper.LogDebug("GetMFNSensorInfo Success");
            MultiFunctionCardLoadType = LoadType.Success;

            MFNModuleStatus = true;
            return true;
        }

        /// <summary>
        /// 获取多功能卡电源信息
        /// </summary>
        /// <returns></returns>
        private Task<MfnState> GetFunPowerInfo()
        {
            // Wraps the callback API in a TaskCompletionSource, and each branch sets the result
            // once and returns. Labels are loaded before the card list because GetFunPowerLable
            // matches each relay's Type against RelayLabelItems. A zero-card reply maps to None; a
            // failed or empty reply maps to Error.
            var tcs = new TaskCompletionSource<MfnState>();

            PowerService.Instance.GetFunpowerInfo(result =>
            {
                if (result != null && result.IsSuccess && result.Data != null)
                {
                    if (result.Data.FunStatusInfos.Count == 0)
                    {
                        NLogHelper.LogError("回读多功能卡数据失败！Count == 0");
                        tcs.SetResult(MfnState.None);
                        return;
                    }

                    NLogHelper.LogDebug("回读多功能卡数据成功！");
                    LoadRelayLabel(result.Data);
                    GetFunPowerLable(result.Data.FunStatusInfos);
                    tcs.SetResult(MfnState.Success);
                    return;
                }

                NLogHelper.LogError("回读多功能卡失败");
                tcs.SetResult(MfnState.Error);
            });

            return tcs.Task;
        }

        private void GetFunPowerLable(List<FunPowerDataForRead> funStatusInfos)
        {
            // Builds at most two cards in the order received, then sorts them by PortIndex and
            // then ConnectIndex before replacing MFNLists. Example: entries (port 1, conn 0),
            // (port 0, conn 2), (port 0, conn 0) keep only the first two, and (0,2) is listed
            // before (1,0).
            var mfnList = new ObservableCollection<MFNModel>();
            foreach (var item in funStatusInfos)
            {
                var mfn = new MFNModel();
                mfn.PortIndex = item.PortIndex;
                mfn.ConnectIndex = item.ConnectIndex;
                // The display name uses one-based indices. PortIndex 0 and ConnectIndex 1 give the
                // localized card label followed by 1-1-2.
                mfn.Name = $"{ResourceDictionaryManager.GetResource("Control_MFN_Name")}1-{mfn.PortIndex + 1}-{mfn.ConnectIndex + 1}";
                foreach (var one in item.PowesrInfo)
                {
                    var relay = new MFNRelayVM { OnePower = one };
                    // An empty Type selects the ungrouped label by its localized name. Every
                    // non-empty type was added to RelayLabelItems by UpdateRelayLabelItems just
                    // before, so the name lookup in the else branch finds it.
                    if (one.Type == string.Empty)
                    {
                        relay.SelectedMenuItem = RelayLabelItems.FirstOrDefault(x => x.Name == ResourceDictionaryManager.GetResource("Control_MFN_Grid_DefaultLabel_UnGroup"));
                    }
                    else
                    {
                        relay.SelectedMenuItem = RelayLabelItems.FirstOrDefault(x => x.Name == one.Type);
                    }
                    relay.PortIndex = item.PortIndex;
                    relay.ConnectIndex = item.ConnectIndex;
                    // Relay buttons are wired to OnOpenCommand and OnCloseCommand, which act only
                    // when their parameter is an MFNRelayVM.
                    relay.OpenCommand = new RelayCommand(OnOpenCommand);
                    relay.CloseCommand = new RelayCommand(OnCloseCommand);
                    mfn.RelayVMs.Add(relay);
                }

                mfnList.Add(mfn);
                if (mfnList.Count >= 2)
                {
                    break;
                }
            }
            var mfnSortedList = mfnList.OrderBy(x => x.PortIndex).ThenBy(x => x.ConnectIndex).ToList();
            MFNLists.Clear();
            foreach (var mfn in mfnSortedList)
            {
                MFNLists.Add(mfn);
            }
        }

        /// <summary>
        /// 设置多功能卡信息
        /// </summary>
        /// <returns></returns>
        private async Task<bool> SetMFNDataSync()
        {
            // Writes the delay time first, and only when delay is enabled; it then writes the
            // relay labels and sensor types. A failure at either step shows the generic error and
            // stops. After success, the sensor subscription is renewed when the card reports
            // sensor support.
            if (MultiFunctionCardDelayEnabled && !await SetFunDelayTime())
            {
                NLogHelper.LogError("SetFunDelayTime Failed！");
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_ExternalDevice_Error"), ResultType.Error);
                IsMFNApplyBtnLoadingShow = false;
                return false;
            }

            var mfnState = await SetMFNInfo();
            if (!mfnState)
            {
                NLogHelper.LogError("SetMFNInfo Failed！");
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_ExternalDevice_Error"), ResultType.Error);
                IsMFNApplyBtnLoadingShow = false;
                return false;
            }
            NLogHelper.LogDebug("SetMFNDataSync Success");
            IsMFNApplyBtnLoadingShow = false;
            if (MultiFunctionCardSensor)
            {
                SubscribeMFNSensorData();
            }
            return true;
        }

        /// <summary>
        /// 设置多功能卡电源
        /// </summary>
        public Task<bool> SetMFNInfo()
        {
            // Sends a snapshot of MFNLists. For each card it includes every relay's power index
            // with its OnePower.Type and every sensor's device index and type. A card without
            // relays is still sent, with an empty power list.
            var tcs = new TaskCompletionSource<bool>();

            var funCardList = new List<FunPowerDataForLCT>();
            foreach (var mfn in MFNLists)
            {
                var fun = new FunPowerDataForLCT();
                fun.ConnectIndex = mfn.ConnectIndex;
                fun.PortIndex = mfn.PortIndex;
                fun.PowerBeanList = new List<PowerBeanInfo>();
                foreach (var relayItem in mfn.RelayVMs)
                {
                    fun.PowerBeanList.Add(new PowerBeanInfo { PowerIndex = relayItem.OnePower.PowerIndex, PowerType = relayItem.OnePower.Type });
                }
                foreach (var sensorItem in mfn.SensorVMs)
                {
                    fun.ExDeviceBeanList.Add(new DeviceBeanInfo { DeviceIndex = sensorItem.MFNSensorData.DeviceIndex, DeviceType = sensorItem.MFNSensorData.DeviceType });
                }
                funCardList.Add(fun);
            }
            var funPower = new FunPowerInfoForLCT();
            funPower.FunCardList = funCardList;
            PowerService.Instance.SetFunPowerLable(funPower, result =>
            {
                if (result == null || !result.IsSuccess)
                {
                    NLogHelper.LogError("设置多功能卡数据失败！");
                    tcs.SetResult(false);
                    return;
                }

                NLogHelper.LogDebug("设置多功能卡数据成功！");
                tcs.SetResult(true);
            });

            return tcs.Task;
        }
        /// <summary>
        /// 设置多功能卡电源
        /// </summary>
        public Task<bool> SetFunPowerInfo(MFNRelayVM relay, int status)
        {
            // Sends a one-element list holding a single condition for this relay's card, port and
            // power index.
            var tcs = new TaskCompletionSource<bool>();

            var funPowerInfoSetList = new List<FunPowerInfoSet>();
            var funSet = new FunPowerInfoSet();
            funSet.ConnectIndex = relay.ConnectIndex;
            funSet.PortIndex = relay.PortIndex;
            funSet.Conditions = new List<OnePowerInfo>();
            funSet.Conditions.Add(new OnePowerInfo { PowerIndex = relay.OnePower.PowerIndex, Status = status });
            funPowerInfoSetList.Add(funSet);
            PowerService.Instance.SetFunPowerInfoByPowerIndex(funPowerInfoSetList, result =>
            {
                if (result == null || !result.IsSuccess)
                {
                    NLogHelper.LogError("设置多功能卡电源状态失败！");
                    tcs.SetResult(false);
                    return;
                }

                NLogHelper.LogDebug("设置多功能卡电源状态成功！");
                tcs.SetResult(true);
                relay.OnePower.Status = status;
            });

            return tcs.Task;
        }


        /// <summary>
        /// 读回多功能卡延时接口
        /// </summary>
        /// <returns></returns>
        public Task<bool> GetFunDelayTime()
        {
            // On success, DelayTime takes the device value. On failure, DelayTime keeps its
            // previous value and the task yields false.
            var tcs = new TaskCompletionSource<bool>();

            PowerService.Instance.GetFunDelayTime(result =>
            {
                if (result != null && result.IsSuccess)
                {
                    DelayTime = result.Data;
                    tcs.SetResult(true);
                    return;
                }
                tcs.SetResult(false);
            });

            return tcs.Task;
        }

        /// <summary>
        /// 设置多功能卡延时接口
        /// </summary>
        /// <returns></returns>
        private Task<bool> SetFunDelayTime()
        {
            // Sends the current DelayTime as it stands; no range check is made here.
            var tcs = new TaskCompletionSource<bool>();

            PowerService.Instance.SetFunDelayTime(DelayTime, result =>
            {
                if (result == null || !result.IsSuccess)
                {
                    NLogHelper.LogError("设置多功能卡延时失败！");
                    tcs.SetResult(false);
                    return;
                }


                NLogHelper.LogDebug("设置多功能卡延时成功！");
                tcs.SetResult(true);
            });

            return tcs.Task;
        }

        /// <summary>
        /// 回读获取多功能卡传感器数据
        /// </summary>
        public Task<bool> GetMFNSensorInfo()
        {
            // On success, the sensor rows are rebuilt into the existing cards and the live
            // subscription is started. A null or failed reply only yields false and leaves the
            // previous sensor rows.
            var tcs = new TaskCompletionSource<bool>();
            ExternalDeviceService.Instance.GetMFNSensorInfo(result =>
            {
                if (result != null && result.IsSuccess && result.Data != null)
                {
                    var MFNSensorList = result.Data;

                    ParseMFNSensorData(MFNSensorList);
                    tcs.SetResult(true);
                    SubscribeMFNSensorData();

                }
                else
                {
                    tcs.SetResult(false);
                }
            });

            return tcs.Task;
        }

        /// <summary>
        /// 解析多功能卡传感器数据
        /// </summary>
        private void ParseMFNSensorData(List<MFNSensorList> MFNSensorList)
        {
            // Replaces each matching card's sensor rows wholesale, matching cards on both
            // ConnectIndex and PortIndex. MFNLists holds at most two cards, so data for any other
            // card is only written to the console. A DeviceType with no menu item leaves
            // SelectedMenuItem null.
            foreach (var newMFN in MFNSensorList)
            {
                var connectIndex = newMFN.ConnectIndex;
                var portIndex = newMFN.PortIndex;

                var existingMFN = MFNLists.FirstOrDefault(mfn => mfn.ConnectIndex == connectIndex && mfn.PortIndex == portIndex);

                if (existingMFN != null)
                {

                    existingMFN.SensorVMs.Clear();

                    foreach (var sensor in newMFN.SensorData)
                    {
                        var sensorVM = new MFNSensorVM
                        {
                            MFNSensorData = sensor,
                        };

                        // Only menu items whose Data is an int can match. The comparison is
                        // against the numeric type codes LoadSensorType stores.
                        sensorVM.SelectedMenuItem = MFNSensorTypeItems.FirstOrDefault(x => x.Data is int ? (int)x.Data == sensor.DeviceType : false);

                        existingMFN.SensorVMs.Add(sensorVM);
                    }



                }
                else
                {
                    Console.WriteLine($"未找到匹配的 MFNModel：ConnectIndex = {connectIndex}, PortIndex = {portIndex}");
                }
            }
        }

        /// <summary>
        /// 解析多功能卡传感器数据
        /// </summary>
        private void UpdateMFNSensorData(List<MFNSensorList> mfnSensorList)
        {
            // Live updates only patch sensors already present: they are matched by DeviceIndex
            // within the matching card and changed only when Data differs. New sensors are not
            // added. Example: a message with the same Data but a different DeviceType changes
            // nothing.
            foreach (var newMFN in mfnSensorList)
            {
                var existingMFN = MFNLists.FirstOrDefault(mfn =>
                    mfn.ConnectIndex == newMFN.ConnectIndex && mfn.PortIndex == newMFN.PortIndex);

                if (existingMFN != null)
                {
                    foreach (var newSensor in newMFN.SensorData)
                    {
                        var existingSensor = existingMFN.SensorVMs.FirstOrDefault(sensorVM => sensorVM.MFNSensorData.DeviceIndex == newSensor.DeviceIndex);
                        if (existingSensor != null && existingSensor.MFNSensorData.Data != newSensor.Data)
                        {
                            existingSensor.MFNSensorData.DeviceType = newSensor.DeviceType;
                            existingSensor.MFNSensorData.Data = newSensor.Data;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 订阅传感器数据
        /// </summary>
        private void SubscribeMFNSensorData()
        {

            // Messages for another device serial or another topic are dropped. The payload is
            // UTF-8 JSON: a WSMessage carrying a list of per-card sensor lists.
            DeviceWebSocketService.Instance.Subscribe(MessageTopic.monitor_multifunction_card_sensor_data, true, (topic, sn, data) =>
            {
                if (TreeDeviceItemModel?.Sn != sn)
                {
                    NLogHelper.LogDebug($"收到消息:MFN message，TreeDeviceItemModel?.SN != sn");
                    return;
                }

                if (topic == MessageTopic.monitor_multifunction_card_sensor_data.ToString())
                {
                    var json = Encoding.UTF8.GetString(data.ToArray());
                    NLogHelper.LogDebug($"收到消息:MFN message={json}");
                    var readBack = iJsonConvert.DeserializeObject<WSMessage<List<MFNSensorList>>>(json);
                    if (readBack?.data is not null)
                    {
                        var sensorData = readBack.data;
                        if (sensorData != null)
                        {
                            UpdateMFNSensorData(sensorData);
                        }
                    }
                    else
                    {
                        NLogHelper.LogError($"MFN message == null");
                    }


                }
            });
        }

        /// <summary>
        /// 从配置文件加载下拉列表信息
        /// </summary>
        private void LoadRelayLabel(FunPowerInfo funPowerInfo)
        {
            // With nothing stored, the list starts with two fixed labels that cannot be edited or
            // deleted, ungrouped first. A stored list is restored, and its first two names are
            // overwritten with the current language's text, so the stored list must keep those two
            // defaults at indices 0 and 1.
            RelayLabelItems.Clear();
            // 读取共伉本地缓存的模型信息
            string? jsonRecordSettings = SharePreference.GetInstance("NovcSharePreference.json").GetValue(ConfigKey_RelayLabel);
            if (string.IsNullOrEmpty(jsonRecordSettings))
            {
                RelayLabelItems.Add(new ComboBoxMenuItem
                {
                    Name = ResourceDictionaryManager.GetResource("Control_MFN_Grid_DefaultLabel_UnGroup"),
                    IsCustom = false,
                    CanEdit = false,
                    CanDelete = false
                });

                RelayLabelItems.Add(new ComboBoxMenuItem
                {
                    Name = ResourceDictionaryManager.GetResource("Control_MFN_Grid_DefaultLabel_PTDY"),
                    IsCustom = false,
                    CanEdit = false,
                    CanDelete = false
                });
            }
            else
            {
                RelayLabelItems.AddRange(JsonConvert.DeserializeObject<ObservableCollection<ComboBoxMenuItem>>(jsonRecordSettings));
                RelayLabelItems[0].Name = ResourceDictionaryManager.GetResource("Control_MFN_Grid_DefaultLabel_UnGroup");
                RelayLabelItems[1].Name = ResourceDictionaryManager.GetResource("Control_MFN_Grid_DefaultLabel_PTDY");
            }
            UpdateRelayLabelItems(funPowerInfo);
        }

        /// <summary>
        /// 从配置文件加载下拉列表信息
        /// </summary>
        private void UpdateRelayLabelItems(FunPowerInfo funPowerInfo)
        {
            // Adds each distinct non-empty relay type reported by the device that no label already
            // carries, as an item that cannot be edited or deleted. Example: relays typed "A", "A"
            // and "" add a single "A" if it is absent.
            if (funPowerInfo == null || funPowerInfo.FunStatusInfos == null)
            {
                return;
            }
            // 添加FunPowerInfo中不存在的标签
            List<string> labelList = funPowerInfo.FunStatusInfos
                    .SelectMany(info => info.PowesrInfo)
                    .Select(power => power.Type)
                    .Where(type => !string.IsNullOrEmpty(type))
                    .Distinct()
                    .ToList();
            foreach (var type in labelList)
            {
                if (!RelayLabelItems.Any(item => item.Name == type))
                {
                    RelayLabelItems.Add(new ComboBoxMenuItem
                    {
                        Name = type,
                        IsCustom = false,
                        CanEdit = false,
                        CanDelete = false
                    });
                }
            }
        }

        /// <summary>
        /// Rebuilt in full on construction and on each language change. Each item's Data holds the
        /// numeric device type that ParseMFNSensorData compares with a sensor's DeviceType.
        /// </summary>
        private void LoadSensorType()
        {
            MFNSensorTypeItems.Clear();
            MFNSensorTypeItems.Add(new ComboBoxMenuItem
            {
                Name = ResourceDictionaryManager.GetResource("Control_MFN_Sensor_Grid_SensorType_NoSensor"),
                Data = 255,
                IsCustom = false,
                CanEdit = false,
                CanDelete = false
            });

            MFNSensorTypeItems.Add(new ComboBoxMenuItem
            {
                Name = ResourceDictionaryManager.GetResource("Control_Sensor_SensorType_Temperature"),
                Data = 2,
                IsCustom = false,
                CanEdit = false,
                CanDelete = false
            });

            MFNSensorTypeItems.Add(new ComboBoxMenuItem
            {
                Name = ResourceDictionaryManager.GetResource("Control_Sensor_SensorType_Humidity"),
                Data = 1,
                IsCustom = false,
                CanEdit = false,
                CanDelete = false
            });

            MFNSensorTypeItems.Add(new ComboBoxMenuItem
            {
                Name = ResourceDictionaryManager.GetResource("Control_Sensor_SensorType_Brightness"),
                Data = 0,
                IsCustom = false,
                CanEdit = false,
                CanDelete = false
            });
        }

        private void OnAddRelayLabelItem(object parameter)
        {
            ShowLabelAddDlg();
        }

        /// <summary>
        /// User labels can be edited and deleted. The whole list, including built-in and
        /// device-derived items, is serialized again and stored under ConfigKey_RelayLabel, so
        /// LoadRelayLabel restores all of them next time.
        /// </summary>
        private void AddRelayLabelItemAction(string newName)
        {
            RelayLabelItems.Add(new ComboBoxMenuItem
            {
                Name = newName,
                IsCustom = true,
                CanEdit = true,
                CanDelete = true
            });

            // 共伉本地存储数据
            string jsonRecordSettings = JsonConvert.SerializeObject(RelayLabelItems);
            SharePreference.GetInstance("NovcSharePreference.json").SetValue(ConfigKey_RelayLabel, jsonRecordSettings);
        }

        /// <summary>
        /// Shows a modal prompt sized to the main window. The dialog receives a pattern allowing 1
        /// to 64 letters, digits, combining marks, spaces or the listed symbols, plus a duplicate
        /// check with an empty rename that rejects any existing label. The label is added only on
        /// Confirm.
        /// </summary>
        private void ShowLabelAddDlg()
        {


            var dialog = new GeneralPromptBox
            {
                Owner = Application.Current.MainWindow,
                ResizeMode = ResizeMode.NoResize,
                Width = Application.Current.MainWindow!.ActualWidth,
                Height = Application.Current.MainWindow!.ActualHeight
            };

            if (dialog.DataContext is GeneralPromptBoxViewModel viewModel)
            {
                // The same result object is returned by every verification call; only
                // IsVerificationPassed changes between calls.
                var customVerificationResult = new CustomVerificationResult
                {
                    ReminderInformation = ResourceDictionaryManager.GetResource("Program_NameExists")
                };
                viewModel.SupportedSymbolsTip = $"{ResourceDictionaryManager.GetResource("Device_RenameTip1")}\n{ResourceDictionaryManager.GetResource("Device_RenameTip2")}\n    {ResourceDictionaryManager.GetResource("Device_RenameTip3")}";
                viewModel.Pattern = $@"^[\p{{L}}\p{{N}}\p{{M}} ~!@#\$^&\-_+=.]{{1,64}}$";
                viewModel.Title = ResourceDictionaryManager.GetResource("Control_MFN_Grid_Combox_BtnAdd");
                viewModel.SecondTitle = ResourceDictionaryManager.GetResource("Control_MFN_Grid_Combox_BtnAdd_SecondTitle");
                viewModel.SecondHeadVisibility = true;
                viewModel.TextBoxText = "";
                viewModel.TextBoxCustomVerification = new Func<string, CustomVerificationResult>(res =>
                {
                    customVerificationResult.IsVerificationPassed = !LabelNameIsExist(res, "");
                    return customVerificationResult;
                });
                viewModel.CallBack = new Action<GeneralPromptBoxResultType>(res =>
                {
                    if (res == GeneralPromptBoxResultType.Confirm)
                    {
                        AddRelayLabelItemAction(viewModel.TextBoxText);
                    }
                });
            }

            dialog.ShowDialog();
        }

        private void OnEditRelayLabelItem(object parameter)
        {
            ShowLabelEditDlg(parameter);
        }

        /// <summary>
        /// Only items flagged CanEdit are renamed, and the full list is persisted afterwards.
        /// </summary>
        private void EditRelayLabelItemAction(object parameter, string newName)
        {
            if (parameter is ComboBoxMenuItem item && item.CanEdit)
            {
                item.Name = newName;
                // 共伉本地存储数据
                string jsonRecordSettings = JsonConvert.SerializeObject(RelayLabelItems);
                SharePreference.GetInstance("NovcSharePreference.json").SetValue(ConfigKey_RelayLabel, jsonRecordSettings);
            }
        }

        private void ShowLabelEditDlg(object parameter)
        {


            // CurrentName stays empty when the parameter is not an editable item. The dialog then
            // opens blank, and EditRelayLabelItemAction later does nothing.
            var CurrentName = "";
            if (parameter is ComboBoxMenuItem item && item.CanEdit)
            {
                CurrentName = item.Name;
            }
            var dialog = new GeneralPromptBox
            {
                Owner = Application.Current.MainWindow,
                ResizeMode = ResizeMode.NoResize,
                Width = Application.Current.MainWindow!.ActualWidth,
                Height = Application.Current.MainWindow!.ActualHeight
            };
            if (dialog.DataContext is GeneralPromptBoxViewModel viewModel)
            {
                var customVerificationResult = new CustomVerificationResult
                {
                    ReminderInformation = ResourceDictionaryManager.GetResource("Program_NameExists")
                };
                viewModel.SupportedSymbolsTip = $"{ResourceDictionaryManager.GetResource("Device_RenameTip1")}\n{ResourceDictionaryManager.GetResource("Device_RenameTip2")}\n    {ResourceDictionaryManager.GetResource("Device_RenameTip3")}";
                viewModel.Pattern = $@"^[\p{{L}}\p{{N}}\p{{M}} ~!@#\$^&\-_+=.]{{1,64}}$";
                viewModel.Title = ResourceDictionaryManager.GetResource("Program_EditText");
                viewModel.SecondTitle = ResourceDictionaryManager.GetResource("Control_MFN_Grid_Combox_BtnAdd_SecondTitle");
                viewModel.SecondHeadVisibility = true;
                viewModel.TextBoxText = CurrentName;
                viewModel.TextBoxCustomVerification = new Func<string, CustomVerificationResult>(res =>
                {
                    // Passing CurrentName lets the unchanged name pass the duplicate check.
                    customVerificationResult.IsVerificationPassed = !LabelNameIsExist(res, CurrentName);
                    return customVerificationResult;
                });
                viewModel.CallBack = new Action<GeneralPromptBoxResultType>(res =>
                {
                    if (res == GeneralPromptBoxResultType.Confirm)
                    {
                        EditRelayLabelItemAction(parameter, viewModel.TextBoxText);
                    }
                });
            }

            dialog.ShowDialog();
        }

        /// <summary>
        /// Example: with labels A and B, renaming A to A passes because name equals rename, and
        /// renaming A to B is rejected. Adding A with an empty rename is also rejected.
        /// </summary>
        private bool LabelNameIsExist(string name, string rename = "")
        {
            return RelayLabelItems.Any(x => x.Name == name) && name != rename;
        }

        private void OnDeleteRelayLabelItem(object parameter)
        {
            // Built-in and device-derived labels have CanDelete false and are never removed here.
            // After removal, the remaining list is persisted in full.
            if (parameter is ComboBoxMenuItem item && item.CanDelete)
            {
                RelayLabelItems.Remove(item);
                // 共伉本地存储数据
                string jsonRecordSettings = JsonConvert.SerializeObject(RelayLabelItems);
                SharePreference.GetInstance("NovcSharePreference.json").SetValue(ConfigKey_RelayLabel, jsonRecordSettings);
            }
        }

        #endregion

        #region 传感器

        private bool _isSensorExsit;

        public bool IsSensorExsit
        {
            get => _isSensorExsit;
            set
            {
                _isSensorExsit = value;
                base.RaisePropertyChanged("IsSensorExsit");
            }
        }

        private bool _isSensorReading;

        public bool IsSensorReading
        {
            get => _isSensorReading;
            set
            {
                _isSensorReading = value;
                base.RaisePropertyChanged("IsSensorReading");
            }
        }

        private bool _sensorModuleStatus;

        public bool SensorModuleStatus
        {
            get => _sensorModuleStatus;
            set
            {
                _sensorModuleStatus = value;
                base.RaisePropertyChanged("SensorModuleStatus");
            }
        }

        /// <summary>
        /// Created once in LoadSensorInfo and kept across devices. SetSensorVendor, SetSensorData,
        /// GetSensorInfo and the board subscription dereference it, so they rely on a sensor load
        /// having run first.
        /// </summary>
        private SensorModel _boardSensorModel;

        public SensorModel BoardSensorModel
        {
            get => _boardSensorModel;
            set
            {
                _boardSensorModel = value;
                base.RaisePropertyChanged("BoardSensorModel");
            }
        }

        private bool _isSensorApplyBtnLoadingShow;

        public bool IsSensorApplyBtnLoadingShow
        {
            get => _isSensorApplyBtnLoadingShow;
            set
            {
                _isSensorApplyBtnLoadingShow = value;
                base.RaisePropertyChanged("IsSensorApplyBtnLoadingShow");
            }
        }

        private ComboBoxMenuItem _selectedSensorProductMenuItem;
        public ComboBoxMenuItem SelectedSensorProductMenuItem
        {
            get => _selectedSensorProductMenuItem;
            set
            {
                this._selectedSensorProductMenuItem = value;
                this.RaisePropertyChanged("SelectedSensorProductMenuItem");
            }
        }
        public ICommand _addProductCommand;

        public ICommand AddProductCommand
        {
            // Assigned through SetProperty, so bindings pick up the new command LoadSensorInfo
            // creates after each supported read.
            get => _addProductCommand;
            set => SetProperty(ref _addProductCommand, value);
        }
        /// <summary>
        /// 传感器查询
        /// </summary>
        public ICommand SensorSearchCommand
        {
            get
            {
                return new DelegateCommand<object>(OnSensorSearchCommand, (arg) => { return true; });
            }
        }

        private void OnSensorSearchCommand(object obj)
        {
            LoadSensorInfo();
        }

        /// <summary>
        /// 传感器设置
        /// </summary>
        public ICommand SensorApplyCommand
        {
            get
            {
                return new DelegateCommand<object>(OnSensorApplyCommand, (arg) => { return true; });
            }
        }

        private void OnSensorApplyCommand(object obj)
        {
            IsSensorApplyBtnLoadingShow = true;
            // Apply is disabled while the write is in flight, and the task is not awaited.
            // SetSensorDataSync re-enables Apply only on failure.
            BoardSensorModel.CanSensorApply = false;
            SetSensorDataSync();
        }

        /// <summary>
        /// 传感器是否支持
        /// </summary>
        /// <returns></returns>
        private bool IsSensorSupport()
        {
            // Support comes from the device's SensorBoard.IsSupportProduct flag, and is false
            // without a device or SFConfig.
            if (TreeDeviceItemModel is { SFConfig: { } })
            {
                return TreeDeviceItemModel.SFConfig.ConfigInfo.SensorBoard.IsSupportProduct;
            }

            return false;
        }

        /// <summary>
        /// 加载传感器状态
        /// </summary>
        private async Task<bool> LoadSensorInfo()
        {
            // When the board is unsupported, the method returns false before any state changes.
            // Otherwise AddProductCommand is recreated after the read, whether the read succeeded
            // or failed.
            IsSensorExsit = IsSensorSupport();
            if (!IsSensorExsit)
            {
                return false;
            }

            SensorLoadType = LoadType.Loading;

            if (BoardSensorModel == null)
            {
                BoardSensorModel = new SensorModel();
            }
            BoardSensorModel.CanSensorApply = false;
            var samSyncSta = await LoadSensorData();
            AddProductCommand = new RelayCommand(OnAddProductItem);
            return samSyncSta;
        }

        /// <summary>
        /// 加载并回读传感器配置
        /// </summary>
        /// <returns></returns>
        public async Task<bool> SetSensorDataSync()
        {
            // Runs two steps in order: upload the vendor configuration file to the terminal, then
            // send the sensor list. Either failure shows the error and re-enables Apply. Success
            // keeps Apply disabled and renews the live subscription.
            if (!await SetSensorVendor())
            {
                NLogHelper.LogError("SetSensorVendor Failed！");
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_ExternalDevice_Error"), ResultType.Error);
                IsSensorApplyBtnLoadingShow = false;
                BoardSensorModel.CanSensorApply = true;
                return false;
            }

            if (!await SetSensorData())
            {
                NLogHelper.LogError("SetSensorData Failed！");
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_ExternalDevice_Error"), ResultType.Error);
                IsSensorApplyBtnLoadingShow = false;
                BoardSensorModel.CanSensorApply = true;
                return false;
            }
            NLogHelper.LogDebug("SetSensorDataSync Success");
            IsSensorApplyBtnLoadingShow = false;
            BoardSensorModel.CanSensorApply = false;
            SubscribeBoardSensorData();
            return true;
        }

        /// <summary>
        /// 设置传感器品牌状态
        /// </summary>
        public Task<bool> SetSensorVendor()
        {
            // Requires a loaded SensorList and a non-empty selected vendor name; otherwise the
            // task completes with false at once. Sensors of other vendors are marked disconnected
            // in the model before anything is sent.
            var tcs = new TaskCompletionSource<bool>();
            if (BoardSensorModel.SensorList == null)
            {
                NLogHelper.LogError("BoardSensorModel.SensorList == null");
                tcs.SetResult(false);
                return tcs.Task;
            }
            var selectedVendorName = BoardSensorModel.SelectedVendor?.Name;
            if (string.IsNullOrEmpty(selectedVendorName))
            {
                NLogHelper.LogError("selectedVendorName IsNullOrEmpty");
                tcs.SetResult(false);
                return tcs.Task;
            }
            foreach (var sensor in BoardSensorModel.SensorList.Sensors)
            {
                if (sensor.VendorAliasName != selectedVendorName)
                    sensor.Connected = false;
            }

            // 加载配置文件到终端
            var configFilePath = string.Empty;
            // The three built-in vendor names upload the default support file unchanged. Any other
            // vendor's file is merged with the default. If the merge returns null because either
            // file failed to load, the vendor file path itself is uploaded.
            if (selectedVendorName == "NovaStar" || selectedVendorName == "Nenghui" || selectedVendorName == "JXCT")
            {
                configFilePath = CommonFolderHelper.DefaultSupportSensorPath;
            }
            else
            {
                configFilePath = Path.Combine(CommonFolderHelper.SensorConfigFolder, selectedVendorName + ".json");

                var mergedConfig = MergeSensorConfigs(configFilePath);
                if (mergedConfig != null)
                {
                    // The merged result is written to a cache file, which replaces configFilePath
                    // for both the upload and the MD5.
                    configFilePath = CommonFolderHelper.GetCachePath("supportSensorConfig.json");
                    // 将合并后的配置对象转换为JSON字符串
                    if (!FileManager.WriteJsonToFile(configFilePath, mergedConfig))
                    {
                        NLogHelper.LogError("WriteJsonToFile Failed");
                        tcs.SetResult(false);
                        return tcs.Task;
                    }
                }
            }

            // SetSensorConfig completes this same tcs from its callbacks. The returned task
            // therefore finishes only after the terminal confirms the file path or a step fails.
            SetSensorConfig(configFilePath, tcs);
            return tcs.Task;
        }

        /// <summary>
        /// 设置传感器配置到终端
        /// </summary>
        public Task<bool> SetSensorData()
        {
            // Repeats the vendor checks and disconnect marking from SetSensorVendor, so it gives
            // the same model state when called alone. The whole SensorList is sent.
            var tcs = new TaskCompletionSource<bool>();

            if (BoardSensorModel.SensorList == null)
            {
                tcs.SetResult(false);
                return tcs.Task;
            }

            var selectesBoardSensor = BoardSensorModel.SelectedVendor?.Name;
            if (string.IsNullOrEmpty(selectesBoardSensor))
            {
                tcs.SetResult(false);
                return tcs.Task;
            }

            foreach (var sensor in BoardSensorModel.SensorList.Sensors)
            {
                if (sensor.VendorAliasName != selectesBoardSensor)
                    sensor.Connected = false;
            }

            ExternalDeviceService.Instance.SetSensorInfo(BoardSensorModel.SensorList, result =>
            {
                if (result == null || !result.IsSuccess)
                {
                    NLogHelper.LogError("设置（本板）传感器数据失败！");
                    tcs.SetResult(false);
                    return;
                }
                NLogHelper.LogDebug("设置（本板）传感器数据成功");
                tcs.SetResult(true);
            });

            return tcs.Task;
        }

        /// <summary>
        /// 选择为预制文件目录内部的配置文件
        /// </summary>
        /// <param name="configFilePath"></param>
        /// <returns></returns>
        public SupportSensorConfigModel MergeSensorConfigs(string configFilePath)
        {
            // 读取默认空项配置
            var defaultConfig = FileManager.ObjectFromFile<SupportSensorConfigModel>(CommonFolderHelper.DefaultSupportSensorPath);
            // The result keeps every default sensor, plus those from the vendor file whose
            // VendorAliasName is not one of the three built-in vendors, and takes OsFileNodePath
            // from the default file. Example: a default file with 5 sensors and a vendor file with
            // 3 custom and 1 built-in-vendor sensor give 8 sensors.
            var config = FileManager.ObjectFromFile<SupportSensorConfigModel>(configFilePath);
            if (defaultConfig == null || config == null)
                return null;

            var defaultVendors = new HashSet<string> { "NovaStar", "Nenghui", "JXCT" };
            var mergedSensorInfos = new List<SensorInfo>();
            mergedSensorInfos.AddRange(defaultConfig.Sensors);
            mergedSensorInfos.AddRange(config.Sensors.Where(s => !defaultVendors.Contains(s.VendorAliasName)));
            return new SupportSensorConfigModel
            {
                OsFileNodePath = defaultConfig.OsFileNodePath,
                Sensors = mergedSensorInfos
            };
        }

        /// <summary>
        /// Imports one JSON file. After CheckSensorConfig passes, the file is copied into the
        /// sensor config folder as the vendor name plus .json, the same name SetSensorVendor later
        /// reads. The vendor combo box is then reloaded.
        /// </summary>
        private void OnAddProductItem(object parameter)
        {
            var dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.RestoreDirectory = true;
            dialog.Multiselect = false;
            dialog.Filter = "(*.json)|*.json";
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var sourceFilePath = dialog.FileName;

                if (!CheckSensorConfig(sourceFilePath, out var vendorAliasName))
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_Sensor_AddSensorVendor_Failed"), ResultType.Error);
                    return;
                }

                var targetFile = Path.Combine(CommonFolderHelper.SensorConfigFolder, vendorAliasName + ".json");

                FileManager.CopyFile(sourceFilePath, targetFile);

                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_Sensor_AddSensorVendor_Success"), ResultType.Success);
                BoardSensorModel.ReloadComboBox();
            }
        }

        /// <summary>
        /// Accepts a file only if it parses, has at least one sensor, and every sensor shares the
        /// first sensor's VendorAliasName. Example: vendors X, X pass and return X; vendors X, Y
        /// fail and leave vendorAliasName empty.
        /// </summary>
        private bool CheckSensorConfig(string configFilePath, out string vendorAliasName)
        {
            vendorAliasName = string.Empty;

            var config = FileManager.ObjectFromFile<SupportSensorConfigModel>(configFilePath);
            if (config == null || config.Sensors == null || !config.Sensors.Any())
                return false;

            var firstVendorAliasName = config.Sensors[0].VendorAliasName;
            if (!config.Sensors.All(sensor => sensor.VendorAliasName == firstVendorAliasName))
                return false;

            vendorAliasName = firstVendorAliasName;
            return true;
        }

        /// <summary>
        /// The remote path is the terminal's SensorDir with its first five characters removed,
        /// followed by /supportSensorConfig.json. The same tcs passed in is returned.
        /// </summary>
        private Task<bool> SetSensorConfig(string configFilePath, TaskCompletionSource<bool> tcs)
        {
            ExternalDeviceService.Instance.GetSensorPath(result =>
            {
                if (result != null && result.IsSuccess && result.Data != null)
                {
                    NLogHelper.LogDebug("获取终端配置文件路径成功！");
                    // 上传文件
                    var remoteFilePath = result.Data.SensorDir.Substring(5) + "/supportSensorConfig.json";
                    UploadSensorConfig(configFilePath, remoteFilePath, tcs);
                }
                else
                {
                    NLogHelper.LogError("获取终端配置文件路径失败！");
                    tcs.SetResult(false);
                }
            });

            return tcs.Task;
        }

        /// <summary>
        /// After a successful upload, the terminal receives the remote path together with the MD5
        /// of the local file that was sent. Each branch completes tcs once.
        /// </summary>
        private void UploadSensorConfig(string configFilePath, string remoteFilePath, TaskCompletionSource<bool> tcs)
        {
            PlayControlService.Instance.SetFile(configFilePath, remoteFilePath, result =>
            {
                if (result != null && result.IsSuccess)
                {
                    NLogHelper.LogDebug("上传自定义传感器配置文件成功");
                    var sensorUpdateConfig = new SensorUpdateConfig()
                    {
                        FilePath = remoteFilePath,
                        Md5 = FileManager.GetMD5WithFilePath(configFilePath)
                    };

                    ExternalDeviceService.Instance.SetSensorUpdateConfig(sensorUpdateConfig, setResult =>
                    {
                        if (setResult == null || !setResult.IsSuccess)
                        {
                            NLogHelper.LogError("设置传感器配置文件路径到终端失败！");
                            tcs.SetResult(false);
                            return;
                        }
                        NLogHelper.LogDebug("设置传感器配置文件路径到终端成功！");
                        tcs.SetResult(true);
                    });
                }
                else
                {
                    NLogHelper.LogError("上传自定义传感器配置文件失败！");
                    tcs.SetResult(false);
                }
            });
        }

        /// <summary>
        /// 加载传感器配置
        /// </summary>
        /// <returns></returns>
        private async Task<bool> LoadSensorData()
        {

            return await GetSensorInfo();
        }


        /// <summary>
        /// 回读传感器配置
        /// </summary>
        /// <returns></returns>
        public Task<bool> GetSensorInfo()
        {
            // Success fills the model, disables Apply until an edit, marks the section loaded and
            // starts live updates. Failure marks the section Error and sets module status false.
            var tcs = new TaskCompletionSource<bool>();

            ExternalDeviceService.Instance.GetSensorInfo(result =>
            {
                if (result != null && result.IsSuccess && result.Data != null)
                {
                    NLogHelper.LogDebug($"回读（本板）传感器成功！");
                    BoardSensorModel.LoadSensorList(result.Data);
                    BoardSensorModel.CanSensorApply = false;
                    SensorLoadType = LoadType.Success;
                    tcs.SetResult(true);
                    SensorModuleStatus = true;
                    SubscribeBoardSensorData();
                }
                else
                {
                    NLogHelper.LogError($"回读（本板）传感器失败！");
                    SensorLoadType = LoadType.Error;
                    tcs.SetResult(false);
                    SensorModuleStatus = false;
                }
            });

            return tcs.Task;
        }

        /// <summary>
        /// 订阅传感器数据
        /// </summary>
        private void SubscribeBoardSensorData()
        {
            // Incoming lists update only PreviewUnit and PreviewValue, on sensors matched by both
            // VendorAliasName and FunctionId; unmatched sensors are ignored. Messages for another
            // serial are dropped before parsing.
            DeviceWebSocketService.Instance.Subscribe(MessageTopic.monitor_board_sensor_data, false, (topic, sn, data) =>
            {
                if (TreeDeviceItemModel?.Sn != sn)
                {
                    NLogHelper.LogDebug($"收到消息:Sensor message，TreeDeviceItemModel?.SN != sn");
                    return;
                }

                if (topic == MessageTopic.monitor_board_sensor_data.ToString())
                {
                    var json = Encoding.UTF8.GetString(data.ToArray());
                    NLogHelper.LogDebug($"收到消息:Sensor message={json}");
                    var readBack = iJsonConvert.DeserializeObject<WSMessage<SensorList>>(json);
                    var sensorList = readBack?.data;
                    if (sensorList is not null)
                    {
                        foreach (var newSenso in sensorList.Sensors)
                        {
                            var existingSensor = BoardSensorModel.SensorList.Sensors.FirstOrDefault(s => s.VendorAliasName == newSenso.VendorAliasName && s.FunctionId == newSenso.FunctionId);

                            if (existingSensor != null)
                            {
                                existingSensor.PreviewUnit = newSenso.PreviewUnit;
                                existingSensor.PreviewValue = newSenso.PreviewValue;
                            }
                        }
                    }
                    else
                    {
                        NLogHelper.LogError($"Sensor message == null");
                    }


                }
            });
        }
        #endregion

        #region 无线回传

        private bool _isRFExsit;
        private bool _isRFReading;
        private bool _isRfExpanded;
        private bool _isAutoChecked;
        private bool _isMainDevChecked;
        private bool _isFollowDevChecked;
        private bool _iSyncTimeChecked;
        private bool _iSyncBrightnessChecked;
        private bool _iSyncVoiceChecked;
        private bool _iSyncEvnChecked;
        private string? _groupId;
        private bool _isGroupIdError;
        private MemberValue? _selectedReceiveType;
        private bool _canRFApply;
        private string? _RFBtName;
        private bool _isRFApplyBtnLoadingShow;
        private RFManageInfo? _rfManageInfo;

        /// <summary>
        /// Raises the change notification only when the value actually changes.
        /// </summary>
        public bool IsRFExsit
        {
            get => _isRFExsit;
            set
            {
                if (_isRFExsit != value)
                {
                    _isRFExsit = value;
                    base.RaisePropertyChanged("IsRFExsit");
                }
            }
        }

        public bool IsRFReading
        {
            get => _isRFReading;
            set
            {
                _isRFReading = value;
                base.RaisePropertyChanged("IsRFReading");
            }
        }

        /// <summary>
        /// Each set also refreshes the connected or disconnected text. A changed value is recorded
        /// for language switches.
        /// </summary>
        public bool IsRfExpanded
        {
            get => _isRfExpanded;
            set
            {
                if (_isRfExpanded != value)
                {
                    _isRfExpandedRecord = value;
                }

                SetProperty(ref _isRfExpanded, value);
                RfExpandedString = value ? ResourceDictionaryManager.GetResource("External_RFConnect_Connected") : ResourceDictionaryManager.GetResource("External_RFConnect_DisConnected");
            }
        }

        public bool IsAutoChecked
        {
            get => _isAutoChecked;
            set => SetProperty(ref _isAutoChecked, value);
        }

        public bool IsMainDevChecked
        {
            get => _isMainDevChecked;
            set => SetProperty(ref _isMainDevChecked, value);
        }

        public bool IsFollowDevChecked
        {
            get => _isFollowDevChecked;
            set => SetProperty(ref _isFollowDevChecked, value);
        }

        private WSLoraState? _loraState;
        public WSLoraState? LoraState
        {
            get => _loraState;
            set
            {
                this._loraState = value;
                this.RaisePropertyChanged("LoraState");
            }
        }

        private string? _loraLastSyncTime;
        public string? LoraLastSyncTime
        {
            get => _loraLastSyncTime;
            set => SetProperty(ref _loraLastSyncTime, value);
        }

        public bool IsSyncTimeChecked
        {
            get => _iSyncTimeChecked;
            set => SetProperty(ref _iSyncTimeChecked, value);
        }

        public bool IsSyncBrightnessChecked
        {
            get => _iSyncBrightnessChecked;
            set => SetProperty(ref _iSyncBrightnessChecked, value);
        }

        public bool ISyncVoiceChecked
        {
            get => _iSyncVoiceChecked;
            set => SetProperty(ref _iSyncVoiceChecked, value);
        }

        public bool ISyncEvnChecked
        {
            get => _iSyncEvnChecked;
            set => SetProperty(ref _iSyncEvnChecked, value);
        }

        /// <summary>
        /// Values containing anything other than ASCII letters and digits are dropped silently, and
        /// the old value is kept. An empty string passes here and is rejected later in SetLoraInfo.
        /// Example: "ab_1" is ignored, while "ab1" is stored.
        /// </summary>
        public string? GroupId
        {
            get => _groupId;
            set
            {
                if (!RegexHelper.IsTryMatch(value, @"^[a-zA-Z0-9]*$"))
                {
                    return;
                }
                SetProperty(ref _groupId, value);
            }
        }

        public bool IsGroupIdError
        {
            get => _isGroupIdError;
            set => SetProperty(ref _isGroupIdError, value);
        }

        public ObservableCollection<MemberValue> ReceiveTypeList
        {
            get => _receiveTypeList;
            set => SetProperty(ref _receiveTypeList, value);
        }

        /// <summary>
        /// Every assignment enables Apply, including assignments made by code. LoadRFData therefore
        /// sets CanRFApply false after choosing the default. The reselection in GetLoraInfo leaves
        /// Apply enabled after a read-back.
        /// </summary>
        public MemberValue? SelectedReceiveType
        {
            get => _selectedReceiveType;
            set
            {
                if (value != null && _mValueRecord != value.Mvalue)
                {
                    _mValueRecord = value.Mvalue;
                }
                SetProperty(ref _selectedReceiveType, value);
                CanRFApply = true;
            }
        }

        public bool CanRFApply
        {
            get => _canRFApply;
            set => SetProperty(ref _canRFApply, value);
        }

        public string? RFBtName
        {
            get => _RFBtName;
            set => SetProperty(ref _RFBtName, value);
        }

        public bool IsRFApplyBtnLoadingShow
        {
            get => _isRFApplyBtnLoadingShow;
            set => SetProperty(ref _isRFApplyBtnLoadingShow, value);
        }

        public RFManageInfo? RFManageInfo
        {
            get => _rfManageInfo;
            set => SetProperty(ref _rfManageInfo, value);
        }

        /// <summary>
        /// 无线回传设置
        /// </summary>
        public ICommand RFApplyCommand
        {
            get
            {
                return new DelegateCommand<object>(OnRFApplyCommand, (arg) => { return true; });
            }
        }

        private void OnRFApplyCommand(object obj)
        {
            SetLoraInfo();
        }

        /// <summary>
        /// 无线回传查询
        /// </summary>
        public ICommand RFSearchCommand
        {
            get
            {
                return new DelegateCommand<object>(OnRFReadCommand, (arg) => { return true; });
            }
        }

        private void OnRFReadCommand(object obj)
        {
            LoadRFInfo();
        }

        public ICommand TypeRadioClick
        {
            get
            {
                return new DelegateCommand<object>(OnTypeRadioClick, (arg) => { return true; });
            }
        }

        /// <summary>
        /// Parameter "0" checks main and "1" checks follow; any other value clears both.
        /// </summary>
        private void OnTypeRadioClick(object obj)
        {
            if (obj == null) return;
            string? groupType = obj.ToString();
            IsMainDevChecked = groupType == "0" ? true : false;
            IsFollowDevChecked = groupType == "1" ? true : false;
        }

        /// <summary>
        /// 无线回传是否支持
        /// </summary>
        /// <returns></returns>
        private bool IsRFSupport()
        {
            // Support comes from RadioFrequencyManage.IsSupport, and is false without a device or
            // SFConfig.
            if (TreeDeviceItemModel is { SFConfig: { } })
            {
                return TreeDeviceItemModel.SFConfig.ConfigInfo.RadioFrequencyManage.IsSupport;
            }

            return false;
        }

        /// <summary>
        /// 加载无线回传状态
        /// </summary>
        private async Task<bool> LoadRFInfo()
        {
            IsRFExsit = IsRFSupport();
            if (!IsRFExsit)
            {
                return false;
            }
            return await LoadRFData();
        }

        private async Task<bool> LoadRFData()
        {
            // Starts each load from a fresh RFManageInfo and attaches handlers to it and to its
            // SynchroEnable. Removing each handler before adding it prevents a double registration
            // on the same object. The default receive type is chosen before CanRFApply is cleared,
            // because the selection setter enables Apply.
            RFBtName = ResourceDictionaryManager.GetResource("External_BtNameApply");
            RFManageInfo = new RFManageInfo();
            RFManageInfo.PropertyChanged -= RFManageInfo_PropertyChanged;
            RFManageInfo.PropertyChanged += RFManageInfo_PropertyChanged;
            RFManageInfo.SynchroEnable.PropertyChanged -= RFManageInfo_PropertyChanged;
            RFManageInfo.SynchroEnable.PropertyChanged += RFManageInfo_PropertyChanged;
            SelectedReceiveType = ReceiveTypeList.FirstOrDefault();
            RfLoadType = LoadType.Loading;
            CanRFApply = false;
            LoraState = null;
            return await GetRFDataSync();
        }
        /// <summary>
        /// 从协议回读本地RF信息
        /// </summary>
        /// <returns></returns>
        private async Task<bool> GetRFDataSync()
        {
            // The Lora support result is not used directly. It acts through IsRfExpanded and
            // IsAutoChecked, which decide whether the status subscription starts after the info
            // read.
            await GetIsLoraSupport();
            var loraSta = await GetLoraInfo();

            if (IsRfExpanded && IsAutoChecked)
            {
                SubscribeRFSyncTime();
            }

            return loraSta;
        }

        /// <summary>
        /// Any change on RFManageInfo or its SynchroEnable enables Apply. An Enable change is also
        /// mirrored to IsAutoChecked.
        /// </summary>
        private void RFManageInfo_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Enable")
            {
                IsAutoChecked = RFManageInfo.Enable;
            }
            CanRFApply = true;
        }

        /// <summary>
        /// 查询终端是否支持Lora
        /// </summary>
        /// <returns></returns>
        private Task<bool> GetIsLoraSupport()
        {
            // Without Lora, the expanded state and automatic mode are turned off; with Lora, only
            // IsRfExpanded changes. The task completes with the support flag.
            var tcs = new TaskCompletionSource<bool>();
            ExternalDeviceService.Instance.IsSupportLora(support =>
            {
                if (!support)
                {
                    NLogHelper.LogInfo("Lore NotExist");
                    IsRfExpanded = false;
                    IsAutoChecked = false;
                    tcs.SetResult(false);
                    return;
                }
                NLogHelper.LogInfo("Lore Exist");
                IsRfExpanded = true;
                tcs.SetResult(true);
                return;
            });

            return tcs.Task;
        }

        /// <summary>
        /// 从终端回读Lora信息
        /// </summary>
        private Task<bool> GetLoraInfo()
        {
            // Copies the read-back into the UI flags and, field by field, into the existing
            // RFManageInfo object rather than replacing it. This keeps the handlers attached in
            // LoadRFData connected.
            var tcs = new TaskCompletionSource<bool>();

            ExternalDeviceService.Instance.GetRFInfo(rfManageInfo =>
            {
                if (rfManageInfo != null)
                {
                    NLogHelper.LogInfo(LogModuleType.ControlModule, $" 回读RF onGetRFSuccess：{iJsonConvert.SerializeObject(rfManageInfo, 1)}");
                    IsRFReading = false;
                    IsAutoChecked = rfManageInfo.Enable;
                    IsMainDevChecked = rfManageInfo.Mode == RFModel.MASTER ? true : false;
                    IsFollowDevChecked = rfManageInfo.Mode == RFModel.SLAVE ? true : false;
                    // GroupId goes through the setter's filter and the change handler. The next
                    // lines also write the unfiltered value into RFManageInfo.
                    GroupId = rfManageInfo.GroupID;
                    RFManageInfo.Enable = rfManageInfo.Enable;
                    RFManageInfo.GroupID = rfManageInfo.GroupID;

                    RFManageInfo.SynchroEnable.TimeEnable = rfManageInfo.SynchroEnable.TimeEnable;
                    RFManageInfo.SynchroEnable.BrightnessEnable = rfManageInfo.SynchroEnable.BrightnessEnable;
                    RFManageInfo.SynchroEnable.VolumeEnable = rfManageInfo.SynchroEnable.VolumeEnable;
                    RFManageInfo.SynchroEnable.EnvironmentalMonitoring = rfManageInfo.SynchroEnable.EnvironmentalMonitoring;
                    // A zero from the device takes a default: RetryCount 0 becomes 2 and Interval
                    // 0 becomes 500. Nonzero values are kept.
                    RFManageInfo.RetryCount = rfManageInfo.RetryCount == 0 ? 2 : rfManageInfo.RetryCount;
                    RFManageInfo.Interval = rfManageInfo.Interval == 0 ? 500 : rfManageInfo.Interval;
                    // 0 单帧支持，1单帧不支持
                    SelectedReceiveType = rfManageInfo.Interval == 0 ? ReceiveTypeList[0] : ReceiveTypeList[1];
                    RfLoadType = LoadType.Success;
                    tcs.SetResult(true);
                }
                else
                {
                    // A null reply and the error callback both leave the section in Error, with
                    // the expanded state and automatic mode off.
                    RfLoadType = LoadType.Error;
                    IsRfExpanded = false;
                    IsAutoChecked = false;
                    tcs.SetResult(false);
                }
            }, error =>
            {
                NLogHelper.LogInfo(LogModuleType.ControlModule, $" 回读RF onGetRFError ");
                RfLoadType = LoadType.Error;
                IsRfExpanded = false;
                IsAutoChecked = false;
                tcs.SetResult(false);
            });

            return tcs.Task;
        }

        /// <summary>
        /// 将Lora UI 信息保存到协议
        /// </summary>
        /// <returns></returns>
        private Task<bool> SetLoraInfo()
        {
            // Checks run in order: a group id of 1 to 64 ASCII letters or digits (matched with a
            // one-second regex timeout), no apply already in progress, and automatic mode not
            // requested while Lora is missing. CanRFApply is cleared even when a check rejects.
            // Example: an empty GroupId sets IsGroupIdError and returns false without contacting
            // the device.
            CanRFApply = false;
            if (string.IsNullOrWhiteSpace(GroupId)
                || !Regex.Match(GroupId, @"^[a-zA-Z0-9]{1,64}$", RegexOptions.None, TimeSpan.FromSeconds(1)).Success)
            {
                IsGroupIdError = true;
                return Task.FromResult(false);
            }

            IsGroupIdError = false;

            if (IsRFApplyBtnLoadingShow)
            {
                return Task.FromResult(false);
            }

            if (!IsRfExpanded && IsAutoChecked)
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_ExternalDevice_LoraNotExist"), ResultType.Error);
                return Task.FromResult(false);
            }

            IsRFApplyBtnLoadingShow = true;

            // rfInfo is the same object the UI edits, so the Mode and zeroed values below are
            // written into the view's model as well.
            var rfInfo = RFManageInfo;

            rfInfo.Mode = IsMainDevChecked ? RFModel.MASTER : RFModel.SLAVE;
            // Single mode sends RetryCount and Interval as 0. On the next read-back those zeros
            // become 2 and 500 again, while single stays selected.
            if (SelectedReceiveType.Mvalue == 0)
            {
                rfInfo.RetryCount = 0;
                rfInfo.Interval = 0;
            }

            var tcs = new TaskCompletionSource<bool>();
            // Both callbacks restore the button state and the label. Only success restarts the
            // status subscription, and only when Lora exists and automatic mode is on.
            ExternalDeviceService.Instance.SetRFInfo(rfInfo, success =>
            {
                CanRFApply = false;
                IsRFApplyBtnLoadingShow = false;
                RFBtName = ResourceDictionaryManager.GetResource("External_BtNameApply");
                if (IsRfExpanded && IsAutoChecked)
                {
                    SubscribeRFSyncTime();
                }
                tcs.SetResult(true);
            }, error =>
            {
                CanRFApply = false;
                IsRFApplyBtnLoadingShow = false;
                RFBtName = ResourceDictionaryManager.GetResource("External_BtNameApply");
                tcs.SetResult(false);
            });

            return tcs.Task;
        }

        /// <summary>
        /// 订阅RF数据
        /// </summary>
        private void SubscribeRFSyncTime()
        {
            // Unsubscribes the topic under Websocket_Tag_ExternalDevice before subscribing again
            // under the same tag, so the call can repeat after each read-back and each apply.
            DeviceWebSocketService.Instance.UnSubscribe(MessageTopic.serial_device_lora_status, Websocket_Tag_ExternalDevice);
            DeviceWebSocketService.Instance.Subscribe(MessageTopic.serial_device_lora_status, true, (topic, sn, data) =>
            {
                if (TreeDeviceItemModel?.Sn != sn)
                {
                    NLogHelper.LogDebug($"收到消息:RF message，TreeDeviceItemModel?.SN != sn");
                    return;
                }

                if (topic == MessageTopic.serial_device_lora_status.ToString())
                {
                    // 不可重入，先取消旧任务
                    _cts?.Cancel(); _cts?.Dispose(); _cts = new CancellationTokenSource();
                    // Each status message cancels the previous 65-second timer and starts a new
                    // one. The token taken here belongs only to this message's timer.
                    var token = _cts.Token;                          // 取出令牌

                    var json = Encoding.UTF8.GetString(data.ToArray());
                    NLogHelper.LogDebug($"收到消息:RF message={json}");
                    var readBack = iJsonConvert.DeserializeObject<WSMessage<WSLoraState>>(json);
                    var loraState = readBack?.data;
                    if (loraState is not null)
                    {
                        var mode = loraState.Mode;
                        // DataTime is in milliseconds since the Unix epoch and is shown in local
                        // time. Mode 1 uses the send-time label; any other mode uses the
                        // receive-time label.
                        var dataTime = DateTimeOffset
                            .FromUnixTimeMilliseconds(loraState.DataTime)
                            .LocalDateTime;
                        if (mode == 1)
                        {
                            loraState.LastSyncTime = ResourceDictionaryManager.GetResource("External_SignalSendTime") + dataTime.ToString("yyyy-MM-dd HH:mm:ss");
                        }
                        else
                        {
                            loraState.LastSyncTime = ResourceDictionaryManager.GetResource("External_SignalRecvTime") + dataTime.ToString("yyyy-MM-dd HH:mm:ss");
                        }
                        loraState.SyncTimeColor = ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("SucessColor1");
                        loraState.SyncIcon = ResourceDictionaryManager.GetResourceObj<ImageSource>("TimeSyncOkDrawingImage");
                        LoraState = loraState;
                    }
                    else
                    {
                        NLogHelper.LogError($"RF message == null");
                    }

                    // If no newer message cancels the token within 65 seconds, the same loraState
                    // switches to the not-received text, color and icon on the UI thread. Example:
                    // messages at 0 s and 40 s lead to the not-received state at 105 s if nothing
                    // follows. With a null loraState the timer still runs but changes nothing.
                    _ = Task.Run(async () =>
                    {
                        await Task.Delay(TimeSpan.FromSeconds(65), token);   // 真正可中断
                        await Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            if (loraState != null)
                            {
                                loraState.LastSyncTime = ResourceDictionaryManager.GetResource("External_SignalNotReceived");
                                loraState.SyncTimeColor = ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("TextColor3");
                                loraState.SyncIcon = ResourceDictionaryManager.GetResourceObj<ImageSource>("TimeSyncErrDrawingImage");
                                LoraState = loraState;
                            }
                        });
                    }, token);
                }
            }, Websocket_Tag_ExternalDevice);
        }

        #endregion

        /// <summary>
        /// Closes the FTP connection if LoadConfigFiles created one.
        /// </summary>
        public override void OnUnLoad()
        {
            base.OnUnLoad();
            if (curlHelper != null)
            {
                curlHelper.CloseCurl();
            }
        }

        #region 自定义信源文本框

public bool IsTextBoxLoading
{
    get => _IsTextBoxLoading;
    set => SetProperty(ref _IsTextBoxLoading, value);
}

public string TextBoxErrorMsg
{
    get => _TextBoxErrorMsg;
    set => SetProperty(ref _TextBoxErrorMsg, value);
}

public bool IsTextBoxError
{
    get => _isTextBoxError;
    set => SetProperty(ref _isTextBoxError, value);
}

public bool IsTextBoxBtnRotating
{
    get => _isTextBoxBtnRotating;
    set => SetProperty(ref _isTextBoxBtnRotating, value);
}

public bool IsTextBoxBtnEnabled
{
    get => _isTextBoxBtnEnabled;
    set => SetProperty(ref _isTextBoxBtnEnabled, value);
}

/// <summary>
/// Set by LoadConfigFiles from the device capability, and read by InitSelectIndex for tab 3.
/// </summary>
public bool IsSuportTextBox
{
    get => _isSuportTextBox;
    set => SetProperty(ref _isSuportTextBox, value);
}

private List<ConfigFileItem> _configFilesList;
public List<ConfigFileItem> ConfigFilesList
{
    get => _configFilesList;
    set
    {
        // HasConfigFilesList follows the new list: true for one or more entries, false for null or
        // empty.
        SetProperty(ref _configFilesList, value);
        if (_configFilesList != null && _configFilesList.Count > 0)
        {
            HasConfigFilesList = true;
            return;
        }
        HasConfigFilesList = false;

    }
}

private bool _hasConfigFilesList;
public bool HasConfigFilesList
{
    get => _hasConfigFilesList;
    set => SetProperty(ref _hasConfigFilesList, value);
}

/// <summary>
/// Row model for one remote file name. Its SetProperty skips equal values and returns false without
/// raising the event.
/// </summary>
public class ConfigFileItem : INotifyPropertyChanged
{
    private string _fileName;
    /// <summary>
    /// 获取或设置 FileName
    /// </summary>
    public string FileName
    {
        get => _fileName;
        set => SetProperty(ref _fileName, value);
    }

    private bool _isEdit;


    public bool IsEdit
    {
        get => _isEdit;
        set => SetProperty(ref _isEdit, value);
    }

    private bool _isDelete;

    public bool IsDelete
    {
        get => _isDelete;
        set => SetProperty(ref _isDelete, value);
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected bool SetProperty<T>(ref T storage, T value, [System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
    {
        if (Equals(storage, value)) return false;
        storage = value;
        OnPropertyChanged(propertyName);
        return true;
    }

    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}

private ConfigFileItem _configFileSelected;

public ConfigFileItem ConfigFilesListSelected
{
    get => _configFileSelected;
    set => SetProperty(ref _configFileSelected, value);
}

public ICommand OperateND
{
    get
    {
        return new DelegateCommand<object>(OnOperateND, (arg) => { return true; });
    }
}

/// <summary>
/// The parameter is the file name; anything else is ignored.
/// </summary>
private void OnOperateND(object obj)
{
    if (obj is string filename)
    {
        download(filename);
    }
}

public ICommand OperateDelete
{
    get
    {
        return new DelegateCommand<object>(OnOperateDelete, (arg) => { return true; });
    }
}
/// <summary>
/// Deletion runs only from the confirm callback of the warning dialog.
/// </summary>
private void OnOperateDelete(object obj)
{
    if (obj is string filename)
    {
        ShowDialogWindow(DialogType.Warning, ResourceDictionaryManager.GetResource("ConfigFiles_Warning"), ResourceDictionaryManager.GetResource("Control_ProgramDeleteTips"),
        confirmCallback: () =>
        {
            delete(filename);
        },
        cancelCallback: () =>
        {
            NLogHelper.LogDebug("用户取消有线");
        });

    }
}

public ICommand LoadTextBox
{
    get { return new DelegateCommand<object>(OnLoadTextBox, (arg) => { return true; }); }
}

/// <summary>
/// Lists the terminal's config directory in the background and updates the load state from the
/// callback. When curlHelper is null, the list comes back null and the section shows Error. The
/// outer catch covers failures while scheduling the work.
/// </summary>
public void OnLoadTextBox(object obj)
{
    try
    {
        IsTextBoxLoading = true;
        ConfigFilesLoadType = LoadType.Loading;
        // Exceptions inside the background work are caught there and reported as a null list,
        // which the callback shows as a load error.
        TaskAsyncHelper.Run<List<String>>(() =>
        {
            try
            {
                // Backslashes are turned into forward slashes so the fixed directory forms a valid
                // FTP URL path after the host and port.
                var from = $"ftp://{IpAddress}:{FtpPort}/{romatePath}".Replace("\\", "/");
                return curlHelper?.GetFtpFileList(from);
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("OnLoadTextBox load 485 list error ", ex);
                return null;
            }
        }, list =>
        {
            if (list == null)
            {
                ConfigFilesLoadType = LoadType.Error;
                IsTextBoxLoading = false;
                return;
            }
            ConfigFilesList = list.Select(x => new ConfigFileItem { FileName = x }).ToList();
            ConfigFilesLoadType = LoadType.Success;
            IsTextBoxLoading = false;
        });
    }
    catch (Exception ex)
    {
        NLogHelper.LogError("OnLoadTextBox load 485 list error ", ex);
        ConfigFilesLoadType = LoadType.Error;
        IsTextBoxLoading = false;
    }
}
/// <summary>
/// The user picks a local folder, and the file keeps its remote name there. The transfer runs on
/// the calling thread, and progress goes only to the console.
/// </summary>
public void download(string obj)
{
    using var pathDialog = new System.Windows.Forms.FolderBrowserDialog();
    if (pathDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
    {
        var savePath = pathDialog.SelectedPath;
        var filePath = romatePath + obj;
        var from = $"ftp://{IpAddress}:{FtpPort}/{filePath}".Replace("\\", "/");
        bool downloadState = curlHelper.DownloadFtpFile(Path.Combine(savePath, obj), from, (progress, total) =>
        {
            Console.WriteLine(progress + " / " + total);
        });
        if (downloadState)
        {
            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RightItemLogLoadSuccess"), ResultType.Success);
        }
        else
        {
            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RightItemLogLoadFail"), ResultType.Error);
        }
    }
}

/// <summary>
/// Success is judged by listing the directory again: if the name is still present, the delete
/// counts as failed. On success, OnLoadTextBox lists once more to refresh the load states.
/// </summary>
public void delete(string obj)
{
    string to = $"ftp://{IpAddress}:{FtpPort}/{romatePath}".Replace("\\", "/");
    curlHelper.DeleteFtpFile(to, obj);
    ConfigFilesList = curlHelper.GetFtpFileList(to).Select(x => new ConfigFileItem { FileName = x }).ToList();
    if (ConfigFilesList.Any(x => x.FileName == obj))
    {
        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("ConfigFiles_DeleteFail"), ResultType.Error);
        return;
    }
    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("ConfigFiles_DeleteSuccess"), ResultType.Success);
    OnLoadTextBox(null);
}
public ICommand ApplyTextBox
{
    get { return new DelegateCommand<object>(OnApplyTextBox, (arg) => { return true; }); }
}
/// <summary>
/// Uploads each chosen .cfg file into the terminal's config directory under its own name. The
/// operation counts as a success when at least one upload succeeded. Example: three files with one
/// success show the success message and reload the list.
/// </summary>
public void OnApplyTextBox(object obj)
{
    var dlg = new Microsoft.Win32.OpenFileDialog
    {
        Filter = "PFX Files (*.cfg)|*.cfg",
        Multiselect = true
    };

    bool? result = dlg.ShowDialog();

    if (result == true)
    {
        string[] filePaths = dlg.FileNames;
        Dictionary<string, string> fileDictionary = new Dictionary<string, string>();
        foreach (var filePath in filePaths)
        {
            // 获取要保存文件的路径和名称
            var remotePath = romatePath + Path.GetFileName(filePath);
            //上传时必须ftp服务器中存在目录，目录要提前创建
            string to = $"ftp://{IpAddress}:{FtpPort}/{remotePath}".Replace("\\", "/");
            fileDictionary.Add(filePath, to);
        }
        Dictionary<string, bool> uploadSucesStatus = curlHelper.UploadMultipleFilesToFtp(fileDictionary);

        if (uploadSucesStatus != null && uploadSucesStatus.Count > 0)
        {
            if (uploadSucesStatus.Values.Any(x => x))
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("ConfigFiles_LoadSuccess"), ResultType.Success);
                OnLoadTextBox(null);
                return;
            }
        }
        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("ConfigFiles_LoadFail"), ResultType.Error);
    }
}

/// <summary>
/// Empty content or tip falls back to the warning and delete texts. Nothing is shown if the
/// window's DataContext is not a DialogBoxViewModel.
/// </summary>
private void ShowDialogWindow(DialogType dialogType, string content = "", string? contentTip = "", Action? confirmCallback = null, Action? cancelCallback = null)
{
    var dialogBox = new DialogWindow(true);
    if (dialogBox.DataContext is DialogBoxViewModel dialogBoxViewModel)
    {
        dialogBoxViewModel.SetDialogType(dialogType);
        if (string.IsNullOrEmpty(content))
        {
            content = ResourceDictionaryManager.GetResource("ConfigFiles_Warning");
        }
        if (string.IsNullOrEmpty(contentTip))
        {
            contentTip = ResourceDictionaryManager.GetResource("Control_ProgramDeleteTips");
        }
        dialogBoxViewModel.Content = content;
        dialogBoxViewModel.ContentTip = contentTip;
        dialogBoxViewModel.TipsVisibility = Visibility.Visible;
        dialogBoxViewModel.CancelCallback = cancelCallback;
        dialogBoxViewModel.ConfirmCallback = confirmCallback;
        dialogBox.ShowDialog();
    }
}

#endregion

public override string GetTitle()
{
    return ResourceDictionaryManager.GetResource("Control_Peripherals");
}

public override async Task<bool> OnReadBack()
{
    // Config files are reloaded first, and their outcome does not enter the returned result.
    LoadConfigFiles();
    bool mfState = await LoadMFNInfo();
    bool sensorState = await LoadSensorInfo();
    bool loraState = await LoadRFInfo();
    // Read-back counts as success only if every supported section returns true; an unsupported
    // section returns false, so it is not counted.
    return (mfState || !IsMFNExsit) && (sensorState || !IsSensorExsit) && (loraState || !IsRFExsit);
}

/// <summary>
/// Writes only the section of the selected tab. The config-files tab, an unknown tag or no
/// selection return true without sending anything.
/// </summary>
public override async Task<bool> OnApply()
{
    switch (selectedName)
    {
        case MultiFunctionCard:
            return await SetMFNDataSync();
        case Sensor:
            return await SetSensorDataSync();
        case RF:
            return await SetLoraInfo();
        case ConfigFiles:
            return true;
        default:
            return true;
    }
}

/// <summary>
/// With two or more parameters, a DisplayTab value of 2 opens the RF tab and arms the one-time skip
/// in SelectedTabIndex. DisplayTab is read with the indexer, so such a dictionary has to contain
/// that key.
/// </summary>
public override bool OnAttached(TreeItemModel treeItemModel, Dictionary<string, object>? parameter)
{
    base.OnAttached(treeItemModel, parameter);

    if (parameter != null && parameter.Count >= 2 && Convert.ToInt32(parameter["DisplayTab"]) == 2)
    {
        SelectedTabIndex = 2;
        _isTimeSyncSkip = true;
    }
    return true;
}

/// <summary>
/// 加载终端配置文件
/// </summary>
private void LoadConfigFiles()
{
    // Support comes from the device's Traffic.Monitoring_Control flag. Without an FTP password the
    // method stops before creating a client, leaving curlHelper as it was. A new FtpManager is
    // created on each call, and the list loads only if both initialization and connection succeed.
    IsSuportTextBox = IsConfigFilesSupport();
    if (!IsSuportTextBox)
    {
        return;
    }
    this.ftpPassword = TreeDeviceItemModel?.GetFtpPassword();
    if (string.IsNullOrWhiteSpace(ftpPassword))
    {
        NLogHelper.LogInfo($"{TreeDeviceItemModel.Sn}未设置ftp密码");
        return;
    }
    IpAddress = TreeDeviceItemModel.IpAddress;
    FtpPort = TreeDeviceItemModel.FtpPort;
    curlHelper = new FtpManager(IpAddress, FtpPort, "admin", ftpPassword);
    if (curlHelper != null && curlHelper.InitCurl() && curlHelper.ConnectCurl(20, 6000))
    {
        NLogHelper.LogDebug($"初始化FTP {TreeDeviceItemModel.Sn} {IpAddress} {FtpPort}成功");
        OnLoadTextBox(null);
    }
}
/// <summary>
/// Connection details copied from the device by LoadConfigFiles. The list, download, delete and
/// upload operations reuse them.
/// </summary>
private string ftpPassword;
private string IpAddress;
private int FtpPort;


private FtpManager? curlHelper;
//终端上传文件目录
const string romatePath = @"sdcard/nova/viplex_terminal/config/";


/// <summary>
/// Returns false without a device or SFConfig; otherwise returns the traffic monitoring-control
/// capability.
/// </summary>
private bool IsConfigFilesSupport()
{
    if (TreeDeviceItemModel is { SFConfig: { } })
    {
        var config = TreeDeviceItemModel.SFConfig.ConfigInfo;

        return config.Traffic.Monitoring_Control;
    }

    return false;
}

#region 私有字段

private bool _IsTextBoxLoading;
private bool _isTextBoxError;
private bool _isTextBoxBtnRotating;
private bool _isTextBoxBtnEnabled;
private bool _isSuportTextBox;
#endregion

#region 传感器/多功能卡连接状态变化通知
/// <summary>
/// Outcome of GetFunPowerInfo: None when the reply holds zero cards, Success when cards were built,
/// Error for a failed or empty reply. GetMFNDataSync shows None as loaded and Error as failed.
/// </summary>
public enum MfnState
{
    None = 0,
    Success = 1,
    Error = 2
}

#endregion
    }
}
