/*
 * Shows one shared task list from PublichTaskManager as four sorted views for a task-center tab
 * control: all, running, failed and completed. Per-task and bulk delete, cancel and retry actions
 * are passed to that manager. The constructor reads the task collection once and puts weak
 * PropertyChanged handlers on each task, so a TaskStatus change refreshes all four views, because
 * their filters do not re-run on property changes by themselves. A "TaskCenterSwitchTabMessage"
 * from the message center sets CurrentTab, which also drives the clear button's visibility. SetPop
 * should be given the hosting popup so the popup stays open while the cancel confirmation dialog
 * is up.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Log;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils;
using Brireria.Base.Utils.Helper;
using Brireria.Core.TaskCenter;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Device.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace Brireria.UI.TaskCenter.ViewModel
{
    /// <summary>
    /// Tab indexes of the task center; the alias names share the four values, so a sender using
    /// Downloading or TASK_RUNNING selects the same tab 1 as Running, and code comparing values
    /// cannot tell an alias from its base name.
    /// </summary>
    public enum TableItemIndex
    {
        All = 0,
        Running = 1,
        Failed = 2,
        Completed = 3,

        // Names the other pages send for the same four tabs.
        AllTask = All,
        Anything = All,
        DownLoadTask = All,
        UnderwayTask = Running,
        Unfinished = Running,
        Downloading = Running,
        TASK_RUNNING = Running,
        Abnormal = Failed,
        TASK_FAILED = Failed,
        DistributeTask = Completed,
        Downloaded = Completed
    }

    public class TaskCenterViewModel : ViewModelBase
    {

        public ObservableCollection<TaskMetadata> AllTasks { get; }
        /// <summary>
        /// The four views read the same AllTasks collection, and each comes from its own
        /// CollectionViewSource so each can hold its own filter; AllTasksView has no filter.
        /// </summary>
        public ICollectionView AllTasksView { get; }
        public ICollectionView RunningTasksView { get; }
        public ICollectionView CompletedTasksView { get; }
        public ICollectionView FailedTasksView { get; }

        // TabIndex: 0-全部；1-运转中；2-失败；3-已完成

        private int _currentTab = 0;
        /// <summary>
        /// Holds the int form of TableItemIndex; a value outside 0 to 3 matches no branch of the
        /// bulk commands and collapses the clear button.
        /// </summary>
        public int CurrentTab
        {
            get { return _currentTab; }
            set 
            {
                SetProperty(ref _currentTab, value);
                // ClearCompletedButtonVisibility is computed from CurrentTab and has no setter, so
                // its change is raised here; this happens even when SetProperty saw no change.
                RaisePropertyChanged(nameof(ClearCompletedButtonVisibility));
            }
        }

        private Popup _popup;
        /// <summary>
        /// Stores the popup that hosts the task center, so ShowCallBackDialog can keep it open
        /// while its dialog shows; without this call the dialog still works but the popup is left
        /// as it is.
        /// </summary>
        public void SetPop(Popup popup)
        {
            this._popup = popup;
        }

        public TaskCenterViewModel()
        {
            AllTasks = PublichTaskManager.GetInstance().GetAllTasks();
            AllTasks.CollectionChanged += AllTasks_CollectionChanged;

            AllTasksView = new CollectionViewSource
            {
                Source = AllTasks
            }.View;
            // Sorts newest first by the TaskTime property, named as a string, so a renamed
            // property would no longer sort.
            AllTasksView.SortDescriptions.Add(new SortDescription("TaskTime", ListSortDirection.Descending));

            RunningTasksView = new CollectionViewSource
            {
                Source = AllTasks
            }.View;
            RunningTasksView.SortDescriptions.Add(new SortDescription("TaskTime", ListSortDirection.Descending));

            CompletedTasksView = new CollectionViewSource
            {
                Source = AllTasks
            }.View;
            CompletedTasksView.SortDescriptions.Add(new SortDescription("TaskTime", ListSortDirection.Descending));

            FailedTasksView = new CollectionViewSource
            {
                Source = AllTasks
            }.View;
            FailedTasksView.SortDescriptions.Add(new SortDescription("TaskTime", ListSortDirection.Descending));

            // Pending, Starting, Running and Cancelling all count as running; any other status
            // appears only in the All tab unless it is Succeeded or Failed.
            RunningTasksView.Filter = item => item is TaskMetadata metadata && (
            metadata.TaskStatus == CustomTaskStatus.Pending ||
            metadata.TaskStatus == CustomTaskStatus.Running ||
            metadata.TaskStatus == CustomTaskStatus.Cancelling ||
            metadata.TaskStatus == CustomTaskStatus.Starting);

            CompletedTasksView.Filter = item => item is TaskMetadata metadata && metadata.TaskStatus == CustomTaskStatus.Succeeded;
            FailedTasksView.Filter = item => item is TaskMetadata metadata && metadata.TaskStatus == CustomTaskStatus.Failed;

            // Hooks the tasks already in the collection; AllTasks_CollectionChanged, subscribed
            // above, hooks tasks added later.
            OnAllTasksCollectionBind();

            // Tab switch requests arrive at DataBind dispatcher priority.
            global::Base.MessageCenter.MessageCenter.Instance.Subscribe("TaskCenterSwitchTabMessage", OnTaskCenterSwitchTabAction, priority: System.Windows.Threading.DispatcherPriority.DataBind);
        }

        ~TaskCenterViewModel()
        {
            // Drops the message subscription made in the constructor when this instance is
            // finalized.
            global::Base.MessageCenter.MessageCenter.Instance.Unsubscribe("TaskCenterSwitchTabMessage", OnTaskCenterSwitchTabAction);
        }

        /// <summary>
        /// All, including its aliases such as AllTask or DownLoadTask, opens the Running tab when
        /// anything is still running; for example, two Pending tasks lead to tab 1 and none leads
        /// to tab 0, while any other index selects its own tab directly.
        /// </summary>
        private void OnTaskCenterSwitchTabAction(object sender, global::Base.MessageCenter.MessageEventArgs message)
        {
            // Message data that is not a TableItemIndex, such as a plain int, is ignored.
            if (message.Data is TableItemIndex index)
            {
                if (index == TableItemIndex.All)
                {
                    // Counts what the running view shows at this moment, after its filter.
                    if (RunningTasksView?.Cast<TaskMetadata>().Count() > 0)
                    {
                        CurrentTab = (int)TableItemIndex.Running;
                    }
                    else
                    {
                        CurrentTab = (int)TableItemIndex.All;
                    }
                }
                else
                {
                    CurrentTab = (int)index;
                }

                // Refreshes so the newly selected tab shows current filtering and ordering.
                RefreshAllView();
            }
        }

        private void OnAllTasksCollectionBind()
        {
            foreach (TaskMetadata task in AllTasks)
            {
                // The weak manager keeps each task from holding this view model alive through its
                // PropertyChanged event.
                WeakEventManager<TaskMetadata, PropertyChangedEventArgs>.AddHandler(task, nameof(task.PropertyChanged), Task_PropertyChanged);
            }
        }

        /// <summary>
        /// Keeps the PropertyChanged handlers in step with the collection: added tasks get one, and
        /// removed tasks lose theirs.
        /// </summary>
        private void AllTasks_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (TaskMetadata task in e.NewItems)
                {
                    WeakEventManager < TaskMetadata, PropertyChangedEventArgs>.AddHandler(task, nameof(task.PropertyChanged), Task_PropertyChanged);
                }
            }

            if (e.OldItems != null)
            {
                foreach (TaskMetadata task in e.OldItems)
                {
                    WeakEventManager<TaskMetadata, PropertyChangedEventArgs>.RemoveHandler(task, nameof(task.PropertyChanged), Task_PropertyChanged);
                }
            }
        }

        /// <summary>
        /// Only TaskStatus changes move a task between views, so other property changes do not
        /// cause a refresh.
        /// </summary>
        private void Task_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(TaskMetadata.TaskStatus))
            {
                // 更新任务状态时，刷新视图
                if (sender is TaskMetadata task)
                {
                    NLogHelper.LogDebug($"Task_PropertyChanged 任务{task.TaskId} 当前任务状态{task.TaskStatus}");
                }
               
                // Refreshing re-runs every view's filter and sort; without it, a task whose status
                // has changed stays in its old tab.
                RefreshAllView();
            }
        }

        /// <summary>
        /// Refreshes all four views, not only the visible one, so every tab is correct whenever it
        /// is selected.
        /// </summary>
        private void RefreshAllView()
        {
            AllTasksView.Refresh();
            RunningTasksView.Refresh();
            CompletedTasksView.Refresh();
            FailedTasksView.Refresh();
        }


        #region 注册命令
        private ICommand _deleteTaskCommand;
        public ICommand DeleteTaskCommand
        {
            get
            {
                // Each command is created on first access and reused afterwards, so bindings
                // always get the same instance.
                if (_deleteTaskCommand == null)
                    _deleteTaskCommand = new DelegateCommand<object>(OnDeleteTaskCommand);
                return _deleteTaskCommand;
            }
        }

        private ICommand _cancelTaskCommand;
        public ICommand CancelTaskCommand
        {
            get
            {
                if (_cancelTaskCommand == null)
                    _cancelTaskCommand = new DelegateCommand<object>(OnCancelTaskCommand);
                return _cancelTaskCommand;
            }
        }

        private ICommand _retryTaskCommand;
        public ICommand RetryTaskCommand
        {
            get
            {
                if (_retryTaskCommand == null)
                    _retryTaskCommand = new DelegateCommand<object>(OnRetryTaskCommand);
                return _retryTaskCommand;
            }
        }

        private ICommand _clearAllCompleteCommand;
        public ICommand ClearAllCompleteCommand
        {
            get
            {
                if (_clearAllCompleteCommand == null)
                    _clearAllCompleteCommand = new DelegateCommand<object>(OnClearAllCompleteCommand);
                return _clearAllCompleteCommand;
            }
        }

        private ICommand _cancelAllTaskCommand;
        public ICommand CancelAllTaskCommand
        {
            get
            {
                if (_cancelAllTaskCommand == null)
                    _cancelAllTaskCommand = new DelegateCommand<object>(OnCancelAllTask);
                return _cancelAllTaskCommand;
            }
        }

        /// <summary>
        /// Cancels every task the running view shows, including Pending, Starting and already
        /// Cancelling ones; on the Failed or Completed tab it does nothing.
        /// </summary>
        private void OnCancelAllTask(object obj)
        {
            if (CurrentTab == (int)TableItemIndex.Running || CurrentTab == (int)TableItemIndex.All)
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
                    _retryAllTaskCommand = new DelegateCommand<object>(OnRetryAllTask);
                return _retryAllTaskCommand;
            }
        }

        private void OnRetryAllTask(object obj)
        {
            // On the All tab this still retries only the tasks in the failed view.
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
                    _deleteAllTaskCommand = new DelegateCommand<object>(OnDeleteAllTask);
                return _deleteAllTaskCommand;
            }
        }

        /// <summary>
        /// Removes finished tasks from the current tab; on the Running tab nothing happens.
        /// </summary>
        private void OnDeleteAllTask(object obj)
        {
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
                // From the All view, ClearAllCompleteFromView removes only Succeeded and Failed
                // tasks, so running tasks stay in place.
                ClearAllCompleteFromView(AllTasksView);
            }
        }

        /// <summary>
        /// Removes at once, with no confirmation; a parameter that is not a TaskMetadata is
        /// ignored.
        /// </summary>
        private void OnDeleteTaskCommand(object parameter)
        {
            if (parameter is not TaskMetadata task)
            {
                return;
            }
            
            PublichTaskManager.GetInstance().RemoveTask(task);
        }

        private void OnCancelTaskCommand(object parameter)
        {
            if (parameter is not TaskMetadata task)
            {
                return;
            }

            // The resource text is a format string whose placeholder receives the task name.
            var contentText = $"{string.Format(ResourceDictionaryManager.GetResource("TaskCenter_CancelConfirmTip"), task.TaskName)}";
            // The task is cancelled only from the confirm callback; dismissing the dialog leaves
            // it running.
            ShowCallBackDialog(DialogType.Notice, contentText, "", ResourceDictionaryManager.GetResource("Confirm"), () =>
            {
                PublichTaskManager.GetInstance().CancelTask(task);
            });
        }

        private void OnRetryTaskCommand(object parameter)
        {
            if (parameter is not TaskMetadata task)
            {
                return;
            }

            // Retries without confirmation and without checking the task's status.
            PublichTaskManager.GetInstance().RetryTask(task);
        }

        private void OnClearAllCompleteCommand(object parameter)
        {
            // Uses the All view, so both succeeded and failed tasks are cleared, whichever tab is
            // showing.
            ClearAllCompleteFromView(AllTasksView);
        }

        /// <summary>
        /// Shows a non-modal confirm dialog and runs confirmCallback only when it is confirmed.
        /// </summary>
        private void ShowCallBackDialog(DialogType type, string contentText, string contentTip, string rightButtonText, Action confirmCallback)
        {
            if (_popup != null)
            {
                // A Popup with StaysOpen false closes when focus leaves it, which would happen
                // once the dialog window takes focus.
                _popup.StaysOpen = true;
            }

            DialogWindow dialogWindow = new DialogWindow(true);
            DialogBoxViewModel viewModel = (DialogBoxViewModel)dialogWindow.DataContext;
            viewModel.SetDialogType(type);
            viewModel.Content = contentText;
            viewModel.ContentTip = contentTip;
            viewModel.TipsVisibility = Visibility.Visible;
            viewModel.RightButtomText = rightButtonText;
            viewModel.CancelCallback = () =>
            {
                if (_popup != null)
                {
                    _popup.StaysOpen = false;
                }
            };
            // Confirm restores the popup's closing behaviour before running the action, as cancel
            // also does.
            viewModel.ConfirmCallback = () => 
            {
                if (_popup != null)
                {
                    _popup.StaysOpen = false;
                }
                confirmCallback();
            };
            // Show returns at once, so the caller continues before the user answers.
            dialogWindow.Show();
        }

        /// <summary>
        /// 清空当前列表中全部已成功或失败的任务
        /// </summary>
        private void ClearAllCompleteFromView(ICollectionView colView)
        {
            // Matching tasks are collected first and removed afterwards, so the collection the
            // view enumerates does not change during the loop.
            List<TaskMetadata> taskMetadatas = new List<TaskMetadata>();

            foreach (TaskMetadata task in colView.OfType<TaskMetadata>()) 
            {
                if (task.TaskStatus == CustomTaskStatus.Succeeded || task.TaskStatus == CustomTaskStatus.Failed)
                {
                    taskMetadatas.Add(task);
                }
            }

            foreach (TaskMetadata task in taskMetadatas)
            {
                // Each removal goes through the manager, and the collection change it causes also
                // unhooks the task's handler.
                PublichTaskManager.GetInstance().RemoveTask(task);
            }
        }

        /// <summary>
        /// 重试列表中全部失败任务
        /// </summary>
        private void RetryAllCompleteFromView(ICollectionView colView)
        {
            // The Where condition keeps only Failed tasks, whatever view is passed in.
            colView.OfType<TaskMetadata>().Where(x =>
            {
                return x.TaskStatus == CustomTaskStatus.Failed;
            }).ToList().ForEach(x =>
            {
                 PublichTaskManager.GetInstance().RetryTask(x);
            });
        }

        /// <summary>
        /// 取消列表中全部任务
        /// </summary>
        private void CancelAllCompleteFromView(ICollectionView colView)
        {
            // A snapshot is taken for the same reason, because a cancel changes status and
            // refreshes the view during the loop.
            colView.OfType<TaskMetadata>().ToList().ForEach(x =>
            {
                PublichTaskManager.GetInstance().CancelTask(x);
            });
        }

        /// <summary>
        /// 标题栏清空全部已完成按钮的显示状态
        /// </summary>
        public Visibility ClearCompletedButtonVisibility => (TableItemIndex)CurrentTab switch
        {
            TableItemIndex.All or TableItemIndex.Failed or TableItemIndex.Completed => Visibility.Visible,
            _ => Visibility.Collapsed,
        };
        #endregion
    }
}
