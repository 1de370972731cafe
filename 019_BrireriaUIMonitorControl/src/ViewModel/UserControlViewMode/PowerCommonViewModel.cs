/*
 * Switches display power on and off through PowerService. It exposes each relay or function-card
 * power type as a PowerButtonModel, and it edits the timing policies attached to those buttons.
 * GetRelayPowerInfo clears PowerButtonModels and adds the relay button. GetFunPowerInfo then
 * appends function-card buttons, merging screen-power routes into a button with the same name, so
 * the relay read must run first for a full refresh. Each service call reports through a callback,
 * and TaskCompletionSource wraps that callback so callers can await a bool. SetEnableAction
 * disables the hosting UI while open, close and policy operations run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using Microsoft.Practices.Composite;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using System.Threading.Tasks;
using Brireria.Base.Log;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device.Control;
using Brireria.Core.Device.Control.Power.Model;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.MonitorControl.DataConvert;
using Brireria.UI.MonitorControl.Models;
using Brireria.UI.MonitorControl.ViewModel.ControlChildVM;
using Brireria.UI.MonitorControl.View.UserControlView.ControlChildView;

namespace Brireria.UI.MonitorControl.ViewModel.UserControlViewMode
{
    /// <summary>
    /// Holds the power button list, the function-card labels and the timing-policy collections that
    /// the power panel binds to.
    /// </summary>
    public class PowerCommonViewModel : ViewModelBase
    {
        /// <summary>
        /// Last power mode number, set by OnModeSwitch before the service confirms it, or by a
        /// successful GetMode.
        /// </summary>
        public int Mode;
        private ObservableCollection<PowerButtonModel> _powerButtonModels = new ObservableCollection<PowerButtonModel>();

        public ObservableCollection<PowerButtonModel> PowerButtonModels
        {
            get => _powerButtonModels;
            set => SetProperty(ref _powerButtonModels, value);
        }

        /// <summary>
        /// Created empty here and not read by any method below.
        /// </summary>
        public PowerManager PowerConfig { get; set; } = new PowerManager();

        /// <summary>
        /// Mirrors the mode read by GetMode: true for any nonzero mode number.
        /// </summary>
        private bool _isTimingMode = true;
        public bool IsTimingMode
        {
            get => _isTimingMode;
            set => SetProperty(ref _isTimingMode, value);
        }

        /// <summary>
        /// Holds the relay's display name after GetRelayPowerInfo, already replaced by the
        /// localized screen-power text when the device reports the fixed Chinese name.
        /// </summary>
        public string RelayPowerName { get; set; } = string.Empty;
        /// <summary>
        /// One label per function card, rebuilt by GetFunPowerLable on each successful
        /// GetFunPowerInfo.
        /// </summary>
        public ObservableCollection<FunctionCardPowerLabelModel> FunctionCardPowerLabelModels { get; set; } = new ObservableCollection<FunctionCardPowerLabelModel>();
        private ObservableCollection<PowerTimingPolicyModel> _powerTimingPolicyList = new ObservableCollection<PowerTimingPolicyModel>();
        public ObservableCollection<PowerTimingPolicyModel> PowerTimingPolicyList
        {
            get => _powerTimingPolicyList;
            set => SetProperty(ref _powerTimingPolicyList, value);
        }
        private ObservableCollection<PowerLabelPolicyModel> _powerLabelPolicyModel = new ObservableCollection<PowerLabelPolicyModel>();
        /// <summary>
        /// Policy entries per power type, matched to buttons by Type == PowerName; replaced
        /// wholesale when the policy dialog saves.
        /// </summary>
        public ObservableCollection<PowerLabelPolicyModel> PowerLabelPolicyModel
        {
            get => _powerLabelPolicyModel;
            set => SetProperty(ref _powerLabelPolicyModel, value);
        }

        /// <summary>
        /// Seconds between each step of the open indicator sequence in OpenCommandSync; zero or a
        /// negative value falls back to one second.
        /// </summary>
        public int DelayTime { get; set; }

        /// <summary>
        /// Receives false when a long operation starts and true when it ends, so the host can lock
        /// its controls.
        /// </summary>
        public Action<bool>? SetEnableAction { get; set; }


        public PowerCommonViewModel() { }

        /// <summary>
        /// Lets the host pass its enable and disable callback when it builds the view model.
        /// </summary>
        public PowerCommonViewModel(Action<bool>? action)
        {
            SetEnableAction = action;
        }

        /// <summary>
        /// Convert.ToInt32 turns a null string into 0 and throws FormatException on non-numeric
        /// text, for example "1" gives mode 1; Mode is updated before SetMode reports success.
        /// </summary>
        public void OnModeSwitch(string obj)
        {
            PowerMode mode = new PowerMode();
            Mode = mode.Mode = Convert.ToInt32(obj);
            SetMode(mode);
        }
        /// <summary>
        /// Virtual, so a derived view model can replace the callback route for enabling and
        /// disabling.
        /// </summary>
        public virtual void SetEnable(bool enable)
        {
            SetEnableAction?.Invoke(enable);
        }
        /// <summary>
        /// The task from OpenCommandSync is not awaited, so this returns at once; the UI stays
        /// disabled until OpenCommandSync re-enables it on either path.
        /// </summary>
        public void OnOpenCommand(PowerButtonModel obj)
        {
            SetEnable(false);
            OpenCommandSync(obj);
        }

        /// <summary>
        /// Relay buttons are switched on with relay status 1 and their function-card routes with
        /// status 0; function-card buttons send only status 0. Both calls are awaited in turn, and
        /// any failure re-enables the UI and stops before the indicators change.
        /// </summary>
        private async Task OpenCommandSync(PowerButtonModel obj)
        {
            if (obj.DeviceType == (int)E_PowerType.Relay)
            {
                bool isSuccess_Relay = await SetRelayPowerInfo(obj, 1);
                bool isSuccess_Fun = await SetFunPowerInfo(obj, 0);
                if (!isSuccess_Relay || !isSuccess_Fun)
                {
                    NLogHelper.LogError($"Set（Relay+Fun）PowerInfo Failed！isSuccess_Relay={isSuccess_Relay}, isSuccess_Fun={isSuccess_Fun}");
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_PowerOpenFailedTip"), ResultType.Error);
                    SetEnable(true);
                    return;
                }
            }
            else
            {
                if (!await SetFunPowerInfo(obj, 0))
                {
                    NLogHelper.LogError("SetFunPowerInfo Failed！"); 
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_PowerOpenFailedTip"), ResultType.Error);
                    SetEnable(true);
                    return;
                }
            }

            // Indicators turn on one at a time after each wait, for example DelayTime 2 with three
            // entries flips them at about 2, 4 and 6 seconds.
            for (int i = 0; i < obj.PowerActionList.Count; i++)
            {
                int delayTime = 0;
                if (DelayTime > 0)
                {
                    delayTime = DelayTime * 1000;
                }
                else
                {
                    delayTime = 1000;
                }
                await Task.Delay(delayTime);
                obj.PowerActionList[i] = true;
            }
            SetEnable(true);
            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_PowerOpenSuccessTip"), ResultType.Success);
        }
        /// <summary>
        /// As with opening, the returned task is not awaited and CloseCommandSync re-enables the UI
        /// itself.
        /// </summary>
        public void OnCloseCommand(PowerButtonModel obj)
        {
            SetEnable(false);
            CloseCommandSync(obj);
        }
        /// <summary>
        /// Mirrors OpenCommandSync with the values reversed: relay status 0 and function-card
        /// status 1.
        /// </summary>
        private async Task CloseCommandSync(PowerButtonModel obj)
        {
            if (obj.DeviceType == (int)E_PowerType.Relay)
            {
                bool isSuccess_Relay = await SetRelayPowerInfo(obj, 0);
                bool isSuccess_Fun = await SetFunPowerInfo(obj, 1);
                if (!isSuccess_Relay || !isSuccess_Fun)
                {
                    NLogHelper.LogError($"Set（Relay+Fun）PowerInfo Failed！isSuccess_Relay={isSuccess_Relay}, isSuccess_Fun={isSuccess_Fun}");
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_PowerCloseFailedTip"), ResultType.Error);
                    SetEnable(true);
                    return;
                }
            }
            else
            {
                if (!await SetFunPowerInfo(obj, 1)) 
                {
                    NLogHelper.LogError("SetFunPowerInfo Failed！"); 
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_PowerCloseFailedTip"), ResultType.Error);
                    SetEnable(true);
                    return;
                }
            }

            // Unlike opening, every indicator is cleared at once with no delay.
            for (int i = 0; i < obj.PowerActionList.Count; i++)
            {
                obj.PowerActionList[i] = false;
            }
            SetEnable(true);
            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_PowerCloseSuccessTip"), ResultType.Success);
        }

        /// <summary>
        /// Runs after the policy toggle has changed TimePolicyEnable. Enabling with existing
        /// policies, or any disabling, writes the flag into the matching policy entries and pushes
        /// the filtered list through a fresh PowerTimeSetVM.
        /// </summary>
        public async void OnTimePolicyCheckCommand(PowerButtonModel obj)
        {
            SetEnable(false);

            PowerTimeSetVM vm = new PowerTimeSetVM(null);
            vm.PowerTypeList = PowerButtonModels;
            vm.PowerType = obj;
            if (obj.TimePolicyEnable)
            {
                // Turning on a button that has no policy reverts the toggle. The check-mode dialog
                // then sets it back to true only if the user saves.
                if (IsHavePolicy(PowerLabelPolicyModel, obj))
                {
                    // 设置按钮对应的电源时间策列表状态
                    SetPowerButtonPowerPolicyStatus(PowerLabelPolicyModel, obj, obj.TimePolicyEnable);
                    vm.LoadFilterData(PowerLabelPolicyModel);
                    await vm.SetPowerPolicyInfo();
                }
                else
                {
                    obj.TimePolicyEnable = false;
                    // ShowDialog is modal, so the final SetEnable(true) runs only after the dialog
                    // closes.
                    ShowTimePolicyConfigDlg(obj, true);
                }
            }
            else
            {
                // 设置按钮对应的电源时间策列表状态
                SetPowerButtonPowerPolicyStatus(PowerLabelPolicyModel, obj, obj.TimePolicyEnable);
                vm.LoadFilterData(PowerLabelPolicyModel);
                await vm.SetPowerPolicyInfo();
            }
            SetEnable(true); 
        }

        /// <summary>
        /// Returns true only when the first entry whose Type equals the button's PowerName has at
        /// least one timing policy; a null argument or no match gives false.
        /// </summary>
        private bool IsHavePolicy(ObservableCollection<PowerLabelPolicyModel> powerLabelPolicyModel, PowerButtonModel powerButtonModel)
        {
            // 判断PowerLabelPolicyModel中是否包含对应的时间策略
            if(powerLabelPolicyModel == null || powerButtonModel == null)
            {
                return false;
            }
            var item = powerLabelPolicyModel.FirstOrDefault(p => p.Type == powerButtonModel.PowerName);
            if(item == null)
            {
                return false;
            }
            return item.PowerTimingPolicyList.Count > 0;
        }
        /// <summary>
        /// Unlike IsHavePolicy, this updates every entry matching the button's name, not only the
        /// first one.
        /// </summary>
        private void SetPowerButtonPowerPolicyStatus(ObservableCollection<PowerLabelPolicyModel> powerLabelPolicyModel, PowerButtonModel powerButtonModel, bool enable)
        {
            if (powerLabelPolicyModel == null || powerButtonModel == null)
            {
                return;
            }
            foreach (var item in powerLabelPolicyModel)
            {
                if (item.Type == powerButtonModel.PowerName)
                {
                    item.Enable = enable;
                }
            }
        }

        public void OnTimePolicyConfigCommand(PowerButtonModel obj)
        {
            ShowTimePolicyConfigDlg(obj);
        }

        /// <summary>
        /// 显示时间策略配置弹窗
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="checkMode"></param>
        public void ShowTimePolicyConfigDlg(PowerButtonModel obj, bool checkMode = false)
        {
            // The dialog's view model comes from the view's DataContext, so the settings below
            // must be applied before LoadData and ShowDialog.
            PowerTimeSetView view = new PowerTimeSetView();
            PowerTimeSetVM vm = (PowerTimeSetVM)view.DataContext;
            vm.PowerTypeList = PowerButtonModels;
            vm.PowerType = obj;
            vm.CheckMode = checkMode;
            vm.LoadData();
            view.ShowDialog();
            // On save the whole policy collection is replaced with the dialog's list, and setting
            // it through SetProperty raises change notification for bindings.
            if(vm.IsSetSucceed)
            {
                PowerLabelPolicyModel = vm.AllPowerLabelPolicyList;
                if(checkMode)
                {
                    obj.TimePolicyEnable = true;
                }
            }
        }

        #region 绑定Mode

        /// <summary>
        /// The task completes inside the service callback. A successful result with null Data still
        /// yields true and leaves Mode and IsTimingMode unchanged.
        /// </summary>
        public Task<bool> GetMode()
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            PowerService.Instance.GetPowerMode(delegate (ResultData<PowerMode> result)
            {
                if (result != null && result.IsSuccess)
                {
                    if (result.Data != null)
                    {
                        // Convert.ToBoolean on an int maps 0 to false and any other value to true,
                        // so mode 1 gives timing mode.
                        IsTimingMode = Convert.ToBoolean(result.Data.Mode);
                        Mode = result.Data.Mode;
                    }
                    tcs.SetResult(true);
                }
                else
                {
                    tcs.SetResult(false);
                }
            });
            return tcs.Task;
        }
        /// <summary>
        /// Reports success or failure only through ResultBox; callers get no result and cannot
        /// await it.
        /// </summary>
        public void SetMode(PowerMode mode)
        {
            PowerService.Instance.SetPowerMode(mode, delegate (ResultData<PowerMode> result)
            {
                if (result == null || !result.IsSuccess)
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_ModeFailedTip"), ResultType.Error);
                    return;
                }
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_ModeSuccessTip"), ResultType.Success);
            });
        }

        #endregion

        #region Relay

        /// <summary>
        /// On success the button list is cleared and rebuilt with one relay button; on failure the
        /// existing buttons are kept and the task yields false.
        /// </summary>
        public Task<bool> GetRelayPowerInfo()
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            PowerService.Instance.GetRelayPowerInfo(delegate (ResultData<RelayPower> result)
            {
                if (result != null && result.IsSuccess && result.Data != null)
                {
                    PowerButtonModels.Clear();
                    // The device reports this fixed Chinese name for screen power, and it is
                    // swapped for the localized resource so GetFunPowerInfo can match its
                    // screen-power routes by name.
                    if(result.Data.Name == "屏体电源")
                    {
                        result.Data.Name = ResourceDictionaryManager.GetResource("Control_ScreenPower");
                    }
                    RelayPowerName = result.Data.Name;
                    ObservableCollection<bool> collection = new ObservableCollection<bool>();
                    // Relay status 1 means on, so the relay button starts with one indicator for
                    // that state.
                    collection.Add(result.Data.Status == 1);
                    PowerButtonModel powerButtonModel = new PowerButtonModel(result.Data.Name, collection);
                    powerButtonModel.DeviceType = (int)E_PowerType.Relay;
                    // Board-power connect and port indexes mark this entry, so SetFunPowerInfo can
                    // leave it out of function-card commands.
                    powerButtonModel.PowerModeList.Add(new OnePowerMode()
                    {
                        ConnectIndex = (int)E_PowerConnect.BoardPower,
                        PortIndex = (int)E_PowerPort.BoardPower,
                        PowerIndex = result.Data.PowerIndex
                    });
                    PowerButtonModels.Add(powerButtonModel);

                    tcs.SetResult(true);
                }
                else
                {

                    tcs.SetResult(false);
                }
            });
            return tcs.Task;
        }
        /*
            0: Off AC Power Supply: 关闭交流电
            1: On AC Power Supply:  打开交流电

         */
        public Task<bool> SetRelayPowerInfo(PowerButtonModel mode, int status)
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            RelayPower power = new RelayPower();
            power.Name = mode.PowerName;
            power.Status = status;
            PowerService.Instance.SetRelayPowerInfo(power, delegate (ResultData<RelayPower> result)
            {
                if (result == null || !result.IsSuccess)
                {
                    tcs.SetResult(false);
                    return;
                }
                tcs.SetResult(true);
            });
            return tcs.Task;
        }

        #endregion

        #region Function Card

        /// <summary>
        /// Names each card with the localized prefix plus its 1-based position, for example the
        /// third card gets suffix 3. Route names 1 to 8 come from the first eight PowesrInfo
        /// entries, and missing routes stay empty.
        /// </summary>
        private void GetFunPowerLable(List<FunPowerDataForRead> funStatusInfos)
        {
            FunctionCardPowerLabelModels.Clear();
            for (int i = 0; i < funStatusInfos.Count; i++)
            {
                FunctionCardPowerLabelModel functionCardPowerLabelModel = new FunctionCardPowerLabelModel();
                functionCardPowerLabelModel.FunctionCardName = $"{ResourceDictionaryManager.GetResource("Control_FunctionCardPower")}{i + 1}";
                functionCardPowerLabelModel.PortIndex = funStatusInfos[i].PortIndex;
                functionCardPowerLabelModel.ConnectIndex = funStatusInfos[i].ConnectIndex;
                functionCardPowerLabelModel.Route1Name = funStatusInfos[i].PowesrInfo.Count > 0 ? funStatusInfos[i].PowesrInfo[0].Type : string.Empty;
                functionCardPowerLabelModel.Route2Name = funStatusInfos[i].PowesrInfo.Count > 1 ? funStatusInfos[i].PowesrInfo[1].Type : string.Empty;
                functionCardPowerLabelModel.Route3Name = funStatusInfos[i].PowesrInfo.Count > 2 ? funStatusInfos[i].PowesrInfo[2].Type : string.Empty;
                functionCardPowerLabelModel.Route4Name = funStatusInfos[i].PowesrInfo.Count > 3 ? funStatusInfos[i].PowesrInfo[3].Type : string.Empty;
                functionCardPowerLabelModel.Route5Name = funStatusInfos[i].PowesrInfo.Count > 4 ? funStatusInfos[i].PowesrInfo[4].Type : string.Empty;
                functionCardPowerLabelModel.Route6Name = funStatusInfos[i].PowesrInfo.Count > 5 ? funStatusInfos[i].PowesrInfo[5].Type : string.Empty;
                functionCardPowerLabelModel.Route7Name = funStatusInfos[i].PowesrInfo.Count > 6 ? funStatusInfos[i].PowesrInfo[6].Type : string.Empty;
                functionCardPowerLabelModel.Route8Name = funStatusInfos[i].PowesrInfo.Count > 7 ? funStatusInfos[i].PowesrInfo[7].Type : string.Empty;
                FunctionCardPowerLabelModels.Add(functionCardPowerLabelModel);
            }
        }
        /// <summary>
        /// PowerButtonModels is not cleared here, so a full refresh depends on GetRelayPowerInfo
        /// having cleared it and added the relay button first.
        /// </summary>
        public Task<bool> GetFunPowerInfo()
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            PowerService.Instance.GetFunpowerInfo(delegate (ResultData<FunPowerInfo> result)
            {
                if (result != null && result.IsSuccess && result.Data != null)
                {
                    //帅选固定标签
                    GetFunPowerLable(result.Data.FunStatusInfos);

                    //帅选开关
                    List<OnePowerMode> onePowerModeList = new List<OnePowerMode>();
                    foreach (var item in result.Data.FunStatusInfos)
                    {
                        foreach (var item1 in item.PowesrInfo)
                        {
                            // Routes with an empty Type are left out, so they get no button.
                            if (!string.IsNullOrEmpty(item1.Type))
                            {
                                onePowerModeList.Add(new OnePowerMode()
                                {
                                    PortIndex = item.PortIndex,
                                    ConnectIndex = item.ConnectIndex,
                                    Type = item1.Type,
                                    PowerIndex = item1.PowerIndex,
                                    Status = item1.Status,
                                    State = item1.State,
                                    Action = item1.Action
                                });
                            }
                        }
                    }
                    //要逻辑上的一个开关同时控制多个item。使用分组
                    var result1 = onePowerModeList.GroupBy(v => v.Type)
                             .Select(group => group.ToList())
                             .ToList();


                    foreach (var item in result1.ToList())
                    {
                        if (item != null && item.Count > 0)
                        {
                            ObservableCollection<bool> collection = new ObservableCollection<bool>();
                            foreach (var item1 in item)
                            {
                                // For function cards Action 0 means on, the reverse of the relay
                                // status.
                                collection.Add(item1.Action == 0);
                            }
                            //帅选电源控制
                            if (item[0].Type == ResourceDictionaryManager.GetResource("Control_ScreenPower"))
                            {
                                var powerButtonModel = PowerButtonModels.FirstOrDefault(p => p.PowerName == item[0].Type);
                                if (powerButtonModel != null)
                                {
                                    powerButtonModel.PowerModeList.AddRange(item);
                                    powerButtonModel.PowerActionList.AddRange(collection);
                                }
                                else
                                {
                                    PowerButtonModel powerButtonModel1 = new PowerButtonModel(item[0].Type, collection);
                                    powerButtonModel1.DeviceType = (int)E_PowerType.Fun;
                                    powerButtonModel1.PowerModeList.AddRange(item);
                                    PowerButtonModels.Add(powerButtonModel1);
                                }
                            }
                            else
                            {
                                PowerButtonModel powerButtonModel = new PowerButtonModel(item[0].Type, collection);
                                powerButtonModel.DeviceType = (int)E_PowerType.Fun;
                                powerButtonModel.PowerModeList.AddRange(item);
                                PowerButtonModels.Add(powerButtonModel);
                            }

                        }
                    }
                    tcs.SetResult(true);
                }
                else
                {
                    tcs.SetResult(false);
                }
            });
            return tcs.Task;
        }

        public Task<bool> SetFunPowerInfo(PowerButtonModel mode, int status)
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

            // Sends one FunPowerDataForSet per pair of PortIndex and ConnectIndex, so cards on
            // different ports are never merged into one record.
            // For example, entries with ConnectIndex 0, 0 and 1 on one port produce two set records.
            var result = mode.PowerModeList
                    .GroupBy(item => new { item.ConnectIndex, item.PortIndex })
                    .Select(group => group.ToList())
                    .ToList();
            var result1 = new List<FunPowerDataForSet>();
            foreach (var item in result)
            {
                // Groups whose first entry PowerConvert.IsBoardPower identifies are skipped; the
                // relay button's own entry carries the board-power indexes. If every group is
                // skipped, an empty list is still sent.
                if(item!=null && item.Count > 0 && !PowerConvert.IsBoardPower(item[0]))
                {
                    FunPowerDataForSet fun = new FunPowerDataForSet()
                    {
                        ConnectIndex = item[0].ConnectIndex,
                        PortIndex = item[0].PortIndex,
                    };
                    List<OnePower> onePowers = new List<OnePower>();
                    foreach (var oneItem in item)
                    {
                        // Status, State and Action all receive the same value: 0 when opening and
                        // 1 when closing, as the callers pass it.
                        onePowers.Add(new OnePower()
                        {
                            Type = oneItem.Type,
                            PowerIndex = oneItem.PowerIndex,
                            Status = status,
                            State = status,
                            Action = status
                        });
                    }
                    fun.Conditions.AddRange(onePowers);
                    result1.Add(fun);
                }
            }
            // A null or failed result completes the task with false; there is no timeout, so the
            // task waits on the callback.
            PowerService.Instance.SetFunpowerInfo(result1, delegate (ResultData<List<FunPowerDataForSet>> result)
            {
                if (result == null || !result.IsSuccess)
                {
                    tcs.SetResult(false);
                    return;
                }
                tcs.SetResult(true);
            });

            return tcs.Task;
        }

        #endregion

        #region 总电源状态
        /// <summary>
        /// True when any indicator on any button is on; an empty button list gives false.
        /// </summary>
        public bool GetPowersStatus()
        {
            return PowerButtonModels.Any(x => x.PowerActionList.Any(item => item));
        }
        /// <summary>
        /// Every button's request starts before any is awaited, so they run together. The result is
        /// true only if all succeed, and an empty list gives true.
        /// </summary>
        public async Task<bool> SetAllPowerStatus(bool isOpen)
        {
            List<Task<bool>> tasks = new List<Task<bool>>();
            foreach (var item in PowerButtonModels)
            {
                tasks.Add(SetPowerStatus(item, isOpen));
            }
            return (!(await Task.WhenAll(tasks)).Any(x => !x));
            
        }
        /// <summary>
        /// Uses the same value mapping as the open and close commands, but leaves PowerActionList
        /// unchanged, so the indicators only move on a later refresh.
        /// </summary>
        public async Task<bool> SetPowerStatus(PowerButtonModel item, bool isOpen)
        {
         
            if (item.DeviceType == (int)E_PowerType.Relay)
            {
                //继电器控制（屏体电源）
                bool isSuccess_Relay = await SetRelayPowerInfo(item, isOpen?1:0);
                bool isSuccess_Fun = await SetFunPowerInfo(item, !isOpen?1:0);
                // 检查是否两者都成功
                if (!isSuccess_Relay || !isSuccess_Fun)
                {
                    NLogHelper.LogError("SetPowerStatus Failed！"); // 记录日志
                    return false; // 立即返回 false
                }
            }
            else
            {
                //功能卡
                if (!await SetFunPowerInfo(item, !isOpen ? 1 : 0))
                {
                    NLogHelper.LogError("SetPowerStatus Failed！"); // 记录日志
                    return false; // 立即返回 false
                }
            }
            return true;
        }
        #endregion


    }
}
