/*
 * Serves virtual devices with a power repository that never contacts a device. Every call finishes
 * at once by passing the caller's callback and a success result to the inherited ToUiThread.
 * Getters return newly built models; only the relay info getter fills in data, one localized
 * entry. Setters hand their own argument back as the result and store nothing, so a later get
 * never reflects an earlier set. The constructor only passes the DeviceModel on to the base class.
 */
using Brireria.Base.Utils.Helper;
using Brireria.Core.Device.Control.Power.Model;
using brireria.Core.Device.Control;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;
using System;
using System.Collections.Generic;

namespace Brireria.Core.Device.Control.Power
{
    public class DemoPowerRepository : BaseRepository, IPowerRepository
    {
        public DemoPowerRepository(DeviceModel deviceModel) : base(deviceModel)
        {
        }

        public void GetPowerMode(Action<ResultData<PowerMode>> onResult)
        {
            // A new PowerMode leaves Mode at the int default, so the demo always reports mode 0.
            ToUiThread(onResult, ResultData<PowerMode>.Success(
                new PowerMode()
            ));
        }
        public void SetPowerMode(PowerMode mode, Action<ResultData<PowerMode>> onResult)
        {
            // Returns the requested mode as if the device had applied it. The value is not kept,
            // so GetPowerMode still reports 0 afterwards.
            ToUiThread(onResult, ResultData<PowerMode>.Success(
                mode
            ));
        }


        public void GetRelayPowerInfo(Action<ResultData<RelayPowerInfo>> onResult)
        {
            // Supplies exactly one relay so a screen has something to list. Its name is looked up
            // from resources under the key Control_ScreenPower, and its fields are set to Status 1
            // and PowerIndex -1.
            ToUiThread(onResult, ResultData<RelayPowerInfo>.Success(
                new RelayPowerInfo()
                {
                    RelayStatus = new List<RelayPower> { new RelayPower() { Name = ResourceDictionaryManager.GetResource("Control_ScreenPower"), Status = 1, PowerIndex = -1 } }
                }
            ));
        }
        /// <summary>
        /// Hands the whole RelayPowerInfo back unchanged. Names and statuses sent here do not
        /// appear in later GetRelayPowerInfo calls, which always rebuild the single fixed entry.
        /// </summary>
        public void SetRelayPowerLable(RelayPowerInfo lable,Action<ResultData<RelayPowerInfo>> onResult)
        {
            ToUiThread(onResult, ResultData<RelayPowerInfo>.Success(
                lable
            ));
        }
        /// <summary>
        /// Returns the same list instance the caller passed, not a copy, so the caller sees its own
        /// objects in the result.
        /// </summary>
        public void SetRelayPowerInfo(List<RelayPower> statu,Action<ResultData<List<RelayPower>>> onResult)
        {
            ToUiThread(onResult, ResultData<List<RelayPower>>.Success(
                statu
            ));
        }

        public void GetRelayPowerPolicy(Action<ResultData<RelayPowerPolicy>> onResult)
        {
            // Default-constructed, so the result holds whatever defaults RelayPowerPolicy sets and
            // none of the conditions passed to SetRelayPowerPolicy.
            ToUiThread(onResult, ResultData<RelayPowerPolicy>.Success(
                new RelayPowerPolicy()
            ));
        }
        public void SetRelayPowerPolicy(List<ConditionForRelay> policy, Action<ResultData<List<ConditionForRelay>>> onResult)
        {
            ToUiThread(onResult, ResultData<List<ConditionForRelay>>.Success(
                policy
            ));
        }
        public void GetFunDelayTime(Action<ResultData<FunctionDelayTime>> onResult)
        {
            ToUiThread(onResult, ResultData<FunctionDelayTime>.Success(
                new FunctionDelayTime()
            ));
        }
        public void SetFunDelayTime(FunctionDelayTime time, Action<ResultData<FunctionDelayTime>> onResult)
        {
            ToUiThread(onResult, ResultData<FunctionDelayTime>.Success(
                time
            ));
        }

        public void GetFunpowerInfo(Action<ResultData<FunPowerInfo>> onResult)
        {
            ToUiThread(onResult, ResultData<FunPowerInfo>.Success(
                new FunPowerInfo()
            ));
        }
        /// <summary>
        /// Returns the caller's list as is; nothing is switched or recorded.
        /// </summary>
        public void SetFunpowerInfo(List<FunPowerDataForSet> dataSet,Action<ResultData<List<FunPowerDataForSet>>> onResult)
        {
            ToUiThread(onResult, ResultData<List<FunPowerDataForSet>>.Success(
dataSet
            ));
        }
        public void SetFunPowerLable(List<FunPowerLableSet> dataSet, Action<ResultData<List<FunPowerLableSet>>> onResult)
        {
            ToUiThread(onResult, ResultData<List<FunPowerLableSet>>.Success(
dataSet
            ));
        }
        /// <summary>
        /// Returns the caller's list as is; nothing is switched or recorded.
        /// </summary>
        public void SetFunPowerInfoByPowerIndex(List<FunPowerInfoSet> dataSet, Action<ResultData<List<FunPowerInfoSet>>> onResult)
        {
            ToUiThread(onResult, ResultData<List<FunPowerInfoSet>>.Success(
                dataSet
            ));
        }
        public void GetFunPowerInfoFromLCT(Action<ResultData<FunPowerInfoForLCT>> onResult)
        {
            ToUiThread(onResult, ResultData<FunPowerInfoForLCT>.Success(
                new FunPowerInfoForLCT()
            ));
        }
        /// <summary>
        /// The overload is chosen by argument type: a FunPowerInfoForLCT lands here, and a
        /// List&lt;FunPowerLableSet&gt; goes to the other SetFunPowerLable.
        /// </summary>
        public void SetFunPowerLable(FunPowerInfoForLCT infoLCT, Action<ResultData<FunPowerInfoForLCT>> onResult)
        {
            ToUiThread(onResult, ResultData<FunPowerInfoForLCT>.Success(
                infoLCT
            ));
        }
        public void GetFunpowerPolicy(Action<ResultData<FunPowerPolicy>> onResult)
        {
            ToUiThread(onResult, ResultData<FunPowerPolicy>.Success(
                new FunPowerPolicy()
            ));
        }
        public void SetFunPowerPolicy(List<FunPowerCondition> policy, Action<ResultData<List<FunPowerCondition>>> onResult)
        {
            ToUiThread(onResult, ResultData<List<FunPowerCondition>>.Success(
                policy
            ));
        }
        public void GetPowerLabelConfigPolicy(Action<ResultData<PowerLabelConfigPolicy>> onResult)
        {
            ToUiThread(onResult, ResultData<PowerLabelConfigPolicy>.Success(
                new PowerLabelConfigPolicy()
            ));
        }
        public void SetPowerLabelConfigPolicy(PowerLabelConfigPolicy policy, Action<ResultData<PowerLabelConfigPolicy>> onResult)
        {
            ToUiThread(onResult, ResultData<PowerLabelConfigPolicy>.Success(
                policy
            ));
        }
    }
}
