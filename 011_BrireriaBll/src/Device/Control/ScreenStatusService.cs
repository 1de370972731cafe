/*
 * Shared screen-status front end for one device at a time: SetDeviceModel picks the device from a
 * tree item, after which get and set calls for the display mode, the on/off state and the timed
 * on/off plan are forwarded to that device's repository with the caller's callback.
 */
using Brireria.Base.Log;
using Brireria.Bll.Model.Device;
using brireria.Core.Device;
using brireria.Core.Device.Control.ScreenStatus;
using brireria.Core.Device.Control.ScreenStatus.Model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;

namespace Brireria.Bll.Device.Control
{
    public class ScreenStatusService
    {
        private static readonly ScreenStatusService _instance = new ScreenStatusService();
        /// <summary>
        /// Stays null until a device tree item is set; the null-conditional calls then skip the
        /// request and the callback never fires.
        /// </summary>
        private IScreenStatusRepository _screenStatusRepository; 
        private DeviceModel? _deviceModel;

        public static ScreenStatusService Instance { get { return _instance; } }

        /// <summary>
        /// Private constructor, so Instance is the only object.
        /// </summary>
        private ScreenStatusService()
        {
        }

        /// <summary>
        /// Only a TreeDeviceItemModel changes anything; any other tree item, or null, leaves the
        /// current device and repository as they were. Each accepted item builds a fresh
        /// DeviceControlRepositories and keeps only its screen-status repository.
        /// </summary>
        public void SetDeviceModel(TreeItemModel treeItemModel)
        {
            if (treeItemModel is TreeDeviceItemModel tree)
            {
                NLogHelper.LogInfo("设置设备的屏幕状态参数：" + tree.Name);
                _deviceModel = tree.DeviceModel;
                DeviceControlRepositories deviceControlRepositories = new DeviceControlRepositories(_deviceModel);
                _screenStatusRepository = deviceControlRepositories.ScreenStatusRepository;
            }
        }

        /// <summary>
        /// 获取屏幕状态
        /// </summary>
        /// <param name="onResult"></param>
        public void GetModel(Action<ResultData<ScreenStatusMode>> onResult)
        {
            _screenStatusRepository?.GetModel(onResult);
        }

        /// <summary>
        /// 设置屏幕状态
        /// </summary>
        /// <param name="model"></param>
        /// <param name="onResult"></param>
        public void SetModel(ScreenStatusMode model, Action<ResultData<ScreenStatusMode>> onResult)
        {
            _screenStatusRepository?.SetModel(model, onResult);
        }

        /// <summary>
        /// 获取屏幕开关状态
        /// </summary>
        /// <param name="onResult"></param>
        public void GetScreenState(Action<ResultData<ScreenStatusData>> onResult)
        {
            _screenStatusRepository?.GetScreenState(onResult);
        }

        /// <summary>
        /// 设置屏幕开关状态
        /// </summary>
        /// <param name="state"></param>
        /// <param name="onResult"></param>
        public void SetScreenState(ScreenStatusData state, Action<ResultData<ScreenStatusData>> onResult)
        {
            _screenStatusRepository?.SetScreenState(state, onResult);
        }

        /// <summary>
        /// 获取定时屏幕开关方案数据
        /// </summary>
        /// <param name="onResult"></param>
        public void GetTimingScreenState(Action<ResultData<ScreenStatusSolution>> onResult)
        {
            _screenStatusRepository?.GetTimingScreenState(onResult);
        }

        /// <summary>
        /// 下发定时屏幕开关方案数据
        /// </summary>
        /// <param name="onResult"></param>
        public void SetTimingScreenState(ScreenStatusSolution solution, Action<ResultData<object>> onResult)
        {
            // Unlike the other setters here, the callback carries no typed data back.
            _screenStatusRepository?.SetTimingScreenState(solution, onResult);
        }
    }
}
