/*
 * Runs a schedule publish for one device by reloading the stored task and passing its content to
 * Publish.PublishSchedule. It relays mapped stage progress and the final success or failure to the
 * task center callback. A missing task record or a false return from the publish call produces an
 * ErrorPublish status with a localized message.
 */
#region

using System;
using brireria.Core.Device.Control.Publish;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models;
using Brireria.Core.TaskCenter;

#endregion

namespace Brireria.Core.Program.Publish;

public class PublishScheduleTaskExecutor : ITaskExecutor
{
	public void ExecuteAsync(TaskMetadata task,
		Action<(CustomTaskStatus taskStatus, int progress, string reason)> onUpdateStatusProgress)
	{
		NLogHelper.LogInfo($"Executing task start {task.TaskId} of type {task.TaskType} TaskName {task.TaskName}...");

		var success = false;
		// The metadata carries only identifiers; the schedule payload is read from the full stored
		// record.
		var taskFullInfo = NormalSingleton<TaskCenterDB>.Instance.QueryTaskByGuid(task.TaskId);


		if (taskFullInfo == null)
		{
			NLogHelper.LogError(
				$"Executing QueryTaskByGuid Failed start {task.TaskId} of type {task.TaskType} TaskName {task.TaskName}...");
		}
		else
		{
			success = Publish.PublishSchedule(taskFullInfo.TaskContent, task.DeviceSn, task.Cts,
				(taskStatus, progress) =>
				{
					var overallProgress =
						ITaskExecutor.CalculateOverallProgress(taskStatus, progress, PublishUtils.GetProgressRange());
					onUpdateStatusProgress?.Invoke((taskStatus, (int)overallProgress, ""));
				}, resultData =>
				{
					var success = resultData.IsSuccess;
					// Reason is never null: the original message is preferred, then the data's
					// string form, then an empty string.
					var reason = resultData?.OriginalMessage ?? resultData?.Data?.ToString() ?? string.Empty;

					if (success)
					{
						NLogHelper.LogInfo(LogModuleType.UI, "PublishTaskExecutor TaskId=" + task.TaskId + " 执行成功。");
						onUpdateStatusProgress?.Invoke((CustomTaskStatus.CompletePublish, 0,""));
					}
					else
					{
						NLogHelper.LogError(LogModuleType.UI, "PublishTaskExecutor TaskId=" + task.TaskId + " 执行失败。");
						onUpdateStatusProgress?.Invoke((CustomTaskStatus.ErrorPublish, 0, reason));
					}
				});
		}


		// Reached when the record lookup failed or PublishSchedule returned false.
		if (!success)
		{
			NLogHelper.LogError(LogModuleType.UI,
				$"Executing task RunError {task.TaskId} of type {task.TaskType} TaskName {task.TaskName}...");
			onUpdateStatusProgress?.Invoke((CustomTaskStatus.ErrorPublish, 0,
				ResourceDictionaryManager.GetResource("TaskCenter_Error_RunError")));
		}
	}
}
