/*
 * Runs a playlist publish for one device. It reloads the stored task by id and passes its content
 * to Publish.PublishPlaylist. It then turns that call's stage progress and final result into
 * updates for the task center callback. After the result arrives, it also sends a publish tracking
 * event. If the task record is missing or the publish call returns false, an ErrorPublish status
 * with a localized message is reported.
 */
#region

using System;
using Newtonsoft.Json;
using brireria.Core.Device;
using brireria.Core.Device.Control.Publish;
using brireria.Core.Device.Model.Device;
using Brireria.Base.Log;
using Brireria.Base.TrackingPoint;
using Brireria.Base.TrackingPoint.Helper;
using Brireria.Base.TrackingPoint.Models.Enums;
using Brireria.Base.TrackingPoint.Models.Properties;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.TaskCenter;

#endregion

namespace Brireria.Core.Program.Publish;

public class PublishPlayListExecutor : ITaskExecutor
{
	/// <summary>
	/// The callback may be null; every call to it goes through ?. so the executor still runs with
	/// no listener.
	/// </summary>
	public void ExecuteAsync(TaskMetadata task,
		Action<(CustomTaskStatus taskStatus, int progress, string reason)> onUpdateStatusProgress)
	{
		NLogHelper.LogInfo($"Executing task start {task.TaskId} of type {task.TaskType} TaskName {task.TaskName}...");
		
		// Stays false when the task record can't be found, which sends control to the error report
		// at the end.
		var success = false;

		// The publish payload comes from the full stored record, not from the metadata passed in.
		var taskFullInfo = NormalSingleton<TaskCenterDB>.Instance.QueryTaskByGuid(task.TaskId);

		if (taskFullInfo == null)
		{
			NLogHelper.LogError(
				$"Executing QueryTaskByGuid Failed start {task.TaskId} of type {task.TaskType} TaskName {task.TaskName}...");
		}
		else
		{
			success = Publish.PublishPlaylist(taskFullInfo.TaskContent, task.DeviceSn, task.Cts,
				(taskStatus, progress) =>
				{
					// Stage progress is mapped onto an overall value using the per-status ranges
					// from PublishUtils.
					var overallProgress =
						ITaskExecutor.CalculateOverallProgress(taskStatus, progress, PublishUtils.GetProgressRange());
					onUpdateStatusProgress?.Invoke((taskStatus, (int)overallProgress, ""));
				}, resultData =>
				{
					var success = resultData.IsSuccess;
					// Falls back from the original message to the data's string form, then to an
					// empty string, so reason is never null when it is reported or tracked.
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
					
					// 埋点：发送
					try
					{
						// TaskContent is read as playlist JSON only for its Name and Uuid; if it
						// deserializes to null, both are sent as empty strings.
						var playListData = JsonConvert.DeserializeObject<PlayListData>(taskFullInfo.TaskContent);
						DeviceModel deviceModel = null;
						// If no device matches the serial number, deviceModel stays null, so the
						// terminal type falls back to Tplayer and the model id to empty.
						DeviceManager.Instance.QueryDeviceModelsBySn(task.DeviceSn, out deviceModel);
						PublishOperationType tp = PublishOperationType.PublishSingle;
						// 批量推送节目数大于1
						if (!string.IsNullOrEmpty(task.BatchId))
						{
							var tasks = NormalSingleton<TaskCenterDB>.Instance.QueryTaskLists(r =>
								r.BatchId == task.BatchId && (r.TaskType == TaskType.PublishPlaylist || r.TaskType == TaskType.PublishMiniProgram));
							// A batch id alone is not enough: the event counts as a batch publish
							// only when two or more playlist or mini-program tasks share it.
							if (tasks is { Count: > 1 })
							{
								tp = PublishOperationType.PublishBatch;
							}
						}
						//发送发布节目的埋点
						TrackingPointManager.Instance.TryTrackPublish(tp,
							() => TrackingPointBuilder.BuildPublishProgramProperties(
								operationType: tp,
								terminalType: deviceModel?.DeviceType == DeviceType.VirtualDevice ? OperationTypeConverter.ToTerminalTypeString(TerminalType.VirtualPlayer) : OperationTypeConverter.ToTerminalTypeString(TerminalType.Tplayer),
								//终端标识使用终端序列号 
								sn: task.DeviceSn,
								programName: playListData?.Name ?? string.Empty,
								programId: playListData?.Uuid ?? string.Empty,
								programType: "节目",
								success: success,
								reason: reason,
								modelId: deviceModel?.ModelId.ToString() ?? string.Empty
							));
					}
					catch (Exception ex)
					{
						// Tracking errors are logged and swallowed, so they cannot change the
						// publish status already reported above.
						NLogHelper.LogError(LogModuleType.UI, $"发送发布节目埋点失败: TaskId={task.TaskId}", ex);
					}
				});
		}

		if (!success)
		{
			NLogHelper.LogError(LogModuleType.UI,
				$"Executing task RunError {task.TaskId} of type {task.TaskType} TaskName {task.TaskName}...");
			onUpdateStatusProgress?.Invoke((CustomTaskStatus.ErrorPublish, 0,
				ResourceDictionaryManager.GetResource("TaskCenter_Error_RunError")));
		}

	}
}
