/*
 * A standalone power panel that is itself a PowerCommonViewModel and drives an ErrorUcvm through
 * its working, failed and success states. GetPowerInfo takes the config from PowerService and
 * clears the button list. It then awaits GetMode, relay info and function info as the config
 * allows; the first failure marks the error view failed and stops. The error view's retry action
 * runs GetPowerInfo again, and EnterCommand only asks NavigateAction to open the power page.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Bll.Device.Control;
using Brireria.UI.Common.View;
using Brireria.UI.MonitorControl.Models;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Brireria.UI.MonitorControl.ViewModel.UserControlViewMode
{
    public class PowerViewMode : PowerCommonViewModel
    {
        private ErrorUcvm _errorUCViewMode;

        public Action<EnterEnum> NavigateAction { get; set; }

        private bool _enable = true;
        public bool Enable
        {
            get { return _enable; }
            set { SetProperty(ref _enable, value); }
        }

        public ErrorUcvm ErrorUCViewMode
        {
            get { return _errorUCViewMode; }
            set { SetProperty(ref _errorUCViewMode, value); }
        }

        public PowerViewMode()
        {
            _errorUCViewMode = new ErrorUcvm();
            _errorUCViewMode.RetryAction = new Action(RetryCommand);
        }

        private ICommand _enterCommand;

        public ICommand EnterCommand
        {
            // Cached, so the same command instance is returned on every read, unlike the commands
            // below.
            get { return _enterCommand ?? (_enterCommand = new DelegateCommand<object>(JumpPage, (arg) => true)); }
        }

        public ICommand ModeSwitch
        {
            get { return new DelegateCommand<string>(OnModeSwitch); }
        }

        public ICommand OpenCommand
        {
            get { return new DelegateCommand<PowerButtonModel>(OnOpenCommand); }
        }

        public ICommand CloseCommand
        {
            get { return new DelegateCommand<PowerButtonModel>(OnCloseCommand); }
        }


        private bool _isLoading;

        /// <summary>
        /// Overlapping calls return at once, and every exit path clears _isLoading. A null config
        /// keeps the previous PowerConfig; if none was ever set, the relay and function steps are
        /// skipped.
        /// </summary>
        public async Task GetPowerInfo()
        {
            if (_isLoading)
            {
                return;
            }

            _isLoading = true;
            if (PowerService.Instance.GetPowerConfig() is { } powerConfig)
            {
                PowerConfig = powerConfig;
            }

            // Controls stay disabled until every step succeeds; after a failure, Enable remains
            // false.
            Enable = false;
            _errorUCViewMode.SetWorking();
            PowerButtonModels.Clear();
            if (!await GetMode())
            {
                _isLoading = false;
                _errorUCViewMode.SetFail();
                return;
            }

            if (PowerConfig is { RelayPower: true })
            {
                if (!await GetRelayPowerInfo())
                {
                    _isLoading = false;
                    _errorUCViewMode.SetFail();
                    return;
                }
            }

            if (PowerConfig is { FunctionPower: true })
            {
                if (!await GetFunPowerInfo())
                {
                    _isLoading = false;
                    _errorUCViewMode.SetFail();
                    return;
                }
            }

            Enable = true;
            _errorUCViewMode.SetSuccess();
            _isLoading = false;
        }


        private void RetryCommand()
        {
            GetPowerInfo();
        }

        private void JumpPage(object obj)
        {
            NavigateAction?.Invoke(EnterEnum.Power);
        }
    }
}
