/*
 * Answers every OTA request with fixed results and makes no network call. DetectVersion reports a
 * zip package whose version equals the device's current OS version, and SendOtaUpgrade reports
 * success. GetUpgradeState imitates a restart: it marks the device Offline after 3 s and
 * OnlineLogged 5 s later, then reports progress 100. GetOnlineUpgradePackage reports failure.
 */
using Brireria.Base.Utils.Helper;
using brireria.Core.Device;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using Brireria.Core.Device.Model.Upgrade;
using brireria.Core.Device.Protocol;

namespace Brireria.Core.Device.Control.Upgrade.Online;

internal class DemoOtaUpgradeRepository(DeviceModel deviceModel) : BaseOtaUpgradeRepository(deviceModel), IOtaUpgradeRespository
{
    public override void GetOnlineUpgradePackage(string node, Action<ResultData<GetUpgradePackageResult>> getUpgradePackageResultAction)
    {
        // Reports failure with the fixed code -700.
        getUpgradePackageResultAction(ResultData<GetUpgradePackageResult>.Error(-700));
    }

    public void DetectVersion(Action<ResultData<OtaCheckVersionResult>> onResult)
    {
        // Passed to ToUiThread rather than invoked directly; Version is null when
        // DeviceModel.Version is null.
        ToUiThread(onResult, ResultData<OtaCheckVersionResult>.Success(new OtaCheckVersionResult
        {
            Code = 0,
            Data = new VersionResult
            {
                Description = "",
                PkgType = "zip",
                Size = 0,
                Url = "https://downloads.example/ota/package_1.0.0.zip",
                Version = DeviceModel.Version?.OsVersion
            }
        }));
    }

    public void GetUpgradeState(Action<ResultData<OtaUpgradeState>> action)
    {
        // Runs in the background and returns at once; action fires about 8 s later without going
        // through ToUiThread, after both status changes have been pushed to DeviceManager.
        TaskAsyncHelper.RunAsync(async () =>
        {
            await Task.Delay(3000);
            DeviceManager.Instance.UpdateDeviceStatusInfo(DeviceModel.Sn, new DeviceUpdateModel(DeviceStatus.Offline));
            await Task.Delay(5000);
            DeviceManager.Instance.UpdateDeviceStatusInfo(DeviceModel.Sn, new DeviceUpdateModel(DeviceStatus.OnlineLogged));
            action(ResultData<OtaUpgradeState>.Success(new OtaUpgradeState
            {
                Progress = 100,
                Status = 0,
                Stage = 3
            }));
        });

    }



    public void SendOtaUpgrade(string pageUrl, Action<ResultData<SendOtaUpgradeResult>> onResult)
    {
        ToUiThread(onResult, ResultData<SendOtaUpgradeResult>.Success(new SendOtaUpgradeResult
        {
            Code = 0,
            Des = "success",
            Msg = "success"
        }));
    }
}
