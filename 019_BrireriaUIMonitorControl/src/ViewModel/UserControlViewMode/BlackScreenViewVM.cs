/*
 * Shows and changes a screen's normal or black state (the OPEN or LOCK status) and its manual or
 * conditional adjust mode through ScreenStatusService. GetBlackScreenState disables the controls,
 * marks the error panel as working and reads the adjust mode. It reads the screen status only
 * after the mode read succeeds, and the status callback decides between success and failure and
 * whether the controls are re-enabled. Commands send either the status or the mode, and switching
 * to manual mode also re-reads the status. JudgingScreenTimeModel checks for timed screen-state
 * conditions and, when there are none or the query fails, opens a dialog for setting them.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using brireria.Core.Device.Control.CommonModel;
using static brireria.Core.Device.Control.CommonModel.CommonEnum;
using brireria.Core.Device.Control.ScreenStatus.Model;
using brireria.Core.Device.Model.Protocol;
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
using System.Windows.Input;
namespace Brireria.UI.MonitorControl.ViewModel.UserControlViewMode
{
    public class BlackScreenViewVM : UiDeviceSelectedViewModel
    {
        /// <summary>
        /// Both radio flags start true; only a successful status read makes them opposite.
        /// </summary>
        private bool _blackChecked = true;
        private bool _normalChecked = true;
        /// <summary>
        /// ManualState and AutoState are always set as an opposite pair in UpdateBlackScreenModel,
        /// but SetScreenInfo reads only ManualState.
        /// </summary>
        private bool _autoState = false;
        private bool _manualState = true;
        private bool _controlEnable = true;
        private ErrorUcvm _errorUCViewMode = new ErrorUcvm();
        private ICommand _buttonCommand;
        private ICommand _modeCommand;
        private ICommand _enterCommand;
        private ScreenStateTimeSetView _autoScreenStatusView = null;
        private ScreenStateTimeSetVM _autoScreenStatusVM;
        /// <summary>
        /// Set by the host view; JumpPage calls it with EnterEnum.Picture and does nothing when it
        /// is null.
        /// </summary>
        public Action<EnterEnum> NavigateAction { get; set; }
        public bool BlackChecked
        {
            get => _blackChecked;

            set => SetProperty(ref _blackChecked, value);
        }
        public bool NormalChecked
        {
            get => _normalChecked;

            set => SetProperty(ref _normalChecked, value);
        }

        public bool ManualState
        {
            get => _manualState;

            set => SetProperty(ref _manualState, value);
        }
        public bool AutoState
        {
            get => _autoState;

            set => SetProperty(ref _autoState, value);
        }


        public bool ControlEnable
        {
            get => _controlEnable;
            set => SetProperty(ref _controlEnable, value);
        }

        public ErrorUcvm ErrorUCViewMode
        {
            get => _errorUCViewMode;

            set => SetProperty(ref _errorUCViewMode, value);
        }
        public ICommand ButtonCommand => _buttonCommand ?? (_buttonCommand = new DelegateCommand<object>(
                                      SetValueCommand,
                                       (arg) => true));
        public ICommand ModeCommand => _modeCommand ?? (_modeCommand = new DelegateCommand<object>(
                                      SetModeCommand,
                                         (arg) => true));
        public ICommand EnterCommand => _enterCommand ?? (_enterCommand = new DelegateCommand<object>(
                                     JumpPage,
                                         (arg) => true));

        public BlackScreenViewVM() : base(true)
        {
            if (_errorUCViewMode != null)
            {
                _errorUCViewMode.RetryAction = RetryCommand;
            }
        }

        protected override void OnTreeItemSelectChanged(TreeItemModel model)
        {

        }

        public void GetBlackScreenState()
        {
            ControlEnable = false;
            ErrorUCViewMode.SetWorking();
            GetBlackScreenModel();
        }
        /// <summary>
        /// 自动调节屏幕状态时段是否已存在于时段方案中
        /// </summary>
        public async Task<bool> JudgingScreenTimeModel(Action confirmAction)
        {
            // The source cancels after 2 seconds, so if the callback has not completed tcs by
            // then, WaitAsync throws a cancellation exception to the caller; the finally block
            // disposes the source either way.
            CancellationTokenSource cts = new CancellationTokenSource(TimeSpan.FromSeconds(2));
            try
            {
                var tcs = new TaskCompletionSource<bool>();
                ScreenStatusService.Instance.GetTimingScreenState(result =>
                {
                    if (result != null && result.IsSuccess && result != null && result.Data != null)
                    {
                        var data = result.Data?.Conditions;
                        // The result is true only when Conditions holds at least one entry; a null
                        // or empty list counts as false.
                        if (data?.Count > 0)
                        {
                            tcs.SetResult(true);                        
                        }
                        else
                        {
                            // SetResult runs before the dialog opens, so the returned false does
                            // not depend on what the user does in the dialog; confirmAction is
                            // passed to the dialog and is not invoked here.
                            tcs.SetResult(false);
                            ShowAutoScreentView(confirmAction);
                        }
                    }
                    else
                    {
                        tcs.SetResult(false);
                        ShowAutoScreentView(confirmAction);
                    }
                });
                return await tcs.Task.WaitAsync(cts.Token);
            }
            finally
            {
                cts?.Dispose();
            }
        }

        private void GetBlackScreenModel()
        {
            ScreenStatusService.Instance.GetModel(result =>
            {
                if (result != null && result.IsSuccess && result.Data != null && result.Data != null)
                {
                    UpdateBlackScreenModel(true, result.Data.AdjustModel);
                }
                else
                {
                    // On failure the MANUALLY argument is never used, because the failure branch
                    // ignores the mode; ControlEnable stays false and no status read follows.
                    UpdateBlackScreenModel(false, AdjustModel.MANUALLY);
                }
            });
        }
        private void UpdateBlackScreenModel(bool isSuccess, AdjustModel mode)
        {
            if (isSuccess)
            {
                switch (mode)
                {
                    case AdjustModel.MANUALLY:
                        ManualState = true;
                        AutoState = false;
                        break;
                    case AdjustModel.CONDITION:
                        ManualState = false;
                        AutoState = true;
                        break;
                    // Any mode other than CONDITION is shown as manual.
                    default:
                        ManualState = true;
                        AutoState = false;
                        break;
                }
                // Chaining the status read here means the error panel reaches success only when
                // both the mode read and the status read succeed.
                GetBlackScreenValue();
            }
            else
            {
                ErrorUCViewMode.SetFail();
            }
        }
        private void GetBlackScreenValue()
        {
            ScreenStatusService.Instance.GetScreenState(result =>
            {
                if (result != null && result.IsSuccess && result.Data != null && result.Data != null)
                {
                    UpdateBlackValue(true, result.Data.Status);
                }
                else
                {
                    UpdateBlackValue(false, string.Empty);
                }
            });
        }
        private void UpdateBlackValue(bool isSuccess, string value)
        {
            if (isSuccess)
            {
                ErrorUCViewMode.SetSuccess();
                // The device status is compared with the upper-cased enum name, so it must match
                // "OPEN" exactly, case included.
                NormalChecked = value == StatusModel.OPEN.ToString().ToUpper() ? true : false;
                // BlackChecked is the inverse, so exactly one option is selected after a
                // successful read.
                BlackChecked = !NormalChecked;
                ControlEnable = true;
            }
            else
            {
                ErrorUCViewMode.SetFail();
                // The failure path passes an empty string, so NormalChecked becomes false while
                // BlackChecked keeps its old value, and the controls stay disabled.
                NormalChecked = value == StatusModel.OPEN.ToString().ToUpper() ? true : false;
                ControlEnable = false;
            }
        }
        private void SetScreenInfo()
        {
            ScreenStatusMode model = new ScreenStatusMode();
            // ManualState true sends MANUALLY, and false sends CONDITION.
            if (ManualState)
            {
                model.AdjustModel = AdjustModel.MANUALLY;
            }
            else
            {
                model.AdjustModel = AdjustModel.CONDITION;
            }
            SetBlackScreenModel(model);

        }
        private void SetBlackScreenModel(ScreenStatusMode model)
        {
            ScreenStatusService.Instance.SetModel(model, result =>
            {
                if (result == null || !result.IsSuccess)
                {
                    ResultBox.Instance.ShowResult("屏幕状态切换失败", ResultType.Error);
                }
            });
            // The status re-read is started right after SetModel is called, not from its callback,
            // so it runs whether or not the mode change succeeded; its callback re-enables the
            // controls on success.
            if (model.AdjustModel == AdjustModel.MANUALLY)
            {
                GetBlackScreenValue();
            }

        }

        private void SetBlackScreenValue()
        {
            ScreenStatusData model = new ScreenStatusData();
            // The status is sent as the upper-cased enum name, the same form UpdateBlackValue
            // compares against when it reads the status back.
            if (NormalChecked)
            {
                model.Status = StatusModel.OPEN.ToString().ToUpper();
            }
            else
            {
                model.Status = StatusModel.LOCK.ToString().ToUpper();
            }
            ScreenStatusService.Instance.SetScreenState(model, result =>
            {
                if (result == null || !result.IsSuccess)
                {
                    ResultBox.Instance.ShowResult("屏幕状态下发失败", ResultType.Error);
                }
            });
        }
        private void RetryCommand()
        {
            // Retry repeats the whole mode-then-status read chain from the start.
            GetBlackScreenState();
        }
        private void SetValueCommand(object obj)
        {
            SetBlackScreenValue();
        }
        private void SetModeCommand(object obj)
        {
            SetScreenInfo();
        }

        private void JumpPage(object obj)
        {
            if (NavigateAction != null)
            {
                NavigateAction(EnterEnum.Picture);
            }
        }
        private void ShowAutoScreentView(Action confirmAction = null)
        {
            // A new view is created on each call and replaces the previous one in the fields.
            _autoScreenStatusView = new ScreenStateTimeSetView();
            if (confirmAction != null)
            {
                _autoScreenStatusView.ConfirmAction = confirmAction;
            }

            // The view's DataContext must be a ScreenStateTimeSetVM, because the cast throws
            // otherwise; LoadData runs before ShowDialog, which is modal and returns only when the
            // dialog closes.
            _autoScreenStatusVM = (ScreenStateTimeSetVM)_autoScreenStatusView.DataContext;
            _autoScreenStatusVM.LoadData();
            _autoScreenStatusView.ShowDialog();
        }

    }
}
