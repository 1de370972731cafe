/*
 * Brightness repository that reads and writes the brightness mode through a v2 mode route, while
 * the auto and timing policies stay on v1 routes. GetModel fetches a BrightnessNewMode and copies
 * only AdjustModel into a BrightnessMode. It then rebuilds a success or error result that keeps
 * the original message, data and serial number. SetModel does the reverse copy before posting. The
 * policy getters and setters pass results straight through.
 */
using brireria.Core.Device.Control.Brightness.Model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;
using System;

namespace brireria.Core.Device.Control.Brightness
{
    public class BrightnessNewRepository : BrightnessCommonRepository
    {
        public BrightnessNewRepository(DeviceModel deviceModel) : base(deviceModel) { }

        public override void GetModel(Action<ResultData<Model.BrightnessMode>> onResult)
        {
            GatewayProtocol.Instance.GetAsync<BrightnessNewMode>(new GatewayProtocolCallBack<BrightnessNewMode>((result) =>
            {
                // Logs each response with the device serial number before mapping it;
                // DeviceModel?. keeps a null device from breaking the log line.
                Brireria.Base.Log.NLogHelper.LogInfo(Brireria.Base.Log.LogModuleType.DeviceManager, DeviceModel?.Sn + " 获取亮度模式 V2 msg:" + result.Message);
                ResultData<Model.BrightnessMode> mode;
                // A success needs both IsSuccess and non-null Data, so a reply marked successful
                // but carrying no data becomes an error result with result.Code.
                if (result.IsSuccess && result.Data != null)
                {
                    mode = ResultData<Model.BrightnessMode>.Success(new BrightnessMode()
                    {
                        AdjustModel = result.Data.AdjustModel
                    }, result.OriginalMessage, result.OriginalData, result.Sn);
                }
                else
                {
                    // The error result keeps the gateway's code, original message, data and serial
                    // number, so the caller still sees the failure details.
                    mode = ResultData<Model.BrightnessMode>.Error(result.Code, result.OriginalMessage, result.OriginalData, result.Sn);
                }
                onResult?.Invoke(mode);
            }), this.DeviceModel, "/terminal/core/v2/brightness/mode");
        }

        public override void SetModel(Model.BrightnessMode model, Action<ResultData<Model.BrightnessMode>> onResult)
        {
            // Only AdjustModel is copied into the v2 wire model, and a null model throws here
            // before any request is sent.
            var brightnessMode = new BrightnessNewMode()
            {
                AdjustModel = model.AdjustModel,
            };
            // The response is already typed as BrightnessMode, so no mapping back is needed,
            // unlike in GetModel.
            GatewayProtocol.Instance.PostAsync<Model.BrightnessMode>(new GatewayProtocolCallBack<Model.BrightnessMode>((result) =>
            {
                onResult?.Invoke(result);
            }), this.DeviceModel, "/terminal/core/v2/brightness/mode", null, brightnessMode);
        }

        public override void GetAutoAdjustSolution(Action<ResultData<AutoBrightSolution>> onResult)
        {
            // Auto-brightness policy is read from the v1 auto-policy route.
            GatewayProtocol.Instance.GetAsync<AutoBrightSolution>(new GatewayProtocolCallBack<AutoBrightSolution>((result) =>
            {
                onResult?.Invoke(result);
            }), this.DeviceModel, "/terminal/core/v1/brightness/auto-policy");
        }

        public override void SetAutoAdjustSolution(AutoBrightSolution policy, Action<ResultData<AutoBrightSolution>> onResult)
        {
            // POSTs the policy as the body to the same auto-policy route that the getter reads.
            GatewayProtocol.Instance.PostAsync<AutoBrightSolution>(new GatewayProtocolCallBack<AutoBrightSolution>((result) =>
            {
                onResult?.Invoke(result);
            }), this.DeviceModel, "/terminal/core/v1/brightness/auto-policy", null, policy);
        }

        public override void GetTimesAdjustSolution(Action<ResultData<TimesBrightSolution>> onResult)
        {
            // Timed brightness policy is read from the v1 timing-policy route.
            GatewayProtocol.Instance.GetAsync<TimesBrightSolution>(new GatewayProtocolCallBack<TimesBrightSolution>((result) =>
            {
                onResult?.Invoke(result);
            }), this.DeviceModel, "/terminal/core/v1/brightness/timing-policy");
        }

        public override void SetTimesAdjustSolution(TimesBrightSolution policy, Action<ResultData<TimesBrightSolution>> onResult)
        {
            // POSTs the timed policy as the body to the same timing-policy route that the getter
            // reads.
            GatewayProtocol.Instance.PostAsync<TimesBrightSolution>(new GatewayProtocolCallBack<TimesBrightSolution>((result) =>
            {
                onResult?.Invoke(result);
            }), this.DeviceModel, "/terminal/core/v1/brightness/timing-policy", null, policy);
        }
    }
}
