/*
 * An empty view model with only a default constructor and no state or commands.
 */
using Brireria.Base.Uitls.Models;

namespace Brireria.UI.MonitorControl.ViewModel.ControlChildVM
{
    public class ControlPictureVM : ViewModelBase
    {
        public ControlPictureVM()
        {

        }
    }
}
