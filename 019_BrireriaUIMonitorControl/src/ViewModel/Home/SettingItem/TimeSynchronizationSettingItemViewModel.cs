/*
 * Drives the home tile for time synchronization. On each device model update it requests the
 * device's correct-time configuration. The success callback picks a status text, error flag and
 * corner image from the manual, NTP, LoRa and GPS settings, then requests NTP service info, whose
 * callback can switch the image to NTP master. Resource keys are stored beside the localized texts
 * so LanguageChanged can translate them again.
 */
using Config;
using Brireria.Core.Device.Control.NetWork.model;
using Brireria.Core.Device.Control.TimeManager.Model;
using brireria.Core.Device.Model.Device;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device;
using Brireria.UI.Common.Component;
using Brireria.UI.Common.View;
using Brireria.UI.MonitorControl.View.UserControlView;
using System.Windows;
using System.Windows.Media;

namespace Brireria.UI.MonitorControl.ViewModel.Home.SettingItem;

public class TimeSynchronizationSettingItemViewModel : AbsSettingItemViewModel
{
    private const string TitleResourceName = "Control_TimeSynchronization";

    /// <summary>
    /// Resource keys rather than text, kept so a language change can look them up again; empty
    /// until a callback sets them.
    /// </summary>
    private string _currentStatusDescKey = string.Empty;
    private string _currentTimeSynchronizationModeToolTipTextKey = string.Empty;

    public TimeSynchronizationSettingItemViewModel()
    {
        IsSingleZoneButton = true;
        IsLoading = true;

        // Removing before adding keeps at most one subscription of this handler per instance.
        CommonAppConfig.AppLanguageChanged -= LanguageChanged;
        CommonAppConfig.AppLanguageChanged += LanguageChanged;
    }

    private void LanguageChanged(object? sender, LanguageType e)
    {
        Title = ResourceDictionaryManager.GetResource(TitleResourceName);
        CurrentStatusDesc = ResourceDictionaryManager.GetResource(_currentStatusDescKey);
        TimeSynchronizationModeToolTipText = ResourceDictionaryManager.GetResource(_currentTimeSynchronizationModeToolTipTextKey);
    }

    protected override void OnUpdateDeviceModel(brireria.Core.Device.Model.Device.DeviceModel deviceModel)
    {
        Title = ResourceDictionaryManager.GetResource(TitleResourceName);
        var service = new TimeManagerService(DeviceModel);
        // Results arrive only through callbacks, OnGetCorrectInfoSuccess or OnGetFailed.
        service.GetCorrectTimeInfo(OnGetCorrectInfoSuccess, OnGetFailed);
    }

    protected override MonitorHomeSettingDetailsViewType GetDetailsPageViewType()
    {
        return MonitorHomeSettingDetailsViewType.ScreenControlSettingPage;
    }

    private void OnGetNtpServiceInfoSuccess(NTPServiceInfo serviceInfo)
    {
        // Only the enabled case changes anything; a disabled NTP service leaves the image and
        // tooltip set by OnGetCorrectInfoSuccess.
        if(serviceInfo.Enable)
        {
            IsDisplayTimeSynchronizationModeImage = true;
            LeftUpImagePath = ResourceDictionaryManager.GetResourceObj<ImageSource>("Toolkit.SingleImageButtonNTPPDrawingImage");
            TimeSynchronizationModeToolTipText = ResourceDictionaryManager.GetResource("Monitor_NtpM");
            _currentTimeSynchronizationModeToolTipTextKey = "Monitor_NtpM";
        }
    }

    private void OnGetCorrectInfoSuccess(CorrectTimeConfig config)
    {
        // This chain picks one base state: disabled means manual, else NTP, else LoRa slave (only
        // when the device reports LoRa support), else manual again.
        if(false == config.Enabled)
        {
            _currentStatusDescKey = "Time_Hand";
            CurrentStatusDesc = ResourceDictionaryManager.GetResource(_currentStatusDescKey);
            IsError = false;
            LeftUpImagePath = null;
        }
        else if(config.Ntp.Enable)
        {
            // Status 1 selects Time_NTP with IsError false; any other value, e.g. 0, selects
            // Time_NTPError and sets IsError.
            _currentStatusDescKey = config.Ntp.SyncStatus.Status == 1 ? "Time_NTP" : "Time_NTPError";
            CurrentStatusDesc = ResourceDictionaryManager.GetResource(_currentStatusDescKey);
            IsError = config.Ntp.SyncStatus.Status == 1 ? false : true;
            LeftUpImagePath = null;
            // A non-empty NTP device serial number switches the image and tooltip to the NTP slave
            // variant.
            if (!string.IsNullOrEmpty(config.Ntp.NtpDeviceSN))
            {
                IsDisplayTimeSynchronizationModeImage = true;
                LeftUpImagePath = ResourceDictionaryManager.GetResourceObj<ImageSource>("Toolkit.SingleImageButtonNTPSDrawingImage");
                TimeSynchronizationModeToolTipText = ResourceDictionaryManager.GetResource("Monitor_NtpS");
                _currentTimeSynchronizationModeToolTipTextKey = "Monitor_NtpS";
            }                
        }
        else if(config.Lora is not null && config.Lora.Enable && config.Lora.Mode == ModeType.SLAVE && (DeviceModel?.SFConfig?.ConfigInfo?.RadioFrequencyManage?.IsSupportLoraInfo ?? false))
        {
            _currentStatusDescKey = config.Lora.SyncStatus.Status == 1 ? "Time_Lora" : "Time_LoraError";
            CurrentStatusDesc = ResourceDictionaryManager.GetResource(_currentStatusDescKey);
            IsError = config.Lora.SyncStatus.Status == 1 ? false : true;
            LeftUpImagePath = ResourceDictionaryManager.GetResourceObj<ImageSource>("Toolkit.SingleImageButtonLoraSDrawingImage");

            IsDisplayTimeSynchronizationModeImage = true;
            TimeSynchronizationModeToolTipText = ResourceDictionaryManager.GetResource("Monitor_LoraS");
            _currentTimeSynchronizationModeToolTipTextKey = "Monitor_LoraS";
        }
        else
        {
            _currentStatusDescKey = "Time_Hand";
            CurrentStatusDesc = ResourceDictionaryManager.GetResource(_currentStatusDescKey);
            IsError = false;
            LeftUpImagePath = null;
        }

        // Checked after the chain and overrides its text, error flag and image; e.g. NTP with
        // Status 1 plus GPS with Status 0 ends as Time_GPSError, IsError true, no image.
        if(config.Gps.Enable)
        {
            _currentStatusDescKey = config.Gps.SyncStatus.Status == 1 ? "Time_GPS" : "Time_GPSError";
            CurrentStatusDesc = ResourceDictionaryManager.GetResource(_currentStatusDescKey);
            IsError = config.Gps.SyncStatus.Status == 1 ? false : true;
            IsDisplayTimeSynchronizationModeImage = false;
            LeftUpImagePath = null;
        }

        var service = new TimeManagerService(DeviceModel);
        // Requested whichever mode won; its success callback can replace the image and tooltip
        // chosen here.
        service.GetNTPServiceInfo(OnGetNtpServiceInfoSuccess, OnGetNtpServiceFailed);

        // LoRa master is applied last and overrides only the image and tooltip, leaving the status
        // text and error flag as set above.
        if(config.Lora is not null && config.Lora.Enable && config.Lora.Mode == ModeType.MASTER && (DeviceModel?.SFConfig?.ConfigInfo?.RadioFrequencyManage?.IsSupportLoraInfo ?? false))
        {
            IsDisplayTimeSynchronizationModeImage = true;
            LeftUpImagePath = ResourceDictionaryManager.GetResourceObj<ImageSource>("Toolkit.SingleImageButtonLoraPDrawingImage");
            TimeSynchronizationModeToolTipText = ResourceDictionaryManager.GetResource("Monitor_LoraM");
            _currentTimeSynchronizationModeToolTipTextKey = "Monitor_LoraM";
        }
        
        // Reached only on success; both failure handlers just log, so IsLoading stays true after a
        // failed request.
        IsLoading = false;
    }

    private void OnGetFailed(int errorCode)
    {
        NLogHelper.LogInfo(LogModuleType.Communication, "GetCorrectTimeInfo 异步获取终端对时状态", nameof(OnGetFailed));
    }

    private void OnGetNtpServiceFailed(int errorCode)
    {
        NLogHelper.LogInfo(LogModuleType.Communication, "OnGetFailed 异步获取对时服务状态", nameof(OnGetNtpServiceFailed));
    }
}
