/*
 * Gathers the paths of the files produced for one publish, such as the constraints, playlist, play
 * solution, its relation file and planlist, with the item and media lists and two feature flags.
 */
using Brireria.Core.Device.Models.Publish;
using System.Collections.Generic;

namespace brireria.Core.Device.Model.Publish;

public class PublishFilePath
{
    public string? ConstraintsFilePath { get; set; }
    public string? PlaylistFilePath { get; set; }
    public string? PlaySolutionFilePath { get; set; }
    public string? PlaySolutionRelationFilePath { get; set; }
    public string? PlanlistFilePath { get; set; }
    public List<SolutionItemInfo>? FileInfoList { get; set; }
    public List<FileInfo>? mediaList { get; set; }
    /// <summary>
    /// 是否图文模板
    /// </summary>
    public bool IsImageText { get; set; }
    /// <summary>
    /// 设备是否支持设置段落
    /// </summary>
    public bool ParagrapSettingSupport { get; set; }
    
    /// <summary>
    /// ModelId is a string here, while DeviceModel.ModelId is an int.
    /// </summary>
    public string? ModelId { get; set; }

    public int Offset { get; set; } = 0;
}
