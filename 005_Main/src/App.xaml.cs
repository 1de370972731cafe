/*
 * Starts the application: the constructor passes the current process name to
 * ProcessHelper.KillAllProcess and hooks Startup. The startup handler sets up logging, launches an
 * asynchronous read of the version and OEM ini files, registers the play and schedule publish
 * executors, and installs the global exception handlers. The two files are read in
 * TaskAsyncHelper's async function, and its main callback applies the results to CommonAppConfig.
 * The database upgrade, UI freeze monitoring, start tracking and a delayed device status report
 * all run only when the version file was read. The monitor created there is disposed in OnExit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Config;
using Brireria.Base.DB;
using Brireria.Base.Log;
using Brireria.Base.TrackingPoint;
using Brireria.Base.TrackingPoint.Helper;
using Brireria.Base.TrackingPoint.Models.Enums;
using Brireria.Base.Utils.Helper;
using brireria.Core.Device;
using Brireria.Core.Program.Publish;
using Brireria.Core.TaskCenter;
using brireria.Core.Device.Model.Device;
using Brireria.Core.CommonConfig.Config;
using Main.UiMonitor;

namespace Main
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        [DllImport("user32.dll")]
        private static extern bool SetProcessDPIAware();

        /// <summary>
        /// Stays null unless the version callback reaches InitializeUiMonitoring, which is why
        /// OnExit disposes it with a null-conditional call.
        /// </summary>
        private UiResponsivenessMonitor? _uiMonitor; // 保存 UI 监控实例的字段

        public App()
        {
            Startup += Application_Startup;

            ProcessHelper.KillAllProcess(Process.GetCurrentProcess().ProcessName,false);
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            Thread.CurrentThread.Name = "Main";
            // Logging is initialised before ReadConfigInfo so the background read can log. The log
            // path is updated again in the callback once the OEM and version values are applied.
            NLogHelper.Init(CommonFolderHelper.LogFilesFolder);
            ReadConfigInfo();
            PublichTaskManager.GetInstance().AddTaskExecutor(TaskType.Play, new PublishPlayListExecutor());
            PublichTaskManager.GetInstance().AddTaskExecutor(TaskType.Schedule, new PublishScheduleTaskExecutor());

            // Three hooks are needed: AppDomain for exceptions on any thread, the dispatcher for
            // UI-thread exceptions, and TaskScheduler for faulted tasks whose exceptions are never
            // observed.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            DispatcherUnhandledException += Application_DispatcherUnhandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
            SetProcessDPIAware();
        }

        private void InitializeUiMonitoring()
        {
            try
            {
                // The freeze threshold passed to the monitor is 3000 in release builds and 2000
                // otherwise; 100 is passed as the second argument.
                int freezeThreshold = CommonAppConfig.IsReleaseVersion ? 3000 : 2000;

                // 创建UI监控实例
                _uiMonitor = new UiResponsivenessMonitor(freezeThreshold, 100);
                _uiMonitor.UiFreezeDetected += OnUiFreezeDetected;
                _uiMonitor.Start();

            }
            catch (Exception ex)
            {
                // The failure is only logged, and startup continues without a running monitor.
                NLogHelper.LogError(LogModuleType.APP, "UI Monitoring Initialization Error:", ex);
            }
     
        }

        private void OnUiFreezeDetected(object? sender, UiFreezeEventArgs e)
        {
            NLogHelper.LogError(LogModuleType.UI, e.ToString());
        }

        /// <summary>解析开头的数字字符，遇到非数字即停止</summary>
        private static string ExtractLeadingNumberString(string input)
        {
            // Null or empty input yields "0", but input starting with a non-digit yields an empty
            // string. For example, "abc" gives "" while "123456789CTM5" gives "123456789".
            if (string.IsNullOrEmpty(input))
            {
                return "0";
            }

            var sb = new StringBuilder();
            // 局部变量缓存，避免多次属性访问
            var inputSpan = input.AsSpan();

            foreach (var ch in inputSpan)
            {
                if (!char.IsDigit(ch)) break;
                sb.Append(ch);
            }

            return sb.ToString();
        }

        /// <summary>
        /// 异步读取配置信息（版本&OEM），不阻塞UI线程
        /// </summary>
        private void ReadConfigInfo()
        {
            TaskAsyncHelper.Run(
                asyncFunction: () =>
                {
                    SoftVersion softVersion = null;
                    OEMInfo oemInfo = null;
                    try
                    {
                        string szIniPath = CommonFolderHelper.GetStartupPath("AboutConfig.ini", "Config");
                        NLogHelper.LogInfo("ReadVersionInfo " + szIniPath);
                        softVersion = FileManager.ObjectFromFile<SoftVersion>(szIniPath);
                        // A null VersionCode gives "0" here, so the check below logs an error and
                        // VersionCodeInt becomes 0. Having fewer than 9 leading digits is only
                        // logged, and parsing still goes ahead.
                        string leadingDigits = ExtractLeadingNumberString(softVersion.VersionCode);
                        if (string.IsNullOrEmpty(softVersion.VersionCode) || leadingDigits.Length < 9)
                        {
                            NLogHelper.LogError("App Version Code is error "+ softVersion.VersionCode);
                        }
                        // TryParse fails, leaving VersionCodeInt untouched, when the digit string
                        // is empty or too large for a long.
                        if (long.TryParse(leadingDigits, out long number))
                        {
                            softVersion.VersionCodeInt = number;
                        }

                        // The CTM number is the text after the first "CTM", up to any later "CTM".
                        // For example, "123456789CTM5" gives CTMCodeInt 5. Without the marker, or
                        // with non-numeric text after it, CTMCodeInt is left unset.
                        var result = softVersion.VersionCode?.Split("CTM");
                        if (result != null && result.Length > 1 && long.TryParse(result[1], out long ctmNumber))
                        {
                            softVersion.CTMCodeInt = ctmNumber;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure, including dereferencing a null result above, discards the
                        // whole version object, so the callback skips every version-dependent
                        // startup step.
                        NLogHelper.LogError("ReadVersionInfo Exception", ex);
                        // 内部异常仅记录日志，不抛出，避免中断异步流程
                        softVersion = null;
                    }

                    try
                    {
                        string szIniPath = CommonFolderHelper.GetStartupPath("OEMConfig.ini", "Config");
                        NLogHelper.LogInfo("OEMInfo " + szIniPath);
                        oemInfo = FileManager.ObjectFromFile<OEMInfo>(szIniPath);
                    }
                    catch (Exception ex)
                    {
                        NLogHelper.LogError("ReadOEMInfo Exception", ex);
                        // 内部异常仅记录日志，不抛出，避免中断异步流程
                        oemInfo = null;
                    }

                    // 返回结果（元组包含两项配置）
                    return Tuple.Create(softVersion, oemInfo);
                },
                mainCallback: (tuple) =>
                {
                    // Each tuple item is applied on its own, so OEM settings take effect even when
                    // the version file failed.
                    if (tuple == null) return;

                    var (firmVersion, oemInfo) = tuple;

                    // 回调处理OEM配置
                    if (oemInfo != null)
                    {
                        // OEM values are applied first, before the log path refresh in the version
                        // block below.
                        CommonAppConfig.UpdateOEM(oemInfo.IsOEM, oemInfo.IsCloseAPPStore, oemInfo.DataFolderName);
                        NLogHelper.LogInfo(LogModuleType.CONFIG,
                            $"IsOEM: {CommonAppConfig.IsOEM}, IsCloseAppStore:{CommonAppConfig.IsCloseAppStore}");
                    }

                    // 回调处理版本配置
                    if (firmVersion != null)
                    {
                        CommonAppConfig.UpdateVersion(firmVersion.VersionName, firmVersion.VersionCodeInt, firmVersion.CTMCodeInt);
                        NLogHelper.UpdateLogPath(Config.CommonFolderHelper.LogFilesFolder);
                        NLogHelper.LogInfo(LogModuleType.CONFIG,
                            $"App Version: {CommonAppConfig.VersionName}, Code:{CommonAppConfig.VersionCode}, CTM:{CommonAppConfig.CtmCode}");

                        // The database upgrade, loading the screenshot flag from persisted
                        // settings, UI monitoring and start tracking run in this order, and only
                        // after a successful version read.
                        NvDbManager.Instance.Upgrade();
                        CommonAppConfig.UpdateAutoScreenShot(CommonConfigSp.GetInstance().IsAutoScreenShot());
                        InitializeUiMonitoring();
                        TrackingPointManager.Instance.TryTrackStart(() =>
                            TrackingPointBuilder.BuildExpressStartProperties("", "", "", "", "", null));
                        // The device status report runs once, as a continuation 60000 ms after
                        // this callback.
                        Task.Delay(60000).ContinueWith(t =>
                        {

                            // 获取所有设备并区分在线/离线
                            var deviceModels = DeviceManager.Instance.QueryDeviceModels(d => true)?.ToList() ??
                                               new List<DeviceModel>();
                            // OnlineNotLogged counts as online. Devices with any other status than
                            // these three appear in neither list.
                            var onlineDevices = deviceModels
                                .Where(d => d.Status == DeviceStatus.OnlineLogged ||
                                            d.Status == DeviceStatus.OnlineNotLogged)
                                .ToList();
                            var offlineDevices = deviceModels
                                .Where(d => d.Status == DeviceStatus.Offline)
                                .ToList();

                            // 转换为 {ProductName, Sn} 列表并序列化为 JSON
                            var onlineDeviceList = onlineDevices.Select(d => new
                            {
                                ProductName = d.ProductName ?? string.Empty,
                                Sn = d.Sn ?? string.Empty
                            }).ToList();

                            // Null names and serial numbers become empty strings, so every JSON
                            // entry carries both fields as strings.
                            var offlineDeviceList = offlineDevices.Select(d => new
                            {
                                ProductName = d.ProductName ?? string.Empty,
                                Sn = d.Sn ?? string.Empty
                            }).ToList();
                            
                            string onlineDeviceListJson = Newtonsoft.Json.JsonConvert.SerializeObject(onlineDeviceList);
                            string offlineDeviceListJson = Newtonsoft.Json.JsonConvert.SerializeObject(offlineDeviceList);

                            // The builder lambda only captures the already serialized strings, so
                            // no device objects are read when tracking builds its properties.
                            TrackingPointManager.Instance.TryTrackConnectList(ConnectListOperationType.DeviceStatusReport,
                                () => TrackingPointBuilder.BuildConnectListProperties(
                                    onlineDeviceListJson,
                                    offlineDeviceListJson));
                        });
                    }
                },
                priority: DispatcherPriority.Normal
            );
        }



        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // The exception object is cast with as, so a thrown non-Exception value is logged as
            // null. The handler only logs and does not keep the process alive.
            NLogHelper.LogError(LogModuleType.APP, "异常崩溃：", e.ExceptionObject as Exception);
        }
        private static void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // For a missing resource key, the key name is written into the log message.
            if (e.Exception is System.Windows.ResourceReferenceKeyNotFoundException resourceException)
            {
                NLogHelper.LogError(LogModuleType.APP, $"Application_DispatcherUnhandledException: kye == {resourceException.Key}", e.Exception);
            }
            else
            {
                NLogHelper.LogError(LogModuleType.APP, "Application_DispatcherUnhandledException:", e.Exception);
            }
            // Marking the exception handled keeps the application running after any UI-thread
            // exception instead of shutting it down.
            e.Handled = true;
        }
        private static void TaskScheduler_UnobservedTaskException(object? sender, UnobservedTaskExceptionEventArgs e)
        {
            NLogHelper.LogError(LogModuleType.APP, "异常崩溃：", e.Exception);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // 释放资源
            try
            {
                // A dispose failure is caught and logged so that base.OnExit still runs.
                _uiMonitor?.Dispose();
            }
            catch (Exception exception)
            {
                NLogHelper.LogError(LogModuleType.APP, "OnExit dispose Ui Monitor Exception", exception);
            }

            base.OnExit(e);
        }
    }
}
