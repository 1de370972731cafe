using Brireria.Bll.Device.Maintenance;
using Brireria.Bll.Model.Upgrade;
using brireria.Core.Device.Model.Auth;
using brireria.Core.Device.Model.Device;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The device page's view models are WPF throughout (DeviceListService builds a
    /// DispatcherTimer); the local upgrade check the upgrade page runs per device is not.
    /// </summary>
    public class UIDeviceTests
    {
        private static DeviceModel T1(string systemVersion) => new DeviceModel
        {
            Sn = "SN1", ProductName = "T1", DeviceType = DeviceType.VirtualDevice,
            Version = new FirmwareVersionInfo { SystemVersion = systemVersion }
        };

        private static Task<CheckIsCanUpgradeResult> Check(DeviceModel device, string package, params string[] products) =>
            new UpgradeExecuter(device).CheckIsCanUpgrade(package, "{}", true, products.ToList());

        [Fact]
        public async Task DeviceOnTransitionalVersionGoesOnToTheDevicesOwnCheck()
        {
            // The demo terminal answers the feasibility check with false.
            Assert.Equal(CheckIsCanUpgradeResult.FeasibilityVerificationError, await Check(T1("TAURUSV020300"), "TAURUSV020400", "T1"));
        }

        [Fact]
        public async Task PackageForAnotherProductIsRefused()
        {
            Assert.Equal(CheckIsCanUpgradeResult.ProductNotSupported, await Check(T1("TAURUSV020300"), "TAURUSV020400", "T2"));
        }

        [Fact]
        public async Task DeviceBelowTransitionalVersionCannotTakeNewerPackage()
        {
            Assert.Equal(CheckIsCanUpgradeResult.VersionLower, await Check(T1("TAURUSV020200"), "TAURUSV020400", "T1"));
        }
    }
}
