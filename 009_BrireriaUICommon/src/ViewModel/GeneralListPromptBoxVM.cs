using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Uitls.Models;
using Brireria.UI.Common.View;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Brireria.UI.Common.ViewModel
{
    public class GeneralListPromptBoxVM : ViewModelBase
    {
        public GeneralListPromptBoxVM(ObservableCollection<PromptInfo> promptTexts)
        {
            PromptTexts = promptTexts;
        }
        public ObservableCollection<PromptInfo> PromptTexts { get; set; }

        public string PromptConfirmText { get; set; }

        public Action ConfirmAction { get; set; }
        /// <summary>
        /// A new command is built on every read, so a binding gets a fresh instance each time it
        /// asks.
        /// </summary>
        public ICommand ConfirmCommand
        {
            get
            {
                return new DelegateCommand<object>(res =>
                {
                    // Closes the window only if the parameter is a GeneralListPromptBox; the
                    // action runs either way.
                    if (res is GeneralListPromptBox generalListPromptBox)
                    {
                        generalListPromptBox.Close();
                    }

                    ConfirmAction?.Invoke();
                }, arg => true);
            }
        }
    }

    public class PromptInfo
    {
        public string PromptText { get; set; }
    }
}
