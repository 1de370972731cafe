/*
 * Runs one device operation across the group's device list and reports the outcome in popups.
 * SingleOperation turns a callback-style device call into a task that yields the device and its
 * result code, or -1004 if no callback arrives within 30 seconds. BatchOperation gives devices
 * that are offline, not logged in or unsupported a fixed error code and starts the operation in
 * parallel for the rest. It waits for all of them and then shows either a success popup or a
 * failure popup whose details come from ParseResultCodeToDeviceOperation. OnApply does nothing and
 * returns true.
 */
using Brireria.Base.Utils.Helper;
using Brireria.UI.Common;
using Brireria.UI.Common.View;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using Brireria.UI.MonitorControl.ViewModel.Home;
using System.Runtime.CompilerServices;
using Brireria.Bll;
using Brireria.Base.Log;
using Brireria.Bll.Device.Control;
using Brireria.Base.Uitls.Models;
using System.Collections.ObjectModel;

namespace Brireria.UI.MonitorControl.ViewModel.UserControlViewMode
{
    public abstract class GroupViewModelBase : AbsSettingControlViewModel
    {
        /// <summary>
        /// Null until assigned; BatchOperation treats null and empty the same way: it logs, shows
        /// no popup and returns false.
        /// </summary>
        protected List<DeviceModel> _deviceModels = null;

        /// <summary>
        /// 分组面板隐藏了应用按钮，没有要应用的内容
        /// </summary>
        public override Task<bool> OnApply()
        {
            return Task.FromResult(true);
        }

        // 通用的单个设备操作方法
        protected static async Task<(DeviceModel, int)> SingleOperation<T, S>(Action<T, Action<ResultData<S>>> action, DeviceModel deviceModel, T parameter)
        {
            // Completed by the first callback; TrySetResult is used so that a repeated callback,
            // or one arriving after the timeout, does not throw.
            TaskCompletionSource<(DeviceModel, int)> tcs = new TaskCompletionSource<(DeviceModel, int)>();

            action(parameter, result =>
            {
                tcs.TrySetResult((deviceModel, result.Code));
            });

            // The delay is not cancelled when the callback wins; if the timeout wins, a late
            // callback still completes tcs, but its code is discarded.
            Task timeoutTask = Task.Delay(TimeSpan.FromSeconds(30));

            // 使用 Task.WhenAny 来判断哪个先完成
            if (await Task.WhenAny(tcs.Task, timeoutTask) == timeoutTask)
            {
                // 超时了
                return (deviceModel, -1004);
            }

            // tcs.Task has already completed here, so this await returns at once with the
            // callback's code.
            return await tcs.Task;
        }

        // 通用的批量操作方法
        protected async Task<bool> BatchOperation<T>(
            Func<DeviceModel, T, Task<(DeviceModel, int)>> operation,
            T parameter, string title, string detailWindowTitle,
            Func<SupportedFunctionConfig, bool> isSupportFunc = null)
        {
            // 空列表判断
            if (_deviceModels == null || _deviceModels.Count == 0)
            {
                Base.Log.NLogHelper.LogInfo("设备列表为空");
                return false;
            }

            // The returned key identifies this loading popup so that HideLoadingTips closes
            // exactly this one.
            int key = ShowLoadingTips(title);

            var tasks = new List<Task<(DeviceModel, int)>>();

            var resultList = new List<(DeviceModel, int)>();

            foreach (var deviceModel in _deviceModels)
            {
                // Devices that are skipped get a precomputed code and never run the operation:
                // -998 when neither online state applies, -999 when online but not logged in, and
                // -2002 when unsupported.
                if (deviceModel.Status != DeviceStatus.OnlineLogged && deviceModel.Status != DeviceStatus.OnlineNotLogged)
                {
                    resultList.Add((deviceModel, -998));
                    continue;
                }
                if (deviceModel.Status == DeviceStatus.OnlineNotLogged)
                {
                    resultList.Add((deviceModel, -999));
                    continue;
                }
                // && binds tighter than ||, so a device is rejected if IsSupport() is false, or if
                // a filter is given and it rejects SFConfig; a null filter means only IsSupport()
                // is checked.
                if (!deviceModel.IsSupport() || isSupportFunc != null && !isSupportFunc(deviceModel.SFConfig))
                {
                    resultList.Add((deviceModel, -2002));
                    continue;
                }
                var task = operation(deviceModel, parameter);

                tasks.Add(task);
            }

            (DeviceModel, int)[] results = await Task.WhenAll(tasks);

            // Skipped devices come first in list order, followed by operated devices in list
            // order. For example, with A offline and B and C supported, the order is A(-998), B,
            // C.
            resultList.AddRange(results);

            HideLoadingTips(key);

            // Any nonzero code, including the precomputed skip codes, makes the whole batch count
            // as failed.
            if (resultList.Any(r => r.Item2 != 0))
            {
                // 收集失败详情
                var details = new List<DeviceOperation>();

                foreach (var result in resultList.Where(r => r.Item2 != 0))
                {
                    // Each failure row is labelled with the device's AliasName.
                    details.Add(ParseResultCodeToDeviceOperation(result.Item2, result.Item1.AliasName));
                }

                ShowErrorTips(title, detailWindowTitle, details);

                return false;
            }

            ShowSuccessTips(title);

            return true;
        }

        private void ShowSuccessTips(string title)
        {
            // 显示成功
            string body = title + ResourceDictionaryManager.GetResource("Control_SetSuccessTip");

            BatchOperationResultManager.Instance.ShowPopup(BatchOperationResultBox.OperationStatus.Success, body, null, 3);
        }

        private void ShowErrorTips(string title, string detailWindowTitle, List<DeviceOperation> details)
        {
            // The details are copied into an ObservableCollection that the popup callback captures
            // for the detail window.
            ObservableCollection<DeviceOperation> detailsInfo = new ObservableCollection<DeviceOperation>(details);
            // 显示失败
            string body = title + ResourceDictionaryManager.GetResource("Control_SetFailedTip");

            BatchOperationResultManager.Instance.ShowPopup(BatchOperationResultBox.OperationStatus.Failed, body, () =>
            {
                if (detailsInfo == null)
                {
                    return;
                }

                if (detailsInfo.Count <= 0)
                {
                    return;
                }

                // Runs only when the popup invokes its callback; the detail window then lists
                // every failed device.
                BatchOperationDetail detailWin = new BatchOperationDetail(
                    detailWindowTitle, detailsInfo);

                detailWin.Show();
            }, 5);
        }

        private int ShowLoadingTips(string title)
        {
            // 显示loading
            string body = title + ResourceDictionaryManager.GetResource("Control_SettingLoading");

            // The popup's return value is passed back as the key that HideLoadingTips uses.
            return BatchOperationResultManager.Instance.ShowPopup(BatchOperationResultBox.OperationStatus.Loading, body, null, 3);
        }

        private void HideLoadingTips(int key)
        {
            BatchOperationResultManager.Instance.ClosePopup(key);
        }

        private DeviceOperation ParseResultCodeToDeviceOperation(int resultCode, string deviceName)
        {
            string body;

            // -1004 comes from the timeout in SingleOperation, and -998, -999 and -2002 come from
            // the filters in BatchOperation; other codes come from the device operation itself,
            // and any unlisted code falls back to the generic failure text.
            if (resultCode == -1004)
            {
                body = ResourceDictionaryManager.GetResource("Device_Operation_Timeout");
            }
            else if (resultCode == -1002)
            {
                body = ResourceDictionaryManager.GetResource("Device_Operation_Failed");
            }
            else if (resultCode == -998)
            {
                body = ResourceDictionaryManager.GetResource("Device_Operation_Device_Offline");
            }
            else if (resultCode == -999)
            {
                body = ResourceDictionaryManager.GetResource("Device_Operation_Device_Online_NotLogin");
            }
            else if (resultCode == 37)
            {
                //LORA控制，该设备已经作为LORA插排发送码板，请修改LORA配置！
                body = ResourceDictionaryManager.GetResource("Lora_SyncTip");
            }
            else if (resultCode == 17)
            {
                //控制端输入信号为HDR格式  打开不支持
                body = ResourceDictionaryManager.GetResource("ScreenShotText_HDRTooltip");
            }
            else if (resultCode == brireria.Core.Device.Control.PlayControl.PlayControlRepository.UNSUPPORT_PAUSE_ERROR || resultCode == -2002)
            {
                body = ResourceDictionaryManager.GetResource("Device_Operation_NotSupport");
            }
            else
            {
                body = ResourceDictionaryManager.GetResource("Device_Operation_Failed");
            }
            return new DeviceOperation
            {
                DeviceName = deviceName,
                FailureReason = body
            };
        }
    }
}
