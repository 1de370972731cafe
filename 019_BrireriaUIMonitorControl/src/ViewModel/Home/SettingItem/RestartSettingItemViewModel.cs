/*
 * Drives the restart card. Clicking it opens a warning dialog whose confirm asks RebootService to
 * reboot the current device. When the reply is successful, devices other than large-size monitors
 * are marked offline after a 3-second wait, and a "Restarting" message carrying the serial number
 * is published. A failed or null reply shows an error. The card shows no status text, and on
 * device-model updates it does nothing except log a null model.
 */
using Brireria.UI.MonitorControl.Helpers;
using Brireria.Base.Log;
using Base.MessageCenter;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device.Control;
using Brireria.UI.Common.Component;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Config;
using brireria.Core.Device;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using System.Windows.Controls;
using System.Windows;
using Brireria.UI.Device.ViewModel;
using System.Threading.Tasks;

namespace Brireria.UI.MonitorControl.ViewModel.Home.SettingItem
{
    public class RestartSettingItemViewModel : AbsSettingItemViewModel
    {
        public RestartSettingItemViewModel():base()
        {
            // This card never shows the single-zone button and starts with an empty status line.
            IsSingleZoneButton = false;
            CurrentStatusDesc = string.Empty;
            Title = ResourceDictionaryManager.GetResource(ResourceDictionaryManager.PowerControlText);
            CommonAppConfig.AppLanguageChanged += RefreshText;
        }

        protected override MonitorHomeSettingDetailsViewType GetDetailsPageViewType()
        {
            return MonitorHomeSettingDetailsViewType.RestartContent;
        }

        protected override void OnUpdateDeviceModel(DeviceModel deviceModel)
        {
            if (deviceModel == null)
            {
                NLogHelper.LogInfo(LogModuleType.MonitorCollectionManager, $"deviceModel is null", nameof(OnUpdateDeviceModel));
                return;
            }
        }

        protected override void OnCardClickAction(object obj)
        {
            DialogWindow dlg = new DialogWindow(true);
            if (dlg.DataContext is DialogBoxViewModel viewModel)
            {
                viewModel.SetDialogType(DialogType.Warning);
                viewModel.Content = ResourceDictionaryManager.GetResource(ResourceDefine.Control_ReStatrWarning);
                viewModel.ContentTip = ResourceDictionaryManager.GetResource(ResourceDefine.Control_ReStatrWarningTip);
                viewModel.TipsVisibility = Visibility.Visible;
                // DeveiceRestart runs only through this callback, so no reboot request is sent
                // before the user confirms.
                viewModel.ConfirmCallback = DeveiceRestart;
                dlg.ShowDialog();
            }
        }

        private void DeveiceRestart()
        {
            if (CurrnetDeviceModel == null)
            {
                NLogHelper.LogInfo(LogModuleType.MonitorCollectionManager, $"deviceModel is null", nameof(DeveiceRestart));
                return;
            }
            // Serial number and type are copied before the request so the reply callback acts on
            // the device that was current at confirm time, even if CurrnetDeviceModel changes
            // while waiting.
            var snTemp = CurrnetDeviceModel.Sn;
            var deviceType = CurrnetDeviceModel.DeviceType;
            // 发送重启命令
            RebootService.Instance.Reboot(async (ResultData<object> result) =>
            {
                if (result != null && result != null && result.IsSuccess)
                {
                    // Large-size monitors are neither marked offline nor announced as restarting
                    // from here.
                    if (deviceType != DeviceType.Large_Size_Monitor)
                    {
                        //发送成功后设备等待3秒重启
                        await Task.Delay(3000);
                        // The offline status is set for the captured serial number first, and then
                        // the Restarting message is published with that same serial number as its
                        // payload.
                        DeviceManager.Instance.UpdateDeviceStatusInfo(snTemp, new DeviceUpdateModel(DeviceStatus.Offline));
                        MessageCenter.Instance.Publish(this, new MessageEventArgs("Restarting", snTemp));
                    }
                }
                else
                {
                    // A null result and an unsuccessful result both end up here with the same
                    // error message.
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource(ResourceDictionaryManager.RestartFailed), ResultType.Error);
                }
            });
        }

        private void RefreshText(object sender, LanguageType e)
        {
            // Only the title depends on language here, because the status text is always empty.
            Title = ResourceDictionaryManager.GetResource(ResourceDictionaryManager.PowerControlText);
        }

        ~RestartSettingItemViewModel()
        {
            CommonAppConfig.AppLanguageChanged -= RefreshText;
        }
    }
}
