/*
 * Drives an LED screen configuration page. It reads port link states, the first scan board's size
 * and the stored screen layout from the selected device through ScreenControlService callbacks. It
 * turns them into master/slave port rows (PortItems) and cabinet rectangles on the canvas view
 * model (MainViewMode), and can regroup the rows into redundancy pairs. Sending a layout runs
 * width, per-port and resolution checks, pushes optional backup-port data, then may wait on a
 * WebSocket result topic. Display-test and zoom commands forward colour, gradient, grid and
 * scaling requests to the device. Two flags, IsGettingPorts and IsGettingScreenConfig, let the
 * parallel reads share one loading indicator.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Newtonsoft.Json;
using brireria.Core.Device;
using Brireria.Core.Device.Control.ScreenConfig.Model;
using brireria.Core.Device.Control.ScreenStatus.Model;
using brireria.Core.Device.Control.VideoSource.Model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using Brireria.Base.FrameRouter.ViewModel;
using Brireria.Base.Log;
using Base.MessageCenter;
using Brireria.Base.Network.WebSocket;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device;
using Brireria.Bll.Device.Control;
using Brireria.Bll.Device.Monitor;
using Brireria.Bll.Model.Device;
using Brireria.Bll.Model.ScreenConfig;
using Brireria.UI.Common.Component;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Device.ViewModel;
using Brireria.UI.MonitorControl.Models;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.UI.MonitorControl.Models.ScreenConfig;
using static Brireria.UI.MonitorControl.Models.ScreenConfig.DisplayType;
using Brireria.UI.MonitorControl.View.LEDScreen;
using Brireria.Core.Device.WebSocketChannel.Model;
using Config;
using Brireria.Core.Device.WebSocketChannel;

namespace Brireria.UI.MonitorControl.ViewModel.LEDScreen
{
    /// <summary>
    /// Page view model that keeps the selected device, the port rows, the scan board default size
    /// and the canvas view model together. The tree-selection override loads a device only when it
    /// is online and logged in. The navigation lifecycle methods attach and detach the language
    /// handler.
    /// </summary>
    public class LEDScreenConfigViewMode : UiDeviceSelectedViewModel, IRouterViewModelLifecycle
    {
        /// <summary>
        /// 异型屏支持状态
        /// </summary>
        private bool _isSupportScreenConfig = true;

        /// <summary>
        /// Set in OnLoad from the device's PortInfoConfiguration flag and copied into MainViewMode;
        /// GetDeviceMessage reads nothing from the device while it is false. The setter raises
        /// PropertyChanged even when the value does not change.
        /// </summary>
        public bool IsSupportScreenConfig
        {
            get { return _isSupportScreenConfig; }
            set
            {
                _isSupportScreenConfig = value;
                RaisePropertyChanged("IsSupportScreenConfig");
            }
        }

        /// <summary>
        /// 当前终端对象
        /// </summary>
        public DeviceModel Device { get; set; }

        /// <summary>
        /// 画布操作界面
        /// </summary>
        private ScreenConfigMainViewMode _screenConfigMainViewMode = new ScreenConfigMainViewMode();
        /// <summary>
        /// Port count shown when GetLinkStates succeeds for the current device but returns an empty
        /// list.
        /// </summary>
        private const int defaultPortCount = 7;

        /// <summary>
        /// 画布展示配置
        /// </summary>
        public ScreenConfigMainViewMode MainViewMode
        {
            get { return _screenConfigMainViewMode; }
            set
            {
                _screenConfigMainViewMode = value;
                RaisePropertyChanged("MainViewMode");
            }
        }

        /// <summary>
        /// 网口信息
        /// </summary>
        public ObservableCollection<PortUIMode> _portItems;

        /// <summary>
        /// 自定义类型终端网口信息缓存
        /// </summary>
        private List<PortLinkInfo> _customPortList = new List<PortLinkInfo>();

        /// <summary>
        /// Most methods below clear and refill the _portItems instance and then assign it back
        /// here, so the bound collection is usually the same object, rebuilt in place.
        /// </summary>
        public ObservableCollection<PortUIMode> PortItems
        {
            get { return _portItems; }
            set { SetProperty(ref _portItems, value); }
        }

        /// <summary>
        /// Backing field for the number of ports the device last reported, or defaultPortCount when
        /// it reported none.
        /// </summary>
        private int _portCount;

        /// <summary>
        /// 网口数量
        /// </summary>
        public int PortCount
        {
            get { return _portCount; }
            set
            {
                _portCount = value;
                RaisePropertyChanged("PortCount");
            }
        }

        /// <summary>
        /// Created lazily on first access and reused afterwards; its can-execute delegate accepts
        /// every argument.
        /// </summary>
        private ICommand _mappingCommand;

        public ICommand MappingCommand
        {
            // The command ignores its argument and sends the current MappingStaus value to the
            // device.
            get { return _mappingCommand ?? (_mappingCommand = new DelegateCommand<object>(MappingCMD, (arg) => { return true; })); }
        }

        /// <summary>
        /// Bound mapping switch state; MappingCMD reads it when it sends, so the UI must update it
        /// before the command runs.
        /// </summary>
        private bool _mappingStaus;

        /// <summary>
        /// 映射状态
        /// </summary>
        public bool MappingStaus
        {
            get { return _mappingStaus; }
            set { SetProperty(ref _mappingStaus, value); }
        }

        private ICommand _refreshCommand;

        public ICommand RefreshCommand
        {
            // Executes RefreshPortInfoCMD, which re-reads only the port link states and shows its
            // own loading indicator.
            get { return _refreshCommand ?? (_refreshCommand = new DelegateCommand<object>(RefreshPortInfoCMD, (arg) => { return true; })); }
        }

        /// <summary>
        /// 是否长屏
        /// </summary>
        private bool _isLongScreen = false;

        /// <summary>
        /// Set by OnSendToHWCommand when the canvas is wider than _maxWidth, and cleared again if
        /// the resolution check answers. The send callback and SendConfigInfoSubscribes read it to
        /// pick the completion path and to skip ReportScreenConfigFinished.
        /// </summary>
        public bool IsLongScreen
        {
            get { return _isLongScreen; }
            set
            {
                _isLongScreen = value;
                RaisePropertyChanged("IsLongScreen");
            }
        }

        /// <summary>
        /// 是否需要做分辨率适配
        /// </summary>
        private bool _isSupportCheckResolution = false;

        /// <summary>
        /// Cleared at the start of each send and set only when the resolution check returns status
        /// 3 or 6. When true, the send callback stops the device loading action instead of waiting
        /// for the WebSocket result.
        /// </summary>
        public bool IsSupportCheckResolution
        {
            get { return _isSupportCheckResolution; }
            set
            {
                _isSupportCheckResolution = value;
                RaisePropertyChanged("IsSupportCheckResolution");
            }
        }

        /// <summary>
        /// 终端配屏默认宽高设置，直接读取的配屏信息
        /// </summary>
        private ScanBoardSize _scanBoardSize = new ScanBoardSize
        {
            PortIndex = 0,
            ConnectedIndex = 0,
            Width = 128,
            Height = 128
        };

        /// <summary>
        /// 指定区域显示
        /// </summary>
        private Visibility _scanBoardVisble;

        /// <summary>
        /// Toggled between Visible and Collapsed by ScanBoardVisbleCMD; any other value counts as
        /// hidden and turns into Visible on the next toggle.
        /// </summary>
        public Visibility ScanBoardVisble
        {
            get { return _scanBoardVisble; }
            set { SetProperty(ref _scanBoardVisble, value); }
        }

        private ICommand _scanBoardVisbleCommand;

        public ICommand ScanBoardVisbleCommand
        {
            // Executes ScanBoardVisbleCMD, the show/hide toggle for the scan board area.
            get { return _scanBoardVisbleCommand ?? (_scanBoardVisbleCommand = new DelegateCommand<object>(ScanBoardVisbleCMD, (arg) => { return true; })); }
        }

        private ICommand _loadScanBoardCommand;

        /// <summary>
        /// 选择指定扫描盒加载
        /// </summary>
        public ICommand LoadScanBoardCommand
        {
            // Opens the load-file dialog modally in its local mode (UpdateTitle(false)).
            get { return _loadScanBoardCommand ?? (_loadScanBoardCommand = new DelegateCommand<object>(LoadScanBoardCMD, (arg) => { return true; })); }
        }

        private ICommand _cloundScanBoardCommand;

        /// <summary>
        /// 选择指定扫描盒加载
        /// </summary>
        public ICommand CloundScanBoardCommand
        {
            // Same dialog as LoadScanBoardCommand, opened with UpdateTitle(true).
            get { return _cloundScanBoardCommand ?? (_cloundScanBoardCommand = new DelegateCommand<object>(CloundScanBoardCMD, (arg) => { return true; })); }
        }

        /// <summary>
        /// 冗余下拉框改变事件命令
        /// </summary>
        private ICommand _reduSelectionChangedCommand;

        public ICommand ReduSelectionChangedCommand
        {
            // Raised by the redundancy combo box; ReduSelectionChangedCMD ignores it while Init is
            // running.
            get { return _reduSelectionChangedCommand ?? (_reduSelectionChangedCommand = new DelegateCommand<object>(ReduSelectionChangedCMD, (arg) => { return true; })); }
        }

        /// <summary>
        /// 从屏体读回
        /// </summary>
        public ICommand ReadFromHWCommand
        {
            // Unlike the cached commands above, this getter builds a new DelegateCommand on every
            // read; it re-runs the full device read.
            get { return new DelegateCommand<object>(OnReadFromHWCommand); }
        }

        /// <summary>
        /// 发送屏体配置信息给LED屏
        /// </summary>
        public ICommand SendToHWCommand
        {
            // Also rebuilt on every read; the handler is async void, so the command returns before
            // the send finishes.
            get { return new DelegateCommand<object>(OnSendToHWCommand); }
        }

        /// <summary>
        /// 显示测试命令
        /// </summary>
        public ICommand DisplayControlCommoand
        {
            // The string command parameter is parsed as an integer and cast to DisplayTetsType to
            // choose the test pattern.
            get { return new DelegateCommand<string>(OnDisplayControlCommoand); }
        }

        /// <summary>
        /// 关闭缩放命令
        /// </summary>
        public ICommand ZoomCloseCommoand
        {
            // Turns off scaling on the device by one of two video-source paths, chosen from
            // VideoVersion2.
            get { return new DelegateCommand<string>(OnZoomCloseCommoand); }
        }

        /// <summary>
        /// 冗余项
        /// </summary>
        private ObservableCollection<ComboBoxReduType> _reduComboBoxList;

        /// <summary>
        /// Filled with the localized options 0, 1 and 2; AddReduType can append 3 when the device
        /// reports a custom pairing.
        /// </summary>
        public ObservableCollection<ComboBoxReduType> ReduComboBoxList
        {
            get { return _reduComboBoxList; }
            set { SetProperty(ref _reduComboBoxList, value); }
        }

        /// <summary>
        /// 存储上次冗余选择值
        /// </summary>
        private int _selectedReduRecord = -1;

        /// <summary>
        /// Assigned directly in the constructor, which bypasses the setter and so leaves
        /// _selectedReduRecord at -1.
        /// </summary>
        private ComboBoxReduType _selectedRedu;

        public ComboBoxReduType SelectedRedu
        {
            get { return _selectedRedu; }
            set
            {
                // The record changes only for non-null values. For example, picking value 2 stores
                // 2, and the null written by GetReduType leaves it untouched. LanguageChanged
                // later uses the record to pick the matching item in the rebuilt list.
                SetProperty(ref _selectedRedu, value);
                if (value != null && value.Value != _selectedReduRecord)
                {
                    _selectedReduRecord = value.Value;
                }
            }
        }

        /// <summary>
        /// 显示控制
        /// </summary>
        private ObservableCollection<ComboBoxReduType> _displsyControlList;

        /// <summary>
        /// Options 0, 2 and 3 are rebuilt on each language change, so a selected item becomes a new
        /// object and must be reselected by value.
        /// </summary>
        public ObservableCollection<ComboBoxReduType> DisplayControlList
        {
            get { return _displsyControlList; }
            set { SetProperty(ref _displsyControlList, value); }
        }

        /// <summary>
        /// 存储上次显示控制的选择值
        /// </summary>
        private int _displayControlRecord = -1;

        private ComboBoxReduType _displayControl;

        /// <summary>
        /// Each set pushes the choice to the device at once. This includes the constructor's blank
        /// item and the reselection after a language change; SendDisplayControl returns early when
        /// no online device is selected.
        /// </summary>
        public ComboBoxReduType DisplayControl
        {
            get { return _displayControl; }
            set
            {
                SetProperty(ref _displayControl, value);
                SendDisplayControl();
                if (value != null && value.Value != _displayControlRecord)
                {
                    _displayControlRecord = value.Value;
                }
            }
        }

        /// <summary>
        /// 当前类型
        /// </summary>
        private DrawingImage _currentDisplayType;

        /// <summary>
        /// Preview image for the last display test chosen; it is replaced before each test command
        /// is sent.
        /// </summary>
        public DrawingImage CurrentDisplayType
        {
            get { return _currentDisplayType; }
            set { SetProperty(ref _currentDisplayType, value); }
        }

        private bool _isShowLoading;

        /// <summary>
        /// The blur radius follows the indicator (10 on, 0 off). Turning the indicator off also
        /// clears IsSend, which the send callback reads afterwards.
        /// </summary>
        public bool IsShowLoading
        {
            get { return _isShowLoading; }
            set
            {
                SetProperty(ref _isShowLoading, value);
                EffectRadius = value ? 10 : 0;
                if (!value)
                {
                    IsSend = false;
                }
            }
        }

        /// <summary>
        /// Set while GetLinkStates is in flight; GetScreenInfo reads it so that the loading
        /// indicator stays on until both reads have answered.
        /// </summary>
        public bool IsGettingPorts { get; set; }

        /// <summary>
        /// Counterpart flag for GetScreenConfigInfo, read by GetPortInfo for the same
        /// shared-indicator rule.
        /// </summary>
        public bool IsGettingScreenConfig { get; set; }

        private int _effectRadius;

        public int EffectRadius
        {
            get { return _effectRadius; }
            set
            {
                _effectRadius = value;
                RaisePropertyChanged("EffectRadius");
            }
        }

        private bool _isSend = false;

        /// <summary>
        /// Set by OnSendToHWCommand and cleared whenever IsShowLoading becomes false. The send
        /// callback uses it to choose between stopping the device loading action and waiting for
        /// the WebSocket result.
        /// </summary>
        public bool IsSend
        {
            get { return _isSend; }
            set
            {
                _isSend = value;
                RaisePropertyChanged("IsSend");
            }
        }

        private bool _redundancy;

        /// <summary>
        /// Mirrors the device's ScreenConfig.Redundancy flag, which OnSendToHWCommand checks before
        /// it sends backup-port data.
        /// </summary>
        public bool Redundancy
        {
            get { return _redundancy; }
            set
            {
                _redundancy = value;
                RaisePropertyChanged("Redundancy");
            }
        }

        /// <summary>
        /// Canvas width limit used to detect a long screen. It starts at 4096 and GetScreenInfo
        /// replaces it with the device's MaxTotalWidth, then the device MaxWidth, then 4096 again.
        /// </summary>
        private int _maxWidth = 4096;

        /// <summary>
        /// 是否显示当前用户控件
        /// </summary>
        public bool UserControlVisble { get; set; }

        /// <summary>
        /// Throttles PortDrawMouseUp so that cabinet lists from quick canvas edits pass through one
        /// 300 ms debouncer before being sent.
        /// </summary>
        private Brireria.Base.Utils.Helper.ActionDebouncer<List<CabnietData>> _setPortConfigInfoDebouncer = new(TimeSpan.FromMilliseconds(300));

        /// <summary>
        /// 构造函数
        /// </summary>
        public LEDScreenConfigViewMode() : base(false)
        {
            //切换端口事件
            _screenConfigMainViewMode.SelectedPortIndexChanged = (portindex) =>
            {
                // The canvas reports a zero-based port index and the rows hold one-based port
                // numbers. For example, index 2 marks the row whose MasterPortInt is 3 and unmarks
                // every other row; slave selection is not touched. A null PortItems makes the loop
                // condition false, so nothing runs.
                for (int i = 0; i < PortItems?.Count; i++)
                {
                    if (PortItems[i].MasterPortInt == portindex + 1)
                    {
                        PortItems[i].IsMasterSelected = true;
                    }
                    else
                    {
                        PortItems[i].IsMasterSelected = false;
                    }
                }
            };
            // 画布摆放调整主端口网口信息
            _screenConfigMainViewMode.DrawMouseUp += PortDrawMouseUp;
            // The collections are created before any callback can run, so later handlers can index
            // into them without null checks on first load.
            PortItems = new ObservableCollection<PortUIMode>();
            _reduComboBoxList = new ObservableCollection<ComboBoxReduType>();
            _selectedRedu = new ComboBoxReduType();
            DisplayControlList = new ObservableCollection<ComboBoxReduType>();
            // This assignment goes through the setter and calls SendDisplayControl, which returns
            // at once because Device is still null.
            DisplayControl = new ComboBoxReduType();

            // Removing before adding keeps ResetData from being attached twice to the same canvas
            // view model.
            MainViewMode.ResetAction -= ResetData;
            MainViewMode.ResetAction += ResetData;

            // Listens for the login-level broadcast for the whole lifetime of this instance; no
            // matching unsubscribe appears in this class.
            MessageCenter.Instance.Subscribe("IsHighLevelLoginMessage", OnIsHighLevelLoginMessage);
        }

        private void OnIsHighLevelLoginMessage(object sender, MessageEventArgs e)
        {
            // Only a boolean false leaves the page. Data of any other type, or true, is ignored.
            if (e.Data is bool isSuper && !isSuper)
            {
                RouterManager.Instance.MonitorRouter?.GoBack();
            }
        }

        /// <summary>
        /// 语言切换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LanguageChanged(object? sender, LanguageType e)
        {
            // 更新冗余转换下拉框
            UpdateReduComboBox();
            // 更新显示控制下拉框
            UpdateDisplayControlComboBox();

            // Falls back to the first item when the stored value is not in the rebuilt list, such
            // as the initial -1. Because this goes through the DisplayControl setter, a language
            // change also re-sends the display mode to the device.
            DisplayControl = DisplayControlList.FirstOrDefault(x => x.Value == _displayControlRecord) ?? DisplayControlList[0];

            // The "please select" placeholder (-1) is never in the list, so after a language
            // change an unselected redundancy box shows "no redundancy" (value 0). This assignment
            // does not regroup the ports; only the selection command does that.
            SelectedRedu = ReduComboBoxList.FirstOrDefault(x => x.Value == _selectedReduRecord) ?? ReduComboBoxList[0];
        }

        /// <summary>
        /// 编辑上下墙口重置画布数据
        /// </summary>
        /// <param name="port"></param>
        public void ResetData(int port)
        {
            // Called by the canvas reset. The canvas size falls back to the scan board default, or
            // to 128 by 128 when none is held, with IsClickPort set before and between the Width
            // and Height writes.
            MainViewMode.IsClickPort = true;
            if (_scanBoardSize != null)
            {
                MainViewMode.Width = _scanBoardSize.Width;
                MainViewMode.IsClickPort = true;
                MainViewMode.Height = _scanBoardSize.Height;
            }
            else
            {
                MainViewMode.Width = 128;
                MainViewMode.IsClickPort = true;
                MainViewMode.Height = 128;
            }

            // The port argument is zero-based: -1 zeroes the load of every row, and any other
            // value zeroes only the row whose MasterPortInt is port + 1, then stops.
            foreach (PortUIMode item in PortItems!)
            {
                if (port == -1)
                {
                    item.PortLoadPercent = 0;
                }
                else
                {
                    if (item.MasterPortInt == port + 1)
                    {
                        item.PortLoadPercent = 0;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Device is updated for any selected device row, but only an OnlineLogged device is
        /// checked and loaded. A device that does not support screen config sends the router back
        /// before anything is read.
        /// </summary>
        protected override void OnTreeItemSelectChanged(TreeItemModel model)
        {
            var treeDeviceItemModel = model as TreeDeviceItemModel;
            if (treeDeviceItemModel?.DeviceModel != null)
            {
                this.Device = treeDeviceItemModel.DeviceModel;

                if (this.Device.Status == DeviceStatus.OnlineLogged)
                {
                    if (!CheckIsSupportScreenConfig(treeDeviceItemModel))
                    {
                        RouterManager.Instance.MonitorRouter?.GoBack();
                        return;
                    }
                    OnLoad();
                }
            }
        }

        /// <summary>
        /// 异型屏配置显示模块初始化
        /// </summary>
        private void OnLoad()
        {
            // The property pattern needs Device and each nested level to be non-null and
            // PortInfoConfiguration to be true. Otherwise the page is marked unsupported and Init
            // does not run.
            if (Device is { SFConfig.ConfigInfo.ScreenConfig: { PortInfoConfiguration: true } })
            {
                IsSupportScreenConfig = true;
                Init();
                if (Device.Status == DeviceStatus.OnlineLogged)
                {
                    // Copies the free-track capability to the canvas only while the device is
                    // still online after Init.
                    MainViewMode.IsSupportFreeTrack = Device.SFConfig.ConfigInfo.ScreenConfig.IsSupportFreeTrack;
                }
            }
            else
            {
                IsSupportScreenConfig = false;
            }

            MainViewMode.IsSupportScreenConfig = IsSupportScreenConfig;
            // Evaluated for supported and unsupported devices alike; a null at any level gives
            // false.
            Redundancy = Device?.SFConfig?.ConfigInfo?.ScreenConfig?.Redundancy == true;

            // The load-rate subscription is set up even when the device does not support screen
            // config.
            PortLoadSubscribes();
        }

        /// <summary>
        /// 该设备是否支持配屏
        /// </summary>
        /// <param name="_deviceModel"></param>
        /// <returns></returns>
        private bool CheckIsSupportScreenConfig(TreeDeviceItemModel _deviceModel)
        {
            // Returns false as soon as the row, its device, SFConfig or ConfigInfo is null;
            // otherwise the result is ScreenConfig.IsSupport.
            return _deviceModel != null && _deviceModel.DeviceModel != null && _deviceModel.DeviceModel.SFConfig != null &&
                   _deviceModel.DeviceModel.SFConfig.ConfigInfo != null && _deviceModel.DeviceModel.SFConfig.ConfigInfo.ScreenConfig.IsSupport;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // Raised so that ReduSelectionChangedCMD ignores selection changes caused by filling
            // the combo boxes. It covers only the calls made directly inside Init.
            _isLoading = true;

            InitReduComboBox();

            InitDisplayControlComboBox();

            GetDeviceMessage();

            // Clears the canvas undo history after the reads have started, so that undo cannot
            // step back into the previous device's layout.
            MainViewMode?.ClearUndo();

            _isLoading = false;
        }

        /// <summary>
        /// 网口选中状态更新
        /// </summary>
        /// <param name="item">输入项</param>
        /// <param name="isMaster">是否主网口</param>
        public void PortSelectedUpdate(PortUIMode item, bool isMaster)
        {
            // Leaves exactly one side of one row selected and clears the other rows. The canvas
            // port index is the chosen one-based port minus one; for example, choosing the slave
            // side of a row with SlavePortInt 4 selects canvas port 3.
            for (int i = 0; i < PortItems.Count; i++)
            {
                if (PortItems[i] != item)
                {
                    PortItems[i].IsMasterSelected = false;
                    PortItems[i].IsSlaveSelected = false;
                }
                else
                {
                    if (isMaster)
                    {
                        PortItems[i].IsMasterSelected = true;
                        PortItems[i].IsSlaveSelected = false;

                        if (MainViewMode != null)
                        {
                            MainViewMode.SelectedPortIndex = PortItems[i].MasterPortInt - 1;
                        }
                    }
                    else
                    {
                        PortItems[i].IsMasterSelected = false;
                        PortItems[i].IsSlaveSelected = true;

                        if (MainViewMode != null)
                        {
                            MainViewMode.SelectedPortIndex = PortItems[i].SlavePortInt - 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取参数
        /// </summary>
        private void GetDeviceMessage()
        {
            // Shows the loading indicator and starts three reads: port link states, the first scan
            // board size, and the stored layout. Their callbacks clear the indicator through the
            // two in-flight flags.
            if (IsSupportScreenConfig)
            {
                IsShowLoading = true;
                GetPortInfo(false);
                GetEffectiveScanBoradCMD();
                GetScreenInfo();
            }
        }

        /// <summary>
        /// 冗余转换下拉框初始化
        /// </summary>
        private void InitReduComboBox()
        {
            // Rebuilds the options and shows a "please select" item with value -1 when nothing is
            // selected yet; that item is not part of the list.
            if (ReduComboBoxList == null)
            {
                return;
            }

            UpdateReduComboBox();

            if (SelectedRedu == null || SelectedRedu.Name == string.Empty)
            {
                SelectedRedu = new ComboBoxReduType
                {
                    Name = ResourceDictionaryManager.GetResource("PleaseSelectSmt")!,
                    Value = -1
                };
            }
        }

        /// <summary>
        /// 更新冗余转换下拉框
        /// </summary>
        private void UpdateReduComboBox()
        {
            // Values are 0 none, 1 half-and-half, 2 adjacent; SetReduPort uses the same numbers to
            // regroup the ports.
            ReduComboBoxList.Clear();
            ReduComboBoxList.Add(new ComboBoxReduType
            {
                Name = ResourceDictionaryManager.GetResource("NoRedu")!,
                Value = 0
            });
            ReduComboBoxList.Add(new ComboBoxReduType
            {
                Name = ResourceDictionaryManager.GetResource("HalfAndHalfRedu")!,
                Value = 1
            });
            ReduComboBoxList.Add(new ComboBoxReduType
            {
                Name = ResourceDictionaryManager.GetResource("AdjacentRedu")!,
                Value = 2
            });
        }

        /// <summary>
        /// 显示控制下拉框初始化
        /// </summary>
        private void InitDisplayControlComboBox()
        {
            if (DisplayControlList == null)
            {
                return;
            }

            UpdateDisplayControlComboBox();
            // The blank item set by the constructor has an empty Name, so the first Init selects
            // option 0. Through the setter this also sends that mode to the device.
            if (DisplayControl == null || DisplayControl.Name == string.Empty)
            {
                DisplayControl = DisplayControlList[0];
            }
        }

        /// <summary>
        /// 更新显示控制下拉框
        /// </summary>
        private void UpdateDisplayControlComboBox()
        {
            // Value 1 is absent. SendDisplayControl handles 0 and 2 the same way except for the
            // black-screen flag, and sends a colour test for 3.
            DisplayControlList.Clear();
            DisplayControlList.Add(new ComboBoxReduType
            {
                Name = ResourceDictionaryManager.GetResource("NormalScreen")!,
                Value = 0
            });
            DisplayControlList.Add(new ComboBoxReduType
            {
                Name = ResourceDictionaryManager.GetResource("BlackScreen")!,
                Value = 2
            });
            DisplayControlList.Add(new ComboBoxReduType
            {
                Name = ResourceDictionaryManager.GetResource("TestScreen")!,
                Value = 3
            });
        }

        /// <summary>
        /// 刷新端口状
        /// </summary>
        /// <param name="ports">输入项</param>
        private void RefreshPortStatus(List<PortLinkInfo> ports)
        {
            // Rebuilds the rows from raw link data in two passes, masters first, so that every
            // slave can find its master. For example, PortIndex 0 (master) and PortIndex 1 (slave,
            // BelongPort 0) give one row with master 1 and slave 2. A LoadRate of 0.123 becomes a
            // load of 13 (ceiling of 12.3).
            if (_portItems == null)
            {
                _portItems = new ObservableCollection<PortUIMode>();
            }
            _portItems.Clear();

            // 主网口
            for (var i = 0; i < ports?.Count; i++)
            {
                if (ports[i].IsMasterPort)
                {
                    var item = new PortUIMode
                    {
                        MasterPortInt = ports[i].PortIndex + 1,
                        MasterLinkEnable = ports[i].Status == 1,
                        PortLoadPercent = (int)Math.Ceiling(ports[i].LoadRate * 100),
                    };
                    _portItems.Add(item);
                }
            }
            // 从网口
            for (var i = 0; i < ports?.Count; i++)
            {
                if (!ports[i].IsMasterPort)
                {
                    // BelongPort is the zero-based index of the master; a slave whose master row
                    // was not built is dropped.
                    var item = FindPortUIMode(ports[i].BelongPort);
                    if (item != null)
                    {
                        item.HaveSlavePort = true;
                        item.SlavePortInt = ports[i].PortIndex + 1;
                        item.SlaveLinkEnable = ports[i].Status == 1;
                    }
                }
            }

            PortItems = _portItems;

            // With no canvas port selected yet, port index 0 is chosen so that the first row is
            // highlighted.
            if (MainViewMode.SelectedPortIndex == -1)
            {
                MainViewMode.SelectedPortIndex = 0;
            }

            var first = PortItems.Where(x => x.MasterPortInt == MainViewMode.SelectedPortIndex + 1).FirstOrDefault();
            if (first != null)
            {
                first.IsMasterSelected = true;
            }
        }

        /// <summary>
        /// 根据主网口号查找网口UIModel
        /// </summary>
        /// <param name="masterPortIndex">主网口号</param>
        /// <returns></returns>
        private PortUIMode? FindPortUIMode(int masterPortIndex)
        {
            // Takes a zero-based master index and matches it against the one-based MasterPortInt;
            // returns null when no row matches or the list is null.
            PortUIMode? result = null;
            for (var i = 0; i < _portItems?.Count; i++)
            {
                if (_portItems[i].MasterPortInt == masterPortIndex + 1)
                {
                    result = _portItems[i];
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// 设置默认宽高
        /// </summary>
        /// <param name="portInt">网口号</param>
        /// <param name="isReadBack">是否从屏体读回</param>
        private void SetDefaultWidthHeight(int portInt, bool isReadBack = false)
        {
            // Applies the default canvas size only when no cabinet is placed on port portInt - 1
            // yet, so existing layouts keep their sizes. IsClickPort is read first and written
            // back after each Width and Height write, so the value held before this call remains.
            if (MainViewMode.Cabniets.ToList().Find(c => c.PortIndex == portInt - 1) == null)
            {
                // 设置画布目标端口的默认宽高
                bool isClickPort = MainViewMode.IsClickPort;
                if (_scanBoardSize != null)
                {
                    MainViewMode.Width = _scanBoardSize.Width;
                    MainViewMode.IsClickPort = isClickPort;
                    MainViewMode.Height = _scanBoardSize.Height;
                    MainViewMode.IsClickPort = isClickPort;
                }
                else
                {
                    MainViewMode.Width = 128;
                    MainViewMode.IsClickPort = isClickPort;
                    MainViewMode.Height = 128;
                    MainViewMode.IsClickPort = isClickPort;
                }
            }
        }

        /// <summary>
        /// 下发颜色配置
        /// </summary>
        private void SendDisplayControl()
        {
            // Nothing is sent unless the selected device is online and logged in, which makes the
            // setter calls during construction and Init harmless.
            if (Device?.Status != DeviceStatus.OnlineLogged)
            {
                return;
            }

            if (DisplayControl == null)
            {
                return;
            }
            if (DisplayControl.Value == 0 || DisplayControl.Value == 2)
            {
                // Modes 0 and 2 first close any running self-test and, only if that succeeds, set
                // the black-screen value. Value 0 passes true and value 2 passes false.
                // DisplayControl is read again when the callback runs, so a newer selection is the
                // one applied.
                DisplayControlService.Instance.CloseTest((result) =>
                {
                    if (result == null || !result.IsSuccess)
                    {
                        Common.View.ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_SetFailedTip")!, ResultType.Error);
                    }
                    else
                    {
                        // 广播黑屏命令
                        DisplayControlService.Instance.SetBlackScreenValue(DisplayControl.Value == 0, (a) =>
                        {
                            if (a == null || !a.IsSuccess)
                            {
                                Common.View.ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_SetFailedTip")!, ResultType.Error);
                            }
                        });
                    }
                });
            }
            else if (DisplayControl.Value == 3)
            {
                SendPictureTest();
            }
        }

        /// <summary>
        /// 颜色测试
        /// </summary>
        private void SendPictureTest()
        {
            // Sends the same black-screen value as mode 0 (true), then a solid red test, and
            // updates the preview only after the first call succeeds.
            DisplayControlService.Instance.SetBlackScreenValue(true, (result) =>
            {
                if (result == null || !result.IsSuccess)
                {
                    Common.View.ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_SetFailedTip")!, ResultType.Error);
                }
                else
                {
                    CurrentDisplayType = ResourceDictionaryManager.GetResourceObj<DrawingImage>("ColorRedDrawingImage");
                    SendSolidColorTest(0xFF0000);
                }
            });
        }

        /// <summary>
        /// 更新UI
        /// </summary>
        /// <param name="type"></param>
        private void UpdateDisplayTypeUI(DisplayTetsType type)
        {
            // Each case swaps the preview image and sends one test command. Solid colours pass a
            // packed RGB integer; gradients pass the same integers in decimal with orientation 0
            // for the LR cases and 1 for the TB cases. Grid modes pass the single-bit values 1, 2,
            // 4 and 8. An unknown type only resets the preview image.
            switch (type)
            {
                case DisplayTetsType.Red:
                    CurrentDisplayType = ResourceDictionaryManager.GetResourceObj<DrawingImage>("ColorRedDrawingImage");
                    // Per the method's RGB parameter, 0xFF0000 fills only the high byte. Each
                    // solid case below packs its own byte combination the same way.
                    SendSolidColorTest(0xFF0000);
                    break;
                case DisplayTetsType.Green:
                    CurrentDisplayType = ResourceDictionaryManager.GetResourceObj<DrawingImage>("ColorGreenDrawingImage");
                    SendSolidColorTest(0XFF00);
                    break;
                case DisplayTetsType.Blue:
                    CurrentDisplayType = ResourceDictionaryManager.GetResourceObj<DrawingImage>("ColorBlueDrawingImage");
                    SendSolidColorTest(0xFF);
                    break;
                case DisplayTetsType.WathetBlue:
                    CurrentDisplayType = ResourceDictionaryManager.GetResourceObj<DrawingImage>("ColorBlue1DrawingImage");
                    SendSolidColorTest(0xFFFF);
                    break;
                case DisplayTetsType.Yellow:
                    CurrentDisplayType = ResourceDictionaryManager.GetResourceObj<DrawingImage>("ColorYellowDrawingImage");
                    SendSolidColorTest(0xFFFF00);
                    break;
                case DisplayTetsType.Purple:
                    CurrentDisplayType = ResourceDictionaryManager.GetResourceObj<DrawingImage>("ColorPoupleDrawingImage");
                    SendSolidColorTest(0xFF00FF);
                    break;
                case DisplayTetsType.White:
                    CurrentDisplayType = ResourceDictionaryManager.GetResourceObj<DrawingImage>("ColorWhiteDrawingImage");
                    SendSolidColorTest(0xFFFFFF);
                    break;

                case DisplayTetsType.RedLRGradient:
                    CurrentDisplayType = ResourceDictionaryManager.GetResourceObj<DrawingImage>("RedLRDrawingImage");
                    // 16711680 is 0xFF0000, the same value as the solid red case, so this test
                    // differs only by the gradient call and the orientation.
                    SendGradientTest(16711680, 0);
                    break;
                case DisplayTetsType.GreenLRGradient:
                    CurrentDisplayType = ResourceDictionaryManager.GetResourceObj<DrawingImage>("GreenLRDrawingImage");
                    SendGradientTest(65280, 0);
                    break;
                case DisplayTetsType.BlueLRGradient:
                    CurrentDisplayType = ResourceDictionaryManager.GetResourceObj<DrawingImage>("BlueRLDrawingImage");
                    SendGradientTest(255, 0);
                    break;
                case DisplayTetsType.WhiteLRGradient:
                    CurrentDisplayType = ResourceDictionaryManager.GetResourceObj<DrawingImage>("WhiteLRDrawingImage");
                    SendGradientTest(16777215, 0);
                    break;

                case DisplayTetsType.RedTBGradient:
                    CurrentDisplayType = ResourceDictionaryManager.GetResourceObj<DrawingImage>("RedTBDrawingImage");
                    SendGradientTest(16711680, 1);
                    break;
                case DisplayTetsType.GreenTBGradient:
                    CurrentDisplayType = ResourceDictionaryManager.GetResourceObj<DrawingImage>("GreenTBDrawingImage");
                    SendGradientTest(65280, 1);
                    break;
                case DisplayTetsType.BlueTBGradient:
                    CurrentDisplayType = ResourceDictionaryManager.GetResourceObj<DrawingImage>("BlueTBDrawingImage");
                    SendGradientTest(255, 1);
                    break;
                case DisplayTetsType.WhiteTBGradient:
                    CurrentDisplayType = ResourceDictionaryManager.GetResourceObj<DrawingImage>("WhiteTBDrawingImage");
                    SendGradientTest(16777215, 1);
                    break;

                case DisplayTetsType.VerGrid:
                    CurrentDisplayType = ResourceDictionaryManager.GetResourceObj<DrawingImage>("lineVerDrawingImage");
                    // Math.Pow(2, 0) evaluates to 1; the four grid cases give 1, 2, 4 and 8, one
                    // bit each.
                    SendGridTest(Convert.ToInt32(Math.Pow(2, 0)));
                    break;
                case DisplayTetsType.HorGrid:
                    CurrentDisplayType = ResourceDictionaryManager.GetResourceObj<DrawingImage>("lineHorDrawingImage");
                    SendGridTest(Convert.ToInt32(Math.Pow(2, 1)));
                    break;
                case DisplayTetsType.LeftTopToRightBottomGrid:
                    CurrentDisplayType = ResourceDictionaryManager.GetResourceObj<DrawingImage>("linetbDrawingImage");
                    SendGridTest(Convert.ToInt32(Math.Pow(2, 2)));
                    break;
                case DisplayTetsType.LeftBottomToRightTopGrid:
                    CurrentDisplayType = ResourceDictionaryManager.GetResourceObj<DrawingImage>("linebtDrawingImage");
                    SendGridTest(Convert.ToInt32(Math.Pow(2, 3)));
                    break;

                default:
                    CurrentDisplayType = ResourceDictionaryManager.GetResourceObj<DrawingImage>("ColorRedDrawingImage");
                    break;
            }
        }

        /// <summary>
        /// 下发纯色测试
        /// </summary>
        /// <param name="color">颜色RGB值</param>
        private void SendSolidColorTest(int color)
        {
            // The result is reported only on failure; a successful test shows no message.
            DisplayControlService.Instance.SetSolidColorTest(color, (result) =>
            {
                if (result == null || !result.IsSuccess)
                {
                    Common.View.ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_SetFailedTip")!, ResultType.Error);
                }
            });
        }

        /// <summary>
        /// 下发渐变测试
        /// </summary>
        /// <param name="color">颜色rgb</param>
        /// <param name="orientation">方向 1上下渐变? 0左右渐变?</param>
        private void SendGradientTest(int color, int orientation)
        {
            DisplayControlService.Instance.SetGradientTest(color, orientation, (result) =>
            {
                if (result == null || !result.IsSuccess)
                {
                    Common.View.ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_SetFailedTip")!, ResultType.Error);
                }
            });
        }

        /// <summary>
        /// 下发网格测试
        /// </summary>
        /// <param name="gridMode">网格模式</param>
        private void SendGridTest(int gridMode)
        {
            DisplayControlService.Instance.SetGridTest(gridMode, (result) =>
            {
                if (result == null || !result.IsSuccess)
                {
                    Common.View.ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_SetFailedTip")!, ResultType.Error);
                }
            });
        }

        /// <summary>
        /// 判定网络输出类型
        /// </summary>
        /// <param name="ports"></param>
        private void GetReduType(List<PortLinkInfo> ports)
        {
            // Infers the pairing from the first row: slave = master + 1 gives 2 (adjacent), and
            // slave = master + row count gives 1 (half-and-half). For example, 8 ports in 4 rows
            // with master 1 and slave 5 gives 1, and master 1 with slave 2 gives 2. When the port
            // count equals the row count there are no slaves, so the result is 0.
            int type = 0;
            if (_portItems == null
                || _portItems.Count == 0
                || ports == null
                || ports.Count == _portItems.Count)
            {
                type = 0;
            }
            else
            {
                if (_portItems[0].MasterPortInt + 1 == _portItems[0].SlavePortInt)
                {
                    type = 2;
                }
                else if (_portItems[0].MasterPortInt + _portItems.Count == _portItems[0].SlavePortInt)
                {
                    type = 1;
                }
                else
                {
                    type = 3;
                }

                // The first row's guess is confirmed against every row. If any row breaks the
                // pattern, the layout is treated as custom (3).
                if (type != 3 && !isSameRedu(type))
                {
                    type = 3;
                }

                if (type == 3)
                {
                    // Keeps the raw port list for a custom layout, so that choosing "custom" later
                    // can rebuild exactly this pairing through RefreshPortStatus.
                    _customPortList = ports;
                    AddReduType();
                }
            }
            // Writing null first makes sure the placeholder is assigned as a change. The null does
            // not touch _selectedReduRecord, while the placeholder stores -1 there.
            SelectedRedu = null;
            SelectedRedu = new ComboBoxReduType
            {
                Name = ResourceDictionaryManager.GetResource("PleaseSelectSmt")!,
                Value = -1
            };
        }

        /// <summary>
        /// 添加冗余类型
        /// </summary>
        /// <param name="value">默认值</param>
        private void AddReduType(int value = 3)
        {
            // Adds the localized "custom" option only for value 3 and only once; any other value
            // leaves the list unchanged.
            bool isExit = false;
            for (int i = 0; i < ReduComboBoxList.Count; i++)
            {
                if (ReduComboBoxList[i].Value == value)
                {
                    isExit = true;
                    break;
                }
            }
            if (!isExit && value == 3)
            {
                ReduComboBoxList.Add(new ComboBoxReduType
                {
                    Name = ResourceDictionaryManager.GetResource("CustomizeRedu")!,
                    Value = value
                });
            }
        }

        /// <summary>
        /// 是否是相同的冗余类型
        /// </summary>
        /// <param name="type">类型</param>
        /// <returns></returns>
        private bool isSameRedu(int type)
        {
            // Checks that every row follows the rule for the type; types 0 and 3 have no rule here
            // and always return true.
            bool isSame = true;
            for (int i = 0; i < _portItems?.Count; i++)
            {
                if (type == 2 && (_portItems[i].MasterPortInt + 1 != _portItems[i].SlavePortInt))
                {
                    isSame = false;
                    break;
                }
                if (type == 1 && (_portItems[i].MasterPortInt + _portItems.Count != _portItems[i].SlavePortInt))
                {
                    isSame = false;
                    break;
                }
            }
            return isSame;
        }

        #region Command

        /// <summary>
        /// Regrouping to "none" runs at once. Any other choice first shows a warning dialog, and
        /// the regrouping plus an undo-history clear happen only in its confirm callback. The
        /// dialog is opened with Show, not ShowDialog, so this method returns before the user
        /// answers.
        /// </summary>
        private void ReduSelectionChangedCMD(object obj)
        {
            if (_isLoading || SelectedRedu == null)
            {
                return;
            }

            if (SelectedRedu.Value == 0)
            {
                SetReduPort(SelectedRedu.Value);
            }
            else
            {
                DialogWindow dia = new DialogWindow(true);
                DialogBoxViewModel dialogBoxViewModel = (DialogBoxViewModel)dia.DataContext;
                dialogBoxViewModel.SetDialogType(DialogType.Warning);
                dialogBoxViewModel.Content = ResourceDictionaryManager.GetResource("ReduPort_Label")!;
                dialogBoxViewModel.ContentTip = ResourceDictionaryManager.GetResource("ReduRightItemDeleteTipContent")!;
                dialogBoxViewModel.TipsVisibility = Visibility.Visible;
                dialogBoxViewModel.RightButtomText = ResourceDictionaryManager.GetResource("DialogTitle_Confirm")!;
                dialogBoxViewModel.ConfirmCallback = () =>
                {
                    MainViewMode?.ClearUndo();
                    // SelectedRedu is read when the user confirms, not when the dialog opened.
                    SetReduPort(SelectedRedu.Value);
                };
                dia.Show();
            }
        }

        /// <summary>
        /// 根据冗余类型变更网口
        /// </summary>
        /// <param name="type">冗余类型 0，无冗余，1左右冗余，2上下冗余，3自定义</param>
        private void SetReduPort(int type)
        {
            // 更新当前网口信息
            List<PortBaeInfo> portInfoList = ConvertToPortInfo(_portItems);
            // Flattens the current rows into one list sorted by port number and then rebuilds the
            // rows from positions in that list. The new port numbers therefore match the real ones
            // only when the ports are numbered 1 to n with no gaps.
            _portItems.Clear();
            if (type == 0)
            {
                // For "no redundancy", each port, including former slaves, becomes its own master
                // row that keeps its link state, load and selection.
                for (var i = 0; i < portInfoList.Count; i++)
                {
                    PortUIMode portUIMode = new PortUIMode
                    {
                        MasterPortInt = portInfoList[i].PortInt,
                        PortLoadPercent = portInfoList[i].PortLoadPercent,
                        MasterLinkEnable = portInfoList[i].PortLink,
                        IsMasterSelected = portInfoList[i].IsSelected
                    };
                    _portItems.Add(portUIMode);
                }
                PortItems = _portItems;
                RemoveScreenRect();
                return;
            }
            else if (type == 3)
            {
                // The custom layout is rebuilt from the last device-reported list cached by
                // GetReduType, not from the current rows, and the canvas is not cleaned here.
                RefreshPortStatus(_customPortList);
                return;
            }

            // Builds n / 2 pairs. Adjacent (2) pairs ports 2i+1 and 2i+2; half-and-half (1) pairs
            // port i+1 with port i+n/2+1. For 7 ports, type 1 gives (1,4), (2,5), (3,6) and type 2
            // gives (1,2), (3,4), (5,6).
            for (int i = 0; i < portInfoList.Count / 2; i++)
            {
                PortUIMode portUIMode = new PortUIMode();
                if (type == 2)
                {
                    portUIMode.MasterPortInt = i * 2 + 1;
                    portUIMode.PortLoadPercent = portInfoList[i * 2].PortLoadPercent;
                    portUIMode.MasterLinkEnable = portInfoList[i * 2].PortLink;
                    portUIMode.IsMasterSelected = portInfoList[i * 2].IsSelected;
                    portUIMode.HaveSlavePort = true;
                    portUIMode.SlavePortInt = i * 2 + 2;
                    portUIMode.SlaveLinkEnable = portInfoList[i * 2 + 1].PortLink;
                }
                else if (type == 1)
                {
                    portUIMode.MasterPortInt = i + 1;
                    portUIMode.PortLoadPercent = portInfoList[i].PortLoadPercent;
                    portUIMode.MasterLinkEnable = portInfoList[i].PortLink;
                    portUIMode.IsMasterSelected = portInfoList[i].IsSelected;
                    portUIMode.HaveSlavePort = true;
                    portUIMode.SlavePortInt = i + portInfoList.Count / 2 + 1;
                    portUIMode.SlaveLinkEnable = portInfoList[i + portInfoList.Count / 2].PortLink;
                }
                _portItems.Add(portUIMode);
            }

            // With an odd count, the last port stays a single master row. For 7 ports it becomes
            // master 7 with no slave.
            if (portInfoList.Count % 2 == 1)
            {
                PortUIMode item = new PortUIMode
                {
                    MasterPortInt = portInfoList.Count,
                    MasterLinkEnable = portInfoList[portInfoList.Count - 1].PortLink,
                    PortLoadPercent = portInfoList[portInfoList.Count - 1].PortLoadPercent,
                    IsMasterSelected = portInfoList[portInfoList.Count - 1].IsSelected
                };
                _portItems.Add(item);
            }

            PortItems = _portItems;
            RemoveScreenRect();
        }

        /// <summary>
        /// 删除副网口画布矩形块
        /// </summary>
        private void RemoveScreenRect()
        {
            // Cabinets placed on a port that is now a slave are moved to port index 0xFF, and the
            // canvas is redrawn.
            for (int i = 0; i < _portItems.Count; i++)
            {
                if (_portItems[i].HaveSlavePort)
                {
                    MainViewMode.Cabniets.ToList().FindAll(c => c.PortIndex == _portItems[i].SlavePortInt - 1)?.ForEach(c => c.PortIndex = 0xFF);
                }
            }

            MainViewMode.DrawAngle();
        }

        /// <summary>
        /// 转换网口
        /// </summary>
        /// <param name="portUIList"></param>
        /// <returns></returns>
        private List<PortBaeInfo> ConvertToPortInfo(ObservableCollection<PortUIMode> portUIList)
        {
            // Each row yields its master and, if present, its slave. Slaves carry no load value,
            // and the list is sorted by port number so that SetReduPort can pair by position.
            List<PortBaeInfo> portInfoList = new List<PortBaeInfo>();
            for (int i = 0; i < portUIList.Count; i++)
            {
                var masterInfo = new PortBaeInfo
                {
                    PortInt = portUIList[i].MasterPortInt,
                    PortLink = portUIList[i].MasterLinkEnable,
                    PortLoadPercent = portUIList[i].PortLoadPercent,
                    IsSelected = portUIList[i].IsMasterSelected
                };
                portInfoList.Add(masterInfo);
                if (portUIList[i].HaveSlavePort)
                {
                    var slaveInfo = new PortBaeInfo
                    {
                        PortInt = portUIList[i].SlavePortInt,
                        PortLink = portUIList[i].SlaveLinkEnable,
                        IsSelected = portUIList[i].IsSlaveSelected,
                    };
                    portInfoList.Add(slaveInfo);
                }
            }

            portInfoList = portInfoList.OrderBy(p => p.PortInt).ToList();
            return portInfoList;
        }

        /// <summary>
        /// 按网口发送配屏信息
        /// </summary>
        private void PortDrawMouseUp(List<CabnietData> list)
        {
            // The lambda gets the cabinet list as param and must call resultCallback once the
            // device has answered, whether the send failed or not, so that the debouncer knows the
            // call has finished. Failures are only logged.
            _setPortConfigInfoDebouncer.Debounce((param, resultCallback) =>
            {
                ScreenControlService.Instance.SetPortConfigInfo(param, result =>
                {
                    NLogHelper.LogInfo($"设置网口配屏信息，终端计算网口带载{result?.Code}=>{result?.Message}");
                    if (result == null || !result.IsSuccess)
                    {
                        NLogHelper.LogInfo("下发单网口配屏信息失败!SetPortConfigInfo()");
                    }
                    resultCallback?.Invoke();
                });
            }, list, true);
        }

        /// <summary>
        /// 网口配载订阅
        /// </summary>
        private void PortLoadSubscribes()
        {
            // Unsubscribing first keeps repeated loads from stacking handlers on the same topic.
            NLogHelper.LogInfo("monitor_led_ports_load_info UnSubscribe");
            DeviceWebSocketService.Instance.UnSubscribe(MessageTopic.monitor_led_ports_load_info);
            NLogHelper.LogInfo("monitor_led_ports_load_info Subscribe");
            DeviceWebSocketService.Instance.Subscribe(MessageTopic.monitor_led_ports_load_info, true, (topic, sn, data) =>
            {
                if (topic == MessageTopic.monitor_led_ports_load_info.ToString())
                {
                    var message = iJsonConvert.DeserializeObject<WSMessage<PortsLoad>>(Encoding.UTF8.GetString(data.Span));
                    if (message == null)
                    {
                        NLogHelper.LogInfo("monitor_led_ports_load_info message == null");
                        return;
                    }
                    NLogHelper.LogInfo("monitor_led_ports_load_info message = " + iJsonConvert.SerializeObject(message.data));

                    PortsLoad portsLoad = message.GetData();
                    // All loads are zeroed before the update, so a port missing from the message
                    // shows 0. Loads are matched by zero-based PortIndex + 1 and rounded up, so a
                    // LoadRate of 0.501 shows 51.
                    PortItems.ToList().ForEach(r => { r.PortLoadPercent = 0; });
                    if (portsLoad != null && portsLoad.portsLoadInfo.Count > 0)
                    {
                        foreach (var item in portsLoad.portsLoadInfo)
                        {
                            PortUIMode? portUIMode = PortItems.Where(x => x.MasterPortInt == item.PortIndex + 1).FirstOrDefault();
                            if (portUIMode != null)
                            {
                                portUIMode.PortLoadPercent = (int)Math.Ceiling(item.LoadRate * 100);
                            }
                        }
                    }
                }
            });
        }

        #endregion Command

        /// <summary>
        /// 异型屏配置下发
        /// </summary>
        /// <param name="time"></param>
        private async Task SendConfigInfoSubscribes(int time)
        {
            // Subscribes to the layout result topic and waits for it, or until the timeout in
            // seconds fires. The cancel registration calls TrySetCanceled, and awaiting a
            // cancelled task throws an OperationCanceledException, which lands in the timeout
            // branch. The finally block always hides the indicator and drops the subscription.
            using var cts = new CancellationTokenSource();
            try
            {
                var tcs = new TaskCompletionSource<bool>();
                cts.CancelAfter(TimeSpan.FromSeconds(time));

                DeviceWebSocketService.Instance.Subscribe(MessageTopic.screen_display_configScreen_result, false, (topic, sn, data) =>
                {
                    if (topic == MessageTopic.screen_display_configScreen_result.ToString())
                    {
                        var message = iJsonConvert.DeserializeObject<WSMessage<OverLoadInfo>>(Encoding.UTF8.GetString(data.Span));
                        if (message == null) return;
                        bool result = false;
                        OverLoadInfo? data1 = message.GetData();
                        // Only messages with a non-zero ErrorCode end the wait; a message with
                        // code 0 is ignored and the wait continues. Codes 1 to 4 show an error and
                        // 5 reports success. Any other non-zero code completes with false and
                        // shows no message.
                        if (data1 is { ErrorCode: not 0 })
                        {
                            switch (data1.ErrorCode)
                            {
                                case 1:
                                    result = false;
                                    // A PortMaxLoad of 0 shows 65; otherwise it is divided by
                                    // 10000 using integer division, so 650000 shows 65 and 1234567
                                    // shows 123.
                                    string str4 = string.Format(
                                        ResourceDictionaryManager.GetResource("ScreenConfig_PortMaxLoad")!,
                                        data1.portsLoadInfo[0].PortMaxLoad == 0 ? 65 : data1.portsLoadInfo[0].PortMaxLoad / 10000);
                                    string str5 = $"{ResourceDictionaryManager.GetResource("ScreenConfigOverLoad")}({str4})";
                                    Common.View.ResultBox.Instance.ShowResult(str5, ResultType.Error);
                                    break;

                                case 2:
                                    string str1 = ResourceDictionaryManager.GetResource("ScreenConfigOverLoad2")!;
                                    Common.View.ResultBox.Instance.ShowResult(str1, ResultType.Error);
                                    result = false;
                                    break;

                                case 3:
                                    string str2 = ResourceDictionaryManager.GetResource("ScreenConfigOverLoad3")!;
                                    Common.View.ResultBox.Instance.ShowResult(str2, ResultType.Error);
                                    result = false;
                                    break;

                                case 4:
                                    string str3 = ResourceDictionaryManager.GetResource("ScreenConfigOverLoad4")!;
                                    Common.View.ResultBox.Instance.ShowResult(str3, ResultType.Error);
                                    result = false;
                                    break;
                                case 5:
                                    Common.View.ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_SendSuccessTip")!, ResultType.Success);
                                    result = true;
                                    break;
                            }
                            tcs.SetResult(result);
                        }
                    }
                });

                await using CancellationTokenRegistration _ = cts.Token.Register(() => tcs.TrySetCanceled());
                bool ok = await tcs.Task;
                Brireria.Base.Log.NLogHelper.LogInfo($"screen_display_configScreen_result websocket result is {ok}");

                // After success, the device's screen size is reset. The finished report is sent
                // only for screens not flagged as long.
                if (ok && Device != null)
                {
                    Brireria.Base.Log.NLogHelper.LogInfo($"screen_display_configScreen_result update screen size");
                    // 配屏成功后通知病毒更新屏幕大小
                    Brireria.Bll.Device.DeviceListService.Instance.ResetScreenSize(Device, 0, 0);
                    Brireria.Base.Log.NLogHelper.LogInfo($"screen_display_configScreen_result update screen size finished");

                    if (!IsLongScreen)
                    {
                        Brireria.Base.Log.NLogHelper.LogInfo($"screen_display_configScreen_result ReportScreenConfigFinished");
                        // 长宽不超设备、长屏、走无需点亮SDK流程，此处自行通知先知无需点亮
                        Brireria.Bll.Device.Control.ScreenControlService.Instance.ReportScreenConfigFinished();
                    }
                }
            }
            catch (OperationCanceledException)
            {
                NLogHelper.LogInfo("screen_display_configScreen_result  timeout");
                Common.View.ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_Operation_Timeout")!, ResultType.Error);
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("screen_display_configScreen_result exception ", ex);
                Common.View.ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_Operation_Failed")!, ResultType.Error);
            }
            finally
            {
                IsShowLoading = false;
                DeviceWebSocketService.Instance.UnSubscribe(MessageTopic.screen_display_configScreen_result);
            }
        }

        /// <summary>
        /// 映射按键
        /// </summary>
        /// <param name="obj"></param>
        private void MappingCMD(object obj)
        {
            // Sends the current switch state; a successful reply shows nothing.
            ScreenControlService.Instance.SetMappingStatus(MappingStaus, (result) =>
            {
                if (result == null || !result.IsSuccess)
                {
                    Common.View.ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_SetFailedTip")!, ResultType.Error);
                }
            });
        }

        /// <summary>
        /// 刷新端口信息命令
        /// </summary>
        /// <param name="obj"></param>
        private void RefreshPortInfoCMD(object obj)
        {
            GetPortInfo(true);
        }

        /// <summary>
        /// When called from the refresh button (isOnly), the loading indicator is shown here. A
        /// reply is applied only if its Sn matches the current device, so a reply for a device
        /// selected earlier is ignored. At the end the indicator stays on while the layout read is
        /// still in flight.
        /// </summary>
        private void GetPortInfo(bool isOnly = false)
        {
            if (isOnly)
            {
                IsShowLoading = true;
            }
            IsGettingPorts = true;
            ScreenControlService.Instance.GetLinkStates((result) =>
            {
                if (result != null && result.IsSuccess)
                {
                    List<PortLinkInfo> ports = result.Data;
                    if (ports != null && result.Sn == this.Device?.Sn)
                    {
                        if (ports != null && ports.Count > 0)
                        {
                            // A non-empty reply updates the count and then rebuilds the rows and
                            // redundancy guess from the same list.
                            PortCount = ports.Count;
                        }
                        else
                        {
                            // An empty port list keeps the default count and returns early, after
                            // resetting the loading flags.
                            PortCount = defaultPortCount;
                            IsGettingPorts = false;
                            IsShowLoading = IsGettingScreenConfig;
                            return;
                        }
                        RefreshPortStatus(ports);
                        GetReduType(ports);
                    }
                }
                if (isOnly)
                {
                    IsShowLoading = false;
                }
                IsGettingPorts = false;
                IsShowLoading = IsGettingScreenConfig;
            });
        }

        /// <summary>
        /// 获取第一个端口下第一个扫描盒信息
        /// </summary>
        private void GetEffectiveScanBoradCMD()
        {
            // Copies the reply into the existing _scanBoardSize object, which ResetData and
            // SetDefaultWidthHeight read. It then applies that size to canvas port 0 only if no
            // cabinet is placed there yet.
            ScreenControlService.Instance.GetFirstLinkScanBoardCardInfo((result) =>
            {
                if (result != null && result.IsSuccess)
                {
                    ScanBoardSize? data = result.Data;
                    if (data != null)
                    {
                        _scanBoardSize.PortIndex = data.PortIndex;
                        _scanBoardSize.ConnectedIndex = data.ConnectedIndex;
                        _scanBoardSize.Width = data.Width;
                        _scanBoardSize.Height = data.Height;

                        MainViewMode.IsClickPort = true;
                        SetDefaultWidthHeight(1, true);
                    }
                }
            });
        }

        /// <summary>
        /// Anything other than Visible, including Hidden, switches to Visible.
        /// </summary>
        private void ScanBoardVisbleCMD(object obj)
        {
            if (ScanBoardVisble == Visibility.Visible)
            {
                ScanBoardVisble = Visibility.Collapsed;
            }
            else
            {
                ScanBoardVisble = Visibility.Visible;
            }
        }

        private LoadFileView? _loadFileView;
        private LoadFileViewModel _loadFileVM;

        private void LoadScanBoardCMD(object obj)
        {
            // Opens a fresh modal dialog each time and keeps its view model in a field until the
            // next open.
            _loadFileView = new LoadFileView();
            _loadFileVM = (LoadFileViewModel)_loadFileView.DataContext;
            _loadFileVM.UpdateTitle(false);
            _loadFileView.ShowDialog();
        }

        private void CloundScanBoardCMD(object obj)
        {
            _loadFileView = new LoadFileView();
            _loadFileVM = (LoadFileViewModel)_loadFileView.DataContext;
            _loadFileVM.UpdateTitle(true);
            _loadFileView.ShowDialog();
        }

        /// <summary>
        /// Read only by ReduSelectionChangedCMD; Init sets it and clears it.
        /// </summary>
        private bool _isLoading = false;

        /// <summary>
        /// 从屏体读回
        /// </summary>
        /// <param name="obj"></param>
        private void OnReadFromHWCommand(object obj)
        {
            // Repeats the full read of ports, scan board and layout; nothing is read when the
            // device is marked unsupported.
            GetDeviceMessage();
        }

        /// <summary>
        /// 获取配屏信息
        /// </summary>
        private void GetScreenInfo()
        {
            // Only the first ScreenAttributes entry is used; an empty or missing one ends the read
            // and leaves the current canvas as it is.
            IsGettingScreenConfig = true;
            ScreenControlService.Instance.GetScreenConfigInfo((result) =>
            {
                if (result != null && result.IsSuccess)
                {
                    NLogHelper.LogInfo("读取配屏信息成功!!!");
                    if (result.Data == null || result.Data.ScreenAttributes == null || result.Data.ScreenAttributes.Count == 0)
                    {
                        NLogHelper.LogInfo("读取配屏信息成功,但result.Data为空!!!");
                        // This early return resets the loading state before leaving.
                        IsShowLoading = IsGettingPorts;
                        IsGettingScreenConfig = false;
                        return;
                    }
                    NLogHelper.LogInfo("读取配屏信息：" + JsonConvert.SerializeObject(result.Data.ScreenAttributes[0]));

                    var infos = result.Data.ScreenAttributes[0].ScanInfos;

                    // The canvas is rebuilt from scratch. Grid positions come from row and column
                    // times the grid cell size; for example, column 3 with a cell size of 40 gives
                    // LocationX 120. The casts narrow the device values to the canvas field types.
                    MainViewMode.Cabniets.Clear();
                    MainViewMode.CabnietSelected = null;
                    foreach (var a in infos)
                    {
                        MainViewMode.Cabniets.Add(new CabnietData()
                        {
                            ConnectIndex = (short)a.ConnectIndex,
                            Height = (ushort)a.Height,
                            PortIndex = (byte)a.PortIndex,
                            Width = (ushort)a.Width,
                            X = (ushort)a.X,
                            Y = (ushort)a.Y,
                            RowIndex = a.RowIndex,
                            ColIndex = a.ColIndex,
                            LocationX = a.ColIndex * MainViewMode.GridWidthHeight,
                            LocationY = a.RowIndex * MainViewMode.GridWidthHeight
                        });
                    }

                    if (result.Data.ScreenLimit != null)
                    {
                        // A MaxPortWidth of 0 or less gives 0, which turns off the per-port width
                        // check in OnSendToHWCommand.
                        MainViewMode.SinglePortOverLoad = result.Data.ScreenLimit.MaxPortWidth > 0 ? result.Data.ScreenLimit.MaxPortWidth : 0;
                        if (result.Data.ScreenLimit.MaxTotalWidth > 0)
                        {
                            _maxWidth = result.Data.ScreenLimit.MaxTotalWidth;
                        }
                        else
                        {
                            _maxWidth = Device == null || Device.MaxWidth == 0 ? 4096 : Device.MaxWidth;
                        }

                    }
                    else
                    {
                        MainViewMode.SinglePortOverLoad = 0;
                        _maxWidth = Device == null || Device.MaxWidth == 0 ? 4096 : Device.MaxWidth;
                    }

                    // Lets the canvas lay out the read-back cabinets for the reported column and
                    // row counts, then selects the first port row as master.
                    MainViewMode.ReadBackDraw(result.Data.ScreenAttributes[0].XCount, result.Data.ScreenAttributes[0].YCount);

                    if (PortItems?.Count > 0)
                    {
                        PortSelectedUpdate(PortItems[0], true);
                    }
                }
                else
                {
                    NLogHelper.LogInfo("读取配屏信息失败!!!GetScreenConfigInfo()");
                }
                // The indicator stays on while the port read is still running; this step is also
                // reached after a failed read.
                IsShowLoading = IsGettingPorts;
                IsGettingScreenConfig = false;
            });
        }
        /// <summary>
        /// 下发配屏信息
        /// </summary>
        /// <param name="obj"></param>
        private async void OnSendToHWCommand(object obj)
        {
            // The checks run in order: per-port width, total width against _maxWidth, then the
            // optional resolution check. After that come the optional backup-port data and the
            // layout itself. A failed check returns before anything is sent.
            var mainVM = this;

            // For this device type, only the success message is shown and no layout is sent.
            if (mainVM.Device?.DeviceType == DeviceType.J5000_IP01)
            {
                Common.View.ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_SendSuccessTip")!, ResultType.Success);
                return;
            }

            // Runs only when a per-port limit was read back: any port whose cabinet width exceeds
            // it shows the overload view and stops the send.
            if (mainVM.MainViewMode.SinglePortOverLoad != 0 && mainVM.MainViewMode.GetCabinetPortMaxWidth().Exists(r => r > mainVM.MainViewMode.SinglePortOverLoad))
            {
                mainVM.MainViewMode.ShowPortOverload();
                return;
            }

            mainVM.IsShowLoading = true;
            mainVM.IsSend = true;
            // The data to send is taken from the canvas before the checks, so later dialogs do not
            // change what is sent.
            var toSend = mainVM.MainViewMode.GetDatas(isSend: true);
            mainVM.IsSupportCheckResolution = false;
            // A canvas wider than the device limit is treated as a long screen, which the canvas
            // must confirm is valid before the send goes on.
            if (mainVM.MainViewMode.GetCabinetMaxWidth() > _maxWidth)
            {
                mainVM.IsLongScreen = true;
                if (!mainVM.MainViewMode.ValidOverlengthScreen())
                {
                    Common.View.ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_OverLenthScreenFailedTip")!, ResultType.Error);
                    mainVM.IsShowLoading = false;
                    return;
                }
            }
            else
            {
                mainVM.IsLongScreen = false;
            }

            bool isContinue = false;

            #region 分辨率适配

            // Runs only when the device matches resolution on its own. Statuses 3 and 6 mark
            // resolution adaptation, 4 and 7 ask the user through a modal dialog, and 5 stops with
            // an error. Any other status, or a failed check, continues with no change. A
            // successful check also clears the long-screen flag.
            if (mainVM.Device.SFConfig.ConfigInfo.Resolution.AutoScreenMatchingResolution)
            {
                int width = 0;
                int height = 0;
                mainVM.MainViewMode.GetScanBoardMaxinfo(out width, out height);
                var res = await ScreenControlService.Instance.CheckResolutionStatus(width, height);

                if (res != null && res.Data != null && res.IsSuccess)
                {
                    NLogHelper.LogInfo($"配屏下发，是否支持分辨率适配，res.Data={iJsonConvert.SerializeObject(res.Data)};");
                    mainVM.IsLongScreen = false;
                    mainVM.IsSupportCheckResolution = false;
                    switch (res.Data.status)
                    {
                        case 3:
                            mainVM.IsSupportCheckResolution = true;
                            break;

                        case 4:
                            DialogWindow dia = new DialogWindow(true);
                            if (dia.DataContext is DialogBoxViewModel dialogBoxViewModel)
                            {
                                dialogBoxViewModel.SetDialogType(DialogType.Confirm);
                                dialogBoxViewModel.ContentTip = ResourceDictionaryManager.GetResource("ExceedLoadingTip2")!;
                                dialogBoxViewModel.Content = ResourceDictionaryManager.GetResource("IsContinueSend")!;
                                dialogBoxViewModel.TipsVisibility = Visibility.Visible;
                                dialogBoxViewModel.ConfirmCallback = () => { isContinue = true; };
                                dia.ShowDialog();
                            }
                            // ShowDialog is modal, so isContinue already holds the user's answer
                            // here; cancelling clears the indicator and stops the send.
                            if (!isContinue)
                            {
                                mainVM.IsShowLoading = false;
                                return;
                            }
                            break;
                        case 5:
                            string str1 = ResourceDictionaryManager.GetResource("SuperClockTip")!;
                            ResultBox.Instance.ShowResult(str1, ResultType.Error);
                            mainVM.IsShowLoading = false;
                            return;
                        case 6:
                            mainVM.IsSupportCheckResolution = true;
                            break;
                        case 7:
                            var dialog2 = new DialogWindow(true);
                            if (dialog2.DataContext is DialogBoxViewModel dialogBoxViewModel2)
                            {
                                dialogBoxViewModel2.SetDialogType(DialogType.Confirm);
                                dialogBoxViewModel2.Content = ResourceDictionaryManager.GetResource("IsContinueSend")!;
                                dialogBoxViewModel2.ContentTip =
                                    string.Format(ResourceDictionaryManager.GetResource("ExceedWHTip2")!, res.Data.side.width[0], res.Data.side.width[1], res.Data.side.height[0], res.Data.side.height[1]);
                                dialogBoxViewModel2.TipsVisibility = Visibility.Visible;
                                dialogBoxViewModel2.ConfirmCallback = () => { isContinue = true; };
                                dialog2.ShowDialog();
                            }

                            if (!isContinue)
                            {
                                mainVM.IsShowLoading = false;
                                return;
                            }

                            break;
                    }
                }
                else
                {
                    NLogHelper.LogInfo($"配屏下发，是否支持分辨率适配，res=null;");
                }
            }

            #endregion 分辨率适配

            // Backup-port data is sent before the layout; its reply is not awaited, and a failure
            // only shows an error.
            if (mainVM.Device.SFConfig.ConfigInfo.ScreenConfig.Redundancy)
            {
                ScreenControlService.Instance.SetBackupPortsInfo(BackupInfoConvert(), (result) =>
                {
                    if (result == null || !result.IsSuccess)
                    {
                        Common.View.ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_SendFailedTip")!, ResultType.Error);
                        NLogHelper.LogInfo("下发配屏冗余信息失败!SetBackupPortsInfo()");
                    }
                });
            }
            // The last argument is false only when the user confirmed a status 4 or 7 warning.
            // ErrorCodes 1 to 4 stop with a message, while 0 and any other code go on to the
            // completion step.
            ScreenControlService.Instance.SetScreenConfigInfo(toSend, result =>
            {
                if (result != null && result.IsSuccess && result.Data != null)
                {
                    switch (result.Data.ErrorCode)
                    {
                        case 0:
                            NLogHelper.LogInfo("未超带载SetScreenConfigInfo");
                            break;

                        case 1:
                            // Uses the same port-load formula as the WebSocket result handler: 0
                            // shows 65, and other values are divided by 10000.
                            string str4 = string.Format(ResourceDictionaryManager.GetResource("ScreenConfig_PortMaxLoad")!, result.Data.portsLoadInfo[0].PortMaxLoad == 0 ? 65 : result.Data.portsLoadInfo[0].PortMaxLoad / 10000);
                            string str5 = $"{ResourceDictionaryManager.GetResource("ScreenConfigOverLoad")}({str4})";
                            Common.View.ResultBox.Instance.ShowResult(str5, ResultType.Error);
                            mainVM.IsShowLoading = false;
                            return;

                        case 2:
                            string str1 = ResourceDictionaryManager.GetResource("ScreenConfigOverLoad2")!;
                            Common.View.ResultBox.Instance.ShowResult(str1, ResultType.Error);
                            mainVM.IsShowLoading = false;
                            return;

                        case 3:
                            string str2 = ResourceDictionaryManager.GetResource("ScreenConfigOverLoad3")!;
                            Common.View.ResultBox.Instance.ShowResult(str2, ResultType.Error);
                            mainVM.IsShowLoading = false;
                            return;

                        case 4:
                            string str3 = ResourceDictionaryManager.GetResource("ScreenConfigOverLoad4")!;
                            Common.View.ResultBox.Instance.ShowResult(str3, ResultType.Error);
                            mainVM.IsShowLoading = false;
                            return;
                    }

                    try
                    {
                        // IsSend is still true unless the indicator was cleared earlier. With
                        // resolution adaptation or a long screen, the device's loading action is
                        // stopped at once. Otherwise SendConfigInfoSubscribes waits up to 30
                        // seconds for the result topic; it is started without being awaited.
                        if (mainVM.IsSend)
                        {
                            if (mainVM.IsSupportCheckResolution ||
                                (!mainVM.IsSupportCheckResolution && mainVM.IsLongScreen))
                            {
                                DeviceManager.Instance.UpdateDeviceAction(mainVM.Device.Sn, DeviceAction.StopLoading);
                            }
                            else
                            {
                                mainVM.SendConfigInfoSubscribes(30);
                            }
                        }
                        else
                        {
                            mainVM.SendConfigInfoSubscribes(30);
                        }
                    }
                    catch (Exception e)
                    {
                        NLogHelper.LogError("下发配屏异常！", e);
                    }
                }
                else
                {
                    // A failed or empty reply ends the send here with an error.
                    Common.View.ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_SetFailedTip")!, ResultType.Error);
                    NLogHelper.LogInfo("下发配屏信息失败!SetScreenConfigInfo()");
                    mainVM.IsShowLoading = false;
                    return;
                }
            }, !isContinue);
        }

        /// <summary>
        /// 转换冗余信息
        /// </summary>
        /// <returns></returns>
        private BackupPortsInfo BackupInfoConvert()
        {
            // Lists each master port with IsMainPort true and, after it, its slave tied to the
            // master through BelongMainPort. For example, a row 1/5 gives entries 1 (main) and 5
            // (belongs to 1).
            BackupPortsInfo data = new BackupPortsInfo();
            for (int i = 0; i < PortItems.Count; i++)
            {
                BackupPortInfo masterInfo = new BackupPortInfo
                {
                    portNO = PortItems[i].MasterPortInt,
                    IsMainPort = true
                };
                data.RedundancyPortsInfoList.Add(masterInfo);
                if (PortItems[i].HaveSlavePort)
                {
                    BackupPortInfo slaveInfo = new BackupPortInfo
                    {
                        portNO = PortItems[i].SlavePortInt,
                        IsMainPort = false,
                        BelongMainPort = PortItems[i].MasterPortInt
                    };
                    data.RedundancyPortsInfoList.Add(slaveInfo);
                }
            }
            return data;
        }

        /// <summary>
        /// 显示测试
        /// </summary>
        /// <param name="obj"></param>
        private void OnDisplayControlCommoand(string obj)
        {
            // Convert.ToInt32 throws a FormatException for text that is not a number.
            DisplayTetsType type = (DisplayTetsType)Convert.ToInt32(obj);

            UpdateDisplayTypeUI(type);
        }

        /// <summary>
        /// 切换为普通模式
        /// </summary>
        /// <param name="obj"></param>
        private void OnZoomCloseCommoand(string obj)
        {
            // Newer video firmware (VideoVersion2) gets a single zoom call with -1. Otherwise the
            // current HDMI config is read, changed and written back, so other input settings stay
            // as they are.
            if (Device == null)
            {
                return;
            }
            if (Device.SFConfig.ConfigInfo.VideoSource.VideoVersion2)
            {
                VideoSourceService.Instance.SetVideoZoom(-1, (result) =>
                {
                    if (result != null && result.IsSuccess)
                    {
                        NLogHelper.LogInfo("SetZoomInfo set successful");
                        Common.View.ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_SetSuccessTip")!, ResultType.Success);
                    }
                    else
                    {
                        Common.View.ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_SetFailedTip")!, ResultType.Error);
                    }
                });
            }
            else
            {
                VideoSourceService.Instance.GetHDMIConfig((result) =>
                {
                    if (result != null && result.IsSuccess)
                    {
                        VideoSourceConfigData? tempConfigData = result.Data;
                        if (tempConfigData != null)
                        {
                            SetInputSourceModeV1(tempConfigData);
                            return;
                        }
                    }
                    NLogHelper.LogInfo("GetHDMIConfig Failed");
                    Common.View.ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_SetFailedTip")!, ResultType.Error);
                });
            }
        }

        /// <summary>
        /// 设置屏体处理器的输入源
        /// </summary>
        /// <param name="tempConfigData">屏体处理器的输入源</param>
        private void SetInputSourceModeV1(VideoSourceConfigData tempConfigData)
        {
            // Only the scaling flag is cleared on the config object that was read back, before it
            // is written to the device.
            tempConfigData.IsScale = false;
            VideoSourceService.Instance.SetHDMIConfig(tempConfigData, (result) =>
            {
                if (result != null && result.IsSuccess)
                {
                    NLogHelper.LogInfo("SetHDMIConfig successful");
                    Common.View.ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_SetSuccessTip")!, ResultType.Success);
                }
                else
                {
                    NLogHelper.LogInfo("SetHDMIConfig Failed");
                    Common.View.ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_SetFailedTip")!, ResultType.Error);
                }
            });
        }

        /// <summary>
        /// 页面切换
        /// </summary>
        /// <param name="parameter"></param>
        public void OnNavigatedTo(Dictionary<string, object?>? parameter = null)
        {
            // Removing before adding keeps a single language handler when the page is entered more
            // than once.
            CommonAppConfig.AppLanguageChanged -= LanguageChanged;
            CommonAppConfig.AppLanguageChanged += LanguageChanged;
        }

        public void OnPageShow()
        {
        }

        public void OnPageHide()
        {
        }

        public bool CanNavigatedAway()
        {
            return true;
        }

        public void OnNavigatedAway()
        {
            // Leaving the page detaches the language handler, so list rebuilding stops until the
            // next OnNavigatedTo.
            CommonAppConfig.AppLanguageChanged -= LanguageChanged;
        }

        public override void OnUnLoad()
        {
            // Stops any self-test and then sends the black-screen value true, the value
            // SendDisplayControl uses for mode 0. The second call is made only if closing the test
            // succeeded, and failures are only logged.
            base.OnUnLoad();
            //退出黑屏界面退出自测试画面
            DisplayControlService.Instance.CloseTest((result) =>
            {
                if (result == null || !result.IsSuccess)
                {
                    NLogHelper.LogInfo($"配屏界面退出，退出自测试画面失败。{result?.Code}==>{result?.Message}");
                }
                else
                {
                    //退出黑屏界面设置为正常显示
                    DisplayControlService.Instance.SetBlackScreenValue(true, (c) =>
                    {
                        if (c == null || !c.IsSuccess)
                        {
                            NLogHelper.LogInfo($"配屏界面退出，设置正常画面失败。{c?.Code}==>{c?.Message}");
                        }
                    });
                }
            });
        }
    }
}
