using System.Reflection;
using System.Runtime.CompilerServices;
using brireria.Core.Device.Control.NetWork;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Protocol;
using Brireria.Core.Device.Control.NetWork.model;
using Brireria.Core.Device.Control.TimeManager.Model;
using Brireria.UI.MonitorControl.ViewModel.ExternalDevice;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The network page's hotspot and network-detection sections and the external-device RF sync
    /// (019) send through NetWorkRepository and ExternalDeviceRepository, whose callback forms answer
    /// through the WPF dispatcher; so their paths and models go through GatewayProtocol's blocking
    /// forms against DeviceTests' listener on 127.0.0.1:16674.
    /// </summary>
    [Collection(nameof(DeviceTests))]
    public class MonitorHotspotAndRfTests
    {
        private static readonly DeviceModel Device = new() { Sn = "SN19H", IpAddress = "127.0.0.1", TerminalEntrancePortHttps = 16674, Status = DeviceStatus.OnlineLogged, Token = "tk" };

        /// <summary>The hotspot account (PUT) and switch, and the detection addresses read back.</summary>
        [Fact]
        public async Task HotspotAndNetworkDetectionReachTheTerminal()
        {
            var requests = new List<(string Line, string Auth, string Body)>();
            using var listener = DeviceTests.ServeGateway(requests, line => line.StartsWith("GET")
                ? "{\"code\":0,\"data\":{\"enable\":true,\"networkConfigs\":[{\"type\":1,\"enable\":false,\"address\":\"example.test\"}]}}"
                : "{\"code\":0,\"data\":{\"enable\":true}}");
            var detection = new NetworkDetection();
            detection.networkConfigs.Add(new NetworkConfig { type = 1, enable = true, address = "example.test" });

            await Task.Run(() => GatewayProtocol.Instance.Put<object>(Device, "/terminal/core/v1/wifi/ap/ap/account", null, new WifiApDescription("hall", "abc123!x") { ChannelId = 6 }));
            var ap = await Task.Run(() => GatewayProtocol.Instance.Post<APStatu>(Device, "/terminal/core/v1/wifi/ap/switch", null, new APStatu { enable = true }));
            await Task.Run(() => GatewayProtocol.Instance.Post<NetworkDetection>(Device, "/terminal/core/v1/ping/address/config", null, detection));
            var read = await Task.Run(() => GatewayProtocol.Instance.Get<NetworkDetection>(Device, "/terminal/core/v1/ping/address/config"));

            Assert.Equal("PUT /terminal/core/v1/wifi/ap/ap/account HTTP/1.1", requests[0].Line);
            var account = JObject.Parse(requests[0].Body);
            Assert.Equal(("hall", "abc123!x", 6), ((string)account["aliasName"], (string)account["password"], (int)account["channelId"]));
            Assert.True(ap.Data.enable);
            Assert.Equal("example.test", (string)JObject.Parse(requests[2].Body)["networkConfigs"][0]["address"]);
            var row = Assert.Single(read.Data.networkConfigs);
            Assert.Equal(("example.test", false), (row.address, row.enable));
        }

        /// <summary>The RF (LoRa) sync settings are sent and a slave's group read back.</summary>
        [Fact]
        public async Task RfSyncConfigReachesTheTerminal()
        {
            var requests = new List<(string Line, string Auth, string Body)>();
            using var listener = DeviceTests.ServeGateway(requests, line => line.StartsWith("GET")
                ? "{\"code\":0,\"data\":{\"enable\":true,\"mode\":\"SLAVE\",\"groupId\":\"g1\",\"address\":1,\"channel\":23}}" : "{\"code\":0}");

            await Task.Run(() => GatewayProtocol.Instance.Post<object>(Device, "/terminal/core/v1/lora/sync/config", null, new RFManageInfo { Enable = true, GroupID = "g1" }));
            var read = await Task.Run(() => GatewayProtocol.Instance.Get<RFManageInfo>(Device, "/terminal/core/v1/lora/sync/config"));

            var sent = JObject.Parse(requests[0].Body);
            Assert.Equal((true, "g1", 23), ((bool)sent["enable"], (string)sent["groupId"], (int)sent["channel"]));
            Assert.Equal((RFModel.SLAVE, "g1"), (read.Data.Mode, read.Data.GroupID));
        }

        /// <summary>
        /// The peripherals page's read-back (ExternalDeviceVM; the constructor reads WPF resources,
        /// so it is skipped) on a terminal whose capability report has no card, sensor or RF
        /// section: nothing to read fails, so the read-back succeeds.
        /// </summary>
        [Fact]
        public async Task PeripheralReadBackSkipsSectionsTheTerminalLacks()
        {
            var vm = (ExternalDeviceVM)RuntimeHelpers.GetUninitializedObject(typeof(ExternalDeviceVM));
            GC.SuppressFinalize(vm);
            typeof(ExternalDeviceVM).GetProperty("TreeDeviceItemModel", BindingFlags.NonPublic | BindingFlags.Instance)!
                .SetValue(vm, new DeviceModel { Sn = "SN19H", SFConfig = new SupportedFunctionConfig("1") });

            Assert.True(await vm.OnReadBack());
        }
    }
}
