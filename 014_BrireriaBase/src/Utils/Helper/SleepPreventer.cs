/*
 * Calls the Win32 SetThreadExecutionState to stop the system from sleeping and later to lift that
 * request.
 */
using System.Runtime.InteropServices;

namespace Brireria.Base.Utils.Helper;

public class SleepPreventer
{
    // API声明
    [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    private static extern ExecutionState SetThreadExecutionState(ExecutionState esFlags);

    [Flags]
    public enum ExecutionState : uint
    {
        SystemRequired = 0x00000001,
        DisplayRequired = 0x00000002,
        Continuous = 0x80000000
    }

    // 阻止系统睡眠
    public void PreventSleep()
    {
        // Continuous keeps SystemRequired in force until the next call; RecoverSleep passes
        // Continuous alone to clear it.
        SetThreadExecutionState(
            ExecutionState.SystemRequired | ExecutionState.Continuous);
    }

    // 恢复系统睡眠
    public void RecoverSleep()
    {
        SetThreadExecutionState(
            ExecutionState.Continuous);
    }
}
