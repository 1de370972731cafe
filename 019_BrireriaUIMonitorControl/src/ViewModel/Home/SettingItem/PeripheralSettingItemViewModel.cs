/*
 * A home-page card for peripherals with a single-zone button. Its title is localized and reloaded
 * whenever the app language changes. It keeps the last online, logged-in DeviceModel it receives
 * in Device and opens the external-devices details page.
 */
using Brireria.Base.Utils.Helper;
using Brireria.UI.Common.Component;
using Brireria.UI.MonitorControl.Models;
using Base.MessageCenter;
using brireria.Core.Device.Model.Device;

namespace Brireria.UI.MonitorControl.ViewModel.Home.SettingItem;

public class PeripheralSettingItemViewModel : AbsSettingItemViewModel
{
    private const string TitleResourceName = "Control_Peripherals";



    /// <summary>
    /// Holds only models that passed the online, logged-in check in OnUpdateDeviceModel; stays null
    /// until one arrives.
    /// </summary>
    public DeviceModel? Device { get; set; }
    public PeripheralSettingItemViewModel()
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

    protected override MonitorHomeSettingDetailsViewType GetDetailsPageViewType()
    {
        return MonitorHomeSettingDetailsViewType.ExternalDevces;
    }

    /// <summary>
    /// 更新 DeviceModel
    /// </summary>
    /// <param name="deviceModel"></param>
    protected override  void OnUpdateDeviceModel(DeviceModel? deviceModel)
    {
        // A null or offline model leaves the previously stored Device in place.
        if (deviceModel != null && deviceModel.Status == DeviceStatus.OnlineLogged)
        {
            this.Device = deviceModel;
        }
    }
}
