/*
 * Group settings card for screen state that supplies a title and the GroupScreenState details-page
 * type. The title is read from a resource and refreshed on each language change. The constructor
 * attaches the language handler and the finalizer removes it.
 */
using Config;
using Brireria.Base.Utils.Helper;

namespace Brireria.UI.MonitorControl.ViewModel.Group.SettingItem
{
    public class GroupScreenStateGroupSettingItemViewModel : AbsGroupSettingItemViewModel
    {
        public GroupScreenStateGroupSettingItemViewModel()
        {
            IsSingleZoneButton = true;
            CurrentStatusDesc = "";
            this.Title = ResourceDictionaryManager.GetResource("Control_ScreenState", null);
            // Without this subscription the title would stay in the language active when the card
            // was created.
            CommonAppConfig.AppLanguageChanged += RefreshText;
        }

        private void RefreshText(object? sender, LanguageType e)
        {
            this.Title = ResourceDictionaryManager.GetResource("Control_ScreenState", null);
        }

        protected override GroupMonitorHomeSettingDetailsViewType GetDetailsPageViewType()
        {
            return GroupMonitorHomeSettingDetailsViewType.GroupScreenState;
        }
        ~GroupScreenStateGroupSettingItemViewModel()
        {
            // Removes the handler attached in the constructor.
            CommonAppConfig.AppLanguageChanged -= RefreshText;
        }
    }
}
