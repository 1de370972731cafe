/*
 * Describes one solution to preload: the target storage, the solution description, its type and
 * whether it plays at once, which the constructor fills in.
 */
using brireria.Core.Device.Model.Publish.Enum;

namespace brireria.Core.Device.Model.Publish;

public class PreloadInformation
{
    public StorageDeviceType AssignedStorage;
    public BaseSolutionDiscription PlaySolution;
    public string? Identifier { get;  set; }

    /// <summary>
    /// TotalSize starts at 1024 and Local at false; the constructor sets neither.
    /// </summary>
    public long TotalSize { get;  set; } = 1024;
    public bool Local { get;  set; }
    public SolutionType Type { get;  set; }
    public bool IsPlayImmediately { get;  set; }

    public PreloadInformation(string? identifier, StorageDeviceType assignedStorage, SolutionType type, BaseSolutionDiscription solutionList, bool playImmediately = true)
    {
        IsPlayImmediately = playImmediately;
        Identifier = identifier;
        AssignedStorage = assignedStorage;
        Type = type;
        PlaySolution = solutionList;
    }
}
