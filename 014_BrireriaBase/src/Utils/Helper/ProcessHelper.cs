/*
 * Terminates every running process whose name equals the given one, sparing the caller's own
 * process unless killCurrent is true.
 */
using System.Diagnostics;
using Brireria.Base.Log;

namespace Brireria.Base.Utils.Helper;

/// <summary>
/// 进程工具类
/// </summary>
public static class ProcessHelper
{
    /// <summary>
    /// 杀死所有同名进程
    /// </summary>
    /// <param name="processName"></param>
    /// <param name="killCurrent">是否杀死当前进程</param>
    public static void KillAllProcess(string processName = "ViPlex Express", bool killCurrent = false)
    {
        int currentProcessId = Environment.ProcessId; // 获取当前进程 ID

        Process[]? arrProcess = Process.GetProcesses();
        // ProcessName carries no file extension, and == compares case-sensitively, so the name
        // must match exactly.
        IEnumerable<Process>? processList = arrProcess?.Where(x => x.ProcessName == processName);
        if (processList == null)
        {
            return;
        }

        foreach (Process process in processList)
        {
            try
            {
                // 跳过当前进程
                if (!killCurrent && process.Id == currentProcessId)
                {
                    continue;
                }

                // A failed kill, such as on a process that has already exited, is logged and the
                // loop moves to the next match.
                process.Kill();
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("关闭进程失败", ex);
            }
        }
    }
}
