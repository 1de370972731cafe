/*
 * Forwards screen-brightness requests for one selected device to that device's brightness
 * repository, through a single shared instance reached via Instance. SetDeviceModel must run
 * first, because it builds the repository from the tree item's device model. Until it has run,
 * every get and set call finds the repository null and returns without doing anything, so its
 * onResult callback is never invoked. Each call passes its callback straight through, so results
 * arrive however and whenever the repository delivers them. Selecting another device replaces the
 * repository, and all later calls go to that device.
 */
using Brireria.Base.Log;
using Brireria.Base.Network.Http.Interface;
using Brireria.Bll.Model.Device;
using brireria.Core.Device;
using brireria.Core.Device.Control.Brightness;
using brireria.Core.Device.Control.Brightness.Model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using System;

namespace Brireria.Bll.Device.Control
{
    /// <summary>
    /// 屏幕亮度的业务处理逻辑
    /// </summary>
    public class BrightnessService
    {
        /// <summary>
        /// Created once when the class is first used, and the private constructor keeps callers
        /// from making others, so all callers share the same selected device.
        /// </summary>
        private static readonly BrightnessService _instance = new BrightnessService();
        /// <summary>
        /// Null until a device item is set; every forwarding method reaches it with ?. and skips
        /// the request while it is null.
        /// </summary>
        private IBrightnessRepository _brightnessRepository = null;
        private DeviceModel _deviceModel = null;
        public static BrightnessService Instance
        {
            get { return _instance; }
        }

        private BrightnessService()
        {
        }

        /// <summary>
        /// 设置接口请求的前缀
        /// </summary>
        /// <param name="treeItemModel"></param>
        public void SetDeviceModel(TreeItemModel treeItemModel)
        {
            // Only device nodes are accepted; any other tree item, or null, fails the pattern test
            // and leaves the previous device and repository in place.
            if (treeItemModel is TreeDeviceItemModel deviceItemModel)
            {
                NLogHelper.LogInfo("设置设备的亮度参数：" + deviceItemModel.Name);
                _deviceModel = deviceItemModel.DeviceModel;
                // A new repository set is built on every call, so the brightness repository always
                // belongs to the device just selected.
                DeviceControlRepositories deviceControlRepositories = new DeviceControlRepositories(_deviceModel);
                _brightnessRepository = deviceControlRepositories.BrightnessRepository;
            }
        }

        /// <summary>
        /// 获取当前亮度设置的模式：自动/定时/阳光追踪
        /// </summary>
        /// <param name="onResult"></param>
        /// <returns></returns>
        public void GetModel(Action<ResultData<BrightnessMode>> onResult)
        {
            // If no device has been set, nothing is requested and onResult is not called, so a
            // caller waiting on it gets no reply.
            _brightnessRepository?.GetModel(onResult);
        }

        /// <summary>
        /// 修改亮度设置的模式：自动/定时/光照感应调节策略
        /// </summary>
        /// <param name="model"></param>
        /// <param name="onResult"></param>
        /// <returns></returns>
        public void SetModel(BrightnessMode model, Action<ResultData<BrightnessMode>> onResult)
        {
            // The chosen mode is passed on as is, and the callback receives the mode the
            // repository reports back.
            _brightnessRepository?.SetModel(model, onResult);
        }

        /// <summary>
        /// 获取屏幕亮度
        /// </summary>
        /// <param name="onResult"></param>
        /// <returns></returns>
        public void GetScreenBrightness(Action<ResultData<BrightValue>> onResult)
        {
            _brightnessRepository?.GetScreenBrightness(onResult);
        }

        /// <summary>
        /// 修改屏幕亮度值
        /// </summary>
        /// <param name="brightValue"></param>
        /// <param name="onResult"></param>
        public void SetScreenBrightness(BrightValue brightValue, Action<ResultData<BrightValue>> onResult)
        {
            _brightnessRepository?.SetScreenBrightness(brightValue, onResult);
        }

        /// <summary>
        /// 获取亮度感应的数据
        /// </summary>
        /// <param name="onResult"></param>
        public void GetBrightnessAcquicent(Action<ResultData<BrightnessAcquicent>> onResult)
        {
            _brightnessRepository?.GetBrightnessAcquicent(onResult);
        }

        /// <summary>
        ///  修改亮度感应的数据
        /// </summary>
        /// <param name="brightValue"></param>
        /// <param name="onResult"></param>
        public void SetBrightnessAcquicent(BrightnessAcquicent brightValue, Action<ResultData<BrightnessAcquicent>> onResult)
        {
            _brightnessRepository?.SetBrightnessAcquicent(brightValue, onResult);
        }

        /// <summary>
        /// 获取光照感应策略
        /// </summary>
        /// <param name="onResult"></param>
        public void GetAutoAdjustSolution(Action<ResultData<AutoBrightSolution>> onResult)
        {
            _brightnessRepository?.GetAutoAdjustSolution(onResult);
        }

        /// <summary>
        /// 修改光照感应策略
        /// </summary>
        /// <param name="policy"></param>
        /// <param name="onResult"></param>
        public void SetAutoAdjustSolution(AutoBrightSolution policy, Action<ResultData<AutoBrightSolution>> onResult)
        {
            _brightnessRepository?.SetAutoAdjustSolution(policy, onResult);
        }

        /// <summary>
        /// 获取定时亮度调节策略
        /// </summary>
        /// <param name="onResult"></param>
        public void GetTimesAdjustSolution(Action<ResultData<TimesBrightSolution>> onResult)
        {
            _brightnessRepository?.GetTimesAdjustSolution(onResult);
        }

        /// <summary>
        /// 修改定时亮度调节策略，setTimingSensitiveMode 注意enable和startValue这两个字段传0就行，josn里面还是按接口要求必选就行
        /// </summary>
        /// <param name="policy"></param>
        /// <param name="onResult"></param>
        public void SetTimesAdjustSolution(TimesBrightSolution policy, Action<ResultData<TimesBrightSolution>> onResult)
        {
            // The policy is passed on unchanged; this method sets no fields itself, so any zero
            // values described above must already be in policy.
            _brightnessRepository?.SetTimesAdjustSolution(policy, onResult);
        }
    }
}
