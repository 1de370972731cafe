/*
 * Drives the detail screen for one device chosen in the device tree. When a device item is
 * selected, it rebuilds the left menu of function nodes, creates the child pages on the first call
 * only, and reopens the last section the user entered (or Peripheral, or the first node).
 * EnterAction is the single navigation path: it selects and expands the matching menu node,
 * remembers it, resets layout state, and then switches CurrentPage for the network, cloud-server
 * and LED-screen sections. Returning to the main screen and sending Back both go through the
 * host-supplied NavigateAction. A confirmed restart starts a reboot and marks the device offline
 * afterwards.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Utils;
using Helper = Brireria.Base.Utils.Helper;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Device.ViewModel;
using Brireria.UI.MonitorControl.Models;
using Brireria.UI.MonitorControl.View;
using Brireria.UI.MonitorControl.View.CloudServer;
using Brireria.UI.MonitorControl.View.ExternalDevice;
using Brireria.UI.MonitorControl.View.LEDScreen;
using Brireria.UI.MonitorControl.View.UserControlView;
using Brireria.UI.MonitorControl.View.UserControlView.ControlChildView;
using Brireria.UI.MonitorControl.ViewModel.ControlChildVM;
using Brireria.UI.MonitorControl.ViewModel.LEDScreen;
using Brireria.UI.MonitorControl.ViewModel.UserControlViewMode;
using brireria.Core.Device;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media;
using Brireria.Bll.Device.Control;
using Newtonsoft.Json;
using System.Windows;
using Base.MessageCenter;
using System.Windows.Threading;
using Brireria.Bll.Model.Device;

namespace Brireria.UI.MonitorControl.ViewModel
{
    /// <summary>
    /// Reacts to device-tree selection through the OnTreeItemSelectChanged override of its base
    /// class, and exposes the menu (Nodes) and the page to show (CurrentPage) for binding.
    /// </summary>
    public class DetailMonitoriConfigVM : UiDeviceSelectedViewModel
    {
        /// <summary>
        /// Cached pages and their view models. OnPageLoadedAction creates them once and reuses them
        /// for every device. Each view model comes from an `as` cast of the page's DataContext, so
        /// it is null if the DataContext has another type.
        /// </summary>
        private ControlPictureView _controlPictureVIew = null;
        private ControlPictureViewModel _controlPictureVM = null;
        private InputSourceControlView _inputSourceControlView = null;
        private InputSourceControlVM _inputSourceControlVM = null;
        private NetWorkPage _netWorkPage = null;
        private NetWorkPageVM _netWorkPageVM = null;
        private ProgramControlPage _programControlPage = null;
        private ProgramControlViewModel _programControlVM = null;
        private PlayControl _playControl = null;
        private PlayControlViewModel _playControlViewModel = null;
        private PowerControlView _powerControlView = null;
        private PowerControlViewModel _powerControlViewModel = null;
        private LEDScreenConfigView _ledScreenConfigView = null;
        private LEDScreenConfigViewMode _ledScreenConfigViewMode = null;
        private ExternalDeviceView _externalDeviceView = null;
        private AboutScreenPage _aboutScreenPage = null;
        private AboutScreenViewModel _aboutScreenVM = null;
        /// <summary>
        /// Top-level menu nodes. The collection is replaced by a new one on every device selection.
        /// </summary>
        private ObservableCollection<FunctionNodeViewModel> _nodes;
        /// <summary>
        /// Section last entered through EnterAction, so that selecting another device reopens the
        /// same section if its menu has it. It stays null until EnterAction first finds a matching
        /// node.
        /// </summary>
        private EnterEnum? _lastEnterEnum;
        /// <summary>
        /// Set from the selected tree item and cleared when a non-device item is selected. The menu
        /// builder, the support checks and the restart read it.
        /// </summary>
        public DeviceModel DeviceModel { get; set; }
        /// <summary>
        /// Supplied by the hosting screen. The commands check it for null before using it.
        /// </summary>
        public Action<EnterEnum> NavigateAction { get; set; }
        /// <summary>
        /// Builds a new command on every read, unlike the cached Back and TreeView commands. It can
        /// always execute.
        /// </summary>
        public ICommand TestCommand
        {
            get
            {
                return new DelegateCommand<object>(OnCopyCommmad, (arg) => { return true; });
            }
        }
        /// <summary>
        /// Asks the host to go Back. Does nothing when no NavigateAction is set.
        /// </summary>
        public void OnCopyCommmad(object obj)
        {
            if (NavigateAction != null)
            {
                NavigateAction(EnterEnum.Back);
            }
        }
        /// <summary>
        /// The setter raises a change notification so that the bound tree follows when
        /// DefaultNodeData swaps in a whole new collection.
        /// </summary>
        public ObservableCollection<FunctionNodeViewModel> Nodes
        {
            get { return _nodes; }

            set
            {
                _nodes = value;
                base.RaisePropertyChanged("Nodes");
            }
        }

        /// <summary>
        /// Starts at 1. EnterAction resets it to 1 on every navigation, and only the SetLEDScreen
        /// section raises it to 2.
        /// </summary>
        private int _deviceSpan = 1;
        public int DeviceSpan
        {
            get { return _deviceSpan; }

            set
            {
                _deviceSpan = value;
                base.RaisePropertyChanged("DeviceSpan");
            }
        }

        /// <summary>
        /// Passes needLoad: true to the base view model.
        /// </summary>
        public DetailMonitoriConfigVM() : base(needLoad: true)
        {

        }

        /// <summary>
        /// Page shown in the detail area. Some sections replace it; the others leave it unchanged.
        /// </summary>
        private System.Windows.Controls.Page _currentPage;
        public System.Windows.Controls.Page CurrentPage
        {
            get { return _currentPage; }
            set
            {
                SetProperty(ref _currentPage, value);
            }
        }
        /// <summary>
        /// Created on first read with ??= and the same instance is reused afterwards.
        /// </summary>
        private ICommand _backCommand;
        public ICommand BackCommand
        {
            get
            {
                return _backCommand ??= new DelegateCommand<object>(JumpPage, (arg) => { return true; });
            }
        }

        /// <summary>
        /// Same lazy caching as BackCommand. The command parameter is expected to be the clicked
        /// FunctionNodeViewModel.
        /// </summary>
        private ICommand _treeViewClickCommand;
        public ICommand TreeViewClickCommand
        {
            get
            {
                return _treeViewClickCommand ??= new DelegateCommand<object>(TreeViewJumpPage, (arg) => { return true; });
            }
        }

        public override void OnLoaded()
        {
            base.OnLoaded();
        }

        /// <summary>
        /// 设置默认值
        /// </summary>
        private void OnPageLoadedAction()
        {
            // The menu is rebuilt before the early return, so every device gets fresh node objects
            // (and a fresh cloud-server decision) even though the pages are reused.
            DefaultNodeData();
            // The picture view doubles as the "pages already created" flag. Once it exists, no
            // page is created again.
            if (this._controlPictureVIew != null)
            {
                return;
            }
            this._controlPictureVIew = new ControlPictureView();
            this._controlPictureVM = this._controlPictureVIew.DataContext as ControlPictureViewModel;

            this._netWorkPage = new NetWorkPage();
            this._netWorkPageVM = this._netWorkPage.DataContext as NetWorkPageVM;

            this._programControlPage = new ProgramControlPage();
            this._programControlVM = this._programControlPage.DataContext as ProgramControlViewModel;

            // The input-source view model is taken a few lines below. The order does not matter
            // because each pair only reads its own page's DataContext.
            this._inputSourceControlView = new InputSourceControlView();

            this._playControl = new PlayControl();
            this._playControlViewModel = this._playControl.DataContext as PlayControlViewModel;
            this._inputSourceControlVM = this._inputSourceControlView.DataContext as InputSourceControlVM;

            this._powerControlView = new PowerControlView();
            this._powerControlViewModel = this._powerControlView.DataContext as PowerControlViewModel;

            this._ledScreenConfigView = new LEDScreenConfigView();
            this._ledScreenConfigViewMode = this._ledScreenConfigView.DataContext as LEDScreenConfigViewMode;

            // Only the page is kept for the external-device section; no view model is captured.
            this._externalDeviceView = new ExternalDeviceView();

            this._aboutScreenPage = new AboutScreenPage();
            this._aboutScreenVM = this._aboutScreenPage.DataContext as AboutScreenViewModel;
        }

        /// <summary>
        /// Worked cases: clicking a collapsed parent that has children expands it and enters its
        /// first child. Clicking an expanded parent collapses it and enters the parent's own type.
        /// Clicking a leaf enters its type. Arguments that are not a FunctionNodeViewModel are
        /// ignored.
        /// </summary>
        private void TreeViewJumpPage(object obj)
        {
            FunctionNodeViewModel model = obj as FunctionNodeViewModel;
            if (model != null)
            {
                if (model.Children.Count > 0)
                {
                    model.IsExpanded = !model.IsExpanded;
                    if (model.IsExpanded)
                    {
                        // CurType holds the enum's integer value, so casting it back picks the
                        // matching EnterEnum section.
                        EnterAction((EnterEnum)model.Children.First().CurType);
                        return;
                    }
                    EnterAction((EnterEnum)model.CurType);
                }
                else
                {
                    EnterAction((EnterEnum)model.CurType);
                }
            }
        }

        /// <summary>
        /// 弹出重启确认
        /// </summary>
        private void RestartCommand()
        {
            // Shows a warning dialog built from localized resource strings, with DeveiceRestart as
            // the confirm action and no cancel action.
            ShowDialogWindow(DialogType.Warning, Helper.ResourceDictionaryManager.GetResource("Control_ReStatrWarning"), Helper.ResourceDictionaryManager.GetResource("Control_ReStatrWarningTip"), DeveiceRestart);
        }

        /// <summary>
        /// Opens a modal dialog and fills its view model with the type, texts and callbacks. If the
        /// window's DataContext is not a DialogBoxViewModel, no dialog is shown at all.
        /// </summary>
        private void ShowDialogWindow(DialogType dialogType, string content = "", string contentTip = "", Action confirmCallback = null, Action cancelCallback = null)
        {
            DialogWindow dialogWindow = new DialogWindow(true);
            DialogBoxViewModel model = dialogWindow.DataContext as DialogBoxViewModel;
            if (model != null)
            {
                model.SetDialogType(dialogType);
                model.Content = content;
                model.ContentTip = contentTip;
                model.TipsVisibility = System.Windows.Visibility.Visible;
                model.CancelCallback = cancelCallback;
                model.ConfirmCallback = confirmCallback;
                dialogWindow.ShowDialog();
            }
        }

        /// <summary>
        /// 执行重启
        /// </summary>

        private void DeveiceRestart()
        {
            // Serial number and type are copied before the asynchronous reboot. Selecting another
            // tree item while waiting replaces DeviceModel, and the callback must still act on the
            // device that was rebooted.
            var snTemp = DeviceModel?.Sn;
            var deviceType = DeviceModel?.DeviceType;
            // The callback is async. On success it waits 3000 ms, then marks the device offline
            // and announces the restart. A null or failed result instead shows an error result
            // box.
            RebootService.Instance.Reboot(async (result) =>
            {
                if (result != null && result.IsSuccess)
                {
                    // Large-size monitors get no status change here after a successful reboot.
                    if (deviceType != DeviceType.Large_Size_Monitor)
                    {
                        await Task.Delay(3000);
                        if (!string.IsNullOrEmpty(snTemp))
                        {
                            // Skipped when no serial number was captured, because both the status
                            // update and the message are keyed by it.
                            DeviceManager.Instance.UpdateDeviceStatusInfo(snTemp, new DeviceUpdateModel(DeviceStatus.Offline));
                            // Publishes a "Restarting" message carrying the serial number,
                            // dispatched with Send priority.
                            MessageCenter.Instance.Publish(this, new MessageEventArgs("Restarting", snTemp), DispatcherPriority.Send);
                        }

                    }
                }
                else
                {
                    // Shows an error-type result box; the call passes 3 as its last argument.
                    ResultBox.Instance.ShowResult("重启失败", Common.Enum.ResultType.Error, 3);
                }
            });
        }

        /// <summary>
        /// For a device item, the section is chosen as follows: the last entered section if the new
        /// menu still has it; Peripheral if nothing was entered yet; otherwise the first node.
        /// Example: the last section was CloudServer and the new device supports monitoring
        /// control, so no cloud node is built. GetNodeByType then returns null and GetFirstNode
        /// yields the Network node.
        /// </summary>
        protected override void OnTreeItemSelectChanged(Bll.Model.Device.TreeItemModel model)
        {
            if (model is TreeDeviceItemModel deviceItemModel)
            {
                DeviceModel = deviceItemModel.DeviceModel;
                OnPageLoadedAction();
                var selectedNode = GetNodeByType(_lastEnterEnum ?? EnterEnum.Peripheral) ??
                                  GetFirstNode();
                if (selectedNode != null)
                {
                    EnterAction((EnterEnum)selectedNode.CurType);
                }
            }
            else
            {
                // A non-device selection only clears DeviceModel. The menu and the current page
                // stay as they were.
                DeviceModel = null;
            }
        }

        /// <summary>
        /// Returns the first top-level node, or that node's first child when it has children.
        /// Returns null when Nodes is null or empty.
        /// </summary>
        private FunctionNodeViewModel GetFirstNode()
        {
            var firstNode = Nodes?.FirstOrDefault();
            if (firstNode != null && firstNode.Children.Count > 0)
            {
                return firstNode.Children.FirstOrDefault();
            }
            return firstNode;
        }

        /// <summary>
        /// Finds the top-level node that holds the given type as a direct child. Returns null for
        /// types that are themselves top-level, or that are not in the menu.
        /// </summary>
        private FunctionNodeViewModel GetParentNode(EnterEnum enterEnum)
        {
            return Nodes?.FirstOrDefault(x => x.Children.Any(child => child.CurType == (int)enterEnum));
        }

        /// <summary>
        /// Entry point for the host to open a given section. It first makes sure the menu and pages
        /// exist.
        /// </summary>
        public void UpdateData(EnterEnum enterEnum)
        {
            OnPageLoadedAction();
            EnterAction(enterEnum);
        }

        /// <summary>
        /// 返回主页面
        /// </summary>
        /// <param name="obj"></param>
        private void JumpPage(object obj)
        {
            // BackAction invokes NavigateAction without its own null check, so this check is what
            // guards that call.
            if (NavigateAction != null)
            {
                BackAction();
                return;
            }
        }

        /// <summary>
        /// 执行跳转页面
        /// </summary>
        /// <param name="actionEnum"></param>
        private void EnterAction(EnterEnum actionEnum)
        {
            // Precondition: Nodes must already be built. Both entry points run OnPageLoadedAction
            // first, and tree clicks come from nodes of that collection.
            var node = GetNodeByType(actionEnum);
            if (node != null)
            {
                node.IsSelected = true;
                var parentNode = GetParentNode(actionEnum);
                if (parentNode != null)
                {
                    parentNode.IsExpanded = true;
                }
                // Stored only when a node was found, so a section missing from the menu does not
                // overwrite the remembered one.
                _lastEnterEnum = (EnterEnum)node.CurType;
            }
            // Resets the span and hides the LED user control before the switch, so only the
            // SetLEDScreen case turns them back on and no other section inherits them.
            DeviceSpan = 1;
            if (this._ledScreenConfigViewMode != null)
            {
                this._ledScreenConfigViewMode.UserControlVisble = false;
            }
            // Network sections pass the section's integer value as a string anchor to the network
            // page. Example: both NetWork and OnLine scroll to the OnLine anchor.
            switch (actionEnum)
            {
                case EnterEnum.Peripheral:
                case EnterEnum.MultiFunctionCard:
                case EnterEnum.PeripheralSensor:
                case EnterEnum.PeripheralRF:
                case EnterEnum.ConfigFiles:
                    PeripheralSelected(((int)actionEnum).ToString());
                    break;
                case EnterEnum.NetWork:
                case EnterEnum.OnLine:
                    NetPageSelected(((int)EnterEnum.OnLine).ToString());
                    break;
                case EnterEnum.ControlBase:
                    NetPageSelected2(((int)EnterEnum.ControlBase).ToString());
                    break;
                case EnterEnum.ControlSingle:
                    NetPageSelected2(((int)EnterEnum.ControlSingle).ToString());
                    break;
                case EnterEnum.ControlMutiScreen:
                    NetPageSelected2(((int)EnterEnum.ControlMutiScreen).ToString());
                    break;
                case EnterEnum.TextBox:
                    NetPageSelected2(((int)EnterEnum.TextBox).ToString());
                    break;
                case EnterEnum.VirtualConnection:
                    NetPageSelected2(((int)EnterEnum.VirtualConnection).ToString());
                    break;
                case EnterEnum.CloudServer:
                    // A new cloud-server page is constructed on every visit, unlike the cached
                    // pages.
                    this.CurrentPage = new CloudServerView();
                    break;
                case EnterEnum.NetworkDetection:
                    NetPageSelected(((int)EnterEnum.NetworkDetection).ToString());
                    break;
                // These screen sections leave CurrentPage unchanged; only the menu selection
                // moves.
                case EnterEnum.SingleScreen:
                case EnterEnum.DualScreen:
                case EnterEnum.MultiScreen:
                case EnterEnum.AutoSplice:
                case EnterEnum.PictureAdjustment:
                    break;
                case EnterEnum.WiFi:
                    NetPageSelected(((int)EnterEnum.WiFi).ToString());
                    break;
                case EnterEnum.AP:
                    NetPageSelected(((int)EnterEnum.AP).ToString());
                    break;
                case EnterEnum.FourG:
                    NetPageSelected(((int)EnterEnum.FourG).ToString());
                    break;
                case EnterEnum.GPS:
                    NetPageSelected(((int)EnterEnum.GPS).ToString());
                    break;
                case EnterEnum.SetLEDScreen:
                    {
                        // Switches to the cached LED config page when it is not already showing,
                        // then makes its user control visible in both branches. This undoes the
                        // hiding done before the switch.
                        this.DeviceSpan = 2;
                        if (this.CurrentPage == _ledScreenConfigView)
                        {
                            if (this._ledScreenConfigViewMode != null)
                            {
                                this._ledScreenConfigViewMode.UserControlVisble = true;
                            }
                        }
                        else
                        {

                            this.CurrentPage = this._ledScreenConfigView;
                            if (this._ledScreenConfigViewMode != null)
                            {
                                this._ledScreenConfigViewMode.UserControlVisble = true;
                            }
                        }
                    }
                    break;
                // These sections, and any value not listed, leave CurrentPage unchanged.
                case EnterEnum.Picture:
                case EnterEnum.ControlPlay:
                case EnterEnum.InputSource:
                case EnterEnum.TimeManager:
                case EnterEnum.UdiskPlay:
                case EnterEnum.SimpleUDiskprogram:
                case EnterEnum.Power:
                case EnterEnum.Brightness:
                case EnterEnum.ColorTemperature:
                case EnterEnum.ScreenState:
                case EnterEnum.ChildHandle:
                case EnterEnum.ProgramControl:
                case EnterEnum.ChildProgramControl:
                case EnterEnum.ChildDevice:
                case EnterEnum.AboutScreen:
                default:
                    break;
            }
        }
        /// <summary>
        /// Searches top-level nodes first, then exactly one level of children, and the first match
        /// wins. Example: WiFi, which is not a top-level type in this menu, is looked up among the
        /// children. Returns null when no node carries the type.
        /// </summary>
        private FunctionNodeViewModel GetNodeByType(EnterEnum actionEnum)
        {
            var node = Nodes.FirstOrDefault(n => n.CurType == (int)actionEnum);
            if (node == null)
            {
                foreach (var parentNode in Nodes)
                {
                    if (parentNode.Children.Count > 0)
                    {
                        var childNode = parentNode.Children.FirstOrDefault(child => child.CurType == (int)actionEnum);
                        if (childNode != null)
                        {
                            node = childNode;
                            break;
                        }
                    }
                }
            }
            return node;
        }

        private void PeripheralSelected(string tag)
        {

        }
        private void NetPageSelected(string tag)
        {
            // Swaps to the network page only when it is not already current, and pauses 100 ms
            // only in that case. When the page is already showing, it scrolls right away.
            if (this.CurrentPage != this._netWorkPage)
            {
                this.CurrentPage = _netWorkPage;
                System.Threading.Thread.Sleep(100);
            }

            // The tag is the section's integer value as a string, and the page scrolls to the
            // anchor with that name.
            this._netWorkPage.ScrollToAnchor(tag);
        }

        private void NetPageSelected2(string tag)
        {

        }
        private void NetPageProgramChild(string tag)
        {

        }

        private void BackAction()
        {
            // Asks the host to show the main screen.
            this.NavigateAction(EnterEnum.Main);
        }

        /// <summary>
        /// 文件配置是否支持
        /// </summary>
        /// <returns></returns>
        private bool IsConfigFilesSupport()
        {
            // Like every support check below, this returns false when there is no device or no
            // SFConfig, and otherwise reads flags from the device's config. Here the flag is
            // Traffic.Monitoring_Control.
            return this.DeviceModel != null && this.DeviceModel.SFConfig != null && this.DeviceModel.SFConfig.ConfigInfo.Traffic.Monitoring_Control;
        }
        /// <summary>
        /// Gps是否支持
        /// </summary>
        /// <returns></returns>
        private bool IsGpsSupport()
        {
            // GPS support needs two flags: TimeControl.GPS and GPSLOCATION.
            return this.DeviceModel != null && this.DeviceModel.SFConfig != null && this.DeviceModel.SFConfig.ConfigInfo.TimeControl.GPS && this.DeviceModel.SFConfig.ConfigInfo.GPSLOCATION; ;
        }
        /// <summary>
        /// 四G是否支持
        /// </summary>
        /// <returns></returns>
        private bool IsFourGSupport()
        {
            // 4G support follows the Network.Mobile flag.
            return this.DeviceModel != null && this.DeviceModel.SFConfig != null && this.DeviceModel.SFConfig.ConfigInfo.Network.Mobile;
        }
        /// <summary>
        /// 复用卡是否支持
        /// </summary>
        /// <returns></returns>
        private bool IsMFNSupport()
        {
            // Reads PowerManager.FunctionPowerManager.
            return this.DeviceModel != null && this.DeviceModel.SFConfig != null && this.DeviceModel.SFConfig.ConfigInfo.PowerManager.FunctionPowerManager;
        }
        /// <summary>
        /// 传感器是否支持
        /// </summary>
        /// <returns></returns>
        private bool IsSensorSupport()
        {
            // Reads SensorBoard.IsSupportProduct.
            return this.DeviceModel != null && this.DeviceModel.SFConfig != null && this.DeviceModel.SFConfig.ConfigInfo.SensorBoard.IsSupportProduct;
        }
        /// <summary>
        /// Lora是否支持
        /// </summary>
        /// <returns></returns>
        private bool IsLoraSupport()
        {
            // Reads RadioFrequencyManage.IsSupport.
            return this.DeviceModel != null && this.DeviceModel.SFConfig != null && this.DeviceModel.SFConfig.ConfigInfo.RadioFrequencyManage.IsSupport;
        }
        /// <summary>
        /// 自动拼接是否支持
        /// </summary>
        private bool IsAutoSpliceSupport()
        {
            // Reads ScreenConfig.AutoSplice.
            return this.DeviceModel != null && this.DeviceModel.SFConfig != null && this.DeviceModel.SFConfig.ConfigInfo.ScreenConfig.AutoSplice;
        }
        /// <summary>
        /// 单UDisk节目是否支持
        /// </summary>
        private bool IsSimpleUDiskProgramSupport()
        {
            // Reads PlayManager.SimpleUDiskProgram.
            return this.DeviceModel != null && this.DeviceModel.SFConfig != null && this.DeviceModel.SFConfig.ConfigInfo.PlayManager.SimpleUDiskProgram;
        }


        /// <summary>
        /// TextBox是否支持
        /// </summary>
        private bool IsTextBoxSupport()
        {
            // Reads the same Traffic.Monitoring_Control flag as IsConfigFilesSupport, so the two
            // always return the same answer.
            return this.DeviceModel != null && this.DeviceModel.SFConfig != null && this.DeviceModel.SFConfig.ConfigInfo.Traffic.Monitoring_Control;
        }
        /// <summary>
        /// 虚拟连线是否支持
        /// </summary>
        private bool IsVirtualConnectionSupport()
        {
            // Also reads Traffic.Monitoring_Control, so it agrees with the two checks above.
            return this.DeviceModel != null && this.DeviceModel.SFConfig != null && this.DeviceModel.SFConfig.ConfigInfo.Traffic.Monitoring_Control;
        }
        /// <summary>
        /// 菜单显示
        /// </summary>
        private void DefaultNodeData()
        {
            // Assigning a new, empty collection first makes the bound tree switch to it. Each Add
            // below then reaches the tree through the collection's own change notifications.
            this.Nodes = new ObservableCollection<FunctionNodeViewModel>();
            FunctionNodeViewModel node;

            #region 网络
            // Network is the only node built already expanded. Every node here is top-level with
            // no children added, and its CurType is the section EnterAction opens.
            node = new FunctionNodeViewModel()
            {
                Name = Helper.ResourceDictionaryManager.GetResource("Control_Network"),
                Icon = Helper.ResourceDictionaryManager.GetResourceObj<ImageSource>("Control_NetworkDrawingImage"),
                SelectedIcon = Helper.ResourceDictionaryManager.GetResourceObj<ImageSource>("Control_NetworkSelectedDrawingImage"),
                IsExpanded = true,
                CurType = (int)EnterEnum.NetWork
            };
            this.Nodes.Add(node);
            #endregion

            #region 节目控制
            // Program control node, added second.
            node = new FunctionNodeViewModel()
            {
                Name = Helper.ResourceDictionaryManager.GetResource("Control_ProgramControl"),
                Icon = Helper.ResourceDictionaryManager.GetResourceObj<ImageSource>("Debug_ProgramControlDrawingImage"),
                SelectedIcon = Helper.ResourceDictionaryManager.GetResourceObj<ImageSource>("Debug_ProgramControlSelectDrawingImage"),
                CurType = (int)EnterEnum.ProgramControl,
                IsExpanded = false
            };
            this.Nodes.Add(node);
            #endregion

            #region 输入源
            // Input source node.
            node = new FunctionNodeViewModel()
            {
                Name = Helper.ResourceDictionaryManager.GetResource("Control_InputSource"),
                Icon = Helper.ResourceDictionaryManager.GetResourceObj<ImageSource>("Control_InputSourceDrawingImage"),
                SelectedIcon = Helper.ResourceDictionaryManager.GetResourceObj<ImageSource>("Control_InputSourceSelectedDrawingImage"),
                CurType = (int)EnterEnum.InputSource,
                IsExpanded = false
            };
            this.Nodes.Add(node);
            #endregion

            #region 图片调节
            // Picture adjustment node.
            node = new FunctionNodeViewModel()
            {
                Name = Helper.ResourceDictionaryManager.GetResource("Control_Picture"),
                Icon = Helper.ResourceDictionaryManager.GetResourceObj<ImageSource>("Control_PictureDrawingImage"),
                SelectedIcon = Helper.ResourceDictionaryManager.GetResourceObj<ImageSource>("Control_PictureSelectedDrawingImage"),
                CurType = (int)EnterEnum.Picture,
                IsExpanded = false
            };
            this.Nodes.Add(node);
            #endregion

            #region 电源管理
            // Power management node.
            node = new FunctionNodeViewModel()
            {
                Name = Helper.ResourceDictionaryManager.GetResource("Control_Power"),
                Icon = Helper.ResourceDictionaryManager.GetResourceObj<ImageSource>("Control_PowerDrawingImage"),
                SelectedIcon = Helper.ResourceDictionaryManager.GetResourceObj<ImageSource>("Control_PowerSelectedDrawingImage"),
                IsExpanded = false,
                CurType = (int)EnterEnum.Power
            };
            this.Nodes.Add(node);
            #endregion

            #region 时间管理
            // Time management node.
            node = new FunctionNodeViewModel()
            {
                Name = Helper.ResourceDictionaryManager.GetResource("Control_Time"),
                Icon = Helper.ResourceDictionaryManager.GetResourceObj<ImageSource>("Control_TimeDrawingImage"),
                SelectedIcon = Helper.ResourceDictionaryManager.GetResourceObj<ImageSource>("Control_TimeSelectedDrawingImage"),
                IsExpanded = false,
                CurType = (int)EnterEnum.TimeManager
            };
            this.Nodes.Add(node);
            #endregion

            #region 播放控制
            // Play control node.
            node = new FunctionNodeViewModel()
            {
                Name = Helper.ResourceDictionaryManager.GetResource("Control_Play"),
                Icon = Helper.ResourceDictionaryManager.GetResourceObj<ImageSource>("Control_PlayDrawingImage"),
                SelectedIcon = Helper.ResourceDictionaryManager.GetResourceObj<ImageSource>("Control_PlaySelectedDrawingImage"),
                CurType = (int)EnterEnum.ControlPlay,
                IsExpanded = false
            };
            this.Nodes.Add(node);
            #endregion

            #region 屏幕设置
            // LED screen settings node. Entering it is the only case that sets DeviceSpan to 2.
            node = new FunctionNodeViewModel()
            {
                Name = Helper.ResourceDictionaryManager.GetResource("Control_LEDScreen"),
                Icon = Helper.ResourceDictionaryManager.GetResourceObj<ImageSource>("Control_LEDScreenDrawingImage"),
                SelectedIcon = Helper.ResourceDictionaryManager.GetResourceObj<ImageSource>("Control_LEDScreenSelectedDrawingImage"),
                IsExpanded = false,
                CurType = (int)EnterEnum.SetLEDScreen
            };
            this.Nodes.Add(node);
            #endregion

            // The cloud-server node is added only for a known device that does not support
            // monitoring control. With no DeviceModel, it is left out as well.
            if (this.DeviceModel != null && !this.DeviceModel.GetIsSupportMonitoringControl())
            {
                #region 云平台
                node = new FunctionNodeViewModel()
                {
                    Name = Helper.ResourceDictionaryManager.GetResource("Control_CloudServer"),
                    Icon = Helper.ResourceDictionaryManager.GetResourceObj<ImageSource>("Control_CloudServerDrawingImage"),
                    SelectedIcon = Helper.ResourceDictionaryManager.GetResourceObj<ImageSource>("Control_CloudServerSelectedDrawingImage"),
                    IsExpanded = false,
                    CurType = (int)EnterEnum.CloudServer
                };
                this.Nodes.Add(node);
                #endregion
            }

            #region 外置设备
            // Peripheral node. Its type is also the default section on the first device selection,
            // before any section has been entered.
            node = new FunctionNodeViewModel()
            {
                Name = Helper.ResourceDictionaryManager.GetResource("Control_Peripherals"),
                Icon = Helper.ResourceDictionaryManager.GetResourceObj<ImageSource>("Control_PeripheralsDrawingImage"),
                SelectedIcon = Helper.ResourceDictionaryManager.GetResourceObj<ImageSource>("Control_PeripheralsSelectedDrawingImage"),
                IsExpanded = false,
                CurType = (int)EnterEnum.Peripheral
            };
            this.Nodes.Add(node);
            #endregion

            #region 屏幕信息
            // About-screen node, always added last.
            node = new FunctionNodeViewModel()
            {
                Name = Helper.ResourceDictionaryManager.GetResource("Control_AboutScreen"),
                Icon = Helper.ResourceDictionaryManager.GetResourceObj<ImageSource>("Debug_AboutScreenDrawingImage"),
                SelectedIcon = Helper.ResourceDictionaryManager.GetResourceObj<ImageSource>("Debug_AboutScreenSelectDrawingImage"),
                CurType = (int)EnterEnum.AboutScreen,
                IsExpanded = false,
            };
            this.Nodes.Add(node);
            #endregion
        }

    }
}
