/*
 * Settings card for firmware update. Its title comes from a resource and is re-read on each
 * language change. A click skips the settings details page and instead navigates the main window
 * router to the third-party controller, passing the STM32 upgrade method as the upgrade type. The
 * finalizer detaches the language handler.
 */
using Config;
using brireria.Core.Device.Model.Device;
using Brireria.UI.Device.Models.Upgrade;
using Brireria.UI.Common.Component;
using System.Collections.Generic;
using Brireria.Base.Utils.Helper;

namespace Brireria.UI.MonitorControl.ViewModel.Home.SettingItem;

/// <summary>
/// 配置页-->首页-->对应界面-->设备降级
/// </summary>
public class DeviceDegradationSettingItemViewModel : AbsSettingItemViewModel
{
    public DeviceDegradationSettingItemViewModel()
    {
        IsSingleZoneButton = true;
        Title = ResourceDictionaryManager.GetResource(TitleResourceName);
        CommonAppConfig.AppLanguageChanged += RefreshText;
    }

    private void RefreshText(object sender, LanguageType e)
    {
        Title = ResourceDictionaryManager.GetResource(TitleResourceName);
    }

    private const string TitleResourceName = "Text_FirmwareUpdate";

    /// <summary>
    /// Replaces the base navigation, so card clicks, which reach here through OnCardClickAction,
    /// also open this page. The returned view type is then never used for navigation.
    /// </summary>
    protected override void OnMoreClickAction(object obj)
    {
        var keyValues = new Dictionary<string, object>()
        {
            { nameof(UpgradeMethodType), UpgradeMethodType.Stm32UpgradeMethod },
        };
        RouterManager.Instance.MainWindowRouter?.NavigateTo(MainRouterName.ThirdPartyController,keyValues);
    }

    protected override MonitorHomeSettingDetailsViewType GetDetailsPageViewType()
    {
        return MonitorHomeSettingDetailsViewType.AboutScreen;
    }
    
    ~DeviceDegradationSettingItemViewModel()
    {
        CommonAppConfig.AppLanguageChanged -= RefreshText;
    }
}
