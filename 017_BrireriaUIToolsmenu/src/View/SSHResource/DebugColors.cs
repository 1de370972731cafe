/*
 * Supplies a fixed palette of seven dark colours for debug display, picking one by index and
 * wrapping around so that any number of items can be coloured in turn.
 */
using System;
using System.Linq;
using System.Windows.Media;

namespace Brireria.UI.Toolsmenu.View.SSHResource
{
    static class DebugColors
    {
        private static Color[] colors;

        static DebugColors()
        {
            colors = new Color[]
            {
                Color.FromArgb(255, 128, 0, 0), // Maroon (DarkRed)
                Color.FromArgb(255, 0, 128, 0), // Green (DarkGreen)
                Color.FromArgb(255, 0, 0, (byte)Math.Min(255, 0xC0)), // Darker Blue
                Color.FromArgb(255, 128, 128, 0), // Olive (DarkYellow)
                Color.FromArgb(255, 128, 0, 128), // Purple (DarkMagenta)
                Color.FromArgb(255, 0, 128, 128), // Teal (DarkCyan)
                Color.FromArgb(255, 128, 128, 128) // Gray (DarkGray)
            };
        }

        /// <summary>
        /// The index wraps by remainder, so 9 gives 9 % 7 = 2, the third colour. A negative index
        /// gives a negative remainder, which is not a valid array position, so the index must not
        /// be negative.
        /// </summary>
        public static Color GetColor(int index)
        {
            return colors[index % colors.Length];
        }

        public static SolidColorBrush GetBrush(int index)
        {
            return new SolidColorBrush(GetColor(index));
        }
    }
}
