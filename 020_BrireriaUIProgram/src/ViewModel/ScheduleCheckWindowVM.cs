/*
 * Exposes the schedule errors that ProgramCheckManager reports; they are fetched once when the
 * view model is built, and the property has no setter, so the window keeps the same collection for
 * its whole lifetime.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.ProgramCheck;
using Brireria.Core.Program.ProgramCheck.Models;
using Brireria.UI.Program.Helper;
using Brireria.UI.Program.ViewModel;
using System.Collections.ObjectModel;
using System.Windows;

namespace Brireria.UI.Program.ViewModel
{
    public class ScheduleCheckWindowVM : ViewModelBase
    {
        public ObservableCollection<ScheduleErrorData> ScheduleErrors { get; }
        public ScheduleCheckWindowVM()
        {
            ScheduleErrors = ProgramCheckManager.GetInstance().GetScheduleErrorData();
        }
    }

}
