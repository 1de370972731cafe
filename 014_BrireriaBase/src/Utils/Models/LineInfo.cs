/*
 * Holds a line's height and its number as text, which is empty by default.
 */
namespace Brireria.Base.Utils.Models
{
    public class LineInfo
    {
        public double LineHeight { get; set; }

        public string LineNumber { get; set; } = string.Empty;
    }
}
