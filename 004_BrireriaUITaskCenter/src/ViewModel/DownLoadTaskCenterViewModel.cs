/*
 * Backs a download task panel. It takes the task collection from DownloadTaskManager and wraps it
 * in four views (all, running, completed, failed), each sorted newest first by TaskTime and
 * filtered by TaskStatus. Whenever any task's TaskStatus changes, all four views are refreshed,
 * because a filter is only re-evaluated on Refresh. Status handlers are attached through
 * WeakEventManager, both for tasks present at construction and for tasks added later. Commands act
 * on a single task, or on the tasks visible in a view chosen by CurrentTab, and hand removal,
 * cancel and retry to DownloadTaskManager.
 */
using Brireria.Base.Log;
using Base.MessageCenter;
using Brireria.Base.Uitls.Models;
using Brireria.Core.Device.DownLoadLog;
using Brireria.Core.TaskCenter;
using Microsoft.Practices.Composite.Presentation.Commands;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Device.ViewModel;

namespace Brireria.UI.TaskCenter.ViewModel
{
    public class DownLoadTaskCenterViewModel : ViewModelBase
    {
        private int _currentTab;
        public int CurrentTab
        {
            set
            {
                // ClearCompletedButtonVisibility is computed from CurrentTab, so the binding has
                // to be told to re-read it on every tab change or the button would keep the old
                // tab's visibility.
                SetProperty(ref _currentTab, value);
                RaisePropertyChanged(nameof(ClearCompletedButtonVisibility));
            }
            get
            {
                return _currentTab;
            }
        }
        /// <summary>
        /// Set through SetPop and null until then; the dialog code checks for null, so confirmation
        /// dialogs still work without a popup.
        /// </summary>
        private Popup _popup;

        public ObservableCollection<TaskMetadata> AllTasks { get; }
        public ICollectionView AllTasksView { get; }
        public ICollectionView RunningTasksView { get; }
        public ICollectionView CompletedTasksView { get; }
        public ICollectionView FailedTasksView { get; }

        public void SetPop(Popup popup)
        {
            _popup = popup;
        }

        public DownLoadTaskCenterViewModel()
        {
            // The manager's collection is used directly, so tasks it adds or removes reach every
            // view and go through AllTasks_CollectionChanged.
            AllTasks = DownloadTaskManager.GetInstance().GetAllTasks();
            AllTasks.CollectionChanged += AllTasks_CollectionChanged;
            // Each view gets its own CollectionViewSource so that its filter can be set
            // independently; all four share the same descending TaskTime sort.
            AllTasksView = new CollectionViewSource { Source = AllTasks }.View;
            AllTasksView.SortDescriptions.Add(new SortDescription(nameof(TaskMetadata.TaskTime), ListSortDirection.Descending));

            RunningTasksView = new CollectionViewSource { Source = AllTasks }.View;
            RunningTasksView.SortDescriptions.Add(new SortDescription("TaskTime", ListSortDirection.Descending));
            CompletedTasksView = new CollectionViewSource { Source = AllTasks }.View;
            CompletedTasksView.SortDescriptions.Add(new SortDescription("TaskTime", ListSortDirection.Descending));
            FailedTasksView = new CollectionViewSource { Source = AllTasks }.View;
            FailedTasksView.SortDescriptions.Add(new SortDescription("TaskTime", ListSortDirection.Descending));
            // Six statuses count as running, PAUSE included, so a paused task stays in the running
            // view. A status outside these six, SUCCESS and FAIL shows only in the all view.
            RunningTasksView.Filter = item => item is TaskMetadata task &&
                                           (task.TaskStatus == CustomTaskStatus.CREATE ||
                                            task.TaskStatus == CustomTaskStatus.WAITTING ||
                                            task.TaskStatus == CustomTaskStatus.PENDING ||
                                            task.TaskStatus == CustomTaskStatus.RUNNING ||
                                            task.TaskStatus == CustomTaskStatus.Download ||
                                            task.TaskStatus == CustomTaskStatus.PAUSE);
            CompletedTasksView.Filter = item => item is TaskMetadata task && task.TaskStatus == CustomTaskStatus.SUCCESS;
            FailedTasksView.Filter = item => item is TaskMetadata task && task.TaskStatus == CustomTaskStatus.FAIL;
            // CollectionChanged reports only later additions, so tasks already in the collection
            // must be hooked here or their status changes would never refresh the views.
            OnAllTasksCollectionBind();

            // The subscription is removed only in the finalizer below.
            MessageCenter.Instance.Subscribe("DownLoadTaskCenterSwitchTabMessage", OnTaskCenterSwitchTabAction, false, DispatcherPriority.DataBind);
        }

        ~DownLoadTaskCenterViewModel()
        {
            MessageCenter.Instance.Unsubscribe("DownLoadTaskCenterSwitchTabMessage", OnTaskCenterSwitchTabAction);
        }
        /// <summary>
        /// 消息回调事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="message"></param>
        private void OnTaskCenterSwitchTabAction(object sender, MessageEventArgs message)
        {
            var eventData = message.Data;
            // Any TableItemIndex payload switches to the All tab; which value was sent is not
            // used, and other payload types are ignored.
            if (eventData is TableItemIndex index)
            {
                CurrentTab = (int)TableItemIndex.All;
                RefreshAllView();
            }
        }
        #region 事件监听
        private void OnAllTasksCollectionBind()
        {
            foreach (var item in AllTasks)
            {
                // A weak handler keeps the task's event from holding this view model alive through
                // its delegate.
                WeakEventManager<TaskMetadata, PropertyChangedEventArgs>.AddHandler(item, "PropertyChanged", Task_PropertyChanged);
            }
        }

        private void AllTasks_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // NewItems and OldItems are checked separately, so a replace action both hooks the new
            // task and unhooks the old one.
            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    WeakEventManager<TaskMetadata, PropertyChangedEventArgs>.AddHandler(item as TaskMetadata, "PropertyChanged", Task_PropertyChanged);
                }
            }

            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    WeakEventManager<TaskMetadata, PropertyChangedEventArgs>.RemoveHandler(item as TaskMetadata, "PropertyChanged", Task_PropertyChanged);
                }
            }
        }

        private void Task_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only TaskStatus is checked because every filter depends on it alone; other property
            // changes update their bindings without re-filtering.
            if (e.PropertyName == "TaskStatus")
            {
                var TaskMetadata = sender as TaskMetadata;
                if (TaskMetadata != null)
                {
                    NLogHelper.LogDebug($"Task_PropertyChanged 任务{TaskMetadata.TaskId} 当前任务状态{TaskMetadata.TaskStatus}"
                    , nameof(Task_PropertyChanged));
                }
                // For example, a task going from RUNNING to SUCCESS leaves the running view and
                // appears in the completed view once both are refreshed; the all view is also
                // re-sorted.
                RefreshAllView();
            }
        }

        private void RefreshAllView()
        {
            AllTasksView.Refresh();
            RunningTasksView.Refresh();
            CompletedTasksView.Refresh();
            FailedTasksView.Refresh();
        }
        #endregion


        #region 操作
        private ICommand _openTaskFileCommand;
        public ICommand OpenTaskFileCommand
        {
            get
            {
                if (_openTaskFileCommand == null)
                {
                    _openTaskFileCommand = new DelegateCommand<object>(OnOpenTaskFileCommand);
                }
                return _openTaskFileCommand;
            }
        }

        private void OnOpenTaskFileCommand(object parameter)
        {
            var task = parameter as TaskMetadata;
            if (task == null)
            {
                NLogHelper.LogWarn($"任务不存在");
                return;
            }
            // TaskMetadata does not carry the file location. It is read from the stored record's
            // TaskContent JSON as DownloadModel, and FileFolder is joined with FileName.
            var customTask = TaskCenterDB.Instance.QueryTaskByGuid(task.TaskId);
            if (customTask != null)
            {
                var param = JsonConvert.DeserializeObject<DownLoadLog.DownloadModel>(customTask.TaskContent);
                if (param != null)
                {
                    string downloadFolder = param.FileFolder;
                    string fileName = param.FileName;
                    string filePath = Path.Combine(downloadFolder, fileName);
                    OpenDownloadFolder(filePath);
                }
                else
                {
                    NLogHelper.LogWarn($"任务参数为空" + customTask.TaskContent);
                }
            }
            else
            {
                NLogHelper.LogWarn($"任务不存在" + task.TaskId);
            }

        }

        void OpenDownloadFolder(string foldPath)
        {
            try
            {
                // Explorer is started only for an existing file. The /select switch opens the
                // containing folder with that file highlighted, for example
                // /select,"<folder>\<name>".
                if (!string.IsNullOrEmpty(foldPath) && File.Exists(foldPath))
                {
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = "C:\\Windows\\explorer.exe",
                        Arguments = "/select,\"" + foldPath + "\"",
                        UseShellExecute = true
                    });
                }
                else
                {
                    NLogHelper.LogDebug("文件路径无效或文件不存在！", nameof(OpenDownloadFolder));
                }
            }
            catch (Exception ex)
            {
                NLogHelper.LogDebug("无法打开文件夹：" + ex.Message, nameof(OpenDownloadFolder));
            }
        }

        private ICommand _deleteTaskCommand;
        public ICommand DeleteTaskCommand
        {
            get
            {
                if (_deleteTaskCommand == null)
                {
                    _deleteTaskCommand = new DelegateCommand<object>(OnDeleteTaskCommand);
                }
                return _deleteTaskCommand;
            }
        }

        private void OnDeleteTaskCommand(object parameter)
        {
            TaskMetadata task = parameter as TaskMetadata;
            if (task == null)
            {
                return;
            }
            // Nothing is touched locally; the manager's collection change is what updates the
            // views.
            DownloadTaskManager.GetInstance().RemoveTask(task);
        }

        private ICommand _cancelTaskCommand;
        public ICommand CancelTaskCommand
        {
            get
            {
                if (_cancelTaskCommand == null)
                {
                    _cancelTaskCommand = new DelegateCommand<object>(OnCancelTaskCommand);
                }
                return _cancelTaskCommand;
            }
        }

        private void OnCancelTaskCommand(object parameter)
        {
            TaskMetadata task = parameter as TaskMetadata;
            if (task == null)
            {
                return;
            }

            // The resource text is a format string whose first placeholder receives the task name.
            string contentMain = string.Format(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("TaskCenter_CancelConfirmTip"), task.TaskName);
            ShowCallBackDialog(DialogType.Notice, contentMain, "", Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("Confirm"), () =>
            {
                // Cancellation runs only from the confirm button; dismissing the dialog just lets
                // the popup close again.
                DownloadTaskManager.GetInstance().CancelTask(task);
            });
        }

        private ICommand _retryTaskCommand;
        public ICommand RetryTaskCommand
        {
            get
            {
                if (_retryTaskCommand == null)
                {
                    _retryTaskCommand = new DelegateCommand<object>(OnRetryTaskCommand);
                }
                return _retryTaskCommand;
            }
        }

        private void OnRetryTaskCommand(object parameter)
        {
            TaskMetadata task = parameter as TaskMetadata;
            if (task == null)
            {
                return;
            }
            DownloadTaskManager.GetInstance().RetryTask(task);
        }

        private ICommand _clearAllCompleteCommand;
        public ICommand ClearAllCompleteCommand
        {
            get
            {
                if (_clearAllCompleteCommand == null)
                {
                    _clearAllCompleteCommand = new DelegateCommand<object>(OnClearAllCompleteCommand);
                }
                return _clearAllCompleteCommand;
            }
        }

        private void OnClearAllCompleteCommand(object parameter)
        {
            // Always uses the all view, whatever the current tab, so both succeeded and failed
            // tasks are removed.
            ClearAllCompleteFromView(AllTasksView);
        }

        private ICommand _cancelAllTaskCommand;
        public ICommand CancelAllTaskCommand
        {
            get
            {
                if (_cancelAllTaskCommand == null)
                {
                    _cancelAllTaskCommand = new DelegateCommand<object>(OnCancelAllTask);
                }
                return _cancelAllTaskCommand;
            }
        }

        private void OnCancelAllTask(object obj)
        {
            //取消所有下载
            if (CurrentTab == (int)TableItemIndex.All || CurrentTab == (int)TableItemIndex.Running)
            {
                CancelAllCompleteFromView(RunningTasksView);
            }
        }

        private ICommand _retryAllTaskCommand;
        public ICommand RetryAllTaskCommand
        {
            get
            {
                if (_retryAllTaskCommand == null)
                {
                    _retryAllTaskCommand = new DelegateCommand<object>(OnRetryAllTask);
                }
                return _retryAllTaskCommand;
            }
        }

        private void OnRetryAllTask(object obj)
        {
            // Uses FailedTasksView on both the Failed and All tabs, so only FAIL tasks are
            // retried.
            if (CurrentTab == (int)TableItemIndex.Failed || CurrentTab == (int)TableItemIndex.All)
            {
                RetryAllCompleteFromView(FailedTasksView);
            }
        }

        private ICommand _deleteAllTaskCommand;
        public ICommand DeleteAllTaskCommand
        {
            get
            {
                if (_deleteAllTaskCommand == null)
                {
                    _deleteAllTaskCommand = new DelegateCommand<object>(OnDeleteAllTask);
                }
                return _deleteAllTaskCommand;
            }
        }

        private void OnDeleteAllTask(object obj)
        {
            // On the All tab the clear helper still removes only SUCCESS and FAIL tasks. On the
            // Running tab, or any other value, nothing is removed.
            if (CurrentTab == (int)TableItemIndex.Failed)
            {
                ClearAllCompleteFromView(FailedTasksView);
            }
            else if (CurrentTab == (int)TableItemIndex.Completed)
            {
                ClearAllCompleteFromView(CompletedTasksView);
            }
            else if (CurrentTab == (int)TableItemIndex.All)
            {
                ClearAllCompleteFromView(AllTasksView);
            }
        }
        #endregion
        private void ShowCallBackDialog(DialogType type, string contentText, string contentTip, string rightButtonText, Action confirmCallback)
        {
            // Holding the popup open stops it from closing when focus moves to the dialog; both
            // callbacks set StaysOpen back to false.
            if (_popup != null)
            {
                _popup.StaysOpen = true;
            }
            var dialogWindow = new DialogWindow(true);
            // The DialogWindow's DataContext must be a DialogBoxViewModel; the direct cast throws
            // for any other type.
            var vm = (DialogBoxViewModel)dialogWindow.DataContext;
            vm.SetDialogType(type);
            vm.Content = contentText;
            vm.ContentTip = contentTip;
            vm.TipsVisibility = System.Windows.Visibility.Visible;
            vm.RightButtomText = rightButtonText;
            vm.CancelCallback = () =>
            {
                if (_popup != null)
                {
                    _popup.StaysOpen = false;
                }
            };
            vm.ConfirmCallback = () =>
            {
                if (_popup != null)
                {
                    _popup.StaysOpen = false;
                }
                // The popup is released before the caller's action runs, so a throwing action
                // cannot leave it pinned open.
                confirmCallback();

            };
            // Show is not modal: this method returns at once and the callbacks run later from the
            // dialog's buttons.
            dialogWindow.Show();
        }

        #region 私有
        private void ClearAllCompleteFromView(ICollectionView colView)
        {
            // Matches are gathered first, so the view is not being enumerated while the manager
            // removes tasks from the source collection.
            List<TaskMetadata> removeList = new List<TaskMetadata>();
            foreach (var item in colView.OfType<TaskMetadata>())
            {
                // SUCCESS and FAIL are both matched, so passing the completed or failed view
                // removes that view's tasks and passing the all view clears every finished task.
                if (item.TaskStatus == CustomTaskStatus.FAIL || item.TaskStatus == CustomTaskStatus.SUCCESS)
                {
                    removeList.Add(item);
                }
            }

            foreach (var item in removeList)
            {
                DownloadTaskManager.GetInstance().RemoveTask(item);
            }
        }

        private void RetryAllCompleteFromView(ICollectionView colView)
        {
            // ToList snapshots the failed tasks before any retry, because a retried task's status
            // change refreshes the filtered view mid-loop.
            colView.OfType<TaskMetadata>().Where(x => x.TaskStatus == CustomTaskStatus.FAIL).ToList()
                .ForEach(x => { DownloadTaskManager.GetInstance().RetryTask(x); });
        }

        private void CancelAllCompleteFromView(ICollectionView colView)
        {
            // No status check is made here beyond the view's own filter; the list is snapshotted
            // because each cancel can change statuses and refresh the view.
            colView.OfType<TaskMetadata>().ToList()
                .ForEach(x => { DownloadTaskManager.GetInstance().CancelTask(x); });
        }

        public Visibility ClearCompletedButtonVisibility
        {
            get
            {
                // Visible on the All, Failed and Completed tabs and collapsed on Running or any
                // other value; it is re-read whenever the CurrentTab setter raises its change.
                return CurrentTab == (int)TableItemIndex.All ||
                       CurrentTab == (int)TableItemIndex.Failed ||
                       CurrentTab == (int)TableItemIndex.Completed ?
                       Visibility.Visible : Visibility.Collapsed;
            }
        }
        #endregion
    }
}
