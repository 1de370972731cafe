/*
 * Forwards screen-echo requests for one selected device to a repository built from that device's
 * model. A tree item is accepted only when it is a TreeDeviceItemModel. Its DeviceModel is kept, a
 * new DisplayEchoRepository is created from it, and every other method passes its arguments and
 * callback straight to that repository. Results arrive only through the callbacks the repository
 * invokes. When no repository exists, each call does nothing and the callback is never run.
 */
using brireria.Core.Device.Control.DisplayEcho;
using brireria.Core.Device.Control.DisplayEcho.Model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using Brireria.Bll.Model.Device;
using System;

namespace Brireria.Bll.DisplayEcho
{
    public class DisplayEchoService
    {
        /// <summary>
        /// Device whose repository is current; stays null until a device item is given.
        /// </summary>
        private DeviceModel? _deviceModel;

        private IDisplayEchoRepository? _displayEchoRepository;


        /// <summary>
        /// Any item that is not a device item, such as a group, leaves both fields null, so later
        /// calls are silent no-ops.
        /// </summary>
        public DisplayEchoService(TreeItemModel treeItemModel)
        {
            if (treeItemModel is TreeDeviceItemModel model)
            {
                this._deviceModel = model.DeviceModel;
                IDisplayEchoRepository displayEchoRepository = new DisplayEchoRepository(_deviceModel);
                this._displayEchoRepository = displayEchoRepository;
            }
        }
        /// <summary>
        /// Replaces the repository with one for the new device. A non-device item keeps the
        /// previous device and repository rather than clearing them.
        /// </summary>
        public void SetDeviceModel(TreeItemModel treeItemModel)
        {
            if (treeItemModel is TreeDeviceItemModel model)
            {
                this._deviceModel = model.DeviceModel;
                IDisplayEchoRepository displayEchoRepository = new DisplayEchoRepository(_deviceModel);
                this._displayEchoRepository = displayEchoRepository;
            }
        }


        /// <summary>
        /// 获取设备屏回开关状态
        /// </summary>
        /// <returns></returns>
        public void GetDisplayEchoEnabledAsync(Action<ResultData<DisplayEchoEnableData>> onResult)
        {
            this._displayEchoRepository?.GetDisplayEchoEnabled(onResult);
        }

        /// <summary>
        /// 设置机器端屏幕回显开关状态
        /// </summary>
        /// <returns></returns>
        public void SetDisplayEchoEnabledAsync(DisplayEchoEnableData data,    Action<ResultData<DisplayEchoResult>> onResult)
        {
            this._displayEchoRepository?.SetDisplayEchoEnabled(data,onResult);
        }


        /// <summary>
        /// 获取回显状态和相应的配置
        /// </summary>
        /// <returns></returns>
        public void GetDisplayEchoSatteAndConfig(Action<ResultData<DisplayEchoStateAndConfigData>> onResult)
        {
            this._displayEchoRepository?.GetDisplayEchoSatteAndConfig(onResult);
        }

        /// <summary>
        /// 开始回显
        /// </summary>
        /// <returns></returns>
        public void StartDisplayEcho(BaseDisplayEchoConfigData configData, Action<ResultData<DisplayEchoResult>> onResult)
        {
            this._displayEchoRepository?.StartDisplayEcho(configData, onResult);
        }

        /// <summary>
        /// 停止回显
        /// </summary>
        /// <returns></returns>
        public void StopDisplayEcho(StopDisplayEchoData stopData, Action<ResultData<DisplayEchoResult>> onResult)
        {
            this._displayEchoRepository?.StopDisplayEcho(stopData, onResult);
        }

        public void GetScreenShot(ScreenShotRequestData requestData, Action<ResultData<ScreenShotResultData>> onResult)
        {
            this._displayEchoRepository?.GetScreenShot(requestData, onResult);
        }

        /// <summary>
        /// Passes the screenshot path on and delivers raw bytes to onResult. Nothing is checked
        /// here, so an empty path reaches the repository as is.
        /// </summary>
        public void GetScreenShotStreamAsync(string path, Action<byte[]> onResult)
        {
            this._displayEchoRepository?.GetScreenShotStreamAsync(path, onResult);
        }
    }
}
