using Brireria.Core.TaskCenter;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Run alone: the database lies under XDG_DATA_HOME, which the database tests also set.
    /// </summary>
    [CollectionDefinition(nameof(TaskCenterTests), DisableParallelization = true)]
    public class TaskCenterCollection
    {
    }

    /// <summary>
    /// The manager's consumer loop and UpdateTaskStatusProgressToUI post through the WPF
    /// dispatcher, which cannot load here; the queue, the stored status and the restart rules can.
    /// </summary>
    [Collection(nameof(TaskCenterTests))]
    public class TaskCenterTests
    {
        public TaskCenterTests()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
        }

        private static CustomTask NewTask(TaskType type, CustomTaskStatus status = CustomTaskStatus.Pending) => new CustomTask
        {
            TaskId = Guid.NewGuid().ToString(), TaskType = type, TaskName = "p1", DeviceSn = "SN1",
            TaskTime = DateTime.Now, TaskContent = "{}", TaskStatus = status
        };

        [Fact]
        public void AddedTaskIsQueuedPendingAndItsStatusIsStored()
        {
            var manager = PublichTaskManager.GetInstance();
            var task = NewTask(TaskType.Play, CustomTaskStatus.Failed);

            Assert.True(manager.AddTask(task));
            var listed = Assert.Single(manager.GetAllTasks(), t => t.TaskId == task.TaskId);
            Assert.Equal(CustomTaskStatus.Pending, listed.TaskStatus);
            Assert.Equal(CustomTaskStatus.Pending, TaskCenterDB.Instance.QueryTaskByGuid(task.TaskId).TaskStatus);

            // The executor writes its content while the manager writes status: neither loses the other.
            TaskCenterDB.Instance.ModifyTaskContentByID(task.TaskId, "{\"FileName\":\"a.zip\"}");
            manager.UpdateTaskStatusProgress(listed, CustomTaskStatus.Running, 40);
            Assert.Equal(CustomTaskStatus.Running, TaskCenterDB.Instance.QueryTaskByGuid(task.TaskId).TaskStatus);
            manager.UpdateTaskStatusProgress(listed, CustomTaskStatus.CompletePublish, 100);
            var stored = TaskCenterDB.Instance.QueryTaskByGuid(task.TaskId);
            Assert.Equal((CustomTaskStatus.Completed, 100, "{\"FileName\":\"a.zip\"}"), (stored.TaskStatus, stored.Progress, stored.TaskContent));

            Assert.True(manager.RemoveTask(listed));
            Assert.DoesNotContain(listed, manager.GetAllTasks());
            Assert.Null(TaskCenterDB.Instance.QueryTaskByGuid(task.TaskId));
        }

        [Fact]
        public void FailedTaskKeepsItsReason()
        {
            var task = NewTask(TaskType.Schedule);
            TaskCenterDB.Instance.AddTask(task);
            PublichTaskManager.GetInstance().UpdateTaskStatusProgress(task, CustomTaskStatus.ErrorPublish, 0, "offline");

            var stored = TaskCenterDB.Instance.QueryTaskByGuid(task.TaskId);
            Assert.Equal((CustomTaskStatus.Failed, "offline"), (stored.TaskStatus, stored.TaskFailedReason));
        }

        [Fact]
        public void RestartFailsUnfinishedTasksOfEachManagerOnly()
        {
            var db = new TaskCenterDB();
            var running = NewTask(TaskType.Play, CustomTaskStatus.Running);
            var done = NewTask(TaskType.Schedule, CustomTaskStatus.Completed);
            var download = NewTask(TaskType.DownLoad, CustomTaskStatus.Download);
            db.AddTask(running);
            db.AddTask(done);
            db.AddTask(download);

            bool unfinished = false;
            Assert.True(db.UpdateNonCompletedTasksToFailed(ref unfinished));
            Assert.True(unfinished);
            Assert.Equal(CustomTaskStatus.Failed, db.QueryTaskByGuid(running.TaskId).TaskStatus);
            Assert.Equal(CustomTaskStatus.Completed, db.QueryTaskByGuid(done.TaskId).TaskStatus);
            Assert.Equal(CustomTaskStatus.Download, db.QueryTaskByGuid(download.TaskId).TaskStatus);

            Assert.True(db.UpdateNonCompletedTasksToFailed(ref unfinished));
            Assert.False(unfinished);
            Assert.True(db.UpdateDownLoadNonCompletedTasksToFailed(ref unfinished));
            Assert.True(unfinished);
            Assert.Equal(CustomTaskStatus.Failed, Assert.Single(db.QueryTaskLists(r => r.TaskType == TaskType.Download)).TaskStatus);
        }

        [Fact]
        public void StepProgressIsScaledIntoItsStatusRange()
        {
            var ranges = new Dictionary<CustomTaskStatus, (double, double)> { { CustomTaskStatus.StartPublish, (30, 100) } };
            Assert.Equal(65, ITaskExecutor.CalculateOverallProgress(CustomTaskStatus.Running, 50, ranges));
            Assert.Equal(50, ITaskExecutor.CalculateOverallProgress(CustomTaskStatus.TransCoding, 50, ranges));
        }

        /// <summary>
        /// Queued before its loop starts: a publish cancelled while queued (Failed, as CancelTask
        /// leaves it), then one behind it. Here the loop stops at the first task it sets Pending
        /// (no WPF dispatcher), so it reaching the second shows the first was skipped.
        /// </summary>
        private sealed class TwoQueuedTasks : AbstractTaskManager
        {
            public readonly List<string> Executed = new();
            public int Queued => _taskQueue.Count;

            protected override void LoadTasksFromDatabase()
            {
                foreach (var status in new[] { CustomTaskStatus.Failed, CustomTaskStatus.Pending })
                {
                    var task = new TaskMetadata(NewTask(TaskType.Play, status));
                    _allTasks.Add(task);
                    _taskQueue.Add(task);
                }
            }

            protected override Task ExecuteTaskAsync(TaskMetadata task, SemaphoreSlim deviceSemaphore)
            {
                lock (Executed) Executed.Add(task.TaskId);
                return Task.CompletedTask;
            }
        }

        [Fact]
        public void TaskCancelledWhileQueuedIsNeverExecutedAndStaysFailed()
        {
            var manager = new TwoQueuedTasks();
            var cancelled = manager.GetAllTasks()[0];
            for (int i = 0; i < 100 && manager.Queued > 0; i++) Thread.Sleep(50);

            Assert.Equal(0, manager.Queued);
            lock (manager.Executed) Assert.DoesNotContain(cancelled.TaskId, manager.Executed);
            Assert.Equal(CustomTaskStatus.Failed, cancelled.TaskStatus);
        }
    }
}
