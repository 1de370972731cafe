/*
 * A home-page card that shows how a device is connected to the network, as an icon and localized
 * text, and shows the 4G signal level. On each tree selection it resets to "--" with the Wi-Fi
 * icon. For an online, logged-in device it hands the device to NetWorkService and
 * DeviceWebSocketService, then subscribes to device_net and device_net_mobile_level. The handlers
 * store the resource keys they apply in stateKey and netImageKey, so the language and theme
 * handlers can look the same keys up again. Signal-level messages are ignored unless the last
 * network message reported type 5.
 */
using System.Text;
using System.Windows.Media;
using Brireria.Base.Network.WebSocket;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device.Monitor;
using Brireria.Bll.Device;
using Brireria.Bll.Model.Device;
using Brireria.Core.Device.WebSocketChannel.Model;
using Brireria.Core.Device.WebSocketChannel.Model.Network;
using Brireria.UI.Common.Component;
using Brireria.Base.Log;
using brireria.Core.Device.Model.Device;

namespace Brireria.UI.MonitorControl.ViewModel.Home.SettingItem;

public class NetworkSettingItemViewModel : AbsSettingItemViewModel
{
    /// <summary>
    /// Shown as State before any network message arrives and used as the starting stateKey;
    /// LanguageChanged also passes it as the second argument to GetResource.
    /// </summary>
    private const string DefaultState = "--";
    private const string DefaultNetImageKey = "Control_NetWifi_DrawingImage";
    private string _state;
    private bool _is4GConnected;
    private DrawingImage _netImage;
    private bool _isLoading;

    public string State
    {
        get => _state;
        set
        {
            _state = value;
            RaisePropertyChanged(nameof(State));
        }
    }

    public bool Is4GConnected
    {
        get => _is4GConnected;
        set
        {
            _is4GConnected = value;
            RaisePropertyChanged(nameof(Is4GConnected));
        }
    }

    public DrawingImage NetImage
    {
        get => _netImage;
        set
        {
            _netImage = value;
            RaisePropertyChanged(nameof(NetImage));
        }
    }

    public bool IsLoading
    {
        get => _isLoading;
        set
        {
            _isLoading = value;
            RaisePropertyChanged(nameof(IsLoading));
        }
    }
    /// <summary>
    /// The last applied keys; UpdateNetImage and LanguageChanged resolve these again, so a theme or
    /// language switch refreshes the card without a new device message.
    /// </summary>
    private string netImageKey = DefaultNetImageKey;
    private string stateKey = DefaultState;
    public NetworkSettingItemViewModel()
    {
        NetImage = ResourceDictionaryManager.GetResourceObj<DrawingImage>(DefaultNetImageKey)!;
        State = DefaultState;
        // 语言
        Config.CommonAppConfig.AppLanguageChanged -= LanguageChanged;
        Config.CommonAppConfig.AppLanguageChanged += LanguageChanged;
        // 主题
        Config.CommonAppConfig.AppThemeTypeChanged -= UpdateNetImage;
        Config.CommonAppConfig.AppThemeTypeChanged += UpdateNetImage;
    }

    private void UpdateNetImage(object? sender, Config.AppThemeType e)
    {
        // The icon is reloaded from the stored key rather than kept, so the resource for that key
        // under the new theme is used.
        NetImage = ResourceDictionaryManager.GetResourceObj<DrawingImage>(netImageKey)!;
    }

    private void LanguageChanged(object? sender, Config.LanguageType e)
    {
        // Looks up the current stateKey again, so the text follows the new language.
        State = ResourceDictionaryManager.GetResource(stateKey, DefaultState);
    }

    protected override MonitorHomeSettingDetailsViewType GetDetailsPageViewType()
    {
        return MonitorHomeSettingDetailsViewType.NetworkMode;
    }

    /// <summary>
    /// 更新 DeviceModel
    /// </summary>
    /// <param name="deviceModel"></param>
    protected override void OnUpdateDeviceModel(DeviceModel? deviceModel)
    {
        
    }

    public override void OnTreeItemModelChanged(TreeItemModel model)
    {
        base.OnTreeItemModelChanged(model);
        // The chained assignment resets both the key and the displayed text, so a later language
        // change keeps showing the placeholder. This reset runs for every model, including offline
        // devices.
        stateKey = State = DefaultState;
        NetImage = ResourceDictionaryManager.GetResourceObj<DrawingImage>(DefaultNetImageKey)!;
        if (model is TreeDeviceItemModel deviceItem && deviceItem.Status == DeviceStatus.OnlineLogged)
        {
            // Both services get the device before Subcribe, so the subscriptions apply to the
            // newly selected device.
            NetWorkService.Instance.SetDeviceModel(deviceItem.DeviceModel);
            DeviceWebSocketService.Instance.SetDeviceModel(deviceItem);
            Subcribe();
        }
    }

    public void Subcribe()
    {
        // Neither handler checks the serial; every message delivered on these topics updates this
        // card.
        DeviceWebSocketService.Instance.Subscribe(MessageTopic.device_net, true, (topic, sn, data) =>
        {
            if (topic == MessageTopic.device_net.ToString())
            {
                var messageModel = Encoding.UTF8.GetString(data.Span)
                    .DeserializeObject<WSMessage<WSNetworkState>>();
                NLogHelper.LogDebug($"收到消息:{messageModel}");
                var messageData = messageModel?.data;
                if (messageData != null)
                {
                    NLogHelper.LogDebug("收到消息device_net:" + iJsonConvert.SerializeObject(messageData, Newtonsoft.Json.Formatting.Indented));
                    // Type 0 shows wired-disconnected text and icon, 1 wired, 2 Wi-Fi with the
                    // default icon. Type 5 changes only the icon and leaves State to the
                    // signal-level handler. Any other type changes neither text nor icon.
                    switch (messageData.NetworkType)
                    {
                        case 0:
                            stateKey = "Monitor_WireDisConnected";
                            State = ResourceDictionaryManager.GetResource(stateKey)!;
                            netImageKey = "Control_NetDisConnected_DrawingImage";
                            NetImage = ResourceDictionaryManager.GetResourceObj<DrawingImage>(netImageKey)!;
                            break;
                        case 1:
                            netImageKey = "Control_NetWire_DrawingImage";
                            NetImage = ResourceDictionaryManager.GetResourceObj<DrawingImage>(netImageKey)!;
                            stateKey = "Control_NetWorkWiredConnected";
                            State = ResourceDictionaryManager.GetResource(stateKey)!;
                            break;
                        case 2:
                            netImageKey = DefaultNetImageKey;
                            NetImage = ResourceDictionaryManager.GetResourceObj<DrawingImage>(netImageKey)!;
                            stateKey = "Control_NetWorkWifiConnected";
                            State = ResourceDictionaryManager.GetResource(stateKey)!;
                            break;
                        case 5:
                            netImageKey = "Control_Net4G_DrawingImage";
                            NetImage = ResourceDictionaryManager.GetResourceObj<DrawingImage>(netImageKey)!;
                            break;
                    }

                    // Set for every parsed message, including unknown types, so any type other
                    // than 5 makes the signal-level handler skip its updates.
                    Is4GConnected = messageData.NetworkType == 5;
                }
            }
        }, nameof(NetworkSettingItemViewModel));

        DeviceWebSocketService.Instance.Subscribe(MessageTopic.device_net_mobile_level, true, (topic, sn, data) =>
        {
            // This check runs before the topic check, so no level message is parsed while the
            // connection is not 4G.
            if (!Is4GConnected) return; // 不是4G连接的，不处理信号等级

            if (topic == MessageTopic.device_net_mobile_level.ToString())
            {
                var messageModel = Encoding.UTF8.GetString(data.Span)
                    .DeserializeObject<WSMessage<WS4GSingal>>();
                NLogHelper.LogDebug($"收到消息device_net_mobile_level:{messageModel}");
                var messageData = messageModel?.data;
                if (messageData != null)
                {
                    NLogHelper.LogDebug("收到消息:" + iJsonConvert.SerializeObject(messageData, Newtonsoft.Json.Formatting.Indented));
                    // Values -1 map to the error text; 0 to 2 map to level 1; 3 and 4 map to level
                    // 2; 5 maps to level 3. For example, Value 4 sets stateKey to
                    // Monitor_4GSignl2. Other values leave State unchanged.
                    switch (messageData.Value)
                    {
                        case -1:
                            stateKey = "Monitor_4GSignlError";
                            State = ResourceDictionaryManager.GetResource(stateKey)!;
                            break;
                        case 0:
                            stateKey = "Monitor_4GSignl1";
                            State = ResourceDictionaryManager.GetResource(stateKey)!;
                            break;
                        case 1:
                            stateKey = "Monitor_4GSignl1";
                            State = ResourceDictionaryManager.GetResource(stateKey)!;
                            break;
                        case 2:
                            stateKey = "Monitor_4GSignl1";
                            State = ResourceDictionaryManager.GetResource(stateKey)!;
                            break;
                        case 3:
                            stateKey = "Monitor_4GSignl2";
                            State = ResourceDictionaryManager.GetResource(stateKey)!;
                            break;
                        case 4:
                            stateKey = "Monitor_4GSignl2";
                            State = ResourceDictionaryManager.GetResource(stateKey)!;
                            break;
                        case 5:
                            stateKey = "Monitor_4GSignl3";
                            State = ResourceDictionaryManager.GetResource(stateKey)!;
                            break;
                    }
                }
            }
        }, "");
    }
}
