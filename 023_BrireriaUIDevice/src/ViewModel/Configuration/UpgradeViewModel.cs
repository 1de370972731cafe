/*
 * Drives the device upgrade page. It takes the devices that are online and logged in from
 * DeviceManager and builds the list of rows that can be upgraded. In online mode it resolves a
 * server domain, then asks each device's executer for a package. In the local upgrade and local
 * degrade modes it parses a chosen .nuzip package and checks each device against it. Commands move
 * rows to Waiting and hand them to the shared UpgradeService. The package info, file name and row
 * list are mirrored into that service, so SwitchUpgradeMethod called with isNotRefresh can restore
 * a session that was running when the page closed. One CancellationTokenSource field is cancelled
 * and replaced whenever a new listing pass starts, so results from the older pass are dropped.
 * While any row is in a state other than not started, failed or succeeded, system sleep is
 * blocked.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Win32;
using Brireria.Base.Log;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device.Maintenance;
using Brireria.Bll.Model.Upgrade;
using Brireria.Core.Device.Control.Upgrade.Online;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;
using Brireria.Base.Network.Http.Interface;
using Brireria.Core.CommonConfig.Config;
using brireria.Core.Device;
using brireria.Core.Program.Protocol;
using Brireria.UI.Common.Converters;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Device.Models.Upgrade;
using Brireria.UI.Device.View.Configuration;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Config;

namespace Brireria.UI.Device.ViewModel.Configuration
{
    /// <summary>
    /// 升级视图模型
    /// </summary>
    public class UpgradeViewModel : ViewModelBase
    {
        /// <summary>
        /// 最大并发数
        /// </summary>
        const int MAX_CONCURRENCY = 50;

        /// <summary>
        /// 升级设备列表
        /// </summary>
        private ObservableCollection<UpgradeDeviceModel> _upgradeDeviceList;

        /// <summary>
        /// 是否显示选择升级包样式
        /// </summary>
        private bool _isShowUpgradePackageCheck;

        /// <summary>
        /// 是否显示降级相关的 ToolTip
        /// </summary>
        private bool _isShowDegradeToolTip;

        /// <summary>
        /// 是否显示自定义版本的 ToolTip
        /// </summary>
        private bool _isShowCustomVersionToolTip;

        /// <summary>
        /// 升级成功的文本
        /// </summary>
        private string _upgradeSuccessText;

        /// <summary>
        /// 是否可操作
        /// </summary>
        private bool _isOperational;

        /// <summary>
        /// 升级内容展示类型
        /// </summary>
        private UpgradeContentShowType _upgradeContentShowType;

        /// <summary>
        /// 升级包文件名
        /// </summary>
        private string _upgradePackageFileName;

        /// <summary>
        /// 正在检查升级包
        /// </summary>
        private bool _isCheckingUpgradePackage;

        /// <summary>
        /// 检查升级包错误
        /// </summary>
        private bool _isCheckPackageError;

        /// <summary>
        /// 不在升级中
        /// </summary>
        private bool _isNotUpgrading;

        /// <summary>
        /// 升级包版本信息模型
        /// </summary>
        private PkgVersionInfoModel _pkgVersionInfoModel;

        /// <summary>
        /// 升级总数
        /// </summary>
        private int _upgradeTotalCount;

        /// <summary>
        /// 升级成功数量
        /// </summary>
        private int _upgradeSuccessCount;

        /// <summary>
        /// 升级失败数量
        /// </summary>
        private int _upgradeFailedCount;

        /// <summary>
        /// 搜索文本
        /// </summary>
        private string _searchText;

        /// <summary>
        /// 升级包文件筛选
        /// </summary>
        private const string UPGRADE_FILE_FILTER = "(*.nuzip)|*.nuzip";

        /// <summary>
        /// 升级服务类
        /// </summary>
        private readonly UpgradeService _upgradeService;

        /// <summary>
        /// 取消令牌
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// 防止系统休眠
        /// </summary>
        private readonly SleepPreventer _sleepPreventer;

        /// <summary>
        /// 设备列表
        /// </summary>
        private List<DeviceModel> _deviceModels;

        /// <summary>
        /// 升级方式类型
        /// </summary>
        private UpgradeMethodType _upgradeMethodType;

        /// <summary>
        /// 非升级状态列表
        /// </summary>
        private readonly List<UpgradeState> _noUpgradingStateList;

        /// <summary>
        /// 初始化升级视图模型类的新实例。
        /// </summary>
        public UpgradeViewModel()
        {
            // The success text starts with the upgrade wording, which matches the default OnLine
            // method set a few lines below.
            _upgradeSuccessText = ResourceDictionaryManager.GetResource("Upgrade_SuccessText")!;
            _isOperational = true;
            _upgradePackageFileName = string.Empty;
            _isNotUpgrading = true;
            _searchText = string.Empty;
            // An initial source exists so that the first ShowUpgrade has something to cancel
            // before the first listing pass installs its own source.
            _cancellationTokenSource = new CancellationTokenSource();
            _deviceModels = new List<DeviceModel>();
            _upgradeMethodType = UpgradeMethodType.OnLine;
            // These are the idle states. RefreshUpgradeCount treats any row in another state, such
            // as Waiting, as an active upgrade and blocks sleep.
            _noUpgradingStateList = new List<UpgradeState>
            {
                UpgradeState.NotStart,
                UpgradeState.UpgradeFailed,
                UpgradeState.UpgradeSuccessed
            };
            NLogHelper.LogInfo(LogModuleType.GUI, "UpgradeViewModel 构造");

            // Status broadcasts replace the DeviceModel on the listed row with the same serial
            // number (see DeviceModelChanged).
            global::Base.MessageCenter.MessageCenter.Instance.Subscribe("DeviceStatusChanged", DeviceModelChanged);

            _upgradeService = UpgradeService.Instance;
            // The shared service receives RefreshUpgradeCount as a delegate, so it can have this
            // view model recalculate its counters.
            _upgradeService.RefreshUpgradeCount = RefreshUpgradeCount;

            _sleepPreventer = new SleepPreventer();

            // This is a static event, so the handler stays attached to CommonAppConfig for as long
            // as that subscription exists.
            CommonAppConfig.AppLanguageChanged += LanguageChanged;
        }

        private void LanguageChanged(object? sender, LanguageType e)
        {
            // Chooses the degrade or the upgrade success wording from the method that is currently
            // stored, so the text follows a language switch.
            UpgradeSuccessText = ResourceDictionaryManager.GetResource(_upgradeMethodType == UpgradeMethodType.LocalDegrade ? "Degrade_SuccessText" : "Upgrade_SuccessText")!;
        }

        ~UpgradeViewModel()
        {
            // Runs only when the object is finalized. It removes the message subscription and
            // disposes whichever token source is current at that moment.
            NLogHelper.LogInfo(LogModuleType.GUI, "UpgradeViewModel 析构");
            global::Base.MessageCenter.MessageCenter.Instance.Unsubscribe("DeviceStatusChanged", DeviceModelChanged);
            _cancellationTokenSource.Dispose();
        }

        /// <summary>
        /// 切换升级方式
        /// </summary>
        /// <param name="upgradeMethodType">升级方式类型</param>
        public void SwitchUpgradeMethod(UpgradeMethodType upgradeMethodType, bool isNotRefresh = false)
        {
            // Going through the SearchText setter also runs RefreshUpgradeList, so the old rows
            // become visible again just before they are cleared.
            SearchText = string.Empty;
            // Clearing the rows raises a Reset, which recomputes the custom-version tooltip as
            // false.
            _deviceModels.Clear();
            UpgradeDeviceList.Clear();
            // On the now empty list this sets every counter to 0 and IsNotUpgrading to true, which
            // calls RecoverSleep.
            RefreshUpgradeCount();

            // Only devices whose status is OnlineLogged become candidates for checking or
            // upgrading.
            var devicelist = DeviceManager.Instance.QueryDeviceModels(x => x.Status == DeviceStatus.OnlineLogged);
            if (devicelist is not null)
            {
                // The query result is copied into a new list owned by this view model. The
                // parallel passes later take a further snapshot of it.
                var deviceList = new List<DeviceModel>();
                foreach (var device in devicelist)
                {
                    deviceList.Add(device);
                }
                _deviceModels = deviceList;
                NLogHelper.LogInfo(LogModuleType.GUI, $"获取到在线设备数量：{_deviceModels.Count}");
            }
            else
            {
                NLogHelper.LogInfo(LogModuleType.GUI, "没有获取到在线设备");
                _deviceModels = new List<DeviceModel>();
            }

            // The degrade tooltip appears only for LocalDegrade. The success text below is chosen
            // with the same flag.
            IsShowDegradeToolTip = upgradeMethodType == UpgradeMethodType.LocalDegrade;
            UpgradeSuccessText = ResourceDictionaryManager.GetResource(IsShowDegradeToolTip ? "Text_Degrade_Success" : "Upgrade_SuccessText")!;

            // With isNotRefresh false the list is always rebuilt. With true, a session held by the
            // service may be restored instead.
            if (!isNotRefresh)
            {
                NLogHelper.LogInfo(LogModuleType.GUI, "刷新界面，刷新可以升级的设备");
                ShowUpgrade(upgradeMethodType);
            }
            else
            {
                bool hasUpgradeRecords = _upgradeService.HasUpgradeRecords;
                bool hasUpgradingDevicesWhenClosed = _upgradeService.HasUpgradingDevicesWhenClosed;
                NLogHelper.LogInfo(LogModuleType.GUI, $"切换升级方式，是否有正在升级的设备：{hasUpgradeRecords}，关闭窗口时是否有升级的设备：{hasUpgradingDevicesWhenClosed}");
                // A restore needs both conditions: the service holds records, and it had devices
                // upgrading when the page closed. Otherwise the package is forgotten and the list
                // is rebuilt.
                if (hasUpgradeRecords && hasUpgradingDevicesWhenClosed)
                {
                    // Only the field is set here. ShowUpgrade is not called, so nothing is
                    // cancelled and no new check pass runs.
                    _upgradeMethodType = upgradeMethodType;
                    // These setters write the values back into the service, so after a restore the
                    // two sides still hold the same package and file name.
                    PkgVersionInfoModel = _upgradeService.PkgVersionInfoModel;
                    UpgradePackageFileName = _upgradeService.UpgradePackageFileName;
                    // The service's row objects are added as they are, so state changes the
                    // service makes on them show up in this list.
                    foreach (var upgradeDevice in _upgradeService.UpgradeDeviceList)
                    {
                        UpgradeDeviceList.Add(upgradeDevice);
                    }

                    if (upgradeMethodType != UpgradeMethodType.OnLine)
                    {
                        // The package chooser stays visible for local modes, because they depend
                        // on the restored package.
                        IsShowUpgradePackageCheck = true;
                    }

                    RefreshUpgradeCount();
                    NLogHelper.LogInfo(LogModuleType.GUI, $"恢复升级状态，设备数量：{UpgradeDeviceList.Count}，关闭时有正在升级的设备：{hasUpgradingDevicesWhenClosed}");
                }
                else
                {
                    NLogHelper.LogInfo(LogModuleType.GUI, "切换升级方式，刷新可以升级的设备");

                    // A null package makes ShowLocalUpgrade show the upload prompt instead of
                    // checking devices against an old package.
                    PkgVersionInfoModel = null;
                    UpgradePackageFileName = string.Empty;
                    ShowUpgrade(upgradeMethodType);
                }
            }
        }


        /// <summary>
        /// 展示升级页面
        /// </summary>
        /// <param name="upgradeMethodType">升级方式类型</param>
        private void ShowUpgrade(UpgradeMethodType upgradeMethodType)
        {
            // A fresh listing starts with an empty service list. Rows only enter it again through
            // AddUpgrading.
            _upgradeService.UpgradeDeviceList.Clear();
            // The chained assignment keeps the service and this view model on the same method.
            _upgradeService.UpgradeMethodType = _upgradeMethodType = upgradeMethodType;
            // The rest runs in the background. The previous pass is cancelled first, then the
            // chosen branch installs its own new token source.
            TaskAsyncHelper.RunAsync(async () =>
            {
                try
                {
                    // This cancels the source that is stored at this moment, which belongs to the
                    // previous pass. Each branch below replaces the field afterwards.
                    await _cancellationTokenSource.CancelAsync();
                }
                catch (Exception ex)
                {
                    NLogHelper.LogError(LogModuleType.GUI, "取消任务的异常：", ex);
                }

                // Both local modes share one path. They differ only in which check
                // ExecuterCheckUpgrade runs per device.
                if (_upgradeMethodType == UpgradeMethodType.LocalUpgrade || _upgradeMethodType == UpgradeMethodType.LocalDegrade)
                {
                    // 离线升级和在线降级
                    await ShowLocalUpgrade();
                }
                else if (_upgradeMethodType == UpgradeMethodType.OnLine)
                {
                    // 在线升级
                    await ShowOnlineUpgrade();
                }
                else
                {
                    NLogHelper.LogInfo(LogModuleType.GUI, "错误的升级类型");
                }
            });
        }

        /// <summary>
        /// 设备模型变化
        /// </summary>
        /// <param name="data"></param>
        /// <param name="message"></param>
        private void DeviceModelChanged(object data, global::Base.MessageCenter.MessageEventArgs message)
        {
            // A payload that is not a DeviceModel, or a device with no matching row, is ignored.
            // Only an existing row's DeviceModel is swapped.
            object? obj = message.Data;
            if (obj is DeviceModel device)
            {
                var upgradeDevice = UpgradeDeviceList.FirstOrDefault(x => x.DeviceModel.Sn == device.Sn);
                if (upgradeDevice != null)
                {
                    upgradeDevice.DeviceModel = device;
                }
            }
        }

        /// <summary>
        /// 获取或设置升级设备列表
        /// </summary>
        public ObservableCollection<UpgradeDeviceModel> UpgradeDeviceList
        {
            get
            {
                // The collection is created lazily and hooked up on first access, so even the
                // first Add recomputes the custom-version tooltip.
                if (_upgradeDeviceList is null)
                {
                    _upgradeDeviceList = new ObservableCollection<UpgradeDeviceModel>();
                    _upgradeDeviceList.CollectionChanged += UpgradeDeviceList_CollectionChanged;
                }
                return _upgradeDeviceList;
            }
            set
            {
                // The handler is moved from the old collection to the new one, so only the
                // collection currently held raises tooltip updates.
                if (_upgradeDeviceList != null)
                {
                    _upgradeDeviceList.CollectionChanged -= UpgradeDeviceList_CollectionChanged;
                }
                SetProperty(ref _upgradeDeviceList, value);
                if (_upgradeDeviceList != null)
                {
                    _upgradeDeviceList.CollectionChanged += UpgradeDeviceList_CollectionChanged;
                }
            }
        }

        /// <summary>
        /// 升级设备列表发送改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpgradeDeviceList_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // 判断集合变更类型是否为添加、移除或重置
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Only Add, Remove and Reset trigger a recompute. Replace and Move leave the
                // tooltip as it is.
                UpdateCustomVersionToolTip();
            }
        }

        /// <summary>
        /// 更新自定义版本 ToolTip
        /// </summary>
        private void UpdateCustomVersionToolTip()
        {
            // True when any row's terminal main version or system version contains "CTM", ignoring
            // case. For example "1.2.0-ctm" matches; null or empty versions never match.
            IsShowCustomVersionToolTip = UpgradeDeviceList.Any(item => !string.IsNullOrEmpty(item.TerminalMainVersion) && item.TerminalMainVersion.Contains("CTM", StringComparison.OrdinalIgnoreCase)
                || !string.IsNullOrEmpty(item.SystemVersion) && item.SystemVersion.Contains("CTM", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// 获取或设置是否显示选择升级包样式。
        /// </summary>
        public bool IsShowUpgradePackageCheck
        {
            get => _isShowUpgradePackageCheck;
            set => SetProperty(ref _isShowUpgradePackageCheck, value);
        }

        /// <summary>
        /// 获取或设置是否显示降级相关的ToolTip。
        /// </summary>
        public bool IsShowDegradeToolTip
        {
            get => _isShowDegradeToolTip;
            set => SetProperty(ref _isShowDegradeToolTip, value);
        }

        /// <summary>
        /// 获取或设置是否显示自定义版本的ToolTip。
        /// </summary>
        public bool IsShowCustomVersionToolTip
        {
            get => _isShowCustomVersionToolTip;
            set => SetProperty(ref _isShowCustomVersionToolTip, value);
        }

        /// <summary>
        /// 获取或设置升级成功的文本。
        /// </summary>
        public string UpgradeSuccessText
        {
            get => _upgradeSuccessText;
            set => SetProperty(ref _upgradeSuccessText, value);
        }

        /// <summary>
        /// 获取或设置是否可操作。
        /// </summary>
        public bool IsOperational
        {
            get => _isOperational;
            set => SetProperty(ref _isOperational, value);
        }

        /// <summary>
        /// 获取或设置升级内容展示类型。
        /// </summary>
        public UpgradeContentShowType UpgradeContentShowType
        {
            get => _upgradeContentShowType;
            set => SetProperty(ref _upgradeContentShowType, value);
        }

        /// <summary>
        /// 获取或设置升级包文件名。
        /// </summary>
        public string UpgradePackageFileName
        {
            get => _upgradePackageFileName;
            set
            {
                // Every assignment is mirrored into the service, including the empty string used
                // when resetting.
                SetProperty(ref _upgradePackageFileName, value);
                _upgradeService.UpgradePackageFileName = value;
            }
        }

        /// <summary>
        /// 获取或设置是否正在检查升级包。
        /// </summary>
        public bool IsCheckingUpgradePackage
        {
            get => _isCheckingUpgradePackage;
            set => SetProperty(ref _isCheckingUpgradePackage, value);
        }

        /// <summary>
        /// 获取或设置检查升级包错误。
        /// </summary>
        public bool IsCheckPackageError
        {
            get => _isCheckPackageError;
            set => SetProperty(ref _isCheckPackageError, value);
        }

        /// <summary>
        /// 获取或设置是否不在升级中。
        /// </summary>
        public bool IsNotUpgrading
        {
            get => _isNotUpgrading;
            set
            {
                // OnUpgradeStateChanaged runs on every set, even when the value is unchanged. Each
                // RefreshUpgradeCount therefore calls PreventSleep or RecoverSleep again.
                SetProperty(ref _isNotUpgrading, value);
                OnUpgradeStateChanaged();
            }
        }

        /// <summary>
        /// 获取或设置升级包版本信息模型。
        /// </summary>
        public PkgVersionInfoModel PkgVersionInfoModel
        {
            get => _pkgVersionInfoModel;
            set
            {
                // The service always receives the same value, null included, so a later restore
                // sees the current package.
                SetProperty(ref _pkgVersionInfoModel, value);
                _upgradeService.PkgVersionInfoModel = value;
            }
        }

        /// <summary>
        /// 获取或设置升级总数。
        /// </summary>
        public int UpgradeTotalCount
        {
            get => _upgradeTotalCount;
            set => SetProperty(ref _upgradeTotalCount, value);
        }

        /// <summary>
        /// 获取或设置升级成功数量。
        /// </summary>
        public int UpgradeSuccessCount
        {
            get => _upgradeSuccessCount;
            set => SetProperty(ref _upgradeSuccessCount, value);
        }

        /// <summary>
        /// 获取或设置升级失败数量。
        /// </summary>
        public int UpgradeFailedCount
        {
            get => _upgradeFailedCount;
            set => SetProperty(ref _upgradeFailedCount, value);
        }

        /// <summary>
        /// 获取或设置搜索文本。
        /// </summary>
        public string SearchText
        {
            get => _searchText;
            set
            {
                SetProperty(ref _searchText, value);
                // Every change to the search text re-filters the rows and recomputes the counters.
                RefreshUpgradeList();
            }
        }

        /// <summary>
        /// 刷新升级列表。
        /// </summary>
        private void RefreshUpgradeList()
        {
            // Null or whitespace shows every row. Otherwise the match is an ordinal,
            // case-sensitive Contains on AliasName: "Lab" matches "Lab-2" but not "lab-2".
            bool isNotSearchText = string.IsNullOrWhiteSpace(SearchText);
            foreach (var device in UpgradeDeviceList)
            {
                device.IsVisibility = isNotSearchText || device.AliasName.Contains(SearchText);
            }
            // The counters use only visible rows, so the totals follow the current filter.
            RefreshUpgradeCount();
        }

        /// <summary>
        /// 升级命令。
        /// </summary>
        public ICommand UpgradeCommand => new DelegateCommand<object>(Upgrade, arg => true);

        /// <summary>
        /// 执行升级操作。
        /// </summary>
        /// <param name="obj">执行升级操作的参数对象，通常包含设备信息</param>
        private void Upgrade(object obj)
        {
            // The command parameter is expected to be the device serial number. It is matched
            // against DeviceModel.Sn.
            if (obj is string sn)
            {
                // 获取要升级的设备
                var upgradeDevice = UpgradeDeviceList.FirstOrDefault(x => x.DeviceModel.Sn == sn);
                if (upgradeDevice != null)
                {
                    AddUpgrading(upgradeDevice);
                }
                else
                {
                    NLogHelper.LogInfo(LogModuleType.GUI, "UpgradeCommand error sn:" + sn);
                }
            }
            else
            {
                NLogHelper.LogInfo(LogModuleType.GUI, $"UpgradeCommand error obj:{obj}");
            }
        }

        /// <summary>
        /// 标记设备为正在升级
        /// </summary>
        /// <param name="upgradeDevice">升级设备</param>
        private void AddUpgrading(UpgradeDeviceModel upgradeDevice)
        {
            // 修改升级状态
            upgradeDevice.UpgradeState = UpgradeState.Waiting;
            // The row is set to Waiting before the refresh, so the counters include it and
            // IsNotUpgrading turns false, which blocks sleep. The row is then added to the service
            // list and the upgrade is started there.
            RefreshUpgradeCount();
            _upgradeService.UpgradeDeviceList.Add(upgradeDevice);
            _upgradeService.UpgradeSingle(upgradeDevice);
        }

        /// <summary>
        /// 取消升级命令。
        /// </summary>
        public ICommand CancelUpgradeCommand => new DelegateCommand<object>(CancelUpgrade, arg => true);

        /// <summary>
        /// 执行取消升级操作。
        /// </summary>
        /// <param name="obj">执行取消升级操作的参数对象，通常包含设备信息</param>
        private void CancelUpgrade(object obj)
        {
            // Cancelling only sets the row back to NotStart. This method leaves the service list
            // unchanged and does not recalculate the counters.
            if (obj is string sn)
            {
                var upgradeDevice = UpgradeDeviceList.FirstOrDefault(x => x.DeviceModel.Sn == sn);
                if (upgradeDevice != null)
                {
                    upgradeDevice.UpgradeState = UpgradeState.NotStart;
                }
            }
            else
            {
                NLogHelper.LogInfo(LogModuleType.GUI, $"CancelUpgradeCommand error obj:{obj}");
            }
        }

        /// <summary>
        /// 全部升级命令。
        /// </summary>
        public ICommand AllUpgradeCommand => new DelegateCommand<object>(AllUpgrade, arg => true);

        /// <summary>
        /// 执行全部升级操作。
        /// </summary>
        /// <param name="obj">执行全部升级操作的参数对象</param>
        private void AllUpgrade(object obj)
        {
            // 提示确认
            DialogWindow dialogWindow = new DialogWindow(true);
            // Starts as true. It becomes false only through the cancel callback, so if the
            // DataContext is not a DialogBoxViewModel the bulk upgrade proceeds without asking.
            bool isConfirm = true;
            if (dialogWindow.DataContext is DialogBoxViewModel viewModel)
            {
                viewModel.SetDialogType(DialogType.Notice, ResourceDictionaryManager.GetResource("Upgrade_AllTip1")!);
                viewModel.TipsVisibility = Visibility.Visible;
                viewModel.ContentTip = ResourceDictionaryManager.GetResource("Upgrade_AllTip2")!;
                viewModel.ConfirmCallback = () => { isConfirm = true; };
                viewModel.CancelCallback = () => { isConfirm = false; };
                dialogWindow.ShowDialog();
            }

            // The dialog is modal, so by this point one of the callbacks has set the flag, or it
            // still holds its initial true.
            if (!isConfirm)
            {
                return;
            }

            // 将未升级的设备升级
            var tempList = UpgradeDeviceList.Where(x => x.UpgradeState == UpgradeState.NotStart && x.Status == DeviceStatus.OnlineLogged && x.CheckIsCanUpgradeResult == CheckIsCanUpgradeResult.Can && x.IsVisibility).ToList();
            // Only visible NotStart rows that are OnlineLogged with result Can are queued.
            // AlreadyLatest, transitional-version and failed rows are skipped, and so are rows
            // hidden by the search.
            foreach (var upgradeDevice in tempList)
            {
                AddUpgrading(upgradeDevice);
            }
        }

        /// <summary>
        /// 刷新命令。
        /// </summary>
        public ICommand RefreshCommand => new DelegateCommand<object>(Refresh, arg => true);

        /// <summary>
        /// 执行刷新操作。
        /// </summary>
        /// <param name="obj">执行刷新操作的参数对象</param>
        private void Refresh(object obj)
        {
            // 刷新列表
            SwitchUpgradeMethod(_upgradeMethodType);
        }

        /// <summary>
        /// 显示更新说明命令。
        /// </summary>
        public ICommand ShowUpdateExplanationCommand => new DelegateCommand<object>(ShowUpdateExplanation, arg => true);

        /// <summary>
        /// 执行显示更新说明操作。
        /// </summary>
        /// <param name="obj">执行显示更新说明操作的参数对象，通常包含设备信息</param>
        private void ShowUpdateExplanation(object obj)
        {
            // Same serial-number lookup as the upgrade command. An unknown serial number or a
            // parameter that is not a string is only logged.
            if (obj is string sn)
            {
                var upgradeDevice = UpgradeDeviceList.FirstOrDefault(x => x.DeviceModel.Sn == sn);
                if (upgradeDevice != null)
                {
                    ShowUpdateExplanation(upgradeDevice);
                }
                else
                {
                    NLogHelper.LogInfo(LogModuleType.GUI, "ShowUpdateExplanation error sn:" + sn);
                }
            }
            else
            {
                NLogHelper.LogInfo(LogModuleType.GUI, $"ShowUpdateExplanation error obj:{obj}");
            }
        }

        /// <summary>
        /// 显示更新说明。
        /// </summary>
        /// <param name="upgradeDevice">升级设备信息。</param>
        private void ShowUpdateExplanation(UpgradeDeviceModel upgradeDevice)
        {
            // The window is centred on the main window at 2/5 of its width and 3/5 of its height.
            // A 1500×1000 main window gives 600×600. The description shown is the Zh text from
            // GetUpgradePackageResult1.
            UpdateExplanationWindow updateExplanationWindow = new UpdateExplanationWindow
            {
                Owner = System.Windows.Application.Current.MainWindow,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
                Width = System.Windows.Application.Current.MainWindow.Width * 2 / 5,
                Height = System.Windows.Application.Current.MainWindow.Height * 3 / 5,
                ConentText = { Text = upgradeDevice.UpgradePackageInfo.GetUpgradePackageResult1.VersionDescription.Zh },
                VersionText = { Text = upgradeDevice.UpgradePackageInfo.GetUpgradePackageResult1.Version }
            };
            var byteConverter = new FileSizeConverter();
            // FileSizeConverter formats the package Size from the first package result. Its target
            // type, parameter and culture are passed as null.
            updateExplanationWindow.SizeText.Text = byteConverter.Convert(upgradeDevice.UpgradePackageInfo.GetUpgradePackageResult1.Size, null, null, (CultureInfo)null).ToString()!;

            // 设置是否可操作
            updateExplanationWindow.ConfirmButton.IsEnabled = (upgradeDevice.UpgradeState == UpgradeState.NotStart || upgradeDevice.UpgradeState == UpgradeState.UpgradeFailed) && upgradeDevice.Status == DeviceStatus.OnlineLogged;
            // The confirm button above is enabled only for NotStart or UpgradeFailed rows that are
            // OnlineLogged, so this window can start a retry of a failed row. Confirming starts
            // the same path as the single upgrade command.
            updateExplanationWindow.UpgradeAction = () =>
            {
                AddUpgrading(upgradeDevice);
            };

            // Modal. It returns after the user closes the window.
            updateExplanationWindow.ShowDialog();
        }


        #region 离线升级

        /// <summary>
        /// 显示本地升级
        /// </summary>
        /// <returns></returns>
        private async Task ShowLocalUpgrade()
        {
            IsShowUpgradePackageCheck = true;
            // Operations stay disabled for the whole local check and are re-enabled once
            // CheckUpgradePackageInfo returns.
            IsOperational = false;

            // Without a package the upload prompt is shown. With a package,
            // CheckUpgradePackageInfo switches the display to Loading.
            if (PkgVersionInfoModel is null)
            {
                UpgradeContentShowType = UpgradeContentShowType.UploadPackage;
            }

            // The new source is stored in the field so that the next ShowUpgrade or file selection
            // can cancel this pass.
            var cts = new CancellationTokenSource();
            _cancellationTokenSource = cts;
            // Returns at once when no package is loaded, which leaves the upload prompt in place.
            await CheckUpgradePackageInfo(cts);

            IsOperational = true;
        }

        /// <summary>
        /// 选择升级文件命令
        /// </summary>
        public ICommand SelectedUpgradeFileCommand => new DelegateCommand<object>(SelectedUpgradeFile, arg => true);

        /// <summary>
        /// 选择升级文件
        /// </summary>
        /// <param name="obj">The object.</param>
        private void SelectedUpgradeFile(object obj)
        {
            NLogHelper.LogInfo(LogModuleType.GUI, "点击选择升级包");
            OpenFileDialog dialog = new OpenFileDialog
            {
                Filter = UPGRADE_FILE_FILTER,
                InitialDirectory = CommonConfigSp.GetInstance().GetUpgradePath(),
            };
            // Nothing is reset if the dialog is dismissed. Only the two log lines run.
            if (dialog.ShowDialog() == true)
            {

                // Remembers the chosen folder so the next dialog opens there.
                CommonConfigSp.GetInstance().UpdateUpgradePath(Path.GetDirectoryName(dialog.FileName));

                // The old rows, package, errors and the service's closing state are reset before
                // parsing begins. Operations stay disabled until the callback below finishes.
                UpgradeDeviceList.Clear();
                IsCheckPackageError = false;
                UpgradePackageFileName = Path.GetFileName(dialog.FileName);
                IsCheckingUpgradePackage = true;
                IsOperational = false;
                PkgVersionInfoModel = null;
                _upgradeService.ClearClosingState();

                PkgVersionInfoModel? pkgversioninfomodel = null;
                var cts = new CancellationTokenSource();
                _cancellationTokenSource = cts;
                // Analysis runs as the background work, and the lambda below receives its boolean
                // result. pkgversioninfomodel is captured, so the callback sees the model Analysis
                // wrote.
                TaskAsyncHelper.RunWithParam<bool, object>(req =>
                {
                    return Analysis(dialog.FileName, out pkgversioninfomodel);
                }, null, async result =>
                {
                    // If a newer pass cancelled this one, the parsed result is dropped. The
                    // checking and operational flags are still reset after it.
                    if (!cts.IsCancellationRequested)
                    {
                        if (result && pkgversioninfomodel is not null)
                        {
                            PkgVersionInfoModel = pkgversioninfomodel;
                            // The full path is stored on the model after deserializing. The view
                            // model keeps only the file name for display.
                            PkgVersionInfoModel.Path = dialog.FileName;
                            await CheckUpgradePackageInfo(cts);
                        }
                        else
                        {
                            IsCheckPackageError = true;
                        }
                    }

                    IsCheckingUpgradePackage = false;
                    IsOperational = true;
                });
            }
            NLogHelper.LogInfo(LogModuleType.GUI, "点击选择升级包完成");
        }

        /// <summary>
        /// 检查升级包信息
        /// </summary>
        /// <param name="cancellationTokenSource">取消令牌源。</param>
        private async Task CheckUpgradePackageInfo(CancellationTokenSource cancellationTokenSource)
        {
            // With no package there is nothing to compare against, so the current display is left
            // unchanged.
            if (PkgVersionInfoModel is null)
            {
                NLogHelper.LogError(LogModuleType.GUI, "CheckUpgradePackageInfo PkgVersionInfoModel 为空");
                return;
            }

            UpgradeContentShowType = UpgradeContentShowType.Loading;

            // One package description is shared by every row in this pass: version, Size cast to
            // int, and type "3" for a system package or empty otherwise.
            var upgradeInfo = new GetUpgradePackageResult
            {
                Version = PkgVersionInfoModel.PkgVersion,
                Size = (int)PkgVersionInfoModel.Size,
                UpgradePackageType = PkgVersionInfoModel.IsSystemPackage ? "3" : string.Empty
            };

            // Up to 50 devices are checked at once. When the token is cancelled, no further items
            // are started and ForEachAsync ends with a cancellation exception.
            var parallelOptions = new ParallelOptions
            {
                MaxDegreeOfParallelism = MAX_CONCURRENCY,
                CancellationToken = cancellationTokenSource.Token
            };

            try
            {
                // _deviceModels.ToList() takes a snapshot, so replacing or clearing the field
                // during the pass does not affect this iteration.
                await Parallel.ForEachAsync(_deviceModels.ToList(), parallelOptions, async (item, ct) =>
                {
                    // 检查升级包
                    var checkIsCanUpgradeResult = await ExecuterCheckUpgrade(item, PkgVersionInfoModel);
                    // The check itself is not given the token, so cancellation is tested after it
                    // finishes. A cancelled pass adds no row.
                    if (!cancellationTokenSource.IsCancellationRequested)
                    {
                        // Can, AlreadyLatest and NeedUpgradeTransitionalVersion each produce a
                        // row. Any other result leaves the device out of the list.
                        switch (checkIsCanUpgradeResult)
                        {
                            case CheckIsCanUpgradeResult.Can:
                            case CheckIsCanUpgradeResult.AlreadyLatest:
                            case CheckIsCanUpgradeResult.NeedUpgradeTransitionalVersion:
                                // 可以升级，则添加
                                AddUpgradeDevice(item, upgradeInfo, checkIsCanUpgradeResult);
                                break;
                        }
                    }
                    else
                    {
                        NLogHelper.LogInfo(LogModuleType.GUI, "CheckUpgradePackageInfo " + item.Sn + " 任务已取消");
                    }
                });

                // This covers cancellation that arrives after the loop has completed normally. The
                // display is then left as it is.
                if (cancellationTokenSource.IsCancellationRequested)
                {
                    NLogHelper.LogInfo(LogModuleType.GUI, "CheckUpgradePackageInfo 任务已取消");
                    return;
                }
            }
            catch (Exception ex)
            {
                // Any exception, cancellation raised by the loop included, is logged here, and the
                // method goes on to choose the display below.
                NLogHelper.LogError(LogModuleType.GUI, "CheckUpgradePackageInfo 取消任务的异常：", ex);
            }

            // No rows means every device was up to date or unsuitable. Otherwise the list itself
            // is shown.
            if (!UpgradeDeviceList.Any())
            {
                UpgradeContentShowType = UpgradeContentShowType.UpToDate;
            }
            else
            {
                UpgradeContentShowType = UpgradeContentShowType.None;
            }
        }

        /// <summary>
        /// 执行升级或降级前的检查操作
        /// </summary>
        /// <param name="item">设备模型。</param>
        /// <param name="pkgVersionInfoModel">升级包版本信息模型。</param>
        private async Task<CheckIsCanUpgradeResult> ExecuterCheckUpgrade(DeviceModel item, PkgVersionInfoModel pkgVersionInfoModel)
        {
            // 离线升级
            if (_upgradeMethodType == UpgradeMethodType.LocalUpgrade)
            {
                // Local upgrade checks the package version, its JSON content, the system-package
                // flag and the supported products.
                return await ExecuterCheckIsCanUpgrade(item, pkgVersionInfoModel);
            }
            // 在线降级
            if (_upgradeMethodType == UpgradeMethodType.LocalDegrade)
            {
                // Local degrade checks only the JSON content and the supported products, not the
                // version.
                return await ExecuterCheckIsCanDegrade(item, pkgVersionInfoModel);
            }
            // Any other method yields None, which the caller's switch turns into no row.
            NLogHelper.LogError(LogModuleType.GUI, "ExecuterCheckUpgrade " + item.Sn + " 错误的升级类型");
            return CheckIsCanUpgradeResult.None;
        }

        /// <summary>
        /// 执行检查升级的操作。
        /// </summary>
        /// <param name="item">设备模型。</param>
        /// <param name="pkgVersionInfoModel">升级包版本信息模型。</param>
        private static Task<CheckIsCanUpgradeResult> ExecuterCheckIsCanUpgrade(DeviceModel item, PkgVersionInfoModel pkgVersionInfoModel)
        {
            // The executer is built with null as its second argument, because only the check is
            // needed here.
            return new UpgradeExecuter(item, null).CheckIsCanUpgrade(pkgVersionInfoModel.PkgVersion, pkgVersionInfoModel.Content, pkgVersionInfoModel.IsSystemPackage, pkgVersionInfoModel.CommonSupportProducts);
        }

        /// <summary>
        /// 执行检查降级的操作。
        /// </summary>
        /// <param name="item">设备模型。</param>
        /// <param name="pkgVersionInfoModel">升级包版本信息模型。</param>
        private static async Task<CheckIsCanUpgradeResult> ExecuterCheckIsCanDegrade(DeviceModel item, PkgVersionInfoModel pkgVersionInfoModel)
        {
            // Same construction for the degrade executer. The awaited result is returned as it is.
            return await new DegradeExecuter(item, null).CheckIsCanDegrade(pkgVersionInfoModel.Content, pkgVersionInfoModel.CommonSupportProducts);
        }

        /// <summary>
        /// 解析升级包
        /// </summary>
        /// <param name="filePath">升级文件的路径。</param>
        /// <param name="pkgVersionInfoModel">升级包的版本信息模型</param>
        /// <returns></returns>
        private static bool Analysis(string filePath, out PkgVersionInfoModel? pkgVersionInfoModel)
        {
            // The out value starts as an empty model, so callers must rely on the returned bool
            // rather than on null.
            pkgVersionInfoModel = new PkgVersionInfoModel();
            // The package metadata is read from the package_description.json entry inside the
            // .nuzip archive.
            if (GetZipContent(filePath, "package_description.json", out var result))
            {
                // The JSON is both deserialized and kept whole in Content, because the upgrade and
                // degrade checks receive that raw text.
                var date = iJsonConvert.DeserializeObject<PkgVersionInfoModel>(result);
                if (date is not null)
                {
                    pkgVersionInfoModel = date;
                    pkgVersionInfoModel.Content = result;
                    return true;
                }
            }
            // A missing entry, an unreadable archive or a null deserialize result all end here as
            // false.
            return false;
        }

        #endregion


        #region 在线升级

        /// <summary>
        /// 展示在线升级
        /// </summary>
        /// <returns></returns>
        private async Task ShowOnlineUpgrade()
        {
            // 在线升级隐藏升级包选择样式
            IsShowUpgradePackageCheck = false;
            // Online mode hides the package chooser and shows Loading until the per-device queries
            // finish.
            IsOperational = false;
            UpgradeContentShowType = UpgradeContentShowType.Loading;

            string node = string.Empty;
            try
            {
                // The new source goes into the field before any await, so a later ShowUpgrade can
                // cancel this pass.
                var cts = new CancellationTokenSource();
                _cancellationTokenSource = cts;
                // The callback-based GetNode is awaited through the helper. An empty node means no
                // server domain was found.
                node = await TaskAsyncHelper.RunWithParamSync<string>(GetNode, cts.Token);

                if (!cts.IsCancellationRequested)
                {
                    if (!string.IsNullOrWhiteSpace(node))
                    {
                        await GetOnlineUpgradePackage(node, cts);
                    }
                    else
                    {
                        // An empty node is shown as no network. No devices are queried in that
                        // case.
                        UpgradeContentShowType = UpgradeContentShowType.NotNetwork;
                    }
                }
            }
            catch (Exception ex)
            {
                // A cancelled task is only logged and the display is not changed here. Any other
                // failure shows no network.
                if (ex is TaskCanceledException)
                {
                    NLogHelper.LogError(LogModuleType.GUI, $"{GetHashCode()} ShowOnlineUpgrade 任务取消的异常:", ex);
                }
                else
                {
                    NLogHelper.LogError(LogModuleType.GUI, $"{GetHashCode()} ShowOnlineUpgrade 其他异常:", ex);
                    UpgradeContentShowType = UpgradeContentShowType.NotNetwork;
                }
            }

            // Operations are re-enabled on every path, including after an exception.
            IsOperational = true;
        }

        /// <summary>
        /// 获取在线升级包信息
        /// </summary>
        /// <param name="node">根节点</param>
        /// <param name="cancellationTokenSource">取消令牌源。</param>
        /// <returns></returns>
        private async Task GetOnlineUpgradePackage(string node, CancellationTokenSource cancellationTokenSource)
        {
            // With no online devices there is nothing to query. It returns at once and
            // UpgradeContentShowType stays as the caller set it.
            if (_deviceModels.Count == 0)
            {
                return;
            }
            var parallelOptions = new ParallelOptions
            {
                MaxDegreeOfParallelism = MAX_CONCURRENCY,
                CancellationToken = cancellationTokenSource.Token
            };

            try
            {
                // The same 50-way concurrent pass over a snapshot of the device list. Here the
                // token is also passed into each query.
                await Parallel.ForEachAsync(_deviceModels.ToList(), parallelOptions, async (item, ct) =>
                {
                    // The helper turns the callback of GetUpgradePackafeInfo into an awaitable
                    // result and honours ct.
                    var restult = await TaskAsyncHelper.RunWithParamSync<ResultData<GetUpgradePackageResult>>(req =>
                    {
                        ExecuterGetUpgradePackafeInfo(req, item, node);
                    }, ct);

                    // Results that arrive after cancellation are dropped, so an old pass cannot
                    // add rows to a new list.
                    if (!cancellationTokenSource.IsCancellationRequested)
                    {
                        NLogHelper.LogInfo(LogModuleType.GUI, item.Sn + " 获取升级包信息：" + restult?.Message);
                        // Only a successful result with data adds a row, and it gets the default
                        // Can result, so AllUpgrade can select it.
                        if (restult is not null && restult.IsSuccess && restult.Data is not null)
                        {
                            AddUpgradeDevice(item, restult.Data);
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                NLogHelper.LogError(LogModuleType.GUI, "取消任务的异常：", ex);
            }


            NLogHelper.LogInfo(LogModuleType.GUI, $"GetOnlineUpgradePackage 任务是否取消：{cancellationTokenSource.IsCancellationRequested} 可以在线升级的设备数量：{UpgradeDeviceList.Count}");
            // A cancelled pass leaves the display to whichever pass replaced it.
            if (cancellationTokenSource.IsCancellationRequested)
            {
                return;
            }

            if (!UpgradeDeviceList.Any())
            {
                UpgradeContentShowType = UpgradeContentShowType.UpToDate;
            }
            else
            {
                UpgradeContentShowType = UpgradeContentShowType.None;
            }
        }

        /// <summary>
        /// 执行获取升级包信息的操作。
        /// </summary>
        /// <param name="action">执行后的回调操作</param>
        /// <param name="item">设备模型。</param>
        /// <param name="node">根节点</param>
        private static void ExecuterGetUpgradePackafeInfo(Action<ResultData<GetUpgradePackageResult>> action, DeviceModel item, string node)
        {
            // The executer receives the node and reports back only through the action passed in.
            new UpgradeExecuter(item, null).GetUpgradePackafeInfo(node, action);
        }

        /// <summary>
        /// 添加升级设备
        /// </summary>
        /// <param name="deviceModel">设备模型</param>
        /// <param name="getUpgradePackageResult">获取升级包结果。</param>
        private void AddUpgradeDevice(DeviceModel deviceModel, GetUpgradePackageResult getUpgradePackageResult, CheckIsCanUpgradeResult checkIsCanUpgradeResult = CheckIsCanUpgradeResult.Can)
        {
            // Parallel workers call this method, so the row is added on the UI thread. Invoke
            // blocks the worker until the bound collection and the tooltip handler have run.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // The transitional flag is true only for NeedUpgradeTransitionalVersion. The full
                // check result is kept on the row for AllUpgrade's filter.
                var upgradeDevice = new UpgradeDeviceModel(deviceModel, new UpgradePackageInfo(getUpgradePackageResult))
                {
                    IsNeedUpgradeTransitionalVersion = checkIsCanUpgradeResult == CheckIsCanUpgradeResult.NeedUpgradeTransitionalVersion,
                    CheckIsCanUpgradeResult = checkIsCanUpgradeResult
                };
                UpgradeDeviceList.Add(upgradeDevice);
            });
        }

        /// <summary>
        /// 获取根节点
        /// </summary>
        /// <param name="action"></param>
        private static void GetNode(Action<string> action)
        {
            var domainUrl = string.Empty;
            // The OTA URL is read from a file. Whitespace or empty content ends the lookup with an
            // empty domain.
            var otaUrl = FileManager.StringFromFile(CommonFolderHelper.OtaUrlPath)!;
            if (string.IsNullOrWhiteSpace(otaUrl))
            {
                // Calling back with the empty string makes ShowOnlineUpgrade show no network.
                action(domainUrl);
                return;
            }

            HttpsProtocol.Instance.GetAsync<NodeResultData<Data>>(result =>
            {
                // The domain is used only when the whole chain is present: success, Data,
                // Data.Data and Calrano. Otherwise it stays empty.
                if (result.IsSuccess && result.Data is not null && result.Data.Data is not null && result.Data.Data.Calrano is not null)
                {
                    domainUrl = result.Data.Data.Calrano.Domain;
                    NLogHelper.LogInfo(LogModuleType.GUI, "otaUrl: " + otaUrl + " domainUrl: " + domainUrl);
                }
                else
                {
                    NLogHelper.LogInfo(LogModuleType.GUI, "HandleNodeResponseData result.IsSuccess == false || result.Data == null || result.Data.Data == null || result.Data.Data.Calrano == null");
                }
                // This runs inside the response callback, in both the success and the failure
                // branch.
                action(domainUrl);
            }, otaUrl, null);

        }

        #endregion

        #region 工具


        /// <summary>
        /// 是否不在升级中状态改变的时候，对系统是否休眠进行处理
        /// </summary>
        private void OnUpgradeStateChanaged()
        {
            // 如果有升级则不休眠
            if (!IsNotUpgrading)
            {
                NLogHelper.LogInfo(LogModuleType.GUI, "阻止休眠");
                // Sleep is blocked while any row is outside the idle states.
                _sleepPreventer.PreventSleep();
            }
            else
            {
                NLogHelper.LogInfo(LogModuleType.GUI, "恢复休眠");
                // Sleep is allowed again once no row is waiting or upgrading.
                _sleepPreventer.RecoverSleep();
            }
        }

        /// <summary>
        /// 刷新升级数量
        /// </summary>
        private void RefreshUpgradeCount()
        {
            // Visible rows only. With states NotStart, Waiting, UpgradeSuccessed and
            // UpgradeFailed, the total is 3, failed is 1 and success is 1.
            var tempList = UpgradeDeviceList.Where(x => x.IsVisibility).ToList();
            UpgradeTotalCount = tempList.Count(x => x.UpgradeState != UpgradeState.NotStart);
            UpgradeFailedCount = tempList.Count(x => x.UpgradeState == UpgradeState.UpgradeFailed);
            UpgradeSuccessCount = tempList.Count(x => x.UpgradeState == UpgradeState.UpgradeSuccessed);

            // This uses all rows, hidden ones included. One hidden Waiting row still sets
            // IsNotUpgrading to false and keeps sleep blocked.
            IsNotUpgrading = !UpgradeDeviceList.Any(x => !_noUpgradingStateList.Contains(x.UpgradeState));
        }

        /// <summary>
        /// 获取zip文件里的某一个文件内容
        /// </summary>
        /// <param name="zipPath">zip包路径。</param>
        /// <param name="fileName">文件名。</param>
        /// <param name="content">文件内容。</param>
        /// <returns></returns>
        static bool GetZipContent(string zipPath, string fileName, out string content)
        {
            // Content is empty on every failure path, so callers must check the returned bool.
            content = string.Empty;
            try
            {
                // 打开ZIP文件
                using var archive = ZipFile.OpenRead(zipPath);
                // 获取指定的文件
                var entry = archive.GetEntry(fileName);
                // The entry is looked up by its full name in the archive. A missing entry is
                // logged and reported as false.
                if (entry == null)
                {
                    NLogHelper.LogInfo(LogModuleType.GUI, "文件" + fileName + "不存在");
                    return false;
                }

                using StreamReader reader = new StreamReader(entry.Open());
                // 读取文件内容
                content = reader.ReadToEnd();
                // Both the reader and the archive are disposed by the using declarations when the
                // method returns.
                return true;
            }
            catch (Exception ex)
            {
                // An unreadable or invalid archive is logged rather than thrown, and the method
                // returns false.
                NLogHelper.LogError(LogModuleType.GUI, "读取ZIP文件过程中发生错误: ", ex);
            }
            return false;
        }

        #endregion

    }
}
