/*
 * Picks the child list view model once, at construction: the JT list when the flag is true and the
 * common list otherwise. For the JT list it relays program-id changes to whatever
 * SelectJtProgramIdChangeAction holds when a change happens.
 */
using System.Windows.Input;
using Brireria.Base.Uitls.Models;

namespace Brireria.UI.Program.ViewModel.LeftProgramList
{
    public class ProgramListUCViewModel : ViewModelBase
    {
        private ICommand _loadedCommand;

        private LocalProgramListUCViewModel _localProgramListUCDataContext;

        /// <summary>
        /// The flag is used only here. Replacing the child later requires setting
        /// LocalProgramListUCDataContext directly.
        /// </summary>
        public ProgramListUCViewModel(bool jsJT)
        {
            LocalProgramListUCDataContextChange(jsJT);
        }

        private void LocalProgramListUCDataContextChange(bool jsJT)
        {
            if(jsJT)
            {
                // The child list forwards to the current SelectJtProgramIdChangeAction, so an
                // action assigned after construction still reaches the child list.
                LocalProgramListUCDataContext = new LocalJTProgramListUCViewModel()
                {
                    SelectJtProgramIdChangeAction = id => SelectJtProgramIdChangeAction?.Invoke(id)
                };
            }
            else
            {
                LocalProgramListUCDataContext = new LocalCommonProgramListUCViewModel();
            }
        }

        #region Command
        /// <summary>
        /// Cached after first use. The Loaded handler does nothing.
        /// </summary>
        public ICommand LoadedCommand => _loadedCommand ??= new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>(Loaded, (arg) => true);

        #endregion

        #region Methods
        private void Loaded(object obj)
        {
        }

        /// <summary>
        /// May be null, and the relay's null-conditional call then does nothing.
        /// </summary>
        public System.Action<int> SelectJtProgramIdChangeAction { get; set; }

        #endregion

        #region Properties

        /// <summary>
        /// SetProperty raises change notification, so a bound view picks up a replaced child list.
        /// </summary>
        public LocalProgramListUCViewModel LocalProgramListUCDataContext
        {
            get => _localProgramListUCDataContext;
            set => SetProperty(ref _localProgramListUCDataContext, value);
        }
        #endregion
    }
}
