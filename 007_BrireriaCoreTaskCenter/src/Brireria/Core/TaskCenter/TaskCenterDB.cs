using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Brireria.Base.DB.DAL.DapperData;
using Brireria.Base.Log;
using Brireria.Base.Utils.Models;
using Brireria.Core.TaskCenter.Models.Entity;

namespace Brireria.Core.TaskCenter
{
    /// <summary>
    /// 任务中心数据库访问类
    /// </summary>
    public class TaskCenterDB : DataAccessBase<TaskCenterEntity>
    {
        public static TaskCenterDB Instance => NormalSingleton<TaskCenterDB>.Instance;

        /// <summary>
        /// 添加任务
        /// </summary>
        public bool AddTask(CustomTask task)
        {
            return Insert(ConvertTaskModel.ToTaskEntity(task)) != null;
        }

        /// <summary>
        /// 删除任务
        /// </summary>
        public bool DeleteTask(CustomTask task)
        {
            return Delete(x => x.Uuid == task.TaskId);
        }

        /// <summary>
        /// 更新任务状态、进度和失败原因；其余字段（如任务内容）保持数据库中的值。
        /// </summary>
        public bool ModifyTask(CustomTask task)
        {
            var entity = SelectByPrimaryKey(task.TaskId);
            if (entity is null)
            {
                return false;
            }

            entity.TaskStatus = (int)task.TaskStatus;
            entity.TaskProgress = task.Progress;
            entity.TaskFailedReason = task.TaskFailedReason;
            entity.UpdateTime = DateTime.Now;
            return Update(entity);
        }

        /// <summary>
        /// 更新任务内容
        /// </summary>
        public bool ModifyTaskContentByID(string taskId, string taskContent)
        {
            var entity = SelectByPrimaryKey(taskId);
            if (entity is null)
            {
                return false;
            }

            entity.TaskContent = taskContent;
            entity.UpdateTime = DateTime.Now;
            return Update(entity);
        }

        /// <summary>
        /// 根据任务ID查询任务，不存在时返回 null
        /// </summary>
        public CustomTask QueryTaskByGuid(string taskId)
        {
            var entity = SelectByPrimaryKey(taskId);
            return entity is null ? null : ConvertTaskModel.ToTaskModel(entity);
        }

        /// <summary>
        /// 按条件查询任务列表
        /// </summary>
        public List<CustomTask> QueryTaskLists(Expression<Func<TaskCenterEntity, bool>> predicate)
        {
            return Select(predicate)?.Select(ConvertTaskModel.ToTaskModel).ToList();
        }

        /// <summary>
        /// 把上次运行未完成的非下载任务置为失败
        /// </summary>
        public bool UpdateNonCompletedTasksToFailed(ref bool hasNonCompletedTasks)
        {
            return UpdateNonCompletedToFailed(x => x.TaskType != TaskType.Download, ref hasNonCompletedTasks);
        }

        /// <summary>
        /// 把上次运行未完成的下载任务置为失败
        /// </summary>
        public bool UpdateDownLoadNonCompletedTasksToFailed(ref bool hasNonCompletedTasks)
        {
            return UpdateNonCompletedToFailed(x => x.TaskType == TaskType.Download, ref hasNonCompletedTasks);
        }

        private bool UpdateNonCompletedToFailed(Expression<Func<TaskCenterEntity, bool>> predicate, ref bool hasNonCompletedTasks)
        {
            try
            {
                var entities = (Select(predicate) ?? Enumerable.Empty<TaskCenterEntity>())
                    .Where(x => x.TaskStatus != (int)CustomTaskStatus.Completed && x.TaskStatus != (int)CustomTaskStatus.Failed)
                    .ToList();
                hasNonCompletedTasks = entities.Count > 0;
                var result = true;
                foreach (var entity in entities)
                {
                    entity.TaskStatus = (int)CustomTaskStatus.Failed;
                    entity.UpdateTime = DateTime.Now;
                    result &= Update(entity);
                }

                return result;
            }
            catch (Exception e)
            {
                NLogHelper.LogError("UpdateNonCompletedToFailed Failed", e);
                return false;
            }
        }
    }
}
