/*
 * Settings card showing whether the selected device is bound to a cloud server. When a device tree
 * item is selected, it shows "--" with a loading flag and reads the device's bind configuration
 * through CloudServerConfigService, then maps the result to a resource key. The key is kept so a
 * language change can re-resolve the text. The card's visibility follows the device's Calrano
 * config flag.
 */
using Brireria.Bll.Model.Device;
using Config;
using brireria.Core.Device.Model.Device;
using Brireria.Core.Device.Control.ServerConfig.Model;
using Brireria.UI.Common.Component;
using Brireria.Base.Utils.Helper;

namespace Brireria.UI.MonitorControl.ViewModel.Home.SettingItem;

/// <summary>
/// 配置页-->首页-->对应界面-->云服务器
/// </summary>
public class CloudServerSettingItemViewModel : AbsSettingItemViewModel
{
    private const string TitleResourceName = "Control_CloudServer";

    private string _bindStatus;

    public string BindStatus
    {
        get => _bindStatus;
        set => SetProperty(ref _bindStatus, value);
    }

    /// <summary>
    /// The field initializer has already set currentStatisNameKey, so the initial status text is
    /// the "CloudServer_BeBind" resource. Removing the handler before adding it keeps at most one
    /// subscription of it for this instance.
    /// </summary>
    public CloudServerSettingItemViewModel()
    {
        IsSingleZoneButton = true;
        CurrentStatusDesc = ResourceDictionaryManager.GetResource(currentStatisNameKey);
        Title = ResourceDictionaryManager.GetResource(TitleResourceName);
        CommonAppConfig.AppLanguageChanged -= LanguageChanged;
        CommonAppConfig.AppLanguageChanged += LanguageChanged;
    }

    /// <summary>
    /// Re-reads both texts from the stored keys, so the current bind status survives a language
    /// switch.
    /// </summary>
    private void LanguageChanged(object sender, LanguageType e)
    {
        Title = ResourceDictionaryManager.GetResource(TitleResourceName);
        CurrentStatusDesc = ResourceDictionaryManager.GetResource(currentStatisNameKey);
    }

    protected override MonitorHomeSettingDetailsViewType GetDetailsPageViewType()
    {
        return MonitorHomeSettingDetailsViewType.CloudServer;
    }

    /// <summary>
    /// Left empty; this card gets its device from OnTreeItemModelChanged instead.
    /// </summary>
    protected override void OnUpdateDeviceModel(DeviceModel deviceModel)
    {
    }

    public override void OnTreeItemModelChanged(TreeItemModel model)
    {
        base.OnTreeItemModelChanged(model);
        // Non-device tree items only reach the base handling.
        if (model is TreeDeviceItemModel deviceItemModel)
        {
            // A missing device model or SFConfig yields false, which hides the cloud server entry.
            IsDisplayCloudServer = deviceItemModel.DeviceModel?.SFConfig?.ConfigInfo.Calrano ?? false;
            device = deviceItemModel.DeviceModel;
            IsLoading = true;
            CurrentStatusDesc = "--";
            // GetBindInfo supplies the value, and the callback maps it to status text and clears
            // the loading flag.
            TaskAsyncHelper.Run(() => { return GetBindInfo(); }, info =>
            {
                SetBindStatus(info);
                IsLoading = false;
            }, false);
        }
    }

    /// <summary>
    /// With no device, null is returned, which GetBindStatusString maps to "CloudServer_NotBind".
    /// </summary>
    private CalranoConfigModel GetBindInfo()
    {
        if (device == null)
        {
            return null;
        }

        return new Brireria.Bll.Device.CloudServerConfigService(device).GetBindStatus();
    }

    private void SetBindStatus(CalranoConfigModel info)
    {
        currentStatisNameKey = GetBindStatusString(info);
        CurrentStatusDesc = ResourceDictionaryManager.GetResource(currentStatisNameKey);
    }

    /// <summary>
    /// IsBind true gives "CloudServer_BeBind". Otherwise, a null info or any empty URL, user name
    /// or password gives "CloudServer_NotBind". Only with all three present but unbound is
    /// "CloudServer_Bind_Saved" returned.
    /// </summary>
    private string GetBindStatusString(CalranoConfigModel info)
    {
        if (info?.IsBind ?? false)
        {
            return "CloudServer_BeBind";
        }

        if (string.IsNullOrEmpty(info?.BaseUrl) || string.IsNullOrEmpty(info?.UserName) ||
            string.IsNullOrEmpty(info?.Password))
        {
            return "CloudServer_NotBind";
        }

        return "CloudServer_Bind_Saved";
    }

    private DeviceModel device;

    private string currentStatisNameKey = "CloudServer_BeBind";

    private bool _isDisplayCloudServer = true;
    public bool IsDisplayCloudServer
    {
        get => _isDisplayCloudServer;
        set => SetProperty(ref _isDisplayCloudServer, value);
    }
}
