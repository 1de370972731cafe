// Stand-in for VPlayerCore.exe, the program preview player, not the real one. It takes the arguments
// 002 Publish/Preview.cs passes ("-planlistPath=..." "-mediaPath=..." "-x=" "-y=" "-w=" "-h=" "-preview=1"
// "-overLength=..." "-title=..." "-startPage=N" "-programBarInfo={...}" "-logPath=..." "-fontPath=..."),
// reads the plan list and its play lists (PlayListData JSON, playlist<N>.json beside the plan list), and
// plays the pages from the start page once, each for its duration, writing what it shows to the console
// and to VPlayerCore.log in the log folder. Exit code 2 when the plan list cannot be read.
using System.Text.Json.Nodes;

Dictionary<string, string> options = args
    .Select(arg => arg.Split('=', 2))
    .Where(pair => pair.Length == 2 && pair[0].StartsWith('-'))
    .ToDictionary(pair => pair[0][1..], pair => pair[1].Trim('"'));
string logFolder = options.GetValueOrDefault("logPath") ?? Path.GetTempPath();
void Log(string line)
{
    Console.WriteLine(line);
    try
    {
        Directory.CreateDirectory(logFolder);
        File.AppendAllText(Path.Combine(logFolder, "VPlayerCore.log"), $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {line}{Environment.NewLine}");
    }
    catch (IOException)
    {
        // The log is only a help; the preview goes on without it.
    }
}

string planlistPath = options.GetValueOrDefault("planlistPath") ?? "";
if (!File.Exists(planlistPath))
{
    Log("VPlayerCore stand-in: no plan list at \"" + planlistPath + "\"");
    return 2;
}
Log($"VPlayerCore stand-in \"{options.GetValueOrDefault("title")}\" at {options.GetValueOrDefault("x")},{options.GetValueOrDefault("y")} "
    + $"{options.GetValueOrDefault("w")}x{options.GetValueOrDefault("h")}, plan list {planlistPath}, media {options.GetValueOrDefault("mediaPath")}");
List<(string Name, long Duration)> pages = new();
try
{
    JsonNode.Parse(File.ReadAllText(planlistPath));
    foreach (string playlist in Directory.GetFiles(Path.GetDirectoryName(Path.GetFullPath(planlistPath))!, "playlist*.json").Order())
    {
        JsonNode program = JsonNode.Parse(File.ReadAllText(playlist));
        Log($"{Path.GetFileName(playlist)}: \"{program?["name"]}\" {program?["width"]}x{program?["height"]}");
        foreach (JsonNode scene in program?["sceneItems"] as JsonArray ?? new JsonArray())
        {
            long duration = long.TryParse(scene?["duration"]?.ToString(), out long value) ? value : 10000;
            pages.Add((scene?["page"]?["name"]?.ToString() ?? scene?["name"]?.ToString() ?? "page", duration));
        }
    }
}
catch (Exception ex) when (ex is IOException or System.Text.Json.JsonException)
{
    Log("VPlayerCore stand-in: cannot read the program: " + ex.Message);
    return 2;
}
int start = int.TryParse(options.GetValueOrDefault("startPage"), out int page) ? Math.Clamp(page, 0, Math.Max(pages.Count - 1, 0)) : 0;
foreach ((string name, long duration) in pages.Skip(start))
{
    Log($"page \"{name}\" for {duration} ms");
    Thread.Sleep(TimeSpan.FromMilliseconds(Math.Clamp(duration, 1000, 60000)));
}
Log("VPlayerCore stand-in: end of program");
return 0;
