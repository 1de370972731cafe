/*
 * Count response split into all, program, schedule and partial-update counts.
 */
namespace Brireria.Core.Device.Program.Model;

public class ProgramCountInfo
{
    public int AllCount { get; set; }

    public int ProgramCount { get; set; }

    public int ScheduleCount { get; set; }

    public int PartialUpdateCount { get; set; }
}
