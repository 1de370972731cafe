/*
 * Base brightness repository that carries out the screen brightness and environment-argument calls
 * over the gateway and leaves brightness mode and policy calls to subclasses. Each shown request
 * sends the DeviceModel held by the base repository together with a route. The gateway callback
 * hands the result to the caller's onResult unchanged, and a null onResult is skipped. The same
 * route is used for reading and writing, with GET for reads and POST for writes.
 */
using brireria.Core.Device.Control.Brightness.Model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;
using System;

namespace brireria.Core.Device.Control.Brightness
{
    public abstract class BrightnessCommonRepository : BaseRepository, IBrightnessRepository
    {
        /// <summary>
        /// Mode and policy calls are abstract because subclasses choose their own routes and their
        /// own wire models for them.
        /// </summary>
        public abstract void GetModel(Action<ResultData<Model.BrightnessMode>> onResult);

        public abstract void SetModel(Model.BrightnessMode model, Action<ResultData<Model.BrightnessMode>> onResult);

        public abstract void GetAutoAdjustSolution(Action<ResultData<AutoBrightSolution>> onResult);

        public abstract void SetAutoAdjustSolution(AutoBrightSolution policy, Action<ResultData<AutoBrightSolution>> onResult);

        public abstract void GetTimesAdjustSolution(Action<ResultData<TimesBrightSolution>> onResult);

        public abstract void SetTimesAdjustSolution(TimesBrightSolution policy, Action<ResultData<TimesBrightSolution>> onResult);

        /// <summary>
        /// The device model given here is what every request in this class sends as
        /// this.DeviceModel.
        /// </summary>
        public BrightnessCommonRepository(DeviceModel deviceModel) : base(deviceModel) { }

        /// <summary>
        /// 亮度调节-获取屏幕亮度
        /// </summary>
        /// <param name="onResult"></param>
        public virtual void GetScreenBrightness(Action<ResultData<BrightValue>> onResult)
        {
            // GET on the v1 brightness route, with the callback passing the typed result straight
            // through without any mapping.
            GatewayProtocol.Instance.GetAsync<BrightValue>(new GatewayProtocolCallBack<BrightValue>((result) =>
            {
                onResult?.Invoke(result);
            }), this.DeviceModel, "/terminal/core/v1/brightness");
        }

        /// <summary>
        /// 亮度调节-设置屏幕亮度
        /// </summary>
        /// <param name="brightValue"></param>
        /// <param name="onResult"></param>
        public virtual void SetScreenBrightness(BrightValue brightValue, Action<ResultData<BrightValue>> onResult)
        {
            // POST on the same route as the read, with brightValue as the body and null for the
            // argument before it.
            GatewayProtocol.Instance.PostAsync<BrightValue>(new GatewayProtocolCallBack<BrightValue>((result) =>
            {
                onResult?.Invoke(result);
            }), this.DeviceModel, "/terminal/core/v1/brightness", null, brightValue);
        }

        /// <summary>
        /// Reads the brightness environment arguments from the env/arg route, which
        /// SetBrightnessAcquicent also writes to.
        /// </summary>
        public virtual void GetBrightnessAcquicent(Action<ResultData<BrightnessAcquicent>> onResult)
        {
            GatewayProtocol.Instance.GetAsync<BrightnessAcquicent>(new GatewayProtocolCallBack<BrightnessAcquicent>((result) =>
            {
                onResult?.Invoke(result);
            }), this.DeviceModel, "/terminal/core/v1/brightness/env/arg");
        }

        public virtual void SetBrightnessAcquicent(BrightnessAcquicent brightnessAcquicent, Action<ResultData<BrightnessAcquicent>> onResult)
        {
            // The body is the given object as is; nothing is checked locally before it is posted.
            GatewayProtocol.Instance.PostAsync<BrightnessAcquicent>(new GatewayProtocolCallBack<BrightnessAcquicent>((result) =>
            {
                onResult?.Invoke(result);
            }), this.DeviceModel, "/terminal/core/v1/brightness/env/arg", null, brightnessAcquicent);
        }
    }
}
