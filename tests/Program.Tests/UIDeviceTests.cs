using Brireria.Bll.Device.Maintenance;
using Brireria.Bll.Model.Upgrade;
using System.Reflection;
using System.Runtime.CompilerServices;
using brireria.Core.Device;
using brireria.Core.Device.DAL.DbAccess;
using brireria.Core.Device.Model.Auth;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;
using Brireria.Core.Device.Model.Upgrade;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The device page's view models are WPF throughout (DeviceListService builds a
    /// DispatcherTimer); the local upgrade check the upgrade page runs per device is not. The local
    /// upgrade itself (AbsUpgradeExecuter.Upgrade) runs only through repository callbacks that post
    /// through the WPF dispatcher (TaskAsyncHelper, ToUiThread), so it is not run here.
    /// </summary>
    [Collection(nameof(DeviceTests))]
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

        private sealed class OtaStateProbe(DeviceModel device) : UpgradeExecuter(device)
        {
            public UpdateType? Direction(string updateType) => CheckOtaUpgradeState(
                ResultData<OtaUpgradeState?>.Success(new OtaUpgradeState { Status = 0, Stage = 2, UpdateType = updateType }), (_, _) => { }).updateType;
        }

        /// <summary>
        /// A running OTA reported without a known update type leaves the direction open, so a
        /// resumed upgrade or downgrade goes on polling (AbsUpgradeExecuter.CheckIsGetOTAUpgradeState).
        /// </summary>
        [Fact]
        public void OtaStateWithoutUpdateTypeLeavesTheDirectionOpen()
        {
            var probe = new OtaStateProbe(T1("TAURUSV020300"));
            Assert.Null(probe.Direction(null));
            Assert.Null(probe.Direction("unknown"));
            Assert.Equal(UpdateType.DEMOTE, probe.Direction("DEMOTE"));
        }

        /// <summary>
        /// The rule beneath the tree's rename and add-group checks (DeviceListService.CheckGroupNameExists):
        /// a name is taken only by another group of the same parent and type.
        /// </summary>
        [Fact]
        public void GroupNameIsTakenOnlyUnderTheSameParent()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
            // DeviceManager's constructor subscribes through the WPF dispatcher.
            var manager = (DeviceManager)RuntimeHelpers.GetUninitializedObject(typeof(DeviceManager));
            GC.SuppressFinalize(manager);
            typeof(DeviceManager).GetField("_deviceGroupModelDBAccess", BindingFlags.NonPublic | BindingFlags.Instance)!
                .SetValue(manager, DeviceGroupModelDBAccess.Instance);
            var group = new DeviceGroupModel { Id = Guid.NewGuid().ToString(), Pid = "Root", Name = "G-" + Guid.NewGuid(), GroupType = GroupType.CommonGroup };
            Assert.True(manager.AddOrUpdateDeviceGroupModel(group));

            Assert.False(manager.CheckGroupNameExists(group));
            Assert.True(manager.CheckGroupNameExists(new DeviceGroupModel { Id = "other", Pid = "Root", Name = group.Name, GroupType = GroupType.CommonGroup }));
            Assert.False(manager.CheckGroupNameExists(new DeviceGroupModel { Id = "other", Pid = group.Id, Name = group.Name, GroupType = GroupType.CommonGroup }));
        }
    }

    /// <summary>
    /// DeviceListService.Rename reads the terminal's name and address and writes them back with the
    /// new name, through the auth repository's callback forms, which post through WPF; so its steps
    /// go here through GatewayProtocol's task forms on the same paths and models.
    /// </summary>
    [Collection(nameof(EndToEndTests))]
    public class UIDeviceRenameTests
    {
        [Fact]
        public async Task RenamedDeviceReadsBackItsNewName()
        {
            var data = Directory.CreateTempSubdirectory().FullName;
            var terminal = await TerminalStandIn.TerminalHost.StartAsync(new TerminalStandIn.TerminalOptions { DataFolder = data });
            try
            {
                var device = EndToEndTests.Terminal(await EndToEndTests.Login("123456"));

                var info = (await GatewayProtocol.Instance.GetTask<ScreenUserInfo>(device, "/terminal/core/v1/screen/name/address")).Data;
                var address = new RegisterAddress { address = info.UserRegisterAddress.Address, city = info.UserRegisterAddress.City, country = info.UserRegisterAddress.Country,
                    county = info.UserRegisterAddress.County, province = info.UserRegisterAddress.Province };
                Assert.True((await GatewayProtocol.Instance.PutTask<object>(device, "/terminal/core/v1/version/userinfo/modify", null, new ScreenInfo("Hall-2", address))).IsSuccess);

                var back = (await GatewayProtocol.Instance.GetTask<ScreenUserInfo>(device, "/terminal/core/v1/screen/name/address")).Data;
                Assert.Equal(("Hall-2", info.UserRegisterAddress.Address), (back.AliasName, back.UserRegisterAddress.Address));
            }
            finally
            {
                await terminal.DisposeAsync();
                Directory.Delete(data, true);
            }
        }
    }
}
