/*
 * A home-page card that shows a device's input source and whether a chosen external source has
 * lost its signal. When the selected tree item is an online, logged-in device, it picks the
 * single-zone button mode and builds a fresh InputSourceBase whose SourceChanged callback ends
 * loading. It then requests data through a three-second debouncer. Each load puts the error view
 * into working state and asks for the input-source mode. When that view completes, two websocket
 * topics are subscribed for this device's serial; both update IsOuterDisconnecte, and source
 * changes also trigger another debounced load.
 */
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device.Monitor;
using Brireria.Bll.Model.Device;
using Brireria.UI.Common.Component;
using Brireria.UI.MonitorControl.Models;
using brireria.Core.Device.Model.Device;
using System;
using System.Linq;
using System.Text;
using System.Timers;

namespace Brireria.UI.MonitorControl.ViewModel.Home.SettingItem;

public class InputSourceSettingItemViewModel : AbsSettingItemViewModel
{
    private InputSourceBase _inputSourceInfo = new InputSourceBase();

    public InputSourceBase InputSourceInfo
    {
        get => _inputSourceInfo;
        set => SetProperty(ref _inputSourceInfo, value);
    }
    private const string TitleResourceName = "Control_InputSourceCurrent";
    private bool _isOuterDisconnecte;


    #region debouncer for data service
    /// <summary>
    /// GetDatas is the only user of this debouncer, so every load started by tree selection or by a
    /// websocket message goes through the three-second window.
    /// </summary>
    private readonly DispatcherDebouncer _debouncer = new DispatcherDebouncer(TimeSpan.FromSeconds(3));

    public InputSourceSettingItemViewModel()
    {
        // Only a starting value; OnTreeItemModelChanged sets it again for each online, logged-in
        // device.
        IsSingleZoneButton = false;
    }

    public bool IsOuterDisconnecte
    {
        get => _isOuterDisconnecte;
        set
        {
            _isOuterDisconnecte = value;
            RaisePropertyChanged(nameof(IsOuterDisconnecte));
        }
    }

    protected override void OnUpdateDeviceModel(DeviceModel? deviceModel)
    {
        

    }

    public override void OnTreeItemModelChanged(TreeItemModel model)
    {
        base.OnTreeItemModelChanged(model);

        // Items that are not online, logged-in devices leave the previous InputSourceInfo and
        // flags untouched.
        if (model is TreeDeviceItemModel deviceItem && deviceItem.Status == DeviceStatus.OnlineLogged)
        {
            //主页面card--单区单屏
            if (deviceItem.DeviceModel.IsJtDevice() || deviceItem.DeviceModel.SFConfig?.ConfigInfo.VideoSource.InputSource.IsSupport != true || deviceItem.DeviceModel.SFConfig?.ConfigInfo.VideoSource.IsSupport != true)
            {
                // A null SFConfig makes the `?.IsSupport != true` tests true, so a device without
                // config counts as unsupported and gets the single-zone button, the same as a Jt
                // device.
                IsSingleZoneButton = true;
            }
            else
            {
                IsSingleZoneButton = false;
            }

            // A new InputSourceBase per selected device keeps the previous device's source list
            // out. The callback is attached before the device is set and before loading starts, so
            // the first result reaches it.
            InputSourceInfo = new InputSourceBase();
            InputSourceInfo.SourceChanged = () =>
            {
                IsLoading = false;
                // True only when a source is selected and it is external (not IsInside) and not
                // linked; with no selection the flag is false.
                IsOuterDisconnecte = InputSourceInfo.SelectSourceModel != null && !InputSourceInfo.SelectSourceModel.IsInside && !InputSourceInfo.SelectSourceModel.IsLinked;
            };
            InputSourceInfo.TreeDeviceModel = deviceItem;

            GetDatas();


        }
    }
    #endregion

    #region 私有
    /// <summary>
    /// IsLoading is cleared later by the SourceChanged callback, not here. OnCompleteAction is
    /// replaced on every load, so SubScribe runs after each completed load.
    /// </summary>
    private void GetInputSourceInfo()
    {
        IsLoading = true;
        InputSourceInfo.HaveSourceConfig = true;
        InputSourceInfo.ControlEnable = false;
        InputSourceInfo.ErrorUCViewMode.OnCompleteAction = (result) =>
        {
            SubScribe();
        };
        InputSourceInfo.ErrorUCViewMode.SetWorking();
        InputSourceInfo.GetInputSourceMode(true);
    }
    #endregion

    protected override void OnCardClickAction(object obj)
    {
        this.MoreClickCommand.Execute(null);
    }

    protected override MonitorHomeSettingDetailsViewType GetDetailsPageViewType()
    {
        return MonitorHomeSettingDetailsViewType.InputSource;
    }

    private void SubScribe()
    {
        // A message counts only if both its topic and its serial match this card's DeviceModel.Sn.
        // An external source with SourceStatus 0 marks the card as disconnected.
        DeviceWebSocketService.Instance.Subscribe(Core.Device.WebSocketChannel.Model.MessageTopic.screen_source_change, false, (topic, sn, data) =>
        {
            if (topic == Core.Device.WebSocketChannel.Model.MessageTopic.screen_source_change.ToString() && sn.Equals(this.DeviceModel.Sn))
            {
                var messageModel = Encoding.UTF8.GetString(data.Span).DeserializeObject<Base.Network.WebSocket.WSMessage<Core.Device.WebSocketChannel.Model.ScreenSource.WSScreenSourceStateChange>>();
                NLogHelper.LogInfo($"InputSourceCard收到消息:{messageModel}");
                var messageData = messageModel?.data;
                if (messageData != null)
                {
                    NLogHelper.LogInfo("InputSourceCard收到消息screen_source_change:" + iJsonConvert.SerializeObject(messageData, Newtonsoft.Json.Formatting.Indented));
                    IsOuterDisconnecte = !messageData.IsInternalSource && messageData.SourceStatus == 0;
                }
            }

            // This sits outside the serial check, so every message delivered on this subscription
            // schedules a debounced reload.
            GetDatas();

        }, "InputSourceCard");
        // The flag is reset to false first. It becomes true only if a listed source has the
        // message's Name, is external, is checked and has SourceStatus 0. For example, a matching
        // external source that is not checked leaves it false.
        DeviceWebSocketService.Instance.Subscribe(Core.Device.WebSocketChannel.Model.MessageTopic.screen_source_state_change, false, (topic, sn, data) =>
        {
            if (topic == Core.Device.WebSocketChannel.Model.MessageTopic.screen_source_state_change.ToString() && sn.Equals(this.DeviceModel.Sn))
            {
                var messageModel = Encoding.UTF8.GetString(data.Span).DeserializeObject<Base.Network.WebSocket.WSMessage<Core.Device.WebSocketChannel.Model.ScreenSource.WSScreenSourceStateChange>>();
                NLogHelper.LogInfo($"InputSourceCard收到消息:{messageModel}");
                var tData = messageModel?.data;

                if (tData != null)
                {
                    NLogHelper.LogInfo("InputSourceCard收到消息screen_source_state_change:" + iJsonConvert.SerializeObject(tData, Newtonsoft.Json.Formatting.Indented));
                    IsOuterDisconnecte = false;
                    if (InputSourceInfo.InputSourceModels.Count > 0)
                    {
                        var cobj = InputSourceInfo.InputSourceModels.FirstOrDefault(r => r.SourceName.Equals(tData.Name));
                        if (cobj != null)
                        {
                            IsOuterDisconnecte = !cobj.IsInside && cobj.IsChecked && tData.SourceStatus == 0;
                        }
                    }

                }
            }

        }, "InputSourceCard");

    }

    /// <summary>
    /// Public entry for reloading; the actual load runs through _debouncer rather than being called
    /// directly.
    /// </summary>
    public void GetDatas()
    {
        _debouncer.Debounce(() =>
        {
            GetInputSourceInfo();
        });
    }


}
