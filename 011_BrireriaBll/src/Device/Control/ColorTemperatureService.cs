/*
 * Forwards color temperature requests to the repository of the device picked with SetDeviceModel,
 * through one shared instance: reading the allowed range, getting the current value and setting
 * it. Until a device item is set the repository is null, and each call returns without invoking
 * its callback.
 */
using Brireria.Base.Log;
using Brireria.Base.Network.Tcp;
using Brireria.Bll.Model.Device;
using brireria.Core.Device;
using brireria.Core.Device.Control.ColorTemperature;
using brireria.Core.Device.Control.ColorTemperature.Model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using System;

namespace Brireria.Bll.Device.Control
{
    /// <summary>
    /// 屏幕亮度色温的业务处理逻辑
    /// </summary>
    public class ColorTemperatureService
    {
        private static readonly ColorTemperatureService _instance = new ColorTemperatureService();
        private IColorTemperatureRepository _colorTemperatureRepository = null;
        private DeviceModel _deviceModel = null;
        public static ColorTemperatureService Instance
        {
            get { return _instance; }
        }

        private ColorTemperatureService()
        {
        }

        /// <summary>
        /// 设置请求的前缀
        /// </summary>
        /// <param name="treeItemModel"></param>
        public void SetDeviceModel(TreeItemModel treeItemModel)
        {
            // Non-device tree items and null are ignored, keeping the earlier device if there was
            // one.
            if (treeItemModel is TreeDeviceItemModel deviceItemModel)
            {
                NLogHelper.LogInfo("设置色温的设备：" + deviceItemModel.Name);
                _deviceModel = deviceItemModel.DeviceModel;
                // Building the repositories from the device model ties every later request to that
                // device.
                DeviceControlRepositories deviceControlRepositories = new DeviceControlRepositories(_deviceModel);
                _colorTemperatureRepository = deviceControlRepositories.ColorTemperatureRepository;
            }
        }

        /// <summary>
        /// 获取色温参数范围
        /// </summary>
        /// <param name="onResult"></param>
        public void GetColorTemperatureRange(Action<ResultData<ColorTemperatureDataRange>> onResult)
        {
            // The range comes back only through onResult; nothing is cached here, so each call
            // asks the repository again.
            _colorTemperatureRepository?.GetColorTemperatureRange(onResult);
        }

        /// <summary>
        /// 获取色温
        /// </summary>
        /// <param name="onResult"></param>
        public void GetColorTemperature(Action<ResultData<ColorTemperatureData>> onResult)
        {
            _colorTemperatureRepository?.GetColorTemperature(onResult);
        }

        /// <summary>
        /// 设置色温
        /// </summary>
        /// <param name="colorTemperatureData"></param>
        /// <param name="onResult"></param>
        public void SetColorTemperature(ColorTemperatureData colorTemperatureData, Action<ResultData<ColorTemperatureData>> onResult)
        {
            // No range check happens here; the value goes to the repository exactly as the caller
            // built it.
            _colorTemperatureRepository?.SetColorTemperature(colorTemperatureData, onResult);
        }
    }
}
