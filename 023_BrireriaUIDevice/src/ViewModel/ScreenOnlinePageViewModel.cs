/*
 * Drives the device screen's bottom tab bar and decides which page the owner shows. Each tab
 * command records a tracking event, sets its own check flag and clears the other tab flags, sets
 * PagePath, gets the page from WpfPageHelper and passes it through UpdatePage to the refresh
 * callback. One ProgramPage is shared by two ProgramPageViewModel instances, and its DataContext
 * is swapped between them depending on the tab and on whether the selected device supports
 * protocol debugging. Tree selection, device status messages and device action callbacks keep the
 * login, offline, restart and auto-login flags current. While the monitoring or real-time
 * debugging tab is active, they also switch between that page and the offline page.
 */
using Base.MessageCenter;
using brireria.Core.Device;
using brireria.Core.Device.Model.Device;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Log;
using Brireria.Base.TrackingPoint;
using Brireria.Base.TrackingPoint.Helper;
using Brireria.Base.TrackingPoint.Models.Enums;
using Brireria.Base.TrackingPoint.Models.Properties;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device;
using Brireria.Bll.Model.Device;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Device.View;
using Brireria.UI.Program.View;
using Brireria.UI.Program.ViewModel;
using Brireria.UI.RealTimeDebug.View;
using Brireria.UI.RealTimeDebug.ViewModel;
using Brireria.UI.Schedule.View;
using Brireria.UI.Schedule.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Brireria.UI.Device.ViewModel
{
    /// <summary>
    /// Every page switch reads the selected device in _treeDeviceItemModel. Before the first device
    /// selection, tab clicks report an empty serial number and skip the offline checks.
    /// </summary>
    internal class ScreenOnlinePageViewModel : UiDeviceSelectedViewModel
    {
        /// <summary>
        /// These resource paths of the tab pages are passed to WpfPageHelper.GetPage and also
        /// stored in PagePath, so PagePath tells which page was chosen last.
        /// </summary>
        private const string REALTIME_DEBUGGING_VIEW_PATH = "/UI.RealTimeDebug;component/View/DebugPage.xaml";
        private const string SCHEDULE_PAGE_VIEW_PATH = "/UI.Schedule;component/View/SchedulePage.xaml";
        private const string SETTINGS_VIEW_PATH = "/UI.Controls;component/View/Settings.xaml";
        private const string PROGRAM_PAGE_VIEW_PATH = "/UI.Program;component/View/ProgramPage.xaml";

        /// <summary>
        /// 监控页面相关
        /// </summary>
        private const string MONITORINGPAGE_VIEW_PATH = "/UI.MonitorControl;component/View/MainControlPage.xaml";

        /// <summary>
        /// This callback is supplied by the owner and receives each page chosen here. UpdatePage is
        /// its only caller, so the owner shows whatever page was passed to it last.
        /// </summary>
        private readonly System.Action<object> _refresh;
        /// <summary>
        /// The program tab uses this view model, which is built with false. The protocol debugging
        /// tab uses _jtProgramPageViewModel, which is built with true. Both live as long as this
        /// object and take turns as the DataContext of the one ProgramPage, so the previous one is
        /// unloaded whenever the other takes over.
        /// </summary>
        private readonly Brireria.UI.Program.ViewModel.ProgramPageViewModel _programPageViewModel;
        private readonly Brireria.UI.Program.ViewModel.ProgramPageViewModel _jtProgramPageViewModel;
        private readonly WpfPageHelper _wpfPageHelper;
        /// <summary>
        /// OnTreeItemSelectChanged sets this when the new device differs from the previous one in
        /// protocol debugging support. The next click on the program or protocol tab passes it on
        /// as the reload flag and then clears it, so only that first click forces OnLoaded. On the
        /// very first selection the previous model is null. The lifted comparison null != true (or
        /// null != false) is then true, so the flag starts set.
        /// </summary>
        private bool _isChangedDeviceType = false;
        /// <summary>
        /// This holds the last dialog opened by ShowLogin. While it is still visible, ShowLogin
        /// returns without opening a second one.
        /// </summary>
        private Window page;
        /// <summary>
        /// Only non-group device items are stored here. Selecting a group leaves the previous
        /// device in place.
        /// </summary>
        private TreeDeviceItemModel? _treeDeviceItemModel;

        /// <summary>
        /// The program tab starts checked and the protocol tab starts visible, but no page is
        /// loaded here. The first page appears when a tree selection or a tab command runs.
        /// </summary>
        public ScreenOnlinePageViewModel(System.Action<object> refresh) : base(false)
        {
            _refresh = refresh;
            _programPageViewModel = new Brireria.UI.Program.ViewModel.ProgramPageViewModel(false);
            _jtProgramPageViewModel = new Brireria.UI.Program.ViewModel.ProgramPageViewModel(true);
            _wpfPageHelper = new WpfPageHelper();
            _programBtnCheck = true;
            _isShowProtocolDebugging = true;
        }
        public override void OnLoaded()
        {
            base.OnLoaded();
            // This subscription is undone by the Unsubscribe in OnUnLoad with the same method
            // group. Each OnLoaded therefore needs a matching OnUnLoad, or the handler keeps
            // receiving messages.
            MessageCenter.Instance.Subscribe("DeviceStatusChanged", OnDeviceStatusChanged, false, DispatcherPriority.DataBind);
        }
        public override void OnUnLoad()
        {
            base.OnUnLoad();
            MessageCenter.Instance.Unsubscribe("DeviceStatusChanged", OnDeviceStatusChanged);
        }
        /// <summary>
        /// The handler ignores messages that carry no DeviceModel or that concern a device other
        /// than the selected one.
        /// </summary>
        private void OnDeviceStatusChanged(object sender, MessageEventArgs e)
        {
            if (!(e.Data is DeviceModel newDevice)) return;

            if (_treeDeviceItemModel == null || _treeDeviceItemModel.DeviceModel.Sn != newDevice.Sn) return;

            DeviceModel? oldDevice = null;
            if (e.OldData is DeviceModel oldData)
            {
                oldDevice = oldData;
            }

            // A missing OldData counts as not logged in. IsLogin is written only when the
            // logged-in state flips. For example, OnlineNotLogged followed by OnlineLogged gives
            // false then true, so IsLogin becomes true. Offline followed by OnlineNotLogged gives
            // false and false, so nothing changes.
            var oldLogined = oldDevice != null && oldDevice.Status == DeviceStatus.OnlineLogged;
            var newLogined = newDevice.Status == DeviceStatus.OnlineLogged;

            if (oldLogined != newLogined)
            {
                IsLogin = newLogined;
                NLogHelper.LogInfo($"设备状态变化：{newDevice.Sn}，登录状态从 {oldDevice?.Status} 变为 {newDevice.Status}，IsLogin={IsLogin}");
            }
        }

        #region 控制底部按钮

        /// <summary>
        /// The tab handlers below write these flags as a group, setting their own flag and clearing
        /// the others. OnTreeItemSelectChanged and the status callbacks read them to decide which
        /// page to show again.
        /// </summary>
        private bool _programBtnCheck;
        public bool ProgramBtnCheck
        {
            get { return _programBtnCheck; }
            set { SetProperty(ref _programBtnCheck, value, true, "ProgramBtnCheck"); }
        }
        private bool _scheduleBtnCheck;
        public bool ScheduleBtnCheck
        {
            get { return _scheduleBtnCheck; }
            set { SetProperty(ref _scheduleBtnCheck, value, true, "ScheduleBtnCheck"); }
        }
        private bool _monitoringBtnCheck;
        public bool MonitoringBtnCheck
        {
            get { return _monitoringBtnCheck; }
            set { SetProperty(ref _monitoringBtnCheck, value, true, "MonitoringBtnCheck"); }
        }
        private bool _controlBtnCheck;
        public bool ControlBtnCheck
        {
            get { return _controlBtnCheck; }
            set { SetProperty(ref _controlBtnCheck, value, true, "ControlBtnCheck"); }
        }
        private bool _settingsBtnCheck;
        public bool SettingsBtnCheck
        {
            get { return _settingsBtnCheck; }
            set { SetProperty(ref _settingsBtnCheck, value, true, "SettingsBtnCheck"); }
        }
        private bool _protocolDebuggingCheck;
        public bool ProtocolDebuggingCheck
        {
            get { return _protocolDebuggingCheck; }
            set { SetProperty(ref _protocolDebuggingCheck, value, true, "ProtocolDebuggingCheck"); }
        }

        /// <summary>
        /// Several paths write this flag: tree selection, DeviceStatusChanged messages, status
        /// change callbacks and logout.
        /// </summary>
        private bool _isLogin;

        public bool IsLogin
        {
            get { return _isLogin; }
            set { SetProperty(ref _isLogin, value, true, "IsLogin"); }
        }

        private bool _isDeviceOffline;

        public bool IsDeviceOffline
        {
            get { return _isDeviceOffline; }
            set { SetProperty(ref _isDeviceOffline, value, true, "IsDeviceOffline"); }
        }

        /// <summary>
        /// This flag is true when the device's current action is neither None nor Login. It is
        /// computed only while the monitoring tab is active, and every other tab handler clears it.
        /// </summary>
        private bool _isDeviceRestart;

        public bool IsDeviceRestart
        {
            get { return _isDeviceRestart; }
            set { SetProperty(ref _isDeviceRestart, value, true, "IsDeviceRestart"); }
        }


        /// <summary>
        /// This holds the result of DeviceListService's auto-login check. It is refreshed only on
        /// the monitoring tab and cleared by action changes on other tabs.
        /// </summary>
        private bool _isAutoLogining;

        public bool IsAutoLogining
        {
            get { return _isAutoLogining; }
            set { SetProperty(ref _isAutoLogining, value, true, "IsAutoLogining"); }
        }

        #endregion
        /// <summary>
        /// Each read of this property builds a new DelegateCommand, and its can-execute delegate
        /// always returns true.
        /// </summary>
        public ICommand UCTerminalManage => new DelegateCommand<object>(OnUCTerminalManage, arg => true);

        private void OnUCTerminalManage(object obj)
        {
            // The tracking properties are built in a callback given to TryTrackDeviceTabClick. A
            // group selection reports the Group page name, and a missing selection reports an
            // empty serial number.
            TrackingPointManager.Instance.TryTrackDeviceTabClick(DeviceTabClickOperationType.ProgramProduction, () =>
            {
                return TrackingPointBuilder.BuildDeviceTabClickProperties(
                    DeviceTabClickOperationType.ProgramProduction,
                    (_treeDeviceItemModel?.IsGroup == true) ? DevicePageName.Group : DevicePageName.Device,
                    _treeDeviceItemModel?.DeviceModel.Sn ?? "");
            });
            // The pending device-type change is passed on as the reload flag and then cleared, so
            // later clicks reuse the view model's loaded state.
            SetProgramPageToUcTerminal(_isChangedDeviceType);
            _isChangedDeviceType = false;
        }

        /// <summary>
        /// The flags and PagePath change before the page lookup, so they are updated even when
        /// GetPage returns null. If the page still holds a different ProgramPageViewModel, normally
        /// the protocol one, that view model is unloaded before _programPageViewModel takes its
        /// place. OnLoaded runs only when needLoaded is true; otherwise the view model's existing
        /// content is shown.
        /// </summary>
        private void SetProgramPageToUcTerminal(bool needLoaded)
        {
            ProgramBtnCheck = true;
            ScheduleBtnCheck = false;
            SettingsBtnCheck = false;
            MonitoringBtnCheck = false;
            ProtocolDebuggingCheck = false;
            RealTimeDebuggingCheck = false;
            IsDeviceRestart = false;
            PagePath = PROGRAM_PAGE_VIEW_PATH;
            var uiElement = _wpfPageHelper.GetPage(PROGRAM_PAGE_VIEW_PATH);
            if (uiElement == null) return;
            if (uiElement is ProgramPage programPage)
            {
                if (programPage.DataContext is Brireria.UI.Program.ViewModel.ProgramPageViewModel editModel && editModel != _programPageViewModel)
                {
                    editModel.OnUnLoad();
                }

                programPage.DataContext = _programPageViewModel;
                UpdatePage(uiElement);
                NLogHelper.LogInfo($"ScreenOnlinePageViewModel SetProgramPageToUcTerminal needLoaded {needLoaded}");
                if (needLoaded)
                {
                    _programPageViewModel.OnLoaded(_treeDeviceItemModel);
                }
                // This gives the program view model a way to open the login or offline dialog
                // through ShowLogin.
                _programPageViewModel.SetAction(ShowLogin);
            }
        }
        public ICommand ScheduleManage => new DelegateCommand<object>(OnScheduleManage, arg => true);

        /// <summary>
        /// An existing SchedulePageViewModel is reused and wired to the shared
        /// ScheduleEdit.Instance; otherwise a new one is created. SkipProgramPage is reassigned on
        /// every visit so that ScheduleEdit can switch back to the program tab without a reload.
        /// UpdatePage runs for any non-null page, even one that is not a SchedulePage.
        /// </summary>
        private void OnScheduleManage(object obj)
        {
            TrackingPointManager.Instance.TryTrackDeviceTabClick(DeviceTabClickOperationType.SchedulePlan, () =>
            {
                return TrackingPointBuilder.BuildDeviceTabClickProperties(
                    DeviceTabClickOperationType.SchedulePlan,
                    (_treeDeviceItemModel?.IsGroup == true) ? DevicePageName.Group : DevicePageName.Device,
                    _treeDeviceItemModel?.DeviceModel.Sn ?? "");
            });
            ProgramBtnCheck = false;
            ScheduleBtnCheck = true;
            SettingsBtnCheck = false;
            MonitoringBtnCheck = false;
            ProtocolDebuggingCheck = false;
            RealTimeDebuggingCheck = false;
            IsDeviceRestart = false;
            PagePath = SCHEDULE_PAGE_VIEW_PATH;
            var uiElement = _wpfPageHelper.GetPage(SCHEDULE_PAGE_VIEW_PATH);
            if (uiElement == null) return;
            if (uiElement is SchedulePage schedulePage)
            {
                if (schedulePage.DataContext is SchedulePageViewModel model)
                {
                    model.ScheduleEditControl = ScheduleEdit.Instance;
                    model.SetAction(ShowLogin);
                }
                else
                {
                    var scheduleViewModel = new SchedulePageViewModel();
                    schedulePage.DataContext = scheduleViewModel;
                    scheduleViewModel.SetAction(ShowLogin);
                }
                ScheduleEdit.Instance.SkipProgramPage = () =>
                {
                    SetProgramPageToUcTerminal(false);
                };
            }
            UpdatePage(uiElement);
        }


        public ICommand UCSettings => new DelegateCommand<object>(OnUCSettings, arg => true);

        /// <summary>
        /// This tab records no tracking event, and the result of GetPage goes straight to
        /// UpdatePage without a null check.
        /// </summary>
        private void OnUCSettings(object obj)
        {
            NLogHelper.LogDebug("切换到设置页面");
            ProgramBtnCheck = false;
            ScheduleBtnCheck = false;
            SettingsBtnCheck = true;
            MonitoringBtnCheck = false;
            ProtocolDebuggingCheck = false;
            RealTimeDebuggingCheck = false;
            IsDeviceRestart = false;
            PagePath = SETTINGS_VIEW_PATH;
            var uiElement = _wpfPageHelper.GetPage(SETTINGS_VIEW_PATH);
            UpdatePage(uiElement);
        }

        /// <summary>
        /// This starts true from the constructor. OnTreeItemSelectChanged then sets it to whether
        /// the selected device supports protocol debugging.
        /// </summary>
        private bool _isShowProtocolDebugging;

        public bool IsShowProtocolDebugging
        {
            get { return _isShowProtocolDebugging; }
            set { SetProperty(ref _isShowProtocolDebugging, value, true, "IsShowProtocolDebugging"); }
        }
        public ICommand ProtocolDebuggingCommand => new DelegateCommand<object>(OnProtocolDebugging, arg => true);
        private void OnProtocolDebugging(object obj)
        {
            TrackingPointManager.Instance.TryTrackDeviceTabClick(DeviceTabClickOperationType.ProtocolDebug, () =>
            {
                return TrackingPointBuilder.BuildDeviceTabClickProperties(
                    DeviceTabClickOperationType.ProtocolDebug,
                    (_treeDeviceItemModel?.IsGroup == true) ? DevicePageName.Group : DevicePageName.Device,
                    _treeDeviceItemModel?.DeviceModel.Sn ?? "");
            });
            SetProgramProtocolDebugging(_isChangedDeviceType);
            _isChangedDeviceType = false;
        }

        /// <summary>
        /// This mirrors SetProgramPageToUcTerminal for _jtProgramPageViewModel. It uses the same
        /// PROGRAM_PAGE_VIEW_PATH, so only the check flags tell the two tabs apart. UpdateUI runs
        /// on every switch, after the page is shown and before the optional OnLoaded. SetAction is
        /// applied even when the page is not a ProgramPage.
        /// </summary>
        private void SetProgramProtocolDebugging(bool needLoad)
        {
            ProgramBtnCheck = false;
            ScheduleBtnCheck = false;
            SettingsBtnCheck = false;
            MonitoringBtnCheck = false;
            ProtocolDebuggingCheck = true;
            RealTimeDebuggingCheck = false;
            IsDeviceRestart = false;
            PagePath = PROGRAM_PAGE_VIEW_PATH;
            var uiElement = _wpfPageHelper.GetPage(PROGRAM_PAGE_VIEW_PATH);
            if (uiElement == null) return;
            if (uiElement is ProgramPage programPage)
            {
                if (programPage.DataContext is Brireria.UI.Program.ViewModel.ProgramPageViewModel editModel && editModel != _jtProgramPageViewModel)
                {
                    editModel.OnUnLoad();
                }
                programPage.DataContext = _jtProgramPageViewModel;
                UpdatePage(programPage);
                _jtProgramPageViewModel.UpdateUI();
                NLogHelper.LogInfo($"ScreenOnlinePageViewModel SetProgramProtocolDebugging needLoaded {needLoad}");
                if (needLoad)
                {
                    _jtProgramPageViewModel.OnLoaded(_treeDeviceItemModel);
                }
            }
            _jtProgramPageViewModel.SetAction(ShowLogin);
        }

        private bool _realTimeDebuggingCheck;
        public bool RealTimeDebuggingCheck
        {
            get { return _realTimeDebuggingCheck; }
            set { SetProperty(ref _realTimeDebuggingCheck, value, true, "RealTimeDebuggingCheck"); }
        }

        public ICommand RealTimeDebuggingCommand => new DelegateCommand<object>(OnRealTimeDebugging, arg => true);

        /// <summary>
        /// An offline device gets the offline page instead of the debugger. With no selection, the
        /// offline check is skipped.
        /// </summary>
        private void OnRealTimeDebugging(object obj)
        {
            TrackingPointManager.Instance.TryTrackDeviceTabClick(DeviceTabClickOperationType.RealtimeDebug, () =>
            {
                return TrackingPointBuilder.BuildDeviceTabClickProperties(
                    DeviceTabClickOperationType.RealtimeDebug,
                    (_treeDeviceItemModel?.IsGroup == true) ? DevicePageName.Group : DevicePageName.Device,
                    _treeDeviceItemModel?.DeviceModel.Sn ?? "");
            });
            ProgramBtnCheck = false;
            ScheduleBtnCheck = false;
            SettingsBtnCheck = false;
            MonitoringBtnCheck = false;
            ProtocolDebuggingCheck = false;
            RealTimeDebuggingCheck = true;
            IsDeviceRestart = false;
            if (_treeDeviceItemModel != null && _treeDeviceItemModel.DeviceModel.Status == DeviceStatus.Offline)
            {
                //设备不在线
                PagePath = "/UI.Device;component/View/ScreenOfflinePage.xaml";
                var screenOfflineElement = _wpfPageHelper.GetPage(PagePath, "ScreenOfflinePage");
                if (screenOfflineElement == null) return;
                UpdatePage(screenOfflineElement);
                return;
            }
            PagePath = REALTIME_DEBUGGING_VIEW_PATH;
            // GetPageNoCreate looks for an existing page under the key
            // "REALTIME_DEBUGGING_VIEW_PATH", because nameof yields the constant's name, not its
            // path. If a DebugPage is found, it is shown again and InitDebugPage re-initialises
            // its DebugPageViewMode. Otherwise GetPage creates the page under that same name, so
            // the next visit finds it.
            if (_wpfPageHelper.GetPageNoCreate(nameof(REALTIME_DEBUGGING_VIEW_PATH), out var execDuck))
            {
                if (execDuck is DebugPage debugPage)
                {
                    var debugPageViewMode = (DebugPageViewMode)debugPage.DataContext;
                    UpdatePage(debugPage);
                    debugPageViewMode.InitDebugPage();
                    return;
                }
            }
            var uiElement = _wpfPageHelper.GetPage(REALTIME_DEBUGGING_VIEW_PATH, nameof(REALTIME_DEBUGGING_VIEW_PATH));
            if (uiElement == null) return;
            UpdatePage(uiElement);
        }
        /// <summary>
        /// A null or whitespace value means no page has been chosen yet. OnTreeItemSelectChanged
        /// treats that case as a reason to pick the program or protocol tab.
        /// </summary>
        private string? _pagePath;
        public string PagePath
        {
            get { return _pagePath; }
            set { SetProperty(ref _pagePath, value, true, "PagePath"); }
        }
        private Page? _currentPage;
        /// <summary>
        /// Every page change ends here: the page is remembered and handed to the owner's refresh
        /// callback.
        /// </summary>
        private void UpdatePage(Page page)
        {
            _currentPage = page;
            _refresh.Invoke(page);
        }



        public ICommand MonitoringManage => new DelegateCommand<object>(OnMonitoringManage, arg => true);

        /// <summary>
        /// Unlike the other tabs, this handler recomputes IsDeviceRestart from the device's current
        /// action instead of clearing it. The auto-login check passes an empty callback, so only
        /// its returned flag is used, and it is stored in IsAutoLogining.
        /// </summary>
        private void OnMonitoringManage(object obj)
        {
            TrackingPointManager.Instance.TryTrackDeviceTabClick(DeviceTabClickOperationType.MonitorControl, () =>
            {
                return TrackingPointBuilder.BuildDeviceTabClickProperties(
                    DeviceTabClickOperationType.MonitorControl,
                    (_treeDeviceItemModel?.IsGroup == true) ? DevicePageName.Group : DevicePageName.Device,
                    _treeDeviceItemModel?.DeviceModel.Sn ?? "");
            });
            ProgramBtnCheck = false;
            ScheduleBtnCheck = false;
            SettingsBtnCheck = false;
            MonitoringBtnCheck = true;
            ProtocolDebuggingCheck = false;
            RealTimeDebuggingCheck = false;
            UpdateDeviceRestartStatus();
            if (_treeDeviceItemModel != null)
            {
                // 先检查是否正在后台登录，如果登录中就等登录结果（再看实时的登录状态）
                IsAutoLogining = DeviceListService.Instance.CheckDeviceIsAutoLoginingAndCallback(_treeDeviceItemModel.SN, success => { }, "loginPage");
            }
            if (_treeDeviceItemModel != null && _treeDeviceItemModel.DeviceModel.Status == DeviceStatus.Offline)
            {
                //设备不在线
                PagePath = "/UI.Device;component/View/ScreenOfflinePage.xaml";
                var screenOfflineElement = _wpfPageHelper.GetPage(PagePath, "ScreenOfflinePage");
                if (screenOfflineElement == null) return;
                UpdatePage(screenOfflineElement);
                return;
            }
            PagePath = MONITORINGPAGE_VIEW_PATH;
            var uiElement = _wpfPageHelper.GetPage(MONITORINGPAGE_VIEW_PATH);
            if (uiElement == null) return;
            UpdatePage(uiElement);
        }
        /// <summary>
        /// Only a TreeDeviceItemModel that is not a group is handled. Anything else returns before
        /// any state changes.
        /// </summary>
        protected override void OnTreeItemSelectChanged(Brireria.Bll.Model.Device.TreeItemModel model)
        {
            if (model as TreeDeviceItemModel is not { } treeDeviceItemModel) return;
            if (treeDeviceItemModel.IsGroup)
            {
                return;
            }
            // The restart indicator is worked out only on the monitoring tab. On all other tabs it
            // is cleared.
            if (MonitoringBtnCheck)
            {
                var deviceAction = DeviceManager.Instance.GetDeviceAction(model.SN);
                IsDeviceRestart = deviceAction != DeviceAction.None && deviceAction != DeviceAction.Login;
            }
            else
            {
                IsDeviceRestart = false;
            }
            IsLogin = true;
            // isClear compares protocol debugging support between the previous and the new device.
            // For example, moving from a device that supports it to one that does not gives true
            // != false, so the next program or protocol tab click reloads.
            var isClear = _treeDeviceItemModel?.DeviceModel.GetIsSupportProtocolDebugging() != treeDeviceItemModel.DeviceModel.GetIsSupportProtocolDebugging();
            _isChangedDeviceType = isClear;
            _treeDeviceItemModel = treeDeviceItemModel;
            // The action listener is re-registered with DeviceManager on every selection and
            // always points at OnDeviceActionChanged.
            DeviceManager.Instance.UpdateDeviceActionChangeListener(OnDeviceActionChanged);
            // The page is fetched before any tab switch, so the same ProgramPage instance is
            // checked below whichever tab ends up active.
            var uiElement = _wpfPageHelper.GetPage(PROGRAM_PAGE_VIEW_PATH);
            // A supporting device moves the program or schedule tab (or an unset page) to the
            // protocol tab. A non-supporting device moves the protocol or real-time tab (or an
            // unset page) to the program tab. Both switches pass false, so no reload happens here.
            // The settings and monitoring tabs keep their page. For example, the schedule tab with
            // a supporting device jumps to protocol debugging.
            if (treeDeviceItemModel.DeviceModel.GetIsSupportProtocolDebugging())
            {
                IsShowProtocolDebugging = true;
                if (ProgramBtnCheck || ScheduleBtnCheck || string.IsNullOrWhiteSpace(PagePath))
                {
                    SetProgramProtocolDebugging(false);
                }
            }
            else
            {
                IsShowProtocolDebugging = false;
                if (ProtocolDebuggingCheck || RealTimeDebuggingCheck || string.IsNullOrWhiteSpace(PagePath))
                {
                    SetProgramPageToUcTerminal(false);
                }
            }
            // The ProgramPage's DataContext is corrected to match the device type whichever tab is
            // active, and the replaced view model is unloaded. OnLoaded is then queued on the UI
            // dispatcher with isClear, so the view model can discard content from the other device
            // type.
            if (uiElement is ProgramPage programPage)
            {
                var ct = treeDeviceItemModel.DeviceModel.GetIsSupportProtocolDebugging() ? _jtProgramPageViewModel : _programPageViewModel;
                if (programPage.DataContext != ct)
                {
                    if (programPage.DataContext is Brireria.UI.Program.ViewModel.ProgramPageViewModel oldCt)
                    {
                        oldCt.OnUnLoad();
                    }
                    programPage.DataContext = ct;
                    NLogHelper.LogInfo($"ScreenOnlinePageViewModel OnTreeItemSelectChanged sn {treeDeviceItemModel.SN} 更新为正确的ViewModel");
                }

                ct.SetAction(ShowLogin);
                if (programPage.DataContext is Brireria.UI.Program.ViewModel.ProgramPageViewModel vm)
                {
                    TaskAsyncHelper.ToUiDispatcher(() =>
                    {
                        NLogHelper.LogInfo($"ScreenOnlinePageViewModel OnTreeItemSelectChanged sn {treeDeviceItemModel.SN} left isJT {vm.ProgramListUCDataContext?.LocalProgramListUCDataContext?.IsJT}");
                        vm.OnLoaded(treeDeviceItemModel, isClear);
                    }, true, DispatcherPriority.Normal);
                }
            }

            // These lines take a snapshot of the device status. _lastDeviceStatus becomes the
            // baseline that OnTreeDeviceItemStatusChanged compares against to detect an
            // offline-to-online transition.
            IsLogin = treeDeviceItemModel.DeviceModel.Status == DeviceStatus.OnlineLogged;
            IsDeviceOffline = treeDeviceItemModel.DeviceModel.Status == DeviceStatus.Offline;
            _lastDeviceStatus = treeDeviceItemModel.DeviceModel.Status;

            NLogHelper.LogWarn($"OnTreeItemSelectChanged:{treeDeviceItemModel?.Name},treeDeviceItemModel.DeviceModel.Status = {treeDeviceItemModel?.DeviceModel.Status}");
            // Only the monitoring and real-time debugging tabs depend on the device being online,
            // so only they re-pick their page here. An offline device shows the offline page and
            // ends the method.
            if (MonitoringBtnCheck || RealTimeDebuggingCheck)
            {
                if (treeDeviceItemModel.DeviceModel.Status == DeviceStatus.Offline)
                {
                    //设备不在线
                    PagePath = "/UI.Device;component/View/ScreenOfflinePage.xaml";
                    var screenOfflineElement = _wpfPageHelper.GetPage(PagePath, "ScreenOfflinePage");
                    if (screenOfflineElement != null)
                    {
                        UpdatePage(screenOfflineElement);
                    }
                    return;
                }

                if (MonitoringBtnCheck)
                {
                    UpdateDeviceRestartStatus();
                    PagePath = MONITORINGPAGE_VIEW_PATH;
                    var monitoringElement = _wpfPageHelper.GetPage(MONITORINGPAGE_VIEW_PATH);
                    if (monitoringElement != null)
                    {
                        UpdatePage(monitoringElement);
                    }
                }
                else if (RealTimeDebuggingCheck)
                {
                    PagePath = REALTIME_DEBUGGING_VIEW_PATH;
                    // This uses the same cached-or-create lookup as OnRealTimeDebugging, so
                    // re-selecting a device reuses one DebugPage and re-initialises it.
                    if (_wpfPageHelper.GetPageNoCreate(nameof(REALTIME_DEBUGGING_VIEW_PATH), out var debugElement))
                    {
                        if (debugElement is DebugPage debugPage)
                        {
                            var debugPageViewMode = (DebugPageViewMode)debugPage.DataContext;
                            UpdatePage(debugPage);
                            debugPageViewMode.InitDebugPage();
                            return;
                        }
                    }
                    debugElement = _wpfPageHelper.GetPage(REALTIME_DEBUGGING_VIEW_PATH, nameof(REALTIME_DEBUGGING_VIEW_PATH));
                    if (debugElement != null)
                    {
                        UpdatePage(debugElement);
                    }
                }
            }
        }

        // 设备状态变化回调
        private void OnDeviceActionChanged(string sn, DeviceAction deviceAction)
        {
            // The serial is compared with the base class's SelectedTreeItemModel. A null selection
            // makes Equals return false, so the callback is ignored.
            if (!sn.Equals(SelectedTreeItemModel?.SN))
            {
                NLogHelper.LogInfo("OnDeviceActionChanged SN 不一致");
                return;
            }
            // Only the monitoring tab shows the restart and auto-login states, so on other tabs
            // both flags are cleared.
            if (MonitoringBtnCheck)
            {
                IsAutoLogining = DeviceListService.Instance.CheckDeviceIsAutoLoginingAndCallback(sn, success => { }, "loginPage");
                IsDeviceRestart = deviceAction != DeviceAction.None && deviceAction != DeviceAction.Login;
            }
            else
            {
                IsDeviceRestart = false;
                IsAutoLogining = false;
            }
        }

        /// <summary>
        /// The None and Login actions count as no restart; any other action marks the device as
        /// restarting. A missing selection or an empty serial number clears the flag.
        /// </summary>
        private void UpdateDeviceRestartStatus()
        {
            if (_treeDeviceItemModel == null || string.IsNullOrEmpty(_treeDeviceItemModel.SN))
            {
                IsDeviceRestart = false;
                return;
            }

            var deviceAction = DeviceManager.Instance.GetDeviceAction(_treeDeviceItemModel.SN);
            IsDeviceRestart = deviceAction != DeviceAction.None && deviceAction != DeviceAction.Login;
        }

        /// <summary>
        /// This is null until the first device selection. GetValueOrDefault then yields the enum's
        /// default value, so the first transition check depends on that default.
        /// </summary>
        private DeviceStatus? _lastDeviceStatus;

        /// <summary>
        /// The base handler runs first. The baseline is then replaced before any decision, so
        /// oldStatus holds the previous status. While auto-login is running, IsLogin stays false
        /// even if the device reports OnlineLogged.
        /// </summary>
        protected override void OnTreeDeviceItemStatusChanged(DeviceModel device)
        {
            base.OnTreeDeviceItemStatusChanged(device);
            var oldStatus = _lastDeviceStatus.GetValueOrDefault();

            _lastDeviceStatus = device.Status;
            IsDeviceOffline = device.Status == DeviceStatus.Offline;
            if (DeviceListService.Instance.CheckDeviceIsAutoLoginingAndCallback(device.Sn, success => { }, "loginPage"))
            {
                IsLogin = false;
            }
            else
            {
                IsLogin = device.Status == DeviceStatus.OnlineLogged;
            }

            // Page switching happens only on the monitoring and real-time debugging tabs; other
            // tabs just get their flags updated.
            if (!MonitoringBtnCheck && !RealTimeDebuggingCheck)
            {
                return;
            }

            // 离线 -> 在线：自动切换到监控或调试页面
            if (oldStatus == DeviceStatus.Offline && device.Status != DeviceStatus.Offline)
            {
                if (device.Status == DeviceStatus.OnlineLogged)
                {
                    if (MonitoringBtnCheck)
                    {
                        UpdateDeviceRestartStatus();
                        PagePath = MONITORINGPAGE_VIEW_PATH;
                        var uiElement1 = _wpfPageHelper.GetPage(MONITORINGPAGE_VIEW_PATH);
                        if (uiElement1 != null)
                        {
                            UpdatePage(uiElement1);
                        }
                    }
                    else if (RealTimeDebuggingCheck)
                    {
                        PagePath = REALTIME_DEBUGGING_VIEW_PATH;
                        if (_wpfPageHelper.GetPageNoCreate(nameof(REALTIME_DEBUGGING_VIEW_PATH), out var uiElement))
                        {
                            if (uiElement is DebugPage debugPage)
                            {
                                var debugPageViewMode = (DebugPageViewMode)debugPage.DataContext;
                                UpdatePage(debugPage);
                                debugPageViewMode.InitDebugPage();
                                return;
                            }
                        }
                        uiElement = _wpfPageHelper.GetPage(REALTIME_DEBUGGING_VIEW_PATH, nameof(REALTIME_DEBUGGING_VIEW_PATH));
                        if (uiElement != null)
                        {
                            UpdatePage(uiElement);
                        }
                    }
                }
                else
                {
                    // Not logged in yet: the offline page stays, so the baseline stays offline too.
                    _lastDeviceStatus = DeviceStatus.Offline;
                }
            }
            else if (device.Status == DeviceStatus.Offline)
            {
                PagePath = "/UI.Device;component/View/ScreenOfflinePage.xaml";
                var screenOfflineElement = _wpfPageHelper.GetPage(PagePath, "ScreenOfflinePage");
                if (screenOfflineElement != null)
                {
                    UpdatePage(screenOfflineElement);
                }
            }
        }

        /// <summary>
        /// 设备退出登录时执行的差异化操作
        /// </summary>
        protected override void OnTreeDeviceItemLogout(TreeDeviceItemModel? treeDeviceItemModel, DeviceStatus oldDeviceStatus)
        {
            // A null item counts as neither logged in nor offline. This override only refreshes
            // the two flags and logs; it does not switch pages.
            IsLogin = (treeDeviceItemModel != null && treeDeviceItemModel.Status == DeviceStatus.OnlineLogged);
            IsDeviceOffline = (treeDeviceItemModel != null && treeDeviceItemModel.Status == DeviceStatus.Offline);

            NLogHelper.LogWarn($"OnTreeDeviceItemLogout:{treeDeviceItemModel?.Name},treeDeviceItemModel?.Status = {treeDeviceItemModel?.Status}");
        }


        /// <summary>
        /// This method does nothing without a selection or while a previous dialog is still
        /// visible. An offline device gets the offline tip dialog, an OnlineNotLogged device gets
        /// the login dialog, and other statuses open nothing. ShowDialog blocks until the modal
        /// window owned by the main window closes.
        /// </summary>
        public void ShowLogin()
        {
            if (_treeDeviceItemModel == null) return;
            if (page != null && page.IsVisible) return;
            if (_treeDeviceItemModel.DeviceModel.Status == DeviceStatus.Offline)
            {
                page = new OfflineTipPage();
                page.Owner = Application.Current.MainWindow;
                page.ShowDialog();
                return;
            }

            if (_treeDeviceItemModel.DeviceModel.Status == DeviceStatus.OnlineNotLogged)
            {
                var loginPage = new LoginPage();
                //提前加载设备别名，避免登录框打开后延时显示别名
                loginPage.UpdateDeviceName(_treeDeviceItemModel.DeviceModel.AliasName);
                //弹窗登录
                loginPage.Owner = Application.Current.MainWindow;
                page = loginPage;
                page.ShowDialog();
            }
        }
    }
}
