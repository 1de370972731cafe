using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using brireria.Core.Device.Control.NetWork;
using brireria.Core.Program.Protocol;
using Brireria.Core.Device.Control.Upgrade.Online;
using CloudStandIn;
using TerminalStandIn;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using Brireria.Bll.Device;
using brireria.Core.Device.Protocol;
using Brireria.Core.Device.Control.NetWork.model;
using Brireria.Core.Device.Control.ServerConfig;
using Brireria.Core.Device.Control.ServerConfig.Model;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.UI.MonitorControl.ViewModel.UserControlViewMode;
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

        /// <summary>
        /// The join dialog's Confirm (WiFiConnectVM.OnConfirm; the constructor reads WPF resources, so
        /// it is skipped) hands TryConnect the protocol security value, not the entry's display text
        /// (the repository's own post answers through WPF, so a recorder stands in for it).
        /// </summary>
        [Fact]
        public void WifiJoinDialogSendsTheProtocolSecurityValue()
        {
            var field = typeof(NetWorkService).GetField("_netWorkRepository", BindingFlags.NonPublic | BindingFlags.Instance)!;
            var saved = field.GetValue(NetWorkService.Instance);
            var repository = DispatchProxy.Create<INetWorkRepository, CallRecorder>();
            field.SetValue(NetWorkService.Instance, repository);
            try
            {
                var vm = (WiFiConnectVM)RuntimeHelpers.GetUninitializedObject(typeof(WiFiConnectVM));
                GC.SuppressFinalize(vm);
                var confirm = typeof(WiFiConnectVM).GetMethod("OnConfirm", BindingFlags.NonPublic | BindingFlags.Instance)!;
                (vm.WiFiAccount, vm.WiFiPassword) = ("home", "pw123456");

                vm.EncryptionType = new MemberValue { Member = "WPA2-PSKMode", Mvalue = 2 };
                confirm.Invoke(vm, [null]);
                vm.EncryptionType = new MemberValue { Member = "None", Mvalue = 0 };
                confirm.Invoke(vm, [null]);

                var calls = ((CallRecorder)(object)repository).Calls.Where(c => c.Name == "TryConnect").ToList();
                Assert.Equal(new[] { "WPA2", "NONE" }, calls.Select(c => (string)c.Args[3]));
            }
            finally
            {
                field.SetValue(NetWorkService.Instance, saved);
            }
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

        /// <summary>
        /// The upgrade page's online list (UpgradeViewModel.GetNode, then GetOnlineUpgradePackage's request, whose
        /// callback form answers through WPF): host.json names the HTTPS node, the list answers there with the
        /// package, its certificate trusted as README says (here in this user's root store).
        /// </summary>
        [Fact]
        public async Task OnlineFirmwareListOffersThePackageOverHttps()
        {
            var data = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(data, "fw.zip"), "fw");
            int port = EndToEndTests.FreePort(), httpsPort = EndToEndTests.FreePort();
            await using var cloud = await CloudHost.StartAsync(new CloudOptions { Port = port, HttpsPort = httpsPort, DataFolder = data, Firmware = Path.Combine(data, "fw.zip"), FirmwareVersion = "V1.8.0" });
            using var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            var certificate = X509CertificateLoader.LoadCertificateFromFile(Path.Combine(data, "cloud.crt"));
            store.Add(certificate);
            try
            {
                var node = (await Task.Run(() => HttpsProtocol.Instance.Get<NodeResultData<Data>>($"http://127.0.0.1:{port}/api_host/host.json"))).Data.Data.Calrano.Domain;
                var url = string.Format((string)typeof(BaseOtaUpgradeRepository).GetField("ONLINE_UPGRADE_PACKAGE_URL", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null), node);
                var offer = await Task.Run(() => HttpsProtocol.Instance.Post<GetUpgradePackageResult>(url, null, null, new GetUpgradePackageRequest("T1", "p", "Android", "V1.6.0", "3", "SN19")));

                Assert.Equal($"127.0.0.1:{httpsPort}", node);
                Assert.Equal(("V1.8.0", true), (offer.Data.Version, offer.Data.IsSystemPackage));
                Assert.Equal("fw", Encoding.UTF8.GetString(await Task.Run(() => HttpsProtocol.Instance.DownloadBytes(offer.Data.Url))));
            }
            finally
            {
                store.Remove(certificate);
            }
        }

        /// <summary>
        /// CloudServerConfigService.Bind's steps (its callbacks answer through WPF): token, name check and
        /// identifier from the cloud stand-in on the address entered, the service's own StartBinding to the
        /// terminal stand-in, and the page's bind status read back as bound.
        /// </summary>
        [Fact]
        public async Task CloudBindRunsFromTheServerToTheTerminalAndReadsBackBound()
        {
            var data = Directory.CreateTempSubdirectory().FullName;
            var url = $"http://127.0.0.1:{EndToEndTests.FreePort()}";
            await using var cloud = await CloudHost.StartAsync(new CloudOptions { Port = new Uri(url).Port, DataFolder = data });
            await using var terminal = await TerminalHost.StartAsync(new TerminalOptions { DataFolder = Path.Combine(data, "terminal") });
            var device = EndToEndTests.Terminal(await EndToEndTests.Login("123456"));
            var repository = new ServerConfigRepository(device);
            var service = new CloudServerConfigService(device);

            Assert.True(await Task.Run(() => repository.CheckServerEnable(url)));
            Assert.Equal(10001, (await Task.Run(() => repository.GetPlayerToken(url, new GetPlayerInfo("standin", "wrong")))).Code);
            var token = (await Task.Run(() => repository.GetPlayerToken(url, new GetPlayerInfo("standin", "123456")))).Data;
            Assert.Equal(10000, (await Task.Run(() => repository.GetPlayerExist(url, "Hall A", token))).Data.Status[0]);
            var identifiers = (await Task.Run(() => repository.GetPlayerIdentifierList(url, token))).Data.Data.IdentifierList;
            var model = new CalranoConfigModel { BaseUrl = url, UserName = "standin", Password = "123456", ServerPlayerName = "Hall A" };
            model.DataModel.Token = token;
            var bound = (ResultData<MessData.PlayerListData>)await Task.Run(() => typeof(CloudServerConfigService)
                .GetMethod("StartBinding", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, [model, identifiers]));
            var status = await Task.Run(() => service.GetBindStatus());

            Assert.Equal(identifiers[0] + "##Hall+A", Assert.Single(bound.Data.playerList).playerIdentifier);
            Assert.Equal((true, url, "standin", "Hall A"), (status.IsBind, status.BaseUrl, status.UserName, status.ServerPlayerName));
        }
    }
}
