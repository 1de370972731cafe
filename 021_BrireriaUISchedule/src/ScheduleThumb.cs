using System.Windows.Controls.Primitives;

namespace Brireria.UI.Schedule;

/// <summary>
/// Drag handle of a schedule block in the edit grid.
/// </summary>
public class ScheduleThumb : Thumb
{
}
