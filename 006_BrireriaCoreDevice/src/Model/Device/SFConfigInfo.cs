/*
 * Describes which functions a device reports as supported, as a Newtonsoft.Json model whose
 * members map to JSON keys through their JsonProperty names. Many of those names differ from the
 * C# names; for example, "NEXUSFONT" feeds FontManager and "Upgrade" feeds UGConfig. SFConfigInfo
 * is the root, and its constructor presets many flags and builds nested objects, so a key missing
 * from the device's JSON leaves that preset in place. Nested classes such as Traffic, Network and
 * BrightnessConfig hold the per-area flags that the DeviceModel extension methods read through
 * SFConfig.ConfigInfo.
 */
using Config;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System.Runtime.Serialization;
using static System.Collections.Specialized.BitVector32;

namespace brireria.Core.Device.Model.Device
{
    /// <summary>
    /// These flags are read by GetIsSupportProtocolDebugging and GetIsSupportMonitoringControl, and
    /// Protocol_Debugging also decides IsJtDevice. Both start false, so a device with an SFConfig
    /// whose JSON omits this section is not JT, even if its name starts with "JT". The name
    /// fallback applies only when SFConfig is null.
    /// </summary>
    [DataContract]
    public class Traffic
    {
        [JsonProperty("Protocol_Debugging")]
        public bool Protocol_Debugging { get; set; }

        [JsonProperty("Monitoring_Control")]
        public bool Monitoring_Control { get; set; }
    }

    [DataContract]
    public class Screenshots
    {
        [JsonProperty("IsSupport")]
        public bool IsSupport { get; set; }
    }

    /// <summary>
    /// Because this class is marked DataContract, Newtonsoft maps members opt-in. Only members
    /// carrying JsonProperty or DataMember are read or written, so a new member added without one
    /// is ignored.
    /// </summary>
    [DataContract]
    public class SFConfigInfo
    {
        /// <summary>
        /// Stored part of CustomResolution. A JSON value lands here on read, while the getter
        /// combines it with flags from Resolution.
        /// </summary>
        private bool _customResolution;

        /// <summary>
        /// Sets the defaults that deserialization then overwrites key by key. Each bool assigned
        /// here starts true. Bool members not assigned, such as Spots, SelfCheck, DEMOTEOS,
        /// HttpServer, Power, NewProtocol, TU_PRODUCT, GPSLOCATION and Reset, start false. A device
        /// that omits a key therefore gets these presets rather than false.
        /// </summary>
        public SFConfigInfo()
        {
            Logcat = new Logcat();
            Rotation = new Rotation();
            SensorBoard = new SensorBoard();
            Reboot = true;
            ScreenPower = true;
            UGConfig = new UpgradeConfig();
            BrightConfig = new BrightnessConfig();
            // Network starts with IsSupport, Wifi, Wired, AP, Mobile and Apn on, and every other
            // Network flag stays false.
            Network = new()
            {
                IsSupport = true,
                Wifi = true,
                Wired = true,
                AP = true,
                Mobile = true,
                Apn = true
            };
            DeviceInfo = new DeviceInfo();
            DevService = new DevService();
            ReverseServer = new ReverseServer();
            SyncPlay = true;
            // Both the outer VideoSource and its nested InputSource start with IsSupport and Hdmi
            // on.
            VideoSource = new VideoSource(){IsSupport = true, Hdmi = true, InputSource = new Input(){IsSupport=true, Hdmi =true}};
            VideoSourceSwitch = true;
            // Only IsSupportProduct is preset; the rest of RadioFrequencyManage keeps its type's
            // defaults.
            RadioFrequencyManage = new RadioFrequencyManage() { IsSupportProduct = true };
            Monitoring = new()
            {
                IsSupport = true,
                ClearMedia = true,
                Memory = true,
                CPU = true,
                AmbientBrightness = true
            };
            TimeControl = new TimeControl(){IsSupport = true, Manual = true, NTP = true, Lora = true};
            // Only IsSupport is preset. CustomResolution, RecommendCustomResolution and
            // ResolutionNonList keep the Resolution type's defaults, and those three feed the
            // CustomResolution getter below.
            Resolution = new Resolution() { IsSupport=true};
            Update = true;
            Screenshot = true;
            TimeZone = true;
            Voice = true;
            Light = true;
            UpdateOS = true;
            Wifi = true;
            Care = true;
            Calrano = true;
            Playlog = true;
            ColorTemperature = true;
            // ReceiveCard starts with every flag false, including IsSupportProduct.
            ReceiveCard = new ReceiveCardClass();
            // MediaHdmi is not set here, and IsHDMIInSupport reads it, so a device must report it
            // to get true.
            PlayManager = new() { IsSupport = true ,ProgramListManager = true};
            // Created with its type's defaults; IsRealScreenResolutionSupport reads
            // RealScreenResolution from it.
            ScreenConfig = new ScreenConfig();
            FontManager = true;
            TerminalInfo = true;
            InfraredDetector = new InfraredDetector();
            DeviceState = new DeviceState();
            PowerManager = new PowerManager();
            ReverseServer = new ReverseServer();
            Traffic = new Traffic();
        }
        /// <summary>
        /// The constructor does not create this member, so it stays null unless the JSON carries a
        /// "Screenshots" object. Callers must check for null before reading IsSupport.
        /// </summary>
        [JsonProperty("Screenshots")]
        public Screenshots Screenshots { get; set; }

        [JsonProperty("ReverseServer")]
        public ReverseServer ReverseServer;

        [JsonProperty("DevService")]
        public DevService DevService;
        /// <summary>
        /// 提货机设置相关字段 
        /// </summary>

        [JsonProperty("SPOTS")]
        public bool Spots;//星闪闪电子终端设备

        [JsonProperty("REBOOT")]
        public bool Reboot;//重启功能

        [JsonProperty("SCREENPOWER")]
        public bool ScreenPower;//开关屏功能  需要兼容老版本

        [JsonProperty("SYNC_PLAY")]
        public bool SyncPlay { get; set; }//同播设置

        /// <summary>
        /// Not created in the constructor, so it is null unless the JSON carries this key.
        /// </summary>
        [JsonProperty("PlayServiceEnable")]
        public PlayServiceEnable PlayServiceEnable { get; set; }

        [JsonProperty("VIDEO_SOURCE_SWITCH")]
        public bool VideoSourceSwitch;//画面切换（通道切换）

        [JsonProperty("VideoSource")]
        public VideoSource VideoSource;//画面切换（通道切换）

        [JsonProperty("RadioFrequencyManage")]
        public RadioFrequencyManage RadioFrequencyManage;

        [JsonProperty("SelfCheck")]
        public bool SelfCheck;//定时自检配置

        [JsonProperty("DEMOTEOS")]
        public bool DEMOTEOS;//安全模式配置

        [JsonProperty("HttpServer")]
        public bool HttpServer;//强制走http转发

        [JsonProperty("UpgProgressForOffline")]
        public bool UpgProgressForOffline;//进度条配置(离线)

        [JsonProperty("UpgradeForOta")]
        public bool UpgradeForOta;//ota升级

        [JsonProperty("UPDATE")]
        public bool Update;//升级功能

        [JsonProperty("SCREENSHOT")]
        public bool Screenshot;//截图功能

        [JsonProperty("TIMEZONE")]
        public bool TimeZone;//时区功能

        [JsonProperty("POWER")]
        public bool Power;//功率

        [JsonProperty("Monitoring")]
        public Monitoring Monitoring;

        [JsonProperty("TimeControl")]
        public TimeControl TimeControl;

        [JsonProperty("VOICE")]
        public bool Voice;//音量大小

        [JsonProperty("LIGHT")]
        public bool Light;//亮度调整

        [JsonProperty("UPDATEOS")]
        public bool UpdateOS;//OS升级

        [JsonProperty("WIFI")]
        public bool Wifi;//wifi

        [JsonProperty("CARE")]
        public bool Care;//护眼模式

        [JsonProperty("CALRANO")]
        public bool Calrano;//vnnox云平台

        [JsonProperty("PLAYLOG")]
        public bool Playlog;//上传播放记录

        [JsonProperty("Resolution")]
        public Resolution Resolution;

        [JsonProperty("COLORTEMPERATURE")]
        public bool ColorTemperature;//色温调试功能

        [JsonProperty("NEWPROTOCOL")]
        public bool NewProtocol;//协议升级

        /// <summary>
        /// IsTuDevice reads this flag, so a device reporting it counts as TU even when ProductName
        /// starts with neither "TU" nor "TV". IsSupport then holds such a device to the 1.6.0
        /// threshold.
        /// </summary>
        [JsonProperty("TU_PRODUCT")]
        public bool TU_PRODUCT;//SPOTS应答新增TU产品类型

        [JsonProperty("RELAYPOWER")]
        public bool RelayPower;//继电器开关机功能

        [JsonProperty("RELAYPOWERCONFIG")]
        public bool RrelayPowerConfig;//继电器开关机配置功能

        [JsonProperty("POWERCUSTOMCONFIG")]
        public bool PowerCustomConfig;//支持功率自定义配置

        [JsonProperty("SOLIDPOWER")]
        public bool SolidPower;//支持功率绝对值配置

        [JsonProperty("PowerManager")]
        public PowerManager PowerManager;//开关机配置功能

        [JsonProperty("ReceiveCard")]
        public ReceiveCardClass ReceiveCard;//接收卡信息调试功能

        [JsonProperty("PlayManager")]
        public PlayManager PlayManager;//播放模式

        [JsonProperty("ScreenConfig")]
        public ScreenConfig ScreenConfig;//屏幕编辑

        [JsonProperty("NEXUSFONT")]
        public bool FontManager;//字体管理

        [JsonProperty("SensorBoard")]
        public SensorBoard SensorBoard;

        [JsonProperty("Logcat")]
        public Logcat Logcat;

        [JsonProperty("GPSLOCATION")]
        public bool GPSLOCATION;//GPS定位

        [JsonProperty("TERMINALINFO")]
        public bool TerminalInfo;//设备信息

        [JsonProperty("RESET")]
        public bool Reset;//恢复出厂设置

        [JsonProperty("RESET_INFO")]
        public bool Reset_info;//恢复出厂是否保留信息

        /// <summary>
        /// Declared dynamic, so it keeps whatever shape the device sends. A JSON object or array
        /// arrives as a JToken and a primitive as its CLR value, so callers must inspect it at run
        /// time.
        /// </summary>
        [JsonProperty("ZipRunningLog")]
        public dynamic ZipRunningLog; //远程日志

        /// <summary>
        /// Typed as object, so it receives the same loosely typed value as ZipRunningLog and is
        /// null when the key is absent.
        /// </summary>
        [JsonProperty("SourceOutMode")]
        public object SourceOutMode { get; set; }//信号源输出模式

        [JsonProperty("InfraredDetector")]
        public InfraredDetector InfraredDetector { get; set; }//红外检测配置

        [JsonProperty("Rotation")]
        public Rotation Rotation;//画面旋转

        [JsonProperty("DeviceState")]
        public DeviceState DeviceState { get; set; }//设备状态（变量7.0）

        /// <summary>
        /// The getter returns true if the stored flag is set, or Resolution.CustomResolution is
        /// true, or RecommendCustomResolution is true while ResolutionNonList is false. For
        /// example, stored false, CustomResolution false, Recommend true and NonList false gives
        /// true. On write the derived value is emitted, so a round trip can turn a derived true
        /// into a stored true. Resolution must be non-null for the getter to work.
        /// </summary>
        [JsonProperty("CustomResolution")]
        public bool CustomResolution { get => _customResolution || Resolution.CustomResolution || (Resolution.RecommendCustomResolution && !Resolution.ResolutionNonList); set => _customResolution = value; }

        /// <summary>
        /// The JSON key "Brightness" differs from the member name. The constructor creates the
        /// object with every flag false.
        /// </summary>
        [JsonProperty("Brightness")]
        public BrightnessConfig BrightConfig;//亮度配置及变量

        /// <summary>
        /// The JSON key "Upgrade" feeds this member. Both upgrade flags start false.
        /// </summary>
        [JsonProperty("Upgrade")]
        public UpgradeConfig UGConfig;//升级功能配置

        /// <summary>
        /// Not created in the constructor, so it stays null when the device omits "Demote".
        /// </summary>
        [JsonProperty("Demote")]
        public Demote Demote { get; set; }//下行保护

        [JsonProperty("DISPLAYCONTROL")]
        public bool Displaycontrol { get; set; }//开关机功能(全部)

        [JsonProperty("Network")]
        public Network Network;

        /// <summary>
        /// Created in the constructor with Specifications false and DisplaySenderFpgaVer true.
        /// </summary>
        [JsonProperty("DeviceInfo")]
        public DeviceInfo DeviceInfo;

        /// <summary>
        /// Not created in the constructor, so it stays null when the key is absent.
        /// </summary>
        [JsonProperty("CscParameters")]
        public CSCParameters CscParameters { get; set; } //CSC参数

        [JsonProperty("Traffic")]
        public Traffic Traffic { get; set; }
    }

    [DataContract]
    public class Demote
    {
        [JsonProperty("IsReportWs")]
        public bool IsReportWs { get; set; }//下行保护

        [JsonProperty("IsSupport")]
        public bool IsSupport { get; set; }

    }

    public class RenderModeInfo
    {
        [JsonProperty("IsSupport")]
        public bool IsSupport { get; set; }
        [JsonProperty("IsSupportOpenGLRenderMode")]
        public bool IsSupportOpenGLRenderMode { get; set; }
        [JsonProperty("IsSupportSurfaceViewRenderMode")]
        public bool IsSupportSurfaceViewRenderMode { get; set; }
    }
    /// <summary>
    /// Has no DataContract, so Newtonsoft maps every public property here, and the explicit keys
    /// match the C# names.
    /// </summary>
    public class ReceiveCardClass
    {
        [JsonProperty("IsSupport")]
        public bool IsSupport { get; set; }
        [JsonProperty("Config")]
        public bool Config { get; set; }
        [JsonProperty("Temperature")]
        public bool Temperature { get; set; }
        /// <summary>
        /// 是否支持
        /// </summary>
        [JsonProperty("IsSupportProduct")]
        public bool IsSupportProduct { get; set; }
    }
    public class Rotation
    {
        [JsonProperty("IsSupport")]
        public bool IsSupport { get; set; }
    }
    /// <summary>
    /// Has no DataContract, so the unattributed public fields IsSupport and SensorInfo are still
    /// mapped under their own names. Only the other two fields carry explicit keys.
    /// </summary>
    public class SensorBoard
    {
        public bool IsSupport;
        public bool SensorInfo;

        /// <summary>
        /// 是否支持
        /// </summary>
        [JsonProperty("IsSupportProduct")]
        public bool IsSupportProduct;

        [JsonProperty("IsSupportSensorConfigUpdate")]
        public bool IsSupportSensorConfigUpdate;
    }

    /// <summary>
    /// Every flag defaults to false and is set only when the device's "Brightness" object carries
    /// it.
    /// </summary>
    [DataContract]
    public class BrightnessConfig
    {
        [JsonProperty("V2")]
        public bool V2;//亮度配置性能优化v1.3.0

        [JsonProperty("Validity")]
        public bool Validity;//生效时间配置v1.3.0

        [JsonProperty("CompleteCron")]
        public bool CompleteCron;//周计划 v1.3.0

        [JsonProperty("FloatValue")]
        public bool FloatValue;//周计划 v1.3.0

        [JsonProperty("SupportPeriod")]
        public bool SupportPeriod;//周计划 v1.11.0
    }

    /// <summary>
    /// The properties wrap private fields with no extra logic, and both default to false.
    /// </summary>
    [DataContract]
    public class UpgradeConfig
    {
        private bool _isSupportCheckValid;
        private bool _isSupportCustomUpdate;
        [JsonProperty("IsSupportCheckValid")]
        public bool IsSupportCheckValid { get => _isSupportCheckValid; set => _isSupportCheckValid = value; }

        [JsonProperty("IsSupportCustomUpdate")]
        public bool IsSupportCustomUpdate { get => _isSupportCustomUpdate; set => _isSupportCustomUpdate = value; }
    }

    [DataContract]
    public class DeviceInfo
    {
        private bool _Specifications;

        [JsonProperty("Specifications")]
        public bool Specifications { get => _Specifications; set => _Specifications = value; }

        /// <summary>
        /// The initializer makes this true even when DeviceInfo is built outside the SFConfigInfo
        /// constructor, while Specifications starts false.
        /// </summary>
        [JsonProperty("DisplaySenderFpgaVer")]
        public bool DisplaySenderFpgaVer { get; set; }=true;
    }

    /// <summary>
    /// Several keys differ from their property names. "ApWall" maps to IsSupportApWall, "APPower"
    /// to ApPower, "IsSupportSimModeSwitch" to IsSupportSimSwitch, "IsSupportGetModuleInfo" to
    /// IsSupportModuleInfo, "IsSupportApChannelSet" to IsSupportApChannel and "ApAutoChannel" to
    /// IsApAutoChannel. Renaming a property leaves the JSON mapping unchanged, while editing a key
    /// string changes what is read.
    /// </summary>
    [DataContract]
    public class Network
    {
        private bool _isSupportModuleUpdate;
        private bool _isSupport;
        private bool _wifi;
        private bool _wired;
        private bool _ap;
        private bool _isSupportApWall;
        private bool _apPower;
        private bool _mobile;
        private bool _isSupportNetworkCheck;
        private bool _isSupportMultiDns;
        private bool _WiFiApSwitch;
        private bool _WiredNetworkConnectionWifi;
        private bool _apn;
        private bool _airPlane;
        private bool _workStateFor4G;
        private bool _netStateFor4G;
        private bool _restart4GModule;
        private bool _log4G;
        private bool _isApAutoChannel;
        private bool _isSupportChannelList;

        [JsonProperty("IsSupportModuleUpdate")]
        public bool IsSupportModuleUpdate { get => _isSupportModuleUpdate; set => _isSupportModuleUpdate = value; }

        [JsonProperty("IsSupport")]
        public bool IsSupport { get => _isSupport; set => _isSupport = value; }

        [JsonProperty("Wifi")]
        public bool Wifi { get => _wifi; set => _wifi = value; }

        [JsonProperty("Wired")]
        public bool Wired { get => _wired; set => _wired = value; }

        [JsonProperty("AP")]
        public bool AP { get => _ap; set => _ap = value; }

        [JsonProperty("ApWall")]
        public bool IsSupportApWall { get => _isSupportApWall; set => _isSupportApWall = value; }

        [JsonProperty("APPower")]
        public bool ApPower { get => _apPower; set => _apPower = value; }

        [JsonProperty("Mobile")]
        public bool Mobile { get => _mobile; set => _mobile = value; }

        [JsonProperty("IsSupportNetworkCheck")]
        public bool IsSupportNetworkCheck { get => _isSupportNetworkCheck; set => _isSupportNetworkCheck = value; }

        [JsonProperty("IsSupportMultiDns")]
        public bool IsSupportMultiDns { get => _isSupportMultiDns; set => _isSupportMultiDns = value; }

        [JsonProperty("WiFiApSwitch")]
        public bool WiFiApSwitch { get => _WiFiApSwitch; set => _WiFiApSwitch = value; }

        [JsonProperty("WiredNetworkConnectionWifi")]
        public bool WiredNetworkConnectionWifi { get => _WiredNetworkConnectionWifi; set => _WiredNetworkConnectionWifi = value; }

        [JsonProperty("Apn")]
        public bool Apn { get => _apn; set => _apn = value; }

        [JsonProperty("AirPlane")]
        public bool AirPlane { get => _airPlane; set => _airPlane = value; }

        [JsonProperty("WorkStateFor4G")]
        public bool WorkStateFor4G { get => _workStateFor4G; set => _workStateFor4G = value; }

        [JsonProperty("NetStateFor4G")]
        public bool NetStateFor4G { get => _netStateFor4G; set => _netStateFor4G = value; }

        [JsonProperty("Restart4GModule")]
        public bool Restart4GModule { get => _restart4GModule; set => _restart4GModule = value; }

        [JsonProperty("Log4G")]
        public bool Log4G { get => _log4G; set => _log4G = value; }

        [JsonProperty("IsSupportSimModeSwitch")]
        public bool IsSupportSimSwitch { get; set; }

        [JsonProperty("IsSupportGetModuleInfo")]
        public bool IsSupportModuleInfo { get; set; }

        [JsonProperty("IsSupportModuleVersionUpdate")]
        public bool IsSupportModuleVersionUpdate { get; set; }

        [JsonProperty("IsSupportApChannelSet")]
        public bool IsSupportApChannel { get; set; }

        [JsonProperty("HiddenSSID")]
        public bool HiddenSSID { get; set; }

        [JsonProperty("ApAutoChannel")]
        public bool IsApAutoChannel { get => _isApAutoChannel; set => _isApAutoChannel = value; }

        /// <summary>
        /// Unlike its neighbours, this key starts with a lowercase "i", and serialized output uses
        /// exactly that spelling.
        /// </summary>
        [JsonProperty("isSupportChannelList")]
        public bool IsSupportChannelList { get => _isSupportChannelList; set => _isSupportChannelList = value; }
    }
}
