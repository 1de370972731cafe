/*
 * Queues import-from-device tasks and runs no more than five at a time. AddTask lists a task and
 * queues it. A background loop started by the constructor takes each queued task, marks it Wait,
 * waits for a semaphore slot and hands it to an executor. The executor's callbacks report progress
 * and free the slot on success or failure. Every status change is applied on the UI dispatcher,
 * which updates the task, writes final results to its playlist entry and notifies handlers
 * registered under the task's id.
 */
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;
using Base.MessageCenter;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models;
using Brireria.Core.ProgramImport.Model;
using Brireria.Core.ProgramImport.TaskImpl;
using Brireria.Core.Program;

namespace Brireria.Core.ProgramImport;

public class ProgramImportFromDeviceTaskManager : NormalSingleton<ProgramImportFromDeviceTaskManager>
{
    private readonly object lockObj = new();
    private readonly SemaphoreSlim _semaphore;
    /// <summary>
    /// Slot count for the semaphore, which caps how many executors run at once.
    /// </summary>
    private readonly int _maxConcurrentTasks = 5;
    private readonly ObservableCollection<ProgramImportFromDeviceTask> _allTasks = [];
    private readonly BlockingCollection<ProgramImportFromDeviceTask> _taskQueue = [];
    /// <summary>
    /// One combined multicast delegate per task id, rebuilt whenever a handler is added or removed.
    /// </summary>
    private readonly ConcurrentDictionary<string, EventHandler<ProgramImportFromDeviceTask>> _taskEventHandlerMap = new();
    
    public ProgramImportFromDeviceTaskManager()
    {
        _semaphore = new SemaphoreSlim(_maxConcurrentTasks);
        // The processing loop is not awaited and runs for the life of the instance.
        _ = Task.Run(ProcessTasks);
    }
    
    /// <summary>
    /// Lists the task for lookup and handler registration without queuing it, so the processing
    /// loop never runs it.
    /// </summary>
    public void AddTaskRecord(ProgramImportFromDeviceTask task)
    {
        lock (lockObj)
        {
            _allTasks.Add(task);
        }
    }
    
    public void AddTask(ProgramImportFromDeviceTask task)
    {
        lock (lockObj)
        {
            _allTasks.Add(task);
            _taskQueue.Add(task);
        }
    }
    
    /// <summary>
    /// A queued task is skipped when dequeued. A task already marked Wait is caught in
    /// TaskExecuteAsync. The status is set off the dispatcher and no handler is notified.
    /// </summary>
    public void CancelTask(ProgramImportFromDeviceTask task)
    {
        lock (lockObj)
        {
            task.Status = ProgramImportFromDeviceTaskStatus.ImportCancel;
            RemoveTask(task);
        }
    }
    
    public void RemoveTask(ProgramImportFromDeviceTask task)
    {
        lock (lockObj)
        {
            _allTasks.Remove(task);
        }
    }
    
    private async Task ProcessTasks()
    {
        // Blocks while the queue is empty and yields tasks in the order they were added.
        foreach (var task in _taskQueue.GetConsumingEnumerable())
        {
            if (task.Status == ProgramImportFromDeviceTaskStatus.ImportCancel)
            {
                continue;
            }
            
            UpdateTaskStatusAndProgress(task, ProgramImportFromDeviceTaskStatus.Wait, 0);
            // The slot taken here is released by TaskExecuteAsync, either on its early exit or
            // from the executor's final success or failure callback.
            await _semaphore.WaitAsync();
            TaskAsyncHelper.RunAsync(() => TaskExecuteAsync(task));
        }
    }

    private void TaskExecuteAsync(ProgramImportFromDeviceTask task)
    {
        // A cancel that lands after the task was marked Wait ends up here, so the slot must be
        // returned.
        if (task.Status != ProgramImportFromDeviceTaskStatus.Wait)
        {
            _semaphore.Release();
            return;
        }
        
        UpdateTaskStatusAndProgress(task, ProgramImportFromDeviceTaskStatus.Importing, 0);
        var executor = new ImportFromDeviceTaskExecutor();
        executor.ExecuteAsync(task, (status, progress, failCode) =>
        {
            if (status == ProgramImportFromDeviceTaskStatus.ImportSuccess)
            {
                UpdateTaskStatusAndProgress(task, ProgramImportFromDeviceTaskStatus.ImportSuccess, 100);
                _semaphore.Release();
            }
            else if (status == ProgramImportFromDeviceTaskStatus.Importing)
            {
                // Scales executor progress into 1–98, leaving 100 for success. For example, 50
                // gives 50*0.97+1 = 49.5+1 = 50.5, cast down to 50; 100 gives 98.
                UpdateTaskStatusAndProgress(task, ProgramImportFromDeviceTaskStatus.Importing, (int)(progress*0.97+1));
            }
            else
            {
                UpdateTaskStatusAndProgress(task, ProgramImportFromDeviceTaskStatus.ImportFailed, failCode: failCode);
                _semaphore.Release();
            }
        }); 
    }

    private void UpdateTaskStatusAndProgress(ProgramImportFromDeviceTask task, ProgramImportFromDeviceTaskStatus status,
        int? progress = null, ProgramImportFromDeviceFailCode? failCode = null)
    {
        Application.Current.Dispatcher.Invoke(() =>
        {
            task.Status = status;
            // When the status is not a failure and no progress is passed, the else branch runs and
            // resets FailCode to its default value.
            if(status != ProgramImportFromDeviceTaskStatus.ImportFailed && progress.HasValue)
                task.Progress = progress.Value;
            else
                task.FailCode = failCode.GetValueOrDefault();
            
            // Only final states are written back to the playlist entry. The thumbnail path is
            // cleared, the entry is saved and a refresh is published for its Uuid.
            if (task.ProgramListData != null)
            {
                if (status == ProgramImportFromDeviceTaskStatus.ImportSuccess ||
                    status == ProgramImportFromDeviceTaskStatus.ImportFailed)
                {
                    task.ProgramListData.ImportTaskStatus = (int)status;
                    task.ProgramListData.ImportTaskFailCode = (int)task.FailCode;
                    task.ProgramListData.Thumbpath = string.Empty;
                    NormalSingleton<PlayListManager>.Instance.ModifyPlayList(task.ProgramListData);
                    MessageCenter.Instance.Publish(this, new MessageEventArgs("PlayListRefresh", task.ProgramListData.Uuid, false), DispatcherPriority.DataBind);
                }
            }

            // Handlers run on the dispatcher thread after the task has been updated.
            if (_taskEventHandlerMap.TryGetValue(task.TaskId, out var taskEventHandler))
            {
                taskEventHandler.Invoke(this, task);
            }
        });
    }

    public void AddTaskEventHandler(string taskId, EventHandler<ProgramImportFromDeviceTask> handler)
    {
        if(string.IsNullOrEmpty(taskId)) return;
        
        lock (lockObj)
        {
            var task = _allTasks.FirstOrDefault(x => x.TaskId == taskId);
            if(task == null) return;
            
            // Calls the new handler right away with the task's current state, so the subscriber
            // starts in sync. An unknown id is ignored and nothing is registered.
            handler.Invoke(this, task);
            
            if (_taskEventHandlerMap.TryGetValue(taskId, out var taskEventHandler))
            {
                // Combining delegates makes a new delegate, so the result must be stored back into
                // the map.
                taskEventHandler += handler;
                _taskEventHandlerMap[taskId] = taskEventHandler;
                return;
            }
            
            _taskEventHandlerMap.TryAdd(taskId, handler);
        }
    }
    
    public void RemoveTaskEventHandler(string taskId, EventHandler<ProgramImportFromDeviceTask> handler)
    {
        if (string.IsNullOrEmpty(taskId) || handler == null) return;
        
        lock (lockObj)
        {
            var task = _allTasks?.FirstOrDefault(x => x.TaskId == taskId);
            if(task == null) return;
            
            if (_taskEventHandlerMap.TryGetValue(taskId, out var taskEventHandler))
            {
                taskEventHandler -= handler;
                // Removing the last handler leaves null, so the entry is dropped.
                if (taskEventHandler == null)
                {
                    _taskEventHandlerMap.TryRemove(taskId, out _);
                    return;
                }
                
                _taskEventHandlerMap[taskId] = taskEventHandler;
            }
        }
    }

    public ProgramImportFromDeviceTask? FindTask(string uuid)
    {
        // Reads the task list without taking the lock.
        return _allTasks.FirstOrDefault(x => x.TaskId == uuid);
    }
}
