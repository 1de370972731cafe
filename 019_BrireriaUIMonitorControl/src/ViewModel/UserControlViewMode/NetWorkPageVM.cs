/*
 * Drives a device's network settings page. When a device is picked in the tree, it points the
 * NetWorkService singleton at that device and reads the wired IP settings, access-point settings,
 * Wi-Fi switch, detection address list and GPS data. It also starts a background loop that
 * refetches the Wi-Fi scan list every five seconds. Each editable section keeps a Back copy of the
 * last values read or applied, and its Apply button is enabled by comparing the form against that
 * copy. Changes to the link the app itself uses are confirmed in a dialog first, and cancelling
 * puts toggles back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Log;
using Brireria.Base.Network.Tcp;
using Brireria.Base.Network.WebSocket;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device;
using Brireria.Bll.Device.Monitor;
using Brireria.Bll.Model.Device;
using brireria.Core.Device.Control.NetWork;
using Brireria.Core.Device.Control.NetWork.model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using Brireria.Core.Device.WebSocketChannel.Model;
using Brireria.Core.Device.WebSocketChannel.Model.Network;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Device.ViewModel;
using Brireria.UI.MonitorControl.View.UserControlView;
using System.Windows;
using System.Windows.Threading;

namespace Brireria.UI.MonitorControl.ViewModel.UserControlViewMode
{
    /// <summary>
    /// Page view model for one selected device. Selection arrives through the
    /// OnTreeItemSelectChanged override. The sections below share DeviceModel, the NetWorkService
    /// singleton, the Back baseline properties and the confirmation flow in ShowDialogWindow and
    /// IsSpecificConnection. Commands are exposed as properties that build a fresh DelegateCommand
    /// on every read, most with a can-execute that returns true.
    /// </summary>
    public class NetWorkPageVM : UiDeviceSelectedViewModel
    {
        #region 辅助类定义
        /// <summary>
        /// Item of the drop-down lists built in this class: DHCP mode, channel and AP power mode.
        /// Member is the display text, Mvalue the integer key the logic matches on, and Svalue an
        /// optional string copy of the key that only channel items fill. It defines no equality of
        /// its own, so checks such as Channel != ChannelBack in OnPropertyChanged compare
        /// instances, which is why selections are looked up again in the current list instance.
        /// </summary>
        public class MemberValue
        {
            private string _member;
            private int _mvalue;
            private string _sValue;
            public string Member
            {
                get { return _member; }
                set { _member = value; }
            }

            public int Mvalue
            {
                get { return _mvalue; }
                set { _mvalue = value; }
            }


            public string Svalue
            {
                get { return _sValue; }
                set { _sValue = value; }
            }
        }
        #endregion

        public bool IsNetworkPageVisible;
        #region 属性定义
        private TreeItemModel _deviceModel;
        /// <summary>
        /// Run flag for the Wi-Fi polling loop started by OnTimeGetWifiList. It is set when a loop
        /// starts and cleared by a group selection or OnUnLoad. The loop reads it on a worker
        /// thread before each pass, so clearing it stops polling after the current pass and its
        /// wait.
        /// </summary>
        public bool IsTimerrunning;
        /// <summary>
        /// Generation number of the polling loop. Each start increments it and the new loop keeps
        /// its own copy, so an older loop still sleeping when a newer one starts exits at its next
        /// check. Example: loop 1 is waiting; a group is selected, which clears the flag; then a
        /// device is selected, which sets the flag, makes the generation 2 and starts loop 2. Loop
        /// 1 wakes, sees the flag set but 1 != 2, and ends, leaving one loop.
        /// </summary>
        private volatile int _timerGeneration;
        private bool _isParamEnabled;
        private string _ip;
        private string _subnetMask;
        private string _gateway;
        private string _dns;
        private bool _isIPEnabled;
        /// <summary>
        /// Wired IP address last read by LoadOnLineInfo. When the device reports no IpBeans list,
        /// IsSpecificConnection compares the device's connection address with this value to decide
        /// which interface the app is using.
        /// </summary>
        private string lastIP;
        private string _dnsT;
        private bool _isSupportMultiDns;
        private bool _isOnLineBtnEnabled = true;
        private bool _isOnLineBtnRotating;
        private bool _isOnLineLoading;
        private bool _isOnLineError;
        private string _OnLineErrorMsg;
        private ObservableCollection<MemberValue> _DHCPList;
        private MemberValue _DHCPSelect;
        private EthernetConfiguration _ethernetConfig;
        private EthernetConfiguration _ethernetConfigBack;
        private WifiApDescription _apInfo;
        private string _suffix;
        private bool _pwdVisable;
        private string _name;
        private string _nameBack;
        private string _passWord;
        private string _passWordBack;
        /// <summary>
        /// The AP switch shows on before any device data is read; OnGetApStatuResult overwrites
        /// both this field and its backup.
        /// </summary>
        private bool _isAPOpen = true;
        private bool _isAPOpenBack = true;
        private bool _isApWallOpen;
        private bool _isApWallOpenBack;
        private ObservableCollection<MemberValue> _channelList;
        private MemberValue _channel;
        private MemberValue _channelBack;
        private bool _isChannelDisplay;
        private bool _IsApPowerDisplay;
        private bool _isAPBtnEnabled = true;
        private ObservableCollection<MemberValue> _apPowerModeList;
        private MemberValue _apPowerMode;
        private MemberValue _apPowerModeBack;
        private bool _isAPBtnRotating;
        private bool _isAPLoading;
        private bool _isAPError;
        private string _APErrorMsg;
        /// <summary>
        /// Number of AP read requests still outstanding. onLoadAPInfo resets it and raises it once
        /// per request, and each result handler lowers it through DecrementLoadingCount.
        /// </summary>
        private int _loadingCount;
        /// <summary>
        /// Set to true only while OnGetApInfoResult copies the device's AP name and password into
        /// the bound properties, and set back to false right after.
        /// </summary>
        public bool _isSettingPassword;
        private bool _isShow4G;
        private bool _isGPSExsit;
        private bool _isGPSReading;
        private WSGpsInfo _wsGpsModel;
        private bool _isWifiOpen;
        private bool _iswifilistConnectempty = true;
        private Visibility _isVisible;
        private PostChannel _terminalPostChannel;
        private Visibility _connectVisibleValue;
        private Visibility _disConnectVisibleValue;
        private Visibility _forgetPWVisibleValue;
        private ObservableCollection<WifiConfigInfo> _wifiListConnect;
        private ObservableCollection<WifiConfigInfo> _wifiList;
        private string _wifiFilter;
        /// <summary>
        /// Starts as an empty WifiConfigInfo rather than null, so the null checks in the grid and
        /// menu handlers pass until another value is assigned.
        /// </summary>
        private WifiConfigInfo _wifiConfigInfo = new WifiConfigInfo();
        private bool _iswifilistempty;
        private bool _isWIFIBtnEnabled;
        private bool _isWIFIBtnRotating;
        private bool _isWIFILoading;
        private bool _isWIFIError;
        private string _WIFIErrorMsg;
        /// <summary>
        /// Name of the network the last context-menu action was applied to.
        /// OnMenuItemSelectedCommand uses it to find that row again in WifiList when the current
        /// selection is null.
        /// </summary>
        private string selectedWifi;
        private NetworkDetectInfo _selectedNDInfo;
        private int _newRowIndex;
        /// <summary>
        /// Editable detection rows bound to the grid. This initializer bypasses the
        /// NetworkDetectInfoList setter, so the constructor attaches the collection handler itself.
        /// </summary>
        private ObservableCollection<NetworkDetectInfo> _networkDetectInfoList = new ObservableCollection<NetworkDetectInfo>();
        /// <summary>
        /// Deep-cloned snapshot of the rows as last read from or applied to the device.
        /// CheckUsingBtnEnable compares the editable rows against it to decide whether there is
        /// anything to apply.
        /// </summary>
        private ObservableCollection<NetworkDetectInfo> _networkDetectInfoListBack = new ObservableCollection<NetworkDetectInfo>();
        private bool _isNDAddEnable = true;
        private bool _isDetectionBtnEnabled;
        private bool _isDetectionBtnRotating;
        private bool _isDetectionLoading;
        private bool _isDetectionError;
        private string _DetectionErrorMsg;
        /// <summary>
        /// Polling period of the Wi-Fi list loop, in seconds. Each pass waits out whatever remains
        /// of this period after its request returns.
        /// </summary>
        private static int _timersyscle =5;
        /// <summary>
        /// Fills the three drop-down lists and starts with empty GPS data. Assigning ChannelList
        /// goes through its setter, which also selects the first channel into both Channel and
        /// ChannelBack. No device data is read here; that waits for a tree selection.
        /// </summary>
        public NetWorkPageVM() : base(false)
        {
            NLogHelper.LogDebug("网络控制VM构造");
            DHCPList = new ObservableCollection<MemberValue>(GetDHCPList());
            ChannelList = new ObservableCollection<MemberValue>(GetChannelList());
            // Power modes are fixed here; the value read from the device only picks among them.
            ApPowerModeList = new ObservableCollection<MemberValue>(GetApPowerModeType());
            WSGpsModel = new WSGpsInfo();
            // The field-initialized detection list never passes through the NetworkDetectInfoList
            // setter, so its collection handler is attached here. Without it, added or removed
            // rows would not refresh the Apply and Add buttons.
            _networkDetectInfoList.CollectionChanged += NetworkDetectInfoList_CollectionChanged;
        }
        #region 网络逻辑
        #region IP、Wifi 切换提醒
        /// <summary>
        /// 界面选中设备发生变化--对外请使用DeviceModel
        /// </summary>
        public TreeItemModel DeviceModel
        {
            get { return _deviceModel; }
            // Holds the selected tree item only while it is a device; OnTreeItemSelectChanged sets
            // it to null for groups. Most load and set paths check it, or cast it to
            // TreeDeviceItemModel, before calling the service.
            set { SetProperty(ref _deviceModel, value); }
        }

        /// <summary>
        /// A device item becomes DeviceModel, is handed to the NetWorkService singleton and
        /// triggers a full reload. Anything else, including a group or null, clears DeviceModel and
        /// stops the polling loop. SetDeviceModel has to run before LoadData, because the loaders
        /// send their requests through the service and onLoadAPInfo reads
        /// NetWorkService.Instance.DeviceModel for the AP power flag.
        /// </summary>
        protected override void OnTreeItemSelectChanged(TreeItemModel model)
        {
            NLogHelper.LogDebug("选中变更了，网络控制，当前选中是:" + model?.Name);
            if (model is TreeDeviceItemModel deviceModel)
            {
                DeviceModel = deviceModel;
                NetWorkService.Instance.SetDeviceModel(deviceModel.DeviceModel);
                LoadData();
            }
            else
            {
                NLogHelper.LogDebug("选中分组，网络控制，不处理:" + model?.Name);
                DeviceModel = null;
                // Only the flag is cleared here; the running loop notices it after its current
                // pass and wait.
                IsTimerrunning = false;
            }
            
        }

        #endregion

        #region 生命周期

        /// <summary>
        /// Leaving the page stops the Wi-Fi poll at the loop's next check. Requests already sent
        /// still complete through their callbacks.
        /// </summary>
        public override void OnUnLoad()
        {
            base.OnUnLoad();
            NLogHelper.LogDebug("网络控制VM，卸载");
            IsTimerrunning = false;
        }

        #endregion

        /// <summary>
        /// 加载网络页面数据
        /// </summary>
        public void LoadData()
        {
            // Starts each section's load for the selected device in this order. Each loader only
            // sends its request and returns, so results come back in whatever order the device
            // answers. The polling loop is started here only if one is not already running.
            NLogHelper.LogDebug("网络控制初始化加载数据");
            LoadOnLineInfo();
            OnLoadFourG();
            onLoadAPInfo();
            OnLoadWIFI();
            OnTimeGetWifiList(); 
            LoadNetworkDetectInfo();
            LoadGPSInfo();
            
        }
        /// <summary>
        ///  定时获取WIFI列表
        /// </summary>
        private void OnTimeGetWifiList()
        { 
            // Only one polling loop runs at a time. The loop ends at its next check after
            // IsTimerrunning is cleared by a group selection or by unloading, or a newer loop is
            // started.
            if (IsTimerrunning)
                return;
            // The flag is set before the worker starts, so a second call made before the task runs
            // returns at the check above instead of starting a second loop.
            IsTimerrunning = true;
            var generation = ++_timerGeneration;
          // The loop runs as a background task, so GetWifiListSync can block between passes
          // without holding the UI thread.
          TaskAsyncHelper.Run<bool>(() =>
          {
              // Checked once per pass, after the wait, so a stop request takes effect within about
              // one polling period.
              while(IsTimerrunning && generation == _timerGeneration)
              {
                  // 记录循环开始的时间
                  DateTime lastTime = DateTime.Now;
                  // Blocking call that waits for the scan list. UpdateWiFiList then posts the
                  // rebuild to the dispatcher without waiting, so the loop does not wait for the
                  // UI.
                  var result = NetWorkService.Instance.GetWifiListSync();
                  if (result != null && result.IsSuccess)
                  {
                      UpdateWiFiList(result.Data.WifiList);
                      NLogHelper.LogDebug("获取WIFI列表接口返回【成功】:数量" + result.Data.WifiList.Count);
                  }
                  else
                  {
                      // A null result is logged as well, and the loop keeps polling after any
                      // failure.
                      NLogHelper.LogDebug("获取WIFI列表接口返回【失败】" + result);
                  }
                  try
                  {
                      // 计算循环执行的时间
                      double elapsedTimeInSeconds = (DateTime.Now - lastTime).TotalSeconds;
                      // Waits only for what is left of the period, so passes start about five
                      // seconds apart. Example: a request taking 1.2 s leaves 3.8 s, rounded to a
                      // 3800 ms delay. A request taking 6 s is already over the period, and the
                      // next pass starts at once.
                      if (elapsedTimeInSeconds < _timersyscle)
                      {
                          Task.Delay((int)Math.Round((_timersyscle - elapsedTimeInSeconds)*1000)).Wait();
                      }
                  }
                  catch (Exception)
                  {
                      // If computing or waiting out the remaining time throws, the loop falls back
                      // to a full 5000 ms wait before the next pass.
                      Task.Delay(_timersyscle*1000).Wait();
                  }
              }
              return true;
              },null);
        }

        /// <summary>
        /// 界面状态监听
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Runs the base notification first, then recomputes the wired and AP Apply buttons
            // from the property that changed. Each block is skipped while its section is loading,
            // so values written by a load do not enable Apply; the load handlers disable the
            // button themselves when they finish.
            base.OnPropertyChanged(e);
            if (!IsOnLineLoading)
            {
                switch (e.PropertyName)
                {
                    case "DHCPSelect":
                    case "Ip":
                    case "SubnetMask":
                    case "Gateway":
                    case "Dns":
                    case "DnsT":
                        if (EthernetConfigBack != null)
                        {
                            // Mvalue 0 is the dynamic entry of DHCPList and 1 the static one. Only
                            // static mode validates the address, mask and gateway. Any invalid
                            // value disables Apply and leaves the switch before the comparison
                            // below.
                            if (DHCPSelect.Mvalue != 0)
                            {
                                if (!ValidHelper.IsValidIPParam(Ip) || !ValidHelper.IsValidIPParam(SubnetMask) || !ValidHelper.IsValidIPParam(Gateway))
                                {
                                    IsOnLineBtnEnabled = false;
                                    break;
                                }
                            }
                            // Any difference from the last read or applied configuration enables
                            // Apply. The preferred DNS is compared with the first stored entry and
                            // the alternate with the last. With a single stored entry X, both
                            // fields are compared with X; with none, both are compared with an
                            // empty string.
                            if (IsIPEnabled != EthernetConfigBack.DHCPEnabled ||
                                Ip != EthernetConfigBack.IpAddress ||
                                SubnetMask != EthernetConfigBack.SubnetMask ||
                                Gateway != EthernetConfigBack.DefaultGateway ||
                                Dns != (EthernetConfigBack.Dns.FirstOrDefault() ?? "") ||
                                DnsT != (EthernetConfigBack.Dns.LastOrDefault() ?? "")
                            )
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
                            // Without a baseline, because nothing has been read yet or the read
                            // failed, Apply stays disabled.
                            IsOnLineBtnEnabled = false;
                        }
                        break;
                    default:
                        break;
                }
            }
            // AP fields are compared with their Back copies. Channel and ApPowerMode are
            // MemberValue instances compared by reference, so they count as unchanged only when
            // they are the very objects stored in the Back properties.
            if (!IsAPLoading)
            {
                switch (e.PropertyName)
                {
                    case "Name":
                    case "PassWord":
                    case "IsApWallOpen":
                    case "IsAPOpen":
                    case "Channel":
                    case "ApPowerMode":
                        if (Name != NameBack ||
                          PassWord != PassWordBack ||
                          IsApWallOpen != IsApWallOpenBack ||
                          IsAPOpen != IsAPOpenBack ||
                          Channel != ChannelBack ||
                          ApPowerMode != ApPowerModeBack)
                        {
                            IsAPBtnEnabled = true;
                        }
                        else
                        {
                            IsAPBtnEnabled = false;
                        }
                        break;
                    default:
                        break;
                }
            }

        }
        #endregion

        #region Lan网络设置
        /// <summary>
        /// 参数区域是否显示
        /// </summary>
        public bool IsParamEnabled
        {
            get { return _isParamEnabled; }
            set { SetProperty(ref _isParamEnabled, value); }
        }
        /// <summary>
        /// IP地址
        /// </summary>
        public string Ip
        {
            get { return _ip; }
            set { SetProperty(ref _ip, value); }
        }
        /// <summary>
        /// 子网掩码
        /// </summary>
        public string SubnetMask
        {
            get { return _subnetMask; }
            set { SetProperty(ref _subnetMask, value); }
        }
        /// <summary>
        /// 网关
        /// </summary>
        public string Gateway
        {
            get { return _gateway; }
            set { SetProperty(ref _gateway, value); }
        }
        /// <summary>
        /// DNS(首选)
        /// </summary>
        public string Dns
        {
            get { return _dns; }
            set { SetProperty(ref _dns, value); }
        }
        /// <summary>
        /// IP参数是否可用
        /// </summary>
        public bool IsIPEnabled
        {
            // LoadOnLineInfo sets this to true when the static entry is selected;
            // OnPropertyChanged compares it with the stored DHCPEnabled flag.
            get { return _isIPEnabled; }
            set { SetProperty(ref _isIPEnabled, value); }
        }
        /// <summary>
        /// DNS(备选)
        /// </summary>
        public string DnsT
        {
            get { return _dnsT; }
            set { SetProperty(ref _dnsT, value); }
        }
        /// <summary>
        /// 是否支持备用dns
        /// </summary>
        public bool IsSupportMultiDns
        {
            get { return _isSupportMultiDns; }
            set { SetProperty(ref _isSupportMultiDns, value); }
        }
        //在线应用按钮是否可以
        public bool IsOnLineBtnEnabled
        {
            // Starts true before any device is read; LoadOnLineInfo and the wired apply path set
            // it explicitly afterwards.
            get { return _isOnLineBtnEnabled; }
            set { SetProperty(ref _isOnLineBtnEnabled, value); }
        }
        /// <summary>
        /// 在线应用按钮旋转
        /// </summary>
        public bool IsOnLineBtnRotating
        {
            get { return _isOnLineBtnRotating; }
            set { SetProperty(ref _isOnLineBtnRotating, value); }
        }
        /// <summary>
        /// LAN数据是否加载
        /// </summary>
        public bool IsOnLineLoading
        {
            get { return _isOnLineLoading; }
            // While true, OnPropertyChanged skips the wired comparison. LoadOnLineInfo sets it
            // before the request and clears it once the fields are filled.
            set { SetProperty(ref _isOnLineLoading, value); }
        }

        /// <summary>
        /// 在线应用加载失败标识
        /// </summary>
        public bool IsOnLineError
        {
            get { return _isOnLineError; }
            set { SetProperty(ref _isOnLineError, value); }
        }

        /// <summary>
        /// 网络加载失败提示
        /// </summary>
        public string OnLineErrorMsg
        {
            get { return _OnLineErrorMsg; }
            set { SetProperty(ref _OnLineErrorMsg, value); }
        }
        /// <summary>
        /// DHCP下拉项
        /// </summary>
        public ObservableCollection<MemberValue> DHCPList
        {
            get { return _DHCPList; }
            set { SetProperty(ref _DHCPList, value); }
        }
        /// <summary>
        /// DHCP选中项
        /// </summary>
        public MemberValue DHCPSelect
        {
            get { return _DHCPSelect; }
            set { SetProperty(ref _DHCPSelect, value); }
        }
        /// <summary>
        /// Lan网络配置信息
        /// </summary>
        public EthernetConfiguration EthernetConfig
        {
            get { return _ethernetConfig; }
            set { SetProperty(ref _ethernetConfig, value); }
        }
        /// <summary>
        /// Ethernet Backup
        /// </summary>
        public EthernetConfiguration EthernetConfigBack
        {
            get { return _ethernetConfigBack; }
            // Baseline for the wired comparison in OnPropertyChanged. LoadOnLineInfo sets it to
            // the object it read, and a successful SetEthernetInfo replaces it with the
            // configuration just sent.
            set { SetProperty(ref _ethernetConfigBack, value); }
        }
        /// <summary>
        /// 刷新命令
        /// </summary>
        public ICommand DHCPGet
        {
            get
            {
                // A new command object is built on every read of this property. It is always
                // executable and rereads the wired settings.
                return new DelegateCommand<object>(OnDHCPGet, (arg) => { return true; });
            }
        }
        /// <summary>
        /// 获取Lan网络配置
        /// </summary>
        /// <param name="obj"></param>
        public void OnDHCPGet(object obj)
        {
            LoadOnLineInfo();
        }
        /// <summary>
        /// 从服务器获取数据
        /// </summary>
        private void LoadOnLineInfo()
        {
            // Without a selected device, nothing is requested and the error and loading flags keep
            // their values.
            if (DeviceModel != null)
            {
                IsOnLineError = false;
                OnLineErrorMsg = "";
                // Raised before the request so the field assignments in the callback do not
                // trigger the wired comparison in OnPropertyChanged.
                IsOnLineLoading = true;
                NetWorkService.Instance.GetEthernetInfo((result) =>
                {
                    // The callback may arrive on any thread. The work moves to a task whose UI
                    // part runs through the synchronous Dispatcher.Invoke, so the two lines after
                    // it run only once all fields have been assigned.
                    Task.Factory.StartNew(() =>
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            NLogHelper.LogDebug("网络参数回读成功,tips:");
                            if (result != null && result.IsSuccess)
                            {
                                // Only the first Ethernet entry the device reports is shown. A
                                // successful result with no entries leaves the form unchanged and
                                // shows no error.
                                var ethernet = result.Data.EthernetList?.FirstOrDefault();
                                if (ethernet != null)
                                {
                                    NLogHelper.LogDebug("网络参数回读成功，绑定界面控件");
                                    DnsT = Dns = Gateway = SubnetMask = Ip = "0.0.0.0";
                                    // Both properties hold the same object, so the baseline is
                                    // exactly what was read.
                                    EthernetConfig = EthernetConfigBack = ethernet;
                                    // lastIP records the wired address for the connection check in
                                    // IsSpecificConnection.
                                    lastIP = Ip = ethernet.IpAddress;
                                    SubnetMask = ethernet.SubnetMask;
                                    Gateway = ethernet.DefaultGateway;
                                    Dns = ethernet.Dns.FirstOrDefault() ?? "";
                                    DnsT = ethernet.Dns.LastOrDefault() ?? "";
                                    // DHCPList.First() is the dynamic entry (Mvalue 0) and Last()
                                    // the static one (Mvalue 1), so the order in GetDHCPList
                                    // matters here. IsIPEnabled then becomes true for static mode.
                                    DHCPSelect = ethernet.DHCPEnabled ? (DHCPList.First()) : (DHCPList.Last());
                                    IsIPEnabled = DHCPSelect.Mvalue != 0;
                                    // This return leaves only the dispatcher lambda; the loading
                                    // and button resets after Invoke still run.
                                    return;
                                }
                            }
                            else
                            {
                                IsOnLineError = true;
                                NLogHelper.LogDebug("获取有线失败");
                                // Code -1004 selects the ScreenCtl_GetNoResponse text. Any other
                                // failure, including a null result, gets
                                // ScreenCtl_GetResponseError.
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
                        // Cleared last so that later user edits reach the comparison. Apply starts
                        // disabled because the form now matches the baseline.
                        IsOnLineLoading = false;
                        IsOnLineBtnEnabled = false;
                    });

                });
            }

        }
        /// <summary>
        ///  应用命令
        /// </summary>
        public ICommand DHCPSet
        {
            get
            {
                return new DelegateCommand<object>(OnDHCPSet, (arg) => { return true; });
            }
        }
        /// <summary>
        /// 设置Lan网络参数
        /// </summary>
        /// <param name="obj"></param>
        public void OnDHCPSet(object obj)
        {
            // In static mode, the address, mask and gateway are checked in that order; the first
            // invalid one is reported with its label and stops the apply. Dynamic mode skips these
            // checks and sends the fields as they are.
            if (DHCPSelect.Mvalue != 0)
            {
                if (!ValidHelper.IsValidIPParam(Ip))
                {
                    NLogHelper.LogDebug("IP参数不合法");
                    ResultBox.Instance.ShowResult(
                    string.Format(ResourceDictionaryManager.GetResource("ParameterError"), ResourceDictionaryManager.GetResource("ScreenCtl_NetConfig_IP")),
                    ResultType.Error, 3);
                    return;
                }
                if (!ValidHelper.IsValidIPParam(SubnetMask))
                {
                    NLogHelper.LogDebug("子网掩码参数不合法");
                    ResultBox.Instance.ShowResult(
                    string.Format(ResourceDictionaryManager.GetResource("ParameterError"), ResourceDictionaryManager.GetResource("ScreenCtl_NetConfig_Mask")),
                    ResultType.Error, 3);
                    return;
                }
                if (!ValidHelper.IsValidIPParam(Gateway))
                {
                    NLogHelper.LogDebug("网关参数不合法");
                    ResultBox.Instance.ShowResult(
                    string.Format(ResourceDictionaryManager.GetResource("ParameterError"), ResourceDictionaryManager.GetResource("ScreenCtl_NetConfig_Gateway")),
                    ResultType.Error, 3);
                    return;
                }
            }
            // Both DNS strings go through StringHelper.FixIPAddressEmptySegments. Both are sent as
            // a two-entry array, even when the alternate is empty.
            var dns0 = StringHelper.FixIPAddressEmptySegments(Dns);
            var dns1 = StringHelper.FixIPAddressEmptySegments(DnsT);
            EthernetListData ethernetCfg = new EthernetListData(new List<EthernetConfiguration>
            {
                new EthernetConfiguration
                {
                    // DHCP is requested when the dynamic entry (Mvalue 0) is selected.
                    DHCPEnabled = DHCPSelect.Mvalue == 0,
                    SubnetMask = SubnetMask,
                    IpAddress = Ip,
                    DefaultGateway = Gateway,

                    Dns = new[]{dns0,dns1}

                }
            });
            // The request object is built before the device check. With no device selected,
            // nothing is sent and only a log line is written.
            if (DeviceModel != null)
            {
                // Type 0 asks whether the app reaches the device through its wired port. If it
                // does, the settings are sent only after the user confirms the warning dialog.
                // Cancel only logs and leaves the edited fields and Apply state as they are.
                if (IsSpecificConnection(0))
                {
                    ShowDialogWindow(DialogType.Warning,
                    ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarning"),
                    ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarningmsg"),
                    confirmCallback: () =>
                    {
                        SetEthernetInfo(ethernetCfg);
                    },
                    cancelCallback: () =>
                    {
                        NLogHelper.LogDebug("用户取消有线");
                    });
                    }
                else
                {
                    SetEthernetInfo(ethernetCfg);
                }
            }
            else
            {
                NLogHelper.LogDebug("未选中设备，无法设置网络参数");
            }
            
        }

        private void SetEthernetInfo(EthernetListData ethernetCfg)
        {
            // Spins and disables Apply while the request is in flight, so a second click cannot
            // send another copy.
            IsOnLineBtnRotating = true;
            IsOnLineBtnEnabled = false;
            NetWorkService.Instance.SetEthernetInfo(ethernetCfg, (result) =>
            {
                // The result is handled on the UI thread through the dispatcher, since it updates
                // bound properties and shows a result box.
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    IsOnLineBtnRotating = false;
                    if (result != null && result.IsSuccess)
                    {
                        NLogHelper.LogDebug("设置有线成功");
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetSuccessTip"), ResultType.Success, 3);
                        // On success, the sent configuration becomes the new baseline, so the
                        // current form counts as unchanged and Apply stays disabled. On failure,
                        // Apply is re-enabled so the user can retry.
                        EthernetConfigBack = ethernetCfg.EthernetList.First();
                    }
                    else
                    {
                        IsOnLineBtnEnabled = true;
                        NLogHelper.LogDebug("设置有线失败");
                        // Code -1004 shows ScreenCtl_SetErrorTimeout, and any other failure shows
                        // ScreenCtl_SetReturnErrorCode. The same mapping recurs in the AP, Wi-Fi
                        // and detection setters.
                        if (result?.Code == -1004)
                        {
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("ScreenCtl_SetErrorTimeout"), ResultType.Error, 3);
                        }
                        else
                        {
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("ScreenCtl_SetReturnErrorCode"), ResultType.Error, 3);
                        }
                    }
                });
            });
        }

        /// <summary> 
        /// IP变更命令
        /// </summary>
        public ICommand IPChangedCommand
        {
            get { return new DelegateCommand<object>(OnIPChanged, (arg) => { return true; }); }
        }

        private void OnIPChanged(object obj)
        {
            // Enables wired Apply with no validation or comparison; the command parameter's string
            // form is only logged.
            IsOnLineBtnEnabled = true;

            var ipAddress = obj.ToString();
            NLogHelper.LogDebug("新的IP地址是: " + ipAddress);
        }
        #endregion

        #region AP
        public ICommand MouseEnterCommand
        {
            get { return new DelegateCommand<ScrollViewer>(OnMouseEnter, (ScrollViewer arg) => { return true; }); }
        }
        public ICommand MouseLeaveCommand
        {
            get { return new DelegateCommand<ScrollViewer>(OnMouseLeave, (ScrollViewer arg) => { return true; }); }
        }

        private void OnMouseEnter(ScrollViewer scrollViewer)
        {
        }


        private void OnMouseLeave(ScrollViewer scrollViewer)
        {
        }
        #region LAN网络设置

        public ObservableCollection<MemberValue> GetDHCPList()
        {
            // The order matters. LoadOnLineInfo picks First() for DHCP and Last() for static, and
            // Mvalue 0 versus nonzero decides both validation and the DHCPEnabled flag sent.
            return new ObservableCollection<MemberValue>
            {
                new MemberValue {Member=ResourceDictionaryManager.GetResource("ScreenCtl_NetConfig_DHCPdynamicsIP") , Mvalue=0},
                new MemberValue {Member=ResourceDictionaryManager.GetResource("ScreenCtl_NetConfig_DHCPstaticIP"), Mvalue=1},
            };
        }
        /// <summary>
        /// 是否显示密码
        /// </summary>
        public bool PWDVisable
        {
            get { return _pwdVisable; }
            set { SetProperty(ref _pwdVisable, value); }
        }
        /// <summary>
        /// Wifi名称
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                // Rejects a name whose trimmed UTF-8 form exceeds 32 bytes by returning without
                // storing or notifying, so the property keeps its old value. Example: 10 common
                // Chinese characters take 30 bytes (3 each) and pass, 11 take 33 and are refused,
                // and 32 ASCII letters pass. Surrounding spaces are not counted but are stored
                // until OnApply trims them.
                if (Encoding.UTF8.GetBytes(value.Trim()).Length > 32)
                {
                    return;
                }
                SetProperty(ref _name, value);
            }
        }

        public string NameBack
        {
            get { return _nameBack; }
            set { SetProperty(ref _nameBack, value); }
        }
        /// <summary>
        /// Wifi密码
        /// </summary>
        public string PassWord
        {
            get { return _passWord; }
            set
            {
                // Refuses any value containing a character outside U+0020 to U+007E, the printable
                // ASCII range including space, and keeps the old password. Example: abc123! is
                // stored, while abc1234é is not.
                if (RegexHelper.IsTryMatch(value, "[^\\u0020-\\u007E]"))
                {
                    return;
                }
                SetProperty(ref _passWord, value);
            }
        }

        public string PassWordBack
        {
            get { return _passWordBack; }
            set { SetProperty(ref _passWordBack, value); }
        }
        /// <summary>
        /// AP开关
        /// </summary>
        public bool IsAPOpen
        {
            get { return _isAPOpen; }
            set { SetProperty(ref _isAPOpen, value); }
        }
        /// <summary>
        /// ap开关备份备份
        /// </summary>
        public bool IsAPOpenBack
        {
            get { return _isAPOpenBack; }
            set { SetProperty(ref _isAPOpenBack, value); }
        }
        /// <summary>
        /// AP隔离
        /// </summary>
        public bool IsApWallOpen
        {
            get { return _isApWallOpen; }
            set { SetProperty(ref _isApWallOpen, value); }
        }

        public bool IsApWallOpenBack
        {
            get { return _isApWallOpenBack; }
            set { SetProperty(ref _isApWallOpenBack, value); }
        }
        /// <summary>
        /// 信道
        /// </summary>
        public ObservableCollection<MemberValue> ChannelList
        {
            get { return _channelList; }
            set
            {
                // The selection resets only when a different list instance is assigned: Channel
                // and ChannelBack both take the first entry, the automatic one. onLoadAPInfo
                // relies on this and then re-picks the previous channel if the new list still has
                // it.
                if (SetProperty(ref _channelList, value))
                {
                    Channel = ChannelBack = _channelList.First();
                }
            }
        }
        /// <summary>
        /// 信道选中
        /// </summary>
        public MemberValue Channel
        {
            get { return _channel; }
            // Selected channel. It has to be an instance from the current ChannelList, because
            // OnPropertyChanged compares it with ChannelBack by reference.
            set { SetProperty(ref _channel, value); }
        }
        /// <summary>
        /// 信道备份
        /// </summary>
        public MemberValue ChannelBack
        {
            get { return _channelBack; }
            set { SetProperty(ref _channelBack, value); }
        }
        /// <summary>
        /// 信道是否显示  
        /// </summary>
        public bool IsChannelDisplay
        {
            get { return _isChannelDisplay; }
            set { SetProperty(ref _isChannelDisplay, value); }
        }
        public bool IsApPowerDisplay
        {
            get { return _IsApPowerDisplay; }
            set { SetProperty(ref _IsApPowerDisplay, value); }
        }
        /// <summary>
        /// WIFI参数是否是可用
        /// </summary>
        public bool IsAPBtnEnabled
        {
            get { return _isAPBtnEnabled; }
            set { SetProperty(ref _isAPBtnEnabled, value); }
        }

        /// <summary>
        /// AP模式列表
        /// </summary>
        public ObservableCollection<MemberValue> ApPowerModeList
        {
            get { return _apPowerModeList; }
            set { SetProperty(ref _apPowerModeList, value); }
        }

        /// <summary>
        /// AP模式
        /// </summary>
        public MemberValue ApPowerMode
        {
            get { return _apPowerMode; }
            // Selected power mode, picked from ApPowerModeList and compared by reference with
            // ApPowerModeBack.
            set { SetProperty(ref _apPowerMode, value); }
        }
        /// <summary>
        /// AP模式备份
        /// </summary>
        public MemberValue ApPowerModeBack
        {
            get { return _apPowerModeBack; }
            set { SetProperty(ref _apPowerModeBack, value); }
        }
        /// <summary>
        /// WIFI按钮是否旋转
        /// </summary>
        public bool IsAPBtnRotating
        {
            get { return _isAPBtnRotating; }
            set { SetProperty(ref _isAPBtnRotating, value); }
        }
        /// <summary>
        /// WIFI数据是否加载
        /// </summary>
        public bool IsAPLoading
        {
            get { return _isAPLoading; }
            set { SetProperty(ref _isAPLoading, value); }
        }
        /// <summary>
        /// wifi加载失败标识
        /// </summary>
        public bool IsAPError
        {
            get { return _isAPError; }
            set { SetProperty(ref _isAPError, value); }
        }

        /// <summary>
        /// wifi加载失败提示
        /// </summary>
        public string APErrorMsg
        {
            get { return _APErrorMsg; }
            set { SetProperty(ref _APErrorMsg, value); }
        }

        #endregion
        #region Lan网络配置
        /// <summary>
        /// 加载AP信息
        /// </summary>
        public void onLoadAPInfo()
        {
            // The password is hidden again on every AP reload.
            PWDVisable = false;
            if (DeviceModel != null)
            {
                // Loading suppresses the AP comparison in OnPropertyChanged until
                // DecrementLoadingCount brings the counter back to zero.
                IsAPLoading = true;
                _loadingCount = 0;
                // The device's channel list is requested only when its supported-function config
                // sets IsSupportChannelList; otherwise the fixed list from GetChannelList remains.
                // This request is not counted in _loadingCount.
                if (((DeviceModel as TreeDeviceItemModel).DeviceModel.SFConfig != null) && (DeviceModel as TreeDeviceItemModel).DeviceModel.SFConfig.ConfigInfo.Network.IsSupportChannelList)  //信道列表
                {
                    NetWorkService.Instance.GetChannelList((result) =>
                    {
                        if (result != null && result.IsSuccess)
                        {
                            NLogHelper.LogDebug("获取信道列表成功");
                            ObservableCollection<MemberValue> d = new ObservableCollection<MemberValue>();
                            // The first entry is the automatic choice and carries the device's
                            // AutoChannel value. The listed channels follow, skipping the one
                            // equal to AutoChannel so no Mvalue appears twice. Example:
                            // AutoChannel 6 with results 1, 6, 11 gives auto(6), 1, 11.
                            d.Add(new MemberValue { Member = ResourceDictionaryManager.GetResource("ScreenCtl_APauto"), Svalue = result.Data.AutoChannel.ToString(), Mvalue = result.Data.AutoChannel });
                            foreach (var item in result.Data.Result)
                            {
                                if (item.ApChannel != result.Data.AutoChannel)
                                {
                                    d.Add(new MemberValue
                                    {
                                        Member = item.ApChannel.ToString(),
                                        Svalue = item.ApChannel.ToString(),
                                        Mvalue = item.ApChannel
                                    });
                                }
                            }

                            //判断当前信道是否是在新信道里
                            if (Channel != null)
                            {
                                // The old selection's Mvalue is looked up before ChannelList is
                                // replaced, because the setter resets Channel to the first entry.
                                // If the new list has that value, its new instance goes into both
                                // Channel and ChannelBack, so the reference comparison in
                                // OnPropertyChanged still sees no change. Otherwise the automatic
                                // entry chosen by the setter remains.
                                var oldSelect = d.FirstOrDefault(x => x.Mvalue == Channel?.Mvalue);
                                if (oldSelect != null)
                                {
                                    ChannelList = d;
                                    var newSelect = ChannelList?.FirstOrDefault(x => x.Mvalue == oldSelect.Mvalue);
                                    ChannelBack = Channel = newSelect;
                                }
                                else
                                {
                                    ChannelList = d;
                                }
                            }
                            else
                            {
                                ChannelList = d;
                            }
                        }
                        else
                        {
                            NLogHelper.LogDebug("获取信道列表失败");
                        }
                    });
                }

                // Reads the power flag from the service's device, which OnTreeItemSelectChanged
                // sets before LoadData; a missing config gives false.
                IsApPowerDisplay = NetWorkService.Instance.DeviceModel?.SFConfig?.ConfigInfo.Network.ApPower == true;    //AP功率
                // Each of the four AP reads raises the counter before it is sent, and its result
                // handler lowers it. The loading flag drops once all four have answered.
                IncrementLoadingCount();
                NetWorkService.Instance.GetWifiApAccount(OnGetApInfoResult); //Ap信息

                IncrementLoadingCount();
                NetWorkService.Instance.GetApStatu(OnGetApStatuResult);      //AP状态
                IncrementLoadingCount();
                NetWorkService.Instance.GetApWallStatu(OnGetApWallStatuResult);//AP隔离

                IncrementLoadingCount();
                NetWorkService.Instance.GetApPowerInfo(OnGetApPowerInfoResult);//AP功率

                // Apply starts disabled, and DecrementLoadingCount disables it again once the last
                // read has been applied.
                IsAPBtnEnabled = false;

            }
        }

        /// <summary>
        /// 增加加载数量
        /// </summary>
        private void IncrementLoadingCount()
        {
            _loadingCount++;
        }

        /// <summary>
        /// 减少加载数量  IsAPLoading
        /// </summary>
        private void DecrementLoadingCount()
        {
            // Using <= 0 means an extra decrement still ends loading. Apply is disabled at that
            // point because the handlers set each field together with its Back copy.
            _loadingCount--;
            if (_loadingCount <= 0)
            {
                IsAPLoading = false;
                IsAPBtnEnabled = false;
            }
        }

        private void OnGetApPowerInfoResult(ResultData<ApPowerInfo> info)
        {
            // Unlike the other AP handlers, this one checks only for data, not IsSuccess. A device
            // value missing from ApPowerModeList leaves both properties null, and a failed read
            // falls back to the Mvalue 0 entry.
            if (info != null && info.Data != null)
            {
                ApPowerModeBack = ApPowerMode = ApPowerModeList.FirstOrDefault(x => x.Mvalue == info.Data.value);
                NLogHelper.LogDebug("获取AP功率信息成功");
            }
            else
            {
                ApPowerModeBack = ApPowerMode = ApPowerModeList.FirstOrDefault(x => x.Mvalue == 0);
                NLogHelper.LogDebug("获取AP功率信息失败");
            }
            DecrementLoadingCount();
        }

        private void OnGetApWallStatuResult(ResultData<ApWallStatu> obj)
        {
            // A failed read shows isolation as off in both the field and its backup, so the
            // comparison sees no change; the AP status handler below treats its failure the same
            // way.
            if (obj != null && obj.IsSuccess)
            {
                IsApWallOpenBack = IsApWallOpen = obj.Data.state;
                NLogHelper.LogDebug("获取AP隔离状态成功");
            }
            else
            {
                IsApWallOpenBack = IsApWallOpen = false;
                NLogHelper.LogDebug("获取AP隔离状态失败");
            }
            DecrementLoadingCount();
        }

        private void OnGetApStatuResult(ResultData<APStatu> info)
        {
            if (info != null && info.IsSuccess)
            {
                // Success writes the device's enable flag to both the switch and its backup.
                IsAPOpenBack = IsAPOpen = info.Data.enable;
                NLogHelper.LogDebug("获取AP状态成功:" + IsAPOpen);
            }
            else
            {
                IsAPOpenBack = IsAPOpen = false;
                NLogHelper.LogDebug("获取AP状态失败");
            }
            DecrementLoadingCount();
        }

        private void OnGetApInfoResult(ResultData<WifiApDescription> info)
        {
            if (info != null && info.IsSuccess)
            {
                // In each chained assignment, the Back property receives the assigned value
                // itself, not what the setter kept, so a name the Name setter refuses still lands
                // in NameBack. The channel is looked up in the current ChannelList by ChannelId
                // and becomes null if absent. If the device channel list arrives later,
                // onLoadAPInfo keeps this selection by value.
                _isSettingPassword = true;
                _apInfo = info.Data;
                NameBack = Name = _apInfo.AliasName;
                PassWordBack = PassWord = _apInfo.Password;
                ChannelBack = Channel = ChannelList?.FirstOrDefault(x => x.Mvalue == info.Data.ChannelId);
                // The suffix is kept so OnApply can send it back unchanged.
                _suffix = _apInfo.Suffix;

                NLogHelper.LogDebug("获取AP信息成功");
                _isSettingPassword = false;
            }
            else
            {
                // A failed account read turns the AP switch off on screen without touching
                // IsAPOpenBack.
                IsAPOpen = false;
                NLogHelper.LogDebug("获取AP信息解析失败");
            }
            DecrementLoadingCount();
        }


        /// <summary>
        /// WiFi开关
        /// </summary>
        public ICommand APStatuOper
        {
            get
            {
                return new DelegateCommand<object>(OnAPStatuOper, (arg) => { return true; });
            }
        }

        /// <summary>
        /// Sends the current IsAPOpen to the device. Both the cancel path and a failed send invert
        /// IsAPOpen to undo the toggle.
        /// </summary>
        private void OnAPStatuOper(object obj)
        {
            if (DeviceModel != null)
            {
                // Type 1 checks whether the app reaches the device through its access point. If it
                // does, the new switch state is sent only after confirmation.
                if (IsSpecificConnection(1))
                {
                    ShowDialogWindow(DialogType.Warning,
                        ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarning"),
                        ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarningmsg"),
                        confirmCallback: () =>
                        {
                            NLogHelper.LogDebug("用户确认更改Wi-Fi");
                            NetWorkService.Instance.SetApStatu(new APStatu { enable = IsAPOpen }, OnSetAPStatuResult);
                        },
                        cancelCallback: () =>
                        {
                            NLogHelper.LogDebug("用户取消更改Wi-Fi");
                            // Cancel inverts IsAPOpen, putting the switch back to the state it
                            // showed before the click.
                            IsAPOpen = !IsAPOpen;
                        });
                }
                else
                {
                    NetWorkService.Instance.SetApStatu(new APStatu { enable = IsAPOpen }, OnSetAPStatuResult);
                }

            }
            else
            {
                NLogHelper.LogDebug("未选中设备，无法设置AP开关");
            }


        }
        /// <summary>
        /// 设置WiFi开关
        /// </summary>
        /// <param name="obj"></param>
        private void OnSetAPStatuResult(ResultData<APStatu> obj)
        {
            // On success, the backup follows the new state. On failure, IsAPOpen is inverted and
            // the error text is chosen from the result code. This handler also receives the switch
            // result sent by SetAPInfo.
            if (obj != null && obj.IsSuccess)
            {
                NLogHelper.LogDebug("设置AP开关成功:" + IsAPOpen);
                IsAPOpenBack = IsAPOpen;
            }
            else
            {
                NLogHelper.LogDebug("设置AP开关失败");
                IsAPOpen = !IsAPOpen;
                if (obj?.Code == -1004)
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("ScreenCtl_SetErrorTimeout"), ResultType.Error, 3);
                }
                else
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("ScreenCtl_SetReturnErrorCode"), ResultType.Error, 3);
                }
            }
        }

        /// <summary>
        /// WiFi隔离操作命令
        /// </summary>
        public ICommand ApWallStatuOper
        {
            get { return new DelegateCommand<object>(OnApWallStatuOper, (arg) => { return true; }); }
        }
        /// <summary>
        /// WiFi隔离修改
        /// </summary>
        /// <param name="obj"></param>
        private void OnApWallStatuOper(object obj)
        {
            // Same confirm-then-send flow as the AP switch, using IsApWallOpen; cancel or a failed
            // send inverts the toggle again.
            if (IsSpecificConnection(1))
            {
                ShowDialogWindow(DialogType.Warning,
                        ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarning"),
                        ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarningmsg"),
                        confirmCallback: () =>
                        {
                            NLogHelper.LogDebug("用户确认更改AP隔离状态");
                            NetWorkService.Instance.SetApWallStatu(new ApWallStatu { state = IsApWallOpen }, OnSetAPWallStatuResult);
                        },
                        cancelCallback: () =>
                        {
                            NLogHelper.LogDebug("用户取消更改AP隔离状态");
                            IsApWallOpen = !IsApWallOpen;
                        });
            }
            else
            {
                NetWorkService.Instance.SetApWallStatu(new ApWallStatu { state = IsApWallOpen }, OnSetAPWallStatuResult);
            }

        }
        /// <summary>
        /// WiFi隔离修改
        /// </summary>
        /// <param name="obj"></param>
        private void OnSetAPWallStatuResult(ResultData<ApWallStatu> obj)
        {
            // Success moves the backup to the new state, so the AP comparison no longer counts it
            // as changed.
            if (obj != null && obj.IsSuccess)
            {
                NLogHelper.LogDebug("设置AP隔离状态成功:" + IsApWallOpen);
                IsApWallOpenBack = IsApWallOpen;
            }
            else
            {
                NLogHelper.LogDebug("设置AP隔离状态失败");
                IsApWallOpen = !IsApWallOpen;
                if (obj?.Code == -1004)
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("ScreenCtl_SetErrorTimeout"), ResultType.Error, 3);
                }
                else
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("ScreenCtl_SetReturnErrorCode"), ResultType.Error, 3);
                }
            }
        }

        /// <summary>
        /// 应用AP参数命令
        /// </summary>
        public ICommand Apply
        {
            get { return new DelegateCommand<object>(OnApply, (arg) => { return true; }); }
        }

        public void OnApply(object obj)
        {
            // The checks run in order, and the first failure shows its message and stops: name
            // characters, password length, then password composition. Nothing is sent without a
            // device.
            if (DeviceModel != null)
            {
                // viewrule is only inserted into the composition error text; the regex below is
                // what enforces the rule.
                string viewrule = "~ ! @ # $ % ^ & * - _ + =";
                // The trimmed name may contain letters, digits, combining marks, spaces, the
                // symbols ~ ! @ # $ ^ & - _ + = and the dot. Each regex here has a one-second
                // timeout. Example: Hall A-1 passes, while any name containing % fails.
                Regex ssidRegex = new Regex("^[\\p{L}\\p{N}\\p{M} ~!@#\\$^&\\-_+=.]+$", RegexOptions.None, TimeSpan.FromSeconds(1));
                if (!ssidRegex.IsTryMatch(Name.Trim()))
                {
                    NLogHelper.LogError("AP名称校验失败");
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("CommonRenameFailed4"),
                                                  ResultType.Error, 3);
                    return;
                }
                // Length rule of 8 to 24 characters. The dot matches any character except a
                // newline, so the content itself is checked separately below.
                Regex passwordLengthRegex = new Regex("^.{8,24}$", RegexOptions.None, TimeSpan.FromSeconds(1));
                if (!passwordLengthRegex.IsTryMatch(PassWord))
                {
                    NLogHelper.LogError("AP密码长度校验失败");
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("ScreenCtl_APPWDLength"),
                                 ResultType.Error, 3);
                    return;
                }

                // The password needs at least one letter, one digit and one of ~!@#$%^&*-_+=, and
                // may contain only these characters. Example: abcd1234 fails for lacking a symbol
                // and abcd123! passes. A space or a dot fails here even though the PassWord setter
                // accepts both.
                Regex passwordRegex = new Regex("^(?=.*[A-Za-z])(?=.*\\d)(?=.*[~!@#$%^&*\\-_+=])[A-Za-z\\d~!@#$%^&*\\-_+=]{8,24}$", RegexOptions.None, TimeSpan.FromSeconds(1));
                if (!passwordRegex.IsTryMatch(PassWord))
                {
                    NLogHelper.LogError("AP密码数据校验失败");
                    ResultBox.Instance.ShowResult(
                         string.Format(ResourceDictionaryManager.GetResource("ScreenCtl_APPWDrule"), viewrule),
                         ResultType.Error, 3);
                    return;
                }

                // The trimmed name is written back through the setter, then the request is built
                // from the backing fields; the password is sent untrimmed.
                Name = Name.Trim();
                _apInfo = new WifiApDescription(_name, _passWord);

                // The channel is sent only when one is selected, and the suffix read by
                // OnGetApInfoResult is passed back when present.
                if (Channel != null)
                {
                    _apInfo.ChannelId = Channel.Mvalue;
                }
                if (_suffix != null)
                {
                    _apInfo.Suffix = _suffix;
                }
                // Type 1 is the access-point link. If the app uses it, the account is sent only
                // after the warning is confirmed, and cancel leaves the form edited.
                if (IsSpecificConnection(1))
                {
                    ShowDialogWindow(DialogType.Warning,
                        ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarning"),
                        ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarningmsg"),
                        confirmCallback: () =>
                        {
                            SetAPInfo();
                        },
                        cancelCallback: () =>
                        {
                            NLogHelper.LogDebug("用户取消更改Wi-Fi");
                        });
                }
                else
                {
                    SetAPInfo();
                }
            }
        }

        private void SetAPInfo()
        {
            // Spins and disables Apply, then sends the AP on/off state and the account as two
            // separate requests. The switch result goes to OnSetAPStatuResult and the account
            // result to the lambda below.
            IsAPBtnRotating = true;
            IsAPBtnEnabled = false;
            NLogHelper.LogDebug("用户确认更改Wi-Fi");
            NetWorkService.Instance.SetApStatu(new APStatu { enable = IsAPOpen }, OnSetAPStatuResult);
            NetWorkService.Instance.SetWifiApAccount(_apInfo, (result) =>
            {
                IsAPBtnRotating = false;
                if (result != null && result.IsSuccess)
                {
                    NLogHelper.LogDebug("设置AP信息成功");
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetSuccessTip"), ResultType.Success, 3);
                    // On success, name, password and channel become the new baseline; Apply stays
                    // disabled from the start of this method.
                    NameBack = Name;
                    PassWordBack = PassWord; 
                    ChannelBack = Channel;
                }
                else
                {
                    IsAPBtnEnabled = true;
                    NLogHelper.LogDebug("设置AP信息失败");
                    switch (result?.Code)
                    {
                        case -1004:
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("ScreenCtl_SetErrorTimeout"), ResultType.Error, 3);
                            break;
                        // Result code 3 restores the name from NameBack and shows the
                        // ApNameLengthExceedsLimit text. Apply is re-enabled for every failure.
                        case 3:
                            Name = NameBack;
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("ApNameLengthExceedsLimit"), ResultType.Error, 3);
                            break;
                        default:
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("ScreenCtl_SetReturnErrorCode"), ResultType.Error, 3);
                            break;
                    }
                }
            });
        }
        #endregion

        /// <summary>
        /// 获取信道列表
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<MemberValue> GetChannelList()
        {
            // Fixed channel list used until a device supplies its own. The first entry is labelled
            // automatic with Mvalue 13, followed by channels 1 to 11, so no two entries share an
            // Mvalue.
            return new ObservableCollection<MemberValue>
            {
                new MemberValue {Member=ResourceDictionaryManager.GetResource("ScreenCtl_APauto"), Svalue="13", Mvalue=13},
                new MemberValue {Member="1", Svalue="1", Mvalue=1},
                new MemberValue {Member="2", Svalue="2", Mvalue=2},
                new MemberValue {Member="3", Svalue="3", Mvalue=3},
                new MemberValue {Member="4", Svalue="4", Mvalue=4},
                new MemberValue {Member="5", Svalue="5", Mvalue=5},
                new MemberValue {Member="6", Svalue="6", Mvalue=6},
                new MemberValue {Member="7", Svalue="7", Mvalue=7},
                new MemberValue {Member="8", Svalue="8", Mvalue=8},
                new MemberValue {Member="9", Svalue="9", Mvalue=9},
                new MemberValue {Member="10", Svalue="10", Mvalue=10},
                new MemberValue {Member="11", Svalue="11", Mvalue=11},
            };
        }


        public ObservableCollection<MemberValue> GetApPowerModeType()
        {
            // Power modes keyed by Mvalue. OnGetApPowerInfoResult matches the device value against
            // these and falls back to the Mvalue 0 entry on failure.
            return new ObservableCollection<MemberValue>
            {
                new MemberValue {Member=ResourceDictionaryManager.GetResource("ScreenCtl_APgeneral") , Mvalue=0},
                new MemberValue {Member=ResourceDictionaryManager.GetResource("ScreenCtl_APJIS"), Mvalue=1},
            };
        }
        #endregion
        #endregion
        #region 4G
        /// <summary>
        /// 设备界面初始化时，是否有4G功能
        /// </summary>
        private void OnLoadFourG()
        {
            // The 4G section is shown only for a device whose supported-function config exists and
            // sets the Mobile flag; a group or a missing config hides it.
            if (DeviceModel is TreeDeviceItemModel deviceModel && deviceModel.DeviceModel.SFConfig != null)
            {
                IsShow4G = deviceModel.DeviceModel.SFConfig.ConfigInfo.Network.Mobile;
            }
            else
            {
                IsShow4G = false;
            }
        }
        public bool IsShow4G
        {
            get { return _isShow4G; }
            set { SetProperty(ref _isShow4G, value); }
        }
        #endregion

        #region GPS

        /// <summary>
        /// GPS 是否存在
        /// </summary>
        public bool IsGPSExsit 
        {
            get { return _isGPSExsit; }
            set { SetProperty(ref _isGPSExsit, value); }
        }
        /// <summary>
        /// GPS是否正在读取
        /// </summary>
        public bool IsGPSReading
        {
            get { return _isGPSReading; }
            set { SetProperty(ref _isGPSReading, value); }
        }
        /// <summary>
        /// GPS数据
        /// </summary>
        public WSGpsInfo WSGpsModel
        {
            get { return _wsGpsModel; }
            set { SetProperty(ref _wsGpsModel, value); }
        }

        private bool IsGPSSupport()
        {
            // True only for a selected device whose supported-function config exists and sets the
            // TimeControl GPS flag.
            if (DeviceModel != null)
            {
                if (DeviceModel is TreeDeviceItemModel deviceModel)
                {
                    SupportedFunctionConfig sfConfig = deviceModel.DeviceModel.SFConfig;
                    if (sfConfig != null)
                    {
                        return sfConfig.ConfigInfo.TimeControl.GPS;
                    }
                }

            }
            return false;
        }

        private void LoadGPSInfo()
        {
            // Without GPS support, nothing is read and IsGPSReading keeps its value.
            IsGPSExsit = IsGPSSupport();
            if (!IsGPSExsit)
                return;
            IsGPSReading = true;
            WSGpsModel = new WSGpsInfo();
            // The task is not awaited: this method returns at once, and GetGPSDataSync later
            // clears IsGPSReading and subscribes.
            GetGPSDataSync();
        }

        private async Task GetGPSDataSync()
        {

            // The || short-circuits, so no GPS request is sent when support is gone. Either
            // failure clears the reading flag and skips the subscription.
            if (!IsGPSExsit || !await GetGPSInfo())
            {
                NLogHelper.LogError("GetGPSInfo Failed！");
                IsGPSReading = false;
                return;
            }

            NLogHelper.LogDebug("GetGPSInfo Success");
            IsGPSReading = false;
            // Live updates are subscribed only after the first read has succeeded.
            SubscribeGPSData();
        }


        private Task<bool> GetGPSInfo()
        {
            // Wraps the callback-based service call in a task. The callback completes it with true
            // after storing the data, or otherwise with false. If the callback is never invoked,
            // the task never completes and GetGPSDataSync keeps waiting.
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            NetWorkService.Instance.GetGPSInfo(
                (result) =>
                {
                    if (result != null && result.IsSuccess && result.Data != null)
                    {
                        NLogHelper.LogDebug("回读GPS数据成功！");
                        // The first reading replaces WSGpsModel before the task completes, so the
                        // page shows it before any live message arrives.
                        WSGpsModel = result.Data;
                        tcs.SetResult(true);
                        return;
                    }
                    NLogHelper.LogError("回读GPS数据失败");
                    tcs.SetResult(false);
                });
            return tcs.Task;
        }

        private void SubscribeGPSData()
        {
            // Support is checked again because the selected device may have changed while the
            // first read was pending.
            IsGPSExsit = IsGPSSupport();
            if (!IsGPSExsit)
                return;
            DeviceWebSocketService.Instance.Subscribe(MessageTopic.monitor_gps_data, true,
                (topic, sn, data) =>
                                     {
                                         // Messages from other devices are dropped by comparing
                                         // the sender's serial number with the selected device's.
                                         if (DeviceModel?.SN != sn)
                                         {
                                             NLogHelper.LogDebug("收到消息:GPS message，TreeDeviceItemModel?.SN != sn");
                                             return;
                                         }
                                         if (topic == MessageTopic.monitor_gps_data.ToString())
                                         {
                                             // The payload is UTF-8 JSON in a WSMessage envelope.
                                             // A missing envelope or missing data is logged and
                                             // ignored; otherwise the data replaces WSGpsModel.
                                             var json = Encoding.UTF8.GetString(data.ToArray());
                                             NLogHelper.LogDebug("收到消息:GPS message=" + json);
                                             var wsMessage = iJsonConvert.DeserializeObject< WSMessage < WSGpsInfo >> (json);
                                             if (wsMessage == null)
                                             {
                                                 NLogHelper.LogError("GPS message == null");
                                                 return;
                                             }
                                             if (wsMessage.data == null)
                                             {
                                                 NLogHelper.LogError("GPS wsGpsInfo == null");
                                                 return;
                                             }
                                             WSGpsModel = wsMessage.data;
                                         }
                                     }, "");

        }

        #endregion

        #region WLan

        public bool IsWifiOpen
        {
            get { return _isWifiOpen; }
            set { SetProperty(ref _isWifiOpen, value); }
        }

        /// <summary>
        /// 判断已连接WiFi为空
        /// </summary>
        public bool IsWifiListConnectEmpty
        {
            get { return _iswifilistConnectempty; }
            // Starts true, so the connected area shows as empty before the first scan arrives.
            set { SetProperty(ref _iswifilistConnectempty, value); }
        }

        /// <summary>
        /// 当前已连接的Wi-Fi
        /// </summary>
        public ObservableCollection<WifiConfigInfo> WifiListConnect
        {
            get { return _wifiListConnect; }
            set { SetProperty(ref _wifiListConnect, value); }
        }

        /// <summary>
        /// 所有可用WiFi列表
        /// </summary>
        public ObservableCollection<WifiConfigInfo> WifiList
        {
            get { return _wifiList; }
            set { SetProperty(ref _wifiList, value); }
        }
        /// <summary>
        /// 定义一个事件，用于通知WiFi列表的变化
        /// </summary>
        public static event EventHandler<List<WifiConfigInfo>> WifiListChanged;


        /// <summary>
        /// 当前选中的WiFi
        /// </summary>
        public WifiConfigInfo WifiConfigInfo
        {
            get { return _wifiConfigInfo; }
            set
            {
                // Logs only when the selection actually changes.
                if (SetProperty(ref _wifiConfigInfo, value))
                {
                    NLogHelper.LogDebug("当前选中wifi信息通知" + _wifiConfigInfo);
                }
            }
        }

        /// <summary>
        /// DataGrid右键是否显示
        /// </summary>
        public Visibility IsVisible
        {
            get { return _isVisible; }
            set { SetProperty(ref _isVisible, value); }
        }

        public PostChannel TerminalPostChannel
        {
            get { return _terminalPostChannel; }
            set { SetProperty(ref _terminalPostChannel, value); }
        }
        /// <summary>
        /// 连接菜单
        /// </summary>
        public Visibility ConnectVisibleValue
        {
            get { return _connectVisibleValue; }
            // The grid handlers set this together with DisConnectVisibleValue, so once they get
            // past their checks exactly one of Connect and Disconnect is visible for the selected
            // row.
            set { SetProperty(ref _connectVisibleValue, value); }
        }

        /// <summary>
        /// 断开连接菜单
        /// </summary>
        public Visibility DisConnectVisibleValue
        {
            get { return _disConnectVisibleValue; }
            set { SetProperty(ref _disConnectVisibleValue, value); }
        }
        public Visibility ForgetPWVisibleValue
        {
            get { return _forgetPWVisibleValue; }
            set { SetProperty(ref _forgetPWVisibleValue, value); }
        }

        /// <summary>
        /// WiFi过滤关键字
        /// </summary>
        public string WIFIFilter
        {
            get { return _wifiFilter; }
            set
            {
                // A changed filter triggers an immediate list request instead of waiting for the
                // next poll; UpdateWiFiList applies the filter when it rebuilds the lists.
                if (SetProperty(ref _wifiFilter, value))
                {
                    NetWorkService.Instance.GetWifiList((result) =>
                    {
                        if (result != null && result.IsSuccess)
                        {
                            UpdateWiFiList(result.Data.WifiList);
                            NLogHelper.LogDebug("获取WIFI列表成功:" + result.Data.WifiList.Count);
                        }
                        else
                        {
                            NLogHelper.LogDebug("获取WIFI列表失败");
                        }
                    });
                }
            }
        }

        /// <summary>
        /// 判断WiFiList列表是否为空
        /// </summary>
        public bool IsWifiListEmpty
        {
            get { return _iswifilistempty; }
            set { SetProperty(ref _iswifilistempty, value); }
        }

        /// <summary>
        /// 获取Wi-Fi过滤关键字
        /// </summary>
        /// <param name="filter"></param>
        public void SetWIFIFilter(string filter)
        {
            // Goes through the WIFIFilter setter, so an unchanged value sends no request.
            WIFIFilter = filter;
        }

        /// <summary>
        /// wifi参数是否可以应用
        /// </summary>
        public bool IsWIFIBtnEnabled
        {
            get { return _isWIFIBtnEnabled; }
            set { SetProperty(ref _isWIFIBtnEnabled, value); }
        }
        /// <summary>
        /// WIFI按钮是否旋转
        /// </summary>
        public bool IsWIFIBtnRotating
        {
            get { return _isWIFIBtnRotating; }
            set { SetProperty(ref _isWIFIBtnRotating, value); }
        }
        /// <summary>
        /// WIFI数据是否加载
        /// </summary>
        public bool IsWIFILoading
        {
            get { return _isWIFILoading; }
            set { SetProperty(ref _isWIFILoading, value); }
        }

        /// <summary>
        /// wifi加载失败标识
        /// </summary>
        public bool IsWIFIError
        {
            get { return _isWIFIError; }
            set { SetProperty(ref _isWIFIError, value); }
        }

        /// <summary>
        /// wifi加载失败提示
        /// </summary>
        public string WIFIErrorMsg
        {
            get { return _WIFIErrorMsg; }
            set { SetProperty(ref _WIFIErrorMsg, value); }
        }

        public void OnLoadWIFI()
        {
            // Reads only the Wi-Fi on/off state; the scan list comes from the polling loop.
            // OpenState 1 shows the switch on and any other value off. A failed read shows off,
            // with an error text chosen from the result code.
            if (DeviceModel != null)
            {
                IsWIFIError = false;
                IsWIFILoading = true;
                NetWorkService.Instance.GetWifiEnabled((result) =>
                {

                    IsWIFILoading = false;
                    if (result != null && result.IsSuccess)
                    {
                        IsWIFIError = false;
                        NLogHelper.LogDebug("获取WIFI状态成功");
                        IsWifiOpen = result.Data.OpenState == 1;
                    }
                    else
                    {
                        IsWIFIError = true;
                        NLogHelper.LogDebug("获取WIFI状态失败");
                        IsWifiOpen = false;

                        if (result?.Code == -1004)
                        {
                            WIFIErrorMsg = ResourceDictionaryManager.GetResource("ScreenCtl_GetNoResponse");
                        }
                        else
                        {
                            WIFIErrorMsg = ResourceDictionaryManager.GetResource("ScreenCtl_GetResponseError");
                        }
                    }
                });
            }

        }


        private void UpdateWiFiList(List<WifiDescription> wifiListInfo)
        {
            // Called from both the polling worker and the filter setter, so the rebuild is posted
            // to the dispatcher without waiting.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                ObservableCollection<WifiConfigInfo> wifiLists = new ObservableCollection<WifiConfigInfo>();
                ObservableCollection<WifiConfigInfo> wifiListsConnect = new ObservableCollection<WifiConfigInfo>();
                List<WifiConfigInfo> wifiConfig = new List<WifiConfigInfo>();
                // Networks are walked in SSID order. A connected one goes into the connected list
                // and is also inserted at the front of the full list, so several connected
                // networks end up at the top in reverse order. Example: connected B and D with
                // others A and C gives D, B, A, C.
                foreach (var wifiInfo in wifiListInfo.OrderBy(X => X.SSID))
                {
                    WifiConfigInfo wifiModel = new WifiConfigInfo(wifiInfo.SSID, wifiInfo.Security, wifiInfo.Level, wifiInfo.Security, wifiInfo.State);
                    wifiConfig.Add(wifiModel);
                    if (wifiModel.State == AccessPointState.Connected)
                    {
                        //已连接WIFI列表
                        NLogHelper.LogDebug("WIFI:" + wifiInfo.SSID + ";WIFI状态:" + wifiInfo.State);
                        wifiListsConnect.Add(wifiModel);
                        wifiLists.Insert(0, wifiModel);
                    }
                    else
                    {
                        if (wifiModel.State == AccessPointState.Configured)
                        {
                            NLogHelper.LogDebug("WIFI:" + wifiInfo.SSID + ";WIFI状态:" + wifiInfo.State);
                        }

                        wifiLists.Add(wifiModel);
                    }

                }
                // The static event receives the full list with a null sender, before any
                // filtering.
                WifiListChanged?.Invoke(null, wifiConfig);

                #region 列表刷新显示

                //已连接WIFI列表--不需要每次更新UI
                if (wifiListsConnect.Count > 0)
                {
                    //按WIFI名称过滤
                    if (string.IsNullOrEmpty(WIFIFilter))
                    {
                        WifiListConnect = wifiListsConnect;
                    }
                    else
                    {
                        // Filtering is a case-insensitive substring match on the network name; an
                        // empty filter keeps the whole list.
                        WifiListConnect = new ObservableCollection<WifiConfigInfo>
                        (wifiListsConnect.Where(x => x.Name.ToLower().Contains(WIFIFilter.ToLower())));
                    }

                }
                else
                {
                    WifiListConnect = wifiListsConnect;
                }
                // The empty flags are computed after filtering, so a filter that matches nothing
                // also counts as empty.
                IsWifiListConnectEmpty = WifiListConnect == null || !(WifiListConnect.Count > 0);
                NLogHelper.LogDebug("WIFI已连接是否为空>>>:" + IsWifiListConnectEmpty);

                //WIFI可连接列表
                if (wifiLists.Count > 0)
                {
                    //按WIFI名称过滤
                    if (string.IsNullOrEmpty(WIFIFilter))
                    {
                        WifiList = wifiLists;
                    }
                    else
                    {
                        WifiList = new ObservableCollection<WifiConfigInfo>
                        (wifiLists.Where(x => x.Name.ToLower().Contains(WIFIFilter.ToLower())));
                    }
                }
                IsWifiListEmpty = WifiList == null || !(WifiList.Count > 0);
                #endregion
            });
        }
        /// <summary>
        /// load wifi 信息命令
        /// </summary>
        public ICommand LoadWIFI
        {
            get { return new DelegateCommand<object>(OnLoadWIFI, (arg) => { return true; }); }
        }
        /// <summary>
        /// 获取WIFI设置
        /// </summary>
        /// <param name="obj"></param>
        public void OnLoadWIFI(object obj)
        {
            OnLoadWIFI();
        }

        /// <summary>
        /// 应用wifi命令
        /// </summary>
        public ICommand ApplyWIFI
        {
            get { return new DelegateCommand<object>(OnApplyWIFI, (arg) => { return true; }); }
        }

        /// <summary>
        /// 设置WIFI设置
        /// </summary>
        /// <param name="obj"></param>
        public void OnApplyWIFI(object obj)
        {
            // Sends the current IsWifiOpen. When the app reaches the device over WLAN (type 2),
            // the user confirms first, and cancel inverts IsWifiOpen to undo the toggle.
            if (DeviceModel != null)
            {
                if (IsSpecificConnection(2))
                {
                    ShowDialogWindow(DialogType.Warning,
                        ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarning"),
                        ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarningmsg"),
                        confirmCallback: () =>
                        {
                            SetWifiEnabled();
                        },
                        cancelCallback: () =>
                        {
                            NLogHelper.LogDebug("用户取消更改Wi-Fi开关");
                            IsWifiOpen = !IsWifiOpen;
                        });
                }
                else
                {
                    SetWifiEnabled();
                }
            }
        }



        private void SetWifiEnabled()
        {
            NLogHelper.LogDebug("用户确认更改Wi-Fi开关");
            // Shows loading and a spinning button during the request. On failure, IsWifiOpen is
            // inverted back and the error text follows the result code.
            IsWIFILoading = true;
            IsWIFIBtnRotating = true;
            NetWorkService.Instance.SetWifiEnabled(IsWifiOpen, (result) =>
            {
                IsWIFILoading = false;
                IsWIFIBtnRotating = false;
                if (result != null && result.IsSuccess)
                {
                    NLogHelper.LogDebug("设置WIFI开关成功");
                }
                else
                {
                    NLogHelper.LogDebug("设置WIFI开关失败");
                    IsWifiOpen = !IsWifiOpen;
                    if (result?.Code == -1004)
                    {
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("ScreenCtl_SetErrorTimeout"), ResultType.Error, 3);
                    }
                    else
                    {
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("ScreenCtl_SetReturnErrorCode"), ResultType.Error, 3);
                    }
                }
            });
        }

        /// <summary>
        /// ToggleButtonWIFI开关
        /// </summary>
        public ICommand IsCheckedClick
        {
            get
            {
                return new DelegateCommand<object>(OnDisplayWifiNetwork, (arg) => { return true; });
            }
        }

        /// <summary>
        /// ToggleButtonWIFI开关：关闭WIFI
        /// </summary>
        /// <param name="arg"></param> 
        public void OnDisplayWifiNetwork(object arg)
        {
            // Asks the device to turn Wi-Fi off regardless of what the toggle shows, and sets
            // IsWifiOpen to false only once the device confirms. This path has no confirmation
            // dialog.
            if (DeviceModel != null)
            {
                NetWorkService.Instance.SetWifiEnabled(false, (result) =>
                {
                    if (result != null && result.IsSuccess)
                    {
                        NLogHelper.LogDebug("关闭WIFI成功");
                        IsWifiOpen = false;
                    }
                    else
                    {
                        NLogHelper.LogDebug("关闭WIFI失败");
                        if (result?.Code == -1004)
                        {
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("ScreenCtl_SetErrorTimeout"), ResultType.Error, 3);
                        }
                        else
                        {
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("ScreenCtl_SetReturnErrorCode"), ResultType.Error, 3);
                        }
                    }
                });
            }
        }
        #endregion
        #region DataGrid右键操作
        /// <summary>
        /// 命令绑定DataGrid的右键控件命令
        /// </summary>
        public ICommand DataGridSelectionChanged
        {
            get
            {
                return new DelegateCommand<object>(OnDataGridSelectionChanged, (arg) => { return true; });
            }
        }

        private void OnDataGridSelectionChanged(object obj)
        {

            // Acts on the newly selected row. A connected row only switches the menu to
            // Disconnect. A configured row connects at once with an empty password and its stored
            // security. Other rows connect directly when their security contains NONE, or open the
            // login dialog otherwise; both ask for confirmation first when the app talks to the
            // device over WLAN.
            if (WifiConfigInfo == null || WifiList.Count <= 0)
                return;
            if (WifiConfigInfo.State == AccessPointState.Connected)
            {
                DisConnectVisibleValue = Visibility.Visible;
                ConnectVisibleValue = Visibility.Collapsed;
            }
            else if (WifiConfigInfo.State == AccessPointState.Configured)
            {
                DisConnectVisibleValue = Visibility.Collapsed;
                ConnectVisibleValue = Visibility.Visible;
                    if (WifiConfigInfo != null)
                    {
                        NLogHelper.LogDebug($"连接WIFI【{WifiConfigInfo.Name}】开始");
                        // The result callbacks read WifiConfigInfo when they run, so the logged
                        // name is whatever is selected at that moment.
                        NetWorkService.Instance.TryConnect(WifiConfigInfo.Name, password: "", hiddenSSID: false, security: WifiConfigInfo.Security,
                            (result) =>
                            {
                                if (result != null && result.IsSuccess)
                                {
                                    NLogHelper.LogDebug($"连接WIFI【{WifiConfigInfo.Name}】成功");
                                }
                                else
                                {
                                    NLogHelper.LogDebug($"连接WIFI【{WifiConfigInfo.Name}】失败");
                                }
                            });
                    }
            }
            else
            {
                DisConnectVisibleValue = Visibility.Collapsed;
                ConnectVisibleValue = Visibility.Visible;
                if (WifiConfigInfo != null)
                {
                    // Security containing NONE is handled as an open network: it connects with an
                    // empty password instead of opening the login dialog.
                    if (WifiConfigInfo.Security.Contains("NONE"))
                    {
                        if (IsSpecificConnection(2))
                        {
                            ShowDialogWindow(DialogType.Warning,
                                ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarning"),
                                ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarningmsg"),
                                confirmCallback: () =>
                                {
                                    NLogHelper.LogDebug($"连接WIFI【{WifiConfigInfo.Name}】开始");
                                    NetWorkService.Instance.TryConnect(WifiConfigInfo.Name, password: "", hiddenSSID: false, security: WifiConfigInfo.Security,
                                        (result) =>
                                        {
                                            if (result != null && result.IsSuccess)
                                            {
                                                NLogHelper.LogDebug($"连接WIFI【{WifiConfigInfo.Name}】成功");
                                            }
                                            else
                                            {
                                                NLogHelper.LogDebug($"连接WIFI【{WifiConfigInfo.Name}】失败");
                                            }
                                        });
                                },
                                cancelCallback: () =>
                                {
                                    NLogHelper.LogDebug("用户取消登录");
                                });
                        }
                        else
                        {
                            NLogHelper.LogDebug($"连接WIFI【{WifiConfigInfo.Name}】开始");
                            NetWorkService.Instance.TryConnect(WifiConfigInfo.Name, password: "", hiddenSSID: false, security: WifiConfigInfo.Security,
                                (result) =>
                                {
                                    if (result != null && result.IsSuccess)
                                    {
                                        NLogHelper.LogDebug($"连接WIFI【{WifiConfigInfo.Name}】成功");
                                    }
                                    else
                                    {
                                        NLogHelper.LogDebug($"连接WIFI【{WifiConfigInfo.Name}】失败");
                                    }
                                });
                        }
                    }
                    else
                    {
                        if (IsSpecificConnection(2))
                        {
                            ShowDialogWindow(DialogType.Warning,
                                ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarning"),
                                ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarningmsg"),
                                    confirmCallback: () =>
                                {
                                    WIFILogin();
                                },
                                    cancelCallback: () =>
                                {
                                    NLogHelper.LogDebug("用户取消登录");
                                }
                                );
                        }
                        else
                        {
                            WIFILogin();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 右键菜单点击显示命令
        /// </summary>
        public ICommand DataGridContextMenuCommand
        {
            get { return new DelegateCommand<object>(OnDataGridContextMenuCommand, (arg) => { return true; }); }
        }

        /// <summary>
        /// Same branching as OnDataGridSelectionChanged, run when the context menu opens. The one
        /// difference is that open networks are sent an empty security string instead of the row's
        /// Security value.
        /// </summary>
        private void OnDataGridContextMenuCommand(object obj)
        {

            if (WifiConfigInfo == null || WifiList.Count <= 0)
                return;
            if (WifiConfigInfo.State == AccessPointState.Connected)
            {
                DisConnectVisibleValue = Visibility.Visible;
                ConnectVisibleValue = Visibility.Collapsed;
            }
            else if (WifiConfigInfo.State == AccessPointState.Configured)  //标识可以被连接
            {
                //WPF当中连接连接可用网络
                DisConnectVisibleValue = Visibility.Collapsed;
                ConnectVisibleValue = Visibility.Visible;
                    if (WifiConfigInfo != null)
                    {
                        NLogHelper.LogDebug($"连接WIFI【{WifiConfigInfo.Name}】开始");
                        NetWorkService.Instance.TryConnect(WifiConfigInfo?.Name, password: "", hiddenSSID: false, WifiConfigInfo.Security,
                            (result) =>
                            {
                                if (result != null && result.IsSuccess)
                                {
                                    NLogHelper.LogDebug($"连接WIFI【{WifiConfigInfo?.Name}】成功");
                                }
                                else
                                {
                                    NLogHelper.LogDebug($"连接WIFI【{WifiConfigInfo?.Name}】失败");
                                }
                            });
                    }
            }
            else
            {
                DisConnectVisibleValue = Visibility.Collapsed;
                ConnectVisibleValue = Visibility.Visible;
                if (WifiConfigInfo != null)
                {
                    if (WifiConfigInfo.Security.Contains("NONE"))
                    {
                        if (IsSpecificConnection(2))
                        {
                            ShowDialogWindow(DialogType.Warning,
                                ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarning"),
                                ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarningmsg"),
                                    confirmCallback: () =>
                                {
                                    NLogHelper.LogDebug($"连接WIFI【{WifiConfigInfo?.Name}】开始");
                                    NetWorkService.Instance.TryConnect(WifiConfigInfo?.Name, password: "", hiddenSSID: false, security: "",
                                        (result) =>
                                        {
                                            if (result != null && result.IsSuccess)
                                            {
                                                NLogHelper.LogDebug($"连接WIFI【{WifiConfigInfo?.Name}】成功");
                                            }
                                            else
                                            {
                                                NLogHelper.LogDebug($"连接WIFI【{WifiConfigInfo.Name}】失败");
                                            }
                                        });
                                },
                                                cancelCallback: () =>
                                                {
                                                    NLogHelper.LogDebug("用户取消登录");
                                                }
                                );
                        }
                        else
                        {
                            NLogHelper.LogDebug($"连接WIFI【{WifiConfigInfo.Name}】开始");
                            NetWorkService.Instance.TryConnect(WifiConfigInfo?.Name, password: "", hiddenSSID: false, security: "",
                                (result) =>
                                {
                                    if (result != null && result.IsSuccess)
                                    {
                                        NLogHelper.LogDebug($"连接WIFI【{WifiConfigInfo?.Name}】成功");
                                    }
                                    else
                                    {
                                        NLogHelper.LogDebug($"连接WIFI【{WifiConfigInfo.Name}】失败");
                                    }
                                });
                        }
                    }
                    else
                    {
                        if (IsSpecificConnection(2))
                        {
                            ShowDialogWindow(DialogType.Warning,
                                ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarning"),
                                ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarningmsg"),
                                confirmCallback: () =>
                                {
                                    WIFILogin();
                                },
                                cancelCallback: () =>
                                {
                                    NLogHelper.LogDebug("用户取消登录");
                                }
                                );
                        }
                        else
                        {
                           WIFILogin();
                        }
                    }
                }
            }
        }

        private void WIFILogin()
        {
            // Opens the password dialog only for a selected network that is not yet connected. The
            // dialog is owned by the main window, sized to it and centred on it, and receives the
            // selected network before ShowDialog blocks until it closes.
            if (WifiConfigInfo != null && WifiConfigInfo.State!=AccessPointState.Connected)
            {
                NLogHelper.LogDebug("用户确认登录");
                WifiLogin wifiLoginView = new WifiLogin();
                wifiLoginView.Owner = Application.Current.MainWindow;
                wifiLoginView.ResizeMode = ResizeMode.CanResize;
                wifiLoginView.Width = Application.Current.MainWindow.ActualWidth;
                wifiLoginView.Height = Application.Current.MainWindow.ActualHeight;

                (wifiLoginView.DataContext as WifiLoginViewModel).UpdateScreenInfo(WifiConfigInfo);
                wifiLoginView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                wifiLoginView.ShowDialog();
            }
            else
            {
                NLogHelper.LogDebug("WIFI未选中或已连接");
            }

        }

        /// <summary>
        /// 右键菜单处理命令
        /// </summary>
        public ICommand MenuItemSelectedCommand
        {
            get { return new DelegateCommand<object>(OnMenuItemSelectedCommand, (arg) => { return true; }); }
        }
        /// <summary>
        /// 右键菜单操作
        /// </summary>
        /// <param name="arg"></param>
        public void OnMenuItemSelectedCommand(object arg)
        {
            // With no selection, the row named by selectedWifi is looked up in WifiList. The loop
            // does not stop at the first match, so the last row with that name wins. With no
            // stored name or an empty list, the command does nothing.
            if (WifiConfigInfo == null)
            {
                if (WifiList.Count > 0)
                {
                    if (selectedWifi != null)
                    {
                        foreach (var item in WifiList)
                        {
                            if (item.Name == selectedWifi)
                            {
                                WifiConfigInfo = item;
                            }
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
            }
            if (WifiConfigInfo != null)
            {
                // The name acted on is remembered for the next call that arrives without a
                // selection.
                selectedWifi = WifiConfigInfo.Name;
            }
            else
            {
                return;
            }
            // The command parameter must be the string 0, 1 or 2. Other numbers only log, and a
            // non-numeric value makes int.Parse throw.
            switch (int.Parse(arg as string))
            {
                //添加开始
                case 0:
                    // Option 0 skips networks that are connected or connecting. Otherwise it asks
                    // for confirmation before opening the login dialog, without the WLAN check the
                    // grid handlers use.
                    if (WifiConfigInfo.State == AccessPointState.Connected || WifiConfigInfo.State == AccessPointState.Connecting)
                    {
                        return;
                    }
                    else
                    {
                        ShowDialogWindow(DialogType.Warning,
                                ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarning"),
                                ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarningmsg"),
                                confirmCallback: () =>
                                {
                                    NLogHelper.LogDebug("用户确认登录");
                                    WifiLogin wifiLoginView = new WifiLogin();
                                    wifiLoginView.Owner = Application.Current.MainWindow;
                                    wifiLoginView.ResizeMode = ResizeMode.CanResize;
                                    wifiLoginView.Width = Application.Current.MainWindow.ActualWidth;
                                    wifiLoginView.Height = Application.Current.MainWindow.ActualHeight;

                                    (wifiLoginView.DataContext as WifiLoginViewModel).UpdateScreenInfo(WifiConfigInfo);
                                    wifiLoginView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                    wifiLoginView.ShowDialog();
                                },
                                        cancelCallback: () =>
                                        {
                                            NLogHelper.LogDebug("用户取消登录");
                                        }
                                );
                    }
                    break;
                //添加结束
                case 1:
                    {
                    NLogHelper.LogDebug($"断开WIFI【{WifiConfigInfo.Name}】开始");

                        // Option 1 disconnects the selected network by name; the result is only
                        // logged.
                        NetWorkService.Instance.Disconnect(WifiConfigInfo.Name, (result) =>
                        {
                            if (result != null && result.IsSuccess)
                            {
                                NLogHelper.LogDebug($"断开WIFI【{WifiConfigInfo.Name}】成功");
                            }
                            else
                            {
                                NLogHelper.LogDebug($"断开WIFI【{WifiConfigInfo.Name}】失败【{result?.Code}】");
                            }
                        });
                        break;
                    }
                case 2:  //忘记密码
                    {
                        // Option 2 calls Forget with DeviceModel.Id; the result is only logged.
                        NetWorkService.Instance.Forget(DeviceModel.Id, (result) =>
                        {
                            if (result != null && result.IsSuccess)
                            {
                                NLogHelper.LogDebug("忘记密码成功");
                            }
                            else
                            {
                                NLogHelper.LogDebug("忘记密码失败");
                            }
                        });
                        break;
                    }
                default:
                    {
                        NLogHelper.LogDebug("未知命令");
                        break;
                    }
            }
        }

        /// <summary>
        /// 右键已连接wifi命令
        /// </summary>
        public ICommand MenuItemConnectedCommand
        {
            get { return new DelegateCommand<object>(OnMenuItemConnectedCommand, (arg) => { return true; }); }
        }
        /// <summary>
        /// 右键已连接wifi
        /// </summary>
        /// <param name="arg"></param>
        public void OnMenuItemConnectedCommand(object arg)
        {
            //已连接wifi右击操作
            if (WifiListConnect != null && WifiListConnect.Count > 0)
            {
                // Disconnects every network in the connected list, asking for confirmation first
                // when the app reaches the device over WLAN. Each iteration declares its own
                // wifiName, so each callback logs the name it was sent for. An empty or null
                // connected list only logs.
                if (IsSpecificConnection(2))
                {
                    ShowDialogWindow(DialogType.Warning,
                        ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarning"),
                        ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarningmsg"),
                        confirmCallback: () =>
                        {
                            
                            for (int i = 0; i < WifiListConnect.Count; i++)
                            {
                                string wifiName = WifiListConnect[i].Name;
                                NLogHelper.LogDebug($"断开WIFI【{wifiName}】开始");

                                NetWorkService.Instance.Disconnect(WifiListConnect[i].Name, (result) =>
                                {
                                    if (result != null && result.IsSuccess)
                                    {
                                        // Each successful disconnect shows its own success box, so
                                        // two connected networks produce two messages.
                                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("ScreenCtl_DisconnectWIFI"), ResultType.Success, 3);
                                        NLogHelper.LogDebug($"断开WIFI【{wifiName}】成功");
                                    }
                                    else
                                    {
                                        NLogHelper.LogDebug($"断开WIFI【{wifiName}】失败");
                                    }
                                });
                            }
                        },
                        cancelCallback: () =>
                        {
                            NLogHelper.LogDebug("用户取消更改Wi-Fi开关");
                            IsWifiOpen = !IsWifiOpen;
                        });
                    
                }
                else
                {
                    
                    for (int i = 0; i < WifiListConnect.Count; i++)
                    {
                        string wifiName = WifiListConnect[i].Name;
                        NLogHelper.LogDebug($"断开WIFI【{wifiName}】开始");

                        NetWorkService.Instance.Disconnect(WifiListConnect[i].Name, (result) =>
                        {
                            if (result != null && result.IsSuccess)
                            {
                                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("ScreenCtl_DisconnectWIFI"), ResultType.Success, 3);
                                NLogHelper.LogDebug($"断开WIFI【{wifiName}】成功");
                            }
                            else
                            {
                                NLogHelper.LogDebug($"断开WIFI【{wifiName}】失败");
                            }
                        });
                    }
                }
                   
                
                
            }
            else
            {
                NLogHelper.LogDebug("断开连接,没有已连接的WIFI");
            }
        }

        /// <summary>
        /// 添加其他WiFi
        /// </summary>
        public ICommand AddOtherWifi
        {
            get { return new DelegateCommand<object>(OnAddOtherWifi, (arg) => { return true; }); }
        }

        /// <summary>
        /// 添加其他WiFi
        /// </summary>
        /// <param name="arg"></param>
        public void OnAddOtherWifi(object arg)
        {
            // Opens the modal dialog for joining a network that is not in the list. The selected
            // device is passed to the dialog's view model, and the window is sized to and centred
            // on the main window.
            if (DeviceModel != null)
            {
                WiFiConnect wifiConnect = new WiFiConnect();
                wifiConnect.Owner = Application.Current.MainWindow;
                wifiConnect.ResizeMode = ResizeMode.CanResize;
                wifiConnect.Width = Application.Current.MainWindow.ActualWidth;
                wifiConnect.Height = Application.Current.MainWindow.ActualHeight;
                (wifiConnect.DataContext as WiFiConnectVM).deviceMpdel = DeviceModel;
                wifiConnect.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                wifiConnect.ShowDialog();
            }
        }
        #endregion
        #region 网络检测
        public ObservableCollection<NetworkDetectInfo> NetworkDetectInfoList
        {
            get { return _networkDetectInfoList; }
            set
            {
                // When a different collection is assigned, the collection handler is attached to
                // it and both buttons are recomputed. Row handlers are attached only as rows are
                // added through CollectionChanged.
                if (SetProperty(ref _networkDetectInfoList, value))
                {
                    ClearNetworkDetectInfoListHandlers();
                    _networkDetectInfoList.CollectionChanged += NetworkDetectInfoList_CollectionChanged;
                    CheckBtnEnable();
                }
            }
        }
        private void ClearNetworkDetectInfoListHandlers()
        {
            foreach (var item in _networkDetectInfoList)
            {
                // Detaches the row handler from each row currently in _networkDetectInfoList.
                item.PropertyChanged -= NetworkDetectInfo_PropertyChanged;
            }
        }

        private void NetworkDetectInfoList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Keeps row handlers in step with membership: removed rows are unhooked and added rows
            // hooked, so edits to Enable, Address or IsURLEdit on listed rows recompute the
            // buttons. Every collection change also rechecks them.
            if (e.OldItems != null)
            {
                foreach (NetworkDetectInfo item in e.OldItems)
                {
                    item.PropertyChanged -= NetworkDetectInfo_PropertyChanged;
                }
            }

            if (e.NewItems != null)
            {
                foreach (NetworkDetectInfo item in e.NewItems)
                {
                    item.PropertyChanged += NetworkDetectInfo_PropertyChanged;
                }
            }

            CheckBtnEnable();
        }

        private void NetworkDetectInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other row properties, such as ValidError, do not trigger a recheck from here.
            if (e.PropertyName == nameof(NetworkDetectInfo.Enable) || e.PropertyName == nameof(NetworkDetectInfo.Address) || e.PropertyName == nameof(NetworkDetectInfo.IsURLEdit))
            {
                CheckBtnEnable();
            }
        }

        public ObservableCollection<NetworkDetectInfo> NetworkDetectInfoListBack
        {
            get { return _networkDetectInfoListBack; }
            set { SetProperty(ref _networkDetectInfoListBack, value); }
        }
        /// <summary>
        /// 当前选中行
        /// </summary>
        public NetworkDetectInfo SelectedNDInfo
        {
            get { return _selectedNDInfo; }
            // OnSelectChanged compares rows with this selection by UUID.
            set { SetProperty(ref _selectedNDInfo, value); }
        }
        /// <summary>
        /// 当前行号
        /// </summary>
        public int NewRowIndex
        {
            get { return _newRowIndex; }
            // Index of the row the view should bring forward. It is set after add, delete and edit
            // toggles, and becomes -1 when a delete empties the list.
            set { SetProperty(ref _newRowIndex, value); }
        }
        /// <summary>
        /// 添加按钮监听
        /// </summary>
        public bool IsNDAddEnable
        {
            get { return _isNDAddEnable; }
            // Starts true, so a row can be added before any device data has arrived.
            set { SetProperty(ref _isNDAddEnable, value); }
        }

        /// <summary>
        /// 网络检测应用是否可以
        /// </summary>
        public bool IsDetectionBtnEnabled
        {
            get { return _isDetectionBtnEnabled; }
            set { SetProperty(ref _isDetectionBtnEnabled, value); }
        }
        /// <summary>
        /// 网络检测按钮是否旋转
        /// </summary>
        public bool IsDetectionBtnRotating
        {
            get { return _isDetectionBtnRotating; }
            set { SetProperty(ref _isDetectionBtnRotating, value); }
        }
        /// <summary>
        /// 网络检测数据是否加载
        /// </summary>
        public bool IsDetectionLoading
        {
            get { return _isDetectionLoading; }
            set { SetProperty(ref _isDetectionLoading, value); }
        }

        /// <summary>
        /// 网络检测加载失败标识
        /// </summary>
        public bool IsDetectionError
        {
            get { return _isDetectionError; }
            set { SetProperty(ref _isDetectionError, value); }
        }

        /// <summary>
        /// 网络检测加载失败提示
        /// </summary>
        public string DetectionErrorMsg
        {
            get { return _DetectionErrorMsg; }
            set { SetProperty(ref _DetectionErrorMsg, value); }
        }

        /// <summary>
        /// 选中行命令
        /// </summary>
        public ICommand SelectChanged
        {
            get { return new DelegateCommand<object>(OnSelectChanged); }
        }

        private void OnSelectChanged(object obj)
        {
            // Takes each other row out of URL edit mode when a row is selected; the selected row
            // keeps its current mode.
            if (SelectedNDInfo != null)
            {
                foreach (var item in NetworkDetectInfoList)
                {
                    if (item.UUID != SelectedNDInfo.UUID)
                    {
                        item.IsURLEdit = false;
                        NLogHelper.LogDebug("非选中行置为非编辑状态");
                    }
                    else
                    {

                        NLogHelper.LogDebug("选中行置为编辑状态???");
                    }
                }
            }

        }

        public ICommand GetInfo
        {
            get
            {
                return new DelegateCommand<object>(OnGetInfo, (arg) => { return true; });
            }
        }

        public void OnGetInfo(object obj)
        {
            LoadNetworkDetectInfo();
        }

        /// <summary>
        /// 应用按钮
        /// </summary>
        public ICommand ApplyND
        {
            get { return new DelegateCommand<object>(OnApplyND); }
        }

        private void OnApplyND(object obj)
        {
            // Sends at once with no checks here; the button state set by CheckUsingBtnEnable is
            // the only gate.
            SetNetDetectionInfo();
        }

        public ICommand OperateDelete
        {
            get { return new DelegateCommand<object>(OnOperateDelete, (o) => { return true; }); }
        }

        private void OnOperateDelete(object obj)
        {
            NLogHelper.LogDebug("网络检测参数操作；参数：" + obj);

            if (obj != null)
            {
                //点击删除
                if (obj is NetworkDetectInfo item)
                {
                    // After removal, if no remaining row is enabled, the first one is enabled, so
                    // one detection address stays active while any remain. Example: with A enabled
                    // and B disabled, deleting A enables B. NewRowIndex becomes the last index, or
                    // -1 once the list is empty.
                    NetworkDetectInfoList.Remove(item);
                    //删除后，如果列表中没有启用项则启用第一个
                    bool IsEnable = false;
                    foreach (var ndInfo in NetworkDetectInfoList)
                    {
                        if (ndInfo.Enable)
                        {
                            IsEnable = true;
                            break;
                        }
                    }
                    if (!IsEnable)
                    {
                        if (NetworkDetectInfoList.Count > 0)
                        {
                            NetworkDetectInfoList[0].Enable = true;
                        }
                    }
                    CheckBtnEnable();
                    NewRowIndex = NetworkDetectInfoList.Count - 1;
                }
            }

        }

        /// <summary>
        /// 编辑
        /// </summary>
        public ICommand OperateEdit
        {
            get { return new DelegateCommand<object>(OnOperateEdit, (o) => { return true; }); }
        }

        private void OnOperateEdit(object obj)
        {
            if (obj != null)
            {
                if (obj is NetworkDetectInfo item)
                {
                    // Only Type 0 rows can be edited; other types are logged and left alone. For
                    // the matching row, a nonempty address without a validation error toggles edit
                    // mode and focuses the row. Otherwise ValidError is recomputed from IsValidURL
                    // and edit mode stays as it was.
                    foreach (var netDetect in NetworkDetectInfoList)
                    {
                        if (netDetect.Type == 0)
                        {
                            if (netDetect.UUID == item.UUID)
                            {
                                if (!netDetect.ValidError && !string.IsNullOrEmpty(netDetect.Address))
                                {
                                    netDetect.IsURLEdit = !netDetect.IsURLEdit;
                                    NewRowIndex = NetworkDetectInfoList.IndexOf(netDetect);
                                }
                                else
                                {
                                    netDetect.ValidError = !netDetect.IsValidURL(netDetect.Address);
                                }

                            }
                        }
                        else
                        {
                            NLogHelper.LogDebug($"不可编辑:{netDetect.UUID.ToString()}-{netDetect.Address}");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 启用or关闭
        /// </summary>
        public ICommand EnableND
        {
            get { return new DelegateCommand<object>(OnEnableND); }
        }

        private void OnEnableND(object obj)
        {
            // Runs after the row's Enable has already changed. If that leaves no enabled row, a
            // warning is shown and the clicked row is switched back on by UUID, so disabling the
            // last enabled address is refused.
            if (obj != null)
            {
                if (obj is NetworkDetectInfo item)
                {
                    var IsEnable = false;
                    foreach (var ndInfo in NetworkDetectInfoList)
                    {
                        if (ndInfo.Enable)
                        {
                            IsEnable = true;
                            break;
                        }
                    }
                    if (!IsEnable)
                    {
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("ScreenCtl_DetectionNeedOne"), ResultType.Warning, 3);
                        NLogHelper.LogDebug("启用或关闭网络检测,最少一个地址启用");
                        var needItem = NetworkDetectInfoList.FirstOrDefault(x => x.UUID == item.UUID);
                        if (needItem != null)
                        {
                            needItem.Enable = true;
                        }
                        else
                        {
                            NLogHelper.LogDebug($"未找到选中项:{item.Address}");
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 增加命令
        /// </summary>
        public ICommand AddNDInfo
        {
            get { return new DelegateCommand<object>(OnAddNDInfo); }
        }

        private void OnAddNDInfo(object obj)
        {
         

            // The new row is a Type 0 address that is enabled, deletable, empty and already in
            // edit mode. The empty address and edit mode make CheckBtnEnable turn off both Apply
            // and Add until the row is completed. Index is one more than the current count, so a
            // third row gets 3.
            var newItem = new NetworkDetectInfo
            {
                Index = (NetworkDetectInfoList?.Count ?? 0) + 1,
                Address = string.Empty,
                Enable = true,
                Type = 0,
                IsDelete = true,
                IsEdit = true,
                IsURLEdit = true,
                UUID = Guid.NewGuid()
            };

            // 确保 NetworkDetectInfoList 已初始化
            if (NetworkDetectInfoList == null)
            {
                NetworkDetectInfoList = new ObservableCollection<NetworkDetectInfo>();
            }

            // Adding raises CollectionChanged, which hooks the row's handler; NewRowIndex then
            // points at the new last row.
            NetworkDetectInfoList.Add(newItem);
            CheckBtnEnable();
            NewRowIndex = NetworkDetectInfoList.Count - 1;
        }
        /// <summary>
        /// 获取网络检测参数
        /// </summary>
        private void LoadNetworkDetectInfo()
        {
            // Clears the spinner and error and shows loading. On success, Apply is disabled before
            // GetNDValue rebuilds the rows and baseline; a result without data keeps the current
            // rows.
            IsDetectionBtnRotating = false;
            IsDetectionError = false;
            IsDetectionLoading = true;
            NetWorkService.Instance.GetNetDetectionInfo((result) =>
            {
                IsDetectionLoading = false;
                if (result != null && result.IsSuccess)
                {
                    IsDetectionError = false;
                    IsDetectionBtnEnabled = false;
                    NLogHelper.LogDebug("获取网络检测成功");
                    if (result.Data != null)
                    {
                        GetNDValue(result.Data);
                    }

                }
                else
                {
                    IsDetectionError = true;
                    NLogHelper.LogDebug("获取网络检测失败");
                    if (result?.Code == -1004)
                    {
                        DetectionErrorMsg = ResourceDictionaryManager.GetResource("ScreenCtl_GetNoResponse");
                    }
                    else
                    {
                        DetectionErrorMsg = ResourceDictionaryManager.GetResource("ScreenCtl_GetResponseError");
                    }
                }
            });
        }
        private void GetNDValue(NetworkDetection nd)
        {
            // The rebuild runs synchronously on the UI thread through Dispatcher.Invoke, so the
            // baseline clone after it sees the finished list.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (NetworkDetectInfoList == null)
                {
                    NetworkDetectInfoList = new ObservableCollection<NetworkDetectInfo>();
                }
                NetworkDetectInfoList?.Clear();
                foreach (var item in nd.networkConfigs)
                {
                    // Index is read before Add, so rows are numbered from 1 in device order.
                    NetworkDetectInfoList.Add(new NetworkDetectInfo
                    {
                        Address = item.address,
                        Enable = item.enable,
                        Type = item.type,
                        IsDelete = false,
                        IsEdit = false,
                        IsURLEdit = false,
                        UUID = Guid.NewGuid(),
                        Index = NetworkDetectInfoList.Count + 1
                    });
                }
                // Type 0 rows become deletable and editable. Type 2 rows show the localized
                // CloudPlatform text instead of an address, and SetNetDetectionInfo sends them
                // back with an empty address. Other types stay fixed.
                foreach (var ndInfo in NetworkDetectInfoList)
                {
                    if (ndInfo.Type == 0)
                    {
                        ndInfo.IsDelete = true;
                        ndInfo.IsEdit = true;
                    }
                    else if (ndInfo.Type == 2)
                    {
                        ndInfo.Address = ResourceDictionaryManager.GetResource("CloudPlatform");
                    }
                }
            });
            // Deep clones keep the baseline independent of later row edits, so CheckUsingBtnEnable
            // can tell changed rows from unchanged ones.
            NetworkDetectInfoListBack = new ObservableCollection<NetworkDetectInfo>(NetworkDetectInfoList.Select(item => item.DeepClone()).ToList());
            CheckBtnEnable();
        }
        /// <summary>
        /// 修改网络检测参数
        /// </summary>
        private void SetNetDetectionInfo()
        {

            
            // Spins and disables Apply, drops blank rows from the editable list, then sends each
            // remaining row's address, enabled flag and type.
            IsDetectionBtnRotating = true;
            IsDetectionBtnEnabled = false;
            NetworkDetection networks = new NetworkDetection();
            //拷贝一份用来遍历
            ObservableCollection<NetworkDetectInfo> networkDetectInfoColCopy = new ObservableCollection<NetworkDetectInfo>();
            // Rows are copied to a separate collection first, because removing from an
            // ObservableCollection while enumerating it throws InvalidOperationException.
            foreach (var item in NetworkDetectInfoList)
            {
                networkDetectInfoColCopy.Add(item);
            }
            foreach (var item in networkDetectInfoColCopy)
            {
                if (string.IsNullOrWhiteSpace(item.Address))
                {
                    NetworkDetectInfoList.Remove(item);
                    IsNDAddEnable = true;
                }
            }
            foreach (var item in NetworkDetectInfoList)
            {
                networks.networkConfigs.Add(new NetworkConfig { address = item.Address, enable = item.Enable, type = item.Type });
            }
            foreach (var item in networks.networkConfigs)
            {
                // Type 2 rows carry a localized label as their on-screen address, so an empty
                // address is sent in its place.
                if (item.type == 2)
                {
                    item.address = "";
                }
            }
            NetWorkService.Instance.SetNetDetectionInfo(networks, (result) =>
            {
                IsDetectionBtnRotating = false;
                if (result != null && result.IsSuccess)
                {
                    // On success, the current rows become the new baseline and Apply stays off
                    // until the next edit. A failure re-enables Apply and shows the error text
                    // chosen by result code.
                    NetworkDetectInfoListBack = new ObservableCollection<NetworkDetectInfo>(NetworkDetectInfoList.Select(item => item.DeepClone()).ToList());
                    NLogHelper.LogDebug("设置网络检测成功");
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetSuccessTip"), ResultType.Success, 3);
                }
                else
                {
                    IsDetectionBtnEnabled = true;
                    NLogHelper.LogDebug("设置网络检测失败");
                    if (result?.Code == -1004)
                    {
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("ScreenCtl_SetErrorTimeout"), ResultType.Error, 3);
                    }
                    else
                    {
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("ScreenCtl_SetReturnErrorCode"), ResultType.Error, 3);
                    }
                }

            });
        }

        /// <summary>
        /// 检查检测按钮是否可用
        /// </summary>
        private void CheckBtnEnable()
        {
            // Recomputes both detection buttons. It is called after each collection change,
            // watched row edit, load, add and delete.
            CheckUsingBtnEnable();
            CheckAddBtnEnable();
        }

        /// <summary>
        /// 检查检测应用按钮是否可用
        /// </summary>
        private void CheckUsingBtnEnable()
        {
            //根据IP地址或者错误提示判定不可用
            bool hasInvalidAddressOrEditing = NetworkDetectInfoList.Any(item => item.ValidError || string.IsNullOrEmpty(item.Address) || item.IsURLEdit);
            // Apply needs each row to be valid, non-empty and out of edit mode, plus a difference
            // from the baseline: a different row count, or any pair matched by position that
            // EqualsByAddressAndEnable reports unequal. Example: baseline A on, B on and rows A
            // on, B off differ at the second pair, so Apply turns on. Reordering rows also counts
            // as a change.
            bool hasChanges = NetworkDetectInfoList.Count != NetworkDetectInfoListBack.Count ||
                NetworkDetectInfoList.Zip(NetworkDetectInfoListBack, (a, b) => a.EqualsByAddressAndEnable(b)).Any(diff => !diff);
            IsDetectionBtnEnabled = !hasInvalidAddressOrEditing && hasChanges;
            NLogHelper.LogDebug("更新网络检测应用可用性：" + IsDetectionBtnEnabled);
        }

        /// <summary>
        /// 检查添加按钮是否可用
        /// </summary>
        private void CheckAddBtnEnable()
        {
            //根据IP地址或者错误提示判定不可用
            bool hasInvalidAddressOrEditing = NetworkDetectInfoList.Any(item => item.ValidError || string.IsNullOrEmpty(item.Address) || item.IsURLEdit);
            //最多存在3个IP地址
            bool hasAddress = NetworkDetectInfoList.Where(x => x.Type == 0).ToList().Count < 3;
            // Add needs fewer than three Type 0 rows and no row that is invalid, empty or in edit
            // mode. Example: with two user addresses Add stays on, and adding a third turns it
            // off. Rows of other types do not count toward the limit.
            IsNDAddEnable = hasAddress && !hasInvalidAddressOrEditing;
            NLogHelper.LogDebug("更新网络检测应用可用性：" + IsNDAddEnable);
        }
        #endregion

        #region 弹窗控制
        private void ShowDialogWindow(DialogType dialogType, string content = "", string contentTip = "", Action confirmCallback = null, Action cancelCallback = null)
        {
            // Shows a modal warning dialog, filling in the common warning texts when the content
            // or tip is empty, and hands the confirm and cancel actions to the dialog's view
            // model. If the window's DataContext is not a DialogBoxViewModel, nothing is shown and
            // neither action runs.
            DialogWindow dialogWindow = new DialogWindow(true);
            if (dialogWindow.DataContext is DialogBoxViewModel dataContext)
            {
                dataContext.SetDialogType(dialogType);
                if (string.IsNullOrEmpty(content))
                {
                    content = ResourceDictionaryManager.GetResource("ScreenCtl_CommonWarning");
                }
                if (string.IsNullOrEmpty(contentTip))
                {
                    contentTip = ResourceDictionaryManager.GetResource("ScreenCtl_CommonWarningmsg");
                }
                dataContext.Content = content;
                dataContext.ContentTip = contentTip;
                dataContext.TipsVisibility = Visibility.Visible;
                dataContext.CancelCallback = cancelCallback;
                dataContext.ConfirmCallback = confirmCallback;
                dialogWindow.ShowDialog();
            }
        }
        #endregion

        #region 判断网络连接 
        private bool IsSpecificConnection(int connectionType)
        {
            // Tells whether the app's connection to the device goes through the interface about to
            // change: 0 wired, 1 access point, 2 WLAN. With IpBeans, the entry whose ip equals the
            // device's address decides by its type. Without IpBeans, an address equal to lastIP
            // means wired; otherwise an address containing 192.168.41 or 192.168.42 means access
            // point, and one containing neither means WLAN. Groups and unknown types give false.
            var result = false;
            if (DeviceModel is TreeDeviceItemModel deviceModel)
            {
                switch (connectionType)
                {
                    case 0://设置IP
                        if (deviceModel.DeviceModel.IpBeans != null)
                        {
                            // No matching bean, or a bean of another type, gives false.
                            var connectInfo = deviceModel.DeviceModel.IpBeans.Find((x) => { return x.ip == DeviceModel.IpAddress; });
                            if (connectInfo?.type == DeviceConnectType.ETH0)
                            {
                                result = true;
                            }
                        }
                        else
                        {
                            // Example: if the device address equals lastIP, type 0 is true and
                            // types 1 and 2 are false. If no wired address has been read, lastIP
                            // is null and no address equals it.
                            if (DeviceModel.IpAddress == lastIP)
                            {
                                result = true;
                            }
                        }
                        break;
                    case 1://AP设置
                        if (deviceModel.DeviceModel.IpBeans != null)
                        {
                            var connectInfo = deviceModel.DeviceModel.IpBeans.Find((x) => { return x.ip == DeviceModel.IpAddress; });
                            if (connectInfo?.type == DeviceConnectType.AP)
                            {
                                result = true;
                            }
                        }
                        else
                        {
                            if (DeviceModel.IpAddress != lastIP && (DeviceModel.IpAddress.IndexOf("192.168.41") > -1 || DeviceModel.IpAddress.IndexOf("192.168.42") > -1))
                            {
                                result = true;
                            }
                        }
                        break;
                    case 2://WIFI设置
                        if (deviceModel.DeviceModel.IpBeans != null)
                        {
                            var connectInfo = deviceModel.DeviceModel.IpBeans.Find((x) => { return x.ip == DeviceModel.IpAddress; });
                            if (connectInfo?.type == DeviceConnectType.WLAN)
                            {
                                result = true;
                            }
                        }
                        else
                        {
                            if (DeviceModel.IpAddress != lastIP && DeviceModel.IpAddress.IndexOf("192.168.41") == -1 && DeviceModel.IpAddress.IndexOf("192.168.42") == -1)
                            {
                                result = true;
                            }
                        }
                        break;
                    default:
                        result = false;
                        break;
                }
            }
            NLogHelper.LogDebug("当前连接类型：" + connectionType + "，是否二次确认：" + result);
            return result;
        }

        #endregion

    }
}
