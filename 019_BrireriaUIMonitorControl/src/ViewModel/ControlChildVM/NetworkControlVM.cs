/*
 * Backs the device network settings page: it reads wired, Wi-Fi, 4G, access point, network
 * detection and GPS data from the selected device, tracks unsaved edits, and writes them back tab
 * by tab. Selecting a device in the tree clears the connection flags, points NetWorkService and
 * DeviceWebSocketService at that device, loads each section and subscribes to device_net push
 * messages that set the live connection flags. A background loop polls the nearby Wi-Fi list until
 * the page unloads or a non-device item is selected, and a generation counter keeps a single loop
 * running. OnPropertyChanged compares edited values with the last read-back copies to enable the
 * wired and AP Apply buttons, and the loading flags turn that check off while data is being bound.
 */
using NPOI.Util;
using Brireria.Bll.Device;
using Microsoft.Practices.Composite.Presentation.Commands;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using Brireria.Base.Log;
using Brireria.Base.Network.Tcp;
using Brireria.Base.Network.WebSocket;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device.Monitor;
using Brireria.Bll.Model.Device;
using brireria.Core.Device.Control.NetWork;
using Brireria.Core.Device.WebSocketChannel;
using Brireria.Core.Device.WebSocketChannel.Model;
using Brireria.Core.Device.WebSocketChannel.Model.Network;
using Brireria.UI.MonitorControl.ViewModel.Home;
using Brireria.UI.MonitorControl.ViewModel.Home.SettingItem;
using Brireria.UI.MonitorControl.ViewModel.UserControlViewMode;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Config;

namespace Brireria.UI.MonitorControl.ViewModel.ControlChildVM
{
    public partial class NetworkControlVM : AbsSettingControlViewModel
    {
        #region override

        /// <summary>
        /// Index of the visible tab. OnApply and LoadSingleData switch on it: 0 runs the wired
        /// loaders, 1 Wi-Fi, 2 the 4G view model and 3 the access point.
        /// </summary>
        private int _selectIndex;

        public int SelectTabIndex
        {
            get { return _selectIndex; }
            set
            {
                _selectIndex = value;
                RaisePropertyChanged("SelectTabIndex");
            }
        }

        private bool _isWireConnectedNoWeb;

        /// <summary>
        /// Set from device_net pushes; true only when the reported NetworkType is 0.
        /// </summary>
        public bool IsWireConnectedNoWeb
        {
            get { return _isWireConnectedNoWeb; }
            set
            {
                _isWireConnectedNoWeb = value;
                RaisePropertyChanged("IsWireConnectedNoWeb");
            }
        }

        private bool _isWireConnected;

        public bool IsWireConnected
        {
            get { return _isWireConnected; }
            // Any assignment, even false, also sets IsSupportWireConnected to true.
            set
            {
                _isWireConnected = value;
                IsSupportWireConnected = true;
                RaisePropertyChanged("IsWireConnected");
            }
        }

        private bool _isSupportWireConnected;
        public bool IsSupportWireConnected
        {
            get { return _isSupportWireConnected; }
            set
            {
                _isSupportWireConnected = value;
                RaisePropertyChanged("IsSupportWireConnected");
            }
        }

        private bool _isWifiConnected;

        public bool IsWifiConnected
        {
            get { return _isWifiConnected; }
            // As with the wired flag, support is marked true before the value is stored, whatever
            // the value is.
            set
            {
                IsSupportWifiConnected = true;
                _isWifiConnected = value;
                RaisePropertyChanged("IsWifiConnected");
            }
        }

        private bool _isSupportWifiConnected;
        public bool IsSupportWifiConnected
        {
            get { return _isSupportWifiConnected; }
            set
            {
                _isSupportWifiConnected = value;
                RaisePropertyChanged("IsSupportWifiConnected");
            }
        }



        private bool _is4GConnected;

        public bool Is4GConnected
        {
            get { return _is4GConnected; }
            set
            {
                _is4GConnected = value;
                RaisePropertyChanged("Is4GConnected");
            }
        }
        /// <summary>
        /// Serves the 4G tab. OnApply and LoadSingleData execute its commands directly, so it must
        /// be assigned before tab 2 is applied or read back.
        /// </summary>
        public FourGViewModel FourGVM { get; set; }
        public bool IsNetworkPageVisible = false;

        private TreeItemModel _deviceModel;

        /// <summary>
        /// Shared between the UI thread and the polling loop. OnTimeGetWifiList sets it and will
        /// not start a second loop while it is true. Clearing it from OnUnLoad or
        /// OnTreeItemModelChanged makes the loop exit at its next check.
        /// </summary>
        public bool IsTimerrunning = false;
        /// <summary>
        /// Incremented each time a polling loop starts. A loop keeps running only while its
        /// captured number still matches, and volatile lets the background thread see updates made
        /// on other threads.
        /// </summary>
        private volatile int _timerGeneration;
    
        public override string GetTitle()
        {
            return ResourceDictionaryManager.GetResource("Control_Network");
        }

        /// <summary>
        /// Applies only the visible tab's edits, then network detection. Tab 0 writes the wired
        /// settings and tab 3 the AP settings, each only while its Apply button is enabled. Tab 2
        /// always runs the 4G apply command, and tab 1 writes nothing here. The returned task is
        /// always already completed with false.
        /// </summary>
        public override Task<bool> OnApply()
        {
            switch (SelectTabIndex)
            {
                case 0:
                    if (IsOnLineBtnEnabled)
                    {
                        OnDHCPSet(null);
                    }
                    break;
                case 2:
                    FourGVM.ApplyDeviceKeyCommand.Execute(null);
                    break;
                case 3:
                    if (IsAPBtnEnabled)
                    {
                        OnApply(null);
                    }
                    break;
            }
            if (IsDetectionBtnEnabled)
            {
                OnApplyND(null);
            }
            return Task.FromResult(false);
        }

        /// <summary>
        /// Reloads only the visible tab plus the detection list. Like OnApply, it returns a
        /// completed false task.
        /// </summary>
        public override Task<bool> OnReadBack()
        {
            LoadSingleData();
            return Task.FromResult(false);
        }
        public void LoadSingleData()
        {
            switch (SelectTabIndex)
            {
                case 0:
                    LoadOnLineInfo();
                    break;
                case 1:
                    OnLoadWIFI();
                    break;
                case 2:
                    FourGVM.LoadedCommand.Execute(null);
                    break;
                case 3:
                    onLoadAPInfo();
                    break;
            }
            // Detection info is reloaded for any tab index, including indexes outside 0 to 3.
            LoadNetworkDetectInfo();
        }

        #endregion
        /// <summary>
        /// Builds the option lists and an empty GPS model. No device data is read until a device is
        /// selected.
        /// </summary>
        public NetworkControlVM()
        {
            NLogHelper.LogDebug("网络控制VM构造");
            DHCPList = new ObservableCollection<MemberValue>(GetDHCPList());
            ChannelList = new ObservableCollection<MemberValue>(GetChannelList());
            ApPowerModeList = new ObservableCollection<MemberValue>(GetApPowerModeType());
            WSGpsModel = new WSGpsInfo();

            // Removing each handler before adding it keeps this instance from being registered
            // twice on the static config events, which would otherwise run each reload twice per
            // change.
            CommonAppConfig.AppLanguageChanged -= LanguageChanged;
            CommonAppConfig.AppLanguageChanged += LanguageChanged;

            CommonAppConfig.AppThemeTypeChanged -= ThemeTypeChanged;
            CommonAppConfig.AppThemeTypeChanged += ThemeTypeChanged;
        }

        /// <summary>
        /// A theme change only re-reads the wired settings from the device.
        /// </summary>
        private void ThemeTypeChanged(object sender, AppThemeType e)
        {
            LoadOnLineInfo();
        }

        /// <summary>
        /// Rebuilds the option lists so their display text follows the new language. The selections
        /// are then matched by their stored numeric values, because the old MemberValue objects are
        /// not in the new lists. When no item matches, index 0 is selected, for example DHCPList[0]
        /// for a DHCP value missing from the rebuilt list.
        /// </summary>
        private void LanguageChanged(object sender, LanguageType e)
        {
            //reload datasource
            DHCPList = new ObservableCollection<MemberValue>(GetDHCPList());
            ChannelList = new ObservableCollection<MemberValue>(GetChannelList());
            DHCPSelect = DHCPList.FirstOrDefault(x => x.Mvalue == _DHCPSelectRecordMValue) ?? DHCPList[0];
            Channel = ChannelList.FirstOrDefault(x => x.Mvalue == _channelMValueRecord) ?? ChannelList[0];
            // The detection row with Type 2 shows a localized label as its address, so that label
            // is rewritten here. When no such row exists, nothing changes.
            var DDNSInfo = NetworkDetectInfoList.FirstOrDefault(x => x.Type == 2);
            if (DDNSInfo != null)
            {
                DDNSInfo.Address = ResourceDictionaryManager.GetResource("CloudPlatform");
            }
            // 4G data is read again from the device rather than relabelled in place.
            OnLoadFourG();
        }

        /// <summary>
        /// Sends every section's read in this order. LoadOnLineInfo returns before its result
        /// arrives through a callback, and OnTimeGetWifiList does nothing while a loop is already
        /// running.
        /// </summary>
        public void LoadData()
        {
            NLogHelper.LogDebug("网络控制初始化加载数据");
            LoadOnLineInfo();//读取有线网络信息
            OnLoadFourG();//读取4G
            onLoadAPInfo();//读取AP信息
            OnLoadWIFI();//读取WIFI信息
            OnTimeGetWifiList();//读取附近WIFI信息
            LoadNetworkDetectInfo();//网络监测信息
            LoadGPSInfo();//GPS相关
        }
        public TreeItemModel DeviceModel
        {
            get { return _deviceModel; }
            set { SetProperty(ref _deviceModel, value); }
        }

        public override void OnTreeItemModelChanged(TreeItemModel model)
        {
            base.OnTreeItemModelChanged(model);

            //先设置为false 防止时序问题 异常显示网络连接状态
            IsWifiConnected = false;
            // Through their setters, these two assignments also set IsSupportWifiConnected and
            // IsSupportWireConnected to true.
            IsWireConnected = false;
            NLogHelper.LogDebug("选中变更了，网络控制，当前选中是:" + model?.Name);
            // Only device items are loaded. Group items fall through to the else branch.
            var dm = model as TreeDeviceItemModel;
            if (dm != null)
            {
                DeviceModel = dm;
                NetWorkService.Instance.SetDeviceModel(dm.DeviceModel);
                //base思想, 由于耦合程度太高无法拆分, 如果先订阅后调用load, 会导致1.请求异步问题, 2.消息先到，load没到
                LoadData();//读取连接信息
                NetWorkService.Instance.SetDeviceModel(dm.DeviceModel);
                DeviceWebSocketService.Instance.SetDeviceModel(_deviceModel);

                // Subscribing after the loads lets later device_net pushes overwrite the
                // connection flags. This runs on every device selection.
                Subcribe();
            }
            else
            {
                NLogHelper.LogDebug("选中分组，网络控制，不处理:" + model?.Name);
                // A group selection clears the device and stops the Wi-Fi polling loop at its next
                // check.
                DeviceModel = null;
                IsTimerrunning = false;
            }
        }

        public void Subcribe()
        {
            // The callback decodes the payload as UTF-8 JSON into WSMessage<WSNetworkState>. It
            // drops messages whose topic string differs or whose data is null.
            DeviceWebSocketService.Instance.Subscribe(MessageTopic.device_net, true, ((topic, sn, data) =>
            {
                if (topic == MessageTopic.device_net.ToString())
                {
                    var model = iJsonConvert.DeserializeObject<WSMessage<WSNetworkState>>(Encoding.UTF8.GetString(data.Span));
                    NLogHelper.LogDebug($"收到消息:{model}");
                    var item = model?.data;
                    if (item != null)
                    {
                        NLogHelper.LogDebug("收到消息device_net:" + iJsonConvert.SerializeObject(item, Newtonsoft.Json.Formatting.Indented));
                        // Each flag is compared with NetworkType, so at most one is true. 0 sets
                        // IsWireConnectedNoWeb, 1 sets IsWireConnected and 3 sets Is4GConnected; 2
                        // or any other value clears all three. IsWifiConnected is not touched
                        // here.
                        IsWireConnectedNoWeb = item.NetworkType == 0;
                        IsWireConnected = item.NetworkType == 1;
                        Is4GConnected = item.NetworkType == 3;
                    }
                }
            }), nameof(NetworkSettingItemViewModel));
        }
        public override void OnUnLoad()
        {
            base.OnUnLoad();
            NLogHelper.LogDebug("网络控制VM，卸载");
            // The polling loop sees this at its next check, after its current request and wait
            // finish.
            IsTimerrunning = false;
        }

        /// <summary>
        /// Starts the nearby Wi-Fi polling loop on a background task unless one is already marked
        /// running. Each pass calls the blocking GetWifiListSync, hands a successful list to
        /// UpdateWiFiList, and then sleeps for the rest of the cycle.
        /// </summary>
        private void OnTimeGetWifiList()
        {
            if (IsTimerrunning)
            {
                return;
            }
            IsTimerrunning = true;
            // The loop captures this number. If IsTimerrunning is cleared and set again before an
            // old loop wakes, the old loop sees a newer generation and exits, so only the newest
            // loop keeps polling.
            var generation = ++_timerGeneration;
            TaskAsyncHelper.Run<bool>(() =>
            {
                // The loop runs on a background task until OnUnLoad, or selecting a non-device
                // item, clears IsTimerrunning, or a newer loop is started.
                while (IsTimerrunning && generation == _timerGeneration)
                {
                    var now = DateTime.Now;
                    ResultData<WifiDescriptionList> result = NetWorkService.Instance.GetWifiListSync();
                    if (result != null && result.IsSuccess)
                    {
                        // On success, the list inside result.Data is used without a further null
                        // check.
                        UpdateWiFiList(result.Data.WifiList);
                        NLogHelper.LogDebug("获取WIFI列表接口返回【成功】:数量" + result.Data.WifiList.Count);
                    }
                    else
                    {
                        NLogHelper.LogDebug("获取WIFI列表接口返回【失败】" + result?.ToString());
                    }
                    try
                    {
                        // Elapsed seconds since the pass began, so the loop waits only for the
                        // rest of the cycle. If _timersyscle were 5 and the request took 1.2
                        // seconds, it would wait Math.Round(3.8 * 1000) = 3800 ms. A request
                        // longer than the cycle starts the next pass at once.
                        var ticks = DateTime.Now.Subtract(now).TotalSeconds;
                        if (ticks < _timersyscle)
                        {
                            Task.Delay((int)Math.Round((_timersyscle - ticks) * 1000)).Wait();
                        }
                    }
                    catch (Exception)
                    {
                        // If the computed wait throws, the loop falls back to waiting a full
                        // cycle.
                        Task.Delay(_timersyscle * 1000).Wait();
                    }
                }
                return true;
            });
        }

        #region 属性

        bool _isParamEnabled;

        public bool IsParamEnabled
        {
            get { return _isParamEnabled; }
            set
            {
                SetProperty(ref _isParamEnabled, value);
            }
        }

        private string _ip;

        public string Ip
        {
            get { return _ip; }
            set { SetProperty(ref _ip, value); }
        }

        private string _subnetMask;

        public string SubnetMask
        {
            get { return _subnetMask; }
            set { SetProperty(ref _subnetMask, value); }
        }

        private string _gateway;

        public string Gateway
        {
            get { return _gateway; }
            set { SetProperty(ref _gateway, value); }
        }


        private string _dns;

        public string Dns
        {
            get { return _dns; }
            set { SetProperty(ref _dns, value); }
        }

        private bool _isIPEnabled;

        public bool IsIPEnabled
        {
            get { return _isIPEnabled; }
            set { SetProperty(ref _isIPEnabled, value); }
        }
        /// <summary>
        /// Holds the IP address from the last successful wired read.
        /// </summary>
        string lastIP = "";



        private string _dnsT;

        public string DnsT
        {
            get { return _dnsT; }
            set { SetProperty(ref _dnsT, value); }
        }
        private bool _isSupportMultiDns = false;

        public bool IsSupportMultiDns
        {
            get { return _isSupportMultiDns; }
            set
            {
                SetProperty(ref _isSupportMultiDns, value);
            }
        }
        /// <summary>
        /// Starts true, and OnApply writes the wired settings only while it is true.
        /// OnPropertyChanged recalculates it after edits, and every wired read sets it back to
        /// false.
        /// </summary>
        private bool _isOnLineBtnEnabled = true;

        public bool IsOnLineBtnEnabled
        {
            get { return _isOnLineBtnEnabled; }
            set
            {
                SetProperty(ref _isOnLineBtnEnabled, value);
            }
        }

        private bool _isOnLineBtnRotating;

        public bool IsOnLineBtnRotating
        {
            get { return _isOnLineBtnRotating; }
            set { SetProperty(ref _isOnLineBtnRotating, value); }
        }
        private bool _isOnLineLoading;

        public bool IsOnLineLoading
        {
            get { return _isOnLineLoading; }
            set { SetProperty(ref _isOnLineLoading, value); }
        }
        private bool _isOnLineError;

        public bool IsOnLineError
        {
            get { return _isOnLineError; }
            set { SetProperty(ref _isOnLineError, value); }
        }
        private string _OnLineErrorMsg;

        public string OnLineErrorMsg
        {
            get { return _OnLineErrorMsg; }
            set { SetProperty(ref _OnLineErrorMsg, value); }
        }

        private ObservableCollection<MemberValue> _DHCPList;

        public ObservableCollection<MemberValue> DHCPList
        {
            get { return _DHCPList; }
            set { SetProperty(ref _DHCPList, value); }
        }
        /// <summary>
        /// Numeric value of the current DHCP option. LanguageChanged uses it to select the same
        /// option in the rebuilt list; it starts at 0.
        /// </summary>
        int _DHCPSelectRecordMValue = 0;
        private MemberValue _DHCPSelect;

        public MemberValue DHCPSelect
        {
            get
            {
                return _DHCPSelect;
            }
            set
            {
                // A null selection leaves the recorded value as it was.
                if (value != null && _DHCPSelectRecordMValue != value.Mvalue)
                {
                    _DHCPSelectRecordMValue = value.Mvalue;
                }
                SetProperty(ref _DHCPSelect, value);
            }
        }

        private EthernetConfiguration _ethernetConfig;

        public EthernetConfiguration EthernetConfig
        {
            get { return _ethernetConfig; }
            set { SetProperty(ref _ethernetConfig, value); }
        }
        private EthernetConfiguration _ethernetConfigBack;

        /// <summary>
        /// Holds the last configuration read from the device. OnPropertyChanged compares the edited
        /// wired fields with it, and while it is null wired Apply stays disabled.
        /// </summary>
        public EthernetConfiguration EthernetConfigBack
        {
            get { return _ethernetConfigBack; }
            set { SetProperty(ref _ethernetConfigBack, value); }
        }
        #endregion
        private WifiApDescription _apInfo;
        private string _suffix;//发送指令后缀

        private bool _pwdVisable;

        private string _name;
        /// <summary>
        /// Each AP setting is paired with a Back copy. OnPropertyChanged enables AP Apply when any
        /// current AP property differs from its Back property.
        /// </summary>
        private string _nameBack;
        private string _passWord;
        private string _passWordBack;

        private bool _isAPOpen = true;
        private bool _isAPOpenBack = true;

        private bool _isApWallOpen;
        private bool _isApWallOpenBack;

        private ObservableCollection<MemberValue> _channelList;

        private MemberValue _channel;
        /// <summary>
        /// Starts at -1. LanguageChanged falls back to the first channel when no item in the
        /// rebuilt list carries the recorded value.
        /// </summary>
        int _channelMValueRecord = -1;

        private MemberValue _channelBack;

        private bool _isChannelDisplay;

        private bool _IsApPowerDisplay;

        private ObservableCollection<MemberValue> _apPowerModeList;

        private MemberValue _apPowerMode;

        private MemberValue _apPowerModeBack;

        private bool _isAPBtnEnabled = true;
        private bool _isAPBtnRotating;

        private bool _isAPLoading;
        private bool _isAPError;

        private string _APErrorMsg;

        #region 属性

        /// <summary>
        /// 记录点击了几次
        /// </summary>
        private int _loadingCount = 0;

        public bool _isSettingPassword = false;
        #endregion


        #region 4G属性与命令
        private bool _isShow4G;
        private bool _isGPSExsit;
        private bool _isGPSReading;
        private WSGpsInfo _wsGpsModel;

        #endregion
        #region 属性
        private bool _isWifiOpen;
        #endregion

        private Visibility _isVisible;

        private PostChannel _terminalPostChannel;

        private Visibility _connectVisibleValue;
        private Visibility _disConnectVisibleValue;
        private Visibility _forgetPWVisibleValue;

        private ObservableCollection<WifiConfigInfo> _wifiListConnect;
        private ObservableCollection<WifiConfigInfo> _wifiList;
        private WifiConfigInfo _wifiConfigInfo = new WifiConfigInfo();
        private string _wifiFilter;
        private bool _iswifilistempty;
        private bool _iswifilistConnectempty = true;
        private bool _isWIFIBtnEnabled = true;
        private bool _isWIFIBtnRotating;
        private bool _isWIFILoading;
        private bool _isWIFIError;
        private string _WIFIErrorMsg;

        private string selectedWifi;

        private NetworkDetectInfo _selectedNDInfo;
        /// <summary>
        /// Both detection lists start empty rather than null.
        /// </summary>
        private ObservableCollection<NetworkDetectInfo> _networkDetectInfoList = new ObservableCollection<NetworkDetectInfo>();
        private ObservableCollection<NetworkDetectInfo> _networkDetectInfoListBack = new ObservableCollection<NetworkDetectInfo>();
        private int _newRowIndex;
        private bool _isNDAddEnable = true;
        /// <summary>
        /// Starts false, so OnApply skips detection until this flag is enabled.
        /// </summary>
        private bool _isDetectionBtnEnabled;

        private bool _isDetectionBtnRotating;

        private bool _isDetectionLoading;
        private bool _isDetectionError;
        private string _DetectionErrorMsg;



        /// <summary>
        /// Tracks unsaved edits after the base notification runs. A change to a wired field enables
        /// wired Apply only when some value differs from EthernetConfigBack. A change to an AP
        /// field does the same against the Back properties. Each check is skipped while its loading
        /// flag is true, so data bound from a read-back does not count as an edit.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (!IsOnLineLoading)
            {
                switch (e.PropertyName)
                {
                    case nameof(DHCPSelect):
                    case nameof(Ip):
                    case nameof(SubnetMask):
                    case nameof(Gateway):
                    case nameof(Dns):
                    case nameof(DnsT):
                        // Before any successful wired read there is nothing to compare against, so
                        // Apply stays disabled.
                        if (EthernetConfigBack != null)
                        {
                            // Dns is compared with the first stored DNS entry and DnsT with the
                            // last, and a missing entry counts as empty; with one stored entry
                            // both fields compare against that same entry. IsIPEnabled is
                            // compared, but only a DHCPSelect change starts the check. If Ip is
                            // edited away from the read-back value and then typed back, with
                            // nothing else differing, Apply is enabled and then disabled again.
                            if (IsIPEnabled != EthernetConfigBack.DHCPEnabled ||
                                Ip != EthernetConfigBack.IpAddress ||
                                SubnetMask != EthernetConfigBack.SubnetMask ||
                                Gateway != EthernetConfigBack.DefaultGateway ||
                                Dns != (EthernetConfigBack.Dns.FirstOrDefault() ?? "") ||
                                DnsT != (EthernetConfigBack.Dns.LastOrDefault() ?? ""))
                            {
                                IsOnLineBtnEnabled = true;
                            }
                            else
                            {
                                IsOnLineBtnEnabled = false;
                            }
                        }
                        else
                        {
                            IsOnLineBtnEnabled = false;
                        }

                        break;
                }
            }
            if (!IsAPLoading)
            {
                switch (e.PropertyName)
                {
                    case nameof(Name):
                    case nameof(PassWord):
                    case nameof(IsApWallOpen):
                    case nameof(IsAPOpen):
                    case nameof(Channel):
                    case nameof(ApPowerMode):
                        if (Name != NameBack ||
                            (PassWord != PassWordBack) ||
                            (IsApWallOpen != IsApWallOpenBack) ||
                            (IsAPOpen != IsAPOpenBack) ||
                            (Channel != ChannelBack) ||
                            (ApPowerMode != ApPowerModeBack)
                            )
                        {
                            IsAPBtnEnabled = true;
                            NLogHelper.LogDebug("网络>>>AP属性变化,AP配置可应用");
                        }
                        else
                        {
                            IsAPBtnEnabled = false;
                            NLogHelper.LogDebug("网络>>>AP属性未变化或不正确,AP配置不可应用");
                        }
                        break;
                }
            }
        }
        #region 命令
        /// <summary>
        /// Each read creates a new command that is always executable and re-reads the wired
        /// settings.
        /// </summary>
        public ICommand DHCPGet
        {
            get
            {
                return new DelegateCommand<object>(OnDHCPGet, arg => true);
            }
        }
        public void OnDHCPGet(object obj)
        {
            LoadOnLineInfo();
        }

        /// <summary>
        /// Requests the wired settings through a callback and binds the first Ethernet entry on the
        /// UI thread; it does nothing when no device is selected. IsOnLineLoading stays true until
        /// binding ends, which keeps OnPropertyChanged from treating the bound values as edits.
        /// </summary>
        private void LoadOnLineInfo()
        {
            if (DeviceModel != null)
            {
                IsOnLineError = false;
                OnLineErrorMsg = "";
                IsOnLineLoading = true;//显示加载中
                NetWorkService.Instance.GetEthernetInfo((result) =>
                {
                    // The callback hands off to a new task that runs the binding on the UI
                    // dispatcher. Invoke blocks that task until binding completes, so the flags
                    // below are reset only afterwards.
                    Task.Factory.StartNew(() =>
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            NLogHelper.LogDebug("网络参数回读成功,tips:");
                            if (result != null && result.IsSuccess)
                            {
                                // Only the first Ethernet entry is used. When the list is empty,
                                // nothing is bound and no error is shown.
                                EthernetConfiguration eth = result.Data.EthernetList.FirstOrDefault();
                                if (eth != null)
                                {
                                    NLogHelper.LogDebug("网络参数回读成功，绑定界面控件");
                                    // Each field is first given a placeholder value and then the
                                    // device value. EthernetConfig and EthernetConfigBack end up
                                    // referencing the same object.
                                    Ip = SubnetMask = Gateway = Dns = DnsT = "0.0.0.0";
                                    EthernetConfig = EthernetConfigBack = eth;

                                    Ip = eth.IpAddress;
                                    lastIP = eth.IpAddress;
                                    SubnetMask = eth.SubnetMask;
                                    Gateway = eth.DefaultGateway;
                                    Dns = eth.Dns.FirstOrDefault() ?? "";
                                    DnsT = eth.Dns.LastOrDefault() ?? "";
                                    // The first DHCP option is chosen when DHCP is on and the last
                                    // one otherwise. IsIPEnabled is true for any option value
                                    // other than 0.
                                    DHCPSelect = eth.DHCPEnabled ? DHCPList.First() : DHCPList.Last();
                                    IsIPEnabled = DHCPSelect.Mvalue != 0;
                                }
                            }
                            else
                            {
                                IsOnLineError = true;
                                NLogHelper.LogDebug("获取有线失败");
                                // Code -1004 gets the no-response message. Any other failure,
                                // including a null result, gets the response-error message.
                                if (result?.Code == -1004)
                                {
                                    OnLineErrorMsg = ResourceDictionaryManager.GetResource("ScreenCtl_GetNoResponse");
                                }
                                else
                                {
                                    OnLineErrorMsg = ResourceDictionaryManager.GetResource("ScreenCtl_GetResponseError");
                                }

                            }
                        });
                        // Runs after Invoke returns, so after any read, successful or not, wired
                        // Apply stays disabled until a field is edited.
                        IsOnLineLoading = false;
                        IsOnLineBtnEnabled = false;
                    });
                });
            }
        }

        /// <summary>
        /// Each read creates a new command that is always executable and writes the wired settings.
        /// </summary>
        public ICommand DHCPSet
        {
            get
            {
                return new DelegateCommand<object>(OnDHCPSet, arg => true);
            }
        }
        #endregion
    }
}
