/*
 * Runs the OTA flow against gateway endpoints under /terminal/emergency/v1/upgrade: check the
 * version, start the upgrade and read its state. Each call goes through the GatewayProtocol
 * singleton with this device model. Its callback turns the response into ResultData: Success with
 * the parsed data, or Error with the response code and original message. The version and status
 * queries send the shared DEFAULT_PARAMETER, while the start request sends a single "param" entry
 * instead.
 */
using System.Collections.Generic;

using Brireria.Base.Utils.Helper;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using Brireria.Core.Device.Model.Upgrade;
using brireria.Core.Device.Protocol;

namespace Brireria.Core.Device.Control.Upgrade.Online;

internal class GatewayOtaUpgradeRepository(DeviceModel deviceModel) : BaseOtaUpgradeRepository(deviceModel), IOtaUpgradeRespository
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
        }), DeviceModel, "/terminal/emergency/v1/upgrade/ota/version", IOtaUpgradeRespository.DEFAULT_PARAMETER);
    }

    public void GetUpgradeState(Action<ResultData<OtaUpgradeState>> action)
    {

        // Uses GetAsyncV2, whereas DetectVersion uses GetAsync; action is invoked without a null
        // check, so it must not be null.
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
        }), DeviceModel, "/terminal/emergency/v1/upgrade/status", IOtaUpgradeRespository.DEFAULT_PARAMETER);
    }

    //API文档只有tcp的在线升级, 实际应用时改用的http方式

    public void SendOtaUpgrade(string pageUrl, Action<ResultData<SendOtaUpgradeResult>> onResult)
    {
        // pageUrl is wrapped in SendOtaUpgradeRequest and serialized as indented JSON, and that
        // whole text becomes the only "param" value passed to PutAsync.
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
