/*
 * Holds a device's identity and version details as JSON, plus a list of regions the firmware
 * supports. Each stored property maps to a fixed JSON key through JsonProperty, so renaming a
 * property keeps the wire format but changing a key string does not. SystemVersionName is the one
 * computed member. It is derived from SystemVersion on every read and has no setter, so it is
 * never filled from JSON.
 */
using System.Collections.Generic;

using Brireria.Base.Utils.Helper;

using Newtonsoft.Json;

namespace brireria.Core.Device.Model.Auth
{
    public class RegionInfo
    {
        /// <summary>
        /// Named constant for the "GLOBAL" string that Region can hold.
        /// </summary>
        public const string GLOBAL = "GLOBAL";

        /// <summary>
        /// 所属区域
        /// </summary>
        [JsonProperty("region")]
        public string Region { get; set; }
    }

    /// <summary>
    /// SupportRegion stays null when the JSON has no "supportRegion" key, because nothing in this
    /// class creates the list; check it before enumerating.
    /// </summary>
    public class FirmwareVersionInfo
    {
        /// <summary>
        /// 支持的区域
        /// </summary>
        [JsonProperty("supportRegion")]
        public List<RegionInfo> SupportRegion { get; set; }


        private string _fpgaVersion;
        [JsonProperty("fpga")]
        public string FpgaVersion
        {
            get { return _fpgaVersion; }
            set { _fpgaVersion = value; }
        }

        /// <summary>
        /// The JSON key for this property is "model", not its own name. The class has no
        /// DataContract, so Newtonsoft also writes the read-only SystemVersionName under that name,
        /// calling StringHelper.FormatSystemVersion with this value each time.
        /// </summary>
        private string _systemVersion;
        [JsonProperty("model")]
        public string SystemVersion
        {
            get { return _systemVersion; }
            set { _systemVersion = value; }
        }

        /// <summary>
        /// 设备类型名称如（A3、A3P、T1L、T3、T5、T5Pro5、H1、H2）
        /// </summary>
        public string SystemVersionName { get { return StringHelper.FormatSystemVersion(SystemVersion); } }

        private string _terminalMainVersion;
        /// <summary>
        /// 主板型号
        /// </summary>
        [JsonProperty("mainVersion")]
        public string TerminalMainVersion
        {
            get { return _terminalMainVersion; }
            set { _terminalMainVersion = value; }
        }

        private string _productName;
        [JsonProperty("productName")]
        public string ProductName
        {
            get { return _productName; }
            set { _productName = value; }
        }

        private string _aliasName;
        [JsonProperty("aliasName")]
        public string AliasName
        {
            get { return _aliasName; }
            set { _aliasName = value; }
        }

        /// <summary>
        /// 初始化注册时候的IP，后管注册过程中兼容IP未被注册，记录本地搜索连接时选择的IP
        /// </summary>
        private string _registerAddress;
        /// <summary>
        /// This key is "registerAddress", the same key ScreenUserInfo uses, but here it carries a
        /// plain string rather than a nested address object.
        /// </summary>
        [JsonProperty("registerAddress")]
        public string RegisterAddress
        {
            get { return _registerAddress; }
            set { _registerAddress = value; }
        }


        /// <summary>
        /// MAC of the wired interface. WlanMac and ApMac below are separate keys, so each interface
        /// is carried on its own and none is derived from another.
        /// </summary>
        private string _mac;
        /// <summary>
        /// MAC地址
        /// </summary>
        [JsonProperty("mac")]
        public string Mac
        {
            get { return _mac; }
            set { _mac = value; }
        }

        private string _wlanMac;
        /// <summary>
        /// 无线MAC地址
        /// </summary>
        [JsonProperty("wlanMac")]
        public string WlanMac
        {
            get { return _wlanMac; }
            set { _wlanMac = value; }
        }

        private string _androidVersion;
        [JsonProperty("androidVersion")]
        public string AndroidVersion
        {
            get { return _androidVersion; }
            set { _androidVersion = value; }
        }

        private string _mcuVersion;
        [JsonProperty("mcuVersion")]
        public string McuVersion
        {
            get { return _mcuVersion; }
            set { _mcuVersion = value; }
        }

        private string _apMac;
        [JsonProperty("apMac")]
        public string ApMac
        {
            get { return _apMac; }
            set { _apMac = value; }
        }

        private string _osVersion;
        [JsonProperty("osVersion")]
        public string OsVersion
        {
            get { return _osVersion; }
            set { _osVersion = value; }
        }

        private string _pcbVersion;
        [JsonProperty("pcbVersion")]
        public string PcbVersion
        {
            get { return _pcbVersion; }
            set { _pcbVersion = value; }
        }

        private string _platform;
        [JsonProperty("platform")]
        public string Platform
        {
            get { return _platform; }
            set { _platform = value; }
        }

        private string _publishTime;
        [JsonProperty("publishTime")]
        public string PublishTime
        {
            get { return _publishTime; }
            set { _publishTime = value; }
        }

        private string _sn;
        /// <summary>
        /// Serial number under the short key "sn", the same name the login data classes use for
        /// their sn member.
        /// </summary>
        [JsonProperty("sn")]
        public string Sn
        {
            get { return _sn; }
            set { _sn = value; }
        }
    }
}
