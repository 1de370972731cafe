/*
 * Drives the screen state card, which shows whether the screen is in normal display or black
 * screen and toggles that state on click. A device-model update subscribes to the device's
 * source_switch_step WebSocket topic and reads the current state through ScreenStatusService,
 * whose callback is turned into an awaitable task with a 30-second limit. The last known state is
 * cached in _screenStatusData; reads, successful sets and source-switch events all update it, and
 * the next toggle is chosen from it. The shown text's resource key is stored beside it for
 * language refresh.
 */
using Brireria.UI.MonitorControl.Helpers;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device.Control;
using Brireria.UI.Common.Component;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Config;
using static brireria.Core.Device.Control.CommonModel.CommonEnum;
using brireria.Core.Device.Control.ScreenStatus.Model;
using brireria.Core.Device.Model.Device;
using System;
using System.Text;
using System.Threading.Tasks;
using brireria.Core.Device.Model.Protocol;
using Brireria.Base.Network.WebSocket;
using Brireria.Core.Device.WebSocketChannel.Model.ScreenSource;
using Brireria.Core.Device.WebSocketChannel.Model;
using static Brireria.Core.Device.WebSocketChannel.WebSocketMessageRouter;
using Brireria.Bll.Device.Monitor;

namespace Brireria.UI.MonitorControl.ViewModel.Home.SettingItem
{
    public class ScreenStateSettingItemViewModel : AbsSettingItemViewModel
    {
        private string currentStatusDescResourceStr;
        private ScreenStatusData _screenStatusData;
        /// <summary>
        /// Fixed per instance and passed to both subscribe and unsubscribe, so removing the
        /// subscription targets only this card's handler for the topic.
        /// </summary>
        private readonly string _currentGuid = Guid.NewGuid().ToString();

        public ScreenStateSettingItemViewModel() : base()
        {
            IsSingleZoneButton = false;
            CurrentStatusDesc = "--";
            currentStatusDescResourceStr = null;
            Title = ResourceDictionaryManager.GetResource(ResourceDefine.Control_ScreenState);
            CommonAppConfig.AppLanguageChanged += RefreshText;
        }

        protected override MonitorHomeSettingDetailsViewType GetDetailsPageViewType()
        {
            return MonitorHomeSettingDetailsViewType.ScreenStateContent;
        }

        protected async override void OnUpdateDeviceModel(DeviceModel deviceModel)
        {
            if (deviceModel == null)
            {
                NLogHelper.LogInfo(LogModuleType.MonitorCollectionManager, $"GetBlackScreenValue deviceModel is null", nameof(OnUpdateDeviceModel));
                return;
            }
            IsLoading = true;
            // Unsubscribing before subscribing keeps repeated updates for the same serial number
            // from stacking handlers on the topic.
            UnSubscribeSourceSwitch(deviceModel.Sn);
            SubscribeSourceSwitch(deviceModel.Sn);
            NLogHelper.LogInfo(LogModuleType.MonitorCollectionManager, $"GetBlackScreenValue {deviceModel.Sn}", nameof(OnUpdateDeviceModel));
            var isSuc = await GetBlackScreenValue();
            IsError = !isSuc;
            IsLoading = false;
        }

        private async Task<bool> GetBlackScreenValue()
        {
            // Bridges the callback-based service into a task; TrySet calls are used so a callback
            // that arrives after the timeout, or twice, cannot throw.
            var tcs = new TaskCompletionSource<bool>();
            ScreenStatusService.Instance.GetScreenState((ResultData<ScreenStatusData> result) =>
            {
                try
                {
                    if (result != null && result.IsSuccess)
                    {
                        var data = result.Data;
                        if (data != null)
                        {
                            _screenStatusData = data;
                            // Only the exact string "OPEN" maps to normal display; any other
                            // value, for example "CLOSE", is shown as black screen.
                            CurrentStatusDesc = ResourceDictionaryManager.GetResource(data.Status == "OPEN" ? ResourceDefine.Control_NormalDisplay : ResourceDictionaryManager.BlackScreen);
                            currentStatusDescResourceStr = data.Status == "OPEN" ? ResourceDefine.Control_NormalDisplay : ResourceDictionaryManager.BlackScreen;
                            tcs.TrySetResult(true);
                            return;
                        }
                    }
                    // Reached on a failed result or missing data: the text goes back to "--" and
                    // the key to null so a language change does not restore stale text.
                    CurrentStatusDesc = "--";
                    currentStatusDescResourceStr = null;
                    tcs.TrySetResult(false);
                }
                catch (Exception ex)
                {
                    tcs.TrySetException(ex);
                }
            });
            // After 30 seconds the read counts as failed, but a late callback can still update the
            // status text and cached state afterwards.
            var timeoutTask = Task.Delay(TimeSpan.FromSeconds(30));
            var completedTask = await Task.WhenAny(tcs.Task, timeoutTask);
            if (completedTask == timeoutTask)
            {
                return false;
            }
            return await tcs.Task;
        }

        protected override void OnCardClickAction(object obj)
        {
            IsLoading = true;
            SetBlackScreenValue();
        }

        private void SetBlackScreenValue()
        {
            // Toggles from the cached state: OPEN becomes CLOSE, and any other value, or no cached
            // state at all, requests OPEN.
            ScreenStatusData setValue = new ScreenStatusData();
            if (_screenStatusData != null)
            {
                if (_screenStatusData.Status == StatusModel.OPEN.ToString().ToUpper())
                {
                    setValue.Status = StatusModel.CLOSE.ToString().ToUpper();
                }
                else
                {
                    setValue.Status = StatusModel.OPEN.ToString().ToUpper();
                }
            }
            else
            {
                setValue.Status = StatusModel.OPEN.ToString().ToUpper();
            }
            // IsLoading, set by OnCardClickAction, is cleared in this callback whether or not the
            // set succeeded.
            ScreenStatusService.Instance.SetScreenState(setValue, (ResultData<ScreenStatusData> result) =>
            {
                if (result == null || !result.IsSuccess)
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource(ResourceDefine.Control_ScreenStateSetFailed), ResultType.Error);
                }
                else
                {
                    // The cache takes the requested value only once the device confirms it, so a
                    // failed set leaves the next toggle direction unchanged.
                    _screenStatusData = setValue;
                    CurrentStatusDesc = ResourceDictionaryManager.GetResource(setValue.Status == "OPEN" ? ResourceDefine.Control_NormalDisplay : ResourceDictionaryManager.BlackScreen);
                    currentStatusDescResourceStr = setValue.Status == "OPEN" ? ResourceDefine.Control_NormalDisplay : ResourceDictionaryManager.BlackScreen;
                }
                IsLoading = false;
            });
        }

        private void RefreshText(object sender, LanguageType e)
        {
            if (currentStatusDescResourceStr != null)
            {
                CurrentStatusDesc = ResourceDictionaryManager.GetResource(currentStatusDescResourceStr);
            }
            Title = ResourceDictionaryManager.GetResource(ResourceDefine.Control_ScreenState);
        }

        public override void OnUnLoad()
        {
            base.OnUnLoad();
            // Without a current device there is no serial number to unsubscribe, so the handler
            // stays registered.
            if (CurrnetDeviceModel != null)
            {
                UnSubscribeSourceSwitch(CurrnetDeviceModel.Sn);
            }
        }

        void UnSubscribeSourceSwitch(string sn)
        {
            BatchDeviceWebSocketService.Instance.UnSubscribeForDevice(sn, MessageTopic.source_switch_step, _currentGuid);
        }

        void SubscribeSourceSwitch(string sn)
        {
            // The handler checks topic and serial number again, so messages for another topic or
            // device are ignored.
            BatchDeviceWebSocketService.Instance.SubscribeForDevice(sn, MessageTopic.source_switch_step, isSticky: false, (MessageHandler)((topic, resultSn, result) =>
            {
                if (topic == MessageTopic.source_switch_step.ToString() && resultSn.Equals(sn))
                {
                    // The payload is decoded as UTF-8 JSON; a null envelope or null data ends
                    // handling quietly.
                    var data = iJsonConvert.DeserializeObject<WSMessage<WSSourceSwitchStep>>(Encoding.UTF8.GetString(result.Span))?.data;
                    if (data != null && data.Step == SourceSwitchStep.AfterSwitch)
                    {
                        // Only a completed switch to an internal source changes the card; the
                        // cached status becomes OPEN so the next click requests CLOSE.
                        if (data.Data != null && data.Data.IsInternalSource)
                        {
                            CurrentStatusDesc = ResourceDictionaryManager.GetResource(ResourceDefine.Control_NormalDisplay);
                            if (_screenStatusData != null)
                            {
                                _screenStatusData.Status = "OPEN";
                            }
                        }
                    }
                }
            }), _currentGuid);
        }

        ~ScreenStateSettingItemViewModel()
        {
            CommonAppConfig.AppLanguageChanged -= RefreshText;
        }
    }
}
