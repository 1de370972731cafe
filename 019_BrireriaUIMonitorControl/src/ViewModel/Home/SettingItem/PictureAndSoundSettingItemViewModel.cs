/*
 * A home-page card that shows the device's current brightness as localized text. On each device
 * update it subscribes again to the message-center brightness topic and asks BrightnessService for
 * the brightness. It waits up to 30 seconds and sets IsError when the request fails or times out.
 * Both the service reply and the pushed messages store the ratio and the resource key, so
 * RefreshText can rebuild the text after a language change.
 */
using System;
using System.Collections.Generic;
using Brireria.Base.Log;
using Base.MessageCenter;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device.Control;
using Brireria.UI.Common.Component;
using Brireria.UI.MonitorControl.Models;
using brireria.Core.Device.Model.Device;
using System.Threading.Tasks;

namespace Brireria.UI.MonitorControl.ViewModel.Home.SettingItem;

public class PictureAndSoundSettingItemViewModel : AbsSettingItemViewModel
{
    /// <summary>
    /// Null means the card shows the "--" placeholder, which RefreshText does not rebuild.
    /// </summary>
    string currentStatusDescResourceStr;//记录当前亮度值多语言的key，用于实时刷新多语言
    private float ratio;


    public PictureAndSoundSettingItemViewModel()
    {
        IsSingleZoneButton = true;
        CurrentStatusDesc = "--";
        currentStatusDescResourceStr = null;
        Title = ResourceDictionaryManager.GetResource("Control_PictureAndSound")!;
        //语言
        Config.CommonAppConfig.AppLanguageChanged += RefreshText;
    }


    protected override MonitorHomeSettingDetailsViewType GetDetailsPageViewType()
    {
        return MonitorHomeSettingDetailsViewType.ScreenMode;
    }

    /// <summary>
    /// 更新 DeviceModel
    /// </summary>
    /// <param name="deviceModel"></param>
    protected override async void OnUpdateDeviceModel(DeviceModel? deviceModel)
    {
        if (deviceModel == null)
        {
            NLogHelper.LogInfo(LogModuleType.Debug, "GetBrightModel deviceModel is null");
            return;
        }
        // Removing the handler before adding it keeps repeated device updates from registering
        // DeviceBrightnessChanged more than once.
        MessageCenter.Instance.Unsubscribe("DEVICE_BRIGHTNESS_CHANGED_SCREENSHOT", DeviceBrightnessChanged);
        MessageCenter.Instance.Subscribe("DEVICE_BRIGHTNESS_CHANGED_SCREENSHOT",
               DeviceBrightnessChanged);

        IsLoading = true;
        NLogHelper.LogInfo(LogModuleType.Debug, $"GetBrightModel {deviceModel.Sn}");
        // IsError is true whenever GetBrightModel returns false, which covers a failed reply,
        // missing data and the 30-second timeout.
        var b = await GetBrightModel();
        IsError = !b;
        IsLoading = false;
        
    }

    private async Task<bool> GetBrightModel()
    {
        // The service reports through a callback; this source turns it into an awaitable result.
        // TrySetResult does not throw if a result is already set.
        var tcs = new TaskCompletionSource<bool>();
        BrightnessService.Instance.GetScreenBrightness(result =>
        {
            if (result != null && result.IsSuccess)
            {
                if (result.Data is { } model)
                {
                    // The ratio is truncated for display: a Ratio of 55.7 is formatted as 55,
                    // while the full value is kept in ratio.
                    CurrentStatusDesc = string.Format(ResourceDictionaryManager.GetResource("Bright_Text"), (int)model.Ratio);
                    currentStatusDescResourceStr = "Bright_Text";
                    ratio = model.Ratio;
                    tcs.TrySetResult(true);
                    return;
                }
            }
            CurrentStatusDesc = "--";
            currentStatusDescResourceStr = null;
            tcs.TrySetResult(false);
        });
        var timeoutTask = Task.Delay(TimeSpan.FromSeconds(30));
        // After a timeout the method returns false, but a late callback can still update
        // CurrentStatusDesc and the stored key.
        if (await Task.WhenAny(tcs.Task, timeoutTask) == timeoutTask) return false;
        return await tcs.Task;
    }

    private void DeviceBrightnessChanged(
        object data,
        MessageEventArgs message)
    {
        var o = message.Data;
        // Only a KeyValuePair of serial and brightness is handled, and only for the card's current
        // device; any other payload is ignored.
        if (o is KeyValuePair<string, int> kv)
        {
            if (kv.Key == DeviceModel?.Sn)
            {
                CurrentStatusDesc = string.Format(ResourceDictionaryManager.GetResource("Bright_Text"), kv.Value);
                currentStatusDescResourceStr = "Bright_Text";
                ratio = kv.Value;
            }
        }
    }
    private void RefreshText(object sender, Config.LanguageType e)
    {
        if (currentStatusDescResourceStr != null)
        {
            // Uses the stored ratio truncated to int, the same way the service path formats it.
            CurrentStatusDesc = string.Format(ResourceDictionaryManager.GetResource(currentStatusDescResourceStr), (int)ratio);
        }
        Title = ResourceDictionaryManager.GetResource("Control_PictureAndSound")!;
    }

    ~PictureAndSoundSettingItemViewModel()
    {
        // Removes the language handler when this instance is finalized.
        Config.CommonAppConfig.AppLanguageChanged -= RefreshText;
    }
}
