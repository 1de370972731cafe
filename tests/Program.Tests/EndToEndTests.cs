using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Channels;
using Brireria.Base.Network.WebSocket;
using Brireria.Base.Utils.Helper;
using brireria.Core.Device;
using brireria.Core.Device.Control.Auth;
using brireria.Core.Device.Control.Brightness.Model;
using brireria.Core.Device.Control.NetWork;
using brireria.Core.Device.Discovery;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Protocol;
using brireria.Core.Device.Model.Auth;
using Brireria.Base.TrackingPoint.Config;
using Brireria.Base.TrackingPoint.Helper;
using Brireria.Base.TrackingPoint.Models.Enums;
using Brireria.Base.TrackingPoint.Services;
using Brireria.Bll.Device.Control;
using Brireria.Core.Device.Control.NetWork.model;
using Brireria.Core.Device.Control.ScreenConfig.Model;
using Brireria.Core.Device.Model.Upgrade;
using Brireria.Core.Device.WebSocketChannel;
using Brireria.Core.Device.WebSocketChannel.Model;
using CloudStandIn;
using Config;
using TerminalStandIn;
using Xunit;

namespace Program.Tests
{
    /// <summary>The stand-in terminal takes the ports the program forces (16601, 16674, 16675).</summary>
    [CollectionDefinition(nameof(EndToEndTests), DisableParallelization = true)]
    public class EndToEndCollection
    {
    }

    [Collection(nameof(EndToEndTests))]
    public class EndToEndTests : IAsyncLifetime
    {
        private readonly string _data = Directory.CreateTempSubdirectory().FullName;
        private TerminalHost _terminal;

        static EndToEndTests()
        {
            // DeviceManager's constructor subscribes through the WPF dispatcher, which cannot load
            // here; GatewayProtocol only reads its device dictionary for the token.
            var field = typeof(DeviceManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static)!;
            if (field.GetValue(null) == null)
            {
                var manager = (DeviceManager)RuntimeHelpers.GetUninitializedObject(typeof(DeviceManager));
                GC.SuppressFinalize(manager);
                typeof(DeviceManager).GetField("_deviceModelDic", BindingFlags.NonPublic | BindingFlags.Instance)!
                    .SetValue(manager, new ConcurrentDictionary<string, DeviceModel>());
                field.SetValue(null, manager);
            }
        }

        public EndToEndTests()
        {
            // Settings and logs go under XDG_DATA_HOME, removed with the data folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(_data, "xdg"));
        }

        public async Task InitializeAsync() => _terminal = await TerminalHost.StartAsync(new TerminalOptions { DataFolder = _data, OtaVersion = "V1.7.0" });

        public async Task DisposeAsync()
        {
            await _terminal.DisposeAsync();
            Directory.Delete(_data, true);
        }

        /// <summary>The terminal stand-in as the program knows it, logged in when given a token.</summary>
        internal static DeviceModel Terminal(string token = null) => new DeviceModel
        {
            Sn = "STANDIN00000001", IpAddress = "127.0.0.1", TerminalEntrancePortHttps = 16674,
            Status = token == null ? DeviceStatus.OnlineNotLogged : DeviceStatus.OnlineLogged, Token = token
        };

        [Fact]
        public async Task DiscoveryFindsTheTerminal()
        {
            var found = new TaskCompletionSource<DeviceModel>(TaskCreationOptions.RunContinuationsAsynchronously);
            DeviceDiscovery.Instance.StartSearchByIps(device => found.TrySetResult(device), "127.0.0.1", null);
            try
            {
                var device = await found.Task.WaitAsync(TimeSpan.FromSeconds(10));
                Assert.Equal(("STANDIN00000001", "127.0.0.1", 16674, 16675), (device.Sn, device.IpAddress,
                    device.TerminalEntrancePortHttps, device.TerminalEntrancePortWebSocket));
            }
            finally
            {
                DeviceDiscovery.Instance.StopSearchTimer();
            }
        }

        /// <summary>
        /// The auth repository's refusal is read as the program reads it. Its success path goes on to
        /// DeviceManager.UpdateDeviceStatusInfo, which posts through the WPF dispatcher, so the token
        /// is taken with the same login request through GatewayProtocol.
        /// </summary>
        [Fact]
        public async Task WrongPasswordIsRefusedAndRightOneGivesWorkingToken()
        {
            // UserKey is kept from an earlier run; storing it the first time posts through the WPF dispatcher.
            SharePreference.GetInstance().SetValueSync("UserKey", "e2e-client");
            var auth = new DeviceControlRepositories(Terminal()).AuthRepository;
            Assert.IsType<PasswordFail>(await Task.Run(() => auth.Connect(false, "654321")));

            var token = await Login("123456");
            Assert.True(_terminal.State.IsValidToken(token));
            Assert.True((await GatewayProtocol.Instance.GetTask<BrightValue>(Terminal(token), "/terminal/core/v1/brightness")).IsSuccess);
        }

        /// <summary>
        /// A logged-in device model holding no token of its own is sent with the token of the same
        /// terminal in DeviceManager's list, as GatewayProtocol looks it up there.
        /// </summary>
        [Fact]
        public async Task TokenOfTheListedTerminalIsSentForAModelWithoutOne()
        {
            var devices = (ConcurrentDictionary<string, DeviceModel>)typeof(DeviceManager)
                .GetField("_deviceModelDic", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(DeviceManager.Instance);
            devices[Terminal().Sn] = Terminal(await Login("123456"));
            try
            {
                Assert.True((await GatewayProtocol.Instance.GetTask<BrightValue>(Terminal(""), "/terminal/core/v1/brightness")).IsSuccess);
            }
            finally
            {
                devices.TryRemove(Terminal().Sn, out _);
            }
        }

        /// <summary>The brightness repository's calls post through WPF; these are its path and model.</summary>
        [Fact]
        public async Task BrightnessIsSetAndReadBack()
        {
            var device = Terminal(await Login("123456"));
            Assert.True((await GatewayProtocol.Instance.PostTask<BrightValue>(device, "/terminal/core/v1/brightness", null, new BrightValue(80))).IsSuccess);
            Assert.Equal(80, (await GatewayProtocol.Instance.GetTask<BrightValue>(device, "/terminal/core/v1/brightness")).Data.Ratio);
        }

        /// <summary>
        /// PublishRepository runs only through the callback forms (PutAsync/UploadAsync), which post
        /// through WPF; the file transfer it rests on is driven through the blocking Upload/Download.
        /// </summary>
        [Fact]
        public async Task UploadedFileArrivesAndComesBack()
        {
            var device = Terminal(await Login("123456"));
            var local = Path.Combine(_data, "a.txt");
            File.WriteAllText(local, "program");
            var up = await Task.Run(() => GatewayProtocol.Instance.Upload(device, "/terminal/tools/v1/file/uploadUseBinary", local, "media/a.txt", (_, _) => { }));
            Assert.Equal("media/a.txt", up.Data.Path);
            Assert.Equal("program", File.ReadAllText(Path.Combine(_terminal.State.FilesRoot, "media", "a.txt")));

            var back = Path.Combine(_data, "b.txt");
            var down = await Task.Run(() => GatewayProtocol.Instance.Download(device, "/terminal/tools/v1/file/download", back, "media/a.txt", (_, _) => { }));
            Assert.True(down.IsSuccess);
            Assert.Equal("program", File.ReadAllText(back));
            var missing = await Task.Run(() => GatewayProtocol.Instance.Download(device, "/terminal/tools/v1/file/download", back, "media/none.txt", (_, _) => { }));
            Assert.Equal(GatewayProtocol.REMOTE_FILW_NOT_FOUND_ERROR, missing.Code);
        }

        /// <summary>GatewayOtaUpgradeRepository.DetectVersion's request, sent in the blocking form.</summary>
        [Fact]
        public async Task OnlineUpgradeCheckSeesOfferedVersion()
        {
            var device = Terminal(await Login("123456"));
            var result = await GatewayProtocol.Instance.GetTask<OtaCheckVersionResult>(device, "/terminal/emergency/v1/upgrade/ota/version",
                new Dictionary<string, string> { { "triggerSource", "19" }, { "userId", Environment.MachineName } });
            Assert.Equal("V1.7.0", result.Data.Data.Version);
        }

        /// <summary>
        /// NetWorkService.GetFourGInfo's nine reads on a fresh terminal, with NetWorkRepository's paths and models
        /// (its callback forms post through WPF): each gives what the chain goes on with, to a connected SIM and its APN.
        /// </summary>
        [Fact]
        public async Task FourGCardReadsAFreshTerminal()
        {
            var device = Terminal(await Login("123456"));
            async Task<T> Read<T>(string path) => (await GatewayProtocol.Instance.GetTask<T>(device, "/terminal/core/v1/" + path)).Data;

            Assert.True((await Read<HardwareExisted>("net/mobile/module/exist")).IsExisted);
            Assert.True((await Read<HardwareState>("net/module/work/status")).State);
            Assert.Equal("EC20F", (await Read<ModuleInfo>("softsim/info")).ModuleType);
            Assert.NotNull(await Read<DeviceKeyInfo>("device/key"));
            Assert.True((await Read<MobileNetworkConfiguration>("net/mobile/info")).BasicConfiguration.MobleDataEnable);
            var apn = Assert.Single((await Read<APNs>("monitor/apn/info")).ApnList);
            Assert.Equal((true, false, "IPV4V6", "IP"), (apn.IsUsed, apn.IsUserDefined, apn.Protocol, apn.ApnroamingProtocol));
            Assert.False((await Read<FlightMode>("airplane/mode")).FlightModeEnable);
            Assert.True((await Read<SimSwitch>("softsim/mode")).IsEntitySim);
            Assert.Equal(1, (await Read<MobileNetStatus>("net/mobile/status")).State);
        }

        /// <summary>
        /// LoadFileViewModel's send (ScreenControlService and the WebSocket router post through WPF): the .rcfgx
        /// uploaded to the service's folder, the backup list posted, and the answer subscribed as DeviceWebSocketService
        /// does on a channel from DeviceWebSocketManager: true for the uploaded file's MD5, false for another.
        /// </summary>
        [Fact]
        public async Task ScanBoardFileLoadIsAnsweredOverWebSocket()
        {
            var device = Terminal(await Login("123456"));
            var local = Path.Combine(_data, "a.rcfgx");
            File.WriteAllText(local, "cfg");
            var up = await Task.Run(() => GatewayProtocol.Instance.Upload(device, "/terminal/tools/v2/file/upload", local, ScreenControlService.FILEPATHPRE + "a.rcfgx", (_, _) => { }));
            var answers = Channel.CreateUnbounded<bool>();
            await using var socket = DeviceWebSocketManager.CreateWebSocket(device);
            socket.OnMessageReceived = (_, _, data) => answers.Writer.TryWrite(iJsonConvert.DeserializeObject<WSMessage<ScaBoradFileSendResult>>(Encoding.UTF8.GetString(data.Span)).GetData().Value);
            Assert.True(await socket.AutoConnectAsync(1));

            async Task<bool> Load(string md5)
            {
                var backup = new ScanBoardConfig();
                backup.RcParamBackUpList.Add(new ConfigFileInfo { FilePath = up.Data.Path, MD5 = md5, PortIndex = 0xFF, ConnectedIndex = 0xFFFF });
                Assert.True((await GatewayProtocol.Instance.PostTask<object>(device, "/terminal/core/v1/receiverCard/config", null, backup)).IsSuccess);
                var topic = MessageTopic.subscriptions_topic.ToString();
                await socket.SendMessageAsync(topic, new WSMessage<SubcriptionData> { topic = topic, data = new SubcriptionData([MessageTopic.TPMessageTopicSetRCParamBackup.ToString()], false) });
                return await answers.Reader.ReadAsync().AsTask().WaitAsync(TimeSpan.FromSeconds(10));
            }
            Assert.True(await Load(local.GetMD5WithFilePath()));
            Assert.False(await Load("0"));
        }

        [Fact]
        public async Task TrackingEventReachesCloud()
        {
            var port = FreePort();
            var cloudData = Directory.CreateDirectory(Path.Combine(_data, "cloud")).FullName;
            await using var cloud = await CloudHost.StartAsync(new CloudOptions { Port = port, DataFolder = cloudData });
            var config = CommonFolderHelper.GetStartupPath("TrackingPointConfig.json", "Config");
            File.WriteAllText(config, $"{{\"TrackingUrl\":\"http://127.0.0.1:{port}/sa?project=test\"}}");
            try
            {
                TrackingPointConfig.Reload();
                await Task.Run(() => new TrackingPointServices().Track(TrackingEventName.pjlpc_terminal_control,
                    TrackingPointBuilder.BuildBrightnessProperties(ControlPageName.DeviceControl, "T3", "E2E-SN", 80, true)));
            }
            finally
            {
                File.Delete(config);
                TrackingPointConfig.ClearCache();
            }
            var events = await new HttpClient().GetStringAsync($"http://127.0.0.1:{port}/sa");
            Assert.Contains("E2E-SN", events);
            Assert.Contains("pjlpc_terminal_control", events);
        }

        /// <summary>Logs in to the terminal stand-in as admin: its token, or null when refused.</summary>
        internal static async Task<string> Login(string password)
        {
            var request = new LoginRequestData("STANDIN00000001", "admin", password, 9, new brireria.Core.Device.Model.Publish.Source(), "e2e-client", "e2e");
            return (await GatewayProtocol.Instance.PostTask<LoginResponseData>(Terminal(), "/terminal/core/v1/login", null, request)).Data?.token;
        }

        internal static int FreePort()
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
