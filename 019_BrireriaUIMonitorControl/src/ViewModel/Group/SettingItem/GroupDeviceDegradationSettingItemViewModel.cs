/*
 * Group settings card whose more click opens the upgrade configuration page in local-downgrade
 * mode. The card title comes from a resource string and is refreshed whenever the application
 * language changes. The language handler is attached in the constructor and removed in the
 * finalizer.
 */
using Brireria.UI.Common.Component;
using Brireria.UI.Device.Models.Upgrade;
using System.Collections.Generic;
using Config;
using Brireria.Base.Utils.Helper;

namespace Brireria.UI.MonitorControl.ViewModel.Group.SettingItem
{
    //设备降级
    public class GroupDeviceDegradationSettingItemViewModel : AbsGroupSettingItemViewModel
    {
        private const string TitleResourceName = "Text_FirmwareUpdate";
        public GroupDeviceDegradationSettingItemViewModel()
        {
            IsSingleZoneButton = true;
            CurrentStatusDesc = "";
            // The title is looked up through TitleResourceName so the constructor and RefreshText
            // always read the same key.
            this.Title = ResourceDictionaryManager.GetResource(TitleResourceName, null);
            CommonAppConfig.AppLanguageChanged += RefreshText;
        }

        private void RefreshText(object? sender, LanguageType e)
        {
            this.Title = ResourceDictionaryManager.GetResource(TitleResourceName, null);
        }

        protected override GroupMonitorHomeSettingDetailsViewType GetDetailsPageViewType()
        {
            return GroupMonitorHomeSettingDetailsViewType.GroupDeviceDegradation;
        }

        protected override void OnMoreClickAction(object? obj)
        {
            // The UpgradeMethodType entry tells the upgrade configuration page to run a local
            // downgrade rather than another upgrade method.
            Dictionary<string, object> pars = new Dictionary<string, object>()
            {
                {"UpgradeMethodType",UpgradeMethodType.LocalDegrade},
            };
            // The null-conditional call means the click does nothing when the main window router
            // is not set.
            RouterManager.Instance.MainWindowRouter?.NavigateTo(MainRouterName.UpgradeConfigPage, pars);
        }

        ~GroupDeviceDegradationSettingItemViewModel()
        {
            // Removes the language handler attached in the constructor.
            CommonAppConfig.AppLanguageChanged -= RefreshText;
        }
    }
}
