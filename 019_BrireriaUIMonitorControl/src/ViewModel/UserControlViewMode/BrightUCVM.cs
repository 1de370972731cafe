/*
 * Backs a brightness panel. It reads the device's brightness mode and value through
 * BrightnessService and exposes them as bindable properties. Slider changes go back to the device
 * through a 400 ms debouncer. GetBrightnessValue, which is also the error panel's retry action,
 * disables the controls and starts the mode and value reads; each reply re-derives slider
 * availability from the mode string, so only manual mode enables it. A successful write becomes
 * the rollback point; a failed write puts the slider back to that point and shows a message.
 * JudgingAutoModel and JudgingTimeModel check whether an auto or timed schedule exists and, if
 * none does, open the matching setup dialog.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using brireria.Core.Device.Control.Brightness.Model;
using brireria.Core.Device.Control.CommonModel;
using brireria.Core.Device.Model.Protocol;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device.Control;
using Brireria.Bll.Model.Device;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.MonitorControl.Models;
using Brireria.UI.MonitorControl.View.UserControlView.ControlChildView;
using Brireria.UI.MonitorControl.ViewModel.ControlChildVM;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Brireria.UI.MonitorControl.ViewModel.UserControlViewMode
{
    public class BrightUCVM : UiDeviceSelectedViewModel
    {
        /// <summary>
        /// Last brightness the device accepted or reported; when a write fails, the slider is
        /// restored to this value.
        /// </summary>
        private double _rollBACKbrightValue = 0;
        private double _brightnessValue;
        private string _brightnessModelStr = CommonEnum.AdjustModel.MANUALLY.ToString();
        private Visibility _brightnessModelAutoVisibility;
        private bool _brightnessControlEnable = true;

        private ICommand _enterCommand;
        private ICommand _brightnessModelSelectCommand;
        private ICommand _valueChangeCommand;
        private ErrorUcvm _errorUCViewMode = new ErrorUcvm();

        /// <summary>
        /// Slider writes pass through this. The work it runs receives a completion callback, which
        /// ProcessNextBrightnessCommand invokes only after the device replies.
        /// </summary>
        private ActionDebouncer<float> _setBrightnessValueDebouncer = new(TimeSpan.FromMilliseconds(400)); // 设置400毫秒的防抖延迟

        #region 环境亮度
        private BrightnessMappingTableView _environmentBrightView;
        private BrightnessMappingTableVM _environmentBrightVM;
        #endregion

        #region 定时亮度
        private TimeBrightnessSetView _timeBrightnessView;
        private TimeBrightnessSetVM _timeBrightnessVM;
        #endregion


        #region 属性
        public Action<EnterEnum> NavigateAction { get; set; }
        // 回滚亮度值(UI)  本地获取数据和从设备获取数据时才需要更新 
        public double RollBACKBrightValue
        {
            get => (int)_rollBACKbrightValue;
            set
            {
                // Compares against the raw incoming value, then stores the truncated one, so
                // setting 42.7 stores 42.
                if (_rollBACKbrightValue != value)
                {
                    SetProperty(ref _rollBACKbrightValue, (int)value);
                }
            }
        }
        // 亮度UI
        public double BrightnessValue
        {
            get => (int)_brightnessValue;
            set
            {
                // Same rule as RollBACKBrightValue: the value is kept as a whole number, and 42.7
                // becomes 42.
                if (_brightnessValue != value)
                {
                    SetProperty(ref _brightnessValue, (int)value);
                }
            }
        }
        // 亮度模式
        public string BrightnessModelStr
        {
            get => _brightnessModelStr;
            set
            {
                // Setting the mode also decides slider availability: only the MANUALLY string
                // enables it, while AUTO or any other text disables it.
                SetProperty(ref _brightnessModelStr, value);
                // 获取亮度成功才能操作对应UI
                BrightnessControlEnable = value == CommonEnum.AdjustModel.MANUALLY.ToString();
            }
        }
        // 自动框是否可見
        public Visibility BrightnessModelAutoVisibility
        {
            get => _brightnessModelAutoVisibility;
            set
            {
                SetProperty(ref _brightnessModelAutoVisibility, value);
            }
        }
        // bright控制控件是否可用（获取亮度值时应设置为false,获取成功后根据亮度模式判断）
        public bool BrightnessControlEnable
        {
            get => _brightnessControlEnable;
            set => SetProperty(ref _brightnessControlEnable, value);
        }

        public ICommand EnterCommand
        {
            get
            {
                return _enterCommand ?? (_enterCommand = new DelegateCommand<object>(JumpPage, arg => true));
            }
        }
        public ICommand BrightnessModelSelectCommand
        {
            get
            {
                return _brightnessModelSelectCommand ?? (_brightnessModelSelectCommand = new DelegateCommand<object>(BrightnessModelSelectAction, arg => true));
            }
        }
        public ICommand ValueChangeCommand
        {
            get
            {
                return _valueChangeCommand ?? (_valueChangeCommand = new DelegateCommand<object>(BrightnessValueChanged, arg => true));
            }
        }
        /// <summary>
        /// The slider commit sends the current backing value; the command argument is ignored.
        /// </summary>
        private void BrightnessValueChanged(object obj)
        {
            SetBrightnessValue();
        }
        public ErrorUcvm ErrorUCViewMode
        {
            get => _errorUCViewMode;
            set => SetProperty(ref _errorUCViewMode, value);
        }
        #endregion

        public BrightUCVM() : base(true)
        {
            // Hooks the error panel's retry button to a full re-read of both mode and value.
            if (_errorUCViewMode != null)
            {
                _errorUCViewMode.RetryAction = new Action(RetryCommand);
            }
        }

        protected override void OnTreeItemSelectChanged(TreeItemModel model)
        {

        }

        private void JumpPage(object obj)
        {
            if (NavigateAction != null)
            {
                NavigateAction(EnterEnum.Picture);
            }
        }

        /// <summary>
        /// 重试
        /// </summary>
        private void RetryCommand()
        {
            GetBrightnessValue();
        }

        /// <summary>
        /// 获取亮度模式
        /// </summary>
        private void GetBrightModel()
        {
            // A null, failed or empty reply marks the error panel as failed and leaves the mode
            // string as it was.
            BrightnessService.Instance.GetModel(result =>
            {
                if (result != null && result.IsSuccess)
                {
                    BrightnessMode mode = result.Data;
                    if (mode != null)
                    {
                        BrightnessModelStr = mode.AdjustModel.ToString();
                        return;
                    }
                }
                ErrorUCViewMode.SetFail();
            });
        }

        /// <summary>
        /// 获取亮度值
        /// </summary>
        private void GetBrightValue()
        {
            BrightnessService.Instance.GetScreenBrightness(result =>
            {
                if (result != null && result.IsSuccess)
                {
                    if (result.Data != null)
                    {
                        UpdateBrightnessValue(true, (int)result.Data.Ratio);
                        return;
                    }
                }
                // On any failure the slider and the rollback value are both forced to 50, and the
                // panel shows failure.
                UpdateBrightnessValue(false, 50);
            });
        }

        /// <summary>
        /// Both branches re-derive slider availability from the current mode string, because the
        /// mode and value replies are not ordered against each other here. For example, mode AUTO
        /// with value 80 shows 80 with the slider disabled.
        /// </summary>
        private void UpdateBrightnessValue(bool isSuccess, int value)
        {
            if (isSuccess)
            {
                ErrorUCViewMode.SetSuccess();
                this.BrightnessValue = value;
                this.RollBACKBrightValue = value;
                // 获取这个状态并改变相关UI
                this.BrightnessControlEnable = BrightnessModelStr == CommonEnum.AdjustModel.MANUALLY.ToString();
            }
            else
            {
                ErrorUCViewMode.SetFail();
                this.BrightnessValue = value;
                this.RollBACKBrightValue = value;
                // 获取这个状态并改变相关UI
                this.BrightnessControlEnable = BrightnessModelStr == CommonEnum.AdjustModel.MANUALLY.ToString();
            }
        }

        private void BrightnessModelSelectAction(object obj)
        {
            // The bound mode string is parsed back into the enum; a string that matches no member
            // sends nothing.
            if (Enum.TryParse<CommonEnum.AdjustModel>(BrightnessModelStr, out var modelEnum))
            {
                BrightnessMode mode = new BrightnessMode();
                mode.AdjustModel = modelEnum;
                SetBrightnessModel(mode);
            }
        }

        private void SetAutoInfo(object obj)
        {
            BrightnessMode mode = new BrightnessMode();
            // Always requests AUTO, whatever the bound mode string holds.
            mode.AdjustModel = CommonEnum.AdjustModel.AUTO;
            SetBrightnessModel(mode);
        }


        private void SetBrightnessModel(BrightnessMode model)
        {
            // 亮度操作
            BrightnessService.Instance.SetModel(model, result =>
            {
                // Success needs no UI change. A Lora sync error gets its own tip, while a null
                // reply or any other error gets the generic set-mode failure text.
                if (result != null)
                {
                    if (result.IsSuccess)
                        return;
                    if (result.Code == (int)ApiResultCode.LoraSyncError)
                    {
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Lora_SyncTip"), ResultType.Error);
                        return;
                    }
                }
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Brightness_SetMode_Fail"), ResultType.Error);
            });

            // The value read starts right after the mode request is sent, not from its reply, and
            // only for manual mode.
            if (model.AdjustModel == CommonEnum.AdjustModel.MANUALLY)
            {
                // 获取亮度值（下发亮度值需要成功，否则获取的还是自动亮度）
                GetBrightValue();
            }
        }

        public void GetBrightnessValue()
        {
            // Disabled first so the slider cannot be moved while the reads are pending; the
            // replies turn it back on only in manual mode.
            BrightnessControlEnable = false;
            ErrorUCViewMode.SetWorking();
            // 获取亮度模式(获取值成功并根据值设置UI可用性)  --备用
            GetBrightModel();
            GetBrightValue();
        }

        public void SetBrightnessValue()
        {
            // Uses the backing field, which already holds the truncated whole value.
            SetBrightnessValue((float)_brightnessValue);
        }

        /// <summary>
        /// 判断是否是自动模式改变可用性
        /// </summary>
        public async Task<bool> JudgingAutoModel(Action confirmAction)
        {
            // If the service does not call back within 2 seconds, the await throws
            // OperationCanceledException to the caller instead of returning false.
            using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(2)); // 设置超时时间为2秒
            var tcs = new TaskCompletionSource<bool>(); // 使用 TaskCompletionSource 管理异步方法的完成情况

            BrightnessService.Instance.GetAutoAdjustSolution(result =>
            {
                // True only when an auto schedule with at least one segment exists. Otherwise the
                // result is set to false before the modal setup dialog opens.
                if (result != null && result.IsSuccess && result.Data != null && result.Data.SegmentList.Count > 0)
                {
                    tcs.SetResult(true); // 成功时继续操作
                }
                else
                {
                    tcs.SetResult(false); // 失败时继续操作
                    ShowEnvironmentBrightnessView(confirmAction);
                }
            });

            // 使用 WaitAsync 在设定的超时时间内等待任务完成
            return await tcs.Task.WaitAsync(cts.Token);
        }

        /// <summary>
        /// 判断是否是时间模式改变可用性
        /// </summary>
        public async Task<bool> JudgingTimeModel(Action confirmAction)
        {
            using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(2)); // 设置超时时间为2秒
            var tcs = new TaskCompletionSource<bool>(); // 使用 TaskCompletionSource 管理异步方法的完成情况

            BrightnessService.Instance.GetTimesAdjustSolution(result =>
            {
                // Same flow as JudgingAutoModel, but it requires at least one timed condition and
                // opens the timed brightness dialog.
                if (result != null && result.IsSuccess && result.Data != null && result.Data.Conditions.Count > 0)
                {
                    tcs.SetResult(true); // 成功时继续操作
                }
                else
                {
                    tcs.SetResult(false); // 失败时继续操作
                    ShowOnTimeBrightView(confirmAction);
                }
            });

            // 使用 WaitAsync 在设定的超时时间内等待任务完成
            return await tcs.Task.WaitAsync(cts.Token);
        }

        private void ShowEnvironmentBrightnessView(Action confirmAction = null)
        {
            // A new dialog is built on every call, and ConfirmAction keeps the view's own value
            // when none is passed. The DataContext must be a BrightnessMappingTableVM or the cast
            // throws InvalidCastException. LoadData runs before ShowDialog because ShowDialog
            // blocks until the dialog closes.
            _environmentBrightView = new BrightnessMappingTableView();
            if (confirmAction != null)
            {
                _environmentBrightView.ConfirmAction = confirmAction;
            }
            _environmentBrightVM = (BrightnessMappingTableVM)_environmentBrightView.DataContext;
            _environmentBrightVM.LoadData();
            _environmentBrightView.ShowDialog();
        }

        private void ShowOnTimeBrightView(Action confirmAction = null)
        {
            // Same steps as ShowEnvironmentBrightnessView, applied to the timed-brightness dialog
            // and its TimeBrightnessSetVM.
            _timeBrightnessView = new TimeBrightnessSetView();
            if (confirmAction != null)
            {
                _timeBrightnessView.ConfirmAction = confirmAction;
            }
            _timeBrightnessVM = (TimeBrightnessSetVM)_timeBrightnessView.DataContext;
            _timeBrightnessVM.LoadData();
            _timeBrightnessView.ShowDialog();
        }


        public void SetBrightnessValue(float brightnessValue)
        {
            // 使用 Debounce 启动防抖操作
            _setBrightnessValueDebouncer.Debounce(
                (param, resultCallback) =>
                {
                    ProcessNextBrightnessCommand(param, resultCallback);
                },
                brightnessValue
            );
        }

        private void ProcessNextBrightnessCommand(float brightnessValue, Action callback = null)
        { 
            NLogHelper.LogInfo($"开始处理亮度值: {brightnessValue}");
            // The slider moves to the value being sent before any reply arrives, so a failure has
            // to move it back.
            BrightnessValue = brightnessValue;
            BrightnessService.Instance.SetScreenBrightness(new BrightValue((float)brightnessValue),  result =>
            {
                // Result handling runs before the completion callback, so the debouncer hears of
                // completion only after the slider and rollback value are settled.
                CheckSetScreenBrightnessResult(result, brightnessValue);
                callback?.Invoke();
            });
        }

        private void CheckSetScreenBrightnessResult(ResultData<BrightValue> result, double nextBrightnessValue)
        {
            if (result != null)
            {
                if (result.IsSuccess)
                {
                    // Written to the field directly, so RollBACKBrightValue raises no change
                    // notification and the value is not truncated.
                    _rollBACKbrightValue = nextBrightnessValue;
                    NLogHelper.LogDebug($"亮度设置成功: {nextBrightnessValue}");
                    return;
                }
                if (result.Code == (int)ApiResultCode.LoraSyncError) 
                {
                    // Example: the rollback value is 40 and the user drags to 70; if the device
                    // rejects with a Lora sync error, the slider returns to 40 and the sync tip is
                    // shown.
                    BrightnessValue = _rollBACKbrightValue;
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Lora_SyncTip"), ResultType.Error);
                    NLogHelper.LogError($"亮度设置失败 Lora_SyncTip: {nextBrightnessValue}");
                    return;
                }
            }
            // A null reply or any other error code also restores the slider and shows the generic
            // failure text.
            BrightnessValue = _rollBACKbrightValue;
            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_Brightness_Set_fail"), ResultType.Error);
            NLogHelper.LogError($"亮度设置失败: {nextBrightnessValue}");
        }
    }
}
