using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.CompilerServices;
using Brireria.Base.Utils.Helper;
using brireria.Core.Device;
using brireria.Core.Device.Control.NetWork;
using brireria.Core.Device.Discovery;
using brireria.Core.Device.Model.Auth;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Protocol;
using Brireria.Core.Device.Log.Mode;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.ProgramImport.Model;
using Brireria.Core.ProgramImport.TaskImpl;
using Config;
using TerminalStandIn;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Jobs run against the terminal stand-in: log download, Wi-Fi list, upgrade restart, import from
    /// a terminal. Repository callback forms post through WPF, so requests that have a blocking form
    /// are sent in it with the repositories' paths.
    /// </summary>
    [Collection(nameof(EndToEndTests))]
    public class TerminalJobTests : IAsyncLifetime
    {
        private readonly string _data = Directory.CreateTempSubdirectory().FullName;
        private TerminalHost _terminal;
        private DeviceModel _device;

        static TerminalJobTests() => KnownDevices();

        public TerminalJobTests() => Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(_data, "xdg"));

        public async Task InitializeAsync()
        {
            _terminal = await TerminalHost.StartAsync(new TerminalOptions { DataFolder = _data, OtaVersion = "V1.7.0", RebootSeconds = 3 });
            _device = EndToEndTests.Terminal(await EndToEndTests.Login("123456"));
        }

        public async Task DisposeAsync()
        {
            await _terminal.DisposeAsync();
            Directory.Delete(_data, true);
        }

        /// <summary>DownLoadLog's steps: ask for the zip, wait until it is made, fetch ZipUrl.</summary>
        [Fact]
        public async Task RunningLogZipIsMadeAndDownloaded()
        {
            var path = await Task.Run(() => GatewayProtocol.Instance.Put<LogPathMode>(_device, "/terminal/core/v1/log/running/zip/get", new Dictionary<string, string> { { "async", "True" } }));
            var state = await Task.Run(() => GatewayProtocol.Instance.Put<LogStateMode>(_device, "/terminal/core/v1/running/log/zip/check"));
            Assert.True(state.Data.Result && !state.Data.Zipping);

            var local = Path.Combine(_data, Path.GetFileName(path.Data.ZipUrl));
            Assert.True((await Task.Run(() => GatewayProtocol.Instance.Download(_device, "/terminal/tools/v1/file/download", local, path.Data.ZipUrl, (_, _) => { }))).IsSuccess);
            using var zip = ZipFile.OpenRead(local);
            using var log = new StreamReader(Assert.Single(zip.Entries).Open());
            Assert.Contains("/terminal/core/v1/log/running/zip/get", log.ReadToEnd());
        }

        [Fact]
        public async Task WifiListIsRead()
        {
            // NetWorkRepository.GetWifiListSync's request (the repository class loads WPF types).
            var list = await Task.Run(() => GatewayProtocol.Instance.Get<WifiDescriptionList>(_device, "/terminal/core/v1/wifi/station/list"));
            Assert.True(list.IsSuccess);
            Assert.NotEmpty(list.Data.WifiList);
        }

        /// <summary>
        /// What the upgrade waits for (UpgradeExecuter.CheckUpgradeIsSuccessByLogin, fed by the
        /// search): after the upgrade starts, the terminal stops answering the search, then answers
        /// again and reports the new version.
        /// </summary>
        [Fact]
        public async Task UpgradedTerminalGoesAwayAndComesBackWithNewVersion()
        {
            Assert.True(await AnswersSearch());
            Assert.True((await Task.Run(() => GatewayProtocol.Instance.Put<object>(_device, "/terminal/emergency/v1/upgrade/ota"))).IsSuccess);

            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (await AnswersSearch() && DateTime.UtcNow < deadline)
            {
            }
            Assert.False(await AnswersSearch());
            while (!await AnswersSearch() && DateTime.UtcNow < deadline)
            {
            }
            Assert.True(await AnswersSearch());
            var version = await Task.Run(() => GatewayProtocol.Instance.Get<FirmwareVersionInfo>(_device, "/terminal/core/v1/version"));
            Assert.Equal("V1.7.0", version.Data.SystemVersion);
        }

        private static async Task<bool> AnswersSearch()
        {
            var found = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            DeviceDiscovery.Instance.StartSearchByIps(_ => found.TrySetResult(), "127.0.0.1", null);
            try
            {
                return await Task.WhenAny(found.Task, Task.Delay(1000)) == found.Task;
            }
            finally
            {
                DeviceDiscovery.Instance.StopSearchTimer();
            }
        }

        /// <summary>
        /// A program on the terminal (its plan and play list) comes back through the import's
        /// info-id request. (A media file would go on to ProgramMediaHelper, whose ImageHelper
        /// loads WPF types, so the program here holds a text.)
        /// </summary>
        [Fact]
        public async Task ProgramOnTheTerminalIsImported()
        {
            var text = new WidgetData { Type = "SingleLineText", Name = "hello", Duration = 5000, Metadata = Newtonsoft.Json.Linq.JObject.Parse("{\"text\":\"hello\"}") };
            var played = new PlayListData
            {
                Name = "on terminal", Width = 320, Height = 180,
                SceneItems = { new SceneData { Page = new PageData { WidgetContainers = new ObservableCollection<WidgetContainerData>
                    { new WidgetContainerData { Layout = new Layout { x = "0", y = "0", width = "320", height = "180" },
                        Contents = new Contents { Widgets = new ObservableCollection<WidgetData> { text } } } } } } }
            };
            File.WriteAllText(Path.Combine(_data, "planlist.json"), "{}");
            File.WriteAllText(Path.Combine(_data, "playlist0.json"), iJsonConvert.SerializeObject(played));
            foreach (var name in new[] { "planlist.json", "playlist0.json" })
            {
                await Task.Run(() => GatewayProtocol.Instance.Upload(_device, "/terminal/tools/v1/file/uploadUseBinary", Path.Combine(_data, name), "program/p1/" + name, (_, _) => { }));
            }
            await Task.Run(() => GatewayProtocol.Instance.Put<object>(_device, "/terminal/core/v1/play/transfer/end", null,
                new { isSupportMd5Checkout = true, confirmedInfos = new { identifier = "p1", name = "on terminal", planListUrl = "program/p1/planlist.json" } }));
            var task = new ProgramImportFromDeviceTask(_device.Sn, "t1", new PlayListData { Name = "imported" }, "p1");
            var states = new List<(ProgramImportFromDeviceTaskStatus, ProgramImportFromDeviceFailCode)>();
            KnownDevices()[_device.Sn] = _device;
            try
            {
                await Task.Run(() => new ImportFromDeviceTaskExecutor().ExecuteAsync(task, (status, _, fail) => states.Add((status, fail))));
            }
            finally
            {
                // Its token would be used for every later terminal with this SN.
                KnownDevices().TryRemove(_device.Sn, out _);
            }

            Assert.Equal((ProgramImportFromDeviceTaskStatus.ImportSuccess, ProgramImportFromDeviceFailCode.None), states.Last());
            Assert.Equal("hello", task.ProgramListData.SceneItems.Single().Page.WidgetContainers.Single().Contents.Widgets.Single().Name);
            Assert.Equal((320, 180), ((int)task.ProgramListData.Width, (int)task.ProgramListData.Height));
        }

        /// <summary>
        /// DeviceManager's constructor subscribes through the WPF dispatcher; as in EndToEndTests, an
        /// instance made without it holds the devices the import looks up by SN (and the tokens).
        /// </summary>
        private static ConcurrentDictionary<string, DeviceModel> KnownDevices()
        {
            var field = typeof(DeviceManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static)!;
            var devices = typeof(DeviceManager).GetField("_deviceModelDic", BindingFlags.NonPublic | BindingFlags.Instance)!;
            if (field.GetValue(null) == null)
            {
                var manager = (DeviceManager)RuntimeHelpers.GetUninitializedObject(typeof(DeviceManager));
                GC.SuppressFinalize(manager);
                devices.SetValue(manager, new ConcurrentDictionary<string, DeviceModel>());
                field.SetValue(null, manager);
            }
            return (ConcurrentDictionary<string, DeviceModel>)devices.GetValue(field.GetValue(null));
        }
    }
}
