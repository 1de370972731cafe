/*
 * Wraps the local schedule list view model, creating it at construction. When the view loads, it
 * passes the child the host's edit-page and rename delegates.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Uitls.Models;
using Brireria.Core.Program.Model.Data;
using System;
using System.Windows.Input;

namespace Brireria.UI.Schedule.ViewModel.LeftProgramList
{
    public class ScheduleListUCViewModel : ViewModelBase
    {
        public ScheduleListUCViewModel()
        {
            LocalScheduleListUCDataContextChange();
        }
        private ICommand _loadedCommand;

        private LocalScheduleListUCViewModel _localScheduleListUCDataContext;

        private void LocalScheduleListUCDataContextChange()
        {
            LocalScheduleListUCDataContext = new LocalScheduleListUCViewModel();
        }

        public ICommand LoadedCommand
        {
            get
            {
                // Created on first read and cached.
                return _loadedCommand ??= new DelegateCommand<object>(Loaded, (x) => true);
            }
        }

        private void Loaded(object obj)
        {
            // The delegates are copied at load time, so the host must assign them before the
            // view's Loaded command runs. Later reassignments do not reach the child.
            if (LocalScheduleListUCDataContext != null)
            {
                LocalScheduleListUCDataContext.LoadEditPageAction = LoadEditPageAction;
                LocalScheduleListUCDataContext.RenameScheduleNameAction = RenameScheduleNameAction;
            }
        }

        public Action<ScheduleData> LoadEditPageAction { get; set; }
        public Action<string, string> RenameScheduleNameAction { get; set; }

        public LocalScheduleListUCViewModel LocalScheduleListUCDataContext
        {
            get { return _localScheduleListUCDataContext; }
            set { SetProperty<LocalScheduleListUCViewModel>(ref _localScheduleListUCDataContext, value); }
        }
    }
}
