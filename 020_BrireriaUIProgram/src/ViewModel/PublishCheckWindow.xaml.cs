/*
 * Feeds the publish-check window the per-page error list from ProgramCheckManager's shared
 * instance. It also offers a command that runs every error's delete action. The list is fetched
 * when the view model is built and fetched again whenever the application language changes.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Microsoft.Practices.Composite.Presentation.Commands;
using Config;
using Brireria.Base.Uitls.Models;
using Brireria.Core.Program.ProgramCheck;
using Brireria.Core.Program.ProgramCheck.Models;

namespace Brireria.UI.Program.ViewModel;

public class PublishCheckWindowVM : ViewModelBase
{
    public ICommand BatchProcessingCommand
    {
        // Each read of the property builds a new command object.
        get { return new DelegateCommand<object>(OnBatchProcessing, arg => true); }
    }

    private void OnBatchProcessing(object obj)
    {
        foreach (var pageError in PageErrors)
        {
            foreach (var error in pageError.Errors)
            {
                // Errors without a DeleteAction are skipped.
                error.DeleteAction?.Invoke(error);
            }
        }
    }

    /// <summary>
    /// 错误结果
    /// </summary>
    public ObservableCollection<PageErrorData> PageErrors
    {
        get => _pageErrors;
        set => SetProperty(ref _pageErrors, value);
    }

    private ObservableCollection<PageErrorData> _pageErrors = new();

    public PublishCheckWindowVM()
    {
        PageErrors = ProgramCheckManager.GetInstance().GetProgramErrorData();
        CommonAppConfig.AppLanguageChanged += (s, e) =>
        {
            // Assigning an empty collection first makes sure PageErrors takes a different value
            // before the reload, even if the manager returns the same collection instance.
            PageErrors = new ObservableCollection<PageErrorData>();
            PageErrors = ProgramCheckManager.GetInstance().GetProgramErrorData();
        };
    }
}
