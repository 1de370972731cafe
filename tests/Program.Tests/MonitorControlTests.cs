using System.Reflection;
using System.Runtime.CompilerServices;
using brireria.Core.Device.Control.ColorTemperature.Model;
using brireria.Core.Device.Control.Reboot.Model;
using brireria.Core.Device.Control.VideoSource.Model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Protocol;
using Brireria.Core.Device.Control.NetWork.model;
using Brireria.UI.MonitorControl.DataConvert;
using Brireria.UI.MonitorControl.ViewModel.FourG;
using Newtonsoft.Json.Linq;
using TerminalStandIn;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The screen control views send through repositories whose callback forms need the WPF
    /// dispatcher, so their requests go here through GatewayProtocol's blocking forms with the
    /// same paths and models (the listener is DeviceTests' on port 16674).
    /// </summary>
    [Collection(nameof(DeviceTests))]
    public class MonitorControlTests
    {
        [Fact]
        public async Task ColourTemperatureRebootAndResolutionRequestsReachTheTerminal()
        {
            var requests = new List<(string Line, string Auth, string Body)>();
            using var listener = DeviceTests.ServeGateway(requests, line => line.Contains("recommend")
                ? "{\"code\":0,\"data\":{\"Width\":1920,\"Height\":1080,\"Rate\":50}}" : "{\"code\":0}");
            var device = new DeviceModel { Sn = "SN9", IpAddress = "127.0.0.1", TerminalEntrancePortHttps = 16674, Status = DeviceStatus.OnlineLogged };

            await Task.Run(() => GatewayProtocol.Instance.Post<ColorTemperatureData>(device, "/terminal/core/v1/colorTemperature", null, new ColorTemperatureData { Value = 6500 }));
            await Task.Run(() => GatewayProtocol.Instance.Post<object>(device, "/terminal/core/v1/execute/reboot", null, new RebootData()));
            await Task.Run(() => GatewayProtocol.Instance.Post<ResulutionData>(device, "/terminal/core/v1/video/source/inside/current/resolution", null, new ResulutionData("1920x1080p-60")));
            var custom = await Task.Run(() => GatewayProtocol.Instance.Post<RecCustomResolution>(device, "/terminal/core/v1/video/source/calculate/recommend/resolution", null,
                new RecCustomResolution { Width = 1920, Height = 1080, Rate = 60 }));

            Assert.Equal(6500, (int)JObject.Parse(requests[0].Body)["colorTemperature"]);
            Assert.Equal(("REBOOT", "IMMEDIATELY"), ((string)JObject.Parse(requests[1].Body)["type"], (string)JObject.Parse(requests[1].Body)["executionType"]));
            Assert.Equal("POST /terminal/core/v1/video/source/inside/current/resolution HTTP/1.1", requests[2].Line);
            Assert.Equal("1920x1080p-60", (string)JObject.Parse(requests[2].Body)["value"]);
            Assert.False((bool)JObject.Parse(requests[3].Body)["ImmediatelySetUp"]);
            Assert.Equal((1920, 1080, 50), (custom.Data.Width, custom.Data.Height, custom.Data.Rate));
        }

        /// <summary>
        /// The APN dialog's boxes set CarrierName, Apn, Mcc and Mnc; Confirm hands GetApnInfo's profile to
        /// SetAPNInfo, which posts the APN list. (The constructor reads WPF resources and ConfirmCommand
        /// takes the window, so both are skipped.)
        /// </summary>
        [Fact]
        public async Task ApnDialogEntriesReachSetApnInfo()
        {
            var requests = new List<(string Line, string Auth, string Body)>();
            using var listener = DeviceTests.ServeGateway(requests, _ => "{\"code\":0}");
            var device = new DeviceModel { Sn = "SN28", IpAddress = "127.0.0.1", TerminalEntrancePortHttps = 16674, Status = DeviceStatus.OnlineLogged };
            var vm = (ApnInfoViewModel)RuntimeHelpers.GetUninitializedObject(typeof(ApnInfoViewModel));
            foreach (var name in new[] { "_carrierName", "_apn", "_mcc", "_mnc" })
                typeof(ApnInfoViewModel).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(vm, "");
            typeof(ApnInfoViewModel).GetField("_apns", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(vm, new List<string> { "cmnet" });

            (vm.Apn, vm.Mcc, vm.Mnc) = ("cmiot", "460", "04");
            Assert.False(vm.IsConfirmEnabled);
            vm.CarrierName = "Carrier A";
            Assert.True(vm.IsConfirmEnabled);
            var apn = (ApnInfo)typeof(ApnInfoViewModel).GetMethod("GetApnInfo", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(vm, null);
            await Task.Run(() => GatewayProtocol.Instance.Post<object>(device, "/terminal/core/v1/monitor/apn/info", null, new APNs { ApnList = [apn] }));

            var sent = JObject.Parse(requests[0].Body)["APNs"][0];
            Assert.Equal(("Carrier A", "cmiot", "460", "04"), ((string)sent["name"], (string)sent["apn"], (string)sent["mcc"], (string)sent["mnc"]));
        }

        /// <summary>
        /// A weekly restart set as RebootRepository.SetRebootSolution sends it is kept by the terminal
        /// stand-in (which does not restart) and read back from GetRebootSolution's path (the repository's
        /// callback forms post through WPF).
        /// </summary>
        [Fact]
        public async Task RestartPolicySetReadsBack()
        {
            var data = Directory.CreateTempSubdirectory().FullName;
            await using var terminal = await TerminalHost.StartAsync(new TerminalOptions { DataFolder = data });
            var device = EndToEndTests.Terminal(await EndToEndTests.Login("123456"));
            var cron = CronExpressionGenerat.GeneratCronExpression("08:30:00", "?", "*", "2,6", "*");
            var plan = new RebootData { ExecutionType = ExecutionTypeEnum.BY_CONDITIONS.ToString() };
            plan.Conditions.Add(new brireria.Core.Device.Control.Reboot.Model.Condition { Cron = [cron], Enable = true, StartTime = "2025-01-01 00:00:00" });

            Assert.True((await GatewayProtocol.Instance.PostTask<RebootData>(device, "/terminal/core/v1/execute/reboot", null, plan)).IsSuccess);
            var read = await GatewayProtocol.Instance.GetTask<RebootData>(device, "/terminal/core/v1/reboot/policy");

            var condition = Assert.Single(read.Data.Conditions);
            Assert.Equal((cron, true, "2025-01-01 00:00:00"), (Assert.Single(condition.Cron), condition.Enable, condition.StartTime));
        }
    }
}
