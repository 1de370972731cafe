/*
 * Imports the Win32 GetCaretBlinkTime function, which returns the system caret blink interval in
 * milliseconds.
 */
using System.Runtime.InteropServices;

namespace Brireria.UI.Toolsmenu.View.SSHResource
{
    internal static class NativeMethods
    {
        [DllImport("user32.dll")]
        public static extern uint GetCaretBlinkTime();
    }
}
