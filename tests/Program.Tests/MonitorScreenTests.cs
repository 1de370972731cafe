using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Brireria.Base.Network.WebSocket;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device.Control;
using Brireria.Bll.PingBoss;
using Brireria.Core.Device.Control.ScreenConfig.Model;
using Brireria.Core.Device.Control.TimeManager.Model;
using Brireria.UI.MonitorControl.Converters;
using Brireria.UI.MonitorControl.Models.ScreenConfig;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Protocol;
using CloudStandIn;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The time and screen-config screens (019) send through TimeManagerRepository and
    /// ScreenControlRepository, whose callback forms answer through the WPF dispatcher, as do the
    /// view models; so their paths and models go through GatewayProtocol's blocking forms against
    /// DeviceTests' listener on 127.0.0.1:16674.
    /// </summary>
    [Collection(nameof(DeviceTests))]
    public class MonitorScreenTests
    {
        private static readonly DeviceModel Device = new() { Sn = "SN19T", IpAddress = "127.0.0.1", TerminalEntrancePortHttps = 16674, Status = DeviceStatus.OnlineLogged, Token = "tk" };

        /// <summary>Time zone, manual time and NTP sync, as the time page applies them.</summary>
        [Fact]
        public async Task TimeZoneClockAndNtpReachTheTerminal()
        {
            var requests = new List<(string Line, string Auth, string Body)>();
            using var listener = DeviceTests.ServeGateway(requests, _ => "{\"code\":0}");

            await Task.Run(() => GatewayProtocol.Instance.Post<object>(Device, "/terminal/core/v1/time", null, new TimeAndZone { timeZone = "Asia/Shanghai", Gmt = "GMT+08:00" }));
            await Task.Run(() => GatewayProtocol.Instance.Post<object>(Device, "/terminal/core/v1/time", null, new TimeAndZone { utcTimeMillis = 1700000000000 }));
            await Task.Run(() => GatewayProtocol.Instance.Post<object>(Device, "/terminal/core/v1/time/net/config", null, new CorrectTimeConfig { Ntp = new Ntp { Enable = true, Server = "ntp.local" } }));

            var zone = JObject.Parse(requests[0].Body);
            Assert.Equal(("POST /terminal/core/v1/time HTTP/1.1", "Asia/Shanghai", "GMT+08:00"), (requests[0].Line, (string)zone["timeZone"], (string)zone["gmt"]));
            Assert.Equal(1700000000000, (long)JObject.Parse(requests[1].Body)["utcTimeMillis"]);
            var sync = JObject.Parse(requests[2].Body);
            Assert.Equal(("NET_TIMING", true, "ntp.local"), ((string)sync["type"], (bool)sync["ntp"]["enable"], (string)sync["ntp"]["server"]));
        }

        /// <summary>The group time page's running clock passes midnight into the next day, so the manual time it sends keeps the date.</summary>
        [Fact]
        public void ManualClockPassesMidnightIntoTheNextDay()
        {
            var vm = (Brireria.UI.MonitorControl.ViewModel.UserControlViewMode.GroupTimeSynchronizationViewModel)RuntimeHelpers.GetUninitializedObject(typeof(Brireria.UI.MonitorControl.ViewModel.UserControlViewMode.GroupTimeSynchronizationViewModel));
            (vm.CurrentTerminalTime, vm.TerminalTime) = ("2025-01-31", "23:59:59");

            vm.GetType().GetMethod("OnChangeComputerTime", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(vm, new object[] { null, EventArgs.Empty });

            Assert.Equal(("2025-02-01", "00:00:00"), (vm.CurrentTerminalTime, vm.TerminalTime));
            Assert.Equal(new DateTime(2025, 2, 1), vm.SelectTime);
        }

        /// <summary>Scan-board positions are typed from 1 (sent less one), so a port or board of 0 is refused and 1 and * are taken.</summary>
        [Fact]
        public void ScanBoardPositionZeroIsRefused()
        {
            var vm = (Brireria.UI.MonitorControl.ViewModel.LEDScreen.LoadFileViewModel)RuntimeHelpers.GetUninitializedObject(typeof(Brireria.UI.MonitorControl.ViewModel.LEDScreen.LoadFileViewModel));
            var check = vm.GetType().GetMethod("EditValidateString", BindingFlags.NonPublic | BindingFlags.Instance)!;
            bool Valid(string port, string board)
            {
                vm.SBPosition = new Brireria.UI.MonitorControl.Models.ScanBoardModels.ScanBoardPosition { PortIndexStr = port, ScanBoardIndexStr = board };
                return (bool)check.Invoke(vm, null)!;
            }

            Assert.Equal((false, false, true, true), (Valid("0", "1"), Valid("1", "2/0"), Valid("1", "1"), Valid("*", "3/65536")));
        }

        /// <summary>A local .rcfgx is uploaded, its gateway path sent as the receiver-card backup, and the device's answer read.</summary>
        [Fact]
        public async Task ConfigFileIsUploadedAndSentAsBackup()
        {
            var requests = new List<(string Line, string Auth, string Body)>();
            using var listener = DeviceTests.ServeGateway(requests, line => line.StartsWith("PUT")
                ? "{\"code\":0,\"data\":{\"path\":\"" + ScreenControlService.FILEPATHPRE + "a.rcfgx\"}}" : "{\"code\":0}");
            var local = Path.Combine(Directory.CreateTempSubdirectory().FullName, "a.rcfgx");
            File.WriteAllText(local, "cfg");

            var up = await Task.Run(() => GatewayProtocol.Instance.Upload(Device, "/terminal/tools/v2/file/upload", local, ScreenControlService.FILEPATHPRE + "a.rcfgx", (_, _) => { }));
            var backup = new ScanBoardConfig();
            backup.RcParamBackUpList.Add(new ConfigFileInfo { FilePath = up.Data.Path, MD5 = local.GetMD5WithFilePath(), PortIndex = 0xFF, ConnectedIndex = 0xFFFF });
            await Task.Run(() => GatewayProtocol.Instance.Post<object>(Device, "/terminal/core/v1/receiverCard/config", null, backup));

            Assert.StartsWith("PUT /terminal/tools/v2/file/upload", requests[0].Line);
            Assert.Equal("cfg", requests[0].Body);
            var sent = JObject.Parse(requests[1].Body)["rcParamBackUpList"][0];
            Assert.Equal((ScreenControlService.FILEPATHPRE + "a.rcfgx", 255, 65535), ((string)sent["filePath"], (int)sent["portIndex"], (int)sent["connectedIndex"]));
            Assert.Equal(local.GetMD5WithFilePath(), (string)sent["md5"]);
            var answer = iJsonConvert.DeserializeObject<WSMessage<ScaBoradFileSendResult>>("{\"topic\":\"TPMessageTopicSetRCParamBackup\",\"data\":{\"value\":true}}");
            Assert.True(answer.GetData().Value);
        }

        /// <summary>The cloud file view's tree: folders open as folders, files as .rcfgx leaves that download.</summary>
        [Fact]
        public async Task CloudConfigFileTreeLoadsAndDownloads()
        {
            var data = Directory.CreateTempSubdirectory().FullName;
            Directory.CreateDirectory(Path.Combine(data, "pingboss", "A", "B"));
            File.WriteAllText(Path.Combine(data, "pingboss", "A", "B", "x.rcfgx"), "cfg");
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            await using var cloud = await CloudHost.StartAsync(new CloudOptions { Port = port, DataFolder = data });
            var server = new PingBossServer();

            var roots = await Task.Run(() => new CloundRcfgxTreeConvert().ConverToTreeNode(server.GetRcfgxResponseNew($"http://127.0.0.1:{port}/backend/lct-api/wholesales/base-info")));

            var b = Assert.Single(Assert.Single(roots).Childs);
            var file = Assert.Single(b.Childs);
            Assert.Equal((TreeNodeType.UpdateFile, "x.rcfgx", TreeNodeType.RcfgxFile), (b.NodeType, file.Name, file.NodeType));
            var target = Path.Combine(data, "down.rcfgx");
            Assert.True(await Task.Run(() => server.DownLoadResponse(target, file.FileContent.FilePath)));
            Assert.Equal("cfg", File.ReadAllText(target));
        }
    }
}
