/*
 * Declares the device power settings the app reads and writes: power mode, relay power signals
 * with their names and conditions, the maximum startup wait time, function power supplies with
 * labels, indexes and conditions, and whether power labels can be configured. Every method returns
 * nothing and reports its outcome through a ResultData passed to onResult. Each setter's result
 * carries the same type it was given, though some getters return a wrapper instead:
 * SetRelayPowerPolicy sends a List of ConditionForRelay, while GetRelayPowerPolicy yields a
 * RelayPowerPolicy. SetFunPowerLable is overloaded: one form takes a list of label entries, the
 * other a FunPowerInfoForLCT record of the kind GetFunPowerInfoFromLCT returns.
 */
using Brireria.Core.Device.Control.Power.Model;
using brireria.Core.Device.Model.Protocol;

namespace Brireria.Core.Device.Control.Power
{
    /// <summary>
    /// 电源设置接口
    /// </summary>
    public interface IPowerRepository
    {
        /// <summary>
        /// 电源模式获取
        /// </summary>
        void GetPowerMode(Action<ResultData<PowerMode>> onResult);

        /// <summary>
        /// 电源模式设置
        /// </summary>
        void SetPowerMode(PowerMode mode, Action<ResultData<PowerMode>> onResult);

        /// <summary>
        /// 获取继电器电源信号
        /// </summary>
        void GetRelayPowerInfo(Action<ResultData<RelayPowerInfo>> onResult);

        /// <summary>
        /// 设置继电器电源信号名
        /// </summary>
        void SetRelayPowerLable(RelayPowerInfo info, Action<ResultData<RelayPowerInfo>> onResult);

        /// <summary>
        /// Writes the relay power entries as a list, while GetRelayPowerInfo reads them back as one
        /// RelayPowerInfo. SetRelayPowerLable is the other writer and takes that whole
        /// RelayPowerInfo.
        /// </summary>
        void SetRelayPowerInfo(List<RelayPower> info, Action<ResultData<List<RelayPower>>> onResult);

        /// <summary>
        /// 获取继电器通电条件
        /// </summary>
        void GetRelayPowerPolicy(Action<ResultData<RelayPowerPolicy>> onResult);

        /// <summary>
        /// 设置继电器通电条件
        /// </summary>
        void SetRelayPowerPolicy(List<ConditionForRelay> policy, Action<ResultData<List<ConditionForRelay>>> onResult);

        /// <summary>
        /// 获取最长开机等待时间
        /// </summary>
        void GetFunDelayTime(Action<ResultData<FunctionDelayTime>> onResult);

        /// <summary>
        /// 设置最长开机等待时间
        /// </summary>
        void SetFunDelayTime(FunctionDelayTime time, Action<ResultData<FunctionDelayTime>> onResult);

        /// <summary>
        /// 获取功能电源设置
        /// </summary>
        void GetFunpowerInfo(Action<ResultData<FunPowerInfo>> onResult);

        /// <summary>
        /// 设置设备电源设置
        /// </summary>
        void SetFunpowerInfo(List<FunPowerDataForSet> info,
            Action<ResultData<List<FunPowerDataForSet>>> onResult);

        /// <summary>
        /// 设置功能电源标签
        /// </summary>
        void SetFunPowerLable(List<FunPowerLableSet> dataSet, Action<ResultData<List<FunPowerLableSet>>> onResult);

        /// <summary>
        /// 设置功能电源标签和电源索引
        /// </summary>
        void SetFunPowerInfoByPowerIndex(List<FunPowerInfoSet> dataSet,
            Action<ResultData<List<FunPowerInfoSet>>> onResult);

        /// <summary>
        /// 获取功能电源信息（使用LCT接口）
        /// </summary>
        void GetFunPowerInfoFromLCT(Action<ResultData<FunPowerInfoForLCT>> onResult);

        /// <summary>
        /// 设置功能电源和标签（使用LCT接口）
        /// </summary>
        void SetFunPowerLable(FunPowerInfoForLCT info, Action<ResultData<FunPowerInfoForLCT>> onResult);

        /// <summary>
        /// 获取功能电源开机条件
        /// </summary>
        void GetFunpowerPolicy(Action<ResultData<FunPowerPolicy>> onResult);

        /// <summary>
        /// 设置功能电源开机条件
        /// </summary>
        void SetFunPowerPolicy(List<FunPowerCondition> policy,
            Action<ResultData<List<FunPowerCondition>>> onResult);

        /// <summary>
        ///  获取电源标签配置开启状态
        /// </summary>
        void GetPowerLabelConfigPolicy(Action<ResultData<PowerLabelConfigPolicy>> onResult);

        /// <summary>
        /// 设置电源标签配置开启状态
        /// </summary>
        void SetPowerLabelConfigPolicy(PowerLabelConfigPolicy policy, Action<ResultData<PowerLabelConfigPolicy>> onResult);
    }
}
