/*
 * Backs the power repository with a real device by turning each call into a GetAsync or PostAsync
 * through the shared GatewayProtocol instance. Each request goes to a fixed path and is addressed
 * by the DeviceModel given to the constructor. Setters send their argument, and most of them post
 * to the same path their matching getter reads, so the pair reads and writes one resource. Every
 * request's result is forwarded unchanged to the caller's callback. No other state is kept.
 */
using Brireria.Core.Device.Control.Power.Model;
using brireria.Core.Device.Control;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;
using System;
using System.Collections.Generic;

namespace Brireria.Core.Device.Control.Power
{
    public class PowerRepository : BaseRepository, IPowerRepository
    {
        public PowerRepository(DeviceModel deviceModel) : base(deviceModel)
        {
        }

        /// <summary>
        /// Reads the mode from the same path SetPowerMode posts to. Whatever ResultData the gateway
        /// produces, success or not, reaches the caller unchanged.
        /// </summary>
        public void GetPowerMode(Action<ResultData<PowerMode>> onResult)
        {
            GatewayProtocol.Instance.GetAsync<PowerMode>(
            (ResultData<PowerMode> result) =>
            {
                // The null-conditional call lets a caller pass no callback. The request is still
                // sent and its result is dropped. Every method in this class forwards its result
                // this way.
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/power/info/mode");
        }
        public void SetPowerMode(PowerMode mode, Action<ResultData<PowerMode>> onResult)
        {
            GatewayProtocol.Instance.PostAsync<PowerMode>(
            (ResultData<PowerMode> result) =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/power/info/mode", null, mode);
        }


        public void GetRelayPowerInfo(Action<ResultData<RelayPowerInfo>> onResult)
        {
            GatewayProtocol.Instance.GetAsync<RelayPowerInfo>(
            (ResultData<RelayPowerInfo> result) =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/relay/native/power/status");
        }
        /// <summary>
        /// Posts the whole RelayPowerInfo to the status path that GetRelayPowerInfo reads, so
        /// labels are written through the same resource they are read from.
        /// </summary>
        public void SetRelayPowerLable(RelayPowerInfo lable, Action<ResultData<RelayPowerInfo>> onResult)
        {
            GatewayProtocol.Instance.PostAsync<RelayPowerInfo>(
            (ResultData<RelayPowerInfo> result) =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/relay/native/power/status", null, lable);
        }
        /// <summary>
        /// Switching relays goes to a separate switchByType path, not the status path. Both the
        /// request and the result are a bare list of RelayPower.
        /// </summary>
        public void SetRelayPowerInfo(List<RelayPower> statu, Action<ResultData<List<RelayPower>>> onResult)
        {
            GatewayProtocol.Instance.PostAsync<List<RelayPower>>(
            (ResultData<List<RelayPower>> result) =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/relay/native/switchByType", null, statu);
        }

        /// <summary>
        /// Shares the time/task path with SetRelayPowerPolicy. Reads return a RelayPowerPolicy, but
        /// writes send a bare List&lt;ConditionForRelay&gt;, so the read and write shapes differ.
        /// </summary>
        public void GetRelayPowerPolicy(Action<ResultData<RelayPowerPolicy>> onResult)
        {

            GatewayProtocol.Instance.GetAsync<RelayPowerPolicy>(
            (ResultData<RelayPowerPolicy> result) =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/relay/native/power/time/task");
        }
        public void SetRelayPowerPolicy(List<ConditionForRelay> policy, Action<ResultData<List<ConditionForRelay>>> onResult)
        {
            GatewayProtocol.Instance.PostAsync<List<ConditionForRelay>>(
            (ResultData<List<ConditionForRelay>> result) =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/relay/native/power/time/task", null, policy);
        }
        /// <summary>
        /// Reads from and writes to one delay path, using FunctionDelayTime in both directions.
        /// </summary>
        public void GetFunDelayTime(Action<ResultData<FunctionDelayTime>> onResult)
        {
            GatewayProtocol.Instance.GetAsync<FunctionDelayTime>(
            (ResultData<FunctionDelayTime> result) =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/relay/function/delay");
        }
        public void SetFunDelayTime(FunctionDelayTime time, Action<ResultData<FunctionDelayTime>> onResult)
        {
            GatewayProtocol.Instance.PostAsync<FunctionDelayTime>(
            (ResultData<FunctionDelayTime> result) =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/relay/function/delay", null, time);
        }

        /// <summary>
        /// Reads multiFunction/power/status. That path is written by SetFunPowerInfoByPowerIndex,
        /// not by SetFunpowerInfo.
        /// </summary>
        public void GetFunpowerInfo(Action<ResultData<FunPowerInfo>> onResult)
        {
            GatewayProtocol.Instance.GetAsync<FunPowerInfo>(
            (ResultData<FunPowerInfo> result) =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/multiFunction/power/status");
        }
        /// <summary>
        /// Posts to multiFunction/relay/switchByType, a different path from the one GetFunpowerInfo
        /// reads.
        /// </summary>
        public void SetFunpowerInfo(List<FunPowerDataForSet> dataSet, Action<ResultData<List<FunPowerDataForSet>>> onResult)
        {
            GatewayProtocol.Instance.PostAsync<List<FunPowerDataForSet>>(
            (ResultData<List<FunPowerDataForSet>> result) =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/multiFunction/relay/switchByType", null, dataSet);
        }
        /// <summary>
        /// This list overload posts to multiFunction/power/type. The FunPowerInfoForLCT overload
        /// posts to relay/function instead; the argument type decides which path is used.
        /// </summary>
        public void SetFunPowerLable(List<FunPowerLableSet> dataSet, Action<ResultData<List<FunPowerLableSet>>> onResult)
        {
            GatewayProtocol.Instance.PostAsync<List<FunPowerLableSet>>(
            (ResultData<List<FunPowerLableSet>> result) =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/multiFunction/power/type", null, dataSet);
        }
        /// <summary>
        /// Posts to the same multiFunction/power/status path that GetFunpowerInfo reads.
        /// </summary>
        public void SetFunPowerInfoByPowerIndex(List<FunPowerInfoSet> dataSet, Action<ResultData<List<FunPowerInfoSet>>> onResult)
        {
            GatewayProtocol.Instance.PostAsync<List<FunPowerInfoSet>>(
            (ResultData<List<FunPowerInfoSet>> result) =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/multiFunction/power/status", null, dataSet);
        }
        /// <summary>
        /// Reads relay/function, the path the FunPowerInfoForLCT overload of SetFunPowerLable
        /// writes.
        /// </summary>
        public void GetFunPowerInfoFromLCT(Action<ResultData<FunPowerInfoForLCT>> onResult)
        {
            GatewayProtocol.Instance.GetAsync<FunPowerInfoForLCT>(
            (ResultData<FunPowerInfoForLCT> result) =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/relay/function");
        }
        public void SetFunPowerLable(FunPowerInfoForLCT infoLCT, Action<ResultData<FunPowerInfoForLCT>> onResult)
        {
            GatewayProtocol.Instance.PostAsync<FunPowerInfoForLCT>(
            (ResultData<FunPowerInfoForLCT> result) =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/relay/function", null, infoLCT);
        }
        /// <summary>
        /// Shares multiFunction/power/time/task with SetFunPowerPolicy. Reads return a
        /// FunPowerPolicy, but writes send a bare List&lt;FunPowerCondition&gt;.
        /// </summary>
        public void GetFunpowerPolicy(Action<ResultData<FunPowerPolicy>> onResult)
        {

            GatewayProtocol.Instance.GetAsync<FunPowerPolicy>(
            (ResultData<FunPowerPolicy> result) =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/multiFunction/power/time/task");
        }
        public void SetFunPowerPolicy(List<FunPowerCondition> policy, Action<ResultData<List<FunPowerCondition>>> onResult)
        {
            GatewayProtocol.Instance.PostAsync<List<FunPowerCondition>>(
            (ResultData<List<FunPowerCondition>> result) =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/multiFunction/power/time/task", null, policy);
        }
        /// <summary>
        /// Reads and writes power/label/time/task, using PowerLabelConfigPolicy in both directions.
        /// </summary>
        public void GetPowerLabelConfigPolicy(Action<ResultData<PowerLabelConfigPolicy>> onResult)
        {

            GatewayProtocol.Instance.GetAsync<PowerLabelConfigPolicy>(
            (ResultData<PowerLabelConfigPolicy> result) =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/power/label/time/task");
        }
        public void SetPowerLabelConfigPolicy(PowerLabelConfigPolicy policy, Action<ResultData<PowerLabelConfigPolicy>> onResult)
        {
            GatewayProtocol.Instance.PostAsync<PowerLabelConfigPolicy>(
            (ResultData<PowerLabelConfigPolicy> result) =>
            {
                onResult?.Invoke(result);
            }, DeviceModel, "/terminal/core/v1/power/label/time/task", null, policy);
        }
    }
}
