/*
 * Exposes a terminal grid and a settable default font for drawing it.
 */
namespace Brireria.UI.Toolsmenu.View.SSHResource.Resource
{
    public interface ITerminalHandler
    {
        TerminalBase Terminal { get; }
        TerminalFont DefaultFont { get; set; }
    }
}
