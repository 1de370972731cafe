/*
 * Reaches a device's external peripherals (sensors, LoRa and RF settings) through that device's
 * external-device repository. The repository is set either from a device tree item or directly
 * from a device model, and calls made before that return without calling back. Most methods pass
 * the repository's result straight to the caller. The LoRa check reduces the result to a yes or
 * no. The RF methods split it into separate success and error callbacks, passing the data on
 * success and the result's code on failure.
 */
using Brireria.Base.Log;
using Brireria.Bll.Model.Device;
using brireria.Core.Device;
using brireria.Core.Device.Control.ExternalDevice;
using Brireria.Core.Device.Control.ExternalDevice.Model;
using Brireria.Core.Device.Control.TimeManager.Model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using System;
using System.Collections.Generic;

namespace Brireria.Bll.Device.Control
{
    public class ExternalDeviceService
    {
        private DeviceModel _deviceModel = null;
        private IExternalDeviceRepository _repository = null;

        /// <summary>
        /// This is the shared instance; because the constructor is public, any instance made with
        /// new holds its own device and repository, separate from this one.
        /// </summary>
        private static readonly ExternalDeviceService _instance = new ExternalDeviceService();
        public static ExternalDeviceService Instance
        {
            get { return _instance; }
        }

        public ExternalDeviceService()
        {

        }

        public void SetDeviceModel(TreeItemModel treeItemModel)
        {
            // Only device tree items change the target; other items keep the current repository.
            if (treeItemModel is TreeDeviceItemModel deviceModel)
            {
                NLogHelper.LogInfo("设置外设服务设备模型：" + deviceModel.Name);
                _deviceModel = deviceModel.DeviceModel;
                DeviceControlRepositories deviceControlRepositories = new DeviceControlRepositories(_deviceModel);
                _repository = deviceControlRepositories.ExternalDeviceRepository;
            }
        }

        public void SetDeviceModel(DeviceModel deviceModel)
        {
            // Unlike the tree-item overload, this sets the device with no type check and no log
            // entry.
            _deviceModel = deviceModel;
            DeviceControlRepositories deviceControlRepositories = new DeviceControlRepositories(_deviceModel);
            _repository = deviceControlRepositories.ExternalDeviceRepository;
        }
        /// <summary>
        /// 获取传感器列表
        /// </summary>
        /// <param name="onResult"></param>
        public void GetMFNSensorInfo(Action<ResultData<List<MFNSensorList>>> onResult)
        {
            _repository?.GetMFNSensorInfo(onResult);
        }

        /// <summary>
        /// 判断是否支持lora
        /// </summary>
        /// <param name="isSupport"></param>
        public void IsSupportLora(Action<bool> isSupport)
        {
            _repository?.IsSupportLora(loraInfo =>
            {
                // Support is reported only when the request succeeded and its data says the module
                // exists. A null result, a failed request, null data or IsExisted false all give
                // false.
                if (loraInfo != null && loraInfo.IsSuccess)
                {
                    var info = loraInfo.Data;
                    if (info != null && info.IsExisted)
                    {
                        isSupport(true);
                        // Returning here keeps isSupport from being called a second time with
                        // false.
                        return;
                    }
                }
                isSupport(false);
            });
        }

        /// <summary>
        /// 获取rf参数
        /// </summary>
        /// <param name="onGetSuccess"></param>
        /// <param name="onGetError"></param>
        public void GetRFInfo(Action<RFManageInfo> onGetSuccess, Action<object> onGetError)
        {
            _repository?.GetRFInfo(result =>
            {
                if (result.IsSuccess)
                {
                    // On success the data object is handed on, and it may itself be null.
                    onGetSuccess(result?.Data);
                }
                else
                {
                    // On failure only the result code reaches onGetError, as an object, and the
                    // data is dropped.
                    onGetError(result.Code);
                }
            });
        }

        /// <summary>
        /// 设置rf参数
        /// </summary>
        /// <param name="rfManageInfo"></param>
        /// <param name="onSetRfSuccess"></param>
        /// <param name="onSetError"></param>
        public void SetRFInfo(RFManageInfo rfManageInfo, Action<object> onSetRfSuccess, Action<object> onSetError)
        {
            _repository?.SetRFInfo(rfManageInfo, result =>
            {
                if (result.IsSuccess)
                {
                    // On success the caller gets the data the device returned, not the
                    // rfManageInfo that was sent.
                    onSetRfSuccess(result.Data);
                }
                else
                {
                    onSetError(result.Code);
                }
            });
        }

        /// <summary>
        /// 获取传感器配置信息
        /// </summary>
        /// <param name="onResult"></param>
        public void GetSensorInfo(Action<ResultData<SensorList>> onResult)
        {
            _repository?.GetSensorInfo(onResult);
        }

        /// <summary>
        /// 设置传感器配置信息
        /// </summary>
        /// <param name="onResult"></param>
        public void SetSensorInfo(SensorList reqData, Action<ResultData<SensorList>> onResult)
        {
            _repository?.SetSensorInfo(reqData, onResult);
        }

        /// <summary>
        /// 获取传感器升级配置信息
        /// </summary>
        /// <param name="onResult"></param>
        public void GetSensorPath(Action<ResultData<SensorCheckPath>> onResult)
        {
            _repository?.GetSensorPath(onResult);
        }

        /// <summary>
        /// 设置传感器升级配置信息
        /// </summary>
        /// <param name="onResult"></param>
        public void SetSensorUpdateConfig(SensorUpdateConfig reqData, Action<ResultData<SensorUpdateConfig>> onResult)
        {
            _repository?.SetSensorUpdateConfig(reqData, onResult);
        }



    }
}
