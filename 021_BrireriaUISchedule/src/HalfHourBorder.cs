/*
 * A Border that accepts drag-and-drop from construction on.
 */
namespace Brireria.UI.Schedule;

public class HalfHourBorder : Border
{
    public HalfHourBorder()
    {
        AllowDrop = true;
    }

}
