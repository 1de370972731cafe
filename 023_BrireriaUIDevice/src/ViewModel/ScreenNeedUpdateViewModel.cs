using Brireria.Base.Uitls.Models;

namespace Brireria.UI.Device.ViewModel
{
    /// <summary>
    /// Page model of the screen shown when the device needs an update; the page only offers a way
    /// back to login.
    /// </summary>
    public class ScreenNeedUpdateViewModel : ViewModelBase
    {
    }
}
