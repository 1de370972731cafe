/*
 * Gives callers access to a device's logs: where the running and system log archives are, whether
 * they have been built, downloading them, and clearing and configuring the system log. It also
 * covers the status of the running-log and SSH services and the logcat setting. One shared
 * instance holds the current device model and the log repository made from it. SetDeviceModel,
 * called with a tree item or a device model, must run before any request does anything. Each
 * method hands its arguments and callback to the repository unchanged, and the device model stays
 * readable through the DeviceModel property.
 */
using Brireria.Base.Log;
using Brireria.Base.Network.Http.Interface;
using Brireria.Bll.Model.Device;
using brireria.Core.Device;
using Brireria.Core.Device.Log;
using Brireria.Core.Device.Log.Mode;
using Brireria.Core.Device.Log.Model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;
using System;
using System.Threading;

namespace Brireria.Bll.Device.Log
{
    /// <summary>
    /// 日志模块的业务处理逻辑
    /// </summary>
    public class LogService
    {
        private static readonly LogService _instance = new LogService();
        /// <summary>
        /// Stays null until a device is set; every request reaches it with ?. and is skipped,
        /// without calling back, while it is null.
        /// </summary>
        private ILogRepository _logRepository = null;


        /// <summary>
        /// 设备模型
        /// </summary>
        public DeviceModel DeviceModel { get; private set; }

        public static LogService Instance
        {
            get { return _instance; }
        }

        private LogService()
        {
            // Starts with an empty device model so DeviceModel is not null before a device is
            // chosen, even though no repository exists yet.
            DeviceModel = new DeviceModel();
        }

        /// <summary>
        /// 设置设备模型和请求路径前缀
        /// </summary>
        /// <param name="treeItemModel"></param>
        public void SetDeviceModel(TreeItemModel treeItemModel)
        {
            // Other tree items are ignored and leave DeviceModel and the repository as they were.
            if (treeItemModel is TreeDeviceItemModel deviceItemModel)
            {
                NLogHelper.LogInfo("设置设备的播放控制相关参数：" + deviceItemModel.Name);
                DeviceModel = deviceItemModel.DeviceModel;
                DeviceControlRepositories deviceControlRepositories = new DeviceControlRepositories(DeviceModel);
                _logRepository = deviceControlRepositories.LogRepository;
            }
        }

        public void SetDeviceModel(DeviceModel deviceModel)
        {
            // Replaces the device directly, without the type check or log line of the tree-item
            // overload.
            DeviceModel = deviceModel;
            DeviceControlRepositories deviceControlRepositories = new DeviceControlRepositories(deviceModel);
            _logRepository = deviceControlRepositories.LogRepository;
        }

        /// <summary>
        /// 获取运行日志ftp路径
        /// </summary>
        /// <param name="onResult"></param>
        /// <returns></returns>
        public void GetRunningLogFtpPath(Action<ResultData<LogPathMode>> onResult)
        {
            _logRepository?.GetRunningLogFtpPath(onResult);
        }

        /// <summary>
        /// 判断运行日志压缩包文件是否已生成。
        /// </summary>
        /// <param name="onResult"></param>
        /// <returns></returns>
        public void CheckRunningLogZip(Action<ResultData<LogStateMode>> onResult)
        {
            // The answer arrives as a LogStateMode through onResult; this method neither waits nor
            // polls.
            _logRepository?.CheckRunningLogZip(onResult);
        }

        /// <summary>
        /// 获取系统日志ftp路径
        /// </summary>
        /// <param name="onResult"></param>
        /// <returns></returns>
        public void GetSysLogFtpPath(Action<ResultData<LogPathMode>> onResult)
        {
            _logRepository?.GetSysLogFtpPath(onResult);
        }

        /// <summary>
        /// 判断系统日志压缩包文件是否已生成。
        /// </summary>
        /// <param name="onResult"></param>
        /// <returns></returns>
        public void CheckSysLogZip(Action<ResultData<LogStateMode>> onResult)
        {
            _logRepository?.CheckSysLogZip(onResult);
        }

        /// <summary>
        /// 下载文件，文件夹
        /// </summary>
        /// <param name="localPath"></param>
        /// <param name="romatePath"></param>
        /// <param name="onResult"></param>
        /// <param name="httpProgressCallback"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public void DownloadLog(string localPath, string romatePath, Action<ResultData<GatewayFilePath>> onResult, HttpProgressCallback httpProgressCallback = null, CancellationToken? cancellationToken = default)
        {
            // The progress callback and cancellation token are optional and forwarded as given;
            // when no token is passed it is null, not CancellationToken.None.
            _logRepository?.DownloadLog(localPath, romatePath, onResult, httpProgressCallback, cancellationToken);
        }

        /// <summary>
        /// 清除系统日志
        /// </summary>
        /// <param name="onResult"></param>
        /// <returns></returns>
        public void CleanSysLog(Action<ResultData<object>> onResult)
        {
            // The clear request is sent at once, with no confirmation step here.
            _logRepository?.CleanSysLog(onResult);
        }

        /// <summary>
        /// 获取系统日志配置
        /// </summary>
        /// <param name="onResult"></param>
        /// <returns></returns>
        public void GetSysLogConfig(Action<ResultData<SysLogConfigPara>> onResult)
        {
            _logRepository?.GetSysLogConfig(onResult);
        }

        /// <summary>
        /// 设置系统日志配置
        /// </summary>
        /// <param name="para"></param>
        /// <param name="onResult"></param>
        /// <returns></returns>
        public void SetSysLogConfig(SetSysLogConfigPara para, Action<ResultData<SysLogConfigPara>> onResult)
        {
            // The settings go out as a SetSysLogConfigPara and come back as a SysLogConfigPara.
            _logRepository?.SetSysLogConfig(para, onResult);
        }

        /// <summary>
        /// 获取运行日志和SSH服务状态
        /// </summary>
        public void GetSshAndMonitorWeb(GetServiceStatusData getServiceStatusData, Action<ResultData<ServiceStatusObj>> onResult)
        {
            // The caller's request object selects what to query, and the result is a
            // ServiceStatusObj.
            _logRepository?.GetSshAndMonitorWeb(getServiceStatusData, onResult);
        }

        /// <summary>
        /// 设置运行日志和SSH服务状态
        /// </summary>
        public void SetSshAndMonitorWeb(ServiceStatusObj serviceStatusObj, Action<ResultData<ServiceStatusObj>> onResult)
        {
            _logRepository?.SetSshAndMonitorWeb(serviceStatusObj, onResult);
        }

        /// <summary>
        /// 设置运行日志和SSH服务状态—系统设置
        /// </summary>
        /// <param name="serviceStatusObj"></param>
        /// <param name="onResult"></param>
        public void SetSshAndMonitorWebSyssetting(ServiceStatusObj serviceStatusObj, Action<ResultData<ServiceStatusObj>> onResult)
        {
            // Takes the same argument and result types as SetSshAndMonitorWeb but calls a separate
            // repository method.
            _logRepository?.SetSshAndMonitorWebSyssetting(serviceStatusObj, onResult); ;
        }

        /// <summary>
        /// 设置logcat设置
        /// </summary>
        public void SetLogcatSetting(object value, Action<ResultData<ServiceStatusObj>> onResult)
        {
            // The value is typed object, so nothing here checks its form before it is passed on.
            _logRepository?.SetLogcatSetting(value, onResult);
        }
    }
}
