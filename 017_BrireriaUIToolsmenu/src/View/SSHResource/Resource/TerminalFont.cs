using System.Windows.Media;

namespace Brireria.UI.Toolsmenu.View.SSHResource.Resource
{
    /// <summary>
    /// Font and colours the terminal is drawn with; Consolas 13 gives the 7.15 x 15.22 cell the
    /// shell view sizes itself by.
    /// </summary>
    public class TerminalFont
    {
        public Typeface Typeface { get; set; } = new Typeface("Consolas");
        public double Size { get; set; } = 13;
        public Brush Foreground { get; set; } = Brushes.Gainsboro;
        public Brush Background { get; set; } = Brushes.Black;
    }
}
