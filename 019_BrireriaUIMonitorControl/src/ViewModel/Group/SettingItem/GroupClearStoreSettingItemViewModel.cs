/*
 * Clears stored media on every device in the current group after the user picks a clearing mode in
 * a modal selection dialog. The base class hands over the device list through
 * OnUpdateDeviceModelList, and both the card click and the more click run OnClear. The dialog
 * offers two items: index 0 clears everything except the media currently playing, and index 1
 * clears all media. The confirm callback walks the devices in order and records offline or
 * not-logged-in devices in Details. It awaits ClearDeviceMediaAsync for each of the rest, which
 * turns the service's callback into a Task and adds failures to the same Details list. After the
 * loop, either a failure popup with the per-device list or a success popup is shown.
 */
using Base.MessageCenter;
using Config;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Device.ViewModel;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models;
using Microsoft.Practices.Composite.Presentation.Commands;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Brireria.Bll.Program;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Brireria.UI.MonitorControl.ViewModel.Group.SettingItem {

    public class GroupClearStoreSettingItemViewModel : AbsGroupSettingItemViewModel {
        /// <summary>
        /// Set only by OnUpdateDeviceModelList; OnClear and its confirm callback both treat null or
        /// empty as "nothing to do".
        /// </summary>
        protected List<DeviceModel> _deviceModels;
        /// <summary>
        /// Failure records for the current run. The status checks in the confirm callback and the
        /// service callbacks in ClearDeviceMediaAsync both append here, and a non-empty list
        /// selects the error popup.
        /// </summary>
        private readonly List<DeviceOperation> Details = new();

        /// <summary>
        /// The title is read from resources and re-read on every language change through
        /// RefreshText.
        /// </summary>
        public GroupClearStoreSettingItemViewModel() {
            IsSingleZoneButton = true;
            CurrentStatusDesc = "";
            this.Title = ResourceDictionaryManager.GetResource("Control_ClearStore", null);
            CommonAppConfig.AppLanguageChanged += RefreshText;
        }

        private void RefreshText(object? sender, LanguageType e)
        {
            this.Title = ResourceDictionaryManager.GetResource("Control_ClearStore", null);
        }

        protected override GroupMonitorHomeSettingDetailsViewType GetDetailsPageViewType() {
            return GroupMonitorHomeSettingDetailsViewType.GroupClearStore;
        }
        /// <summary>
        /// Detaches RefreshText from the language event when the instance is finalized.
        /// </summary>
        ~GroupClearStoreSettingItemViewModel() {
            CommonAppConfig.AppLanguageChanged -= RefreshText;
        }

        /// <summary>
        /// The card click and the more click both start the same clearing flow.
        /// </summary>
        protected override void OnCardClickAction(object? obj) {
            OnClear();
        }
        protected override void OnMoreClickAction(object? obj) {
            OnClear();
        }

        protected override void OnUpdateDeviceModelList(List<DeviceModel> deviceModelList) {
            _deviceModels = deviceModelList;
        }

        public void OnClear() {
            // With no devices, only a warning is logged; no dialog or popup appears.
            if (_deviceModels == null || !_deviceModels.Any()) {
                NLogHelper.LogWarn("设备列表为空");
                return;
            }
            // The Index of each item is what the confirm callback tests, so the order of these two
            // entries decides the mode.
            ObservableCollection<DialogSelectTypeViewModel.DialogSelectedItem> list = new()
            {
                new()
                {
                    Index=0,
                    Content=ResourceDictionaryManager.GetResource("Control_ClearProgramTips",null)
                },
                new()
                {
                    Index=1,
                    Content=ResourceDictionaryManager.GetResource("Control_ClearAllProgramTips",null)
                }
            };

            string title = ResourceDictionaryManager.GetResource("Control_ClearStore",null);
            string detailWindowTitle = ResourceDictionaryManager.GetResource("Control_ClearStoreTips", null);
            // Emptied before the dialog opens, so failures from an earlier run are not reported
            // again.
            Details.Clear();
            ShowDialogSelectTypeWindow(DialogType.Notice, ResourceDictionaryManager.GetResource("Control_ClearTips", null), list,
                async (dialogSelectedItem) => {
                    // Checked again when the choice is confirmed; an empty list at that point logs
                    // and returns without any popup.
                    if (_deviceModels == null || !_deviceModels.Any()) {
                        NLogHelper.LogWarn("设备列表为空");
                        return;
                    }
                    // Picking the first item (Index 0) gives true, which routes to
                    // DeleteDeviceAllMediaNotContainPlay; Index 1 gives false and routes to
                    // DeleteAllMedia.
                    bool isClearNotContainPlay = dialogSelectedItem.Index == 0;

                        NLogHelper.LogDebug($"是否清除不包含正在播放的媒体：{isClearNotContainPlay}");

                        // Devices are handled one at a time because each clear is awaited before
                        // the next device starts.
                        foreach (var deviceModel in _deviceModels) {
                            // Offline and online-but-not-logged-in devices get a failure entry and
                            // are skipped without calling the service.
                            if (deviceModel.Status == DeviceStatus.Offline) {
                                Details.Add(new DeviceOperation
                                {
                                    DeviceName = deviceModel.AliasName,
                                    FailureReason = ResourceDictionaryManager.GetResource("Device_Operation_Device_Offline")
                                });
                                continue;
                            }

                            if (deviceModel.Status == DeviceStatus.OnlineNotLogged) {
                                Details.Add(new()
                                {
                                    DeviceName = deviceModel.AliasName,
                                    FailureReason = ResourceDictionaryManager.GetResource("Device_Operation_Device_Online_NotLogin")
                                });
                                continue;
                            }

                            // Awaiting here means the next SetDeviceModel on the shared service
                            // instance happens only after this device's result callback has run.
                            await ClearDeviceMediaAsync(deviceModel, isClearNotContainPlay);
                        }

                        // Example: three devices, one offline and one whose clear fails, leave two
                        // entries, so the error popup lists both; with zero entries the success
                        // popup is shown.
                        if (Details != null && Details.Count > 0) {
                            ShowErrorTips(title, detailWindowTitle, Details);
                        }
                        else {
                            ShowSuccessTips(title);
                        }

                }, () => {
                    // Cancelling only writes a debug log; Details stays empty.
                    NLogHelper.LogDebug($"用户取消操作");
                });


        }

        /// <summary>
        /// Points the singleton service at this device, then starts the chosen delete. The returned
        /// task completes, with the success flag, only when the service invokes the result
        /// callback.
        /// </summary>
        private Task ClearDeviceMediaAsync(DeviceModel deviceModel, bool isClearNotContainPlay) {
            var tcs = new TaskCompletionSource<bool>();
            NormalSingleton<DeviceProgramService>.Instance.SetDeviceModel(deviceModel);
            if (isClearNotContainPlay) {
                NormalSingleton<DeviceProgramService>.Instance.DeleteDeviceAllMediaNotContainPlay(result => {
                    if (result.IsSuccess) {
                        NLogHelper.LogDebug($"清理存储{deviceModel?.Sn}成功");
                        // On success, listeners of the play-count message get the device as
                        // payload so they can refresh, dispatched at DataBind priority.
                        MessageCenter.Instance.Publish("DEVICE_PLAY_Count_CHANGED", new MessageEventArgs("DEVICE_PLAY_Count_CHANGED", deviceModel, null), DispatcherPriority.DataBind);
                    }
                    else {
                        NLogHelper.LogDebug($"清理存储{deviceModel?.Sn}失败");
                        // A failed clear is recorded under the device's alias, alongside the
                        // offline and not-logged-in entries.
                        Details.Add(new()
                        {
                            DeviceName = deviceModel.AliasName,
                            FailureReason = ResourceDictionaryManager.GetResource("Device_Operation_Failed")
                        });
                    }

                    // Completing the task here releases the await in the device loop.
                    tcs.SetResult(result.IsSuccess);
                });
            }
            else {
                NormalSingleton<DeviceProgramService>.Instance.DeleteAllMedia(result => {
                    if (result.IsSuccess) {
                        NLogHelper.LogDebug($"清理存储{deviceModel?.Sn}成功");
                        // Same success handling as the keep-playing branch.
                        MessageCenter.Instance.Publish("DEVICE_PLAY_Count_CHANGED", new MessageEventArgs("DEVICE_PLAY_Count_CHANGED", deviceModel, null), DispatcherPriority.DataBind);
                    }
                    else {
                        NLogHelper.LogDebug($"清理存储{deviceModel?.Sn}失败");
                        Details.Add(new()
                        {
                            DeviceName = deviceModel.AliasName,
                            FailureReason = ResourceDictionaryManager.GetResource("Device_Operation_Failed")
                        });
                    }

                    // Completes the task whatever the outcome, so a failed device does not stop
                    // the loop.
                    tcs.SetResult(result.IsSuccess);
                });
            }
            return tcs.Task;
        }
        /// <summary>
        /// Fills the dialog's view model with the content, the items and the callbacks, then shows
        /// the window modally.
        /// </summary>
        private void ShowDialogSelectTypeWindow(
            DialogType dialogType,
            string content,
            ObservableCollection<DialogSelectTypeViewModel.DialogSelectedItem> observable,
            Action<DialogSelectTypeViewModel.DialogSelectedItem>? confirmCallback = null,
            Action? cancelCallback = null) {

            var window = new DialogSelectTypeWindow();

            var viewModel = window.DataContext as DialogSelectTypeViewModel;
            // If the window's DataContext is not a DialogSelectTypeViewModel, no window opens and
            // neither callback runs.
            if (viewModel is not null) {
                viewModel.SetSeeting(dialogType, content, observable, confirmCallback, cancelCallback);
                window.ShowDialog();
            }
        }

        private void ShowErrorTips(string title, string detailWindowTitle, List<DeviceOperation> details) {
            // Copying into a new collection snapshots the failures, so a later Details.Clear does
            // not empty the detail window.
            ObservableCollection<DeviceOperation> detailsInfo = new(details);
            // Shows a failure popup; its action opens a detail window listing each device and
            // reason when the snapshot has entries.
            BatchOperationResultManager.Instance.ShowPopup(BatchOperationResultBox.OperationStatus.Failed,
                title + ResourceDictionaryManager.GetResource("Control_SetFailedTip"),
                () => {
                    if (detailsInfo == null) {
                        return;
                    }
                    if (detailsInfo.Count > 0) {
                        var detail = new BatchOperationDetail(detailWindowTitle, detailsInfo);
                        detail.Show();
                    }
                }, 5);
        }
        /// <summary>
        /// Shows the success popup with no action attached.
        /// </summary>
        private void ShowSuccessTips(string title) {
            string tips = title + ResourceDictionaryManager.GetResource("Control_SetSuccessTip");
            BatchOperationResultManager.Instance.ShowPopup(BatchOperationResultBox.OperationStatus.Success,
                tips, null, 3);
        }
    }

}
