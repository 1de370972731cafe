/*
 * Drives a device debugging page. Selecting a device node stores it in CurrentDeviceModel, hands
 * it to the LogService and ToolsService singletons, and RefreshActiveTabData then loads what the
 * active tab needs. Device logs are fetched in one of two ways. A direct download asks for a zip
 * URL, polls until the zip is built and downloads it with a combined progress value; otherwise the
 * log is queued as a CustomTask in DownloadTaskManager, whose task status feeds the per-log enable
 * flags. The local application log folder is zipped in two passes. The software tab toggles the
 * ADB, 485 and play-service switches and lists installed apps through a filtered view, with per-SN
 * dictionaries keeping overlays on the right device.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Base.MessageCenter;
using Config;
using Microsoft.Practices.Composite.Presentation.Commands;
using Newtonsoft.Json.Linq;
using Brireria.Base.Log;
using Brireria.Base.Uitls;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device;
using Brireria.Bll.Device.Control;
using Brireria.Bll.Device.Log;
using Brireria.Bll.Device.Maintenance;
using Brireria.Bll.JTTraffic;
using Brireria.Bll.Model.Device;
using Brireria.Core.CommonConfig.Config;
using Brireria.Core.Device.Control.Tools.Model;
using static Brireria.Core.Device.DownLoadLog.DownLoadLog;
using Brireria.Core.Device.Log.Model;
using Brireria.Core.TaskCenter;
using Brireria.UI.Common.Component;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Device.ViewModel;
using Brireria.UI.TaskCenter.ViewModel;
using Brireria.UI.Toolsmenu.View;
using brireria.Core.Device.Control.NetWork;
using brireria.Core.Device.Model.Device;

namespace Brireria.UI.Toolsmenu.ViewModel
{
    /// <summary>
    ///  调试工具
    /// </summary>
    public class DebugToolsViewModel : UiDeviceSelectedViewModel
    {
         private bool _isSupport;
        private bool _isHighLevelLogin;
        private bool _isSelectedLogfile; 
        private DebugToolsTab _activeTab;
        private bool _validDevice;
        private bool _canUseDeviceSSH;
        private bool _canUseDeviceFileManager;
        private DeviceModel _currentDeviceModel;
        private ICollectionView _programListView;
        private InstalledAppInfo _selectedProgram;
        /// <summary>
        /// Keyed by device SN. An entry exists only while an APK install for that device is
        /// running, because clearing the flag removes the key. IsApkInstaling reads it for
        /// whichever device is current, so an install started on one device keeps its overlay when
        /// the user switches away and comes back.
        /// </summary>
        private Dictionary<string, bool> _deviceApkInstallingStatus;
        /// <summary>
        /// Same per-SN scheme for run, stop and uninstall requests, read through
        /// IsSoftwareOperating and cleared by every completion path of those requests.
        /// </summary>
        private Dictionary<string, bool> _deviceSoftwareOperatingStatus;

        /// <summary>
        /// Raises its notification on every set, even when the value is unchanged. It is reset to
        /// true whenever no logged-in device with a known version is selected, so only SetIsSupport
        /// can turn it off.
        /// </summary>
        public bool IsSupport
        {
            get
            {
                return _isSupport;
            }
            set
            {
                _isSupport = value;
                RaisePropertyChanged("IsSupport");
            }
        }
       
        //需要支持整机升级页面
        public string NeedUpdatePate { get; set; } = "/UI.Device;component/View/ScreenNeedUpdate.xaml";

        /// <summary>
        /// The three full-path fields hold the local file written by the last direct download of
        /// each log kind. They stay empty until one runs, and while empty the open-folder commands
        /// only write a log line.
        /// </summary>
        private string _softlogFullPath = "";
        private string _logPath = "";
        private string _syslogFullPath = "";
        private string _ViplexExpresslogFullPath = "";        
        /// <summary>
        /// These three flags are true when no unfinished queued task of that log kind exists for
        /// the current device (see UpdateTaskRunningVisibility), so starting at true matches an
        /// empty task list.
        /// </summary>
        private bool _isDownLoadSysLog = true; // 下载系统日志任务进行中标记
        private bool _isDownLoadRunningLog = true; // 下载运行日志任务进行中标记
        private bool _isDownLoadViplexLog = true; // 下载上位机日志任务进行中标记
        /// <summary>
        /// Used only by InstallApkInternal to push the file named in ApkFile to the device.
        /// </summary>
        private readonly UpgradeService _upgradeService = UpgradeService.Instance;
        /// <summary>
        /// Collapses a burst of SearchText changes into one list refresh that runs once 300 ms pass
        /// without a new change.
        /// </summary>
        private readonly DispatcherDebouncer _searchDebouncer = new DispatcherDebouncer(TimeSpan.FromMilliseconds(300));
        /// <summary>
        /// The collection view is built on this exact instance. Loads clear and refill it in place,
        /// and replacing it through ProgramList rebuilds the view.
        /// </summary>
        private ObservableCollection<InstalledAppInfo> _programList = new ObservableCollection<InstalledAppInfo>();
        private string _searchText = string.Empty;
        private string _apkFile = string.Empty;
        /// <summary>
        /// Construction order matters. LogPath is resolved first, and its setter writes the path
        /// back to config. The filtered view exists before any binding reads ProgramListView. The
        /// two status dictionaries are created here because OnTreeItemSelectChanged and the overlay
        /// properties read them without null checks.
        /// </summary>
        public DebugToolsViewModel() : base(true)
        {
            IsDownLoadingSoftLog = false;
            DownLoadingSoftPercent = 0;

            IsDownLoadingSysLog = false;
            DownLoadingSysPercent = 0;
                   
            GetHardwaireLogDownloadConfig();
            InitializeProgramListView();
            _deviceApkInstallingStatus = new Dictionary<string, bool>();
            _deviceSoftwareOperatingStatus = new Dictionary<string, bool>();
            // 订阅消息：任务状态变更 + 高级登录状态
            MessageCenter.Instance.Subscribe("DownLoadTaskCenter_TaskStatusChanged", OnTaskCenter_TaskStatusChanged);
            // The task-center message recomputes the per-log enable flags; the login message
            // drives IsHighLevelLogin and, through it, IsSelectedLogfile.
            MessageCenter.Instance.Subscribe("IsHighLevelLoginMessage", OnIsHighLevelLoginMessage, true);

        }

                
        public bool IsHighLevelLogin
        {
            get { return _isHighLevelLogin; }
            set { SetProperty(ref _isHighLevelLogin, value); }
        }
        public bool IsSelectedLogfile
        {
            get { return _isSelectedLogfile; }
            set { SetProperty(ref _isSelectedLogfile, value); }
        }
        /// <summary>
        /// The private setter means the tab can only change through OnTabChanged, which always
        /// follows the change with a data refresh.
        /// </summary>
        public DebugToolsTab ActiveTab
        {
            get => _activeTab;
            private set => SetProperty(ref _activeTab, value);  // value相同时SetProperty本身就不触发
        }
        /// <summary>
        /// Ignores payloads that are not a bool. When high-level login turns off, IsSelectedLogfile
        /// is forced to true; turning it on leaves IsSelectedLogfile as it was.
        /// </summary>
        private void OnIsHighLevelLoginMessage(object sender, MessageEventArgs e)
        {
            if (e.Data is bool isHighLevelLogin)
            {
                IsHighLevelLogin = isHighLevelLogin;
                if (!IsHighLevelLogin && !IsSelectedLogfile)
                {
                    IsSelectedLogfile = true;
                }
            }
        }
        /// <summary>
        /// Assigned from outside; SetIsSupport uses it to show the update-required page and skips
        /// navigation while it is null.
        /// </summary>
        public Frame Frame { get; set; }
        #region Log

        /// <summary>
        /// 获取硬件日志下载配置
        /// </summary>
        private void GetHardwaireLogDownloadConfig()
        {
            // An empty stored path falls back to the desktop, and assigning LogPath through its
            // setter saves that fallback into the config. A stored path is only created on disk if
            // missing, not replaced.
            LogPath = CommonConfigSp.GetInstance().GetLogPath();
            if(string.IsNullOrEmpty(LogPath))
            {
                LogPath = GetDefaultDownloadPath();
            }
            else
            {
                CreateDirectoryRecursively(LogPath);
            }
        }
        /// <summary>
        /// Directory.CreateDirectory also creates any missing parent folders. Failures are logged
        /// and swallowed, so LogPath keeps the configured value even when the folder could not be
        /// created.
        /// </summary>
        private static void CreateDirectoryRecursively(string path)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    // 创建文件夹
                    Directory.CreateDirectory(path);
                    NLogHelper.LogInfo("文件夹创建成功: " + path);
                }
                else
                {
                    NLogHelper.LogInfo("文件夹已存在: " + path);
                }
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("创建文件夹时出错: " + ex.Message);
            }
        }

        /// <summary>
        /// 获取默认下载路径
        /// </summary>
        public static string GetDefaultDownloadPath()
        {
            // Returns the current user's desktop folder, creating it if missing. If anything
            // throws, a Desktop subfolder under the user's documents folder is used instead; that
            // fallback has no handler of its own, so an error there reaches the caller.
            try
            {
                // 获取当前用户的桌面路径
                string path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

                // 关键：确保目录真实存在
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                // 日志
                NLogHelper.LogInfo("默认下载路径：" + path);

                return path;
            }
            catch (Exception ex)
            {
                // 记录错误日志
                NLogHelper.LogError("获取默认下载路径时出错: " + ex.Message);

                // 备用路径
                string path = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                    "Desktop"
                );

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                NLogHelper.LogInfo("使用回退下载路径：" + path);
                return path;
            }
        }

        #endregion
        #region 属性


        // 控制面板全屏框
        public bool ValidDevice
        {
            // Becomes true on device selection for an OnlineLogged device and in the log, SSH and
            // file-manager tab refreshes when the device is logged in. It is set false for
            // non-device nodes, for a logout of the current device and whenever a tab refresh
            // finds the device offline.
            get { return _validDevice; }
            set { SetProperty(ref _validDevice, value); }
        }

        public bool CanUseDeviceSSH
        {
            get { return _canUseDeviceSSH; }
            set { SetProperty(ref _canUseDeviceSSH, value); }
        }

        public bool CanUseDeviceFileManager
        {
            get { return _canUseDeviceFileManager; }
            set { SetProperty(ref _canUseDeviceFileManager, value); }
        }

        public DeviceModel CurrentDeviceModel
        {
            get { return _currentDeviceModel; }
            set { SetProperty(ref _currentDeviceModel, value); }
        }

        #endregion
        /// <summary>
        /// Runs on every tree selection, including a status change of the selected device. For a
        /// device node the order matters: the device is pushed into both service singletons before
        /// any tab refresh or software request uses them, the tab refresh runs even if the tab did
        /// not change, and the overlay notifications come last so they read the new SN.
        /// </summary>
        protected override void OnTreeItemSelectChanged(TreeItemModel model)
        {
            if (model is TreeDeviceItemModel deviceItem && deviceItem.DeviceModel != null)
            {
                // 日志：设备切换触发
                NLogHelper.LogDebug($"设备切换(调试工具)为{deviceItem.Name}");
                CurrentDeviceModel = deviceItem.DeviceModel;
                LogService.Instance.SetDeviceModel(this.CurrentDeviceModel);
                ToolsService.Instance.SetDeviceModel(this.CurrentDeviceModel);
                // 设备状态变更（比如原在线→离线）也会触发，状态改变则有效性变更
                ValidDevice = CurrentDeviceModel.Status == DeviceStatus.OnlineLogged;
                // 统一走tab刷新逻辑（无变化则加载也会执行）
                RefreshActiveTabData();
                // 切换设备时清空搜索条件
                SearchText = string.Empty;
                // Reloading empties ProgramList first, so the reload is skipped while this device
                // still has an APK install in flight; InstallApkInternal reloads the list itself
                // when that install succeeds.
                if (!(_deviceApkInstallingStatus.TryGetValue(CurrentDeviceModel.Sn, out bool isInstalling) && isInstalling))
                {
                    LoadInstalledSoftwareList(false);
                }
                else
                {
                    NLogHelper.LogDebug($"设备 {CurrentDeviceModel.Sn} 正在安装APK，跳过列表刷新");
                }
                // SSH and the file manager are offered only for DeviceType.CommonDevice; every
                // other device type gets false for both.
                CanUseDeviceSSH = deviceItem.DeviceModel.DeviceType == DeviceType.CommonDevice;
                CanUseDeviceFileManager = deviceItem.DeviceModel.DeviceType == DeviceType.CommonDevice;

                SetIsSupport();
                NLogHelper.LogDebug("设备切换(调试工具)完成");
                // Opens the login window only when the auto-login check returns false and the
                // device is online but not logged in. The callback passed to that check does
                // nothing here.
                if (!DeviceListService.Instance.CheckDeviceIsAutoLoginingAndCallback(CurrentDeviceModel.Sn, (success) => { }, "debugtools") && CurrentDeviceModel.Status == DeviceStatus.OnlineNotLogged)
                {
                    MessageCenter.Instance.Publish(this, new MessageEventArgs("ShowLoginWindow", CurrentDeviceModel));
                }
                // Re-evaluated after the SN changes so the log buttons and the install and
                // operation overlays reflect the newly selected device rather than the previous
                // one.
                UpdateTaskRunningVisibility();
                UpdateInstallationOverlay();
                UpdateSoftwareOperationOverlay();
            }
            else
            {
                // 非设备节点：重置设备相关状态，避免残留旧数据
                ValidDevice = false;
                // A non-device node clears ValidDevice and resets IsSupport to true;
                // CurrentDeviceModel, the service singletons and the software list keep the last
                // device's values.
                IsSupport = true;
                NLogHelper.LogDebug($"非设备不处理");
                // 非设备节点不处理后续逻辑（刷新/加载）
            }
        }

        protected override void OnTreeDeviceItemLogout(TreeDeviceItemModel treeDeviceItemModel, DeviceStatus oldDeviceStatus)
        {
            // Reacts only when the logged-out item's SN matches the current device's and the item
            // is no longer OnlineLogged; the property-pattern check is also true for a null item.
            if (treeDeviceItemModel?.SN == CurrentDeviceModel?.Sn && (treeDeviceItemModel is not { Status: DeviceStatus.OnlineLogged }))
            {
                ValidDevice = false;
                IsSupport = true;
            }
        }

        /// <summary>
        /// 检查设备是否支持当前页面数据
        /// </summary>
        public void SetIsSupport()
        {
            // Starts from true and returns early for a device that is missing, not OnlineLogged or
            // has a null Version, so those never trigger the redirect. Only a logged-in device
            // whose IsSupport() returns false navigates Frame to NeedUpdatePate; navigation errors
            // are logged.
            IsSupport = true;
          
            if (CurrentDeviceModel is not { Status: DeviceStatus.OnlineLogged } || CurrentDeviceModel.Version is null)
            {
                return;
            }
            IsSupport = CurrentDeviceModel.IsSupport();
            if (!IsSupport)
            {
                try
                {
                    Frame?.Navigate(new Uri(NeedUpdatePate, UriKind.Relative));  // 使用相对路径；
                }
                catch (Exception e)
                {
                    NLogHelper.LogError("跳转不支持页面错误", e);
                }
            }
        }

        private void LoadUserSoftwareData()
        {
            // 通过协议读用户软件开关状态
            if (CurrentDeviceModel is { Status: DeviceStatus.OnlineLogged })
            {
                GetADBState();
                Get485State();
                // The assignment inside the condition stores the play-service support flag in
                // PlayServiceEnable, and the state is read only when supported; with no SFConfig,
                // PlayServiceEnable keeps its previous value. The three reads are started without
                // waiting, and each fills its checkbox property from its own callback.
                if (CurrentDeviceModel.SFConfig != null && (PlayServiceEnable = CurrentDeviceModel.SFConfig.ConfigInfo.PlayServiceEnable.IsSupport))
                {
                    GetPlayServiceState();
                }
            }
            else
            {
                ValidDevice = false;
                NLogHelper.LogDebug("非在线设备不处理");
            }
        }

        // 检查当前设备是否可用（在线且已登录）
        private bool IsDeviceOnlineAndLoggedIn()
        {
            return CurrentDeviceModel is { Status: DeviceStatus.OnlineLogged };
        }

        /// <summary>
        /// tab切换事件/加载时外部调用：切换激活tab并按需刷新数据
        /// </summary>
        public void OnTabChanged(DebugToolsTab tab)
        {
            // 同步ActiveTab（如果传入的tab不同）
            if (ActiveTab != tab)
            {
                // Even when the tab is unchanged the refresh below still runs, so calling this
                // again with the same tab reloads its data.
                ActiveTab = tab;
            }

            // 刷新/加载当前激活tab的数据（核心）
            RefreshActiveTabData();
        }
        //内部方法：刷新/加载当前ActiveTab对应的数据

        private void RefreshActiveTabData()
        {
            // 无设备选中时直接返回
            if (CurrentDeviceModel == null) return;

            // Without a current device the method returns before this switch, leaving ValidDevice
            // as it was. Each case checks the login state itself, and a tab value outside these
            // four does nothing.
            switch (ActiveTab)
            {
                case DebugToolsTab.LogFile:
                    RefreshLogTabData();
                    break;
                case DebugToolsTab.UserSoftware:
                    // 用户软件加载（已含设备状态判断）
                    LoadUserSoftwareData();
                    break;
                case DebugToolsTab.Ssh:
                    // SSH：准备按钮数据
                    PrepareSshTabData();
                    break;
                case DebugToolsTab.FileManager:
                    // The file manager lists the folders itself; the tab only needs a logged-in device.
                    ValidDevice = IsDeviceOnlineAndLoggedIn();
                    break;
            }
        }
        /// <summary>
        /// 刷新日志tab数据
        /// </summary>
        private void RefreshLogTabData()
        {
            try
            {
                // An offline device only clears ValidDevice; nothing is sent to LogService and the
                // progress fields keep their values.
                if (!IsDeviceOnlineAndLoggedIn())
                {
                    ValidDevice = false;
                    return;
                }
                ValidDevice = true;
                LogService.Instance.SetDeviceModel(CurrentDeviceModel);
                // 先保留原有日志重置逻辑
                IsDownLoadingSoftLog = false;
                DownLoadingSoftPercent = 0;
                IsDownLoadingSysLog = false;
                DownLoadingSysPercent = 0;
                UpdateTaskRunningVisibility();
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("刷新日志数据异常：" + ex.ToString());
            }
        }
        /// <summary>
        /// 准备SSH tab按钮数据
        /// </summary>
        private void PrepareSshTabData()
        {
            try
            {
                if (!IsDeviceOnlineAndLoggedIn())
                {
                    ValidDevice = false;
                    return;
                }
                ValidDevice = true;
                LogService.Instance.SetDeviceModel(CurrentDeviceModel);


                // Builds a one-entry service list naming SSH with State 1 and Persisted false and
                // sends it through two separate LogService calls, then sets the logcat setting to
                // true. All three run on every SSH tab refresh, and their results are only logged,
                // never shown to the user.
                ServiceStatusObj number = new ServiceStatusObj();
                var list = new List<ServiceStatusObj.ServiceStatus>();
                ServiceStatusObj.ServiceStatus service = new ServiceStatusObj.ServiceStatus()
                {
                    Persisted = false,
                    Type = "SSH",
                    State = 1
                };
                list.Add(service);
                number.ServiceStatuss = list;
                // The calls are issued one after another without waiting for each other's replies,
                // so their completion order is not controlled here.
                LogService.Instance.SetSshAndMonitorWeb(number, result =>
                {
                    if (result.IsSuccess)
                    {
                        NLogHelper.LogDebug("SSH-SetSshAndMonitorWeb成功");
                    }
                    else
                    {
                        NLogHelper.LogDebug("SSH-SetSshAndMonitorWeb失败" + result.Message);
                    }
                });
                LogService.Instance.SetSshAndMonitorWebSyssetting(number, result =>
                {
                    if (result.IsSuccess)
                    {
                        NLogHelper.LogDebug("SSH-SetSshAndMonitorWebSyssetting成功");
                    }
                    else
                    {
                        NLogHelper.LogDebug("SSH-SetSshAndMonitorWebSyssetting失败" + result.Message);
                    }
                });
                var json = new JObject
                {
                    ["value"] = true
                };
                LogService.Instance.SetLogcatSetting(json, result =>
                {
                    if (result.IsSuccess)
                    {
                        NLogHelper.LogDebug("SSH-SetLogcatSetting成功");
                    }
                    else
                    {
                        NLogHelper.LogDebug("SSH-SetLogcatSetting失败" + result.Message);
                    }
                });
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("刷新SSH设置异常：" + ex.ToString());
            }
        }
        #region 通用设置-配置信息
        /// <summary>
        /// 打开配置信息
        /// </summary>
        public ICommand OpenConfigCommand
        {
            // Each read of a command property creates a new DelegateCommand whose can-execute
            // always returns true, so a binding gets a fresh instance on every get.
            get { return new DelegateCommand<object>(OnOpenConfig, (arg) => true); }
        }
        public void OnOpenConfig(object obj)
        {
            new SysConfig().ShowDialog();
        }
        /// <summary>
        /// 清除日志缓存
        /// </summary>
        public ICommand ClearConfigCommand
        {
            get { return new DelegateCommand<object>(OnClearConfig, (arg) => true); }
        }
        public void OnClearConfig(object obj)
        {
            // Asks for confirmation first. On confirm it calls LogService.CleanSysLog for the
            // device last passed to SetDeviceModel and shows a success or error toast; on cancel
            // it only logs.
            ShowDialogWindow(DialogType.Notice,ResourceDictionaryManager.GetResource("Debugging_ensureclear"), "", () =>
            {
                LogService.Instance.CleanSysLog(result =>
                {
                    if (result.IsSuccess)
                    {
                        ResultBox.Instance.ShowResult("清除日志成功", ResultType.Success); ;
                        NLogHelper.LogDebug("清除日志成功");
                    }
                    else
                    {
                        ResultBox.Instance.ShowResult("清除日志失败", ResultType.Error); ;
                        NLogHelper.LogDebug("清除日志失败");
                    }
                });
            }, () =>
            {
                NLogHelper.LogDebug("用户取消操作");
            });
        }


        #endregion
        #region 硬件日志


        //下载硬件日志
        private bool _isdownLoadingsoftLog;//下载软件状态
        /// <summary>
        /// The running-log direct download reports 0–40 while the device builds the zip and 40–100
        /// while the file is transferred. IsDownLoadingSoftLog stays true from the click until the
        /// transfer callback or an early failure clears it.
        /// </summary>
        private int _downLoadingSoftPercent = 0;
        public bool IsDownLoadingSoftLog
        {
            get { return _isdownLoadingsoftLog; }
            set { SetProperty(ref _isdownLoadingsoftLog, value); }
        }
        public int DownLoadingSoftPercent
        {
            get { return _downLoadingSoftPercent; }
            set { SetProperty(ref _downLoadingSoftPercent, value); }
        }
        public string SoftLogFullPath
        {
            get
            {
                return _softlogFullPath;
            }
            set
            {
                SetProperty(ref _softlogFullPath, value);
            }
        }
        /// <summary>
        /// The three switch properties are filled from device reads in LoadUserSoftwareData and are
        /// sent back as they stand when the matching command runs.
        /// </summary>
        private bool _isDebugADBChecked;
        public bool IsDebugADBChecked
        {
            get { return _isDebugADBChecked; }
            set { SetProperty(ref _isDebugADBChecked, value); }
        }
        private bool _isDebug485Checked;
        public bool IsDebug485Checked
        {
            get { return _isDebug485Checked; }
            set { SetProperty(ref _isDebug485Checked, value); }
        }
        private bool _isDebugPlayServiceChecked;
        public bool IsDebugPlayServiceChecked
        {
            get { return _isDebugPlayServiceChecked; }
            set { SetProperty(ref _isDebugPlayServiceChecked, value); }
        }
        /// <summary>
        /// This download runs inside this view model, unlike DeviceRunningLogDownLoadCommand, which
        /// hands the same kind of log to the task center.
        /// </summary>
        public DelegateCommand<DeviceModel> DeviceLogDownLoadCommand
        {
            get
            {
                return new DelegateCommand<DeviceModel>(OnDeviceLogDownLoadCommand, (args) => true);
            }
        }
        /// <summary>
        /// Works on CurrentDeviceModel, not on the command parameter, and reads LogPath once at the
        /// start, so a later folder change does not affect this download. It asks the device for
        /// the running-log zip URL, polls until the zip is ready, then downloads it into that
        /// folder.
        /// </summary>
        private void OnDeviceLogDownLoadCommand(DeviceModel device)
        {
            LogService.Instance.SetDeviceModel(this.CurrentDeviceModel);
            string path = this.LogPath;
            NLogHelper.LogDebug("开始下载软件日志：" + path);
            IsDownLoadingSoftLog = true;

            DownLoadingSoftPercent = 0;
            var logPath = string.Empty;

            // Everything after the URL request happens inside this callback, so the polling and
            // transfer only start once the device has answered.
            LogService.Instance.GetRunningLogFtpPath((r) =>
            {
                if (r.IsSuccess)
                {
                    logPath = r.Data.ZipUrl;
                    NLogHelper.LogDebug("获取软件日志路径成功：" + logPath);
                }
                // logPath stays empty when the request failed, so this one check covers both a
                // failed reply and a reply without a URL; both end with a warning and a cleared
                // busy flag.
                if (string.IsNullOrWhiteSpace(logPath))
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RightItemLogLoadFail"), ResultType.Warning);
                    NLogHelper.LogDebug("获取软件日志路径为空返回");
                    IsDownLoadingSoftLog = false;
                    return;
                }
                bool Complated = false;
                bool Failed = false;
                // Captured so the polling loop keeps checking the device the download started on,
                // even if the user selects another device meanwhile.
                var logDevice = this.CurrentDeviceModel;
                TaskAsyncHelper.RunAsync(() =>
                {
                    // Polls the device every 2 seconds until it reports the zip ready. Complated
                    // is written from inside the check callback, so the loop ends once a
                    // successful reply carries Result = true, a reply fails, or the device is no
                    // longer online.
                    while (!Complated && !Failed && logDevice is { Status: DeviceStatus.OnlineLogged })
                    {
                        LogService.Instance.CheckRunningLogZip((r) =>
                        {
                            if (r.IsSuccess && r.Data != null)
                            {
                                NLogHelper.LogDebug("软件日志压缩状态：" + r.Data.Result.ToString());
                                Complated = r.Data.Result;
                                // Advances the bar during compression: each successful reply adds
                                // a small random step from GenerateSecureRandomNumber(1, 3), but
                                // only while the sum stays under 40. At 38 a step of 2 is dropped,
                                // so the bar never reaches 40 before the zip is reported ready.
                                var ran = NumberHelper.GenerateSecureRandomNumber(1, 3);
                                if (this.DownLoadingSoftPercent + ran < 40)
                                {
                                    this.DownLoadingSoftPercent += ran;
                                }
                            }
                            else
                            {
                                NLogHelper.LogDebug("软件日志压缩状态：失败" + r.Message);
                                Failed = true;
                            }
                        });
                        System.Threading.Thread.Sleep(2000);
                    }
                    // Reached with Complated still false when a check reply failed or the captured
                    // device left the OnlineLogged state; no transfer is attempted then.
                    if (!Complated)
                    {
                        NLogHelper.LogDebug("软件日志压缩未完成，停止下载");
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RightItemLogLoadFail"), ResultType.Warning);
                        IsDownLoadingSoftLog = false;
                        return;
                    }

                    // The compression phase is over here: the bar jumps to 40 and tempValue is the
                    // base that each transfer percentage is added to.
                    this.DownLoadingSoftPercent = 40;
                    int tempValue = 40;
                    // The local name is the last segment of the zip URL, so a URL ending in
                    // /logs/run.zip is saved as run.zip in the captured folder. SoftLogFullPath is
                    // also what OpenFolderCommand2 selects in Explorer.
                    this.SoftLogFullPath = Path.Combine(path, Path.GetFileName(logPath));
                    LogService.Instance.DownloadLog(this.SoftLogFullPath, logPath, (result) =>
                    {
                        if (result.IsSuccess)
                        {
                            NLogHelper.LogDebug("软件日志下载成功：" + result.Message);
                            DownLoadingSoftPercent = 100;
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RightItemLogLoadSuccess"), ResultType.Success);
                        }
                        else
                        {
                            NLogHelper.LogDebug("软件日志下载失败：" + result.Message);
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RightItemLogLoadFail"), ResultType.Warning);
                        }
                        IsDownLoadingSoftLog = false;
                    }, (long percent, long total) =>
                    {
                        // Maps transferred bytes onto the remaining 60 points: half the file gives
                        // (int)(0.5 × 0.60 × 100) = 30, shown as 70. The sum is written only while
                        // below 100, so 100 appears only from the success callback.
                        var progress = (int)(((double)percent / total) * 0.60 * 100);
                        NLogHelper.LogDebug("软件日志下载进度 ：" + progress);
                        if (tempValue + progress < 100)
                        {
                            this.DownLoadingSoftPercent = tempValue + progress;
                        }

                    });
                });
            });
        }

        /// <summary>
        /// 压缩文件夹及其内容，并附带指定文件到最后（如果冲突，则复制一份文件重新压缩）
        /// </summary>
        /// <param name="logFolder">要压缩的日志文件夹路径</param>
        /// <param name="fileB">要压缩的文件路径</param>
        /// <returns>是否成功</returns>
        public static bool CompressFilesAndCombine(string logFolder, string fileB)
        {
            try
            {
                // 1. 创建临时压缩文件路径
                string tempZipPath = Path.GetRandomFileName();
                // Path.GetRandomFileName returns a bare file name, so both temporary zips of this
                // method are created in the process's current directory rather than the temp
                // folder.
                if (File.Exists(tempZipPath))
                {
                    File.Delete(tempZipPath);
                }

                NLogHelper.LogDebug("开始压缩文件到：" + tempZipPath);
                List<String> copyfiles = new List<string>();
                // 2. 创建 zip 压缩包（包含 logFolder 内所有的文件和一个附加的 文件）
                using (var tempArchive = ZipFile.Open(tempZipPath, ZipArchiveMode.Create))
                {
                    // 确保日志文件夹存在
                    if (Directory.Exists(logFolder))
                    {
                        // 添加 logFolder 中的所有文件
                        string[] files = Directory.GetFiles(logFolder, "*", SearchOption.AllDirectories);
                        foreach (var file in files)
                        {
                            // 计算相对路径
                            string basePath = Directory.GetParent(logFolder)?.FullName ?? logFolder;
                            try
                            {
                                // Entries are made relative to the folder's parent, so they keep
                                // the folder name: for logFolder C:\x\Logs, the file
                                // C:\x\Logs\a\b.txt becomes Logs\a\b.txt. A file that throws while
                                // being added is retried through CopyFileAndZip.
                                string relativePath = Path.GetRelativePath(basePath, file);
                                tempArchive.CreateEntryFromFile(file, relativePath);
                            }
                            catch (Exception ex)
                            {
                                // 记录具体失败原因
                                NLogHelper.LogError($"{file}压缩过程中出现错误: ", ex);
                                // Copy
                                var copyfileout = CopyFileAndZip(file, basePath, tempArchive);
                                if (!string.IsNullOrEmpty(copyfileout)) //Temp file
                                {
                                    copyfiles.Add(copyfileout);
                                }
                            }
                        }
                    }
                    else
                    {
                        NLogHelper.LogInfo("日志文件路径不存在 " + logFolder);
                    }
                }
                //Delete Temp copy files
                if (copyfiles.Count > 0)
                {
                    // The copies are deleted only after the first archive has been closed by its
                    // using block.
                    foreach (var f in copyfiles)
                    {
                        FileHelper.TryDeleteFile(f);
                    }
                }

                // 3. 将压缩包解压到内存或临时文件夹，再重打包新文件
                string finalZipPath = Path.GetRandomFileName();
                if (File.Exists(finalZipPath))
                {
                    File.Delete(finalZipPath);
                }
                NLogHelper.LogDebug("开始压缩文件到：" + finalZipPath);
                // The second pass re-reads every entry of the first zip into a fresh archive, so
                // the existing fileB can be appended at the end under its bare name.
                using (var tempArchive = ZipFile.Open(finalZipPath, ZipArchiveMode.Create))
                {
                    
                    // 将原有压缩包内容复制到最终压缩包
                    using (var tempZipStream = File.OpenRead(tempZipPath))
                    using (var archive = new ZipArchive(tempZipStream, ZipArchiveMode.Read))
                    {
                        foreach (var entry in archive.Entries)
                        {
                            using (var entryStream = entry.Open())
                            using (var destinationStream = tempArchive.CreateEntry(entry.FullName).Open())
                            {
                                entryStream.CopyTo(destinationStream);
                            }
                        }
                    }

                    // 添加 fileB（要附加的文件）
                    if (File.Exists(fileB))
                    {
                        // Skipped when fileB does not exist yet, in which case the result holds
                        // only the folder contents.
                        string outFileName = Path.GetFileName(fileB);
                        tempArchive.CreateEntryFromFile(fileB, outFileName);
                    }
                }

                if (File.Exists(fileB))
                {
                    File.Delete(fileB);                   
                }

                // File.Move in this two-argument form refuses an existing destination, which is
                // why fileB was deleted just before; afterwards fileB is the combined zip. Any
                // exception in the whole method is logged and returned as false.
                File.Move(finalZipPath, fileB);
                File.Delete(tempZipPath); // 删除中间的临时压缩包
                return true;
            }
            catch (Exception ex)
            {                
                NLogHelper.LogDebug("压缩过程中出现错误: " + ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Makes a sibling copy of a file that could not be zipped directly and adds the copy under
        /// its own relative path. C:\logs\app.txt becomes C:\logs\app_copy.txt, and C:\logs\trace,
        /// with no extension, becomes C:\logs\trace_copy.log. Returns the copy's path so the caller
        /// can delete it, or null when copying or adding fails.
        /// </summary>
        private static String CopyFileAndZip(string file, string basePath, ZipArchive tempArchive)
        {
            try
            {
                var ext = Path.GetExtension(file);
                if(string.IsNullOrEmpty(ext))
                {
                    ext = ".log";
                }
                var fname = Path.GetFileNameWithoutExtension(file);
                var fdir = Path.GetDirectoryName(file);
                var tempFile = "";
                if (string.IsNullOrEmpty(fdir))
                {
                    tempFile = file+"_copy.log";
                }
                else
                {
                    tempFile = Path.Combine(fdir, fname + "_copy"+ext);
                }
                FileHelper.TryDeleteFile(tempFile);
                // Any copy left from an earlier run is removed first. The copy is written inside
                // the scanned folder, but the caller took its file list before the loop, so the
                // copy is not visited a second time.
                if (FileHelper.Copy(file, tempFile, true))
                {
                    // 计算相对路径
                    string relativePath = Path.GetRelativePath(basePath, tempFile);
                    tempArchive.CreateEntryFromFile(tempFile, relativePath);
                    return tempFile;
                }
            }
            catch (Exception ex)
            {
                NLogHelper.LogError(file+ "压缩过程中出现错误: Copy文件压缩失败", ex);
            }
            return null;
        }
        #endregion

        #region 系统日志    
        private bool _isdownLoadingSysLog;//下载系统状态
        private int _downLoadingSysPercent = 0;
        public bool IsDownLoadingSysLog
        {
            get { return _isdownLoadingSysLog; }
            set { SetProperty(ref _isdownLoadingSysLog, value); }
        }
        public int DownLoadingSysPercent
        {
            get { return _downLoadingSysPercent; }
            set { SetProperty(ref _downLoadingSysPercent, value); }
        }

        /// <summary>
        /// 硬件日志下载路径
        /// </summary>
        public string LogPath
        {
            get
            {
                return _logPath;
            }
            set
            {
                // Only a real change is written back to the config, so assigning the same path
                // again saves nothing.
                if (SetProperty(ref _logPath, value))
                {
                    CommonConfigSp.GetInstance().UpdateLogPath(value);
                }
            }
        }
        public string SysLogFullPath
        {
            get
            {
                return _syslogFullPath;
            }
            set
            {
                SetProperty(ref _syslogFullPath, value);
            }
        }

        // 下载系统日志
        public DelegateCommand<DeviceModel> DeviceSysLogDownLoadCommand
        {
            get
            {
                return new DelegateCommand<DeviceModel>(OnDeviceSysLogDownLoadCommand, (args) => true);
            }
        }
        /// <summary>
        /// Same flow as the running-log download, but with the system-log endpoints, random steps
        /// from GenerateSecureRandomNumber(1, 6), SysLogFullPath for the result and
        /// IsDownLoadingSysLog as the busy flag.
        /// </summary>
        private void OnDeviceSysLogDownLoadCommand(DeviceModel device)
        {
            LogService.Instance.SetDeviceModel(this.CurrentDeviceModel);
            string path = this.LogPath;
            NLogHelper.LogDebug("开始下载系统日志：" + path);
            IsDownLoadingSysLog = true;

            DownLoadingSysPercent = 0;
            var logPath = string.Empty;

            LogService.Instance.GetSysLogFtpPath((r) =>
            {
                if (r.IsSuccess)
                {
                    logPath = r.Data.ZipUrl;
                    NLogHelper.LogDebug("获取系统日志路径成功：" + logPath);
                }
                if (string.IsNullOrWhiteSpace(logPath))
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RightItemLogLoadFail"), ResultType.Warning);
                    NLogHelper.LogDebug("获取系统日志路径为空返回");
                    IsDownLoadingSysLog = false;
                    return;
                }
                bool Complated = false;
                bool Failed = false;
                var logDevice = this.CurrentDeviceModel;
                TaskAsyncHelper.RunAsync(() =>
                {
                    // Polls every 2 seconds until the device reports the system-log zip ready, a
                    // check reply fails, or the captured device is no longer OnlineLogged.
                    while (!Complated && !Failed && logDevice is { Status: DeviceStatus.OnlineLogged })
                    {
                        LogService.Instance.CheckSysLogZip((r) =>
                        {
                            if (r.IsSuccess && r.Data != null)
                            {
                                NLogHelper.LogDebug("系统日志压缩状态：" + r.Data.Result.ToString());
                                Complated = r.Data.Result;
                                var ran = NumberHelper.GenerateSecureRandomNumber(1, 6);
                                if (this.DownLoadingSysPercent + ran < 40)
                                {
                                    this.DownLoadingSysPercent += ran;
                                }
                            }
                            else
                            {
                                NLogHelper.LogDebug("系统日志压缩状态：失败" + r.Message);
                                Failed = true;
                            }
                        });
                        System.Threading.Thread.Sleep(2000);
                    }
                    if (!Complated)
                    {
                        NLogHelper.LogDebug("系统日志压缩未完成，停止下载");
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RightItemLogLoadFail"), ResultType.Warning);
                        IsDownLoadingSysLog = false;
                        return;
                    }

                    this.DownLoadingSysPercent = 40;
                    int tempValue = 40;
                    this.SysLogFullPath = Path.Combine(path, Path.GetFileName(logPath));
                    LogService.Instance.DownloadLog(this.SysLogFullPath, logPath, (result) =>
                    {
                        if (result.IsSuccess)
                        {
                            DownLoadingSysPercent = 100;
                            NLogHelper.LogDebug("系统日志下载成功：" + result.Message);
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RightItemLogLoadSuccess"), ResultType.Success);
                        }
                        else
                        {
                            NLogHelper.LogDebug("系统日志下载失败：" + result.Message);
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RightItemLogLoadFail"), ResultType.Warning);
                        }
                        IsDownLoadingSysLog = false;
                    }, (long percent, long total) =>
                    {
                        var progress = (int)(((double)percent / total) * 0.60 * 100);
                        NLogHelper.LogDebug("系统日志下载进度 ：" + progress);
                        if (tempValue + progress < 100)
                        {
                            this.DownLoadingSysPercent = tempValue + progress;
                        }
                        else
                        {
                            // Unlike the running-log handler, a computed value of 100 or more is
                            // written as 100 at once; the final callback at full size gives 40 +
                            // 60.
                            this.DownLoadingSysPercent = 100;
                        }
                    });
                });
            });
        }
        #endregion

        #region 上位机日志       
        private bool _isdownLoadingViplexExpressLog;// 下载上位机日志状态
        private int _downLoadingViplexExpressPercent = 0;
        public bool IsDownLoadingViplexExpressLog
        {
            get { return _isdownLoadingViplexExpressLog; }
            set { SetProperty(ref _isdownLoadingViplexExpressLog, value); }
        }
        public int DownLoadingViplexExpressPercent
        {
            get { return _downLoadingViplexExpressPercent; }
            set { SetProperty(ref _downLoadingViplexExpressPercent, value); }
        }
        public string ViplexExpressLogFullPath
        {
            get
            {
                return _ViplexExpresslogFullPath;
            }
            set
            {
                SetProperty(ref _ViplexExpresslogFullPath, value);
            }
        }

        // 下载上位机日志
        public DelegateCommand<DeviceModel> ViplexExpressLogDownLoadCommand
        {
            get
            {
                return new DelegateCommand<DeviceModel>(OnViplexExpressLogDownLoadCommand, (args) => true);
            }
        }
        /// <summary>
        /// Builds a zip of the application's own log folder inside LogPath without contacting any
        /// device. It runs on the calling thread, and the short awaits between files give the
        /// dispatcher a chance to show each new percentage.
        /// </summary>
        private async void OnViplexExpressLogDownLoadCommand(DeviceModel device)
        {
            NLogHelper.LogDebug("下载上位机日志：" + this.LogPath);
            IsDownLoadingViplexExpressLog = true;
            DownLoadingViplexExpressPercent = 0;

            string logFolder = Config.CommonFolderHelper.LogFilesFolder;
            // The target name is DefaultAppDataFolderName, an underscore and the local time
            // formatted yyyyMMddHHmmss, ending in .zip, so two runs within the same second share
            // one name.
            ViplexExpressLogFullPath = Path.Combine(this.LogPath, CommonAppConfig.DefaultAppDataFolderName + "_"+DateTime.Now.ToString("yyyyMMddHHmmss")+".zip");
            try
            {
                // 1. 创建临时压缩文件路径
                string tempZipPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                // Unlike CompressFilesAndCombine, both temporary zips here are placed in the
                // system temp folder.
                NLogHelper.LogDebug("临时文件目录：" + tempZipPath);
                if (File.Exists(tempZipPath))
                {
                    File.Delete(tempZipPath);
                }

                NLogHelper.LogDebug("下载上位机日志,复制文件，临时文件路径：" + tempZipPath);
                List<String> tempFileList = new List<string>();
                // 2. 创建 zip 压缩包（包含 logFolder 内所有的文件和一个附加的 文件）
                // 确保日志文件夹存在
                if (Directory.Exists(logFolder))
                {
                    // 添加 logFolder 中的所有文件
                    string[] files = Directory.GetFiles(logFolder, "*", SearchOption.AllDirectories);
                    // With zero files the loop never runs, so the percentage division below never
                    // sees a zero count.
                    int totalFiles = files.Length;
                    int processedFiles = 0;
                    
                    using (var tempArchive = ZipFile.Open(tempZipPath, ZipArchiveMode.Create))
                    {
                        foreach (var file in files)
                        {
                            // 计算相对路径
                            string basePath = Directory.GetParent(logFolder)?.FullName ?? logFolder;
                            
                            try
                            {
                                string relativePath = Path.GetRelativePath(basePath, file);
                                tempArchive.CreateEntryFromFile(file, relativePath);
                                NLogHelper.LogDebug($"下载上位机日志,复制文件， {file}到临时压缩文件" + relativePath);
                                // 更新进度
                                await Task.Delay(5);
                                processedFiles++;
                                // The first pass fills 0–40: after 5 of 10 files the bar shows
                                // (int)(0.5 × 0.40 × 100) = 20. A file that went through the copy
                                // fallback, even one whose copy also failed, still counts as
                                // processed.
                                DownLoadingViplexExpressPercent = (int)(((double)processedFiles / totalFiles) * 0.40 * 100);
                                NLogHelper.LogDebug($"下载上位机日志,复制文件，压缩进度: {DownLoadingViplexExpressPercent}%");
                            }
                            catch (Exception)
                            {
                                NLogHelper.LogDebug($"下载上位机日志,复制文件异常重试，{file}压缩过程中出现错误: ");
                                // Copy
                                var copyfileout = CopyFileAndZip(file, basePath, tempArchive);
                                // Copies that succeeded are remembered so they can be deleted once
                                // the first archive is closed.
                                if (!string.IsNullOrEmpty(copyfileout)) //Temp file
                                {
                                    tempFileList.Add(copyfileout);
                                }
                                await Task.Delay(5);
                                processedFiles++;
                                DownLoadingViplexExpressPercent = (int)(((double)processedFiles / totalFiles) * 0.40 * 100);
                                NLogHelper.LogDebug($"下载上位机日志,复制文件异常重试，进度: {DownLoadingViplexExpressPercent}%");
                            }

                        }
                    }
                    NLogHelper.LogDebug($"下载上位机日志,复制文件，完成{tempZipPath}，文件大小: {new FileInfo(tempZipPath).Length / 1024 / 1024:F2}MB" );
                }
                else
                {
                    NLogHelper.LogInfo("日志文件路径不存在 " + logFolder);
                    // A missing log folder ends the command with a warning before any zip file is
                    // created.
                    IsDownLoadingViplexExpressLog = false;
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RightItemLogLoadFail"), ResultType.Warning);
                    return;
                }
                //Delete Temp copy files
                if (tempFileList.Count > 0)
                {
                    foreach (var f in tempFileList)
                    {
                        FileHelper.TryDeleteFile(f);
                    }
                }
                // 3. 将压缩包解压到内存或临时文件夹，再重打包新文件
                string tempFinalZipPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                if (File.Exists(tempFinalZipPath))
                {
                    File.Delete(tempFinalZipPath);
                }
                NLogHelper.LogDebug("下载上位机日志，压缩文件，到：" + tempFinalZipPath);
                // The first zip is copied entry by entry into a second archive so that a file
                // already at the target path can be added at the end.
                using (var tempArchive = ZipFile.Open(tempFinalZipPath, ZipArchiveMode.Create))
                {
                    // 将原有压缩包内容复制到最终压缩包
                    using (var tempZipStream = File.OpenRead(tempZipPath))
                    using (var archive = new ZipArchive(tempZipStream, ZipArchiveMode.Read))
                    {
                        int totalEntries = archive.Entries.Count;
                        int copiedEntries = 0;
                        // 计数器
                        foreach (var entry in archive.Entries)
                        {
                            using (var entryStream = entry.Open())
                            using (var destinationStream = tempArchive.CreateEntry(entry.FullName).Open())
                            {
                                entryStream.CopyTo(destinationStream);
                            }
                            await Task.Delay(5);
                            copiedEntries++;
                            // The second pass fills 40–100: after 2 of 4 entries the bar shows
                            // (int)(0.5 × 0.60 × 100) + 40 = 70.
                            DownLoadingViplexExpressPercent = (int)(((double)copiedEntries / totalEntries) * 0.60 * 100)+40;
                            NLogHelper.LogDebug($"下载上位机日志，压缩文件，进度: {DownLoadingViplexExpressPercent}%");
                        }
                    }

                    // If a file with the target name already exists it is stored inside the new
                    // zip under its own name and then replaced by the new zip.
                    if (File.Exists(ViplexExpressLogFullPath))  // 添加 fileB（要附加的文件）
                    {
                        string outFileName = Path.GetFileName(ViplexExpressLogFullPath);
                        tempArchive.CreateEntryFromFile(ViplexExpressLogFullPath, outFileName);
                        NLogHelper.LogDebug("下载上位机日志，压缩文件，文件 " + outFileName + " 到最终压缩文件");
                    }
                }

                if (File.Exists(ViplexExpressLogFullPath))
                {
                    File.Delete(ViplexExpressLogFullPath);
                    NLogHelper.LogDebug("下载上位机日志，已删除原始文件 " + ViplexExpressLogFullPath);
                }

                // The old target file is deleted before the move because the two-argument
                // File.Move refuses an existing destination; the intermediate zip is removed
                // afterwards.
                File.Move(tempFinalZipPath, ViplexExpressLogFullPath);
                NLogHelper.LogDebug("下载上位机日志，已将临时最终压缩文件重命名为 " + ViplexExpressLogFullPath);

                File.Delete(tempZipPath); // 删除中间的临时压缩包
                NLogHelper.LogDebug("下载上位机日志，已删除临时压缩文件 " + tempZipPath);

                // 100 percent and the success toast are set only after the final file is in place;
                // any exception skips them, clears the busy flag and shows the failure warning.
                DownLoadingViplexExpressPercent = 100;
                IsDownLoadingViplexExpressLog = false;
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RightItemLogLoadSuccess"), ResultType.Success);

            }
            catch (Exception ex)
            {
                NLogHelper.LogDebug("下载上位机日志，压缩过程中出现错误: " + ex.Message);
                IsDownLoadingViplexExpressLog = false;
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RightItemLogLoadFail"), ResultType.Warning);
                return;
            }
        }        
        #endregion

        #region 命令
        /// <summary>
        /// 关闭窗口命令
        /// </summary>
        public bool CheckClosing()
        {
            // 假设是否允许关闭需要用户确认或其他业务逻辑判断
            bool isClosing = true;
           
            // Only the three direct downloads count; queued task-center downloads never block
            // closing. While one runs, the dialog decides: confirm keeps true, cancel sets false,
            // and if neither callback runs the answer stays true.
            if (this.IsDownLoadingSoftLog||this.IsDownLoadingSysLog|| this.IsDownLoadingViplexExpressLog)
            {
                this.ShowDialogWindow(DialogType.Notice, ResourceDictionaryManager.GetResource("Debugging_ensureclose"), "", () =>
                {
                    isClosing = true;
                }, () =>
                {
                    isClosing = false;
                });
            }
            return isClosing;
        }
        
        private void ShowDialogWindow(DialogType dialogType, string content = "", string contentTip = "", Action confirmCallback = null, Action cancelCallback = null)
        {
            // If the dialog's DataContext is not a DialogBoxViewModel, nothing is shown and
            // neither callback runs. An empty content falls back to the common warning text.
            var dialogWindow = new DialogWindow(true);
            if (dialogWindow.DataContext is DialogBoxViewModel viewModel)
            {
                viewModel.SetDialogType(dialogType);
                if (string.IsNullOrEmpty(content))
                {
                    content = ResourceDictionaryManager.GetResource("ScreenCtl_CommonWarning");
                }
                viewModel.Content = content;
                viewModel.ContentTip = contentTip;
                viewModel.TipsVisibility = Visibility.Visible;
                viewModel.CancelCallback = cancelCallback;
                viewModel.ConfirmCallback = confirmCallback;
                dialogWindow.ShowDialog();
            }
        }

        /// <summary>
        /// 打开下载文件夹并定位到文件
        /// </summary>
        private void OpenDownloadFolder(string foldPath)
        {
            // Needs an existing file, not a folder: explorer.exe is started with /select so the
            // folder opens with that file highlighted. An empty or missing path and a start
            // failure are only logged.
            try
            {
                // 检查文件夹路径是否有效
                if (!string.IsNullOrEmpty(foldPath) && File.Exists(foldPath))
                {
                    // 打开资源管理器并选中指定文件
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = @"C:\Windows\explorer.exe",
                        Arguments = $"/select,\"{foldPath}\"",
                        UseShellExecute = true
                    });
                }
                else
                {
                    NLogHelper.LogDebug("文件路径无效或文件不存在！");
                }
            }
            catch (Exception ex)
            {
                NLogHelper.LogDebug("无法打开文件夹：" + ex.Message);
            }
        }

        /// <summary>
        /// 打开系统日志下载文件夹
        /// </summary>
        public ICommand OpenFolderCommand
        {
            get { return new DelegateCommand<object>(OnOpenFolder, (arg) => true); }
        }
        public void OnOpenFolder(object obj)
        {
            // OpenFolderCommand shows the system-log file, OpenFolderCommand2 the running-log file
            // and OpenFolderCommand3 the application-log zip, each from its last direct download.
            this.OpenDownloadFolder(SysLogFullPath);
        }

        public ICommand OpenFolderCommand2
        {
            get { return new DelegateCommand<object>(OnOpenFolder2, (arg) => true); }
        }
        public void OnOpenFolder2(object obj)
        {
            this.OpenDownloadFolder(SoftLogFullPath);
        }
        public ICommand OpenFolderCommand3
        {
            get { return new DelegateCommand<object>(OnOpenFolder3, (arg) => true); }
        }
        public void OnOpenFolder3(object obj)
        {
            this.OpenDownloadFolder(ViplexExpressLogFullPath);
        }

        public DelegateCommand<DeviceModel> DebugADBCommand
        {
            get
            {
                return new DelegateCommand<DeviceModel>(OnDebugADBCommand, (args) => true);
            }
        }
        private void OnDebugADBCommand(DeviceModel device)
        {
            // Sends whatever IsDebugADBChecked holds at the moment the command runs, then reports
            // the outcome through a toast.
            SetADBState(this.IsDebugADBChecked);
        }
        private Task<bool> GetADBState()
        {
            var tcs = new TaskCompletionSource<bool>();
            ToolsService.Instance.GetADBStateInfo(result =>
            {
                // Starts from unchecked, so a failed read or an unknown value leaves ADB shown as
                // off; only the two known constants decide the box.
                this.IsDebugADBChecked = false;
                if (result != null && result.IsSuccess && result.Data != null)
                {
                    NLogHelper.LogDebug("回读ADB成功！");
                    if (result.Data.Value == ADBModel.USB_UNAVAILABLE)
                    {
                        this.IsDebugADBChecked = false;
                    }
                    else if (result.Data.Value == ADBModel.USB_AVAILABLE)
                    {
                        this.IsDebugADBChecked = true;
                    }
                    else
                    {
                        NLogHelper.LogError($"ADB数据异常！Value={result.Data.Value}");
                    }
                }
                else
                {
                    NLogHelper.LogError("回读ADB失败！");
                }
            });
            return tcs.Task;
        }
        private Task<bool> SetADBState(bool isDebugADBChecked)
        {
            var tcs = new TaskCompletionSource<bool>();
            var model = new ADBModel();
            // Checked maps to ADBModel.USB_AVAILABLE and unchecked to USB_UNAVAILABLE; the
            // returned task ends with the success of the device call.
            model.Value = isDebugADBChecked ? ADBModel.USB_AVAILABLE : ADBModel.USB_UNAVAILABLE;
            ToolsService.Instance.SetADBStateInfo(model, result =>
            {
                if (result == null || !result.IsSuccess)
                {
                    NLogHelper.LogError("设置ADB开关状态失败！");
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetFailedTip"), ResultType.Error);
                    tcs.SetResult(false);
                    return;
                }
                NLogHelper.LogDebug("设置ADB开关状态成功");
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetSuccessTip"), ResultType.Success);
                tcs.SetResult(true);
            });
            return tcs.Task;
        }

        public DelegateCommand<DeviceModel> Debug485Command
        {
            get
            {
                return new DelegateCommand<DeviceModel>(OnDebug485Command, (args) => true);
            }
        }
        private void OnDebug485Command(DeviceModel device)
        {
            Set485State(this.IsDebug485Checked);
        }
        private Task<bool> Get485State()
        {
            var tcs = new TaskCompletionSource<bool>();
            ToolsService.Instance.GetSerial485StateInfo(result =>
            {
                // Unlike ADB, the 485 box starts checked, so a failed read or an unknown value
                // leaves 485 shown as on.
                this.IsDebug485Checked = true;
                if (result != null && result.IsSuccess && result.Data != null)
                {
                    NLogHelper.LogDebug("回读485串口成功！");
                    if (result.Data.Value == Serial485Model.SERIAL_485_ENABLE)
                    {
                        this.IsDebug485Checked = true;
                    }
                    else if (result.Data.Value == Serial485Model.SERIAL_485_DISABLE)
                    {
                        this.IsDebug485Checked = false;
                    }
                    else
                    {
                        NLogHelper.LogError($"485串口数据异常！Value={result.Data.Value}");
                    }
                }
                else
                {
                    NLogHelper.LogError("回读485串口失败！");
                }
            });
            return tcs.Task;
        }
        private Task<bool> Set485State(bool isDebug485Checked)
        {
            var tcs = new TaskCompletionSource<bool>();
            var model = new Serial485Model();
            // Follows the same pattern as SetADBState, with SERIAL_485_ENABLE for checked and
            // SERIAL_485_DISABLE for unchecked.
            model.Value = isDebug485Checked ? Serial485Model.SERIAL_485_ENABLE : Serial485Model.SERIAL_485_DISABLE;
            ToolsService.Instance.SetSerial485StateInfo(model, result =>
            {
                if (result == null || !result.IsSuccess)
                {
                    NLogHelper.LogError("设置485串口状态失败！");
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetFailedTip"), ResultType.Error);
                    tcs.SetResult(false);
                    return;
                }
                NLogHelper.LogDebug("设置485串口状态成功");
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetSuccessTip"), ResultType.Success);
                tcs.SetResult(true);
            });
            return tcs.Task;
        }

        private bool _playServiceEnable;
        public bool PlayServiceEnable
        {
            get { return _playServiceEnable; }
            set { SetProperty(ref _playServiceEnable, value); }
        }
        public DelegateCommand<DeviceModel> DebugPlayServiceCommand
        {
            get
            {
                return new DelegateCommand<DeviceModel>(OnDebugPlayServiceCommand, (args) => true);
            }
        }
        private void OnDebugPlayServiceCommand(DeviceModel device)
        {
            // The checkbox state picks the call: checked starts the play service, unchecked stops
            // it.
            if (this.IsDebugPlayServiceChecked)
            {
                StartPlayService();
            }
            else
            {
                StopPlayService();
            }
        }
        private Task<bool> GetPlayServiceState()
        {
            var tcs = new TaskCompletionSource<bool>();
            ToolsService.Instance.GetPlayServiceStateInfo(result =>
            {
                // Defaults to checked. After a successful read it follows the state of the service
                // named PLAYSERVICE_NAME, true only for SERVICE_STATE_START; if that service is
                // absent from the reply, the box stays checked.
                this.IsDebugPlayServiceChecked = true;
                if (result != null && result.IsSuccess && result.Data != null)
                {
                    NLogHelper.LogDebug("回读PlayService状态成功！");
                    if (result.Data is PlayServiceListModel services)
                    {
                        // FirstOrDefault takes the first entry with that name; other services in
                        // the reply are ignored.
                        var playServiceInfo = services.ServiceInfos.FirstOrDefault(s => s.ServiceName == PlayServiceSetModel.PLAYSERVICE_NAME);
                        if (playServiceInfo != null)
                        {
                            NLogHelper.LogDebug($"{nameof(playServiceInfo)}.State = {playServiceInfo.State}");
                            IsDebugPlayServiceChecked = (playServiceInfo.State == ServiceModel.SERVICE_STATE_START);
                        }
                    }
                    else
                    {
                        NLogHelper.LogError("PlayService数据异常！Data is Not PlayServiceListModel");
                    }
                }
                else
                {
                    NLogHelper.LogError("回读PlayService状态失败！");
                }
            });
            return tcs.Task;
        }
        /// <summary>
        /// StartPlayService and StopPlayService send the same model naming PLAYSERVICE_NAME and
        /// differ only in the ToolsService call; both report through a toast and the task result.
        /// </summary>
        private Task<bool> StartPlayService()
        {
            var tcs = new TaskCompletionSource<bool>();
            var model = new PlayServiceSetModel();
            model.ServiceName = PlayServiceSetModel.PLAYSERVICE_NAME;
            ToolsService.Instance.StartPlayServiceStateInfo(model, result =>
            {
                if (result == null || !result.IsSuccess)
                {
                    NLogHelper.LogError("开启PlayService失败！");
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetFailedTip"), ResultType.Error);
                    tcs.SetResult(false);
                    return;
                }
                NLogHelper.LogDebug("开启PlayService成功");
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetSuccessTip"), ResultType.Success);
                tcs.SetResult(true);
            });
            return tcs.Task;
        }
        private Task<bool> StopPlayService()
        {
            var tcs = new TaskCompletionSource<bool>();
            var model = new PlayServiceSetModel();
            model.ServiceName = PlayServiceSetModel.PLAYSERVICE_NAME;
            ToolsService.Instance.StopPlayServiceStateInfo(model, result =>
            {
                if (result == null || !result.IsSuccess)
                {
                    NLogHelper.LogError("停止PlayService失败！");
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetFailedTip"), ResultType.Error);
                    tcs.SetResult(false);
                    return;
                }
                NLogHelper.LogDebug("停止PlayService成功");
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetSuccessTip"), ResultType.Success);
                tcs.SetResult(true);
            });
            return tcs.Task;
        }

        private string partialRefresh;
        public string PartialRefresh
        {
            get { return partialRefresh; }
            set { SetProperty(ref partialRefresh, value); }
        }
        public void UpdataPorgramList()
        {
            // Reads the file names of a partial update from a logged-in device and shows them
            // sorted and joined with 、. An empty name list returns without touching
            // PartialRefresh, so earlier text stays; a failed or unsuccessful reply shows a
            // read-error toast.
            if (CurrentDeviceModel is not { Status: DeviceStatus.OnlineLogged })
            {
                return;
            }
            PartialUpdateService.Instance.GetPartialUpdate((result) =>
            {
                if (result != null && result.IsSuccess)
                {
                    var data = result.Data;
                    if (data != null && data.IsSuccess)
                    {
                        if (data.FileNames.Length == 0)
                        {
                            return;
                        }
                        // Order() sorts with the default string comparer, so the names b.bin and
                        // a.bin are shown as a.bin、b.bin.
                        var newName = data.FileNames.Order();
                        PartialRefresh = string.Join("、", newName);
                        NLogHelper.LogDebug("获取到更新文件列表：" + PartialRefresh);
                        return;
                    }
                }
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_ReadErrorState"), ResultType.Error);
                NLogHelper.LogDebug("回读失败：读取局部更新失败");
                return;
            });
        }

        // 回到主页面
        public ICommand RevertMainCommand
        {
            get
            {
                return new DelegateCommand<object>(OnRevertMain, (arg) => true);
            }
        }
        private void OnRevertMain(object obj)
        {
            RouterManager.Instance.MainBasePageRouter.NavigateTo(MainBasePageRouterName.MainFunctionPage);
        }

        #endregion

        #region 局部更新-系统日志
        public DelegateCommand<DeviceModel> DeviceSysLogDownLoad2Command
        {
            get
            {
                return new DelegateCommand<DeviceModel>(OnDeviceSysLogDownLoad2Command, (args) => true);
            }
        }
        private void OnDeviceSysLogDownLoad2Command(DeviceModel device)
        {
            // Queues the system-log download instead of running it here: a Pending CustomTask with
            // a new GUID for the current device, whose content is a serialized DownloadModel
            // pointing at LogPath with an empty FileName. DownloadTaskManager carries it out, and
            // DownLoadTaskCenterShowMessage is published with the download tab index.
            var task = new CustomTask()
            {
                TaskId = Guid.NewGuid().ToString(),
                TaskType = TaskType.DownLoad,
                TaskTime = DateTime.Now,
                DeviceSn = this.CurrentDeviceModel.Sn,
                DeviceName = this.CurrentDeviceModel.AliasName,
                TaskName = ResourceDictionaryManager.GetResource("TaskCenter_Type_SystemLog")
            };
            task.TaskContent = iJsonConvert.SerializeObject(new DownloadModel
            {
                DownloadType = DownloadType.SystemLog,
                FileFolder = this.LogPath,
                FileName = ""
            });
            task.TaskStatus = CustomTaskStatus.Pending;
            DownloadTaskManager.GetInstance().AddTask(task);
            MessageCenter.Instance.Publish(this, new MessageEventArgs("DownLoadTaskCenterShowMessage", TableItemIndex.DownLoadTask));
        }
        #endregion

        #region 局部更新-运行日志
        public DelegateCommand<DeviceModel> DeviceRunningLogDownLoadCommand
        {
            get
            {
                return new DelegateCommand<DeviceModel>(OnDeviceRunningLogDownLoadCommand, (args) => true);
            }
        }
        private void OnDeviceRunningLogDownLoadCommand(DeviceModel device)
        {
            // Same as the system-log queueing, with DownloadType.RunningLog and the running-log
            // task name, which UpdateTaskRunningVisibility matches on.
            var task = new CustomTask()
            {
                TaskId = Guid.NewGuid().ToString(),
                TaskType = TaskType.DownLoad,
                TaskTime = DateTime.Now,
                DeviceSn = this.CurrentDeviceModel.Sn,
                DeviceName = this.CurrentDeviceModel.AliasName,
                TaskName = ResourceDictionaryManager.GetResource("TaskCenter_Type_RunningLog")
            };
            task.TaskContent = iJsonConvert.SerializeObject(new DownloadModel
            {
                DownloadType = DownloadType.RunningLog,
                FileFolder = this.LogPath,
                FileName = ""
            });
            task.TaskStatus = CustomTaskStatus.Pending;
            DownloadTaskManager.GetInstance().AddTask(task);
            MessageCenter.Instance.Publish(this, new MessageEventArgs("DownLoadTaskCenterShowMessage", TableItemIndex.DownLoadTask));
        }
        #endregion

        #region 局部更新-上位机日志
        public DelegateCommand<DeviceModel> ViplexLogDownLoadCommand
        {
            get
            {
                return new DelegateCommand<DeviceModel>(OnViplexLogDownLoadCommand, (args) => true);
            }
        }
        private void OnViplexLogDownLoadCommand(DeviceModel device)
        {
            var task = new CustomTask()
            {
                TaskId = Guid.NewGuid().ToString(),
                TaskType = TaskType.DownLoad,
                TaskTime = DateTime.Now,
                DeviceSn = this.CurrentDeviceModel.Sn,
                DeviceName = this.CurrentDeviceModel.AliasName,
                TaskName = ResourceDictionaryManager.GetResource("TaskCenter_Type_ViplexLog")
            };
            // Unlike the two device logs, this task carries a file name built from the task's own
            // time, DefaultAppDataFolderName_yyyyMMddHHmmss.zip, so the zip name and the task time
            // agree.
            var filename = CommonAppConfig.DefaultAppDataFolderName + "_" + task?.TaskTime.ToString("yyyyMMddHHmmss") + ".zip";
            task.TaskContent = iJsonConvert.SerializeObject(new DownloadModel
            {
                DownloadType = DownloadType.ViplexLog,
                FileFolder = this.LogPath,
                FileName = filename
            });
            task.TaskStatus = CustomTaskStatus.Pending;
            DownloadTaskManager.GetInstance().AddTask(task);
            MessageCenter.Instance.Publish(this, new MessageEventArgs("DownLoadTaskCenterShowMessage", TableItemIndex.DownLoadTask));
        }
        #endregion

        #region 任务-下载进度
        public override void OnLoaded()
        {
            // Removing the handler before adding it keeps a single subscription when the page is
            // loaded more than once; OnUnLoad removes it again.
            base.OnLoaded();
            // 订阅任务管理器事件（仅订阅，查询逻辑移到tab切换里）
            DownloadTaskManager.GetInstance().TaskStatusChanged -= OnTaskStatusChanged;
            DownloadTaskManager.GetInstance().TaskStatusChanged += OnTaskStatusChanged;
        }

        public override async void OnUnLoad()
        {
            base.OnUnLoad();
            // Detaching matters because the manager instance from GetInstance outlives the page,
            // and its event would otherwise keep calling this handler.
            DownloadTaskManager.GetInstance().TaskStatusChanged -= OnTaskStatusChanged;
        }

        // 任务状态变更事件
        private void OnTaskStatusChanged(object sender, TaskStatusChangedEventArgs e)
        {
            // The manager's event and the task-center message both lead to the same recalculation
            // of the three flags.
            UpdateTaskRunningVisibility();
        }

        // 任务中心消息推送事件
        private void OnTaskCenter_TaskStatusChanged(object sender, MessageEventArgs message)
        {
            UpdateTaskRunningVisibility();
        }


        // 更新任务运行标记
        private void UpdateTaskRunningVisibility()
        {
            // Each flag is true when the manager holds no DownLoad task for the current SN with
            // that log's task name and a status other than Completed or Failed, so a Pending task
            // already disables the button. Names are compared with the current resource strings,
            // the same ones used when queuing.
            var allTasks = DownloadTaskManager.GetInstance().GetAllTasks();
            IsDownLoadSysLog = !allTasks.Any(t =>
            t.TaskName == ResourceDictionaryManager.GetResource("TaskCenter_Type_SystemLog") &&
            t.DeviceSn == CurrentDeviceModel?.Sn &&
            t.TaskStatus != CustomTaskStatus.Completed &&
            t.TaskStatus != CustomTaskStatus.Failed &&
            t.TaskType == TaskType.DownLoad);
            // 运行日志任务
            IsDownLoadRunningLog = !allTasks.Any(t =>
                t.TaskName == ResourceDictionaryManager.GetResource("TaskCenter_Type_RunningLog") &&
                t.DeviceSn == CurrentDeviceModel?.Sn &&
                t.TaskStatus != CustomTaskStatus.Completed &&
                t.TaskStatus != CustomTaskStatus.Failed &&
                t.TaskType == TaskType.DownLoad);

            // 上位机日志任务（类似）
            IsDownLoadViplexLog = !allTasks.Any(t =>
                t.TaskName == ResourceDictionaryManager.GetResource("TaskCenter_Type_ViplexLog") &&
                t.DeviceSn == CurrentDeviceModel?.Sn &&
                t.TaskStatus != CustomTaskStatus.Completed &&
                t.TaskStatus != CustomTaskStatus.Failed &&
                t.TaskType == TaskType.DownLoad);
        }

        // 系统日志任务进行中标记
        public bool IsDownLoadSysLog
        {
            get { return _isDownLoadSysLog; }
            set
            {
                SetProperty(ref _isDownLoadSysLog, value);            }
        }
        // 运行日志任务进行中标记
        public bool IsDownLoadRunningLog
        {
            get { return _isDownLoadRunningLog; }
            set
            {
                SetProperty(ref _isDownLoadRunningLog, value);
            }
        }
        // 上位机日志任务进行中标记
        public bool IsDownLoadViplexLog
        {
            get { return _isDownLoadViplexLog; }
            set
            {
                SetProperty(ref _isDownLoadViplexLog, value);
            }
        }
        #endregion


        public ObservableCollection<InstalledAppInfo> ProgramList
        {
            get { return _programList; }
            set
            {
                // CollectionViewSource.GetDefaultView returns a view tied to one collection
                // instance, so a new collection needs a new view and filter before the change is
                // announced.
                _programList = value;
                // 重新初始化视图，确保绑定到新的集合
                InitializeProgramListView();
                RaisePropertyChanged("ProgramList");
            }
        }
        public ICollectionView ProgramListView
        {
            get
            {
                if (_programListView == null)
                {
                    InitializeProgramListView();
                }
                return _programListView;
            }
        }
        /// <summary>
        /// 初始化列表视图
        /// </summary>
        private void InitializeProgramListView()
        {
            // The default view is shared by every binding to this collection, so the filter
            // applies to all of them.
            _programListView = CollectionViewSource.GetDefaultView(_programList);
            _programListView.Filter = FilterProgram;
        }
        /// <summary>
        /// 搜索文本
        /// </summary>
        public string SearchText
        {
            get => _searchText;
            set
            {
                // Each real change restarts the 300 ms debounce; typing cam quickly triggers one
                // Refresh, which runs FilterProgram against the final text.
                if (SetProperty(ref _searchText, value))   // 核心：仅值变化时执行
                {
                    _searchDebouncer.Debounce(() =>
                    {
                        _programListView?.Refresh();
                    });
                }
            }
        }
        /// <summary>
        /// 过滤方法
        /// </summary>
        private bool FilterProgram(object obj)
        {
            // Case-insensitive substring match on Label, so cam keeps Camera. A blank or
            // whitespace search shows every app, and an app with a null Label is hidden whenever
            // there is search text.
            if (obj is not InstalledAppInfo program)
            {
                return false;
            }

            // 如果搜索框为空，显示所有项
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                return true;
            }

            // 关键词匹配（不区分大小写）
            return program.Label?.Contains(SearchText, StringComparison.OrdinalIgnoreCase) ?? false;
        }

        public InstalledAppInfo SelectedProgram
        {
            get => _selectedProgram;
            set
            {
                // SelectedProgram and ApkFile raise their change notification on every set, even
                // when the value is the same.
                _selectedProgram = value;
                RaisePropertyChanged(nameof(SelectedProgram));
            }
        }
            public string ApkFile
        {
            get { return _apkFile; }
            set
            {
                _apkFile = value;
                RaisePropertyChanged("ApkFile");
            }
        }
        /// <summary>
        /// 当前设备是否正在安装APK
        /// </summary>
        public bool IsApkInstaling
        {
            get
            {
                // Computed from the dictionary, so it has no backing field and must be announced
                // explicitly: SetDeviceApkInstallingStatus does so for the current device, and
                // UpdateInstallationOverlay does so after a device switch.
                if (CurrentDeviceModel == null || string.IsNullOrEmpty(CurrentDeviceModel.Sn))
                {
                    return false;
                }
                return _deviceApkInstallingStatus.TryGetValue(CurrentDeviceModel.Sn, out bool isInstalling) && isInstalling;
            }
        }
        /// <summary>
        /// 当前设备是否正在执行软件操作（运行/停止/卸载）
        /// </summary>
        public bool IsSoftwareOperating
        {
            get
            {
                if (CurrentDeviceModel == null || string.IsNullOrEmpty(CurrentDeviceModel.Sn))
                {
                    return false;
                }
                return _deviceSoftwareOperatingStatus.TryGetValue(CurrentDeviceModel.Sn, out bool isOperating) && isOperating;
            }
        }
        /// <summary>
        /// 设置指定设备的安装状态
        /// </summary>
        /// <param name="deviceSn">设备SN</param>
        /// <param name="isInstalling">是否正在安装</param>
        private void SetDeviceApkInstallingStatus(string deviceSn, bool isInstalling)
        {
            if (string.IsNullOrEmpty(deviceSn))
            {
                return;
            }
            // True stores the key and false removes it, so the dictionary never holds false
            // entries; an empty SN is ignored.
            if (isInstalling)
            {
                _deviceApkInstallingStatus[deviceSn] = true;
            }
            else
            {
                _deviceApkInstallingStatus.Remove(deviceSn);
            }
            // Changes for a device that is not current are recorded silently and surface when that
            // device is selected again and the overlay notification runs.
            if (CurrentDeviceModel != null && CurrentDeviceModel.Sn == deviceSn)
            {
                RaisePropertyChanged(nameof(IsApkInstaling));
            }
        }

        /// <summary>
        /// 设置指定设备的软件操作状态
        /// </summary>
        private void SetDeviceSoftwareOperatingStatus(string deviceSn, bool isOperating)
        {
            if (string.IsNullOrEmpty(deviceSn))
            {
                return;
            }
            if (isOperating)
            {
                _deviceSoftwareOperatingStatus[deviceSn] = true;
            }
            else
            {
                _deviceSoftwareOperatingStatus.Remove(deviceSn);
            }
            if (CurrentDeviceModel != null && CurrentDeviceModel.Sn == deviceSn)
            {
                RaisePropertyChanged(nameof(IsSoftwareOperating));
            }
        }
        /// <summary>
        /// 更新安装遮罩状态（用于切换设备时）
        /// </summary>
        private void UpdateInstallationOverlay()
        {
            // Needed after a device switch, when IsApkInstaling can give a different answer
            // without the dictionary having changed.
            RaisePropertyChanged(nameof(IsApkInstaling));
        }

        /// <summary>
        /// 更新软件操作遮罩状态（用于切换设备时）
        /// </summary>
        private void UpdateSoftwareOperationOverlay()
        {
            RaisePropertyChanged(nameof(IsSoftwareOperating));
        }
        public ICommand InstallApkCommand
        {
            get
            {
                return new DelegateCommand<object>(OnInstallApk, (arg) => true);
            }
        }
        /// <summary>
        /// 安装apk命令：自定义安装多个apk
        /// </summary>
        public void OnInstallApk(object obj)
        {
            // An empty path does nothing. A file not ending in .apk (case-insensitive) installs at
            // once with both auto-run and start-on-boot on; an .apk first opens the options
            // dialog, sized to the main window, and only a confirmed choice installs.
            if (string.IsNullOrWhiteSpace(ApkFile))
            {
                return;
            }
            // 如果不是apk文件，直接安装并设置默认值
            if (!ApkFile.ToLowerInvariant().EndsWith(".apk"))
            {
                InstallApkInternal(true, true); // 默认自启动，开机自启动
                return;
            }

            // 显示弹窗
            var optionsBox = new ApkInstallOptionsBox()
            {
                Owner = System.Windows.Application.Current.MainWindow,
                ResizeMode = ResizeMode.CanResize,
                Width = System.Windows.Application.Current.MainWindow.ActualWidth,
                Height = System.Windows.Application.Current.MainWindow.ActualHeight
            };

            // Without an ApkInstallOptionsBoxViewModel the dialog is not shown and nothing is
            // installed.
            var viewModel = optionsBox.DataContext as ApkInstallOptionsBoxViewModel;
            if (viewModel != null)
            {
                viewModel.CallBack = (isConfirmed, autoRunAfterInstall, autoStartOnBoot) =>
                {
                    if (isConfirmed)
                    {
                        InstallApkInternal(autoRunAfterInstall, autoStartOnBoot);
                    }
                };
                optionsBox.ShowDialog();
            }
        }
        /// <summary>
        /// 软件安装执行方法
        /// </summary>
        /// <param name="autoRunAfterInstall">安装后自启动</param>
        /// <param name="autoStartOnBoot">开机自启动</param>
        private void InstallApkInternal(bool autoRunAfterInstall, bool autoStartOnBoot)
        {
            // The SN is captured before the request so the callback can tell whether the user
            // switched devices. The installing flag for that SN is cleared whatever the result;
            // the toast and the list reload happen only if the same device is still selected.
            var deviceSn = CurrentDeviceModel?.Sn ?? string.Empty;
            if (string.IsNullOrEmpty(deviceSn))
            {
                return;
            }
            SetDeviceApkInstallingStatus(deviceSn, true);
            // 使用自定义安装多个apk
            _upgradeService.UpgradeApk(CurrentDeviceModel, ApkFile, autoRunAfterInstall, autoStartOnBoot, (r) =>
            {
                SetDeviceApkInstallingStatus(deviceSn, false);
                if (CurrentDeviceModel == null || CurrentDeviceModel.Sn != deviceSn)
                {
                    NLogHelper.LogDebug($"设备已切换，跳过安装结果提示和设备 {deviceSn} 的列表刷新");
                    return;
                }
                if (r)
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetSuccessTip"), ResultType.Success);
                    LoadInstalledSoftwareList();
                }
                else
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetFailedTip"), ResultType.Warning);
                }
            });
        }
        /// <summary>
        /// 仅刷新软件运行状态（不重新获取已安装列表）
        /// </summary>
        /// <param name="hideOverlayAfterComplete">是否在完成后隐藏遮罩（用于区分操作类型）</param>
        private void RefreshRunningStatus(bool hideOverlayAfterComplete = false)
        {
            // Refreshes only the Status of apps already in ProgramList by comparing package names
            // with the running list; nothing is added or removed. A failed running-list read marks
            // every app NotRunning.
            if (CurrentDeviceModel == null || CurrentDeviceModel.Status != DeviceStatus.OnlineLogged)
            {
                if (hideOverlayAfterComplete && CurrentDeviceModel != null)
                {
                    SetDeviceSoftwareOperatingStatus(CurrentDeviceModel.Sn, false);
                }
                return;
            }
            ToolsService.Instance.SetDeviceModel(CurrentDeviceModel);
            ToolsService.Instance.GetRunningSoftwareInfo((runningResult) =>
            {
                HashSet<string> runningPackageNames = new HashSet<string>();
                if (runningResult != null && runningResult.IsSuccess && runningResult.Data != null)
                {
                    var runningApps = runningResult.Data.AppInfos ?? new List<InstalledAppInfo>();
                    runningPackageNames = new HashSet<string>(runningApps.Select(a => a.PackageName));
                }
                // The collection items and the view are updated through Dispatcher.Invoke, which
                // runs the block on the UI thread and waits for it, since the callback is not
                // bound to that thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // 只更新现有项的状态
                    foreach (var app in ProgramList)
                    {
                        var newStatus = runningPackageNames.Contains(app.PackageName)
                            ? SoftwareStatus.Running
                            : SoftwareStatus.NotRunning;
                        if (app.Status != newStatus)
                        {
                            app.Status = newStatus;
                        }
                    }
                    _programListView?.Refresh();
                    // 只有在指定时才隐藏遮罩
                    if (hideOverlayAfterComplete && CurrentDeviceModel != null)
                    {
                        SetDeviceSoftwareOperatingStatus(CurrentDeviceModel.Sn, false);
                    }
                });
            });
        }

        /// <summary>
        /// 获取设备已安装的软件列表和运行状态
        /// </summary>
        /// <param name="hideOverlayAfterComplete">是否在完成后隐藏软件操作遮罩（用于区分操作类型）</param>
        private void LoadInstalledSoftwareList(bool hideOverlayAfterComplete = false)
        {
            // For a missing or offline device the list is emptied, and with
            // hideOverlayAfterComplete the operation overlay is cleared as well.
            if (CurrentDeviceModel == null || CurrentDeviceModel.Status != DeviceStatus.OnlineLogged)
            {
                // 在 UI 线程中更新集合
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ProgramList.Clear();
                    if (hideOverlayAfterComplete && CurrentDeviceModel != null)
                    {
                        SetDeviceSoftwareOperatingStatus(CurrentDeviceModel.Sn, false);
                    }
                });
                return;
            }
            // 清空列表
            var deviceSn = CurrentDeviceModel.Sn;
            // The list is cleared before the request so apps from the previous device never show
            // while the new list loads.
            Application.Current.Dispatcher.Invoke(() => { ProgramList.Clear(); });
            // 先获取已安装软件列表
            ToolsService.Instance.SetDeviceModel(CurrentDeviceModel);
            ToolsService.Instance.GetInstalledSoftwareInfo((result) =>
            {
                if (result != null && result.IsSuccess && result.Data != null)
                {
                    // Two chained requests: installed apps first, then running apps. A failed
                    // running read still fills the list with every app NotRunning; a failed
                    // installed read leaves it empty.
                    var installedApps = result.Data.AppInfos ?? new List<InstalledAppInfo>();

                    // 获取正在运行的软件列表
                    ToolsService.Instance.GetRunningSoftwareInfo((runningResult) =>
                    {
                        HashSet<string> runningPackageNames = new HashSet<string>();
                        if (runningResult != null && runningResult.IsSuccess && runningResult.Data != null)
                        {
                            var runningApps = runningResult.Data.AppInfos ?? new List<InstalledAppInfo>();
                            runningPackageNames = new HashSet<string>(runningApps.Select(a => a.PackageName));
                        }

                        // 合并数据，设置运行状态
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // Cleared again right before refilling, so when two loads overlap the
                            // later callback replaces the list instead of appending to it.
                            ProgramList.Clear();
                            foreach (var app in installedApps)
                            {
                                app.Status = runningPackageNames.Contains(app.PackageName)
                                    ? SoftwareStatus.Running
                                    : SoftwareStatus.NotRunning;
                                ProgramList.Add(app);
                            }
                            _programListView?.Refresh();
                            // 加载列表完成后按需隐藏软件操作遮罩
                            if (hideOverlayAfterComplete)
                            {
                                SetDeviceSoftwareOperatingStatus(deviceSn, false);
                            }
                        });

                        // Runs after Dispatcher.Invoke has returned, so the count reflects the
                        // refilled list.
                        NLogHelper.LogDebug($"加载已安装软件列表成功，共 {ProgramList.Count} 个软件");
                    });
                }
                else
                {
                    NLogHelper.LogError("获取已安装软件列表失败：" + (result?.Message ?? "未知错误"));
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ProgramList.Clear();
                        if (hideOverlayAfterComplete)
                        {
                            SetDeviceSoftwareOperatingStatus(deviceSn, false);
                        }
                    });
                }
            });
        }


        public ICommand RefreshDeviceProgram
        {
            get
            {
                return new DelegateCommand<object>(OnRefreshDeviceProgram, (arg) => true);
            }
        }

        private void OnRefreshDeviceProgram(object obj)
        {
            // The selection is cleared first because the reload replaces every item object in the
            // list.
            SelectedProgram = null;
            LoadInstalledSoftwareList();
        }

        public ICommand RunSoftwareCommand
        {
            get
            {
                // Run, stop and uninstall are enabled only for a non-null parameter; the handlers
                // additionally require an InstalledAppInfo and a current device.
                return new DelegateCommand<object>(OnRunSoftware, (arg) => arg != null);
            }
        }
        /// <summary>
        /// 运行软件命令
        /// </summary>
        private void OnRunSoftware(object obj)
        {
            if (obj is InstalledAppInfo appInfo && CurrentDeviceModel != null)
            {
                var deviceSn = CurrentDeviceModel.Sn;
                // The overlay is raised for the captured SN. On success the app's Status is set to
                // Running locally instead of re-reading the list, and every path clears the
                // overlay again.
                SetDeviceSoftwareOperatingStatus(deviceSn, true);
                
                ToolsService.Instance.SetDeviceModel(CurrentDeviceModel);
                var request = new RunSoftwareRequest
                {
                    PackageName = appInfo.PackageName
                };
                ToolsService.Instance.RunSoftware(request, (result) =>
                {
                    try
                    {
                        if (result != null && result.IsSuccess)
                        {
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetSuccessTip"), ResultType.Success);
                            // The status change, the view refresh and the overlay clear happen in
                            // one UI-thread block, so the overlay drops only once the list shows
                            // the new state.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                appInfo.Status = SoftwareStatus.Running;
                                _programListView?.Refresh();
                                SetDeviceSoftwareOperatingStatus(deviceSn, false);
                            });
                        }
                        else
                        {
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetFailedTip"), ResultType.Warning);
                            SetDeviceSoftwareOperatingStatus(deviceSn, false);
                        }
                    }
                    catch (Exception ex)
                    {
                        NLogHelper.LogError("运行软件异常: " + ex.Message);
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetFailedTip"), ResultType.Warning);
                        SetDeviceSoftwareOperatingStatus(deviceSn, false);
                    }
                });
            }
        }

        public ICommand StopSoftwareCommand
        {
            get
            {
                return new DelegateCommand<object>(OnStopSoftware, (arg) => arg != null);
            }
        }
        /// <summary>
        /// 停止软件命令
        /// </summary>
        private void OnStopSoftware(object obj)
        {
            if (obj is InstalledAppInfo appInfo && CurrentDeviceModel != null)
            {
                var deviceSn = CurrentDeviceModel.Sn;
                // Mirror of the run command: on success the item becomes NotRunning locally, and
                // every path clears the overlay.
                SetDeviceSoftwareOperatingStatus(deviceSn, true);
                
                ToolsService.Instance.SetDeviceModel(CurrentDeviceModel);
                var request = new RunSoftwareRequest
                {
                    PackageName = appInfo.PackageName
                };
                ToolsService.Instance.StopSoftware(request, (result) =>
                {
                    try
                    {
                        if (result != null && result.IsSuccess)
                        {
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetSuccessTip"), ResultType.Success);
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                appInfo.Status = SoftwareStatus.NotRunning;
                                _programListView?.Refresh();
                                SetDeviceSoftwareOperatingStatus(deviceSn, false);
                            });
                        }
                        else
                        {
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetFailedTip"), ResultType.Warning);
                            SetDeviceSoftwareOperatingStatus(deviceSn, false);
                        }
                    }
                    catch (Exception ex)
                    {
                        NLogHelper.LogError("停止软件异常: " + ex.Message);
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetFailedTip"), ResultType.Warning);
                        SetDeviceSoftwareOperatingStatus(deviceSn, false);
                    }
                });
            }
        }

        public ICommand UninstallSoftwareCommand
        {
            get
            {
                return new DelegateCommand<object>(OnUninstallSoftware, (arg) => arg != null);
            }
        }
        /// <summary>
        /// 卸载软件命令
        /// </summary>
        private void OnUninstallSoftware(object obj)
        {
            if (obj is InstalledAppInfo appInfo && CurrentDeviceModel != null)
            {
                // 先弹窗确认
                ShowDialogWindow(DialogType.Notice, $"确认卸载软件 \"{appInfo.Label}\"？", "", () =>
                {
                    // The SN is read inside the confirm callback, so it belongs to whichever
                    // device is current when the user confirms.
                    var deviceSn = CurrentDeviceModel?.Sn ?? string.Empty;
                    if (string.IsNullOrEmpty(deviceSn))
                    {
                        return;
                    }
                    // 设置卸载状态，显示遮罩
                    SetDeviceSoftwareOperatingStatus(deviceSn, true);
                    
                    ToolsService.Instance.SetDeviceModel(CurrentDeviceModel);
                    var request = new RunSoftwareRequest
                    {
                        PackageName = appInfo.PackageName
                    };
                    ToolsService.Instance.UninstallSoftware(request, (result) =>
                    {
                        // If the device changed during the uninstall, only the overlay for the old
                        // SN is cleared. On success the overlay stays up until
                        // LoadInstalledSoftwareList(true) has refilled the list; on failure or
                        // exception it is cleared at once.
                        try
                        {
                            // 检查设备是否已切换
                            if (CurrentDeviceModel == null || CurrentDeviceModel.Sn != deviceSn)
                            {
                                NLogHelper.LogDebug($"设备已切换，跳过卸载结果提示和设备 {deviceSn} 的列表刷新");
                                SetDeviceSoftwareOperatingStatus(deviceSn, false);
                                return;
                            }
                            
                            if (result != null && result.IsSuccess)
                            {
                                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetSuccessTip"), ResultType.Success);
                                // 卸载成功后重新加载软件列表（会在加载完成后隐藏遮罩）
                                LoadInstalledSoftwareList(true);
                            }
                            else
                            {
                                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetFailedTip"), ResultType.Warning);
                                // 卸载失败时立即隐藏遮罩
                                SetDeviceSoftwareOperatingStatus(deviceSn, false);
                            }
                        }
                        catch (Exception ex)
                        {
                            NLogHelper.LogError("卸载软件异常: " + ex.Message);
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetFailedTip"), ResultType.Warning);
                            SetDeviceSoftwareOperatingStatus(deviceSn, false);
                        }
                    });
                }, () =>
                {
                    // 取消卸载，不执行任何操作
                });
            }
        }

    }
}
