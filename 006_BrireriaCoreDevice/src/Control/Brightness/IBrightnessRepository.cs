using brireria.Core.Device.Control.Brightness.Model;
using brireria.Core.Device.Model.Protocol;
using System;

namespace brireria.Core.Device.Control.Brightness
{
    /// <summary>
    /// 亮度仓库接口
    /// </summary>
    public interface IBrightnessRepository
    {
        #region 亮度
        /// <summary>
        /// 获取亮度控制类型信息
        /// </summary>
        /// <param name="onResult">回调</param>
        public void GetModel(Action<ResultData<BrightnessMode>> onResult);

        /// <summary>
        /// 设置亮度控制模式
        /// </summary>
        /// <param name="model"></param>
        /// <param name="onResult"></param>
        public void SetModel(BrightnessMode model, Action<ResultData<BrightnessMode>> onResult);

        /// <summary>
        /// 屏幕亮度实体
        /// </summary>
        /// <param name="onResult">回调</param>
        public void GetScreenBrightness(Action<ResultData<BrightValue>> onResult);

        /// <summary>
        /// 设置屏幕亮度实体
        /// </summary>
        /// <param name="onResult">回调</param>
        public void SetScreenBrightness(BrightValue brightValue, Action<ResultData<BrightValue>> onResult);

        /// <summary>
        /// 获取光敏显示阈值和默认亮度
        /// </summary>
        /// <param name="onResult">回调</param>
        public void GetBrightnessAcquicent(Action<ResultData<BrightnessAcquicent>> onResult);
        /// <summary>
        /// 设置设置光敏显示阈值和默认亮度
        /// </summary>
        /// <param name="brightnessAcquicent"></param>
        /// <param name="onResult"></param>
        public void SetBrightnessAcquicent(BrightnessAcquicent brightnessAcquicent, Action<ResultData<BrightnessAcquicent>> onResult);


        #region 亮度调节方案
        /// <summary>
        /// 获取亮度调节方案
        /// </summary>
        public void GetAutoAdjustSolution(Action<ResultData<AutoBrightSolution>> onResult);

        /// <summary>
        /// 设置亮度调节方案
        /// </summary>
        /// <param name="policy"></param>
        /// <param name="onResult"></param>
        public void SetAutoAdjustSolution(AutoBrightSolution policy, Action<ResultData<AutoBrightSolution>> onResult);

        /// <summary>
        /// 获取定时亮度调节方案
        /// </summary>
        /// <param name="onResult"></param>
        public void GetTimesAdjustSolution(Action<ResultData<TimesBrightSolution>> onResult);

        /// <summary>
        /// 设置定时亮度调节方案
        /// </summary>
        /// <param name="policy"></param>
        /// <param name="onResult"></param>
        public void SetTimesAdjustSolution(TimesBrightSolution policy, Action<ResultData<TimesBrightSolution>> onResult);

        #endregion

        #endregion
    }
}
