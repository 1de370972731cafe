/*
 * Backs the screen topology card. Its title follows the app language, its device-model update does
 * nothing, and its more action sends the monitor router to the LED screen configuration page when
 * a router exists.
 */
using Brireria.UI.MonitorControl.Helpers;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device.Control;
using Brireria.UI.Common.Component;
using Brireria.UI.Common.Enum;
using Config;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using System.Windows;

namespace Brireria.UI.MonitorControl.ViewModel.Home.SettingItem
{
    public class ScreenConfigSettingItemViewModel : AbsSettingItemViewModel
    {
        public ScreenConfigSettingItemViewModel():base()
        {
            IsSingleZoneButton = true;
            Title = ResourceDictionaryManager.GetResource(TitleResourceName);
            // Removing the handler before adding it leaves this instance with at most one
            // language-change subscription.
            CommonAppConfig.AppLanguageChanged -= LanguageChanged;
            CommonAppConfig.AppLanguageChanged += LanguageChanged;
        }

        protected override void OnUpdateDeviceModel(DeviceModel deviceModel)
        {
        }

        private void LanguageChanged(object sender, LanguageType e)
        {
            Title = ResourceDictionaryManager.GetResource(TitleResourceName);
        }

        protected override MonitorHomeSettingDetailsViewType GetDetailsPageViewType()
        {
            return MonitorHomeSettingDetailsViewType.ScreenConfigContent;
        }

        protected override void OnMoreClickAction(object obj)
        {
            // The null-conditional call makes this a no-op when no monitor router is set.
            RouterManager.Instance.MonitorRouter?.NavigateTo(MonitorRouterName.ScreenLedConfig);
        }

        private const string TitleResourceName = ResourceDefine.Control_ScreenTopology;
    }
}
