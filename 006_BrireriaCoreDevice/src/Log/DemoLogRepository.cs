/*
 * Answers each ILogRepository call with a fixed success result built in memory, so virtual devices
 * (the factory returns this class for DeviceType.VirtualDevice) can drive the log screens without
 * a gateway. Every method ignores its inputs, apart from the remote path echoed by the two
 * download methods. None of them reports failure, and each passes its result with the caller's
 * callback to the inherited ToUiThread. Running-log paths come from CommonFolderHelper, while
 * system-log paths and the log configuration are hard-coded literals.
 */
using brireria.Core.Device.Control;
using Brireria.Base.Network.Http.Interface;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;
using System;
using System.Threading;
using Brireria.Core.Device.Log.Model;
using Brireria.Core.Device.Log.Mode;
using Config;

namespace Brireria.Core.Device.Log
{
    public class DemoLogRepository : BaseRepository, ILogRepository
    {
        public DemoLogRepository(DeviceModel deviceModel) : base(deviceModel)
        {
        }

        public void CheckRunningLogZip(Action<ResultData<LogStateMode>> onResult)
        {
            // Reports the zip as finished (Result true, Zipping left at its default false) and
            // points both URLs at the local log folder and a test.zip inside it.
            ToUiThread(onResult, ResultData<LogStateMode>.Success(new LogStateMode() 
            { 
                GeneralUrl = CommonFolderHelper.LogFilesFolder,
                ZipUrl = CommonFolderHelper.GetLogFilesPath("test.zip"),
                Result = true,
            }));
        }
        public void GetRunningLogFtpPath(Action<ResultData<LogPathMode>> onResult)
        {
            ToUiThread(onResult, ResultData<LogPathMode>.Success(new LogPathMode()
            {
                GeneralUrl = CommonFolderHelper.LogFilesFolder,
                ZipUrl = CommonFolderHelper.GetLogFilesPath("test.zip"),
            }));
        }

        /// <summary>
        /// No file is copied to localPath, the progress callback is never invoked and the
        /// cancellation token is not observed, so the result only echoes the requested romatePath.
        /// </summary>
        public void DownloadLog(string localPath, string romatePath, Action<ResultData<GatewayFilePath>> onResult, HttpProgressCallback httpProgressCallback = null, CancellationToken? cancellationToken = null)
        {
            ToUiThread(onResult, ResultData<GatewayFilePath>.Success(new GatewayFilePath()
            {
                Path = romatePath,
            }));
        }

        public void GetFile(string localPath, string romatePath, Action<ResultData<GatewayFilePath>> onResult, HttpProgressCallback httpProgressCallback = null)
        {
            ToUiThread(onResult, ResultData<GatewayFilePath>.Success(new GatewayFilePath()
            {
                Path = romatePath,
            }));
        }
        /// <summary>
        /// Device-style absolute paths rather than local folders, unlike the running-log methods
        /// above.
        /// </summary>
        public void GetSysLogFtpPath(Action<ResultData<LogPathMode>> onResult)
        {
            ToUiThread(onResult, ResultData<LogPathMode>.Success(new LogPathMode()
            {
                GeneralUrl = "/syslog/logs",
                ZipUrl = "/syslog/logs/test.zip",
            }));
        }

        public void CheckSysLogZip(Action<ResultData<LogStateMode>> onResult)
        {
            ToUiThread(onResult, ResultData<LogStateMode>.Success(new LogStateMode()
            {
                GeneralUrl = "/syslog/logs",
                ZipUrl = "/syslog/logs/test.zip",
                Zipping = false,
                Result = true
            }));
        }

        public void CleanSysLog(Action<ResultData<object>> onResult)
        {
            ToUiThread(onResult, ResultData<object>.Success(new object()));
        }

        /// <summary>
        /// Sample configuration whose total limit of 10240 is ten times the single limit of 1024;
        /// AvailablePaths stays null.
        /// </summary>
        public void GetSysLogConfig(Action<ResultData<SysLogConfigPara>> onResult)
        {
            ToUiThread(onResult, ResultData<SysLogConfigPara>.Success(new SysLogConfigPara()
            {
                BasePath = "/sdcard/nova/logs",
                Level = "Info",
                Mode = "Android",
                SingleLimitSize = 1024,
                TotalLimitSize = 10240
            }));
        }

        /// <summary>
        /// The supplied para is neither applied nor echoed: the caller receives a SysLogConfigPara
        /// with every member at its default (null strings, zero limits).
        /// </summary>
        public void SetSysLogConfig(SetSysLogConfigPara para, Action<ResultData<SysLogConfigPara>> onResult)
        {
            ToUiThread(onResult, ResultData<SysLogConfigPara>.Success(new SysLogConfigPara()));
        }

        /// <summary>
        /// These four service-status methods return an empty ServiceStatusObj, so its
        /// ServiceStatuss list reads as null.
        /// </summary>
        public void GetSshAndMonitorWeb(GetServiceStatusData getServiceStatusData, Action<ResultData<ServiceStatusObj>> onResult)
        {
            ToUiThread(onResult, ResultData<ServiceStatusObj>.Success(new ServiceStatusObj()));
        }

        public void SetSshAndMonitorWeb(ServiceStatusObj serviceStatusObj, Action<ResultData<ServiceStatusObj>> onResult)
        {
            ToUiThread(onResult, ResultData<ServiceStatusObj>.Success(new ServiceStatusObj()));
        }

        public void SetSshAndMonitorWebSyssetting(ServiceStatusObj serviceStatusObj, Action<ResultData<ServiceStatusObj>> onResult)
        {
            ToUiThread(onResult, ResultData<ServiceStatusObj>.Success(new ServiceStatusObj()));
        }

        public void SetLogcatSetting(object value, Action<ResultData<ServiceStatusObj>> onResult)
        {
            ToUiThread(onResult, ResultData<ServiceStatusObj>.Success(new ServiceStatusObj()));
        }
    }
}
