/*
 * Copies task fields in both directions between the database entity and the in-memory CustomTask,
 * mapping Uuid to TaskId and TaskProgress to Progress, and storing the status enum as an int.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Windows;
using Brireria.Base.Log;
using Brireria.Core.TaskCenter.Models.Entity;
using TaskStatus = System.Threading.Tasks.TaskStatus;

namespace Brireria.Core.TaskCenter;

public class ConvertTaskModel
{
    /// <summary>
    /// 将数据库模型转换为任务模型
    /// </summary>
    /// <param name="model">数据库实体</param>
    /// <returns>任务模型</returns>
    public static CustomTask ToTaskModel(TaskCenterEntity model)
    {
        // A null entity yields a default CustomTask instead of null.
        if (model is null)
        {
            return new CustomTask();
        }

        // The stored int is cast to the status enum without checking, so an unknown number becomes
        // an undefined enum value rather than an error.
        return new CustomTask()
        {
            TaskId = model.Uuid,
            TaskType = model.TaskType,
            TaskContent = model.TaskContent,
            DeviceSn = model.DeviceSn,
            DeviceName = model.DeviceName,
            TaskName = model.TaskName,
            TaskTime = model.TaskTime,
            TaskStatus = (CustomTaskStatus)model.TaskStatus,
            TaskFailedReason = model.TaskFailedReason,
            Progress = model.TaskProgress,
            BatchId = model.BatchId
        };
    }

    /// <summary>
    /// 将任务模型转换为数据库模型
    /// </summary>
    /// <param name="model">任务模型</param>
    /// <returns>数据库实体</returns>
    public static TaskCenterEntity ToTaskEntity(CustomTask model)
    {
        // A null model yields a default entity instead of null.
        if (model is null)
        {
            return new TaskCenterEntity();
        }

        // Mirrors ToTaskModel, so a round trip through both methods keeps all eleven mapped
        // fields.
        return new TaskCenterEntity()
        {
            Uuid = model.TaskId,
            TaskType = model.TaskType,
            TaskContent = model.TaskContent,
            DeviceSn = model.DeviceSn,
            DeviceName = model.DeviceName,
            TaskName = model.TaskName,
            TaskTime = model.TaskTime,
            TaskStatus = (int)model.TaskStatus,
            TaskFailedReason = model.TaskFailedReason,
            TaskProgress = model.Progress,
            BatchId = model.BatchId
        };
    }
}
