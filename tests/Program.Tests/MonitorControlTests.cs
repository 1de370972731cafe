using brireria.Core.Device.Control.ColorTemperature.Model;
using brireria.Core.Device.Control.Reboot.Model;
using brireria.Core.Device.Control.VideoSource.Model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Protocol;
using Newtonsoft.Json.Linq;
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
    }
}
