/*
 * Gives the business layer power control of one selected device: power-on mode, relays, power
 * boards and label policies. A single shared instance holds the device chosen by SetDeviceModel
 * and the power repository built from it; before that call every request is dropped and no
 * callback runs. Most methods forward straight to the repository, but the relay and delay-time
 * methods adapt types both ways: they wrap a single value into the list or object the repository
 * expects, and unwrap the reply into a single RelayPower or int while copying its status fields.
 */
using Brireria.Base.Log;
using Brireria.Bll.Model.Device;
using brireria.Core.Device;
using Brireria.Core.Device.Control.Power.Model;
using Brireria.Core.Device.Control.Power;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;
using System;
using System.Collections.Generic;

namespace Brireria.Bll.Device.Control
{
    /// <summary>
    /// 开关机控制
    /// </summary>
    public class PowerService
    {
        /// <summary>
        /// Eagerly created sole instance; the device and repository it holds are shared by all
        /// callers.
        /// </summary>
        private static readonly PowerService _instance = new PowerService();
        private IPowerRepository _powerRepository;
        /// <summary>
        /// Kept so GetPowerConfig can read cached configuration of the same device the repository
        /// talks to.
        /// </summary>
        private DeviceModel _deviceModel;

        public static PowerService Instance
        {
            get { return _instance; }
        }

        private PowerService()
        {
        }

        /// <summary>
        /// Only tree items that are device nodes select a device; any other TreeItemModel,
        /// including null, is ignored and the earlier device stays selected.
        /// </summary>
        public void SetDeviceModel(TreeItemModel treeItemModel)
        {
            if (treeItemModel is TreeDeviceItemModel deviceItem)
            {
                NLogHelper.LogInfo("设置设备的电源参数：" + deviceItem.Name);
                this._deviceModel = deviceItem.DeviceModel;
                // Each selection builds a new repositories object and keeps only its power
                // repository, replacing the one from any earlier device.
                DeviceControlRepositories DeviceControlRepositories = new DeviceControlRepositories(_deviceModel);
                _powerRepository = DeviceControlRepositories.PowerRepository;
            }
        }

        /// <summary>
        /// 获取电源管理配置
        /// </summary>
        /// <returns></returns>
        public PowerManager GetPowerConfig()
        {
            // Reads configuration already held on the device model instead of querying the device;
            // yields null when no device has been selected or its SFConfig is null.
            return _deviceModel?.SFConfig?.ConfigInfo.PowerManager;
        }

        #region 电源控制

        /// <summary>
        /// 获取开机模式
        /// </summary>
        /// <param name="onResult"></param>
        public void GetPowerMode(Action<ResultData<PowerMode>> onResult)
        {
            _powerRepository?.GetPowerMode(onResult);
        }

        /// <summary>
        /// 设置开机模式
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="onResult"></param>
        public void SetPowerMode(PowerMode mode, Action<ResultData<PowerMode>> onResult)
        {
            _powerRepository?.SetPowerMode(mode, onResult);
        }

        #endregion

        #region 继电器

        /// <summary>
        /// 获取继电器信息
        /// </summary>
        /// <param name="onResult"></param>
        public void GetRelayPowerInfo(Action<ResultData<RelayPower>> onResult)
        {
            _powerRepository?.GetRelayPowerInfo(result =>
            {
                // Builds a new result with the same Code, OriginalMessage, OriginalData and Sn,
                // because the repository reply carries a RelayPowerInfo list while callers expect
                // one RelayPower.
                var resultOut = new ResultData<RelayPower>(result.Code)
                {
                    OriginalMessage = result.OriginalMessage,
                    OriginalData = result.OriginalData,
                    Sn = result.Sn,
                };
                // Only the first relay is passed on: for a reply listing relays A and B the caller
                // receives only A, and with null data or an empty list Data stays unset, so
                // callers must check Code rather than assume Data is filled.
                if (result.Data != null && result.Data.RelayStatus.Count > 0)
                {
                    resultOut.Data = result.Data.RelayStatus[0];
                }
                onResult?.Invoke(resultOut);
            });
        }

        /// <summary>
        /// 设置继电器标签
        /// </summary>
        /// <param name="lable"></param>
        /// <param name="onResult"></param>
        public void SetRelayPowerLable(RelayPower lable, Action<ResultData<RelayPower>> onResult)
        {
            // The single label goes into the RelayStatus list of a new RelayPowerInfo, the shape
            // the repository setter takes.
            RelayPowerInfo info = new RelayPowerInfo();
            info.RelayStatus.Add(lable);

            _powerRepository?.SetRelayPowerLable(info, result =>
            {
                var resultOut = new ResultData<RelayPower>(result.Code)
                {
                    OriginalMessage = result.OriginalMessage,
                    OriginalData = result.OriginalData,
                    Sn = result.Sn,
                };
                // The reply is narrowed the same way as in GetRelayPowerInfo, keeping only its
                // first entry.
                if (result.Data != null && result.Data.RelayStatus.Count > 0)
                {
                    resultOut.Data = result.Data.RelayStatus[0];
                }
                onResult?.Invoke(resultOut);
            });
        }

        /// <summary>
        /// 设置继电器开关控制
        /// </summary>
        /// <param name="statu"></param>
        /// <param name="onResult"></param>
        public void SetRelayPowerInfo(RelayPower statu, Action<ResultData<RelayPower>> onResult)
        {
            // This repository setter takes a plain list of RelayPower, so the status is wrapped in
            // a one-item list rather than a RelayPowerInfo.
            List<RelayPower> infos = new List<RelayPower>();
            infos.Add(statu);

            _powerRepository?.SetRelayPowerInfo(infos, result =>
            {
                var resultOut = new ResultData<RelayPower>(result.Code)
                {
                    OriginalMessage = result.OriginalMessage,
                    OriginalData = result.OriginalData,
                    Sn = result.Sn,
                };
                // Here the reply's Data is itself the list, so its first element is taken
                // directly; an empty list leaves Data unset.
                if (result.Data != null && result.Data.Count > 0)
                {
                    resultOut.Data = result.Data[0];
                }
                onResult?.Invoke(resultOut);
            });
        }

        /// <summary>
        /// 获取继电器供电策略
        /// </summary>
        /// <param name="onResult"></param>
        public void GetRelayPowerPolicy(Action<ResultData<RelayPowerPolicy>> onResult)
        {
            _powerRepository?.GetRelayPowerPolicy(onResult);
        }

        /// <summary>
        /// 设置继电器供电策略
        /// </summary>
        /// <param name="policy"></param>
        /// <param name="onResult"></param>
        public void SetRelayPowerPolicy(List<ConditionForRelay> policy, Action<ResultData<List<ConditionForRelay>>> onResult)
        {
            _powerRepository?.SetRelayPowerPolicy(policy, onResult);
        }

        #endregion

        #region 功率板
        /// <summary>
        /// 获取功能板延时时间
        /// </summary>
        /// <param name="onResult"></param>
        public void GetFunDelayTime(Action<ResultData<int>> onResult)
        {
            _powerRepository?.GetFunDelayTime(result =>
            {
                var resultOut = new ResultData<int>(result.Code)
                {
                    OriginalMessage = result.OriginalMessage,
                    OriginalData = result.OriginalData,
                    Sn = result.Sn,
                };
                // Unwraps the delay object to its int Value, so a reply with Value 30 reaches the
                // caller as Data 30; when Data is null the int stays at its default 0, and a
                // missing reply and a real zero delay differ only by Code.
                if (result.Data!=null)
                {
                    resultOut.Data = result.Data.Value;
                }
                onResult?.Invoke(resultOut);
            });
        }

        /// <summary>
        /// 设置功能板延时时间
        /// </summary>
        /// <param name="time"></param>
        /// <param name="onResult"></param>
        public void SetFunDelayTime(int time, Action<ResultData<int>> onResult)
        {
            // The int is wrapped in a FunctionDelayTime because the repository setter takes that
            // type; the reply is unwrapped exactly as in GetFunDelayTime.
            FunctionDelayTime value = new ()
            {
                Value = time
            };
            _powerRepository?.SetFunDelayTime(value, result =>
            {
                var resultOut = new ResultData<int>(result.Code)
                {
                    OriginalMessage = result.OriginalMessage,
                    OriginalData = result.OriginalData,
                    Sn = result.Sn,
                };
                if (result.Data != null)
                {
                    resultOut.Data = result.Data.Value;
                }
                onResult?.Invoke(resultOut);
            });
        }

        /// <summary>
        /// 获取功能板信息
        /// </summary>
        /// <param name="onResult"></param>
        public void GetFunpowerInfo(Action<ResultData<FunPowerInfo>> onResult)
        {
            _powerRepository?.GetFunpowerInfo(onResult);
        }

        /// <summary>
        /// 设置功能板供电状态和标签（未拼接）
        /// </summary>
        /// <param name="dataSet"></param>
        /// <param name="onResult"></param>
        public void SetFunpowerInfo(List<FunPowerDataForSet> dataSet, Action<ResultData<List<FunPowerDataForSet>>> onResult)
        {
            _powerRepository?.SetFunpowerInfo(dataSet, onResult);
        }

        /// <summary>
        /// 设置功率板标签（通过功率索引）
        /// </summary>
        /// <param name="dataSet"></param>
        /// <param name="onResult"></param>
        public void SetFunPowerLable(List<FunPowerLableSet> dataSet, Action<ResultData<List<FunPowerLableSet>>> onResult)
        {
            _powerRepository?.SetFunPowerLable(dataSet, onResult);
        }

        /// <summary>
        /// 设置功率板供电状态和标签（通过功率索引）
        /// </summary>
        /// <param name="dataSet"></param>
        /// <param name="onResult"></param>
        public void SetFunPowerInfoByPowerIndex(List<FunPowerInfoSet> dataSet, Action<ResultData<List<FunPowerInfoSet>>> onResult)
        {
            _powerRepository?.SetFunPowerInfoByPowerIndex(dataSet, onResult);
        }

        /// <summary>
        /// 获取功率板状态（拼接在本地后的状态）
        /// </summary>
        /// <param name="onResult"></param>
        public void GetFunPowerInfoFromLCT(Action<ResultData<FunPowerInfoForLCT>> onResult)
        {
            _powerRepository?.GetFunPowerInfoFromLCT(onResult);
        }

        /// <summary>
        /// 设置功率板标签（拼接在本地后的状态）
        /// </summary>
        /// <param name="infoLCT"></param>
        /// <param name="onResult"></param>
        public void SetFunPowerLable(FunPowerInfoForLCT infoLCT, Action<ResultData<FunPowerInfoForLCT>> onResult)
        {
            // This overload takes and returns the locally spliced LCT view, while the list
            // overload above addresses boards by power index.
            _powerRepository?.SetFunPowerLable(infoLCT, onResult);
        }

        /// <summary>
        /// 获取功率板供电策略
        /// </summary>
        /// <param name="onResult"></param>
        public void GetFunpowerPolicy(Action<ResultData<FunPowerPolicy>> onResult)
        {
            _powerRepository?.GetFunpowerPolicy(onResult);
        }

        /// <summary>
        /// 设置功率板供电策略
        /// </summary>
        /// <param name="policy"></param>
        /// <param name="onResult"></param>
        public void SetFunPowerPolicy(List<FunPowerCondition> policy, Action<ResultData<List<FunPowerCondition>>> onResult)
        {
            _powerRepository?.SetFunPowerPolicy(policy, onResult);
        }
        #endregion

        #region 标签配置(功率板\继电器)

        /// <summary>
        /// 获取标签配置策略
        /// </summary>
        /// <param name="onResult"></param>
        public void GetPowerLabelConfigPolicy(Action<ResultData<PowerLabelConfigPolicy>> onResult)
        {
            _powerRepository?.GetPowerLabelConfigPolicy(onResult);
        }

        /// <summary>
        /// 设置标签配置策略
        /// </summary>
        /// <param name="dataSet"></param>
        /// <param name="onResult"></param>
        public void SetPowerLabelConfigPolicy(PowerLabelConfigPolicy dataSet, Action<ResultData<PowerLabelConfigPolicy>> onResult)
        {
            _powerRepository?.SetPowerLabelConfigPolicy(dataSet, onResult);
        }
        #endregion
    }
}
