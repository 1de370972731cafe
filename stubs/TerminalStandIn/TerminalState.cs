// Stand-in for the LED display terminal, not the real host: the state the stand-in keeps.
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace TerminalStandIn;

/// <summary>
/// What the stand-in terminal remembers: the login password, the issued tokens, and one JSON value
/// per gateway path, so every GET answers with what was last set. Values are saved to state.json in
/// the data folder after each change; received files go under files/ there. Keys starting with "_"
/// are bookkeeping and are never sent.
/// </summary>
public class TerminalState
{
    // Paths as called in 006 Core.Device (Control/**Repository.cs, Control/Auth/GatewayAuthRespository.cs).
    public const string VersionPath = "/terminal/core/v1/version";
    public const string SupportConfigPath = "/terminal/core/v1/support/function/config";
    public const string ScreenNamePath = "/terminal/core/v1/screen/name/address";
    public const string TimePath = "/terminal/core/v1/time";
    public const string RelayStatusPath = "/terminal/core/v1/relay/native/power/status";
    public const string FontSupportPath = "/terminal/core/v1/font/support";
    public const string UpgradeStatusPath = "/terminal/emergency/v1/upgrade/status";
    public const string OtaVersionPath = "/terminal/emergency/v1/upgrade/ota/version";
    public const string ProgramPagePath = "/terminal/core/v1/play/program/page";
    public const string PlayingPath = "/terminal/core/v1/play/program/playing/get";
    public const string WifiListPath = "/terminal/core/v1/wifi/station/list";
    public const string VideoSourceListPath = "/terminal/core/v1/video/source/list";
    public const string RebootPolicyPath = "/terminal/core/v1/reboot/policy";

    private readonly object _lock = new();
    private readonly TerminalOptions _options;
    private readonly string _statePath;
    private readonly JsonObject _routes;
    private readonly HashSet<string> _tokens = new();
    private string _password;
    private DateTime _offlineUntil;

    public TerminalState(TerminalOptions options)
    {
        _options = options;
        FilesRoot = Path.Combine(options.DataFolder, "files");
        Directory.CreateDirectory(FilesRoot);
        _statePath = Path.Combine(options.DataFolder, "state.json");
        JsonObject saved = File.Exists(_statePath) ? JsonNode.Parse(File.ReadAllText(_statePath)) as JsonObject : null;
        _password = options.Password ?? saved?["password"]?.ToString() ?? "123456";
        _routes = saved?["routes"] as JsonObject;
        saved?.Remove("routes");
        _routes ??= Seed(options);
        _routes[VersionPath]!["sn"] = options.Sn;
        if (options.OtaVersion != null)
        {
            _routes[OtaVersionPath] = OtaOffer(options.OtaVersion);
        }
        Save();
    }

    /// <summary>
    /// Folder that holds every file received through the upload path, laid out as the device paths.
    /// </summary>
    public string FilesRoot { get; }

    public string Sn => _options.Sn;

    /// <summary>
    /// Every request is logged here; this log is what the log download zips.
    /// </summary>
    public string LogPath => Path.Combine(_options.DataFolder, "terminal.log");

    /// <summary>
    /// True while a reboot keeps the terminal away (see TerminalOptions.RebootSeconds).
    /// </summary>
    public bool IsOffline
    {
        get
        {
            lock (_lock)
            {
                return DateTime.UtcNow < _offlineUntil;
            }
        }
    }

    public void GoOffline()
    {
        lock (_lock)
        {
            _offlineUntil = DateTime.UtcNow.AddSeconds(_options.RebootSeconds);
        }
    }

    public void Log(string line)
    {
        lock (_lock)
        {
            File.AppendAllText(LogPath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {line}{Environment.NewLine}");
        }
    }

    /// <summary>
    /// Zips the log into files/logs and returns the zip's device path.
    /// </summary>
    public string ZipLog()
    {
        const string devicePath = "logs/terminal_log.zip";
        string zip = LocalPath(devicePath);
        Directory.CreateDirectory(Path.GetDirectoryName(zip)!);
        lock (_lock)
        {
            File.Delete(zip);
            using ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create);
            archive.CreateEntryFromFile(LogPath, "terminal.log");
        }
        return devicePath;
    }

    /// <summary>
    /// Returns a new token when user and password match, otherwise null.
    /// </summary>
    public string Login(string userName, string password)
    {
        lock (_lock)
        {
            if (userName != _options.UserName || password != _password)
            {
                return null;
            }
            string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
            _tokens.Add(token);
            return token;
        }
    }

    public bool IsValidToken(string token)
    {
        lock (_lock)
        {
            return !string.IsNullOrEmpty(token) && _tokens.Contains(token);
        }
    }

    /// <summary>
    /// The old password must match; the tokens already issued stay valid.
    /// </summary>
    public bool ChangePassword(string userName, string oldPassword, string newPassword)
    {
        lock (_lock)
        {
            if (userName != _options.UserName || oldPassword != _password || string.IsNullOrEmpty(newPassword))
            {
                return false;
            }
            _password = newPassword;
            Save();
            return true;
        }
    }

    /// <summary>
    /// A copy of the value stored for the path, or null when nothing was stored.
    /// </summary>
    public JsonNode Read(string path)
    {
        lock (_lock)
        {
            return _routes[path]?.DeepClone();
        }
    }

    public bool Contains(string path)
    {
        lock (_lock)
        {
            return _routes.ContainsKey(path);
        }
    }

    /// <summary>
    /// Runs the change on the stored values under the lock and saves them afterwards.
    /// </summary>
    public T Edit<T>(Func<JsonObject, T> change)
    {
        lock (_lock)
        {
            T result = change(_routes);
            Save();
            return result;
        }
    }

    /// <summary>
    /// Maps a device path (e.g. "/sdcard/x/a.zip" or "media\a.mp4") into FilesRoot; null for paths
    /// that climb out with "..".
    /// </summary>
    public string LocalPath(string devicePath)
    {
        string relative = (devicePath ?? "").Replace('\\', '/').TrimStart('/');
        if (relative.Length == 0 || relative.Split('/').Any(x => x == ".."))
        {
            return null;
        }
        return Path.Combine(FilesRoot, relative);
    }

    /// <summary>
    /// Lower-case hex MD5, the form 014 FileManager.GetMD5WithFilePath gives.
    /// </summary>
    public static string Md5(string localPath)
    {
        using FileStream file = File.OpenRead(localPath);
        return Convert.ToHexStringLower(MD5.HashData(file));
    }

    /// <summary>
    /// Firmware version after an upgrade: "model" keeps the "V" form, "mainVersion" the numbers only.
    /// </summary>
    public static void ApplyVersion(JsonObject routes, string version)
    {
        if (string.IsNullOrWhiteSpace(version))
        {
            return;
        }
        string numbers = version.TrimStart('V', 'v');
        routes[VersionPath]!["model"] = "V" + numbers;
        routes[VersionPath]!["mainVersion"] = numbers;
        routes[SupportConfigPath]!["version"] = "V" + numbers;
        routes[OtaVersionPath] = OtaOffer(null);
    }

    /// <summary>
    /// OtaCheckVersionResult with a VersionResult, or with no data when there is nothing newer.
    /// </summary>
    private static JsonObject OtaOffer(string version)
    {
        JsonObject offer = version == null ? null : new JsonObject
        {
            ["url"] = "",
            ["version"] = version,
            ["size"] = 0,
            ["pkgType"] = "3",
            ["description"] = "stand-in OTA package",
        };
        return new JsonObject { ["code"] = 0, ["data"] = offer, ["msg"] = offer == null ? "latest" : "new version" };
    }

    private static JsonObject VideoInput(int number, string name, bool isInternal, TerminalOptions o) => new()
    {
        ["sourceNum"] = number,
        ["name"] = name,
        ["isInternalSource"] = isInternal,
        ["linkStatus"] = true,
        ["width"] = o.Width,
        ["height"] = o.Height,
        ["rate"] = 60,
        ["parentId"] = -1,
        ["supportResolutions"] = new JsonArray(new JsonObject { ["fps"] = new JsonArray(60), ["width"] = o.Width, ["height"] = o.Height }),
    };

    private void Save()
    {
        JsonObject root = new() { ["password"] = _password, ["routes"] = _routes.DeepClone() };
        File.WriteAllText(_statePath, root.ToJsonString());
    }

    /// <summary>
    /// Starting values, shaped like the 006 models each path is read into.
    /// </summary>
    private static JsonObject Seed(TerminalOptions o)
    {
        string numbers = o.Version.TrimStart('V', 'v');
        return new JsonObject
        {
            // Model/Auth/FirmwareVersionInfo.cs
            [VersionPath] = new JsonObject
            {
                ["sn"] = o.Sn,
                ["productName"] = o.ProductName,
                ["aliasName"] = o.AliasName,
                ["platform"] = o.Platform,
                ["model"] = "V" + numbers,
                ["mainVersion"] = numbers,
                ["fpga"] = "V1.0.0",
                ["mac"] = "02:00:00:00:00:01",
                ["osVersion"] = "stand-in",
                ["supportRegion"] = new JsonArray(new JsonObject { ["region"] = "GLOBAL" }),
            },
            // Model/Device/Features.cs SupportedFunctionConfig, Model/Device/SFConfigInfo.cs
            [SupportConfigPath] = new JsonObject
            {
                ["version"] = "V" + numbers,
                ["config_info"] = new JsonObject
                {
                    ["LIGHT"] = true,
                    ["SCREENPOWER"] = true,
                    ["DISPLAYCONTROL"] = true,
                    ["RELAYPOWER"] = true,
                    ["TIMEZONE"] = true,
                    ["REBOOT"] = true,
                    ["UPDATE"] = true,
                    ["UpgradeForOta"] = true,
                    ["PlayManager"] = new JsonObject { ["IsSupport"] = true, ["ProgramListManager"] = true, ["ProgramImport"] = true },
                },
            },
            // Model/Auth/ScreenUserInfo.cs
            [ScreenNamePath] = new JsonObject
            {
                ["aliasName"] = o.AliasName,
                ["registerAddress"] = new JsonObject { ["country"] = "", ["province"] = "", ["city"] = "", ["county"] = "", ["address"] = "" },
            },
            // Control/Brightness/Model/BrightValue.cs, BrightnessMode.cs, BrightnessNewMode.cs
            ["/terminal/core/v1/brightness"] = new JsonObject { ["ratio"] = 50 },
            ["/terminal/core/v1/brightness/mode"] = new JsonObject { ["type"] = "SCREEN_BRIGHTNESS", ["mode"] = "MANUALLY" },
            ["/terminal/core/v2/brightness/mode"] = new JsonObject { ["mode"] = 0 },
            // Control/Power/Model/PowerMode.cs, RelayPowerInfo.cs; DisplayControl/Model/DisplayControlModel.cs
            ["/terminal/core/v1/power/info/mode"] = new JsonObject { ["mode"] = 0 },
            [RelayStatusPath] = new JsonObject
            {
                ["relayStatus"] = new JsonArray(new JsonObject { ["status"] = 1, ["powerIndex"] = 0, ["type"] = "SCREEN" }),
            },
            ["/terminal/core/v1/screen/power/display/control"] = new JsonObject { ["state"] = 1 },
            // Control/TimeManager/Model/TimeZoneInfoModels.cs TimeAndZone; utcTimeMillis is worked out on read
            [TimePath] = new JsonObject { ["timeZone"] = "UTC", ["gmt"] = "GMT+00:00", ["isTimeOffsetEnable"] = false },
            // Control/VideoSource/Model/VideoSourceInfo.cs: the inputs; the rest of the list reply is
            // what was set (GatewayApi.VideoSourceList)
            [VideoSourceListPath] = new JsonObject
            {
                ["videoSourceList"] = new JsonArray(VideoInput(0, "Internal", true, o), VideoInput(1, "HDMI1", false, o)),
            },
            // Control/Reboot/Model/RebootData.cs: no restart policy until one is set
            [RebootPolicyPath] = new JsonObject { ["conditions"] = new JsonArray() },
            // Control/ExternalDevice/Model/Sensor.cs SensorList: the sensor on the board
            ["/terminal/core/v1/sensor/config"] = new JsonObject
            {
                ["sensorInfos"] = new JsonArray(new JsonObject
                {
                    ["sensorId"] = 1, ["functionId"] = 1, ["vendor"] = 1, ["vendorAliasName"] = "StandIn", ["baudRate"] = 2,
                    ["connected"] = true, ["previewUnit"] = 1, ["previewValue"] = "25.0",
                }),
            },
            // Control/NetWork/model/MobileNetwork.cs, NetworkConfiguration.cs HardwareExisted: a working 4G
            // module (EC20F), one physical SIM (simMode 1), one built-in APN in use,
            // airplane mode off; mobileNetState 1 is connected
            ["/terminal/core/v1/net/mobile/module/exist"] = new JsonObject { ["existed"] = true },
            ["/terminal/core/v1/net/module/work/status"] = new JsonObject { ["enable"] = true },
            ["/terminal/core/v1/softsim/info"] = new JsonObject
            {
                ["imei"] = "860000000000001", ["model"] = "EC20F", ["version"] = "stand-in", ["isSupportSoftSim"] = false,
            },
            ["/terminal/core/v1/device/key"] = new JsonObject { ["status"] = 0, ["deviceKey"] = "" },
            ["/terminal/core/v1/net/mobile/info"] = new JsonObject
            {
                ["basicConfigs"] = new JsonObject { ["mobileData"] = true, ["dataRoaming"] = false, ["enable4G"] = true, ["level"] = 4 },
                ["advanced"] = new JsonObject { ["networkType"] = "Auto", ["APN"] = new JsonObject { ["providerName"] = "StandIn" } },
            },
            ["/terminal/core/v1/monitor/apn/info"] = new JsonObject
            {
                ["APNs"] = new JsonArray(new JsonObject
                {
                    ["isNeedUpdate"] = false, ["id"] = "1", ["name"] = "StandIn", ["apn"] = "standin", ["proxy"] = "", ["port"] = "",
                    ["user"] = "", ["password"] = "", ["server"] = "", ["mmsc"] = "", ["mmsproxy"] = "", ["mmsport"] = "",
                    ["mcc"] = "001", ["mnc"] = "01", ["authtype"] = "-1", ["type"] = "default", ["protocol"] = "IPV4V6",
                    ["roamingProtocol"] = "IP", ["isUserDefined"] = false, ["isUsed"] = true,
                }),
            },
            ["/terminal/core/v1/airplane/mode"] = new JsonObject { ["enable"] = false },
            ["/terminal/core/v1/softsim/mode"] = new JsonObject { ["simMode"] = 1 },
            ["/terminal/core/v1/net/mobile/status"] = new JsonObject { ["mobileNetState"] = 1, ["netType"] = 4 },
            // Model/Publish/FontData.cs
            [FontSupportPath] = new JsonObject { ["supportFonts"] = new JsonArray() },
            ["/terminal/core/v1/font/path"] = new JsonObject { ["fontPath"] = "fonts" },
            // Model/Upgrade/OtaUpgradeState.cs, OtaCheckVersionResult.cs
            [UpgradeStatusPath] = new JsonObject { ["status"] = 0, ["stage"] = 0, ["progress"] = 0, ["updateType"] = "" },
            [OtaVersionPath] = OtaOffer(null),
            // Program/Model/DevicePlayListData.cs
            [ProgramPagePath] = new JsonObject { ["total"] = 0, ["programInfos"] = new JsonArray() },
            // Control/NetWork/WifiBean.cs WifiDescriptionList; state 0 is AccessPointState.Idle
            [WifiListPath] = new JsonObject
            {
                ["result"] = new JsonArray(
                    new JsonObject { ["ssid"] = "StandIn-WiFi", ["bssid"] = "02:00:00:00:00:02", ["level"] = 3, ["security"] = "WPA2", ["state"] = 0 },
                    new JsonObject { ["ssid"] = "StandIn-Guest", ["bssid"] = "02:00:00:00:00:03", ["level"] = 1, ["security"] = "NONE", ["state"] = 0 }),
            },
        };
    }
}
