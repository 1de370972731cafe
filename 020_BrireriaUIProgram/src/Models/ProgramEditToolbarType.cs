/*
 * Program editor toolbar actions: Less and More, sizing, clear, delete, four z-order moves,
 * full-fill and vertical or horizontal alignment.
 */
namespace Brireria.UI.Program.Models
{
    public enum ProgramEditToolbarType
    {
        Less,
        More,
        OriginalSize,
        AutoFit,
        Clear,
        Delete,
        UpZorder,
        DownZorder,
        TopZorder,
        BottomZorder,
        Full,
        VFull,
        HFull,
        VTop,
        VCenter,
        VBottom,
        HLeft,
        HCenter,
        HRight,
    }
}
