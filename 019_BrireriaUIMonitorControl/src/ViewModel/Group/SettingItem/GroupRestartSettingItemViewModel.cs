/*
 * Group settings card for restarting devices; it sets its title from a resource, refreshes it on
 * language changes and reports GroupPowerControl as its details-page type. The language handler is
 * attached in the constructor and detached in the finalizer.
 */
using Config;
using Brireria.Base.Utils.Helper;

namespace Brireria.UI.MonitorControl.ViewModel.Group.SettingItem
{
    public class GroupRestartSettingItemViewModel : AbsGroupSettingItemViewModel
    {

        public GroupRestartSettingItemViewModel()
        {
            IsSingleZoneButton = true;
            CurrentStatusDesc = "";
            this.Title = ResourceDictionaryManager.GetResource("Control_Restart", null);
            // RefreshText re-reads the same resource key whenever the language changes.
            CommonAppConfig.AppLanguageChanged += RefreshText;
        }

        private void RefreshText(object? sender, LanguageType e)
        {
            this.Title = ResourceDictionaryManager.GetResource("Control_Restart", null);
        }

        protected override GroupMonitorHomeSettingDetailsViewType GetDetailsPageViewType()
        {
            // The restart card opens the power control details view rather than a view of its own.
            return GroupMonitorHomeSettingDetailsViewType.GroupPowerControl;
        }
        ~GroupRestartSettingItemViewModel() {
            CommonAppConfig.AppLanguageChanged -= RefreshText;
        }
    }
}
