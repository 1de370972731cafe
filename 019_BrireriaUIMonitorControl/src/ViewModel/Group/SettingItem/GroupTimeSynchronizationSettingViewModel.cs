/*
 * Group settings card for time synchronization that supplies a title and the
 * GroupTimeSynchronization details-page type. Unlike the other cards, its constructor leaves
 * CurrentStatusDesc at the base value. The title key is held in TitleResourceName and re-read on
 * every language change.
 */
using Config;
using Brireria.Base.Utils.Helper;

namespace Brireria.UI.MonitorControl.ViewModel.Group.SettingItem {
    public class GroupTimeSynchronizationSettingViewModel : AbsGroupSettingItemViewModel {
        private const string TitleResourceName = "Control_TimeSynchronization";
        public GroupTimeSynchronizationSettingViewModel() {
            IsSingleZoneButton = true;
            this.Title = ResourceDictionaryManager.GetResource(TitleResourceName, null);
            // Keeps the title in step with the current language; the finalizer detaches this
            // handler.
            CommonAppConfig.AppLanguageChanged += RefreshText;
        }

        private void RefreshText(object? sender, LanguageType e)
        {
            this.Title = ResourceDictionaryManager.GetResource(TitleResourceName, null);
        }
        protected override GroupMonitorHomeSettingDetailsViewType GetDetailsPageViewType() {
            // The base class uses this value to pick the details view opened for this card.
            return GroupMonitorHomeSettingDetailsViewType.GroupTimeSynchronization;
        }
        ~GroupTimeSynchronizationSettingViewModel() {
            CommonAppConfig.AppLanguageChanged -= RefreshText;
        }
    }
}
