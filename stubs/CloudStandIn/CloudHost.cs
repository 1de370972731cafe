// Stand-in for the cloud services, not the real hosts: the HTTP routes it serves.
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace CloudStandIn;

/// <summary>
/// One running stand-in cloud on http://BindAddress:Port, and with the same routes on
/// https://BindAddress:HttpsPort when that is given. What it keeps lives in the data folder:
/// release descriptions (&lt;channel&gt;/ProductUpgradeDescription.json), packages/, tracking.jsonl,
/// the PingBoss file tree under pingboss/, the account's players in players.json and the HTTPS
/// certificate (cloud.pfx, cloud.crt).
/// </summary>
public sealed class CloudHost : IAsyncDisposable
{
    // Literal query value of the oversea PingBoss address in 019 ViewModel/LEDScreen/CloudFlieViewMode.cs.
    private const string PINGBOSS_OVERSEA_CALRANO = "djEvY2FyZTIwd2ViLWJhY2tlbmQvYXBpL2xjdC1hcGkvd2hvbGVzYWxlcy9iYXNlLWluZm8vb3ZlcnNlYT9pc0Zpcm13YXJlUGFja2FnZT0x";
    private const string DESCRIPTION_FILE = "ProductUpgradeDescription.json";
    // Literal query value of ONLINE_UPGRADE_PACKAGE_URL in 006 Control/Upgrade/Online/BaseOtaUpgradeRepository.cs
    // (the online firmware list).
    private const string FIRMWARE_CALRANO = "djEvd2ViLWJhY2tlbmQtc2VydmljZS91cGdyYWRlL2RldGVjdA==";

    private readonly WebApplication _app;
    private readonly CloudOptions _options;
    private readonly object _trackingLock = new();
    private readonly object _playersLock = new();
    private readonly HashSet<string> _tokens = new();

    private CloudHost(WebApplication app, CloudOptions options)
    {
        _app = app;
        _options = options;
    }

    public static async Task<CloudHost> StartAsync(CloudOptions options, bool logRequests = false)
    {
        Directory.CreateDirectory(Path.Combine(options.DataFolder, "packages"));
        Directory.CreateDirectory(Path.Combine(options.DataFolder, "pingboss"));
        if (options.Firmware != null)
        {
            File.Copy(options.Firmware, Path.Combine(options.DataFolder, "packages", Path.GetFileName(options.Firmware)), true);
        }
        if (options.Package != null)
        {
            File.Copy(options.Package, Path.Combine(options.DataFolder, "packages", Path.GetFileName(options.Package)), true);
        }
        WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.ConfigureKestrel(kestrel =>
        {
            kestrel.Limits.MaxRequestBodySize = null;
            kestrel.Listen(IPAddress.Parse(options.BindAddress), options.Port);
            if (options.HttpsPort != 0)
            {
                X509Certificate2 certificate = Certificate(options);
                kestrel.Listen(IPAddress.Parse(options.BindAddress), options.HttpsPort, listen => listen.UseHttps(certificate));
            }
        });
        WebApplication app = builder.Build();
        CloudHost host = new(app, options);
        app.Run(async ctx =>
        {
            await host.HandleAsync(ctx);
            if (logRequests)
            {
                Console.WriteLine($"{DateTime.Now:HH:mm:ss} {ctx.Request.Method} {ctx.Request.Path}{ctx.Request.QueryString} -> {ctx.Response.StatusCode}");
            }
        });
        await app.StartAsync();
        return host;
    }

    public Task WaitForShutdownAsync() => _app.WaitForShutdownAsync();

    public async ValueTask DisposeAsync()
    {
        await _app.StopAsync();
        await _app.DisposeAsync();
    }

    private async Task HandleAsync(HttpContext ctx)
    {
        string path = ctx.Request.Path.Value ?? "/";
        string method = ctx.Request.Method;
        if (path.EndsWith("/" + DESCRIPTION_FILE))
        {
            await DescriptionAsync(ctx, path, method);
        }
        else if (path.StartsWith("/packages/") || path.StartsWith("/pingboss/"))
        {
            await FileAsync(ctx, path, method);
        }
        else if (path == "/sa")
        {
            await TrackingAsync(ctx, method);
        }
        else if (method == "GET" && (path == "/backend/lct-api/wholesales/base-info"
                                     || (path == "/gateway/apis" && ctx.Request.Query["calrano"] == PINGBOSS_OVERSEA_CALRANO)))
        {
            await WriteJsonAsync(ctx, new JsonObject { ["code"] = 0, ["message"] = "success", ["data"] = PingBossTree(BaseUrl(ctx)) });
        }
        else if (method == "POST" && path == "/gateway/apis" && ctx.Request.Query["calrano"] == FIRMWARE_CALRANO)
        {
            await WriteJsonAsync(ctx, FirmwareOffer(BaseUrl(ctx)));
        }
        else if (method == "POST" && path.StartsWith("/Rest/"))
        {
            await RestAsync(ctx, path);
        }
        else if (method == "GET" && path == "/api_host/host.json")
        {
            // NodeResultData<Data> (002 Protocol/NodeResultData.cs, Calrano.cs): 005 MainPageViewModel.GetNode
            // sets CommonUrl.DomainUrl/ManagerUrl/OssUrl from it. The domain is called as https://domain/...
            // (006 BaseOtaUpgradeRepository, 022 ConfigFileHelper), so it names the HTTPS port when there is one.
            string host = _options.HttpsPort == 0 ? ctx.Request.Host.Value : ctx.Request.Host.Host + ":" + _options.HttpsPort;
            await WriteJsonAsync(ctx, new JsonObject
            {
                ["statusCode"] = 10000,
                ["data"] = new JsonObject
                {
                    ["calrano"] = new JsonObject { ["domain"] = host, ["manager"] = host, ["oss"] = host, ["key"] = "" },
                },
            });
        }
        else
        {
            ctx.Response.StatusCode = 404;
        }
    }

    /// <summary>
    /// 011 Software/CheckUpdate/CheckUpdateService.cs: GET &lt;updateUrl&gt;/&lt;channel&gt;/ProductUpgradeDescription.json?&lt;time&gt;
    /// reads a CheckUpdateResult (011 Model/CheckUpdate/CheckUpdateResult.cs), not wrapped. A PUT of
    /// the same path stores a new description; until then one is built from the start options.
    /// </summary>
    private async Task DescriptionAsync(HttpContext ctx, string path, string method)
    {
        string file = LocalPath(path);
        if (method == "PUT" && file != null)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file)!);
            using StreamReader reader = new(ctx.Request.Body);
            JsonNode description = JsonNode.Parse(await reader.ReadToEndAsync());
            await File.WriteAllTextAsync(file, description!.ToJsonString());
            return;
        }
        if (method != "GET" || file == null)
        {
            ctx.Response.StatusCode = 405;
            return;
        }
        ctx.Response.ContentType = "application/json";
        if (File.Exists(file))
        {
            await ctx.Response.SendFileAsync(file);
            return;
        }
        string package = _options.Package == null ? null : Path.Combine(_options.DataFolder, "packages", Path.GetFileName(_options.Package));
        bool hasPackage = package != null && File.Exists(package);
        await WriteJsonAsync(ctx, new JsonObject
        {
            ["productType"] = "StandIn",
            ["productModel"] = "StandIn",
            ["productVersion"] = _options.VersionName,
            ["upgradeDescription"] = new JsonObject { ["en"] = "Stand-in release " + _options.VersionName, ["zh"] = "Stand-in release " + _options.VersionName },
            ["md5"] = hasPackage ? Md5(package) : "",
            ["size"] = hasPackage ? new FileInfo(package).Length.ToString() : "0",
            ["downloadAddress"] = hasPackage ? BaseUrl(ctx) + "/packages/" + Uri.EscapeDataString(Path.GetFileName(package)) : "",
            ["annexesDescription"] = new JsonObject
            {
                ["description"] = "",
                ["version"] = _options.VersionName,
                ["versionCode"] = _options.VersionCode,
                ["minOsVer"] = "",
            },
        });
    }

    /// <summary>
    /// GET serves a kept file as octet-stream with its length (015 NetHttpClient.Download needs
    /// both); PUT stores one, so packages and PingBoss files can be added while running.
    /// </summary>
    private async Task FileAsync(HttpContext ctx, string path, string method)
    {
        string file = LocalPath(Uri.UnescapeDataString(path));
        if (file == null)
        {
            ctx.Response.StatusCode = 400;
        }
        else if (method == "PUT")
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file)!);
            await using FileStream stream = File.Create(file);
            await ctx.Request.Body.CopyToAsync(stream);
        }
        else if (method == "GET" && File.Exists(file))
        {
            ctx.Response.ContentType = "application/octet-stream";
            ctx.Response.ContentLength = new FileInfo(file).Length;
            await ctx.Response.SendFileAsync(file);
        }
        else
        {
            ctx.Response.StatusCode = 404;
        }
    }

    /// <summary>
    /// 018 Services/TrackingPointServices.cs posts "gzip=1&amp;data_list=" + escaped Base64 of the
    /// gzipped JSON event list to TrackingPointConfig.TrackingUrl ("/sa?project=..."). Each event is
    /// appended to tracking.jsonl; a GET answers with all events kept.
    /// </summary>
    private async Task TrackingAsync(HttpContext ctx, string method)
    {
        string file = Path.Combine(_options.DataFolder, "tracking.jsonl");
        if (method == "GET")
        {
            JsonArray events = new();
            lock (_trackingLock)
            {
                foreach (string line in File.Exists(file) ? File.ReadAllLines(file) : [])
                {
                    events.Add(JsonNode.Parse(line));
                }
            }
            await WriteJsonAsync(ctx, events);
            return;
        }
        IFormCollection form = method == "POST" && ctx.Request.HasFormContentType ? await ctx.Request.ReadFormAsync() : null;
        string data = form?["data_list"];
        if (string.IsNullOrEmpty(data))
        {
            ctx.Response.StatusCode = 400;
            return;
        }
        byte[] bytes = Convert.FromBase64String(data);
        if (form!["gzip"] == "1")
        {
            using GZipStream gzip = new(new MemoryStream(bytes), CompressionMode.Decompress);
            using MemoryStream plain = new();
            gzip.CopyTo(plain);
            bytes = plain.ToArray();
        }
        JsonArray received = JsonNode.Parse(Encoding.UTF8.GetString(bytes)) as JsonArray ?? [];
        lock (_trackingLock)
        {
            File.AppendAllLines(file, received.Select(x => x!.ToJsonString()));
        }
        await ctx.Response.WriteAsync("ok");
    }

    /// <summary>
    /// RcfgxResponseV2 (008 Mode/*.cs) built from the folders under pingboss/: every folder is a
    /// tree_node, every file in it a tree_file whose file_path downloads it from this host.
    /// </summary>
    private JsonObject PingBossTree(string baseUrl)
    {
        string root = Path.Combine(_options.DataFolder, "pingboss");
        JsonArray nodes = new();
        JsonObject files = new();
        JsonObject sizes = new();
        Dictionary<string, int> ids = new() { [root] = 0 };
        int fileId = 0;
        foreach (string folder in Directory.GetDirectories(root, "*", SearchOption.AllDirectories).Order())
        {
            int id = ids[folder] = ids.Count;
            long updated = new DateTimeOffset(Directory.GetLastWriteTimeUtc(folder)).ToUnixTimeMilliseconds();
            string relativeFolder = Path.GetRelativePath(root, folder);
            nodes.Add(new JsonObject
            {
                ["id"] = id,
                ["uid"] = 0,
                ["pid"] = ids[Path.GetDirectoryName(folder)!],
                ["name"] = Path.GetFileName(folder),
                ["level"] = relativeFolder.Split(Path.DirectorySeparatorChar).Length,
                ["is_parent"] = Directory.GetDirectories(folder).Length > 0 ? 1 : 0,
                ["create_time"] = updated,
                ["update_time"] = updated,
            });
            long total = 0;
            foreach (FileInfo file in new DirectoryInfo(folder).GetFiles().OrderBy(x => x.Name))
            {
                total += file.Length;
                string relativeFile = Path.GetRelativePath(root, file.FullName).Replace(Path.DirectorySeparatorChar, '/');
                long fileTime = new DateTimeOffset(file.LastWriteTimeUtc).ToUnixTimeMilliseconds();
                files[(++fileId).ToString()] = new JsonObject
                {
                    ["id"] = fileId,
                    ["tree_id"] = id,
                    ["type"] = 1,
                    ["sn"] = "",
                    ["lct_version"] = "",
                    ["file_path"] = baseUrl + "/pingboss/" + string.Join('/', relativeFile.Split('/').Select(Uri.EscapeDataString)),
                    ["lamp_id"] = "",
                    ["file_size"] = file.Length.ToString(),
                    ["describe"] = file.Name,
                    ["model"] = "",
                    ["create_time"] = fileTime,
                    ["update_time"] = fileTime,
                    ["lamp_number_list"] = new JsonArray(),
                };
            }
            sizes[id.ToString()] = total.ToString();
        }
        return new JsonObject { ["tree_node"] = nodes, ["tree_file"] = files, ["tree_node_size"] = sizes };
    }

    /// <summary>
    /// Maps a request path into the data folder; null for paths that climb out with "..".
    /// </summary>
    private string LocalPath(string path)
    {
        string relative = path.Replace('\\', '/').TrimStart('/');
        return relative.Split('/').Any(x => x == "..") ? null : Path.Combine(_options.DataFolder, relative);
    }

    private static string BaseUrl(HttpContext ctx) => $"{ctx.Request.Scheme}://{ctx.Request.Host}";

    private static string Md5(string file)
    {
        using FileStream stream = File.OpenRead(file);
        return Convert.ToHexStringLower(MD5.HashData(stream));
    }

    /// <summary>
    /// GetUpgradePackageResult (006 Control/Upgrade/Online/BaseOtaUpgradeRepository.cs, OtaUpgradeInfo.cs),
    /// not wrapped, as GetOnlineUpgradePackage reads the body: the firmware package given at start as a
    /// system package ("3"); without one the url is empty, which the program reads as no package.
    /// </summary>
    private JsonObject FirmwareOffer(string baseUrl)
    {
        string package = _options.Firmware == null ? null : Path.Combine(_options.DataFolder, "packages", Path.GetFileName(_options.Firmware));
        bool hasPackage = package != null && File.Exists(package);
        return new JsonObject
        {
            ["version"] = _options.FirmwareVersion,
            ["upgradePackageType"] = "3",
            ["url"] = hasPackage ? baseUrl + "/packages/" + Uri.EscapeDataString(Path.GetFileName(package)) : "",
            ["size"] = hasPackage ? new FileInfo(package).Length : 0,
            ["checksum"] = new JsonObject { ["md5"] = hasPackage ? Md5(package) : "", ["sha256"] = "" },
            ["versionDescription"] = new JsonObject { ["en"] = "Stand-in firmware " + _options.FirmwareVersion, ["zhCN"] = "" },
        };
    }

    /// <summary>
    /// The player-management server that 006 Control/ServerConfig/ServerConfigRepository.cs calls on the
    /// address the user enters: every reply carries a "status" list (10000 ok, 10001 wrong account,
    /// 10202 unknown token, 10210 player name taken; IServerConfigRepository). A token is given for the
    /// start account; the players are those kept in players.json, which also keeps the identifiers handed out.
    /// </summary>
    private async Task RestAsync(HttpContext ctx, string path)
    {
        using StreamReader reader = new(ctx.Request.Body);
        string text = await reader.ReadToEndAsync();
        JsonNode body = string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text);
        string file = Path.Combine(_options.DataFolder, "players.json");
        int status = 10000;
        JsonObject data = null;
        lock (_playersLock)
        {
            JsonObject kept = (File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)) as JsonObject : null) ?? new JsonObject();
            JsonArray players = (JsonArray)(kept["players"] ??= new JsonArray());
            bool known = _tokens.Contains(ctx.Request.Headers["token"].ToString());
            switch (path)
            {
                // ServerCheckMode
                case "/Rest/Host":
                    break;
                // GetPlayerInfo in, PlayerToken out
                case "/Rest/Players" when (body?["username"]?.ToString() == _options.Account && body?["password"]?.ToString() == _options.AccountPassword):
                    string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
                    _tokens.Add(token);
                    data = new JsonObject { ["token"] = token, ["playerList"] = players.DeepClone() };
                    break;
                case "/Rest/Players":
                    status = 10001;
                    break;
                // playerName as a query value, StandardStatus out
                case "/Rest/playerExist" when known:
                    string name = ctx.Request.Query["playerName"];
                    status = players.Any(x => x?["name"]?.ToString() == name) ? 10210 : 10000;
                    break;
                // {"number"} in, PlayerIdentifierData out: new identifiers, kept as handed out
                case "/Rest/playerIdentifier" when known:
                    JsonArray handedOut = (JsonArray)(kept["identifiers"] ??= new JsonArray());
                    JsonArray identifiers = new();
                    for (int i = 0; i < ((int?)body?["number"] ?? 1); i++)
                    {
                        string identifier = Convert.ToHexString(RandomNumberGenerator.GetBytes(8));
                        handedOut.Add(identifier);
                        identifiers.Add(identifier);
                    }
                    File.WriteAllText(file, kept.ToJsonString());
                    data = new JsonObject { ["identifierList"] = identifiers };
                    break;
                case "/Rest/playerExist":
                case "/Rest/playerIdentifier":
                    status = 10202;
                    break;
                default:
                    status = 0;
                    break;
            }
        }
        if (status == 0)
        {
            ctx.Response.StatusCode = 404;
            return;
        }
        await WriteJsonAsync(ctx, new JsonObject { ["status"] = new JsonArray(status), ["data"] = data });
    }

    /// <summary>
    /// Self-signed, made the way the terminal stand-in makes its own, for BindAddress and localhost.
    /// Kept in the data folder (cloud.pfx, and cloud.crt for the machine to trust, see README), so a
    /// restart serves the same one.
    /// </summary>
    private static X509Certificate2 Certificate(CloudOptions options)
    {
        string pfx = Path.Combine(options.DataFolder, "cloud.pfx");
        if (!File.Exists(pfx))
        {
            using RSA rsa = RSA.Create(2048);
            CertificateRequest request = new("CN=CloudStandIn", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            SubjectAlternativeNameBuilder names = new();
            names.AddIpAddress(IPAddress.Parse(options.BindAddress));
            names.AddDnsName("localhost");
            request.CertificateExtensions.Add(names.Build());
            using X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
            File.WriteAllBytes(pfx, certificate.Export(X509ContentType.Pfx));
            File.WriteAllText(Path.Combine(options.DataFolder, "cloud.crt"), certificate.ExportCertificatePem());
        }
        // Loaded from PFX so the key is usable by SslStream on Windows too.
        return X509CertificateLoader.LoadPkcs12FromFile(pfx, null);
    }

    private static Task WriteJsonAsync(HttpContext ctx, JsonNode json)
    {
        ctx.Response.ContentType = "application/json";
        return ctx.Response.WriteAsync(json.ToJsonString());
    }
}
