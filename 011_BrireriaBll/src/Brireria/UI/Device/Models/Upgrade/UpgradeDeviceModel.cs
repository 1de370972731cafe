/*
 * View-model row that pairs one device with the upgrade package chosen for it. The constructor
 * copies status, alias, product name, IP and versions from the DeviceModel straight into the
 * backing fields. Assigning DeviceModel later copies them again through the property setters, so
 * SetProperty runs for each one. Upgrade state, progress, the transitional-version flag, the
 * can-upgrade check result, the failure text and visibility do not come from the device; outside
 * code sets them as an upgrade proceeds.
 */
using Brireria.Core.Device.Control.Upgrade.Online;
using brireria.Core.Device.Model.Device;
using Brireria.Base.Uitls.Models;
using Brireria.Bll.Model.Upgrade;
using System;

namespace Brireria.UI.Device.Models.Upgrade
{
    public class UpgradeDeviceModel: ViewModelBase
    {

        private DeviceModel _deviceModel;
        private string _upgradeFailedText = string.Empty;
        /// <summary>
        /// Starts as true, so a new row is visible until some code clears it.
        /// </summary>
        private bool _isVisibility = true;

        /// <summary>
        /// Both arguments are stored as given, and deviceModel is read at once, so it must not be
        /// null.
        /// </summary>
        public UpgradeDeviceModel(DeviceModel deviceModel, UpgradePackageInfo upgradePackageInfo)
        {
            _deviceModel = deviceModel;
            _upgradePackageInfo = upgradePackageInfo;
            _status = deviceModel.Status;
            _aliasName = deviceModel.AliasName;
            _productName = deviceModel.ProductName;
            _ipAddress = deviceModel.IpAddress;
            // Version is optional: when it is null, the two version fields stay null instead of
            // causing a failure.
            if (deviceModel.Version != null)
            {
                _terminalMainVersion = deviceModel.Version.TerminalMainVersion;
                _systemVersion = deviceModel.Version.SystemVersion;
            }
        }

        public DeviceModel DeviceModel
        {
            get => _deviceModel;
            set
            {
                // The field is set first so that UpdateDeviceInfo reads the new device; a null
                // value throws there when its Status is read.
                SetProperty(ref _deviceModel, value);
                UpdateDeviceInfo(_deviceModel);
            }
        }
        
        /// <summary>
        /// 更新设备信息
        /// </summary>
        /// <param name="deviceModel"></param>
        private void UpdateDeviceInfo(DeviceModel deviceModel)
        {
            Status = deviceModel.Status;
            AliasName = deviceModel.AliasName;
            ProductName = deviceModel.ProductName;
            IpAddress = deviceModel.IpAddress;
            // When the new device has no Version, the old version strings are kept, not cleared,
            // so a row can still show versions from an earlier device object.
            if (deviceModel.Version != null)
            {
                TerminalMainVersion = deviceModel.Version.TerminalMainVersion;
                SystemVersion = deviceModel.Version.SystemVersion;
            }
        }
        private DeviceStatus _status;
        public DeviceStatus Status
        {
            get => _status;
            set => SetProperty(ref _status, value);
        }

        private string _aliasName;
        public string AliasName
        {
            get => _aliasName;
            set => SetProperty(ref _aliasName, value);
        }

        private string _productName;
        public string ProductName
        {
            get => _productName;
            set => SetProperty(ref _productName, value);
        }

        private string _ipAddress;
        public string IpAddress
        {
            get => _ipAddress;
            set => SetProperty(ref _ipAddress, value);
        }

        private string _terminalMainVersion;
        public string TerminalMainVersion
        {
            get => _terminalMainVersion;
            set => SetProperty(ref _terminalMainVersion, value);
        }

        private string _systemVersion;
        public string SystemVersion
        {
            get => _systemVersion;
            set => SetProperty(ref _systemVersion, value);
        }
        private UpgradeState _upgradeState;
        /// <summary>
        /// 升级状态信息
        /// </summary>
        public UpgradeState UpgradeState
        {
            get => _upgradeState;
            set => SetProperty(ref _upgradeState, value);
        }

        /// <summary>
        /// Stored as a long with no range enforced here, so callers decide its scale.
        /// </summary>
        private long _progress;
        /// <summary>
        /// 升级进度
        /// </summary>
        public  long Progress
        {
            get => _progress;
            set => SetProperty(ref _progress, value);
        }

        private UpgradePackageInfo _upgradePackageInfo;
        /// <summary>
        /// 升级对应的升级包信息
        /// </summary>
        public UpgradePackageInfo UpgradePackageInfo
        {
            get => _upgradePackageInfo;
            set => SetProperty(ref _upgradePackageInfo, value);
        }

        private bool _isNeedUpgradeTransitionalVersion;
        /// <summary>
        /// 是否需要先升级过渡版本
        /// </summary>
        public bool IsNeedUpgradeTransitionalVersion
        {
            get => _isNeedUpgradeTransitionalVersion;
            set => SetProperty(ref _isNeedUpgradeTransitionalVersion, value);
        }

        private CheckIsCanUpgradeResult _checkIsCanUpgradeResult;
        /// <summary>
        /// 是否可以升级的检查结果
        /// </summary>
        public CheckIsCanUpgradeResult CheckIsCanUpgradeResult
        {
            get => _checkIsCanUpgradeResult;
            set => SetProperty(ref _checkIsCanUpgradeResult, value);
        }

        public string UpgradeFailedText
        {
            get => _upgradeFailedText;
            set => SetProperty(ref _upgradeFailedText, value);
        }

        public bool IsVisibility
        {
            get => _isVisibility;
            set => SetProperty(ref _isVisibility, value);
        }
    }
}
