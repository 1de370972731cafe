/*
 * Sends application reboot, emergency reset and backup-machine switch requests to the device
 * chosen through SetDeviceModel, using one shared instance. SetDeviceModel accepts only device
 * tree items and builds the reboot repository from that item's DeviceModel; until it has done so,
 * every method does nothing and never invokes its callback.
 */
using Brireria.Bll.Model.Device;
using brireria.Core.Device;
using brireria.Core.Device.Control.Reboot;
using brireria.Core.Device.Control.Reboot.Model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;
using System;

namespace Brireria.Bll.Device.Control
{
    /// <summary>
    /// 软件控制
    /// </summary>
    public class RebootService
    {
        private static readonly RebootService _instance = new RebootService();
        private IRebootRepository _rebootRepository;
        private DeviceModel _deviceModel;

        public static RebootService Instance
        {
            get { return _instance; }
        }

        private RebootService()
        {
        }

        public void SetDeviceModel(TreeItemModel treeItemModel)
        {
            // Unlike the power and play services this selection is not logged; non-device items
            // are ignored and the earlier repository stays in use.
            if (treeItemModel is TreeDeviceItemModel deviceItem)
            {
                _deviceModel = deviceItem.DeviceModel;
                DeviceControlRepositories DeviceControlRepositories = new DeviceControlRepositories(_deviceModel);
                _rebootRepository = DeviceControlRepositories.RebootRepository;
            }
        }

        #region 控制应用
        /// <summary>
        /// 软件控制（重启当前应用）
        /// </summary>
        /// <param name="onResult"></param>
        public void Reboot(Action<ResultData<object>> onResult)
        {
            // Reboot and EmergencyReboot both reply with a ResultData of object, so callers can
            // rely on its status fields but not on a typed payload.
            _rebootRepository?.Reboot(onResult);
        }

        /// <summary>
        /// 紧急复位
        /// </summary>
        /// <param name="onResult"></param>
        public void EmergencyReboot(Action<ResultData<object>> onResult)
        {
            _rebootRepository?.EmergencyReboot(onResult);
        }
        #endregion

        #region 备机逻辑
        /// <summary>
        /// 获取备机控制开关状态
        /// </summary>
        /// <param name="onResult"></param>
        public void GetRebootSolution(Action<ResultData<RebootData>> onResult)
        {
            _rebootRepository?.GetRebootSolution(onResult);
        }

        /// <summary>
        /// 设置备机控制开关状态
        /// </summary>
        /// <param name="rebootData"></param>
        /// <param name="onResult"></param>
        public void SetRebootSolution(RebootData rebootData, Action<ResultData<RebootData>> onResult)
        {
            _rebootRepository?.SetRebootSolution(rebootData, onResult);
        }
        #endregion
    }
}
