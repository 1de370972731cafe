/*
 * Group settings card for picture and sound that only supplies its title and the details-page type
 * GroupPictureAndSound. The title is read from a resource and re-read on every language change
 * through RefreshText, which the constructor attaches and the finalizer removes.
 */
using Config;
using Brireria.UI.Device.Models;
using Brireria.Base.Utils.Helper;

namespace Brireria.UI.MonitorControl.ViewModel.Group.SettingItem
{
    internal class GroupPictureAndSoundSettingItemViewModel : AbsGroupSettingItemViewModel
    {
        public GroupPictureAndSoundSettingItemViewModel()
        {
            IsSingleZoneButton = true;
            CurrentStatusDesc = "";
            this.Title = ResourceDictionaryManager.GetResource("Control_PictureAndSound", null);
            // Keeps the card title in step with the current application language.
            CommonAppConfig.AppLanguageChanged += RefreshText;
        }

        private void RefreshText(object? sender, LanguageType e)
        {
            this.Title = ResourceDictionaryManager.GetResource("Control_PictureAndSound", null);
        }

        protected override GroupMonitorHomeSettingDetailsViewType GetDetailsPageViewType()
        {
            // The base class uses this value to choose which details view opens for this card.
            return GroupMonitorHomeSettingDetailsViewType.GroupPictureAndSound;
        }
        ~GroupPictureAndSoundSettingItemViewModel()
        {
            CommonAppConfig.AppLanguageChanged -= RefreshText;
        }
    }
}
