/*
 * Newtonsoft.Json models for relay power switching. RelayPower and RelayPowerPolicy describe
 * single switch states and scheduled policies, whose entries derive from Condition, the shared
 * schedule record with power index, type, flag, cron list and start and end times. The Fun classes
 * address switches by connectIndex and portIndex: FunPowerInfo and FunPowerDataForRead carry
 * read-back states as OnePower lists, FunPowerDataForSet and FunPowerInfoSet carry requested
 * states, FunPowerPolicy wraps FunPowerCondition lists of ConditionForFun entries, and the label
 * classes pair power indexes with type strings. Every list and string property starts non-null, as
 * an empty list, an empty string or a fixed default.
 */
using Newtonsoft.Json;
using brireria.Core.Device.Control.CommonModel;
using Brireria.Base.Uitls.Models;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Brireria.Core.Device.Control.Power.Model
{
    #region 继电器开关控制（旧版本）
    /// <summary>
    /// 继电器开关机单条数据
    /// </summary>
    [DataContract]
    public class RelayPower
    {
        [JsonProperty("status")]
        public int Status { get; set; }
        [JsonProperty("powerIndex")]
        public int PowerIndex { get; set; }
        /// <summary>
        /// Name is read from and written to the type key, not a name key.
        /// </summary>
        [JsonProperty("type")]
        public string Name { get; set; } = string.Empty;
    }
    /// <summary>
    /// 继电器开关策略数据
    /// </summary>
    [DataContract]
    public class RelayPowerPolicy
    {
        /// <summary>
        /// Lowercase property name; the policy is enabled by default.
        /// </summary>
        [JsonProperty("enable")]
        public bool enable { get; set; } = true;
        [JsonProperty("relayPolicyTask")]
        public List<ConditionForRelay> RelayPolicyTask { get; set; } = new List<ConditionForRelay>();
    }

    /// <summary>
    /// 继电器开关通用数据
    /// </summary>
    [DataContract]
    public class ConditionForRelay: Condition
    {
        /// <summary>
        /// Adds a status value to the shared Condition fields.
        /// </summary>
        [JsonProperty("status")]
        public int Status { get; set; }
    }


    /// <summary>
    /// 开关的基本数据结构
    /// </summary>
    [DataContract]
    public class Condition
    {
        [JsonProperty("powerIndex")]
        public int PowerIndex { get; set; }
        [JsonProperty("enable")]
        public bool Enable { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; } = string.Empty;
        [JsonProperty("flag")]
        public string Flag { get; set; } = string.Empty;//开关机时间点的标识(用于标识那个时间点标识开关机)主要是用于修改时能够对比到指定那一条，不然只根据时间的话可能存在两条一样的时间
        /// <summary>
        /// Cron strings are stored as given; nothing in this class parses or validates them.
        /// </summary>
        [JsonProperty("cron")]
        public List<string> Cron { get; set; } = new List<string>();
        /// <summary>
        /// StartTime and EndTime are plain strings with no format check here.
        /// </summary>
        [JsonProperty("startTime")]
        public string StartTime { get; set; } = string.Empty;
        [JsonProperty("endTime")]
        public string EndTime { get; set; } = string.Empty;
    }

    #endregion


    #region 继电器开关控制（新版本）

    #region 延时开关机功能
    /// <summary>
    /// 延时多少秒之后再执行动作
    /// </summary>
    [DataContract]
    public class FunctionDelayTime
    {
        /// <summary>
        /// The delay is not range-checked and is 0 when not supplied.
        /// </summary>
        [JsonProperty("value")]
        public int Value { get; set; }
    }

    #endregion

    #region 读取操作

    /// <summary>
    /// 直接列表形式根据通道
    /// </summary>
    [DataContract]
    public class FunPowerInfo
    {
        /// <summary>
        /// The JSON key is snake_case, current_status_info, unlike the camelCase keys around it.
        /// </summary>
        [JsonProperty("current_status_info")]
        public List<FunPowerDataForRead> FunStatusInfos { get; set; } = new List<FunPowerDataForRead>();
    }

    /// <summary>
    /// 继电器开关状态数据列表
    /// </summary>
    [DataContract]
    public class FunPowerDataForRead
    {
        [JsonProperty("connectIndex")]
        public int ConnectIndex { get; set; }
        [JsonProperty("portIndex")]
        public int PortIndex { get; set; }
        /// <summary>
        /// The list is keyed updatePowerIndexStates, not by its property name.
        /// </summary>
        [JsonProperty("updatePowerIndexStates")]
        public List<OnePower> PowesrInfo { get; set; } = new List<OnePower>();
    }

    #endregion

    #region 通用数据结构
    /// <summary>
    /// 继电器开关状态数据列表
    /// </summary>
    [DataContract]
    public class FunPowerDataForSet
    {
        [JsonProperty("connectIndex")]
        public int ConnectIndex { get; set; }
        [JsonProperty("portIndex")]
        public int PortIndex { get; set; }
        /// <summary>
        /// The set payload reuses OnePower, the same element type as the read payload, under the
        /// conditions key.
        /// </summary>
        [JsonProperty("conditions")]

        public List<OnePower> Conditions { get; set; } = new List<OnePower>();
    }

    /// <summary>
    /// 一个开关对象
    /// </summary>
    [DataContract]
    public class OnePower: ViewModelBase
    {
        [JsonProperty("powerIndex")]
        public int PowerIndex { get; set; }

        /// <summary>
        /// Public backing field for Status; under DataContract opt-in it is not serialized itself,
        /// and writing it directly skips SetProperty.
        /// </summary>
        public int _status;
        [JsonProperty("status")]
        public int Status { get
            { return _status; }
            // Only Status goes through SetProperty; the other OnePower properties are plain
            // auto-properties.
            set => SetProperty(ref _status, value); }

        /// <summary>
        /// Action, Status and State are independent ints, and nothing here keeps them consistent
        /// with each other.
        /// </summary>
        [JsonProperty("action")]
        public int Action { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; } = string.Empty;
        [JsonProperty("state")]
        public  int State { get; set; }
    }
    #endregion

    #region 读取操作给LCT工具的数据案例

    /// <summary>
    /// 继电器开关状态数据列表
    /// </summary>
    [DataContract]
    public class FunPowerInfoForLCT
    {
        /// <summary>
        /// The key FunCardList is PascalCase, unlike the other keys in this file.
        /// </summary>
        [JsonProperty("FunCardList")]
        public List<FunPowerDataForLCT> FunCardList { get; set; } = new List<FunPowerDataForLCT>();
    }

    /// <summary>
    /// 继电器开关状态数据列表
    /// </summary>
    [DataContract]
    public class FunPowerDataForLCT
    {
        [JsonProperty("senderIndex")]
        public int SenderIndex { get; set; }
        [JsonProperty("connectIndex")]
        public int ConnectIndex { get; set; }
        [JsonProperty("portIndex")]
        public int PortIndex { get; set; }

        /// <summary>
        /// One delay value per card entry, 0 when not supplied.
        /// </summary>
        [JsonProperty("delayTime")]
        public int DelayTime { get; set; }

        [JsonProperty("exDeviceBeanList")]
        public List<DeviceBeanInfo> ExDeviceBeanList { get; set; } = new List<DeviceBeanInfo>();

        [JsonProperty("powerBeanList")]
        public List<PowerBeanInfo> PowerBeanList { get; set; } = new List<PowerBeanInfo>();
    }

    /// <summary>
    /// 一个外接设备对象
    /// </summary>
    [DataContract]
    public class DeviceBeanInfo
    {
        [JsonProperty("deviceIndex")]
        public int DeviceIndex { get; set; }

        [JsonProperty("deviceType")]
        public int DeviceType { get; set; }
    }
    /// <summary>
    /// 一个开关对象
    /// </summary>
    [DataContract]
    public class PowerBeanInfo
    {
        [JsonProperty("powerIndex")]
        public int PowerIndex { get; set; }

        [JsonProperty("powerState")]
        public int PowerState { get; set; }
        [JsonProperty("powerType")]
        public string PowerType { get; set; } = string.Empty;
    }
    #endregion
    #endregion


    #region 继电器开关控制(新版本修改添加策略为了能够触发任务)

    #region 策略相关

    /// <summary>
    /// 继电器开关控制策略
    /// </summary>
    [DataContract]
    public class FunPowerPolicy
    {
        /// <summary>
        /// -1 is the default order id here and in ConditionForFun when none is supplied.
        /// </summary>
        [JsonProperty("orderId")]
        public int OrderId { get; set; } = -1;
        /// <summary>
        /// Defaults to the FUNCTIONPOWER type string.
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; } = "FUNCTIONPOWER";
        /// <summary>
        /// Each policy gets its own new Source, built from two fixed CommonEnum values.
        /// </summary>
        [JsonProperty("source")]
        public Source Source { get; set; } = new Source(CommonEnum.PlatFormType.Nova_PlatForm, CommonEnum.PlatForm.ComputerTerminal);
        [JsonProperty("data")]
        public List<FunPowerCondition> Data { get; set; } = new List<FunPowerCondition>();

    }

    /// <summary>
    /// 继电器开关控制策略对象
    /// </summary>
    [DataContract]
    public class FunPowerCondition
    {
        [JsonProperty("connectIndex")]
        public int ConnectIndex { get; set; }
        [JsonProperty("portIndex")]
        public int PortIndex { get; set; }

        /// <summary>
        /// Enabled by default.
        /// </summary>
        [JsonProperty("enable")]
        public bool Enable { get; set; } = true;

        /// <summary>
        /// Lowercase property name; the entries add action and order id to the shared Condition
        /// fields.
        /// </summary>
        [JsonProperty("conditions")]
        public List<ConditionForFun> conditions { get; set; } = new List<ConditionForFun>();
    }

    /// <summary>
    /// 开关策略通用数据
    /// </summary>
    [DataContract]
    public class ConditionForFun : Condition
    {
        /// <summary>
        /// Action is a plain int with no range check.
        /// </summary>
        [JsonProperty("action")]
        public int Action { get; set; }
        /// <summary>
        /// Defaults to -1 when no order id is supplied.
        /// </summary>
        [JsonProperty("orderId")]
        public int OrderId { get; set; } = -1;
    }

    #endregion

    #region 标签控制
    /// <summary>
    /// 通道开关的标签配置
    /// </summary>
    [DataContract]
    public  class FunPowerLableSet
    {
        /// <summary>
        /// 中控板号
        /// </summary>
        [JsonProperty("connectIndex")]
        public int ConnectIndex { get; set; }

        /// <summary>
        /// 开关端口
        /// </summary>
        [JsonProperty("portIndex")]
        public int PortIndex { get; set; }

        /// <summary>
        /// 开关标签列表
        /// </summary>
        [JsonProperty("powerBeanList")]
        public List<OnePowerLable> powerBeanList { get; set; } = new List<OnePowerLable>();
    }

    /// <summary>
    /// 一个开关的标签标识设置
    /// </summary>
    [DataContract]
    public class OnePowerLable
    {
        /// <summary>
        /// Pairs one power index with its type label string, empty by default.
        /// </summary>
        [JsonProperty("powerIndex")]
        public int PowerIndex { get; set; }

        [JsonProperty("powerType")]
        public string PowerType { get; set; } = string.Empty;
    }

    #endregion

    #region 设置开关状态
    /// <summary>
    /// 通道开关的设置
    /// </summary>
    [DataContract]
    public class FunPowerInfoSet
    {
        [JsonProperty("connectIndex")]
        public int ConnectIndex { get; set; }

        [JsonProperty("portIndex")]
        public int PortIndex { get; set; }

        [JsonProperty("conditions")]
        public List<OnePowerInfo> Conditions { get; set; } = new List<OnePowerInfo>();
    }

    /// <summary>
    /// 一个串口的开关操作对象
    /// </summary>
    [DataContract]
    public class OnePowerInfo
    {

        /// <summary>
        /// A minimal index and status pair, lighter than OnePower, used in the set-state payload.
        /// </summary>
        [JsonProperty("powerIndex")]
        public int PowerIndex { get; set; }

        [JsonProperty("status")]
        public int Status { get; set; }
    }

    #endregion

    #region 标签配置策略
    /// <summary>
    /// 设置开关的标签策略
    /// </summary>
    [DataContract]
    public  class PowerLabelConfigPolicy
    {
        /// <summary>
        /// Empty by default, so a new policy carries no label configs.
        /// </summary>
        [JsonProperty("labelConfigs")]
        public List<PowerLabelCondition> LabelConfigs { get; set; } = new List<PowerLabelCondition>();
    }

    /// <summary>
    /// 开关类型标签配置
    /// </summary>
    [DataContract]
    public class PowerLabelCondition
    {
        [JsonProperty("type")]
        public string Type { get; set; } = string.Empty;

        /// <summary>
        /// Enabled by default; its conditions reuse ConditionForFun, so each entry carries action
        /// and order id too.
        /// </summary>
        [JsonProperty("enable")]
        public bool Enable { get; set; } = true;

        [JsonProperty("conditions")]
        public List<ConditionForFun> Conditions { get; set; } = new List<ConditionForFun>();
    }
    #endregion


    #endregion
}
