/*
 * Runs a device log download as a task-center task and turns its phase progress into one overall
 * percentage. ExecuteAsync starts DownLoadLog.DownLoadingLogNew with the task id, device serial
 * and cancellation token. Each progress report is mapped through _progressRanges, and success or
 * fail is reported when the result arrives. If the download call itself returns false, fail is
 * reported at once.
 */
using brireria.Core.Device.Control;
using Brireria.Base.Log;
using Brireria.Core.TaskCenter;
using static Brireria.Core.TaskCenter.ITaskExecutor;

namespace Brireria.Core.Device.DownLoadLog
{
    public class DownLoadLogExecutor : ITaskExecutor
    {
        /// <summary>
        /// Each status gets its band of the overall 0–100 scale: preparing covers 0–40 and running
        /// covers 40–100, while pending and waiting stay at 0.
        /// </summary>
        private static readonly Dictionary<CustomTaskStatus, (double Start, double End)> _progressRanges = new()
        {
            { CustomTaskStatus.pending, (0d, 0d) },
            { CustomTaskStatus.waiting, (0d, 0d) },
            { CustomTaskStatus.preparing, (0d, 40d) },
            { CustomTaskStatus.running, (40d, 100d) }
        };

        public void ExecuteAsync(TaskMetadata task, Action<(CustomTaskStatus, int, string)>? onUpdateStatusProgress)
        {
            NLogHelper.LogInfo($"DownLoadLogExecutor task start {task.TaskId} of type {task.TaskType} TaskName {task.TaskName}...");
            DownLoadLog downLoadLog = new DownLoadLog();
            if (!downLoadLog.DownLoadingLogNew(task.TaskId, task.DeviceSn, task.Cts,
                    (taskStatus, progress) =>
                    {
                        var overallProgress = CalculateOverallProgress(taskStatus, progress, _progressRanges);
                        // The cast to int drops the fraction, so 39.9 is reported as 39; progress
                        // updates carry an empty message.
                        onUpdateStatusProgress?.Invoke((taskStatus, (int)overallProgress, ""));
                    },
                    resultData =>
                    {
                        if (resultData.IsSuccess)
                        {
                            NLogHelper.LogInfo(LogModuleType.Device, $"DownLoadLogExecutor TaskId={task.TaskId} 执行成功。");
                            // Final updates carry progress 0, because the status itself marks
                            // completion. A failure message is resultData.Data, or empty when that
                            // is null.
                            onUpdateStatusProgress?.Invoke((CustomTaskStatus.success, 0, ""));
                        }
                        else
                        {
                            NLogHelper.LogError(LogModuleType.Device, $"DownLoadLogExecutor TaskId={task.TaskId} 执行失败。");
                            onUpdateStatusProgress?.Invoke((CustomTaskStatus.fail, 0, resultData.Data ?? ""));
                        }
                    }))
            {
                NLogHelper.LogError(LogModuleType.Device, $"DownLoadLogExecutor task RunError {task.TaskId} of type {task.TaskType} TaskName {task.TaskName}...");
                onUpdateStatusProgress?.Invoke((CustomTaskStatus.fail, 0, ""));
            }
        }
    }
}
