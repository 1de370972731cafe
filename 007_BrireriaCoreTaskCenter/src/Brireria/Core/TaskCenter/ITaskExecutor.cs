using System;
using System.Collections.Generic;

namespace Brireria.Core.TaskCenter
{
    /// <summary>
    /// 任务执行器：按任务类型注册到任务管理器，执行任务并通过回调上报状态、进度和失败原因。
    /// It must report Completed or Failed exactly once.
    /// </summary>
    public interface ITaskExecutor
    {
        /// <summary>
        /// 执行任务
        /// </summary>
        void ExecuteAsync(TaskMetadata task, Action<(CustomTaskStatus taskStatus, int progress, string reason)> onUpdateStatusProgress);

        /// <summary>
        /// 把某一阶段的进度（0-100）换算到该状态在总进度中的区间；不在区间表中的状态原样返回。
        /// For example, a status with range (30, 100) at 50 gives 65.
        /// </summary>
        static double CalculateOverallProgress(CustomTaskStatus taskStatus, double progress,
            Dictionary<CustomTaskStatus, (double, double)> progressRanges)
        {
            if (!progressRanges.TryGetValue(taskStatus, out var range))
            {
                return progress;
            }

            return range.Item1 + (range.Item2 - range.Item1) * progress / 100;
        }
    }
}
