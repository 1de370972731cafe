// Stand-in for the LED display terminal, not the real host: the gateway HTTP routes it serves.
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;

namespace TerminalStandIn;

/// <summary>
/// Answers the gateway calls of 006 Protocol/GatewayProtocol.cs (https://ip:16674/terminal/...).
/// Every JSON reply is the GatewayResultData envelope {"code","message","data"}; code 0 is success,
/// 39 a missing or unknown token (GATEWAY_AUTHENTICATION_FAIL_CODE), 24 a wrong password
/// (AuthRepositoryUtil.PASSWORDFAILCODE). The token is the raw "Authorization" header. Paths not
/// handled below are a plain store: POST/PUT keep the JSON body (objects merged key by key), GET
/// returns what is kept (404 when nothing is), DELETE forgets it. Replies to sets carry no data,
/// since some callers read them as string, int or bool.
/// </summary>
public class GatewayApi
{
    private const int SUCCESS = 0;
    private const int FAIL = 1;
    private const int PASSWORD_FAIL = 24;
    private const int AUTHENTICATION_FAIL = 39;
    private const int STEP = 50;
    private const int UPGRADE_SECONDS = 5;
    // The program subscribes to the scan boards' answer only once the config post is accepted.
    private const int SCAN_BOARD_SECONDS = 1;

    // Reachable without a token (GatewayProtocol.NotCheckLoginStatusPaths).
    private static readonly HashSet<string> OpenPaths =
    [
        "/terminal/core/v1/login",
        TerminalState.VersionPath,
        TerminalState.SupportConfigPath,
    ];

    private readonly TerminalState _state;
    private readonly DeviceEventHub _events;

    public GatewayApi(TerminalState state, DeviceEventHub events)
    {
        _state = state;
        _events = events;
    }

    public async Task HandleAsync(HttpContext ctx)
    {
        // A rebooting terminal answers nothing.
        if (_state.IsOffline)
        {
            ctx.Abort();
            return;
        }
        if (ctx.WebSockets.IsWebSocketRequest)
        {
            await _events.RunAsync(await ctx.WebSockets.AcceptWebSocketAsync(), ctx.RequestAborted);
            return;
        }
        string path = ctx.Request.Path.Value ?? "";
        // MODE_POWER in 006 Control/GatewayRequestUrl.cs reads "/terminal/core//v1/...".
        while (path.Contains("//"))
        {
            path = path.Replace("//", "/");
        }
        _state.Log($"{ctx.Request.Method} {path}{ctx.Request.QueryString}");
        if (!path.StartsWith("/terminal/"))
        {
            ctx.Response.StatusCode = 404;
            return;
        }
        if (!OpenPaths.Contains(path) && !_state.IsValidToken(ctx.Request.Headers.Authorization.ToString()))
        {
            await Reply(ctx, AUTHENTICATION_FAIL, null, "token invalid");
            return;
        }
        IQueryCollection query = ctx.Request.Query;
        switch (ctx.Request.Method, path)
        {
            // Control/Auth/GatewayAuthRespository.cs Connect, ChangePwd, ModifyScreenUserInfo
            case ("POST", "/terminal/core/v1/login"):
                await LoginAsync(ctx);
                break;
            case ("PUT", "/terminal/core/v1/login/account/modify"):
                JsonNode change = await ReadJsonAsync(ctx);
                bool changed = _state.ChangePassword(Str(change?["username"]), Str(change?["password"]), Str(change?["newPassword"]));
                await Reply(ctx, changed ? SUCCESS : PASSWORD_FAIL, null, changed ? "success" : "password error");
                break;
            case ("PUT", "/terminal/core/v1/version/userinfo/modify"):
                await SetScreenInfoAsync(ctx, await ReadJsonAsync(ctx) as JsonObject);
                break;
            // Control/TimeManager/TimeManagerRepository.cs GetZone, CalibrateTime, SetZone
            case ("GET", TerminalState.TimePath):
                await Reply(ctx, SUCCESS, ReadTime());
                break;
            case ("POST", TerminalState.TimePath):
                await SetTimeAsync(ctx, await ReadJsonAsync(ctx) as JsonObject);
                break;
            // Control/Power/PowerRepository.cs SetRelayPowerInfo
            case ("POST", "/terminal/core/v1/relay/native/switchByType"):
                await SwitchRelaysAsync(ctx, await ReadJsonAsync(ctx) as JsonArray);
                break;
            // Control/Publish/PublishRepository.cs (UpdateFontInfo, StartTransfer, EndTransfer),
            // Control/BaseRepository.cs RetryTransferFile, Upgrade/Local/GatewayUpgradeRepository.cs
            case ("PUT", "/terminal/core/v1/update/font"):
                await AddFontsAsync(ctx, await ReadJsonAsync(ctx));
                break;
            case ("PUT", "/terminal/tools/v1/file/uploadUseBinary"):
            case ("PUT", "/terminal/tools/v1/file/upload"):
                await UploadAsync(ctx, query["targetDir"], query["fileName"]);
                break;
            case ("GET", "/terminal/tools/v1/file/download"):
                await DownloadAsync(ctx, _state.LocalPath(query["filePath"]));
                break;
            case ("GET", "/terminal/tools/v1/file/download/quick/key"):
                string keyFile = _state.LocalPath(query["filePath"]);
                await Reply(ctx, SUCCESS, keyFile != null && File.Exists(keyFile) ? JsonValue.Create(TerminalState.Md5(keyFile)) : null);
                break;
            case ("DELETE", "/terminal/tools/v1/file"):
                string deleteFile = _state.LocalPath(query["filePath"]);
                if (deleteFile != null && File.Exists(deleteFile))
                {
                    File.Delete(deleteFile);
                }
                await Reply(ctx, SUCCESS, null);
                break;
            case ("PUT", "/terminal/core/v1/play/transfer/start"):
                await StartTransferAsync(ctx, await ReadJsonAsync(ctx) as JsonObject);
                break;
            case ("PUT", "/terminal/core/v1/play/transfer/end"):
                await EndTransferAsync(ctx, await ReadJsonAsync(ctx) as JsonObject);
                break;
            // Program/DeviceProgramRepository.cs reads the playing program with a PUT.
            case ("PUT", TerminalState.PlayingPath):
                await Reply(ctx, SUCCESS, _state.Read(TerminalState.PlayingPath));
                break;
            // Program/DeviceProgramRepository.cs GetProgramDetailed, read by the import from a terminal.
            case ("GET", "/terminal/core/v1/play/program/info-id"):
                await ProgramInfoAsync(ctx, query["id"]);
                break;
            // Control/ServerConfig/ServerConfigRepository.cs BindServer; its GetBindStatus reads the kept binding.
            case ("POST", "/terminal/core/v1/calrano/bind"):
                await BindAsync(ctx, await ReadJsonAsync(ctx) as JsonObject);
                break;
            // Log/LogRepository.cs: the zip of the terminal's log is made at once, so a check finds it done.
            case ("PUT", "/terminal/core/v1/log/running/zip/get"):
            case ("PUT", "/terminal/core/v1/log/sys/running/zip/get"):
                await Reply(ctx, SUCCESS, new JsonObject { ["generalUrl"] = "/", ["zipUrl"] = _state.ZipLog() });
                break;
            case ("PUT", "/terminal/core/v1/running/log/zip/check"):
            case ("PUT", "/terminal/core/v1/sys/log/zip/check"):
                await Reply(ctx, SUCCESS, new JsonObject { ["result"] = true, ["zipping"] = false, ["generalUrl"] = "/", ["zipUrl"] = _state.ZipLog() });
                break;
            // Control/Reboot/RebootRepository.cs: a BY_CONDITIONS body (SetRebootSolution) is the restart
            // policy, read back from the policy path; any other restarts now.
            case ("POST", "/terminal/core/v1/execute/reboot"):
                JsonNode reboot = await ReadJsonAsync(ctx);
                bool isPolicy = Str(reboot?["executionType"]) == "BY_CONDITIONS";
                if (isPolicy)
                {
                    _state.Edit(routes => routes[TerminalState.RebootPolicyPath] = reboot.DeepClone());
                }
                await Reply(ctx, SUCCESS, null);
                if (!isPolicy)
                {
                    Restart();
                }
                break;
            // Control/VideoSource/VideoSourceRepository.cs GetALLVideoSourceInfo
            case ("GET", TerminalState.VideoSourceListPath):
                await Reply(ctx, SUCCESS, VideoSourceList());
                break;
            // Control/ScreenConfig/ScreenControlRepository.cs UploadFile (scan-board file): the same PUT as v1
            case ("PUT", "/terminal/tools/v2/file/upload"):
                await UploadAsync(ctx, query["targetDir"], query["fileName"]);
                break;
            // ScreenControlRepository.cs SetConfigFileInfo: kept as any post, then the scan boards' answer
            case ("POST", "/terminal/core/v1/receiverCard/config"):
                SendToScanBoards(await StoreAsync(ctx, path));
                break;
            // Upgrade/Local/GatewayUpgradeRepository.cs, Upgrade/Online/GatewayOtaUpgradeRepository.cs
            case ("PUT", "/terminal/core/v1/upgrade/verify/feasibility"):
                await Reply(ctx, SUCCESS, null);
                break;
            case ("PUT", "/terminal/emergency/v1/upgrade"):
                await StartUpgradeAsync(ctx, await ReadJsonAsync(ctx));
                break;
            case ("PUT", "/terminal/emergency/v1/upgrade/ota"):
                await StartOtaUpgradeAsync(ctx);
                break;
            case ("GET", TerminalState.UpgradeStatusPath):
                await Reply(ctx, SUCCESS, AdvanceUpgrade());
                break;
            case ("GET", _):
                JsonNode stored = _state.Read(path);
                if (stored == null && !_state.Contains(path))
                {
                    ctx.Response.StatusCode = 404;
                    return;
                }
                await Reply(ctx, SUCCESS, stored);
                break;
            case ("POST", _):
            case ("PUT", _):
                await StoreAsync(ctx, path);
                break;
            case ("DELETE", _):
                _state.Edit(routes => routes.Remove(path));
                await Reply(ctx, SUCCESS, null);
                break;
            default:
                ctx.Response.StatusCode = 405;
                break;
        }
    }

    /// <summary>
    /// Keeps a posted or put body under its path, to be read back, and answers success; returns the body.
    /// </summary>
    private async Task<JsonNode> StoreAsync(HttpContext ctx, string path)
    {
        JsonNode body = await ReadJsonAsync(ctx);
        if (body != null)
        {
            _state.Edit(routes => Store(routes, path, body));
        }
        await Reply(ctx, SUCCESS, null);
        return body;
    }

    private async Task LoginAsync(HttpContext ctx)
    {
        // LoginRequestData (Model/Auth/LoginData.cs) is sent as the JSON body; query values are
        // taken too, in case it arrives as parameters.
        JsonNode body = await ReadJsonAsync(ctx);
        string userName = Str(body?["username"]) ?? ctx.Request.Query["username"];
        string token = _state.Login(userName, Str(body?["password"]) ?? ctx.Request.Query["password"]);
        if (token == null)
        {
            // PasswordFailData: AuthRepositoryUtil.HandleLoginFailure reads "encrypt" from it.
            await Reply(ctx, PASSWORD_FAIL, new JsonObject { ["encrypt"] = "" }, "username or password error");
            return;
        }
        // LoginResponseData: success needs validition and logined both true.
        await Reply(ctx, SUCCESS, new JsonObject
        {
            ["sn"] = _state.Sn,
            ["username"] = userName,
            ["validition"] = true,
            ["logined"] = true,
            ["loginedUsernames"] = new JsonArray(userName),
            ["token"] = token,
        });
    }

    private async Task SetScreenInfoAsync(HttpContext ctx, JsonObject screenInfo)
    {
        if (screenInfo == null)
        {
            await Reply(ctx, FAIL, null, "no screen info");
            return;
        }
        _state.Edit(routes =>
        {
            Store(routes, TerminalState.ScreenNamePath, screenInfo);
            // The alias also shows in the version reply and in the UDP search reply.
            routes[TerminalState.VersionPath]!["aliasName"] = screenInfo["aliasName"]?.DeepClone();
            return 0;
        });
        await Reply(ctx, SUCCESS, null);
    }

    /// <summary>
    /// The terminal clock runs on from the last set time; before any set it is this machine's clock.
    /// </summary>
    private JsonObject ReadTime()
    {
        JsonObject time = (JsonObject)_state.Read(TerminalState.TimePath);
        long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        long setAt = Long(time["_setAt"]);
        time["utcTimeMillis"] = setAt == 0 ? now : Long(time["utcTimeMillis"]) + now - setAt;
        return time;
    }

    private async Task SetTimeAsync(HttpContext ctx, JsonObject timeAndZone)
    {
        if (timeAndZone == null)
        {
            await Reply(ctx, FAIL, null, "no time");
            return;
        }
        _state.Edit(routes =>
        {
            JsonObject time = (JsonObject)routes[TerminalState.TimePath];
            long setAt = Long(time!["_setAt"]);
            long keep = Long(time["utcTimeMillis"]);
            Store(routes, TerminalState.TimePath, timeAndZone);
            // A zone-only set (no utcTimeMillis) keeps the clock as it was.
            if (Long(timeAndZone["utcTimeMillis"]) > 0)
            {
                time["_setAt"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            }
            else
            {
                time["utcTimeMillis"] = keep;
                time["_setAt"] = setAt;
            }
            return 0;
        });
        await Reply(ctx, SUCCESS, null);
    }

    /// <summary>
    /// List&lt;RelayPower&gt; in: each entry sets the status of the relay with its powerIndex in the
    /// RelayPowerInfo read back from the status path.
    /// </summary>
    private async Task SwitchRelaysAsync(HttpContext ctx, JsonArray relays)
    {
        if (relays == null)
        {
            await Reply(ctx, FAIL, null, "no relay list");
            return;
        }
        _state.Edit(routes =>
        {
            JsonArray status = (JsonArray)routes[TerminalState.RelayStatusPath]!["relayStatus"];
            foreach (JsonObject relay in relays.OfType<JsonObject>())
            {
                JsonObject known = status!.OfType<JsonObject>().FirstOrDefault(x => Long(x["powerIndex"]) == Long(relay["powerIndex"]));
                if (known == null)
                {
                    status.Add(relay.DeepClone());
                }
                else
                {
                    known["status"] = relay["status"]?.DeepClone();
                }
            }
            return 0;
        });
        await Reply(ctx, SUCCESS, null);
    }

    /// <summary>
    /// FontUpdateModel in: the names join the supported fonts the publish compares against.
    /// </summary>
    private async Task AddFontsAsync(HttpContext ctx, JsonNode fontUpdate)
    {
        _state.Edit(routes =>
        {
            JsonArray fonts = (JsonArray)routes[TerminalState.FontSupportPath]!["supportFonts"];
            foreach (string name in (fontUpdate?["fonts"] as JsonArray ?? []).Select(x => Str(x?["name"])).Where(x => x != null))
            {
                if (fonts!.All(x => Str(x?["name"]) != name))
                {
                    fonts.Add(new JsonObject { ["name"] = name });
                }
            }
            return 0;
        });
        await Reply(ctx, SUCCESS, null);
    }

    /// <summary>
    /// 015 NetHttpClient.Upload: PUT ?targetDir=..&amp;fileName=.. with the raw file as the body.
    /// The reply's data is a GatewayFilePath {"path"}. The body goes to a ".part" file that takes
    /// the final name only once whole, so a stopped upload is not taken for "already there".
    /// </summary>
    private async Task UploadAsync(HttpContext ctx, string targetDir, string fileName)
    {
        string devicePath = (targetDir ?? "").TrimEnd('/') + "/" + fileName;
        string localPath = string.IsNullOrEmpty(fileName) ? null : _state.LocalPath(devicePath);
        if (localPath == null)
        {
            await Reply(ctx, FAIL, null, "bad file path");
            return;
        }
        Directory.CreateDirectory(Path.GetDirectoryName(localPath)!);
        await using (FileStream file = File.Create(localPath + ".part"))
        {
            await ctx.Request.Body.CopyToAsync(file, ctx.RequestAborted);
        }
        File.Move(localPath + ".part", localPath, true);
        await Reply(ctx, SUCCESS, new JsonObject { ["path"] = devicePath });
    }

    /// <summary>
    /// A file answers as octet-stream with its length; a missing one as a JSON envelope, which
    /// NetHttpClient.Download takes for "remote file not found".
    /// </summary>
    private static async Task DownloadAsync(HttpContext ctx, string localPath)
    {
        if (localPath == null || !File.Exists(localPath))
        {
            await Reply(ctx, FAIL, null, "file not found");
            return;
        }
        ctx.Response.ContentType = "application/octet-stream";
        ctx.Response.ContentLength = new FileInfo(localPath).Length;
        await ctx.Response.SendFileAsync(localPath);
    }

    /// <summary>
    /// StartTransferRequestData in, StartTransferResponseData out (Model/Publish/PublishData.cs,
    /// StartTransferResponseData.cs). Plan files go to program/&lt;identifier&gt;, media to media/;
    /// checkFiles answers with the media names not yet on the terminal, which are the ones the
    /// publish then uploads.
    /// </summary>
    private async Task StartTransferAsync(HttpContext ctx, JsonObject request)
    {
        if (request == null)
        {
            await Reply(ctx, FAIL, null, "no transfer request");
            return;
        }
        string name = Str(request["solutions"]?["name"]) ?? "";
        string identifier = new string((Str(request["solutions"]?["identifier"]) ?? Guid.NewGuid().ToString("N"))
            .Select(x => char.IsLetterOrDigit(x) || x == '-' ? x : '_').ToArray());
        JsonArray needed = new();
        foreach (string file in (request["checkFiles"] as JsonArray ?? []).Select(Str).Where(x => x != null))
        {
            string local = _state.LocalPath("media/" + file);
            if (local == null || !File.Exists(local))
            {
                needed.Add(file);
            }
        }
        DriveInfo drive = new(Path.GetPathRoot(Path.GetFullPath(_state.FilesRoot))!);
        long size = Long(request["totalSize"]) + Long(request["totalMediaSize"]);
        await Reply(ctx, SUCCESS, new JsonObject
        {
            ["canTranster"] = drive.AvailableFreeSpace > size,
            ["errorCode"] = 0,
            ["uploadMediaUrl"] = "media/",
            ["appliedInfos"] = new JsonObject
            {
                ["uploadUrl"] = "program/" + identifier,
                ["statusCode"] = 0,
                ["name"] = name,
                ["identifier"] = identifier,
            },
            ["directoryInfos"] = new JsonArray(new JsonObject
            {
                ["type"] = "LOCAL",
                ["directoryUrl"] = "media",
                ["totalSize"] = drive.TotalSize,
                ["availableSize"] = drive.AvailableFreeSpace,
                ["reserveSize"] = 0,
                ["criticalSize"] = 0,
            }),
            ["checkFiles"] = needed,
        });
    }

    /// <summary>
    /// EndTransferRequestData in (Model/Publish/EndTransferRequestData.cs), EndTransferResponseData
    /// out. The plan list must have arrived; the request is kept as endTransfer.json beside it, the
    /// program joins the program list, and with playImmediately it becomes the playing one and a
    /// play_event goes out.
    /// </summary>
    private async Task EndTransferAsync(HttpContext ctx, JsonObject request)
    {
        JsonObject confirmed = request?["confirmedInfos"] as JsonObject;
        string planList = _state.LocalPath(Str(confirmed?["planListUrl"]));
        if (planList == null || !File.Exists(planList))
        {
            await Reply(ctx, FAIL, null, "plan list not received");
            return;
        }
        File.WriteAllText(Path.Combine(Path.GetDirectoryName(planList)!, "endTransfer.json"), request.ToJsonString());
        string identifier = Str(confirmed["identifier"]);
        // ProgramInfo (Program/Model/ProgramInfo.cs); programType 1 is DeviceProgramType.program.
        JsonObject program = new()
        {
            ["id"] = identifier,
            ["identifier"] = identifier,
            ["name"] = confirmed["name"]?.DeepClone(),
            ["thumbnailUrl"] = confirmed["thumbnailUrl"]?.DeepClone(),
            ["programBaseInfo"] = confirmed["programBaseInfo"]?.DeepClone(),
            ["type"] = confirmed["type"]?.DeepClone(),
            ["statusCode"] = 0,
            ["source"] = 0,
            ["programType"] = 1,
            ["isSupportMd5Checkout"] = request["isSupportMd5Checkout"]?.DeepClone(),
        };
        bool playNow = request["playImmediately"]?.ToString() == "true";
        _state.Edit(routes =>
        {
            JsonObject page = (JsonObject)routes[TerminalState.ProgramPagePath];
            JsonArray programs = (JsonArray)page!["programInfos"];
            JsonNode old = programs!.FirstOrDefault(x => Str(x?["identifier"]) == identifier);
            if (old != null)
            {
                programs.Remove(old);
            }
            programs.Add(program.DeepClone());
            page["total"] = programs.Count;
            if (playNow)
            {
                routes[TerminalState.PlayingPath] = program.DeepClone();
            }
            return 0;
        });
        if (playNow)
        {
            // WSPlayEvent (WebSocketChannel/Model/Program/WSPlayEvent.cs)
            _events.Publish("play_event", new JsonObject
            {
                ["sn"] = _state.Sn,
                ["id"] = identifier,
                ["name"] = program["name"]?.DeepClone(),
                ["playPath"] = Path.GetDirectoryName(Str(confirmed["planListUrl"]))?.Replace('\\', '/'),
                ["type"] = 0,
                ["playType"] = 0,
                ["duration"] = Long(confirmed["programBaseInfo"]?["duration"]),
                ["identifier"] = identifier,
            });
        }
        await Reply(ctx, SUCCESS, new JsonObject { ["errorType"] = 0, ["errorStr"] = "" });
    }

    /// <summary>
    /// UpgradeParameter in (Model/Upgrade/UpgradeParameter.cs): each task's uploaded package must be
    /// there with its MD5. The upgrade then runs in the status replies.
    /// </summary>
    private async Task StartUpgradeAsync(HttpContext ctx, JsonNode upgrade)
    {
        JsonArray tasks = upgrade?["tasks"] as JsonArray;
        if (tasks == null || tasks.Count == 0)
        {
            await Reply(ctx, FAIL, null, "no upgrade task");
            return;
        }
        foreach (JsonNode task in tasks)
        {
            string package = _state.LocalPath(Str(task?["source"]));
            string md5 = Str(task?["md5"]);
            if (package == null || !File.Exists(package) || (md5 != null && !md5.Equals(TerminalState.Md5(package), StringComparison.OrdinalIgnoreCase)))
            {
                await Reply(ctx, FAIL, null, "upgrade package check failed: " + Str(task?["source"]));
                return;
            }
        }
        BeginUpgrade(2, Str(tasks[0]!["version"]), Str(tasks[0]!["updateType"]));
        await Reply(ctx, SUCCESS, null);
    }

    /// <summary>
    /// SendOtaUpgradeRequest comes as the "param" query value; the version offered by the OTA
    /// version path (--ota-version) is downloaded, then installed.
    /// </summary>
    private async Task StartOtaUpgradeAsync(HttpContext ctx)
    {
        JsonNode offered = _state.Read(TerminalState.OtaVersionPath)?["data"];
        if (offered == null)
        {
            await Reply(ctx, FAIL, null, "no OTA version offered");
            return;
        }
        BeginUpgrade(1, Str(offered["version"]), "OTA");
        // SendOtaUpgradeResult
        await Reply(ctx, SUCCESS, new JsonObject { ["code"] = 0, ["des"] = "", ["msg"] = "success" });
    }

    private void BeginUpgrade(int stage, string version, string updateType)
    {
        JsonObject status = new()
        {
            ["status"] = 0,
            ["stage"] = stage,
            ["progress"] = 0,
            ["updateType"] = updateType ?? "",
            ["_version"] = version,
        };
        _state.Edit(routes => routes[TerminalState.UpgradeStatusPath] = status.DeepClone());
        _events.Publish("upgrade_status", Visible(status));
        // As a terminal does, it installs, then restarts with the new version whether or not the
        // status is read meanwhile.
        _ = Task.Run(async () =>
        {
            await Task.Delay(TimeSpan.FromSeconds(UPGRADE_SECONDS));
            JsonObject done = _state.Edit(routes =>
            {
                JsonObject current = (JsonObject)routes[TerminalState.UpgradeStatusPath];
                current!["stage"] = 3;
                current["progress"] = 100;
                TerminalState.ApplyVersion(routes, Str(current["_version"]));
                return (JsonObject)current.DeepClone();
            });
            _events.Publish("upgrade_status", Visible(done));
            Restart();
        });
    }

    /// <summary>
    /// ScanBoardConfig in (Control/ScreenConfig/Model/ScanBoardConfig.cs): after the time the boards
    /// take, TPMessageTopicSetRCParamBackup goes out with a ScaBoradFileSendResult, true when each
    /// listed file was uploaded here with its MD5.
    /// </summary>
    private void SendToScanBoards(JsonNode config)
    {
        JsonArray files = config?["rcParamBackUpList"] as JsonArray ?? [];
        bool sent = files.All(file =>
        {
            string local = _state.LocalPath(Str(file?["filePath"]));
            return local != null && File.Exists(local) && TerminalState.Md5(local).Equals(Str(file["md5"]), StringComparison.OrdinalIgnoreCase);
        });
        _ = Task.Run(async () =>
        {
            await Task.Delay(TimeSpan.FromSeconds(SCAN_BOARD_SECONDS));
            _events.Publish("TPMessageTopicSetRCParamBackup", new JsonObject { ["value"] = sent });
        });
    }

    /// <summary>
    /// AllVideoSourceInfo: the inputs, with the last switched source (CurrentSource), switch policy,
    /// scaling and resolution adapt that were set.
    /// </summary>
    private JsonObject VideoSourceList()
    {
        JsonObject list = (JsonObject)_state.Read(TerminalState.VideoSourceListPath);
        long southMode = Long(_state.Read("/terminal/core/v1/video/source/resolution/adapt"));
        list!["currentSource"] = Long(_state.Read("/terminal/core/v1/video/source")?["VideoSourceType"]);
        list["conditions"] = _state.Read("/terminal/core/v1/video/source/switch_policy");
        list["videoZoom"] = Long(_state.Read("/terminal/core/v1/video/source/scalemodel"));
        list["southMode"] = southMode;
        list["currentSouthMode"] = southMode;
        return list;
    }

    /// <summary>
    /// Goes away for the reboot time: no search answer, requests cut, WebSocket clients dropped.
    /// </summary>
    private void Restart()
    {
        _state.Log("reboot");
        _state.GoOffline();
        _events.DropAll();
    }

    /// <summary>
    /// ProgramInfoData (006 Program/Model/ProgramInfoData.cs) of a received program: the files of its
    /// folder (program/&lt;identifier&gt;) by role, and the media folder's files.
    /// </summary>
    private async Task ProgramInfoAsync(HttpContext ctx, string id)
    {
        JsonObject program = (_state.Read(TerminalState.ProgramPagePath)?["programInfos"] as JsonArray ?? [])
            .OfType<JsonObject>().FirstOrDefault(x => Str(x["id"]) == id)?.DeepClone() as JsonObject;
        string folder = "program/" + Str(program?["identifier"]);
        string local = program == null ? null : _state.LocalPath(folder);
        if (local == null || !Directory.Exists(local))
        {
            await Reply(ctx, FAIL, null, "no such program");
            return;
        }
        JsonArray Files(string devicePath, string pattern) => new(Directory.Exists(_state.LocalPath(devicePath))
            ? Directory.GetFiles(_state.LocalPath(devicePath), pattern).Order().Select(file => (JsonNode)new JsonObject
            {
                ["fileName"] = Path.GetFileName(file),
                ["md5"] = TerminalState.Md5(file),
                ["filePath"] = devicePath + "/" + Path.GetFileName(file),
                ["path"] = devicePath,
            }).ToArray() : []);
        program["programPath"] = folder;
        program["programFiles"] = new JsonObject
        {
            ["planlist"] = folder + "/planlist.json",
            ["playRelations"] = Files(folder, "play_relation*.json"),
            ["playSolutions"] = Files(folder, "play_solution*.json"),
            ["playlists"] = Files(folder, "playlist*.json"),
            ["scheduleConstraints"] = Files(folder, "schedule_constraint*.json"),
        };
        program["mediaPath"] = Files("media", "*");
        await Reply(ctx, SUCCESS, program);
    }

    /// <summary>
    /// MessData in (Control/ServerConfig/Model/MessData.cs), its PlayerListData back with the players now
    /// used. The binding is kept as the bound CalranoConfigModel that the GET of the same path answers.
    /// </summary>
    private async Task BindAsync(HttpContext ctx, JsonObject bind)
    {
        JsonArray players = bind?["data"]?["playerList"] as JsonArray;
        if (players == null || players.Count == 0)
        {
            await Reply(ctx, FAIL, null, "no player to bind");
            return;
        }
        foreach (JsonObject player in players.OfType<JsonObject>())
        {
            player["isUsed"] = true;
        }
        _state.Edit(routes => routes["/terminal/core/v1/calrano/bind"] = new JsonObject
        {
            ["isBind"] = true,
            ["baseUrl"] = bind["baseUrl"]?.DeepClone(),
            ["username"] = bind["username"]?.DeepClone(),
            ["password"] = bind["password"]?.DeepClone(),
            ["serverPlayerName"] = players[0]?["name"]?.DeepClone(),
            ["data"] = bind["data"].DeepClone(),
        });
        await Reply(ctx, SUCCESS, bind["data"].DeepClone());
    }

    /// <summary>
    /// OtaUpgradeState as read by 011 AbsUpgradeExecuter.CheckOtaUpgradeState: each read moves the
    /// progress on; stage 1 (device download) leads to stage 2 (upgrading), and a finished stage 2
    /// gives stage 3 (restarting) with the new version in place.
    /// </summary>
    private JsonObject AdvanceUpgrade()
    {
        JsonObject status = _state.Edit(routes =>
        {
            JsonObject current = (JsonObject)routes[TerminalState.UpgradeStatusPath];
            long stage = Long(current!["stage"]);
            if (stage is 1 or 2)
            {
                long progress = Long(current["progress"]) + STEP;
                if (progress >= 100 && stage == 1)
                {
                    current["stage"] = 2;
                    progress = 0;
                }
                else if (progress >= 100)
                {
                    current["stage"] = 3;
                    progress = 100;
                    TerminalState.ApplyVersion(routes, Str(current["_version"]));
                }
                current["progress"] = progress;
            }
            return (JsonObject)current.DeepClone();
        });
        _events.Publish("upgrade_status", Visible(status));
        return status;
    }

    private static int Store(JsonObject routes, string path, JsonNode value)
    {
        if (routes[path] is JsonObject old && value is JsonObject changes)
        {
            foreach (KeyValuePair<string, JsonNode> change in changes.ToList())
            {
                old[change.Key] = change.Value?.DeepClone();
            }
        }
        else
        {
            routes[path] = value.DeepClone();
        }
        return 0;
    }

    private static async Task<JsonNode> ReadJsonAsync(HttpContext ctx)
    {
        using StreamReader reader = new(ctx.Request.Body);
        string text = await reader.ReadToEndAsync();
        if (string.IsNullOrWhiteSpace(text))
        {
            return null;
        }
        try
        {
            return JsonNode.Parse(text);
        }
        catch (JsonException)
        {
            return JsonValue.Create(text);
        }
    }

    private static JsonNode Visible(JsonNode data)
    {
        if (data is JsonObject values)
        {
            foreach (string key in values.Select(x => x.Key).Where(x => x.StartsWith('_')).ToList())
            {
                values.Remove(key);
            }
        }
        return data;
    }

    private static Task Reply(HttpContext ctx, int code, JsonNode data, string message = "success")
    {
        ctx.Response.ContentType = "application/json";
        return ctx.Response.WriteAsync(new JsonObject { ["code"] = code, ["message"] = message, ["data"] = Visible(data) }.ToJsonString());
    }

    private static string Str(JsonNode node) => node is JsonValue ? node.ToString() : null;

    private static long Long(JsonNode node) => node is JsonValue && long.TryParse(node.ToString(), out long value) ? value : 0;
}
