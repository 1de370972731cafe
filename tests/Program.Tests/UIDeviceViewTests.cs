using Brireria.Bll.Device.Maintenance;
using Brireria.Bll.Model.Upgrade;
using Brireria.UI.Device.Models.Upgrade;
using brireria.Core.Device.Model.Auth;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Protocol;
using TerminalStandIn;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The jobs the device screens now reach, beneath their view models (which need WPF): the
    /// downgrade the upgrade page runs when it is opened with LocalDegrade, and the upgrade rows the
    /// upgrading page and the page's return find by SN.
    /// </summary>
    [Collection(nameof(DeviceTests))]
    public class UIDeviceViewTests
    {
        [Fact]
        public async Task DowngradeNeedsTheDemoteCapability()
        {
            var device = new DeviceModel { Sn = "SN1", ProductName = "T1", DeviceType = DeviceType.VirtualDevice };
            Assert.Equal(CheckIsCanUpgradeResult.None, await new DegradeExecuter(device).CheckIsCanDegrade("{}", ["T1"]));

            device.SFConfig = new SupportedFunctionConfig("1");
            device.SFConfig.ConfigInfo.Demote = new Demote { IsSupport = true, IsReportWs = true };
            Assert.NotEqual(CheckIsCanUpgradeResult.None, await new DegradeExecuter(device).CheckIsCanDegrade("{}", ["T1"]));
        }

        [Fact]
        public void UpgradeRowIsFoundBySnOnlyWhileItsUpgradeRuns()
        {
            var service = UpgradeService.Instance;
            var row = new UpgradeDeviceModel(new DeviceModel { Sn = "UPGRADING-1" }, null) { UpgradeState = UpgradeState.Waiting };
            service.UpgradeDeviceList.Add(row);
            try
            {
                Assert.True(service.IsDeviceUpgrading("UPGRADING-1"));
                Assert.False(service.IsDeviceUpgrading("UPGRADING-2"));
                service.RecordClosingState();
                Assert.True(service.HasUpgradingDevicesWhenClosed);

                row.UpgradeState = UpgradeState.Started;
                Assert.True(service.IsDeviceUpgrading("UPGRADING-1"));
                Assert.False(UpgradeState.Started.IsUpgradeComplete());

                row.UpgradeState = UpgradeState.UpgradeSuccessed;
                Assert.False(service.IsDeviceUpgrading("UPGRADING-1"));
                service.RecordClosingState();
                Assert.False(service.HasUpgradingDevicesWhenClosed);
            }
            finally
            {
                service.UpgradeDeviceList.Remove(row);
                service.ClearClosingState();
            }
        }
    }

    /// <summary>
    /// ChangePasswordViewModel's confirm goes through DeviceListService.ChangePwd to the auth
    /// repository's callback form, which posts through WPF; this is its path and request model.
    /// </summary>
    [Collection(nameof(EndToEndTests))]
    public class UIDevicePasswordTests
    {
        [Fact]
        public async Task PasswordChangeNeedsTheOldPasswordAndThenTheNewOneLogsIn()
        {
            var data = Directory.CreateTempSubdirectory().FullName;
            var terminal = await TerminalHost.StartAsync(new TerminalOptions { DataFolder = data });
            try
            {
                var device = EndToEndTests.Terminal(await EndToEndTests.Login("123456"));
                device.user = "admin";

                Assert.False((await Change(device, "654321", "Abc12345!")).IsSuccess);
                Assert.True((await Change(device, "123456", "Abc12345!")).IsSuccess);
                Assert.Null(await EndToEndTests.Login("123456"));
                Assert.NotNull(await EndToEndTests.Login("Abc12345!"));
            }
            finally
            {
                await terminal.DisposeAsync();
                Directory.Delete(data, true);
            }
        }

        private static Task<brireria.Core.Device.Model.Protocol.ResultData<object>> Change(DeviceModel device, string oldPwd, string newPwd) =>
            GatewayProtocol.Instance.PutTask<object>(device, "/terminal/core/v1/login/account/modify", null, new ChangePwdReqData(device.user, oldPwd, newPwd));
    }
}
