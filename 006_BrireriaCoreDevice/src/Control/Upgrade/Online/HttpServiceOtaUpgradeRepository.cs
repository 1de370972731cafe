/*
 * Runs the same three-step OTA flow through GatewayProtocol, but the version check goes to
 * /api/system/ota/detectVersion and the status query to /api/system/ota/checkUpgradeStatus.
 * Starting the upgrade still goes through PutAsync to /terminal/emergency/v1/upgrade/ota. Results
 * reach callers only through the callbacks: Success with the parsed data, or Error with res.Code
 * and res.OriginalMessage.
 */
using Brireria.Base.Utils.Helper;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using Brireria.Core.Device.Model.Upgrade;
using brireria.Core.Device.Protocol;

namespace Brireria.Core.Device.Control.Upgrade.Online;

internal class HttpServiceOtaUpgradeRepository(DeviceModel deviceModel) : BaseOtaUpgradeRepository(deviceModel), IOtaUpgradeRespository
{
    public void DetectVersion(Action<ResultData<OtaCheckVersionResult>> onResult)
    {
        GatewayProtocol.Instance.GetAsync<OtaCheckVersionResult>(new GatewayProtocolCallBack<OtaCheckVersionResult>(res =>
        {
            if (res.IsSuccess)
            {
                onResult?.Invoke(ResultData<OtaCheckVersionResult>.Success(res.Data));
            }
            else
            {
                onResult?.Invoke(ResultData<OtaCheckVersionResult>.Error(res.Code, res.OriginalMessage));
            }
        }), DeviceModel, "/api/system/ota/detectVersion", IOtaUpgradeRespository.DEFAULT_PARAMETER);
    }

    public void GetUpgradeState(Action<ResultData<OtaUpgradeState>> action)
    {
        // Uses GetAsyncV2, whereas the version check uses GetAsync; action must not be null
        // because it is invoked without a check.
        GatewayProtocol.Instance.GetAsyncV2<OtaUpgradeState>(new GatewayProtocolCallBack<OtaUpgradeState>(res =>
        {
            if (res.IsSuccess)
            {
                action(ResultData<OtaUpgradeState>.Success(res.Data));
            }
            else
            {
                action(ResultData<OtaUpgradeState>.Error(res.Code, res.OriginalMessage));
            }
        }), DeviceModel, "/api/system/ota/checkUpgradeStatus", IOtaUpgradeRespository.DEFAULT_PARAMETER);
    }

    //API文档只有tcp的在线升级, 实际应用时改用的http方式

    public void SendOtaUpgrade(string pageUrl, Action<ResultData<SendOtaUpgradeResult>> onResult)
    {
        // Indented JSON of SendOtaUpgradeRequest(pageUrl) is sent as the only "param" value, with
        // no DEFAULT_PARAMETER entries.
        string json = iJsonConvert.SerializeObject(new SendOtaUpgradeRequest(pageUrl), Newtonsoft.Json.Formatting.Indented);
        GatewayProtocol.Instance.PutAsync<SendOtaUpgradeResult>(new GatewayProtocolCallBack<SendOtaUpgradeResult>(res =>
        {
            if (res.IsSuccess)
            {
                onResult?.Invoke(ResultData<SendOtaUpgradeResult>.Success(res.Data));
            }
            else
            {
                onResult?.Invoke(ResultData<SendOtaUpgradeResult>.Error(res.Code, res.OriginalMessage));
            }
        }), DeviceModel, "/terminal/emergency/v1/upgrade/ota", new Dictionary<string, string> { { "param", json } });
    }
}
