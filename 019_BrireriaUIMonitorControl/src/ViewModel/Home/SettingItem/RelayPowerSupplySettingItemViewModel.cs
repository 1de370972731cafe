/*
 * Drives the relay power supply card, which reads power state through a private
 * PowerCommonViewModel and lets the user switch all supplies from the card. A device-model update
 * runs ReadBackAsync. It loads the power config, queries relay and function power as that config
 * enables them, and then sets _isStop and the status text. IsError reflects whether that read-back
 * succeeded. A card click shows a warning dialog whose confirm sends SetAllPowerStatus(!_isStop)
 * and flips _isStop only on success. The status resource key is stored next to the text so a
 * language change can look it up again.
 */
using Brireria.UI.MonitorControl.Helpers;
using Brireria.UI.MonitorControl.ViewModel.UserControlViewMode;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device.Control;
using Brireria.UI.Common.Component;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Config;
using brireria.Core.Device.Model.Device;
using System;
using System.Windows;
using System.Windows.Controls;
using Brireria.UI.Device.ViewModel;
using brireria.Core.Device.Model.Protocol;
using System.Windows.Threading;
using System.Threading.Tasks;

namespace Brireria.UI.MonitorControl.ViewModel.Home.SettingItem
{
    /// <summary>
    /// 继电器电源
    /// </summary>
    class RelayPowerSupplySettingItemViewModel : AbsSettingItemViewModel
    {
        /// <summary>
        /// One helper instance lives as long as the card: ReadBackAsync fills its PowerConfig and
        /// button list, and the confirm callback reuses that same state to switch the supplies.
        /// </summary>
        private readonly PowerCommonViewModel _powerCommonViewModel = new PowerCommonViewModel();

        public RelayPowerSupplySettingItemViewModel() : base()
        {
            CurrentStatusDesc = "--";
            currentStatusDescResourceStr = null;
            Title = ResourceDictionaryManager.GetResource(ResourceDefine.Control_RelayPowerSupply);
            CommonAppConfig.AppLanguageChanged += RefreshText;
        }

        protected override MonitorHomeSettingDetailsViewType GetDetailsPageViewType()
        {
            return MonitorHomeSettingDetailsViewType.RelayPowerSupplyContent;
        }

        protected override void OnCardClickAction(object obj)
        {
            DialogWindow dlg = new DialogWindow(true);
            if (dlg.DataContext is DialogBoxViewModel viewModel)
            {
                viewModel.SetDialogType(DialogType.Warning);
                // The warning text follows the state before the click: when _isStop is true the
                // confirm will stop the supplies, otherwise it will start them.
                viewModel.Content = ResourceDictionaryManager.GetResource(_isStop ? ResourceDefine.Control_RelayPowerSupplyStopWarning : ResourceDefine.Control_RelayPowerSupplyStatrWarning);
                viewModel.ContentTip = ResourceDictionaryManager.GetResource(_isStop ? ResourceDefine.Control_RelayPowerSupplyStopWarningTip : ResourceDefine.Control_RelayPowerSupplyStatrWarningTip);
                viewModel.TipsVisibility = Visibility.Visible;
                // Runs only after the user confirms; IsLoading stays true for the whole await and
                // is cleared on both outcomes, while a failed switch leaves _isStop and the status
                // text as they were and only shows an error.
                viewModel.ConfirmCallback = async () =>
                {
                    IsLoading = true;
                    var result = await _powerCommonViewModel.SetAllPowerStatus(!_isStop);
                    if (result)
                    {
                        _isStop = !_isStop;
                        CurrentStatusDesc = ResourceDictionaryManager.GetResource(_isStop ? ResourceDefine.Control_ClickStop : ResourceDefine.Control_ClickStart);
                        currentStatusDescResourceStr = _isStop ? ResourceDefine.Control_ClickStop : ResourceDefine.Control_ClickStart;
                    }
                    else
                    {
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource(ResourceDefine.Control_RelayPowerSupplySetFailed), ResultType.Error);
                    }
                    IsLoading = false;
                };
                dlg.ShowDialog();
            }
        }

        /// <summary>
        /// A null model only logs and returns, leaving IsLoading and IsError untouched; otherwise
        /// IsError is set from the read-back result, so any failed step below shows the card as
        /// errored.
        /// </summary>
        protected async override void OnUpdateDeviceModel(DeviceModel deviceModel)
        {
            if (deviceModel == null)
            {
                NLogHelper.LogInfo(LogModuleType.MonitorCollectionManager, $"deviceModel is null", nameof(OnUpdateDeviceModel));
                return;
            }
            IsLoading = true;
            var isSuc = await ReadBackAsync();
            IsError = !isSuc;
            IsLoading = false;
        }

        private async Task<bool> ReadBackAsync()
        {
            if (CurrnetDeviceModel == null)
            {
                NLogHelper.LogInfo(LogModuleType.MonitorCollectionManager, $"deviceModel is null", nameof(ReadBackAsync));
                return false;
            }
            // Config is fetched again on every read-back rather than cached, so a missing config
            // fails this read-back even if an earlier one succeeded.
            _powerCommonViewModel.PowerConfig = PowerService.Instance.GetPowerConfig();
            if (_powerCommonViewModel.PowerConfig == null)
            {
                NLogHelper.LogInfo(LogModuleType.MonitorCollectionManager, $"powerConfig is null", nameof(ReadBackAsync));
                return false;
            }
            // Emptied at the start of each read-back; the relay and function queries that follow
            // run against an empty list.
            _powerCommonViewModel.PowerButtonModels.Clear();
            //获取模组和继电器电源
            if (_powerCommonViewModel.PowerConfig.RelayPower == true && !await _powerCommonViewModel.GetRelayPowerInfo())
            {
                // Either query failing ends the read-back before _isStop and the status text are
                // changed, so the card keeps whatever it showed before.
                NLogHelper.LogError("LoadPowerData GetRelayPowerInfo Failed！");
                return false;
            }
            //获取功能电源
            if (_powerCommonViewModel.PowerConfig.FunctionPower == true && !await _powerCommonViewModel.GetFunPowerInfo())
            {
                NLogHelper.LogError("LoadPowerData GetFunPowerInfo Failed！");
                return false;
            }
            // The combined status is stored directly in _isStop, so a true result means the next
            // confirm sends SetAllPowerStatus(false) and shows the stop warning; true maps to the
            // Open text, false to Close.
            var status = _powerCommonViewModel.GetPowersStatus();
            _isStop = status;
            currentStatusDescResourceStr = status ? ResourceDefine.Control_MFN_Grid_Btn_Open : ResourceDefine.Control_MFN_Grid_Btn_Close;
            CurrentStatusDesc = ResourceDictionaryManager.GetResource(currentStatusDescResourceStr);
            // Only when custom video source mode switching is enabled is the video source mode
            // queried; the single-zone button shows only when that mode's Data equals 2, and in
            // every other case it is hidden.
            if (CurrnetDeviceModel.SFConfig?.ConfigInfo.Resolution.CustomVideoSourceModeSwitching != null && CurrnetDeviceModel.SFConfig.ConfigInfo.Resolution.CustomVideoSourceModeSwitching == true)
            {
                ResultData<int> screenMode = await VideoSourceService.Instance.GetVideoSouthModeAsync();
                IsSingleZoneButton = screenMode.Data == 2;
            }
            else
            {
                IsSingleZoneButton = false;
            }
            return true;
        }

        /// <summary>
        /// Resource key of the current status text, or null while the text is the placeholder "--",
        /// so RefreshText leaves the placeholder alone.
        /// </summary>
        private string currentStatusDescResourceStr;

        private void RefreshText(object sender, LanguageType e)
        {
            if (currentStatusDescResourceStr != null)
            {
                CurrentStatusDesc = ResourceDictionaryManager.GetResource(currentStatusDescResourceStr);
            }
            Title = ResourceDictionaryManager.GetResource(ResourceDefine.Control_RelayPowerSupply);
        }

        ~RelayPowerSupplySettingItemViewModel()
        {
            CommonAppConfig.AppLanguageChanged -= RefreshText;
        }

        /// <summary>
        /// Starts false, so a click before any successful read-back shows the start warning and
        /// sends SetAllPowerStatus(true).
        /// </summary>
        private bool _isStop = false;
    }
}
