using System.ComponentModel;
using Brireria.Core.TaskCenter;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The task center's views filter the manager's live list and refresh on each TaskStatus
    /// change; the views themselves are WPF, the list and its notifications are not.
    /// </summary>
    [Collection(nameof(TaskCenterTests))]
    public class UITaskCenterTests
    {
        public UITaskCenterTests()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
        }

        [Fact]
        public void ListedTaskTellsTheCenterEachStatusFromQueuedToDone()
        {
            var manager = PublichTaskManager.GetInstance();
            var task = new CustomTask { TaskId = Guid.NewGuid().ToString(), TaskType = TaskType.Play, TaskName = "p1", DeviceSn = "SN1", TaskTime = DateTime.Now, TaskContent = "{}" };
            manager.AddTask(task);
            var listed = Assert.Single(manager.GetAllTasks(), t => t.TaskId == task.TaskId);
            var seen = new List<CustomTaskStatus> { listed.TaskStatus };
            listed.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(TaskMetadata.TaskStatus)) seen.Add(listed.TaskStatus);
            };

            manager.UpdateTaskStatusProgress(listed, CustomTaskStatus.Running, 40);
            manager.UpdateTaskStatusProgress(listed, CustomTaskStatus.CompletePublish, 100);

            Assert.Equal(new[] { CustomTaskStatus.Pending, CustomTaskStatus.Running, CustomTaskStatus.Completed }, seen);
            manager.RemoveTask(listed);
        }
    }
}
