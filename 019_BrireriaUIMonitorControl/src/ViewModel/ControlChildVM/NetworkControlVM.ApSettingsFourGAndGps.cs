/*
 * Drives the AP, Wi-Fi/AP switching, 4G tab and GPS parts of the network control panel. User
 * commands validate the edited values, may ask for confirmation, and then call
 * NetWorkService.Instance. Each service callback either copies the confirmed value into its
 * matching "Back" property or restores the UI value and shows a failure popup. The async helpers
 * wrap the callback-style service calls in a TaskCompletionSource so callers can await one reply.
 * GPS loading checks device support first, reads the GPS data once, and only then subscribes for
 * updates.
 */
using brireria.Core.Device.Control.NetWork;
using brireria.Core.Device.Model.Protocol;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device;
using Brireria.Bll.Model.Device;
using brireria.Core.Device.Model.Device;
using Brireria.Core.Device.WebSocketChannel.Model.Network;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.MonitorControl.ViewModel.Home;
using Brireria.UI.MonitorControl.ViewModel.UserControlViewMode;
using System;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Brireria.UI.MonitorControl.ViewModel.ControlChildVM
{
    /// <summary>
    /// 网络控制VM
    /// </summary>
    public partial class NetworkControlVM : AbsSettingControlViewModel
    {
        #region wifi

        /// <summary>
        /// Switches the device between Wi-Fi station and AP mode. isAp true clears IsWifiOpen and
        /// sends state 0. isAp false clears IsAPOpen and sends state 1. The two toggles therefore
        /// never both stay on after a switch.
        /// </summary>
        private async Task SetWifiApStatusAsync(bool isAp = true)
        {
            // Does nothing unless the device config reports WiFiApSwitch as true. A null
            // DeviceModel, SFConfig or config chain makes the comparison false, so the method
            // returns without sending anything.
            if (NetWorkService.Instance.DeviceModel?.SFConfig?.ConfigInfo.Network.WiFiApSwitch != true) return;
            if (isAp)
            {
                IsWifiOpen = false;
            }
            else
            {
                IsAPOpen = false;
            }
            // The service takes a callback rather than returning a task, so this source turns the
            // reply into something awaitable. The await below finishes only once the callback
            // runs.
            var tcs = new TaskCompletionSource();
            NetWorkService.Instance.SetWifiApState(new WiFiAPStationState
            {
                state = !isAp ? 1 : 0
            }, data =>
            {
                // The task completes whether or not the device reported success; the result is
                // only logged.
                tcs.TrySetResult();
                NLogHelper.LogInfo($"用户设置Station-AP状态: {data.IsSuccess} ");
            }, null);
            await tcs.Task;
        }
        #endregion

        #region AP
        /// <summary>
        /// Sends the current IsAPOpen value as the AP enable flag. The awaited task finishes after
        /// OnSetAPStatuResult has processed the reply.
        /// </summary>
        private async Task SetApStatusAsync()
        {
            var tcs = new TaskCompletionSource();
            NetWorkService.Instance.SetApStatu(new APStatu { enable = this.IsAPOpen },
                (ResultData<APStatu> result) =>
                {
                    // The result handler runs before the task is released, so code after the await
                    // sees IsAPOpenBack or the restored IsAPOpen already updated.
                    OnSetAPStatuResult(result);
                    tcs.TrySetResult();
                });
            await tcs.Task;
        }
        /// <summary>
        /// 设置AP开关状态回调
        /// </summary>
        /// <param name="obj"></param>
        private void OnSetAPStatuResult(ResultData<APStatu> obj)
        {
            // On success, IsAPOpenBack records the value the device accepted. On failure, IsAPOpen
            // is flipped from its current value. A null result also takes the failure path, and
            // because obj?.Code is then null it gets the generic error popup.
            if (obj != null && obj.IsSuccess)
            {
                NLogHelper.LogDebug("设置AP开关成功:" + this.IsAPOpen);
                IsAPOpenBack = IsAPOpen;
            }
            else
            {
                NLogHelper.LogDebug("设置AP开关失败");
                IsAPOpen = !IsAPOpen;
                // -1004 gets the ScreenCtl_SetErrorTimeout text. Every other failure code gets
                // ScreenCtl_SetReturnErrorCode. Both are prefixed with the Control_AP label.
                if (obj?.Code == -1004)
                {
                    BatchOperationResultManager.Instance.ShowPopup(BatchOperationResultBox.OperationStatus.Failed,
                      ResourceDictionaryManager.GetResource("Control_AP") + ResourceDictionaryManager.GetResource("ScreenCtl_SetErrorTimeout"));

                }
                else
                {
                    BatchOperationResultManager.Instance.ShowPopup(BatchOperationResultBox.OperationStatus.Failed,
                      ResourceDictionaryManager.GetResource("Control_AP") + ResourceDictionaryManager.GetResource("ScreenCtl_SetReturnErrorCode"));

                }
            }
        }
        #endregion

        /// <summary>
        /// AP隔离
        /// </summary>
        public ICommand ApWallStatuOper
        {
            get
            {
                // A new DelegateCommand is built on every property read, and it can always
                // execute.
                return new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<Object>(OnApWallStatuOper, (arg) => true);
            }
        }
        /// <summary>
        /// Sends the current IsApWallOpen value. When IsSpecificConnection(1) is true, the user
        /// must confirm first. Cancelling flips IsApWallOpen, so no request is made and the bound
        /// toggle is reversed.
        /// </summary>
        private void OnApWallStatuOper(Object obj)
        {
            if (IsSpecificConnection(1))
            {
                ShowDialogWindow(DialogType.Warning, ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarning"), ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarningmsg"), () =>
                {
                    NLogHelper.LogDebug("用户确认更改AP隔离状态");
                    // The request is sent from inside the confirm callback, so it goes out only
                    // after the user accepts the warning.
                    NetWorkService.Instance.SetApWallStatu(new ApWallStatu() { state = IsApWallOpen }, OnSetAPWallStatuResult);
                },
                () => { NLogHelper.LogDebug("用户取消更改AP隔离状态"); IsApWallOpen = !IsApWallOpen; });
            }
            else
            {
                NetWorkService.Instance.SetApWallStatu(new ApWallStatu() { state = IsApWallOpen }, OnSetAPWallStatuResult);
            }
        }

        /// <summary>
        /// Same success and failure handling as the AP switch result, applied to IsApWallOpen and
        /// IsApWallOpenBack. A failed or null reply flips IsApWallOpen.
        /// </summary>
        private void OnSetAPWallStatuResult(ResultData<ApWallStatu> obj)
        {
            if (obj != null && obj.IsSuccess)
            {
                NLogHelper.LogDebug("设置AP隔离状态成功:" + IsApWallOpen);
                IsApWallOpenBack = IsApWallOpen;
            }
            else
            {
                NLogHelper.LogDebug("设置AP隔离状态失败");
                IsApWallOpen = !IsApWallOpen;
                if (obj?.Code == -1004)
                {
                    BatchOperationResultManager.Instance.ShowPopup(BatchOperationResultBox.OperationStatus.Failed,
                      ResourceDictionaryManager.GetResource("Control_AP") + ResourceDictionaryManager.GetResource("ScreenCtl_SetErrorTimeout"));
                }
                else
                {
                    BatchOperationResultManager.Instance.ShowPopup(BatchOperationResultBox.OperationStatus.Failed,
                      ResourceDictionaryManager.GetResource("Control_AP") + ResourceDictionaryManager.GetResource("ScreenCtl_SetReturnErrorCode"));
                }
            }

        }

        /// <summary>
        /// 应用（设置AP信息）
        /// </summary>
        public ICommand Apply
        {
            get
            {
                // Rebuilt on every read and always executable; all the checks happen inside
                // OnApply.
                return new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<Object>(OnApply, (arg) => true);
            }
        }
        /// <summary>
        /// 设置AP信息
        /// </summary>
        /// <param name="obj"></param>
        public void OnApply(Object obj)
        {
            // Nothing happens when no device is selected. Validation runs in a fixed order, and
            // the first failing check logs an error, shows its popup and returns without sending
            // anything.
            if (DeviceModel != null)
            {
                // Text inserted into the ScreenCtl_APPWDrule message. It lists the symbols the
                // password composition regex accepts.
                var symbolString = "~ ! @ # $ % ^ & * - _ + =";
                // The trimmed name must be non-blank. It must then consist only of letters,
                // digits, combining marks, spaces and ~!@#$^&-_+. characters. The name pattern
                // excludes % and *, while the password pattern allows them. Each regex has a
                // one-second match timeout.
                if (string.IsNullOrWhiteSpace(Name.Trim()))
                {
                    NLogHelper.LogError("AP名称校验失败");
                    BatchOperationResultManager.Instance.ShowPopup(BatchOperationResultBox.OperationStatus.Failed,
                       ResourceDictionaryManager.GetResource("Common_RenameEmpty"));
                    return;
                }
                else if (!new Regex(@"^[\p{L}\p{N}\p{M} ~!@#\$^&\-_+=.]+$", RegexOptions.None, TimeSpan.FromSeconds(1)).IsTryMatch(Name.Trim()))
                {
                    NLogHelper.LogError("AP名称校验失败");
                    BatchOperationResultManager.Instance.ShowPopup(BatchOperationResultBox.OperationStatus.Failed,
                       ResourceDictionaryManager.GetResource("CommonRenameFailed4"));
                    return;
                }
                else if (string.IsNullOrWhiteSpace(PassWord))
                {
                    NLogHelper.LogError("AP密码长度校验失败");
                    BatchOperationResultManager.Instance.ShowPopup(BatchOperationResultBox.OperationStatus.Failed,
                       ResourceDictionaryManager.GetResource("ChangePwdNotNull"));
                    return;
                }
                else if (!new Regex(@"^.{8,24}$", RegexOptions.None, TimeSpan.FromSeconds(1)).IsTryMatch(PassWord))
                {
                    // Reached when the password is outside 8–24 characters. For example, "abc123"
                    // (6 characters) stops here before the composition check runs.
                    NLogHelper.LogError("AP密码长度校验失败");
                    BatchOperationResultManager.Instance.ShowPopup(BatchOperationResultBox.OperationStatus.Failed,
                      ResourceDictionaryManager.GetResource("ScreenCtl_APPWDLength"));
                    return;
                }
                else if (!new Regex(@"^(?=.*[A-Za-z])(?=.*\d)(?=.*[~!@#$%^&*\-_+=])[A-Za-z\d~!@#$%^&*\-_+=]{8,24}$", RegexOptions.None, TimeSpan.FromSeconds(1)).IsTryMatch(PassWord))
                {
                    // Reached when the length is fine but the password lacks a letter, a digit or
                    // one of ~!@#$%^&*-_+=, or contains any other character. "abc12345" fails for
                    // having no symbol; "abc1234!" passes.
                    NLogHelper.LogError("AP密码数据校验失败");
                    BatchOperationResultManager.Instance.ShowPopup(BatchOperationResultBox.OperationStatus.Failed,
                        string.Format(ResourceDictionaryManager.GetResource("ScreenCtl_APPWDrule"), symbolString));
                    return;
                }

                // 去除首尾空格
                Name = Name.Trim();

                // Runs after trimming. It catches names made only of punctuation or symbols, such
                // as "@@@", which pass the earlier character check because @ is allowed. Name is
                // reset to DeviceModel.Name before the popup.
                if (RegexHelper.IsTryMatch(Name, @"^[\p{P}\p{S}]+$", RegexOptions.None))
                {
                    Name = DeviceModel.Name;
                    BatchOperationResultManager.Instance.ShowPopup(BatchOperationResultBox.OperationStatus.Failed,
                        ResourceDictionaryManager.GetResource("PureSymbolsNotAllowed"));
                    return;
                }

                // 检查 AP的功率模式是否发生了变化
                if (ApPowerModeBack != null && ApPowerMode != null && ApPowerModeBack.Mvalue != ApPowerMode.Mvalue)
                {
                    // The power change is confirmed and sent separately from the AP account. A
                    // change is detected when both ApPowerMode and ApPowerModeBack are set and
                    // their Mvalue differs.
                    var isSetApPower = false;

                    ShowDialogWindow(DialogType.Warning, ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarning"), ResourceDictionaryManager.GetResource("APPowerSwitchWarningTips"),
                    () =>
                    {
                        isSetApPower = true;
                        NLogHelper.LogInfo($"{DeviceModel.SN}:用户确认更改AP功率");
                        // 设置AP功率模式
                        NetWorkService.Instance.SetApPowerInfo(new ApPowerInfo(ApPowerMode.Mvalue), (ResultData<object> result) =>
                        {
                            // Only the SN-tagged log and a failure popup react to this result.
                            // ApPowerModeBack is not updated here.
                            if (result.IsSuccess)
                            {
                                NLogHelper.LogDebug($"{DeviceModel.SN}:设置AP功率成功:");
                            }
                            else
                            {
                                NLogHelper.LogDebug($"{DeviceModel.SN}:设置AP功率失败");
                                if (result.Code == -1004)
                                {
                                    BatchOperationResultManager.Instance.ShowPopup(BatchOperationResultBox.OperationStatus.Failed,
                                      ResourceDictionaryManager.GetResource("Control_AP") + ResourceDictionaryManager.GetResource("ScreenCtl_SetErrorTimeout"));
                                }
                                else
                                {
                                    BatchOperationResultManager.Instance.ShowPopup(BatchOperationResultBox.OperationStatus.Failed,
                                      ResourceDictionaryManager.GetResource("Control_AP") + ResourceDictionaryManager.GetResource("ScreenCtl_SetReturnErrorCode"));
                                }
                            }
                        });
                    },
                    () =>
                    {
                        isSetApPower = false;
                        NLogHelper.LogDebug($"{DeviceModel.SN}:用户取消更改AP功率");
                    });

                    // The rest of OnApply runs only if the confirm callback has set isSetApPower
                    // to true by the time ShowDialogWindow returns. Otherwise the AP account is
                    // not sent.
                    if (!isSetApPower)
                    {
                        return;
                    }
                }



                //填写后ap信息
                _apInfo = new WifiApDescription(_name, _passWord);
                // Channel and suffix are optional. Each is copied onto the description only when
                // set, so a null Channel leaves ChannelId at whatever WifiApDescription sets by
                // default.
                if (Channel != null)
                {
                    _apInfo.ChannelId = Channel.Mvalue;
                }
                if (_suffix != null)
                {
                    _apInfo.Suffix = _suffix;
                }
                // IsSpecificConnection(1) puts the account update behind a warning dialog.
                // Cancelling only logs, so the edited values stay in the UI unsent.
                if (IsSpecificConnection(1))
                {
                    ShowDialogWindow(DialogType.Warning, ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarning"),
                              ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarningmsg"),
                    () =>
                    {
                        //设置AP信息并保存
                        SetAPInfo();
                    },
                    () => { NLogHelper.LogDebug("用户取消更改Wi-Fi"); });
                }
                else
                {
                    SetAPInfo();
                }
            }
        }

        /// <summary>
        /// Sends the AP switch and then the AP account as two separate requests without waiting
        /// between them. The switch reply goes to OnSetAPStatuResult. Only the account reply drives
        /// the button state and the success popup.
        /// </summary>
        private void SetAPInfo()
        {
            // The button shows as busy and is disabled until the account reply arrives. The
            // account callback stops the rotation in every case, but re-enables the button only on
            // failure.
            IsAPBtnRotating = true;
            IsAPBtnEnabled = false;
            NLogHelper.LogDebug("用户确认更改AP");
            //设置AP开关信息
            NetWorkService.Instance.SetApStatu(new APStatu { enable = this.IsAPOpen }, OnSetAPStatuResult);
            //设置Ap信息
            NetWorkService.Instance.SetWifiApAccount(_apInfo,
            (ResultData<object> result) =>
            {
                IsAPBtnRotating = false;
                if (result != null && result.IsSuccess)
                {
                    NLogHelper.LogDebug("设置AP信息成功");
                    BatchOperationResultManager.Instance.ShowPopup(BatchOperationResultBox.OperationStatus.Success,
                      ResourceDictionaryManager.GetResource("Control_AP") +
                      ResourceDictionaryManager.GetResource("Debug_SetSuccessTip"));
                    // Name, PassWord and Channel are copied into their Back properties only after
                    // the device confirms. Later failures can then restore from these values.
                    NameBack = Name;
                    PassWordBack = PassWord;
                    ChannelBack = Channel;
                }
                else
                {
                    IsAPBtnEnabled = true;
                    NLogHelper.LogDebug("设置AP信息失败");
                    // A null result has a null Code and falls to the default branch. Codes 3 and
                    // 72 also restore Name from NameBack, with the ApNameLengthExceedsLimit and
                    // PureSymbolsNotAllowed texts respectively.
                    switch (result?.Code)
                    {
                        case -1004:
                            BatchOperationResultManager.Instance.ShowPopup(BatchOperationResultBox.OperationStatus.Failed,
                              ResourceDictionaryManager.GetResource("Control_AP") + ResourceDictionaryManager.GetResource("ScreenCtl_SetErrorTimeout"));
                            break;
                        case 3:
                            Name = NameBack;
                            BatchOperationResultManager.Instance.ShowPopup(BatchOperationResultBox.OperationStatus.Failed,
                                                ResourceDictionaryManager.GetResource("Control_AP") + ResourceDictionaryManager.GetResource("ApNameLengthExceedsLimit"));
                            break;
                        case 72:
                            Name = NameBack;
                            BatchOperationResultManager.Instance.ShowPopup(BatchOperationResultBox.OperationStatus.Failed,
                              ResourceDictionaryManager.GetResource("Control_AP") + ResourceDictionaryManager.GetResource("PureSymbolsNotAllowed"));
                            break;
                        default:
                            BatchOperationResultManager.Instance.ShowPopup(BatchOperationResultBox.OperationStatus.Failed,
                              ResourceDictionaryManager.GetResource("Control_AP") + ResourceDictionaryManager.GetResource("ScreenCtl_SetReturnErrorCode"));
                            break;
                    }
                }
            });
        }
        /// <summary>
        /// 通道列表
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<MemberValue> GetChannelList()
        {
            // The first entry is the localized ScreenCtl_APauto label carrying value 13. It is
            // followed by channels 1 through 11, whose Member, Svalue and Mvalue all match the
            // channel number.
            return new ObservableCollection<MemberValue>() {
                new MemberValue { Member=ResourceDictionaryManager.GetResource("ScreenCtl_APauto"), Svalue="13",Mvalue=13},
                new MemberValue{  Member="1", Svalue="1",Mvalue=1},
                new MemberValue{  Member="2", Svalue="2" ,Mvalue=2},
                new MemberValue{  Member="3", Svalue="3" ,Mvalue=3},
                new MemberValue{  Member="4", Svalue="4" ,Mvalue=4},
                new MemberValue{  Member="5", Svalue="5" ,Mvalue=5},
                new MemberValue{  Member="6", Svalue="6" ,Mvalue=6},
                new MemberValue{  Member="7", Svalue="7" ,Mvalue=7},
                new MemberValue{  Member="8", Svalue="8" ,Mvalue=8},
                new MemberValue{  Member="9", Svalue="9" ,Mvalue=9},
                new MemberValue{  Member="10", Svalue="10", Mvalue=10},
                new MemberValue{  Member="11", Svalue="11", Mvalue=11},
            };
        }

        /// <summary>
        /// 获取AP功率模式类型
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<MemberValue> GetApPowerModeType()
        {
            // Mvalue from this list is what OnApply compares between ApPowerMode and
            // ApPowerModeBack and passes to ApPowerInfo.
            return new ObservableCollection<MemberValue>() {
                new MemberValue { Member=ResourceDictionaryManager.GetResource("ScreenCtl_APgeneral"), Mvalue=0},
                 new MemberValue { Member=ResourceDictionaryManager.GetResource("ScreenCtl_APJIS"), Mvalue=1}, // 0，一般功率模式;1，JIS功率模式
            };
        }

        #region 4G类表配载标题
        /// <summary>
        /// 加载4G数据
        /// </summary>
        private void OnLoadFourG()
        {
            // The 4G tab is shown only when DeviceModel is a TreeDeviceItemModel with a loaded
            // SFConfig whose Network.Mobile flag is set. The 4G child VM reloads only when the tab
            // is visible and FourGVM exists.
            if (DeviceModel is TreeDeviceItemModel deviceItem && deviceItem.DeviceModel.SFConfig != null)
            {
                this.IsShow4G = deviceItem.DeviceModel.SFConfig.ConfigInfo.Network.Mobile;
                if (IsShow4G && FourGVM != null)
                {
                    //刷新4G数据
                    FourGVM.LoadedCommand.Execute(null);
                }
                // Tab index 2 is the one hidden with 4G. If it is selected while hidden, the
                // selection moves to index 0 so no hidden tab stays selected.
                if (this.SelectTabIndex == 2 && !this.IsShow4G)
                {
                    this.SelectTabIndex = 0;
                }
            }
            else
            {
                // Without a device config, 4G is hidden and the same tab fallback applies.
                this.IsShow4G = false;
                if (this.SelectTabIndex == 2 && !this.IsShow4G)
                {
                    this.SelectTabIndex = 0;
                }
            }
        }
        /// <summary>
        /// 是否显示4G列表
        /// </summary>
        public bool IsShow4G
        {
            get { return _isShow4G; }
            set { SetProperty(ref _isShow4G, value); }
        }
        #endregion

        #region GPS
        /// <summary>
        /// GPS数据是否存在
        /// </summary>
        public bool IsGPSExsit { get { return _isGPSExsit; } set { SetProperty(ref _isGPSExsit, value); } }
        /// <summary>
        /// 读取GPS数据中
        /// </summary>
        public bool IsGPSReading { get { return _isGPSReading; } set { SetProperty(ref _isGPSReading, value); } }
        /// <summary>
        /// GPS数据对象
        /// </summary>
        public WSGpsInfo WSGpsModel { get { return _wsGpsModel; } set { SetProperty(ref _wsGpsModel, value); } }

        /// <summary>
        /// 判断是否支持GPS数据
        /// </summary>
        /// <returns></returns>
        private bool IsGPSSupport()
        {
            // True only when DeviceModel is a TreeDeviceItemModel with a non-null SFConfig and
            // TimeControl.GPS set. Every other case returns false.
            if (DeviceModel != null)
            {
                if (DeviceModel is TreeDeviceItemModel device)
                {
                    var deviceConfig = device.DeviceModel.SFConfig;
                    if (deviceConfig != null)
                    {
                        return deviceConfig.ConfigInfo.TimeControl.GPS;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 加载GPS数据
        /// </summary>
        private void LoadGPSInfo()
        {
            // IsGPSExsit holds the support check and also gates the read below. Unsupported
            // devices return without touching IsGPSReading or WSGpsModel.
            IsGPSExsit = IsGPSSupport();
            if (!IsGPSExsit) return;

            IsGPSReading = true;
            // WSGpsModel starts as an empty object, then GetGPSInfo replaces it when the read
            // succeeds.
            WSGpsModel = new WSGpsInfo();
            // Started without await, so LoadGPSInfo returns while the read is still pending.
            // IsGPSReading is cleared later by GetGPSDataSync.
            GetGPSDataSync();
        }

        /// <summary>
        /// 加载读取GPS数据
        /// </summary>
        private async Task GetGPSDataSync()
        {
            // IsGPSReading is cleared on both paths. The else branch, which subscribes to GPS
            // updates, runs when the read succeeds and also when IsGPSExsit is false.
            if (IsGPSExsit && !(await GetGPSInfo()))
            {
                NLogHelper.LogError("GetGPSInfo Failed！");
                IsGPSReading = false;
            }
            else
            {
                NLogHelper.LogDebug("GetGPSInfo Success");
                IsGPSReading = false;
                //订阅GPS信息
                SubscribeGPSData();
            }
        }
        private Task<bool> GetGPSInfo()
        {
            // Turns the callback reply into a Task<bool>. The task completes only when
            // NetWorkService invokes the callback.
            var tcs = new TaskCompletionSource<bool>();
            NetWorkService.Instance.GetGPSInfo((ResultData<WSGpsInfo> result) =>
            {
                // Success needs a non-null result, IsSuccess, and non-null Data. Only then is
                // WSGpsModel replaced; on any failure it keeps the empty object set by
                // LoadGPSInfo.
                if (result != null && result.IsSuccess && result.Data != null)
                {
                    NLogHelper.LogDebug($"回读GPS数据成功！");
                    WSGpsModel = result.Data;
                    tcs.SetResult(true);

                }
                else
                {
                    NLogHelper.LogError("回读GPS数据失败");
                    tcs.SetResult(false);
                }
            });
            return tcs.Task;
        }

        #endregion
    }
}
