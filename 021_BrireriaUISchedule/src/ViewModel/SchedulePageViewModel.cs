using Brireria.UI.Schedule.View;
using Brireria.UI.Schedule.ViewModel.LeftProgramList;

namespace Brireria.UI.Schedule.ViewModel
{
    /// <summary>
    /// Model of the schedule page. The page's schedule list inherits it as its data context, so it
    /// is the list's model; opening or renaming a schedule there is handed to the shared editor.
    /// </summary>
    public class SchedulePageViewModel : LocalScheduleListUCViewModel
    {
        private ScheduleEdit _scheduleEditControl = ScheduleEdit.Instance;

        public SchedulePageViewModel()
        {
            LoadEditPageAction = data => (ScheduleEditControl?.DataContext as ScheduleEditViewModel)?.LoadParams(data);
            RenameScheduleNameAction = (uuid, name) => (ScheduleEditControl?.DataContext as ScheduleEditViewModel)?.LoadScheduleName(uuid, name);
            // A device chosen in the tree also gives the editor that device's program list.
            _onTreeItemSelectChangedAction += () => (ScheduleEditControl?.DataContext as ScheduleEditViewModel)?.LoadPlaylist(DeviceModel);
        }

        /// <summary>
        /// 排期编辑控件
        /// </summary>
        public ScheduleEdit ScheduleEditControl
        {
            get => _scheduleEditControl;
            set => SetProperty(ref _scheduleEditControl, value);
        }

        /// <summary>
        /// Hands the login callback to the editor, which calls it when publishing needs a login.
        /// </summary>
        public void SetAction(Action action)
        {
            if (ScheduleEditControl?.DataContext is ScheduleEditViewModel editViewModel)
            {
                editViewModel.LoginAction = action;
            }
        }
    }
}
