/*
 * Imports two user32 functions that find the foreground window and the id of the process that owns
 * it.
 */
using System;
using System.Runtime.InteropServices;

namespace Brireria.UI.MonitorControl.View.LEDScreen;

public static class NativeMethods
{
    [DllImport("user32.dll")]
    public static extern IntPtr GetForegroundWindow();

    [DllImport("user32.dll")]
    public static extern int GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);
}
