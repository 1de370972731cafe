/*
 * Backs the add-schedule dialog: it owns a RepeatMode for the date, time and repeat settings and
 * tracks the chosen program. Program picking and confirmation are left to delegates set by the
 * host.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Uitls.Models;
using Brireria.Core.Program.Model.Data;
using Brireria.UI.Schedule.Models;
using Brireria.UI.Schedule.ViewModel.LeftProgramList;
using System;
using System.Windows.Input;

namespace Brireria.UI.Schedule.ViewModel.Component
{
    public class AddScheduleViewModel : ViewModelBase
    {
        private RepeatMode _repeatModeInfo = new RepeatMode();

        private PlayListData? _selectedProgram;

        public AddScheduleViewModel()
        {
        }

        /// <summary>
        /// StartDate goes first so the EndDate setter checks the end against the new start. With
        /// repeat type None, the start setter copies itself to EndDate, which the next line then
        /// replaces. InitOldTime runs last so these times become the revert point for
        /// LostFocusCommand.
        /// </summary>
        public void InitDateTime(DateTime satrtDateTime, DateTime endDateTime)
        {
            RepeatModeInfo.StartDate = satrtDateTime;
            RepeatModeInfo.EndDate = endDateTime;
            RepeatModeInfo.EndTime = (long)endDateTime.TimeOfDay.TotalSeconds;
            RepeatModeInfo.StartTime = (long)satrtDateTime.TimeOfDay.TotalSeconds;
            RepeatModeInfo.InitOldTime(RepeatModeInfo.StartTime, RepeatModeInfo.EndTime);
        }

        public RepeatMode RepeatModeInfo
        {
            get { return _repeatModeInfo; }
            set { SetProperty<RepeatMode>(ref _repeatModeInfo, value, false); }
        }

        /// <summary>
        /// 选择开始时间时返回今天
        /// </summary>
        public ICommand GoToTodayCommand => new DelegateCommand<object>((res) =>
        {
            RepeatModeInfo.StartDate = DateTime.Now;
        }, (arg) => true);

        /// <summary>
        /// 选择结束时间时返回今天
        /// </summary>
        public ICommand EndTimeGoToTodayCommand => new DelegateCommand<object>((res) =>
        {
            RepeatModeInfo.EndDate = DateTime.Now;
        }, (arg) => true);

        /// <summary>
        /// The host receives SelectProgramResult as a callback and calls it with the chosen
        /// program, which sets SelectedProgram.
        /// </summary>
        public Action<Action<PlayListData>> SelectProgramAction { get; set; }
        public ICommand SelectProgramCommand => new DelegateCommand<object>((res) =>
        {
            SelectProgramAction?.Invoke(SelectProgramResult);
        }, (arg) => true);

        public void SelectProgramResult(PlayListData playListData)
        {
            SelectedProgram = playListData;
        }

        /// <summary>
        /// 选择的节目
        /// </summary>
        public PlayListData? SelectedProgram
        {
            get { return _selectedProgram; }
            set { SetProperty<PlayListData?>(ref _selectedProgram, value); }
        }

        /// <summary>
        /// 确认
        /// </summary>
        public Action ConfirmAction { get; set; }
        /// <summary>
        /// The confirm work is done entirely by the host's ConfirmAction.
        /// </summary>
        public ICommand ConfirmCommand => new DelegateCommand<object>((res) =>
        {
            ConfirmAction?.Invoke();
        }, (arg) => true);
    }
}
