using Brireria.Base.Network.Http.Interface;
using Brireria.Core.Device.Log.Mode;
using Brireria.Core.Device.Log.Model;
using Brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;
using System;
using System.Threading;


namespace Brireria.Core.Device.Log
{
    /// <summary>
    /// 日志相关仓储类
    /// </summary>
    public interface ILogRepository
    {
        /// <summary>
        /// 获取运行的日志zip文件路径
        /// </summary>
        /// <param name="onResult"></param>
        public void GetRunningLogFtpPath(Action<ResultData<LogPathMode>> onResult);

        /// <summary>
        /// 查看运行日志是否生成成功
        /// </summary>
        /// <param name="onResult"></param>
        public void CheckRunningLogZip(Action<ResultData<LogStateMode>> onResult);

        /// <summary>
        /// 下载运行日志
        /// </summary>
        /// <param name="localPath"></param>
        /// <param name="romatePath"></param>
        /// <param name="onResult"></param>
        /// <param name="httpProgressCallback"></param>
        public void DownloadLog(string localPath,
                                string romatePath,
                                Action<ResultData<GatewayFilePath>> onResult,
                                HttpProgressCallback httpProgressCallback = null,
                                CancellationToken? cancellationToken = default);

        /// <summary>
        /// 获取系统日志zip文件路径
        /// </summary>
        /// <param name="onResult"></param>
        public void GetSysLogFtpPath(Action<ResultData<LogPathMode>> onResult);

        /// <summary>
        /// 查看系统日志是否生成成功
        /// </summary>
        /// <param name="onResult"></param>
        public void CheckSysLogZip(Action<ResultData<LogStateMode>> onResult);

        /// <summary>
        /// 清空系统日志
        /// </summary>
        public void CleanSysLog(Action<ResultData<object>> onResult);

        /// <summary>
        /// 获取系统日志配置
        /// </summary>
        /// <param name="onResult"></param>
        public void GetSysLogConfig(Action<ResultData<SysLogConfigPara>> onResult);

        /// <summary>
        /// 设置系统日志配置
        /// </summary>
        /// <param name="para"></param>
        /// <param name="onResult"></param>
        public void SetSysLogConfig(SetSysLogConfigPara para, Action<ResultData<SysLogConfigPara>> onResult);

        /// <summary>
        /// 获取ssh及监控网页日志开关状态
        /// </summary>
        /// <param name="getServiceStatusData"></param>
        /// <param name="onResult"></param>
        public void GetSshAndMonitorWeb(GetServiceStatusData getServiceStatusData, Action<ResultData<ServiceStatusObj>> onResult);
        /// <summary>
        /// 设置ssh及监控网页日志开关状态
        /// </summary>
        /// <param name="serviceStatusObj"></param>
        /// <param name="onResult"></param>
        public void SetSshAndMonitorWeb(ServiceStatusObj serviceStatusObj, Action<ResultData<ServiceStatusObj>> onResult);

        /// <summary>
        /// 设置系统日志状态
        /// </summary>
        /// <param name="serviceStatusObj"></param>
        /// <param name="onResult"></param>
        public void SetSshAndMonitorWebSyssetting(ServiceStatusObj serviceStatusObj, Action<ResultData<ServiceStatusObj>> onResult);

        /// <summary>
        /// 开启关闭logcat日志
        /// </summary>
        /// <param name="value"></param>
        /// <param name="onResult"></param>
        public void SetLogcatSetting(object value, Action<ResultData<ServiceStatusObj>> onResult);
    }
}
