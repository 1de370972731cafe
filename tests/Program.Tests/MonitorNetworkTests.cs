using brireria.Core.Device.Control.NetWork;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using Brireria.Bll.Device;
using brireria.Core.Device.Protocol;
using Brireria.Core.Device.Control.NetWork.model;
using Brireria.Core.Device.Control.ServerConfig;
using Brireria.Core.Device.Control.ServerConfig.Model;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The network and cloud-server screens (019) send through NetWorkService, NetWorkRepository
    /// and CloudServerConfigService. Their callback forms answer through the WPF dispatcher
    /// (NetHttpClient.RequestAsync), as do the view models and the bind chain, so the blocking
    /// forms are used where the program has them (the Wi-Fi list poll, the bind status and the
    /// bind itself) and otherwise GatewayProtocol's blocking forms with the repository's paths and
    /// models, against DeviceTests' listener on 127.0.0.1:16674.
    /// </summary>
    [Collection(nameof(DeviceTests))]
    public class MonitorNetworkTests
    {
        private static readonly DeviceModel Device = new() { Sn = "SN19", IpAddress = "127.0.0.1", TerminalEntrancePortHttps = 16674, Status = DeviceStatus.OnlineLogged, Token = "tk" };

        /// <summary>Wired settings, Wi-Fi switch and join, and the Wi-Fi list the network tab polls.</summary>
        [Fact]
        public async Task WiredAndWifiRequestsReachTheTerminal()
        {
            var requests = new List<(string Line, string Auth, string Body)>();
            using var listener = DeviceTests.ServeGateway(requests, line => line.StartsWith("GET")
                ? "{\"code\":0,\"data\":{\"result\":[{\"ssid\":\"home\",\"level\":3,\"state\":5}]}}" : "{\"code\":0}");
            NetWorkService.Instance.SetDeviceModel(Device);

            await Task.Run(() => GatewayProtocol.Instance.Post<EthernetListData>(Device, "/terminal/core/v1/net/ethernet/info", null, new EthernetListData(new List<EthernetConfiguration>())));
            await Task.Run(() => GatewayProtocol.Instance.Post<object>(Device, "/terminal/core/v1/wifi/station/state", null, new WifiStateData(0)));
            await Task.Run(() => GatewayProtocol.Instance.Post<object>(Device, "/terminal/core/v1/wifi/station/connect", null, new ConnWifiData("home", "pw123456", false, "WPA2")));
            var list = await Task.Run(() => NetWorkService.Instance.GetWifiListSync());

            Assert.Equal(("POST /terminal/core/v1/net/ethernet/info HTTP/1.1", "tk"), (requests[0].Line, requests[0].Auth));
            Assert.Equal(0, (int)JObject.Parse(requests[1].Body)["state"]);
            var body = JObject.Parse(requests[2].Body);
            Assert.Equal(("home", "pw123456", false, "WPA2"), ((string)body["ssid"], (string)body["password"], (bool)body["hiddenSSID"], (string)body["security"]));
            Assert.Equal("GET /terminal/core/v1/wifi/station/list HTTP/1.1", requests[3].Line);
            var wifi = Assert.Single(list.Data.WifiList);
            Assert.Equal(("home", 3, AccessPointState.Connected), (wifi.SSID, wifi.Level, wifi.State));
        }

        /// <summary>The 4G tab's device key and mobile state; a refused read carries the terminal's code.</summary>
        [Fact]
        public async Task FourGKeyAndMobileStateReachTheTerminal()
        {
            var busy = false;
            var requests = new List<(string Line, string Auth, string Body)>();
            using var listener = DeviceTests.ServeGateway(requests, line => busy ? "{\"code\":5,\"message\":\"busy\"}"
                : line.StartsWith("GET") ? "{\"code\":0,\"data\":{\"mobileNetState\":2,\"netType\":4}}" : "{\"code\":0}");

            await Task.Run(() => GatewayProtocol.Instance.Post<object>(Device, "/terminal/core/v1/device/key", null, new DeviceKeyInfo { DeviceKey = "abc123" }));
            var state = await Task.Run(() => GatewayProtocol.Instance.Get<MobileNetStatus>(Device, "/terminal/core/v1/net/mobile/status"));
            busy = true;
            var refused = await Task.Run(() => GatewayProtocol.Instance.Get<MobileNetStatus>(Device, "/terminal/core/v1/net/mobile/status"));

            Assert.Equal("abc123", (string)JObject.Parse(requests[0].Body)["deviceKey"]);
            Assert.Equal((2, 4), (state.Data.State, state.Data.NetType));
            Assert.Equal((5, "busy"), (refused.Code, refused.OriginalMessage));
        }

        /// <summary>The cloud-server screen reads the bind state on load (a refusal gives an empty model) and binds.</summary>
        [Fact]
        public async Task CloudBindStatusAndBindReachTheTerminal()
        {
            var ok = true;
            var requests = new List<(string Line, string Auth, string Body)>();
            using var listener = DeviceTests.ServeGateway(requests, _ => ok
                ? "{\"code\":0,\"data\":{\"baseUrl\":\"https://127.0.0.1:9\",\"username\":\"u1\"}}" : "{\"code\":5,\"message\":\"busy\"}");

            var bound = await Task.Run(() => new CloudServerConfigService(Device).GetBindStatus());
            await Task.Run(() => new ServerConfigRepository(Device).BindServer(new MessData { baseUrl = "https://127.0.0.1:9", username = "u1" }));
            ok = false;
            var refused = await Task.Run(() => new CloudServerConfigService(Device).GetBindStatus());

            Assert.Equal("GET /terminal/core/v1/calrano/bind HTTP/1.1", requests[0].Line);
            Assert.Equal(("https://127.0.0.1:9", "u1"), (bound.BaseUrl, bound.UserName));
            Assert.Equal("POST /terminal/core/v1/calrano/bind HTTP/1.1", requests[1].Line);
            Assert.Equal("u1", (string)JObject.Parse(requests[1].Body)["username"]);
            Assert.Null(refused.BaseUrl);
        }
    }
}
