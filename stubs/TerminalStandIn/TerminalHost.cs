// Stand-in for the LED display terminal, not the real host: starts its UDP, HTTPS and WebSocket sides.
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace TerminalStandIn;

/// <summary>
/// One running stand-in terminal: the UDP search answer on UdpPort, the gateway over HTTPS on
/// HttpsPort (a self-signed certificate made at start; 006 GatewayProtocol accepts any certificate
/// on port 16674) and the WebSocket channel as plain ws:// on WebSocketPort. Can be started
/// in-process (tests) or through Program.
/// </summary>
public sealed class TerminalHost : IAsyncDisposable
{
    private readonly WebApplication _app;
    private readonly UdpSearchResponder _udp;

    private TerminalHost(WebApplication app, UdpSearchResponder udp, TerminalState state)
    {
        _app = app;
        _udp = udp;
        State = state;
    }

    public TerminalState State { get; }

    public static async Task<TerminalHost> StartAsync(TerminalOptions options, bool logRequests = false)
    {
        TerminalState state = new(options);
        DeviceEventHub events = new();
        GatewayApi api = new(state, events);
        IPAddress address = IPAddress.Parse(options.BindAddress);
        X509Certificate2 certificate = CreateCertificate(address);

        WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.ConfigureKestrel(kestrel =>
        {
            kestrel.Limits.MaxRequestBodySize = null;
            kestrel.Listen(address, options.HttpsPort, listen => listen.UseHttps(certificate));
            kestrel.Listen(address, options.WebSocketPort);
        });
        WebApplication app = builder.Build();
        app.UseWebSockets();
        app.Run(async ctx =>
        {
            await api.HandleAsync(ctx);
            if (logRequests)
            {
                Console.WriteLine($"{DateTime.Now:HH:mm:ss} {ctx.Request.Method} {ctx.Request.Path}{ctx.Request.QueryString} -> {ctx.Response.StatusCode}");
            }
        });
        await app.StartAsync();

        UdpSearchResponder udp = new(new IPEndPoint(address, options.UdpPort), () => SearchReply(options, state));
        return new TerminalHost(app, udp, state);
    }

    /// <summary>
    /// Completes when the host is told to stop (Ctrl+C or SIGTERM).
    /// </summary>
    public Task WaitForShutdownAsync() => _app.WaitForShutdownAsync();

    public async ValueTask DisposeAsync()
    {
        _udp.Dispose();
        await _app.StopAsync();
        await _app.DisposeAsync();
    }

    /// <summary>
    /// SearchResultDeviceModel (006 Model/Device/SearchResultDeviceModel.cs), field names as there,
    /// "maxHeght" included. The alias and firmware come from the current state; none while rebooting.
    /// </summary>
    private static string SearchReply(TerminalOptions options, TerminalState state)
    {
        if (state.IsOffline)
        {
            return null;
        }
        JsonNode version = state.Read(TerminalState.VersionPath);
        bool anyAddress = IPAddress.Parse(options.BindAddress).Equals(IPAddress.Any);
        return new JsonObject
        {
            ["productName"] = options.ProductName,
            ["platform"] = options.Platform,
            ["sn"] = options.Sn,
            ["width"] = options.Width,
            ["height"] = options.Height,
            ["aliasName"] = version?["aliasName"]?.DeepClone(),
            ["key"] = options.Key,
            ["ftpPort"] = options.FtpPort,
            ["tcpPort"] = 0,
            ["syssetFtpPort"] = 0,
            ["syssetTcpPort"] = 0,
            ["modelId"] = 0,
            ["privacy"] = false,
            ["terminalEntrancePortHttps"] = options.HttpsPort,
            ["terminalEntrancePortWebSocket"] = options.WebSocketPort,
            ["maxWidth"] = Math.Max(options.Width, 4096),
            ["maxHeght"] = Math.Max(options.Height, 4096),
            // DeviceConnectInfo: type 0 is DeviceConnectType.ETH0.
            ["ipBeans"] = anyAddress ? null : new JsonArray(new JsonObject { ["type"] = 0, ["ip"] = options.BindAddress, ["priority"] = 0 }),
        }.ToJsonString();
    }

    private static X509Certificate2 CreateCertificate(IPAddress address)
    {
        using RSA rsa = RSA.Create(2048);
        CertificateRequest request = new("CN=TerminalStandIn", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        SubjectAlternativeNameBuilder names = new();
        names.AddIpAddress(address);
        names.AddDnsName("localhost");
        request.CertificateExtensions.Add(names.Build());
        using X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
        // Reloaded from PFX so the key is usable by SslStream on Windows too.
        return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
    }
}
