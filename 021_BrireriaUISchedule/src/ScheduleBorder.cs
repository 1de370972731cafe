/*
 * A Border with dropping enabled as soon as it is created.
 */
namespace Brireria.UI.Schedule;

public class ScheduleBorder : Border
{
    public ScheduleBorder()
    {
        AllowDrop = true;
    }
}
