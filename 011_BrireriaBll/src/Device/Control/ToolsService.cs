/*
 * Forwards device tool requests (ADB state, 485 serial state, play services and installed
 * software) to the tools repository of the device set last. The shared Instance holds that
 * repository, so SetDeviceModel must run first; before that every call is skipped and no callback
 * runs.
 */
using Brireria.Base.Log;
using brireria.Core.Device;
using brireria.Core.Device.Control.Tools;
using Brireria.Core.Device.Control.Tools.Model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;

namespace Brireria.Bll.Device.Control
{
    public  class ToolsService
    {
        private static readonly ToolsService _instance = new ToolsService();
        private DeviceModel _deviceModel;
        private IToolsRepository _repository;

        public static ToolsService Instance { get { return _instance; } }

        /// <summary>
        /// The constructor is public, so separate instances with their own device can exist besides
        /// the shared Instance.
        /// </summary>
        public ToolsService() { }

        /// <summary>
        /// There is no null check: a null model throws when its AliasName is read, before either
        /// field changes. Each call builds new repositories and keeps only the tools repository.
        /// </summary>
        public void SetDeviceModel(DeviceModel deviceModel)
        {
            NLogHelper.LogInfo("设置工具服务设备模型：" + deviceModel.AliasName);
            _deviceModel = deviceModel;
            DeviceControlRepositories deviceControlRepositories = new DeviceControlRepositories(_deviceModel);
            _repository = deviceControlRepositories.ToolsRepository;
        }

        #region ADB相关
        public void GetADBStateInfo(Action<ResultData<ADBModel>> onResult)
        {
            _repository?.GetADBStateInfo(onResult);
        }
        public void SetADBStateInfo(ADBModel reqData, Action<ResultData<ADBModel>> onResult)
        {
            _repository?.SetADBStateInfo(reqData, onResult);
        }
        #endregion

        #region Serial485相关
        public void GetSerial485StateInfo(Action<ResultData<Serial485Model>> onResult)
        {
            _repository?.GetSerial485StateInfo(onResult);
        }
        public void SetSerial485StateInfo(Serial485Model reqData, Action<ResultData<Serial485Model>> onResult)
        {
            _repository?.SetSerial485StateInfo(reqData, onResult);
        }
        #endregion

        #region PlayServiceStateInfo相关
        /// <summary>
        /// Names differ from the repository's: this getter calls GetPlayServiceListInfo, and the
        /// start and stop methods below call StartPlayServiceInfo and StopPlayServiceInfo.
        /// </summary>
        public void GetPlayServiceStateInfo(Action<ResultData<PlayServiceListModel>> onResult)
        {
            _repository?.GetPlayServiceListInfo(onResult);
        }
        public void StartPlayServiceStateInfo(PlayServiceSetModel reqData, Action<ResultData<PlayServiceSetModel>> onResult)
        {
            _repository?.StartPlayServiceInfo(reqData, onResult);
        }
        public void StopPlayServiceStateInfo(PlayServiceSetModel reqData, Action<ResultData<PlayServiceSetModel>> onResult)
        {
            _repository?.StopPlayServiceInfo(reqData, onResult);
        }
        #endregion

        #region 软件管理相关
        public void GetInstalledSoftwareInfo(Action<ResultData<InstalledAppInfoList>> onResult)
        {
            _repository?.GetInstalledSoftwareInfo(onResult);
        }
        public void GetRunningSoftwareInfo(Action<ResultData<InstalledAppInfoList>> onResult)
        {
            _repository?.GetRunningSoftwareInfo(onResult);
        }
        /// <summary>
        /// Run, stop and uninstall all take the same RunSoftwareRequest and return an untyped
        /// result.
        /// </summary>
        public void RunSoftware(RunSoftwareRequest reqData, Action<ResultData<object>> onResult)
        {
            _repository?.RunSoftware(reqData, onResult);
        }
        public void StopSoftware(RunSoftwareRequest reqData, Action<ResultData<object>> onResult)
        {
            _repository?.StopSoftware(reqData, onResult);
        }
        public void UninstallSoftware(RunSoftwareRequest reqData, Action<ResultData<object>> onResult)
        {
            _repository?.UninstallSoftware(reqData, onResult);
        }
        #endregion
    }
}
