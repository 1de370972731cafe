using System.Collections.ObjectModel;
using System.Reflection;
using Brireria.Bll.Device.Control;
using Brireria.Core.Device.Control.Power;
using Brireria.Core.Device.Control.Power.Model;
using brireria.Core.Device.Control;
using brireria.Core.Device.Control.Reboot.Model;
using Brireria.UI.MonitorControl.DataConvert;
using Brireria.UI.MonitorControl.Models;
using Brireria.UI.MonitorControl.ViewModel.UserControlViewMode;
using brireria.Core.Device.Control.PlayControl.Model;
using brireria.Core.Device.Control.ScreenStatus.Model;
using brireria.Core.Device.Control.VideoSource.Model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Protocol;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The settings cards and the picture page (019) send volume, black screen, relay power and the
    /// source switch through repositories whose callback forms answer through the WPF dispatcher, so
    /// their paths and models go through GatewayProtocol's blocking forms against DeviceTests'
    /// listener on 127.0.0.1:16674.
    /// </summary>
    [Collection(nameof(DeviceTests))]
    public class MonitorHomeControlTests
    {
        [Fact]
        public async Task VolumeBlackScreenRelayAndSourceSwitchReachTheTerminal()
        {
            var requests = new List<(string Line, string Auth, string Body)>();
            using var listener = DeviceTests.ServeGateway(requests, _ => "{\"code\":0}");
            var device = new DeviceModel { Sn = "SN19H", IpAddress = "127.0.0.1", TerminalEntrancePortHttps = 16674, Status = DeviceStatus.OnlineLogged };

            await Task.Run(() => GatewayProtocol.Instance.Post<Volume>(device, "/terminal/core/v1/volume", null, new Volume { Ratio = 35 }));
            await Task.Run(() => GatewayProtocol.Instance.Post<ScreenStatusData>(device, GatewayRequestUrl.nvSetScreenPowerState, null, new ScreenStatusData { Status = "CLOSE" }));
            await Task.Run(() => GatewayProtocol.Instance.Post<List<RelayPower>>(device, "/terminal/core/v1/relay/native/switchByType", null,
                new List<RelayPower> { new RelayPower { Name = "Relay1", Status = 1 } }));
            var switched = await Task.Run(() => GatewayProtocol.Instance.Post<CurrentSource>(device, GatewayRequestUrl.SwitchSource, null, new CurrentSource { VideoSourceType = 1 }));

            Assert.Equal(35, (int)JObject.Parse(requests[0].Body)["ratio"]);
            var state = JObject.Parse(requests[1].Body);
            Assert.Equal(("SCREENPOWER", "CLOSE"), ((string)state["type"], (string)state["state"]));
            var relay = JArray.Parse(requests[2].Body)[0];
            Assert.Equal(("Relay1", 1), ((string)relay["type"], (int)relay["status"]));
            Assert.Equal("POST /terminal/core/v1/video/source HTTP/1.1", requests[3].Line);
            Assert.Equal(1, (int)JObject.Parse(requests[3].Body)["VideoSourceType"]);
            Assert.True(switched.IsSuccess);
        }

        /// <summary>
        /// A weekly restart rule as the schedule dialogs write it (time, "?" day, weekdays 2 and 6)
        /// reads back as the same time and weekdays, and goes out as a by-conditions reboot.
        /// </summary>
        [Fact]
        public async Task WeeklyRestartScheduleRoundTripsAndReachesTheTerminal()
        {
            var cron = CronExpressionGenerat.GeneratCronExpression("08:30:00", "?", "*", "2,6", "*");
            var weekdays = new bool[7];
            Assert.True(CronExpressionGenerat.IsWeekCheck(cron, ref weekdays));
            Assert.Equal(new[] { false, true, false, false, false, true, false }, weekdays);
            Assert.Equal(new TimeSpan(8, 30, 0), CronExpressionGenerat.GetGetTimeSpan(cron));
            Assert.False(CronExpressionGenerat.IsEveryDay(cron) || CronExpressionGenerat.IsOnce(cron));

            var requests = new List<(string Line, string Auth, string Body)>();
            using var listener = DeviceTests.ServeGateway(requests, _ => "{\"code\":0}");
            var device = new DeviceModel { Sn = "SN19R", IpAddress = "127.0.0.1", TerminalEntrancePortHttps = 16674, Status = DeviceStatus.OnlineLogged };
            var plan = new RebootData { ExecutionType = ExecutionTypeEnum.BY_CONDITIONS.ToString() };
            plan.Conditions.Add(new brireria.Core.Device.Control.Reboot.Model.Condition { Cron = new List<string> { cron }, Enable = true });
            await Task.Run(() => GatewayProtocol.Instance.Post<RebootData>(device, "/terminal/core/v1/execute/reboot", null, plan));

            var sent = JObject.Parse(requests[0].Body);
            Assert.Equal(("BY_CONDITIONS", "0 30 8 ? * 2,6 *"), ((string)sent["executionType"], (string)sent["conditions"][0]["cron"][0]));
        }

        /// <summary>
        /// Weekdays stored as day names, as a list or as a range, read back as the same days.
        /// </summary>
        [Fact]
        public void WeekdaysStoredAsDayNamesReadBack()
        {
            var weekdays = new bool[7];
            Assert.True(CronExpressionGenerat.IsWeekCheck("0 30 8 ? * MON,WED *", ref weekdays));
            Assert.Equal(new[] { false, true, false, true, false, false, false }, weekdays);
            Assert.True(CronExpressionGenerat.IsWeekCheck("0 30 8 ? * MON-FRI *", ref weekdays));
            Assert.Equal(new[] { false, true, true, true, true, true, false }, weekdays);
        }

        /// <summary>
        /// The relay entry of the power buttons (port and link -1, with the relay's own power index)
        /// is the on-board supply, which the card conditions leave out; a card route is not.
        /// </summary>
        [Fact]
        public void RelayPowerEntryCountsAsBoardPower()
        {
            Assert.True(PowerConvert.IsBoardPower(new OnePowerMode { ConnectIndex = -1, PortIndex = -1, PowerIndex = 0 }));
            Assert.False(PowerConvert.IsBoardPower(new OnePowerMode { ConnectIndex = 0, PortIndex = 1, PowerIndex = 0 }));
        }

        /// <summary>
        /// A power button whose routes lie on cards on two ports with the same link index hands
        /// PowerCommonViewModel.SetFunPowerInfo's repository one switch record per card (the
        /// repository's own post answers through WPF, so a recorder stands in for it).
        /// </summary>
        [Fact]
        public void FunctionPowerSwitchSendsOneRecordPerCard()
        {
            var field = typeof(PowerService).GetField("_powerRepository", BindingFlags.NonPublic | BindingFlags.Instance)!;
            var saved = field.GetValue(PowerService.Instance);
            var repository = DispatchProxy.Create<IPowerRepository, CallRecorder>();
            field.SetValue(PowerService.Instance, repository);
            try
            {
                var button = new PowerButtonModel("Screen", new ObservableCollection<bool> { true, true });
                button.PowerModeList.Add(new OnePowerMode { PortIndex = 0, ConnectIndex = 0, PowerIndex = 1, Type = "Screen" });
                button.PowerModeList.Add(new OnePowerMode { PortIndex = 1, ConnectIndex = 0, PowerIndex = 2, Type = "Screen" });

                _ = new PowerCommonViewModel().SetFunPowerInfo(button, 1);

                var sent = (List<FunPowerDataForSet>)((CallRecorder)(object)repository).Calls.Single(c => c.Name == "SetFunpowerInfo").Args[0];
                Assert.Equal(new[] { (0, 1), (1, 2) }, sent.Select(r => (r.PortIndex, Assert.Single(r.Conditions).PowerIndex)));
            }
            finally
            {
                field.SetValue(PowerService.Instance, saved);
            }
        }
    }

    /// <summary>Records the calls made on a repository interface; void members only.</summary>
    public class CallRecorder : DispatchProxy
    {
        public List<(string Name, object[] Args)> Calls { get; } = new();

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            Calls.Add((targetMethod.Name, args));
            return null;
        }
    }
}
