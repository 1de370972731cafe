/*
 * Holds a delay time bound from the view and, when Confirm runs, sends it through
 * PowerService.Instance.SetFunDelayTime. The service callback records the outcome in IsSetSucceed
 * and shows a success or failure message, passing 3 to ShowResult in both cases.
 */
using brireria.Core.Device.Model.Protocol;
using Brireria.Bll.Device.Control;
using Brireria.Core.Device.Control.Power.Model;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.MonitorControl.ViewModel.UserControlViewMode;
using Microsoft.Practices.Composite.Presentation.Commands;
using System.Windows.Input;
using Brireria.Base.Utils.Helper;
namespace Brireria.UI.MonitorControl.ViewModel.ControlChildVM
{
    public class DelayTimeViewModel : PowerCommonViewModel
    {
        private int _delayTime;

        public int DelayTime
        {
            get
            {
                return _delayTime;
            }
            set
            {
                SetProperty(ref _delayTime, value, true, "DelayTime");
            }
        }
        /// <summary>
        /// Keeps its previous value until the service callback runs; a null result or one whose
        /// IsSuccess is false sets it to false.
        /// </summary>
        public bool IsSetSucceed;
        /// <summary>
        /// The expression body creates a new DelegateCommand each time the property is read.
        /// </summary>
        public ICommand Confirm => new DelegateCommand<object>(OnConfirm);

        private void OnConfirm(object obj)
        {
           SetFunDelayTime();
        }

      

        private void SetFunDelayTime()
        {
            PowerService.Instance.SetFunDelayTime(DelayTime, (result) =>
            {
                if (result == null || !result.IsSuccess)
                {
                    IsSetSucceed = false;
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_SetFailedTip"), ResultType.Error, 3);
                    return;
                }

                IsSetSucceed = true;
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_SetSuccessTip"), ResultType.Success, 3);

            });
        }
    }

    }
