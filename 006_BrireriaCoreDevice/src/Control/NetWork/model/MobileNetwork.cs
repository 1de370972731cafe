/*
 * JSON models for mobile network settings and status, read and written with Newtonsoft.Json.
 * MobileNetworkConfiguration nests a BasicConfiguration (mobile data, roaming and 4G switches plus
 * signal level) and an AdvancedConfiguration (network type and the selected APN). APNs carries a
 * list of full ApnInfo records, and ApnInfo.UpdataApnInfo merges another record's settings into an
 * existing one and reports whether anything changed. The remaining classes are small
 * single-purpose payloads for flight mode, log path, module presence, network state, module
 * identity, SIM slot and device key. Classes marked DataContract are opt-in for Newtonsoft.Json,
 * so only their JsonProperty members are written and read.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Brireria.Core.Device.Control.NetWork.model
{
    /// <summary>
    /// 高级配置
    /// </summary>
    [DataContract]
    public class AdvancedConfiguration
    {
        /// <summary>
        /// Holds the enum's default (zero) value until a payload or caller assigns a network type.
        /// </summary>
        private MobileNetworkType _networkType;

        /// <summary>
        /// 网络类型
        /// </summary>
        [JsonProperty("networkType")]
        public MobileNetworkType NetworkType
        {
            get => _networkType;
            set => _networkType = value;
        }

        /// <summary>
        /// Starts as an APN with an empty provider name, so Apn is non-null on a freshly
        /// constructed object unless the setter replaces it.
        /// </summary>
        private APN _apn = new APN("");

        /// <summary>
        /// 使用的APN
        /// </summary>
        [JsonProperty("APN")]
        public APN Apn
        {
            get { return _apn; }
            set { _apn = value; }
        }

    }

    /// <summary>
    /// APN
    /// </summary>
    public class APN
    {
        /// <summary>
        /// The only constructor takes the provider name, so Newtonsoft.Json has to build APN
        /// through it, matching the providerName key to the parameter of the same name.
        /// </summary>
        public APN(string providerName)
        {
                ProviderName = providerName;
        }

        /// <summary>
        /// APN名称
        /// </summary>
        [JsonProperty("providerName")]
        public string ProviderName { get; set; }


    }

    /// <summary>
    /// ApnList has no initializer and stays null when the APNs key is missing, so callers must
    /// check it before iterating.
    /// </summary>
    [DataContract]
    public class APNs
    {
        /// <summary>
        /// APN列表
        /// </summary>
        [JsonProperty("APNs")]
        public List<ApnInfo> ApnList { get; set; }
    }


    /// <summary>
    /// 完整的APN信息
    /// </summary>
    [DataContract]
    public class ApnInfo
    {
        /// <summary>
        /// 是否需要设置下
        /// </summary>
        [JsonProperty("isNeedUpdate")]
        public bool IsNeedUpdate { get; set; }

        /// <summary>
        /// Id 自定义的APN配置
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// Apn 名称
        /// </summary>
        [JsonProperty("name")]
        public string CarrierName { get; set; }
        /// <summary>
        /// Apn 接入点
        /// </summary>
        [JsonProperty("apn")]
        public string Apn { get; set; }

        /// <summary>
        /// 代理
        /// </summary>
        [JsonProperty("proxy")]
        public string Proxy { get; set; }

        /// <summary>
        /// 端口
        /// </summary>
        [JsonProperty("port")]
        public string Port { get; set; }

        /// <summary>
        /// 用户名
        /// </summary>
        [JsonProperty("user")]
        public string User { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        [JsonProperty("password")]
        public string Password { get; set; }

        /// <summary>
        /// 服务器
        /// </summary>
        [JsonProperty("server")]
        public string Server { get; set; }

        /// <summary>
        /// 彩信中心
        /// </summary>
        [JsonProperty("mmsc")]
        public string Mmsc { get; set; }

        /// <summary>
        /// 彩信代理
        /// </summary>
        [JsonProperty("mmsproxy")]
        public string Mmsproxy { get; set; }

        /// <summary>
        /// 彩信端口
        /// </summary>
        [JsonProperty("mmsport")]
        public string MmsPort { get; set; }


        /// <summary>
        /// 移动国家代码
        /// </summary>
        [JsonProperty("mcc")]
        public string Mcc { get; set; }

        /// <summary>
        /// 移动网络代码
        /// </summary>
        [JsonProperty("mnc")]
        public string Mnc { get; set; }

        /// <summary>
        /// 身份验证类型
        /// </summary>
        [JsonProperty("authtype")]
        public string Authtype { get; set; }

        /// <summary>
        /// APN类型
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// 协议
        /// </summary>
        [JsonProperty("protocol")]
        public string Protocol { get; set; }

        /// <summary>
        /// 漫游协议
        /// </summary>
        [JsonProperty("roamingProtocol")]
        public string ApnroamingProtocol { get; set; }

        /// <summary>
        /// 是否用户自定义
        /// </summary>
        [JsonProperty("isUserDefined")]
        public bool IsUserDefined { get; set; }

        /// <summary>
        /// 是否正在使用
        /// </summary>
        [JsonProperty("isUsed")]
        public bool IsUsed { get; set; }

        /// <summary>
        /// Copies each configurable field of apnInfo that differs from this instance and returns
        /// true if at least one was copied. IsNeedUpdate, Id, IsUserDefined and IsUsed are never
        /// touched, so this record's identity and usage flags survive the merge. Example: if only
        /// Port differs ("80" here, "8080" in apnInfo), Port becomes "8080" and the result is true;
        /// identical records return false and leave the instance unchanged. apnInfo must not be
        /// null, since the first comparison dereferences it.
        /// </summary>
        public bool UpdataApnInfo(ApnInfo apnInfo)
        {
            // Stays false unless a comparison below finds a difference; each branch only ever sets
            // it to true, so a single changed field is enough.
            var isUpdata = false;

            // String != is an ordinal, case-sensitive comparison that treats null as a value, so
            // "abc" against "ABC", or null against "", both count as a change.
            if (apnInfo.CarrierName != CarrierName)
            {
                CarrierName = apnInfo.CarrierName;
                isUpdata = true;
            }
            if (apnInfo.Apn != Apn)
            {
                Apn = apnInfo.Apn;
                isUpdata = true;
            }
            if (apnInfo.Proxy != Proxy)
            {
                Proxy = apnInfo.Proxy;
                isUpdata = true;
            }

            // Port is a string, so "80" and "080" differ here and trigger a copy even if they mean
            // the same number.
            if (apnInfo.Port != Port)
            {
                Port = apnInfo.Port;
                isUpdata = true;
            }

            if (apnInfo.User != User)
            {
                User = apnInfo.User;
                isUpdata = true;
            }

            // The password is compared and copied the same way as every other field, with no
            // special handling.
            if (apnInfo.Password != Password)
            {
                Password = apnInfo.Password;
                isUpdata = true;
            }

            if (apnInfo.Server != Server)
            {
                Server = apnInfo.Server;
                isUpdata = true;
            }

            if (apnInfo.Mmsc != Mmsc)
            {
                Mmsc = apnInfo.Mmsc;
                isUpdata = true;
            }

            if (apnInfo.Mmsproxy != Mmsproxy)
            {
                Mmsproxy = apnInfo.Mmsproxy;
                isUpdata = true;
            }

            if (apnInfo.MmsPort != MmsPort)
            {
                MmsPort = apnInfo.MmsPort;
                isUpdata = true;
            }

            if (apnInfo.Mcc != Mcc)
            {
                Mcc = apnInfo.Mcc;
                isUpdata = true;
            }

            if (apnInfo.Mnc != Mnc)
            {
                Mnc = apnInfo.Mnc;
                isUpdata = true;
            }

            if (apnInfo.Authtype != Authtype)
            {
                Authtype = apnInfo.Authtype;
                isUpdata = true;
            }

            if (apnInfo.Type != Type)
            {
                Type = apnInfo.Type;
                isUpdata = true;
            }

            if (apnInfo.Protocol != Protocol)
            {
                Protocol = apnInfo.Protocol;
                isUpdata = true;
            }

            // The roaming protocol is the last field merged; nothing after this step changes
            // state.
            if (apnInfo.ApnroamingProtocol != ApnroamingProtocol)
            {
                ApnroamingProtocol = apnInfo.ApnroamingProtocol;
                isUpdata = true;
            }

            // True means at least one of the sixteen compared fields was overwritten from apnInfo.
            return isUpdata;
        }

    }


    /// <summary>
    /// 基础配置
    /// </summary>
    [DataContract]
    public class BasicConfiguration
    {
        /// <summary>
        /// 移动数据启用
        /// </summary>
        [JsonProperty("mobileData")]
        public bool MobleDataEnable { get; set; }
        /// <summary>
        /// 数据漫游启用
        /// </summary>
        [JsonProperty("dataRoaming")]
        public bool DataRoamingEnable { get; set; }
        /// <summary>
        /// 是否启用4G
        /// </summary>
        [JsonProperty("enable4G")]
        public bool Enable4G { get; set; }

        /// <summary>
        /// 信号等级
        /// </summary>
        [JsonProperty("level")]
        public int SingleLevel { get; set; }


        /// <summary>
        /// There is no parameterless constructor, so every caller must supply all three switches;
        /// SingleLevel is left at 0 until it is assigned separately.
        /// </summary>
        public BasicConfiguration(bool mobleDataEnable, bool dataRoaming, bool enable4G)
        {
            MobleDataEnable = mobleDataEnable;
            DataRoamingEnable = dataRoaming;
            Enable4G = enable4G;
        }
    }


    /// <summary>
    /// 移动数据信息
    /// </summary>
    [DataContract]
    public class MobileNetworkConfiguration
    {
        /// <summary>
        /// 基础设置
        /// </summary>
        [JsonProperty("basicConfigs")]
        public BasicConfiguration BasicConfiguration { get; set; }


        /// <summary>
        /// 高级设置
        /// </summary>
        [JsonProperty("advanced")]
        public AdvancedConfiguration AdvancedConfiguration { get; set; }


    }

    /// <summary>
    /// 移动操作兼容数据实体
    /// </summary>
    [DataContract]
    public class MobileNetworkConfigurationCompatible
    {
        /// <summary>
        /// The JSON key is matched exactly as spelled, errorDiscription, so renaming it would stop
        /// the field from being read.
        /// </summary>
        [JsonProperty("errorDiscription")]
        public string ErrorDiscription { get; set; }
    }


    /// <summary>
    /// 飞行模式
    /// </summary>
    [DataContract]
    public class FlightMode
    {
        /// <summary>
        /// 飞行模式开关状态
        /// </summary>
        [JsonProperty("enable")]
        public bool FlightModeEnable { get; set; }
    }


    /// <summary>
    /// 移动数据日志抓取
    /// </summary>
    [DataContract]
    public class MobileNetworkLog
    {
        /// <summary>
        /// 日志地址
        /// </summary>
        [JsonProperty("path")]
        public string LogPath { get; set; }
    }

    /// <summary>
    /// 模块状态
    /// </summary>
    [DataContract]
    public class HardwareState
    {
        /// <summary>
        /// 状态-模块是否存在
        /// </summary>
        [JsonProperty("enable")]
        public bool State { get; set; }
    }


    /// <summary>
    /// 模块网络的信息
    /// </summary>
    [DataContract]
    public class MobileNetStatus
    {
        /// <summary>
        /// 网络状态
        /// </summary>
        [JsonProperty("mobileNetState")]
        public int State { get; set; }

        /// <summary>
        /// 网络类型
        /// </summary>
        [JsonProperty("netType")]
        public int NetType { get; set; }
    }

    /// <summary>
    /// 模块信息
    /// </summary>
    [DataContract]
    public class ModuleInfo
    {
        /// <summary>
        /// IMEI
        /// </summary>
        [JsonProperty("imei")]
        public string IMEI { get; set; }

        /// <summary>
        /// 型号
        /// </summary>
        [JsonProperty("model")]
        public string ModuleType { get; set; }


        /// <summary>
        /// 版本号
        ///  Quectel-EC20(V) -- 非BRCM模块
        ///  Quectel-UG96(S) -- 南非BRCM模块  
        ///  Quectel-BF96(S) -- 墨西哥BRCM模块
        /// </summary>
        [JsonProperty("version")]
        public string Version { get; set; }

        /// <summary>
        /// 模块是否支持软SIM功能
        /// </summary>
        [JsonProperty("isSupportSoftSim")]
        public bool IsSupportSoftSim { get; set; }
    }

    /// <summary>
    /// SIM卡切换的卡槽
    /// </summary>
    [DataContract]
    public class SimSwitch
    {
        /// <summary>
        /// SIM卡切换的卡槽
        /// </summary>
        [JsonProperty("simMode")]
        public int SimMode { get; set; }

        /// <summary>
        /// 是否是实体卡
        /// 1-实体Sim卡
        /// 2-软sim卡
        /// </summary>
        [JsonIgnore]
        public bool IsEntitySim => SimMode == 1;
    }

    /// <summary>
    /// 设备密钥信息
    /// </summary>
    [DataContract]
    public class DeviceKeyInfo
    {
        /// <summary>
        /// 激活状态
        /// </summary>
        [JsonProperty("status")]
        public int Status { get; set; }

        /// <summary>
        /// 设备密钥
        /// </summary>
        [JsonProperty("deviceKey")]
        public string DeviceKey { get; set; }
    }
}
