/*
 * A plain data holder for a rectangle: integer X, Y position, height and width.
 */
namespace Brireria.Core.Program.Publish
{
    public class PlayRect
    {
        public int X;
        public int Y;

        public int Height;

        public int Width;
    }
}
