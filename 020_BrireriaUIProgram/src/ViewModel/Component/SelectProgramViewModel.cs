/*
 * Backs a single-choice program picker. The choice is kept in each PlayListData's IsSelected flag,
 * not in SelectedProgram, and ConfirmIsEnabled follows whether an item is chosen. Name search
 * toggles each item's IsVisibility and shows a "none found" state when nothing is visible. Confirm
 * passes the flagged item to ConfirmAction.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Uitls.Models;
using Brireria.Core.Program.Model.Data;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Brireria.UI.Program.ViewModel.Component
{
    public class SelectProgramViewModel : ViewModelBase
    {
        #region Properties
        private string _searchText = string.Empty;
        public string SearchText
        {
            get => _searchText;
            set => SetProperty(ref _searchText, value);
        }

        private bool _isShowSecrchNoneText = false;
        public bool IsShowSecrchNoneText
        {
            get => _isShowSecrchNoneText;
            set => SetProperty(ref _isShowSecrchNoneText, value);
        }

        private ObservableCollection<PlayListData> _programList = new ObservableCollection<PlayListData>();
        public ObservableCollection<PlayListData> ProgramList
        {
            get => _programList;
            set
            {
                SetProperty(ref _programList, value);
                // Assigning a new list recomputes ConfirmIsEnabled from the selection flags the
                // items already carry.
                ConfirmIsEnabled = _programList.Any(x => x.IsSelected == true);
            }
        }

        private PlayListData _selectedProgram;
        public PlayListData SelectedProgram
        {
            get => _selectedProgram;
            set => SetProperty(ref _selectedProgram, value);
        }

        private bool _confirmIsEnabled = false;
        public bool ConfirmIsEnabled
        {
            get => _confirmIsEnabled;
            set => SetProperty(ref _confirmIsEnabled, value);
        }


        /// <summary>
        /// Set by the owner. It receives null if no item is flagged.
        /// </summary>
        public System.Action<PlayListData> ConfirmAction;
        #endregion

        #region Commands
        /// <summary>
        /// Each read of the property builds a new command instance.
        /// </summary>
        public ICommand ConfirmCommand => new DelegateCommand<object>((res) =>
        {
            ConfirmAction?.Invoke(ProgramList.FirstOrDefault(x => x.IsSelected == true));
        }, (arg) => true);


        public ICommand SelectionChangedCommand => new DelegateCommand<object>((res) =>
        {
            var selectItem = res as PlayListData;
            // An item that fails IsProgramCheckPass is ignored, and the previous selection stays.
            if (selectItem != null && selectItem.IsProgramCheckPass)
            {
                SelectProgram(selectItem);
            }
        }, (arg) => true);
        #endregion

        #region Methods
        /// <summary>
        /// Clears every flag before setting one, so at most one item is selected at a time. Passing
        /// null clears the selection and disables Confirm.
        /// </summary>
        public void SelectProgram(PlayListData item = null)
        {
            foreach (var itemProgram in ProgramList)
            {
                itemProgram.IsSelected = false;
            }

            if (item != null)
            {
                item.IsSelected = true;
            }

            ConfirmIsEnabled = item != null;
            IsShowSecrchNoneText = !ProgramList.Any(x => x.IsVisibility);
        }

        public void SearchTextChanged()
        {
            foreach (var item in ProgramList.ToList())
            {
                // string.Contains is ordinal and case-sensitive. Example: "Show" matches "Morning
                // Show" but not "morning show", and a blank search makes every item visible.
                item.IsVisibility = string.IsNullOrWhiteSpace(_searchText) || item.Name.Contains(_searchText);
            }
            IsShowSecrchNoneText = !ProgramList.Any(x => x.IsVisibility == true);
        }

        #endregion

    }
}
