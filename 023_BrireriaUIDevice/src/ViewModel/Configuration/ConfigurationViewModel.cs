using System.Collections.Generic;
using System.Windows.Input;
using Brireria.Base.FrameRouter.ViewModel;
using Brireria.Base.Uitls.Models;
using Brireria.Bll.Device.Maintenance;
using Brireria.UI.Device.Models.Upgrade;
using Microsoft.Practices.Composite.Presentation.Commands;

namespace Brireria.UI.Device.ViewModel.Configuration
{
    /// <summary>
    /// Settings page model; its one section is firmware upgrade. The router hands it the upgrade
    /// method under the "UpgradeMethodType" key (online when none is given), and the page's method
    /// buttons switch it.
    /// </summary>
    public class ConfigurationViewModel : ViewModelBase, IRouterViewModelLifecycle
    {
        public UpgradeViewModel UpgradeViewModel { get; } = new UpgradeViewModel();

        public ICommand SwitchUpgradeMethodCommand => new DelegateCommand<object>(obj =>
        {
            if (obj is UpgradeMethodType upgradeMethodType)
            {
                UpgradeViewModel.SwitchUpgradeMethod(upgradeMethodType);
            }
        }, arg => true);

        public void OnNavigatedTo(Dictionary<string, object> parameter = null)
        {
            var upgradeMethodType = parameter != null && parameter.TryGetValue(nameof(UpgradeMethodType), out var value) && value is UpgradeMethodType type
                ? type
                : UpgradeMethodType.OnLine;
            UpgradeViewModel.SwitchUpgradeMethod(upgradeMethodType, true);
        }

        public void OnPageShow()
        {
        }

        public void OnPageHide()
        {
        }

        public bool CanNavigatedAway() => true;

        /// <summary>
        /// Records whether upgrades are still running, so that coming back restores their rows.
        /// </summary>
        public void OnNavigatedAway()
        {
            UpgradeService.Instance.RecordClosingState();
        }
    }
}
