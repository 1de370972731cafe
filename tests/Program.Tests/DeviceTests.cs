using System.Collections.Concurrent;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Device.Control.Power.Model;
using brireria.Core.Device;
using brireria.Core.Device.Control.Brightness.Model;
using brireria.Core.Device.Control.CommonModel;
using brireria.Core.Device.DAL.DbAccess;
using brireria.Core.Device.DAL.DBModel;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Protocol;
using brireria.Core.Device.Util;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Program.Tests
{
    /// <summary>The gateway listener takes port 16674 and the database folder is process-wide.</summary>
    [CollectionDefinition(nameof(DeviceTests), DisableParallelization = true)]
    public class DeviceCollection
    {
    }

    [Collection(nameof(DeviceTests))]
    public class DeviceTests
    {
        static DeviceTests()
        {
            // DeviceManager's constructor subscribes through the WPF dispatcher, which cannot load
            // here; GatewayProtocol only reads its device dictionary for the token.
            var manager = (DeviceManager)RuntimeHelpers.GetUninitializedObject(typeof(DeviceManager));
            GC.SuppressFinalize(manager);
            typeof(DeviceManager).GetField("_deviceModelDic", BindingFlags.NonPublic | BindingFlags.Instance)!
                .SetValue(manager, new ConcurrentDictionary<string, DeviceModel>());
            typeof(DeviceManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, manager);
        }

        public DeviceTests()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
        }

        [Fact]
        public void DeviceEntityIsAddedUpdatedAndQueried()
        {
            var db = DeviceModelDBAccess.Instance;
            var entity = new DeviceModelEntity { Sn = "SN1", AliasName = "a", IpAddress = "127.0.0.1", TerminalEntrancePortHttps = 16674 };
            Assert.False(db.UpdateIfExist(entity));
            Assert.Empty(db.Select(x => x.Sn == "SN1"));
            Assert.True(db.AddOrUpdate(entity));
            entity.AliasName = "b";
            Assert.True(db.AddOrUpdate(entity));
            var read = Assert.Single(db.Select(x => x.Sn == "SN1"));
            Assert.Equal(("b", "127.0.0.1", 16674), (read.AliasName, read.IpAddress, read.TerminalEntrancePortHttps));
        }

        [Fact]
        public void SearchReplyBecomesDeviceModel()
        {
            var reply = iJsonConvert.DeserializeObject<SearchResultDeviceModel>(
                "{\"productName\":\"NoSuchModel\",\"sn\":\"SN2\",\"aliasName\":\"Lobby\",\"width\":1920,\"height\":1080," +
                "\"tcpPort\":16606,\"terminalEntrancePortHttps\":16674,\"terminalEntrancePortWebSocket\":16675,\"maxWidth\":0}");
            var device = DeviceModelConvert.DeviceModelBySearch(reply, "127.0.0.1");
            Assert.Equal(("SN2", "Lobby", "127.0.0.1", 1920, 16606, 16674, 16675), (device.Sn, device.AliasName, device.IpAddress,
                device.DisplayWidth, device.TcpPort, device.TerminalEntrancePortHttps, device.TerminalEntrancePortWebSocket));
            Assert.Equal(4096, device.MaxWidth);
            Assert.Equal(DeviceType.CommonDevice, device.DeviceType);
        }

        /// <summary>
        /// The repositories' callback calls go through WPF dispatching, so the gateway requests they
        /// make are sent here through GatewayProtocol's blocking forms with the same paths and models.
        /// </summary>
        [Fact]
        public async Task PowerAndBrightnessRequestsReachTheTerminalAndRepliesAreRead()
        {
            var requests = new List<(string Line, string Auth, string Body)>();
            using var listener = ServeGateway(requests, line => line.StartsWith("POST") ? "{\"code\":0,\"data\":{\"mode\":2}}"
                : line.Contains("brightness") ? "{\"code\":0,\"data\":{\"type\":\"SCREEN_BRIGHTNESS\",\"mode\":\"TIMES\"}}"
                : "{\"code\":5,\"message\":\"busy\"}");
            var device = new DeviceModel { Sn = "SN3", IpAddress = "127.0.0.1", TerminalEntrancePortHttps = 16674, Status = DeviceStatus.OnlineLogged, Token = "tk" };

            var power = await Task.Run(() => GatewayProtocol.Instance.Post<PowerMode>(device, "/terminal/core/v1/power/info/mode", null, new PowerMode { Mode = 2 }));
            var brightness = await Task.Run(() => GatewayProtocol.Instance.Get<BrightnessMode>(device, "/terminal/core/v1/brightness/mode"));
            var failed = await Task.Run(() => GatewayProtocol.Instance.Get<PowerMode>(device, "/terminal/core/v1/power/info/mode"));

            Assert.Equal(("POST /terminal/core/v1/power/info/mode HTTP/1.1", "tk"), (requests[0].Line, requests[0].Auth));
            Assert.Equal(2, (int)JObject.Parse(requests[0].Body)["mode"]);
            Assert.True(power.IsSuccess);
            Assert.Equal(2, power.Data.Mode);
            Assert.Equal(CommonEnum.AdjustModel.TIMES, brightness.Data.AdjustModel);
            Assert.Equal((5, "busy"), (failed.Code, failed.OriginalMessage));
            Assert.Null(failed.Data);
        }

        /// <summary>Answers HTTPS requests on 127.0.0.1:16674 with a self-signed certificate.</summary>
        internal static TcpListener ServeGateway(List<(string, string, string)> requests, Func<string, string> reply)
        {
            var cert = new CertificateRequest("CN=127.0.0.1", RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
                .CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
            var listener = new TcpListener(IPAddress.Loopback, 16674);
            listener.Start();
            _ = Task.Run(async () =>
            {
                while (true)
                {
                    var client = await listener.AcceptTcpClientAsync();
                    _ = Task.Run(async () =>
                    {
                        using var ssl = new SslStream(client.GetStream());
                        await ssl.AuthenticateAsServerAsync(cert);
                        var reader = new StreamReader(ssl);
                        for (string line; (line = await reader.ReadLineAsync()) != null;)
                        {
                            var headers = new Dictionary<string, string>();
                            for (string h; !string.IsNullOrEmpty(h = await reader.ReadLineAsync());)
                                headers[h[..h.IndexOf(':')].ToLower()] = h[(h.IndexOf(':') + 1)..].Trim();
                            var body = new char[int.Parse(headers.GetValueOrDefault("content-length", "0"))];
                            if (body.Length > 0) await reader.ReadBlockAsync(body);
                            lock (requests) requests.Add((line, headers.GetValueOrDefault("authorization"), new string(body)));
                            var json = reply(line);
                            await ssl.WriteAsync(Encoding.UTF8.GetBytes(
                                $"HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nConnection: close\r\nContent-Length: {Encoding.UTF8.GetByteCount(json)}\r\n\r\n{json}"));
                        }
                    });
                }
            });
            return listener;
        }
    }
}
