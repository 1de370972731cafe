/*
 * Holds the upgrade-guide text and the support flag for the device selected in the tree. Selecting
 * a device stores its system version and builds UpgradeTip from the localized "UpgradeTipText"
 * template, using the app version and "V" plus that version. The stored version lets the tip be
 * rebuilt with the same template whenever the language or theme changes. Group selections, and
 * devices without version data, leave both properties unchanged.
 */
using Config;
using brireria.Core.Device.Model.Device;
using Brireria.Base.Log;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Model.Device;

namespace Brireria.UI.Common.ViewModel
{
    /// <summary>
    /// 升级引导界面
    /// </summary>
    public class ScreenUpdateViewModel : UiDeviceSelectedViewModel
    {
        /// <summary>
        /// 用于存放防止使用过过程中切换语言后会出现资源状态消失，
        /// 需要手动设置资源Key
        /// </summary>
        private string versionName = string.Empty;

        /// <summary>
        /// The base runs with needLoad true, so it subscribes to tree selections. The -= before
        /// each += keeps this instance from registering twice on the static config events.
        /// </summary>
        public ScreenUpdateViewModel() : base()
        {
            CommonAppConfig.AppLanguageChanged -= LanguageChanged;
            CommonAppConfig.AppLanguageChanged += LanguageChanged;

            CommonAppConfig.AppThemeTypeChanged -= ThemeTypeChanged;
            CommonAppConfig.AppThemeTypeChanged += ThemeTypeChanged;
        }

        private void ThemeTypeChanged(object sender, AppThemeType e)
        {
            // Rebuilds the tip from the current resources. For example, with versionName "1.2" the
            // second format argument is "V1.2". Before any device is selected versionName is
            // empty, so that argument is just "V".
            UpgradeTip = string.Format(
                ResourceDictionaryManager.GetResource("UpgradeTipText"),
                CommonAppConfig.VersionName, "V" + versionName);
        }

        private void LanguageChanged(object sender, LanguageType e)
        {
            UpgradeTip = string.Format(
                               ResourceDictionaryManager.GetResource("UpgradeTipText"),
                               CommonAppConfig.VersionName, "V" + versionName);
        }

        protected override void OnTreeItemSelectChanged(TreeItemModel? model)
        {
            // The property pattern requires a non-group device whose DeviceModel has a non-null
            // Version. A group, null, or a device with no version falls to the else branch.
            if (model is TreeDeviceItemModel { IsGroup: false, DeviceModel.Version: not null } selectedDevice)
            {
                // Kept in a field so that the language and theme handlers can format the tip again
                // without the selected item.
                versionName = selectedDevice.DeviceModel.Version.SystemVersionName;
                UpgradeTip = string.Format(
                    ResourceDictionaryManager.GetResource("UpgradeTipText"),
                    CommonAppConfig.VersionName, "V" + versionName);
                IsSupport = selectedDevice.DeviceModel.IsSupportScreenConfigFromModelId();
            }
            else
            {
                NLogHelper.LogDebug("选中分组，升级引导界面，不处理:" + model?.Name);
            }
        }

        private bool _isSupport;

        /// <summary>
        /// 选中的设备是否是支持版本
        /// </summary>
        public bool IsSupport
        {
            get { return _isSupport; }
            set { SetProperty(ref _isSupport, value); }
        }

        private string _upgradeTip;

        /// <summary>
        /// 升级提示
        /// </summary>
        public string UpgradeTip
        {
            get { return _upgradeTip; }
            set { SetProperty(ref _upgradeTip, value); }
        }
    }
}
