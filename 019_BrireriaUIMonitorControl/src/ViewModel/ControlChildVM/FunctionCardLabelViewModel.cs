/*
 * Collects a relay power label name and per-card route labels, then on Confirm writes them to the
 * device through PowerService. SetLables awaits the relay label write first. It writes the
 * function-card labels only after that succeeds, and only when IsSupportFunPowerLable is true and
 * the collection has rows. Both service calls take callbacks, so SetRelayPowerLable and
 * SetFunPowerLable wrap each callback in a TaskCompletionSource to make the steps awaitable in
 * order. Each failure shows its own error message and ends the sequence with IsSetSucceed false.
 */
using brireria.Core.Device.Model.Protocol;
using Brireria.Bll.Device.Control;
using Brireria.Core.Device.Control.Power.Model;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.MonitorControl.View.UserControlView.ControlChildView;
using Microsoft.Practices.Composite.Presentation.Commands;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Brireria.Base.Uitls.Models;
using System.Net.NetworkInformation;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Brireria.UI.MonitorControl.Models;
using Brireria.Base.Utils.Helper;

namespace Brireria.UI.MonitorControl.ViewModel.ControlChildVM
{
    public class FunctionCardLabelViewModel : ViewModelBase
    {
        private string _relayPowerName;

       /// <summary>
       /// Created empty in the constructor, so FunctionCardPowerLabelModels is non-null unless the
       /// setter is given null.
       /// </summary>
       public ObservableCollection<FunctionCardPowerLabelModel> _functionCardPowerLabelModels;


        

        public string RelayPowerName
        {
            get
            {
                return _relayPowerName;
            }
            set
            {
                SetProperty(ref _relayPowerName, value, true, "RelayPowerName");
            }
        }

    
        /// <summary>
        /// 功能卡标签组成员
        /// </summary>
        public ObservableCollection<FunctionCardPowerLabelModel> FunctionCardPowerLabelModels
        {
            get
            {
                return _functionCardPowerLabelModels;
            }

            set
            {
                // Replacing the whole collection raises a change notification for this property.
                // Adds and removes inside the collection are reported by ObservableCollection
                // itself.
                _functionCardPowerLabelModels = value;
                RaisePropertyChanged("FunctionCardPowerLabelModels");
            }

        }


       
        private bool _isSupportFunPowerLable;

        /// <summary>
        /// 是否支持功能板标签设置
        /// </summary>
        public bool IsSupportFunPowerLable
        {
            get
            {
                return _isSupportFunPowerLable;
            }
            set
            {
                SetProperty(ref _isSupportFunPowerLable, value, true, "IsSupportFunPowerLable");
            }
        }

        public FunctionCardLabelViewModel()
        {
            _functionCardPowerLabelModels= new ObservableCollection<FunctionCardPowerLabelModel>();
        }

        public ICommand Confirm => new DelegateCommand<object>(OnConfirm);
        public bool IsSetSucceed;

        private void OnConfirm(object obj)
        {
            // A null or empty name is rejected here with an error message, so neither label kind
            // is sent.
            if (string.IsNullOrEmpty(RelayPowerName))
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_PowerLableIsNullTip"), ResultType.Error, 3);
                return;
            }

            SetLables();
        }



        async Task SetLables()
        {
            // Reset first so that a failed run leaves false rather than the previous run's result.
            IsSetSucceed=false;
            if (!await SetRelayPowerLable())
            {
                return;
            }

            // When function-card labels are unsupported or there are no rows, this step is skipped
            // and the run still ends with IsSetSucceed true.
            if (IsSupportFunPowerLable&&FunctionCardPowerLabelModels.Count>0)
            {
                if (!await SetFunPowerLable())
                {
                    return;
                }
            }
            
            IsSetSucceed = true;
        }


        public Task<bool> SetRelayPowerLable()
        {
            // Turns the callback into an awaitable Task<bool>: true for a successful result, or
            // false after showing an error for a null or unsuccessful one.
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            // Only Name is set on the RelayPower sent to the service.
            var relayPowerData = new RelayPower();
            relayPowerData.Name = RelayPowerName;
            PowerService.Instance.SetRelayPowerLable(relayPowerData, (result) =>
            {
                if (result == null||!result.IsSuccess)
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_RelayPowerLableFailedTip"), ResultType.Error, 3);
                    tcs.SetResult(false);
                }
                else
                {
                    tcs.SetResult(true);   
                }
               
            });

            return tcs.Task;
        }

        public Task<bool> SetFunPowerLable()
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            var functionCardPowerLabelModels = FunctionCardPowerLabelModels;
            List<FunPowerLableSet> funPowerLableSets = new List<FunPowerLableSet>();
            // Each label row becomes one FunPowerLableSet addressed by its ConnectIndex and
            // PortIndex, with eight entries: PowerIndex 0 to 7 carry Route1Name to Route8Name. For
            // example, two rows produce two sets with sixteen OnePowerLable entries in total.
            foreach (var item in functionCardPowerLabelModels)
            {
                FunPowerLableSet funPowerLableSet = new FunPowerLableSet();
                funPowerLableSet.ConnectIndex = item.ConnectIndex;
                funPowerLableSet.PortIndex = item.PortIndex;
                funPowerLableSet.powerBeanList = new List<OnePowerLable>();
           
                funPowerLableSet.powerBeanList.Add(new OnePowerLable() { PowerIndex = 0, PowerType=item.Route1Name });
                funPowerLableSet.powerBeanList.Add(new OnePowerLable() { PowerIndex = 1, PowerType = item.Route2Name });
                funPowerLableSet.powerBeanList.Add(new OnePowerLable() { PowerIndex = 2, PowerType = item.Route3Name });
                funPowerLableSet.powerBeanList.Add(new OnePowerLable() { PowerIndex = 3, PowerType = item.Route4Name });
                funPowerLableSet.powerBeanList.Add(new OnePowerLable() { PowerIndex = 4, PowerType = item.Route5Name });
                funPowerLableSet.powerBeanList.Add(new OnePowerLable() { PowerIndex = 5, PowerType = item.Route6Name });
                funPowerLableSet.powerBeanList.Add(new OnePowerLable() { PowerIndex = 6, PowerType = item.Route7Name });
                funPowerLableSet.powerBeanList.Add(new OnePowerLable() { PowerIndex = 7, PowerType = item.Route8Name });
                funPowerLableSets.Add(funPowerLableSet);
            }
            // All sets go in one request, so a single failure reports one error for the whole
            // collection.
            PowerService.Instance.SetFunPowerLable(funPowerLableSets, (result) =>
            {
                if (result == null||!result.IsSuccess)
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_FunPowerLableFailedTip"), ResultType.Error, 3);
                    tcs.SetResult(false);
                }else
                {
                    tcs.SetResult(true);
                }
               
            });

            return tcs.Task;
        }
    }
}
