/*
 * A home-page card for play management with a single-zone button. Its title is localized and
 * reloaded when the app language changes, and it opens the program-control details page. Device
 * updates are not used by this card.
 */
using Brireria.Base.Utils.Helper;
using Brireria.UI.Common.Component;
using Brireria.UI.MonitorControl.Models;
using Brireria.UI.MonitorControl.View;
using brireria.Core.Device.Model.Device;


namespace Brireria.UI.MonitorControl.ViewModel.Home.SettingItem;

public class PlayManagementSettingItemViewModel : AbsSettingItemViewModel
{
    private const string TitleResourceName = "Control_PlayManagement";
    public PlayManagementSettingItemViewModel()
    {
        IsSingleZoneButton = true;
        Title = ResourceDictionaryManager.GetResource(TitleResourceName)!;
        // 语言
        Config.CommonAppConfig.AppLanguageChanged -= LanguageChanged;
        Config.CommonAppConfig.AppLanguageChanged += LanguageChanged;
    }
    private void LanguageChanged(object? sender, Config.LanguageType e)
    {
        Title = ResourceDictionaryManager.GetResource(TitleResourceName)!;
    }


    /// <summary>
    /// Device changes are ignored; the card shows only its title and navigates to the details page.
    /// </summary>
    protected override void OnUpdateDeviceModel(DeviceModel? deviceModel)
    {
        
        
    }

    protected override MonitorHomeSettingDetailsViewType GetDetailsPageViewType()
    {
        return MonitorHomeSettingDetailsViewType.ProgramControl;
    }
}
