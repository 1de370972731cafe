/*
 * Stands in for a real brightness device: every call succeeds at once and hands its result to the
 * callback through the base class's ToUiThread, with no device traffic. Getters return fixed
 * defaults and setters echo back the object they were given. Nothing is stored, so a later get
 * still returns the default.
 */
using brireria.Core.Device.Control.Brightness.Model;
using brireria.Core.Device.Control.CommonModel;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;

namespace brireria.Core.Device.Control.Brightness
{
    public class DemoBrightnessRepository : BrightnessCommonRepository
    {
        public DemoBrightnessRepository(DeviceModel deviceModel) : base(deviceModel)
        {
        }

        /// <summary>
        /// Reports manual adjustment; BrightnessMode's setter also writes the matching mode string.
        /// </summary>
        public override void GetModel(Action<ResultData<BrightnessMode>> onResult)
        {
            BrightnessMode brightnessMode = new BrightnessMode()
            {
                AdjustModel = CommonEnum.AdjustModel.MANUALLY
            };
            ToUiThread(onResult, ResultData<BrightnessMode>.Success(brightnessMode));
        }

        public override void SetModel(BrightnessMode model, Action<ResultData<BrightnessMode>> onResult)
        {
            ToUiThread(onResult, ResultData<BrightnessMode>.Success(model));
        }

        public override void GetAutoAdjustSolution(Action<ResultData<AutoBrightSolution>> onResult)
        {
            // A fresh AutoBrightSolution carries that class's constructor defaults: an empty
            // segment list and optical failure off at 50.
            ToUiThread(onResult, ResultData<AutoBrightSolution>.Success(new AutoBrightSolution()));
        }

        public override void SetAutoAdjustSolution(AutoBrightSolution policy, Action<ResultData<AutoBrightSolution>> onResult)
        {
            ToUiThread(onResult, ResultData<AutoBrightSolution>.Success(policy));
        }

        public override void GetTimesAdjustSolution(Action<ResultData<TimesBrightSolution>> onResult)
        {
            // A default times solution with an empty condition list.
            ToUiThread(onResult, ResultData<TimesBrightSolution>.Success(new TimesBrightSolution()));
        }

        public override void SetTimesAdjustSolution(TimesBrightSolution policy, Action<ResultData<TimesBrightSolution>> onResult)
        {
            ToUiThread(onResult, ResultData<TimesBrightSolution>.Success(policy));
        }

        public override void GetScreenBrightness(Action<ResultData<BrightValue>> onResult)
        {
            // Always a ratio of 50, whatever was last set.
            ToUiThread(onResult, ResultData<BrightValue>.Success(new BrightValue(50)));
        }

        public override void SetScreenBrightness(BrightValue brightValue, Action<ResultData<BrightValue>> onResult)
        {
            ToUiThread(onResult, ResultData<BrightValue>.Success(brightValue));
        }

        public override void GetBrightnessAcquicent(Action<ResultData<BrightnessAcquicent>> onResult)
        {
            // Period 5000 and count 5, passed to the BrightnessAcquicent constructor in that
            // order.
            ToUiThread(onResult, ResultData<BrightnessAcquicent>.Success(new BrightnessAcquicent(5000, 5)));
        }

        public override void SetBrightnessAcquicent(BrightnessAcquicent brightnessAcquicent, Action<ResultData<BrightnessAcquicent>> onResult)
        {
            ToUiThread(onResult, ResultData<BrightnessAcquicent>.Success(brightnessAcquicent));
        }
    }
}
