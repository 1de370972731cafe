using Brireria.Base.Uitls.Models;
using Brireria.UI.Device.Models.Upgrade;

namespace Brireria.UI.Device.ViewModel.Configuration
{
    /// <summary>
    /// Settings page model; its one section is firmware upgrade, opened in online mode.
    /// </summary>
    public class ConfigurationViewModel : ViewModelBase
    {
        public UpgradeViewModel UpgradeViewModel { get; } = new UpgradeViewModel();

        public ConfigurationViewModel()
        {
            UpgradeViewModel.SwitchUpgradeMethod(UpgradeMethodType.OnLine);
        }
    }
}
