/*
 * Handles the network detection settings and a few helpers for the network control panel.
 * SetNetDetectionInfo drops blank rows from NetworkDetectInfoList and sends the rest to
 * NetWorkService as a NetworkDetection request. On success it deep-copies the list into
 * NetworkDetectInfoListBack, which becomes the saved baseline. CheckBtnEnable checks every row and
 * compares the list with that baseline to set the apply and add button states, so the baseline has
 * to be refreshed after each successful apply. The remaining helpers show a confirm dialog with
 * default warning text, work out which link type the device's current IP uses, and pass a loaded
 * Wi-Fi list to UpdateWiFiList.
 */
using Brireria.Base.Utils;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Log;
using Brireria.Bll.Device;
using Brireria.Bll.Model.Device;
using Brireria.UI.Common.ViewModel;
using brireria.Core.Device.Control.NetWork;
using Brireria.Core.Device.Control.NetWork.model;
using brireria.Core.Device.Model.Protocol;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Device.ViewModel;
using Brireria.UI.MonitorControl.ViewModel.Home;
using Brireria.UI.MonitorControl.ViewModel.UserControlViewMode;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using static System.Runtime.CompilerServices.RuntimeHelpers;

namespace Brireria.UI.MonitorControl.ViewModel.ControlChildVM
{
    public partial class NetworkControlVM : AbsSettingControlViewModel
    {
        #region 设置信息
        /// <summary>
        /// 设置网络检测
        /// </summary>
        private void SetNetDetectionInfo()
        {
            // The button spins and is disabled while the request is pending. The success path only
            // stops the spin, so apply stays disabled until CheckBtnEnable runs again. The failure
            // path enables it again.
            IsDetectionBtnRotating = true;
            IsDetectionBtnEnabled = false;
            NetworkDetection networkDetection = new NetworkDetection();
            // The copy is needed because removing items from NetworkDetectInfoList inside a
            // foreach over that same list would throw InvalidOperationException.
            ObservableCollection<NetworkDetectInfo> networkDetectInfosTemp = new ObservableCollection<NetworkDetectInfo>();
            foreach (NetworkDetectInfo item in NetworkDetectInfoList)
            {
                networkDetectInfosTemp.Add(item);
            }

            foreach (NetworkDetectInfo item in networkDetectInfosTemp)
            {
                if (string.IsNullOrWhiteSpace(item.Address))
                {
                    NetworkDetectInfoList.Remove(item);
                    // Removing a blank row may lower the row count, so the add button is enabled
                    // again.
                    IsNDAddEnable = true;
                }
            }

            foreach (NetworkDetectInfo item in NetworkDetectInfoList)
            {
                networkDetection.networkConfigs.Add(new NetworkConfig
                {
                    address = item.Address,
                    enable = item.Enable,
                    type = item.Type
                });
            }

            // Gateway entries go out with an empty address. Only the outgoing NetworkConfig is
            // changed; the row in NetworkDetectInfoList keeps its address.
            foreach(NetworkConfig config in networkDetection.networkConfigs)
            {
                if (config.type == (int)NetworkEnum.CheckType.Gateway)
                {
                    config.address = "";
                }
            }

            // The callback runs when the service reports back. Although marked async it awaits
            // nothing, so it runs straight through.
            NetWorkService.Instance.SetNetDetectionInfo(networkDetection, async (result) =>
            {
                IsDetectionBtnRotating = false;
                if (result != null && result.IsSuccess)
                {
                    // A deep clone keeps later edits to rows from changing the baseline that
                    // CheckUsingBtnEnable compares against.
                    NetworkDetectInfoListBack = new ObservableCollection<NetworkDetectInfo>(NetworkDetectInfoList.Select(item => item.DeepClone()).ToList());
                    NLogHelper.LogDebug("设置网络检测成功");
                    //提示设置成功
                    var temp = ResourceDictionaryManager.GetResource("ScreenCtl_Detection") + ResourceDictionaryManager.GetResource("Debug_SetSuccessTip");
                    BatchOperationResultManager.Instance.ShowPopup(BatchOperationResultBox.OperationStatus.Success, temp);
                }
                else
                {
                    IsDetectionBtnEnabled = true;
                    NLogHelper.LogDebug("设置网络检测失败");
                    // Code -1004 shows the timeout message. Any other failure, including a null
                    // result, shows the returned-error message.
                    if (result?.Code == -1004)
                    {
                        var temp = ResourceDictionaryManager.GetResource("ScreenCtl_Detection") + ResourceDictionaryManager.GetResource("ScreenCtl_SetErrorTimeout");
                        BatchOperationResultManager.Instance.ShowPopup(BatchOperationResultBox.OperationStatus.Failed, temp);
                    }
                    else
                    {
                        var temp = ResourceDictionaryManager.GetResource("ScreenCtl_Detection") + ResourceDictionaryManager.GetResource("ScreenCtl_SetReturnErrorCode");
                        BatchOperationResultManager.Instance.ShowPopup(BatchOperationResultBox.OperationStatus.Failed, temp);
                    }
                }
            });
        }
        #endregion

        /// <summary>
        /// 检测网络检测添加-》应用按钮是否可用
        /// </summary>
        public void CheckBtnEnable()
        {
            CheckUsingBtnEnable();
            CheckAddBtnEnable();
        }

        /// <summary>
        /// 检测网络检测应用按钮是否可用
        /// </summary>
        private void CheckUsingBtnEnable()
        {
            // A row counts as invalid if it has a validation error, an empty address, or is still
            // being edited as a URL.
            bool hasValidError = NetworkDetectInfoList.Any(item => item.ValidError || string.IsNullOrEmpty(item.Address) || item.IsURLEdit);
            // The lists differ if their counts differ; for example, 3 rows against a baseline of 2
            // is a difference. With equal counts, rows are compared by position through
            // EqualsByAddressAndEnable, so reordering the same rows also counts as a change.
            bool isAnyDiff = (NetworkDetectInfoList.Count != NetworkDetectInfoListBack.Count) ||
                                  NetworkDetectInfoList.Zip(NetworkDetectInfoListBack, (a, b) => a.EqualsByAddressAndEnable(b)).Any(diff => !diff);
            // Apply is enabled only when every row is valid and at least one change is pending.
            IsDetectionBtnEnabled = !hasValidError && isAnyDiff;
            NLogHelper.LogDebug("更新网络检测应用可用性：" + IsDetectionBtnEnabled);
        }

        /// <summary>
        /// 检测网络检测添加按钮是否可用
        /// </summary>
        private void CheckAddBtnEnable()
        {
            bool hasValidError = NetworkDetectInfoList.Any(item => item.ValidError || string.IsNullOrEmpty(item.Address) || item.IsURLEdit);
            // At most three OtherIP rows are allowed. With 2 such rows, 2 < 3 keeps add enabled;
            // with 3 it is disabled. Any invalid row also blocks adding.
            bool isValidAdd = NetworkDetectInfoList.Where(x => x.Type == (int)NetworkEnum.CheckType.OtherIP).ToList().Count < 3;
            IsNDAddEnable = isValidAdd && !hasValidError;
            NLogHelper.LogDebug("更新网络检测添加可用性：" + IsNDAddEnable);
        }

        /// <summary>
        /// 显示模态窗   (二次确认是否切换ip， 设置系统网络复位要显示)
        /// </summary>
        /// <param name="dialogType">提示属性</param>
        /// <param name="content">内容</param>
        /// <param name="confirmCallback">确认操作</param>
        /// <param name="cancelCallback">取消或者关闭操作</param>
        private void ShowDialogWindow(DialogType dialogType, string content = "", string contentTip = "", Action confirmCallback = null, Action cancelCallback = null)
        {
            // The dialog opens only if its DataContext is a DialogBoxViewModel. Otherwise nothing
            // is shown and neither callback runs.
            var dialog = new DialogWindow(true);
            var dialogBoxViewModel = dialog.DataContext as DialogBoxViewModel;
            if (dialogBoxViewModel != null)
            {
                dialogBoxViewModel.SetDialogType(dialogType);
                // If content or contentTip is empty, the shared warning resource strings are used
                // instead, so callers may pass only the dialog type.
                if (string.IsNullOrEmpty(content))
                {
                    content = ResourceDictionaryManager.GetResource("ScreenCtl_CommonWarning");
                }

                if(string.IsNullOrEmpty(contentTip))
                {
                    contentTip = ResourceDictionaryManager.GetResource("ScreenCtl_CommonWarningmsg");
                }
                dialogBoxViewModel.Content = content;
                dialogBoxViewModel.ContentTip = contentTip;
                dialogBoxViewModel.TipsVisibility = Visibility.Visible;
                dialogBoxViewModel.CancelCallback = cancelCallback;
                dialogBoxViewModel.ConfirmCallback = confirmCallback;
                // ShowDialog blocks until the window closes. The confirm and cancel actions are
                // run by the view model, not here.
                dialog.ShowDialog(); ;
            }
        }

        /// <summary>
        /// connectionType 0 checks for a wired link (ETH0), 1 for AP and 2 for WLAN. It finds the
        /// IpBean whose ip matches the device's current IpAddress and compares its type. Without
        /// IpBeans it falls back to comparing with lastIP and matching address text. Any other
        /// type, or a DeviceModel that is not a TreeDeviceItemModel, gives false.
        /// </summary>
        private bool IsSpecificConnection(int connectionType)
        {
            bool result = false;
            if (DeviceModel is TreeDeviceItemModel deviceModel)
            {
                switch(connectionType)
                {
                    case 0:
                        if (deviceModel.DeviceModel.IpBeans != null)
                        {
                            var currentIpBean = deviceModel.DeviceModel.IpBeans.Find(x => x.ip == DeviceModel.IpAddress);
                            if (currentIpBean?.type == brireria.Core.Device.Model.Device.DeviceConnectType.ETH0)
                            {
                                NLogHelper.LogDebug("二次确认-有线-匹配成功");
                                result = true;
                                // This break leaves the switch early and has the same effect as
                                // the break at the end of the case.
                                break;
                            }
                        }
                        else
                        {
                            NLogHelper.LogWarn("二次确认-有线-设备回包IpBeans为空");
                            // Wired fallback: the link counts as wired only if the current IP
                            // equals lastIP.
                            if(DeviceModel.IpAddress == lastIP)
                            {
                                result = true;
                            }
                        }
                        break;
                    case 1:
                        if (deviceModel.DeviceModel.IpBeans != null)
                        {
                            var currentIpBean = deviceModel.DeviceModel.IpBeans.Find(x => x.ip == DeviceModel.IpAddress);
                            if (currentIpBean?.type == brireria.Core.Device.Model.Device.DeviceConnectType.AP)
                            {
                                NLogHelper.LogDebug("二次确认-AP-匹配成功");
                                result = true;
                                break;
                            }
                        }
                        else
                        {
                            NLogHelper.LogWarn("二次确认-AP-设备回包IpBeans为空");
                            if(DeviceModel.IpAddress != lastIP && (DeviceModel.IpAddress.IndexOf("192.168.41") != -1 || DeviceModel.IpAddress.IndexOf("192.168.42") != -1))
                            {
                                result = true;
                            }
                        }
                        break;
                    case 2:
                        if (deviceModel.DeviceModel.IpBeans != null)
                        {
                            var currentIpBean = deviceModel.DeviceModel.IpBeans.Find(x => x.ip == DeviceModel.IpAddress);
                            if (currentIpBean?.type == brireria.Core.Device.Model.Device.DeviceConnectType.WLAN)
                            {
                                NLogHelper.LogDebug("二次确认-WIFI-匹配成功");
                                result = true;
                                break;
                            }
                        }
                        else
                        {
                            NLogHelper.LogWarn("二次确认-WIFI-设备回包IpBeans为空");
                            // Wi-Fi fallback is the opposite of the AP text test: the IP must
                            // differ from lastIP and contain neither substring.
                            if(DeviceModel.IpAddress != lastIP && DeviceModel.IpAddress.IndexOf("192.168.41") == -1 && DeviceModel.IpAddress.IndexOf("192.168.42") == -1 )
                            {
                                result = true;
                            }
                        }
                        break;
                    default:
                        result = false; 
                        break;
                }
            }

            NLogHelper.LogDebug($"当前连接类型：{connectionType}，是否二次确认：{result}");
            return result;
        }

        private static int _timersyscle = 5;

        #region 其他操作(WIFI加载，WIFI连接，设备名称修改，自定义热区，设备重启/恢复出厂)

        /// <summary>
        /// On success the Wi-Fi list is read from result.Data without a null check. On failure only
        /// a log entry is written, and the current list stays as it is.
        /// </summary>
        private void OnWifiListLoaded(ResultData<WifiDescriptionList> result)
        {
            if (result != null && result.IsSuccess)
            {
                UpdateWiFiList(result.Data.WifiList);
                NLogHelper.LogDebug("获取WIFI列表成功:" + result.Data.WifiList.Count);
            }
            else
            {
                NLogHelper.LogDebug("获取WIFI列表失败");
            }
        }
        #endregion

        /// <summary>
        /// Holds a name with an int value and a string value, each stored in a plain backing field.
        /// </summary>
        public class MemberValue
        {
            private string _member;
            private int _mvalue;
            private string _sValue;
            public string Member { get => _member; set => _member = value; }
            public int Mvalue { get => _mvalue; set => _mvalue = value; }
            public string Svalue { get => _sValue; set => _sValue = value; }
        }
    }
}
