/*
 * Detailed program record returned by the info-id request. It carries the program path, the
 * program file lists grouped by category and the media paths.
 */
using Newtonsoft.Json;

namespace Brireria.Core.Device.Program.Model;

/// <summary>
/// 节目详细信息
/// </summary>
[Serializable]
public class ProgramInfoData
{
    public string? name { get; set; }
    public string? thumbnailUrl { get; set; }
    public int? statusCode { get; set; }
    public string? identifier { get; set; }
    public ProgramSource source { get; set; }
    public bool isSupportMd5Checkout { get; set; }
    public string? type { get; set; }
    public string? showId { get; set; }
    public string? id { get; set; }
    public string? param { get; set; }
    /// <summary>
    /// Bound to the JSON key mediaPath, so the C# name MediaPathList differs from the wire name.
    /// </summary>
    [JsonProperty("mediaPath")]
    public List<MediaPath>? MediaPathList { get; set; }
    
    #region 文件地址
    public string? programPath { get; set; }
    public programFiles? programFiles { get; set; }
    #endregion
}

/// <summary>
/// Groups file entries by category: planlist is a single string, while every other category is a
/// list of entries with a file name, MD5 and path.
/// </summary>
public class programFiles
{
    public string? planlist { get; set; }

    public List<ProgramFileInfo>? playRelations { get; set; }

    public List<ProgramFileInfo>? playSolutions { get; set; }

    public List<ProgramFileInfo>? playlists { get; set; }

    public List<ProgramFileInfo>? scheduleConstraints { get; set; }
}

public class ProgramFileInfo
{
    public string? fileName { get; set; }
    public string? md5 { get; set; }
    public string? filePath { get; set; }
}


public class MediaPath
{
    [JsonProperty("fileName")]
    public string? FileName { get; set; }
    [JsonProperty("md5")]
    public string? Md5 { get; set; }
    /// <summary>
    /// The JSON key path maps to FolderPath.
    /// </summary>
    [JsonProperty("path")]
    public string? FolderPath { get; set; }
}
