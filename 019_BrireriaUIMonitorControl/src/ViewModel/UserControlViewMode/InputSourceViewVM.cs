/*
 * Backs an input source panel: it starts loading the source mode, navigates to the input source
 * page through NavigateAction when EnterCommand runs, and decides whether auto-switch conditions
 * exist. JudgingAutoModel queries either the HDMI configuration (version V1) or the video policy
 * (other versions). It returns true when the reply has at least one condition; otherwise it
 * returns false and opens the time view with the caller's confirm action.
 */
using Brireria.Base.Uitls.Models;
using Brireria.Bll.Device.Control;
using Brireria.Base.Log;
using brireria.Core.Device.Control.VideoSource.Model;
using brireria.Core.Device.Model.Protocol;
using Brireria.UI.MonitorControl.Models;
using Brireria.UI.MonitorControl.View;
using System.Windows;
using Microsoft.Practices.Composite.Presentation.Commands;
using System.Windows.Input;

namespace Brireria.UI.MonitorControl.ViewModel.UserControlViewMode
{
    public class InputSourceViewVM : ViewModelBase
    {
        private InputSourceBase _inputSourceInfo = new InputSourceBase();
        public InputSourceBase InputSourceInfo
        {
            get { return _inputSourceInfo; }
            set
            {
                SetProperty(ref _inputSourceInfo, value);
            }
        }

        private ICommand _enterCommand;
        public ICommand EnterCommand
        {
            get { return _enterCommand ?? (_enterCommand = new DelegateCommand<object>(JumpPageCommand, arg => true)); }
        }

        public Action<EnterEnum> NavigateAction { get; set; }

        public void GetInputSourceInfo()
        {
            // The controls are disabled and the error view is set to working before the mode
            // request starts.
            InputSourceInfo.ControlEnable = false;
            InputSourceInfo.ErrorUCViewMode.SetWorking();
            InputSourceInfo.GetInputSourceMode(true);
        }

        public async Task<bool> JudgingAutoModel(Action confirmAction)
        {
            // Completed only from the service callback; there is no timeout, so the returned task
            // stays pending until the service replies.
            var tcs = new TaskCompletionSource<bool>();

            if (InputSourceInfo.Version == InputSourceVersion.V1)
            {
                VideoSourceService.Instance.GetHDMIConfig(result =>
                {
                    if (result is not null && result.IsSuccess)
                    {
                        // If Data is null, ?. yields a null count, which compares false with > 0
                        // and falls through to the false path.
                        if (result.Data?.Conditions.Count > 0)
                        {
                            tcs.SetResult(true);
                            return;
                        }
                    }
                    // The false path sets the result and also opens the time view, so the caller
                    // gets false and sees the view.
                    tcs.SetResult(false);  // 未查询到数据，说明不是Auto模式
                    InputSourceInfo.ShowTimeView(confirmAction);
                });
            }
            else
            {
                // The non-V1 path reads the lower-case conditions property of the policy data but
                // otherwise mirrors the V1 branch.
                VideoSourceService.Instance.GetVideoPolicy(result =>
                {
                    if (result is not null && result.IsSuccess)
                    {
                        if (result.Data?.conditions.Count > 0)
                        {
                            tcs.SetResult(true);
                            return;
                        }
                    }
                    tcs.SetResult(false);
                    InputSourceInfo.ShowTimeView(confirmAction);
                });
            }

            return await tcs.Task;
        }

        private void JumpPageCommand(object obj)
        {
            // Does nothing when no NavigateAction has been assigned.
            NavigateAction?.Invoke(EnterEnum.InputSource);
        }

    }
}
