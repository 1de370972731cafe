/*
 * One program entry from the device's play list, mixing public fields with the programBaseInfo
 * property. ProgramBaseInfo adds uuid, size, duration, publish time, width, height and a schedule
 * flag.
 */
using Brireria.Core.TaskCenter;

namespace Brireria.Core.Device.Program.Model;
public class ProgramInfo
{
    public string? name;
    public string? thumbnailUrl;
    public ProgramBaseInfo? programBaseInfo { get; set; }
    public int statusCode;
    public string? identifier;
    public int source;
    public bool isSupportMd5Checkout;
    public string? type;
    public DeviceProgramType programType;
    public string? showId;
    public string? id;
    public string? param;
    public int version;
}

public class ProgramBaseInfo
{
    public string? uuid;
    public long size;
    public long duration;
    public long publishTime;
    public int width;
    public int height;
    public bool isSchedule;
}
