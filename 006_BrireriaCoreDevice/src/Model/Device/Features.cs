/*
 * Describes which features a device supports, with one class per area: video source, radio
 * frequency, monitoring, time, resolution, playback, power, services and screen configuration.
 * Most members are booleans bound to JSON through JsonProperty keys. A flag that is missing from
 * the JSON keeps its field default, which is false unless the code starts it at true. Most classes
 * carry DataContract, which switches Newtonsoft.Json to opt-in, so only members marked
 * JsonProperty are read or written. VideoSource owns nested Input, Output and VideoScale objects,
 * PlayManager owns a RenderModeInfo, and SupportedFunctionConfig pairs a version string with an
 * SFConfigInfo.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace brireria.Core.Device.Model.Device
{
    /// <summary>
    /// 视频源
    /// </summary>
    [DataContract]
    public class VideoSource
    {
        /// <summary>
        /// Group-level flag. Input and Output each carry their own IsSupport, so these are three
        /// separate JSON values and none is computed from another.
        /// </summary>
        private bool _isSupport;
        /// <summary>
        /// 是否支持
        /// </summary>
        [JsonProperty("IsSupport")]
        public bool IsSupport
        {
            get { return _isSupport; }
            set { _isSupport = value; }
        }

        private bool _hdmi;
        /// <summary>
        /// HdmiOut
        /// </summary>
        [JsonProperty("Hdmi")]
        public bool Hdmi
        {
            get { return _hdmi; }
            set { _hdmi = value; }
        }

        /// <summary>
        /// Nested object under the key "Input". The constructor creates it, so it is non-null after
        /// construction unless the JSON or a caller sets it to null.
        /// </summary>
        [JsonProperty("Input")]
        public Input InputSource { get; set; }

        /// <summary>
        /// Output settings under the key "Output", created in the constructor the same way as
        /// InputSource.
        /// </summary>
        [JsonProperty("Output")]
        public Output Outputource { get; set; }

        private bool _videoPolicy;
        [JsonProperty("VideoPolicy")]
        public bool VideoPolicy
        {
            get { return _videoPolicy; }
            set { _videoPolicy = value; }
        }

        private bool _timedSwitch;
        [JsonProperty("TimedSwitch")]
        public bool TimedSwitch
        {
            get { return _timedSwitch; }
            set { _timedSwitch = value; }
        }

        /// <summary>
        /// 是否是最新的视频源管理界面 终端V2.0（只有T5有这个V2.0）
        /// </summary>
        [JsonProperty("V2")]
        public bool VideoVersion2 { get; set; }

        /// <summary>
        /// Holds the full-screen flag for video scaling; it is also created in the constructor.
        /// </summary>
        [JsonProperty("VideoScale")]
        public VideoScale VideoScale { get; set; }

        /// <summary>
        /// The constructor creates all three nested objects. A reply that omits "Input", "Output"
        /// or "VideoScale" therefore still leaves usable objects with their defaults. Newtonsoft's
        /// default handling fills an existing object rather than replacing it, but an explicit null
        /// in the JSON does replace it.
        /// </summary>
        public VideoSource()
        {
            InputSource = new Input();
            Outputource = new Output();
            VideoScale = new VideoScale();
        }
    }

    /// <summary>
    /// 视频缩放
    /// 全屏显示
    /// </summary>
    [DataContract]
    public class VideoScale
    {
        /// <summary>
        /// The only member of VideoScale; it is false unless the JSON sets it.
        /// </summary>
        [JsonProperty("FullScreen")]
        public bool FullScreen { get; set; }
    }

    /// <summary>
    /// Input settings nested under VideoSource. Two of its four flags start as true.
    /// </summary>
    [DataContract]
    public class Input
    {
        private bool _isSupport;
        /// <summary>
        /// 是否支持
        /// </summary>
        [JsonProperty("IsSupport")]
        public bool IsSupport
        {
            get { return _isSupport; }
            set { _isSupport = value; }
        }

        private bool _hdmi;
        /// <summary>
        /// HdmiIn
        /// </summary>
        [JsonProperty("Hdmi")]
        public bool Hdmi
        {
            get { return _hdmi; }
            set { _hdmi = value; }
        }

        /// <summary>
        /// Starts as true, so an Input read without this key, including the one VideoSource builds,
        /// reports HDMI-first playback.
        /// </summary>
        private bool _hdmiFirst = true;
        /// <summary>
        /// HDMI 优先播放
        /// default true
        /// </summary>
        [JsonProperty("HdmiFirst")]
        public bool HdmiFirst
        {
            get { return _hdmiFirst; }
            set { _hdmiFirst = value; }
        }

        /// <summary>
        /// Also true by default. A reply must send "HdmiScale": false to turn off full-screen
        /// display of HDMI input.
        /// </summary>
        private bool _hdmiScale = true;
        /// <summary>
        /// HDMI输入视频是否全屏显示
        /// default true
        /// </summary>
        [JsonProperty("HdmiScale")]
        public bool HdmiScale
        {
            get { return _hdmiScale; }
            set { _hdmiScale = value; }
        }
    }

    [DataContract]
    public class Output
    {
        private bool _isSupport;
        /// <summary>
        /// 是否支持
        /// </summary>
        [JsonProperty("IsSupport")]
        public bool IsSupport
        {
            get { return _isSupport; }
            set { _isSupport = value; }
        }

        /// <summary>
        /// Kept separate from IsSupport: the two are independent keys, and neither implies the
        /// other in this class.
        /// </summary>
        private bool _hdmiToLvds;
        /// <summary>
        /// 通过转换板输出LVDS/MIPI信号
        /// </summary>
        [JsonProperty("HdmiToLvds")]
        public bool HdmiToLvds
        {
            get { return _hdmiToLvds; }
            set { _hdmiToLvds = value; }
        }
    }

    /// <summary>
    /// 射频管理
    /// </summary>
    [DataContract]
    public class RadioFrequencyManage
    {
        /// <summary>
        /// Group switch for radio frequency. The LoRa info flag and the region-selection flag below
        /// are separate keys, read independently of this one.
        /// </summary>
        private bool _isSupport;
        /// <summary>
        /// 是否支持
        /// </summary>
        [JsonProperty("IsSupport")]
        public bool IsSupport
        {
            get { return _isSupport; }
            set { _isSupport = value; }
        }

        /// <summary>
        /// Reported apart from IsSupport, so a device can report LoRa info support and region
        /// selection (the next flag) in any combination.
        /// </summary>
        private bool _isSupportLoraInfo;
        /// <summary>
        /// 是否支持loraInfo
        /// </summary>
        [JsonProperty("IsSupportLoraInfo")]
        public bool IsSupportLoraInfo
        {
            get { return _isSupportLoraInfo; }
            set { _isSupportLoraInfo = value; }
        }

        private bool _isSupportProduct;
        /// <summary>
        /// 是否支持射频发射区域选择
        /// </summary>
        [JsonProperty("IsSupportProduct")]
        public bool IsSupportProduct
        {
            get { return _isSupportProduct; }
            set { _isSupportProduct = value; }
        }
    }

    /// <summary>
    /// Monitoring group: system monitoring support plus ClearMedia, Memory, CPU and
    /// AmbientBrightness. Each is an independent key that defaults to false.
    /// </summary>
    [DataContract]
    public class Monitoring
    {
        private bool _isSupport;
        /// <summary>
        /// 是否支持系统监控
        /// </summary>
        [JsonProperty("IsSupport")]
        public bool IsSupport
        {
            get { return _isSupport; }
            set { _isSupport = value; }
        }

        private bool _clearMedia;
        /// <summary>
        /// 是否支持清除媒体文件（只对旧的服务器使用，2020）
        /// </summary>
        [JsonProperty("ClearMedia")]
        public bool ClearMedia
        {
            get { return _clearMedia; }
            set { _clearMedia = value; }
        }

        private bool _memory;
        /// <summary>
        /// 是否支持内存清理
        /// </summary>
        [JsonProperty("Memory")]
        public bool Memory
        {
            get { return _memory; }
            set { _memory = value; }
        }

        private bool _cpu;
        /// <summary>
        /// 是否支持查看CPU
        /// </summary>
        [JsonProperty("CPU")]
        public bool CPU
        {
            get { return _cpu; }
            set { _cpu = value; }
        }

        private bool _ambientBrightness;
        /// <summary>
        /// 是否支持屏幕环境亮度是否支持屏幕的参数设置
        /// </summary>
        [JsonProperty("AmbientBrightness")]
        public bool AmbientBrightness
        {
            get { return _ambientBrightness; }
            set { _ambientBrightness = value; }
        }
    }

    /// <summary>
    /// 终端时间控制
    /// 参数用于控制显示
    /// </summary>
    [DataContract]
    public class TimeControl
    {
        /// <summary>
        /// Time control group. The code links none of the other flags in this class to IsSupport;
        /// each is read as its own key.
        /// </summary>
        private bool _isSupport;
        /// <summary>
        /// 是否支持时间控制
        /// </summary>
        [JsonProperty("IsSupport")]
        public bool IsSupport
        {
            get { return _isSupport; }
            set { _isSupport = value; }
        }

        private bool _manual;
        /// <summary>
        /// 是否支持保存时间
        /// </summary>
        [JsonProperty("Manual")]
        public bool Manual
        {
            get { return _manual; }
            set { _manual = value; }
        }

        /// <summary>
        /// NTP support does not depend on Manual; a device may report either one, both or neither.
        /// </summary>
        private bool _ntp;
        /// <summary>
        /// 是否支持NTP时间同步
        /// </summary>
        [JsonProperty("NTP")]
        public bool NTP
        {
            get { return _ntp; }
            set { _ntp = value; }
        }

        /// <summary>
        /// LoRa option for time setting. It is separate from RadioFrequencyManage's LoRa info flag,
        /// and the two classes share no state.
        /// </summary>
        private bool _lora;
        /// <summary>
        /// 是否支持LoRa选项
        /// </summary>
        [JsonProperty("Lora")]
        public bool Lora
        {
            get { return _lora; }
            set { _lora = value; }
        }

        /// <summary>
        /// GPS, NTPServer, DayLightOffset and UnifiedTimeZoneV1 are auto-properties without backing
        /// fields, unlike the flags above, but they map to JSON the same way.
        /// </summary>
        [JsonProperty("GPS")]
        public bool GPS { get; set; }

        [JsonProperty("NTPServer")]
        public bool NTPServer { get; set; }

        [JsonProperty("DayLightOffset")]
        public bool DayLightOffset { get; set; }

        /// <summary>
        /// 是否支持统一时区v1，时区的统一
        /// 统一时区原则：东八区（上海、天津）============>UTC[+8]
        /// 新旧版本时区功能可能存在一些差异，如果不支持，默认按 UTC+8 处理
        /// </summary>
        [JsonProperty("UnifiedTimeZoneV1")]
        public bool UnifiedTimeZoneV1 { get; set; }
    }

    /// <summary>
    /// Resolution group. All eight of its flags default to false when their keys are absent.
    /// </summary>
    [DataContract]
    public class Resolution
    {
        private bool _isSupport;
        /// <summary>
        /// 是否支持
        /// </summary>
        [JsonProperty("IsSupport")]
        public bool IsSupport
        {
            get { return _isSupport; }
            set { _isSupport = value; }
        }

        /// <summary>
        /// The reboot flag after this one describes what happens when the recommended resolution is
        /// changed. Both are plain keys, and the code does not check one against the other.
        /// </summary>
        private bool _recommendCustomResolution;
        /// <summary>
        /// 推荐分辨率是否使用自定义的列表
        /// </summary>
        [JsonProperty("RecommendCustomResolution")]
        public bool RecommendCustomResolution
        {
            get { return _recommendCustomResolution; }
            set { _recommendCustomResolution = value; }
        }

        private bool _recommendCustomResolutionReboot;
        /// <summary>
        /// 修改推荐分辨率后是否需要重启生效
        /// </summary>
        [JsonProperty("RecommendCustomResolutionReboot")]
        public bool RecommendCustomResolutionReboot
        {
            get { return _recommendCustomResolutionReboot; }
            set { _recommendCustomResolutionReboot = value; }
        }

        /// <summary>
        /// Uses a lower-case key, "autoScreenMatchingResolution", unlike the other keys in this
        /// class.
        /// </summary>
        [JsonProperty("autoScreenMatchingResolution")]
        public bool AutoScreenMatchingResolution { get; set; }

        /// <summary>
        /// The key "Resolution_Non_List" contains underscores, so the property name and the JSON
        /// key differ.
        /// </summary>
        private bool _resolutionNonList;
        /// <summary>
        /// 读取所有可支持的分辨率（通过EDID）
        /// 向服务获取分辨率列表，然后根据
        /// </summary>
        [JsonProperty("Resolution_Non_List")]
        public bool ResolutionNonList
        {
            get { return _resolutionNonList; }
            set { _resolutionNonList = value; }
        }

        /// <summary>
        /// Mode switching for the video source is a member of this class, not of VideoSource.
        /// </summary>
        private bool _customVideoSourceModeSwitching;
        /// <summary>
        /// 支持视频源主动模式切换
        /// </summary>
        [JsonProperty("CustomVideoSourceModeSwitching")]
        public bool CustomVideoSourceModeSwitching
        {
            get { return _customVideoSourceModeSwitching; }
            set { _customVideoSourceModeSwitching = value; }
        }

        private bool _customResolution;
        /// <summary>
        /// 支持用户自定义分辨率
        /// </summary>
        [JsonProperty("CustomResolution")]
        public bool CustomResolution
        {
            get { return _customResolution; }
            set { _customResolution = value; }
        }

        /// <summary>
        /// A second key alongside CustomResolution. The two values are stored separately, and one
        /// does not imply the other here.
        /// </summary>
        private bool _customResolutionV2;
        [JsonProperty("CustomResolutionV2")]
        public bool CustomResolutionV2
        {
            get { return _customResolutionV2; }
            set { _customResolutionV2 = value; }
        }
    }

    [DataContract]
    public class PlayManager
    {
        /// <summary>
        /// HDMI audio output flag. Every PlayManager flag defaults to false except SupportPause and
        /// ColorfulTextStroke.
        /// </summary>
        private bool _mediaHdmi;
        /// <summary>
        /// 是否支持HDMI音频输出
        /// </summary>
        [JsonProperty("MediaHdmi")]
        public bool MediaHdmi
        {
            get { return _mediaHdmi; }
            set { _mediaHdmi = value; }
        }

        private bool _isSupport;
        /// <summary>
        /// 播放管理是否支持
        /// </summary>
        [JsonProperty("IsSupport")]
        public bool IsSupport
        {
            get { return _isSupport; }
            set { _isSupport = value; }
        }

        /// <summary>
        /// True by default, so a device whose reply lacks "supportPause" is treated as supporting
        /// pause. This key is lower-case, unlike most others here.
        /// </summary>
        private bool _supportPause = true;
        /// <summary>
        /// 播放管理是否支持暂停播放（V2.5）
        /// </summary>
        [JsonProperty("supportPause")]
        public bool SupportPause
        {
            get { return _supportPause; }
            set { _supportPause = value; }
        }

        /// <summary>
        /// ProgramListManager, CheckPlayer, ParagrapSetting and SuperWideScreen each have their own
        /// key and are false when absent.
        /// </summary>
        private bool _programListManager;
        [JsonProperty("ProgramListManager")]
        public bool ProgramListManager
        {
            get { return _programListManager; }
            set { _programListManager = value; }
        }

        private bool _checkPlayer;
        [JsonProperty("CheckPlayer")]
        public bool CheckPlayer
        {
            get { return _checkPlayer; }
            set { _checkPlayer = value; }
        }

        private bool _paragrapSetting;
        [JsonProperty("ParagrapSetting")]
        public bool ParagrapSetting
        {
            get { return _paragrapSetting; }
            set { _paragrapSetting = value; }
        }

        private bool _superWideScreen;
        [JsonProperty("SuperWideScreen")]
        public bool SuperWideScreen
        {
            get { return _superWideScreen; }
            set { _superWideScreen = value; }
        }

        /// <summary>
        /// BackupsAndPresetProgram and PresetPicture are separate keys, so a device may report one
        /// without the other.
        /// </summary>
        private bool _backupsAndPresetProgram;
        /// <summary>
        /// 是否支持备份和预制内容
        /// </summary>
        [JsonProperty("BackupsAndPresetProgram")]
        public bool BackupsAndPresetProgram
        {
            get { return _backupsAndPresetProgram; }
            set { _backupsAndPresetProgram = value; }
        }

        private bool _PresetPicture;
        /// <summary>
        /// 是否支持预制图片
        /// </summary>
        [JsonProperty("PresetPicture")]
        public bool PresetPicture
        {
            get { return _PresetPicture; }
            set { _PresetPicture = value; }
        }

        private bool _simpleUDiskProgram;
        /// <summary>
        /// 是否是极简版的U盘导入、导出
        /// </summary>
        [JsonProperty("SimpleUDiskProgram")]
        public bool SimpleUDiskProgram
        {
            get { return _simpleUDiskProgram; }
            set { _simpleUDiskProgram = value; }
        }

        private bool _customizeImage;
        /// <summary>
        /// 是否支持定制的播放节目，涉及到播放的区域微调
        /// </summary>
        [JsonProperty("CustomizeImage")]
        public bool CustomizeImage
        {
            get { return _customizeImage; }
            set { _customizeImage = value; }
        }

        private bool _playerVersion;
        /// <summary>
        /// 是否支持获取播放器的版本号
        /// </summary>
        [JsonProperty("PlayerVersion")]
        public bool PlayerVersion
        {
            get { return _playerVersion; }
            set { _playerVersion = value; }
        }

        /// <summary>
        /// Under DataContract opt-in, only this underscore-named property is bound to
        /// "EnableRenderModeSwitch". The EnableRenderModeSwitch property below has no JsonProperty
        /// and simply reads and writes this one, so both always hold the same value.
        /// </summary>
        [JsonProperty("EnableRenderModeSwitch")]
        public bool _enableRenderModeSwitch { get; set; }
        /// <summary>
        /// 是否启用渲染模式切换
        /// </summary>
        public bool EnableRenderModeSwitch
        {
            get { return _enableRenderModeSwitch; }
            set { _enableRenderModeSwitch = value; }
        }

        /// <summary>
        /// 渲染模式设置信息
        /// 
        /// 只有 EnableRenderModeSwitch 不支持渲染模式切换时返回
        /// </summary>
        private RenderModeInfo _renderMode = new RenderModeInfo();
        /// <summary>
        /// 渲染模式设置信息
        /// 
        /// 只有 EnableRenderModeSwitch 不支持渲染模式切换时返回
        /// </summary>
        [JsonProperty("RenderMode")]
        public RenderModeInfo RenderMode
        {
            // Starts as a new RenderModeInfo, so it stays non-null unless the JSON sends null for
            // "RenderMode" or a caller assigns null.
            get { return _renderMode; }
            set { _renderMode = value; }
        }

        private bool _programImport;
        /// <summary>
        /// 是否支持节目列表的导入、导出
        /// </summary>
        [JsonProperty("ProgramImport")]
        public bool ProgramImport
        {
            get { return _programImport; }
            set { _programImport = value; }
        }

        /// <summary>
        /// True by default, so text stroke is treated as supported when "ColorfulTextStroke" is
        /// absent.
        /// </summary>
        private bool _colorfulTextStroke = true;
        /// <summary>
        /// 是否支持字幕描边
        /// </summary>
        [JsonProperty("ColorfulTextStroke")]
        public bool ColorfulTextStroke
        {
            get { return _colorfulTextStroke; }
            set { _colorfulTextStroke = value; }
        }

        /// <summary>
        /// The last PlayManager flag. Like the others without an initializer, it is false when its
        /// key is missing.
        /// </summary>
        private bool _getProgramCount;
        /// <summary>
        /// 是否支持播放器获取节目总数
        /// </summary>
        [JsonProperty("GetProgramCount")]
        public bool GetProgramCount
        {
            get { return _getProgramCount; }
            set { _getProgramCount = value; }
        }
    }

    /// <summary>
    /// Power control group. RelayPowerConfig and FunctionPowerConfig are stored independently of
    /// RelayPower and FunctionPower, so any rule that a config flag applies only when its base flag
    /// is set must be checked by the code that reads them.
    /// </summary>
    [DataContract]
    public class PowerManager
    {

        /// <summary>
        /// Top-level power flag. The IsSupportProduct key below also appears in
        /// RadioFrequencyManage and InfraredDetector, each time inside its own class.
        /// </summary>
        private bool _isSupport;
        /// <summary>
        /// 当前终端设备是否支持开关机控制
        /// </summary>
        [JsonProperty("IsSupport")]
        public bool IsSupport
        {
            get { return _isSupport; }
            set { _isSupport = value; }
        }

        /// <summary>
        /// 是否支持升级
        /// </summary>
        [JsonProperty("IsSupportProduct")]
        public bool IsSupportProduct { get; set; }

        /// <summary>
        /// 制电源（机械开机信号）
        /// </summary>
        [JsonProperty("RelayPower")]
        public bool RelayPower { get; set; }

        /// <summary>
        /// 支持设置 RelayControl 参数，RelayPower==true 时生效
        /// </summary>
        [JsonProperty("RelayPowerConfig")]
        public bool RelayPowerConfig { get; set; }

        /// <summary>
        /// 恒压电源（固态开机信号）、传统功放开机切换
        /// </summary>
        [JsonProperty("SolidPower")]
        public bool SolidPower { get; set; }

        /// <summary>
        /// 传统功放开机切换时支持支持高级设置
        /// </summary>
        [JsonProperty("PowerCustomConfig")]
        public bool PowerCustomConfig { get; set; }

        /// <summary>
        /// 敏感器开机
        /// </summary>
        [JsonProperty("FunctionPower")]
        public bool FunctionPower { get; set; }

        /// <summary>
        /// 支持设置 WaitingTime、FunctionDetectionFrequency 参数 FunctionPower==true 时生效
        /// </summary>
        [JsonProperty("FunctionPowerConfig")]
        public bool FunctionPowerConfig { get; set; }

        /// <summary>
        /// 敏感器开机
        /// </summary>
        [JsonProperty("FunctionPowerManager")]
        public bool FunctionPowerManager { get; set; }

        /// <summary>
        /// 开机没接收到视频信号的时间
        /// </summary>
        [JsonProperty("FunctionDelayTime")]
        public bool FunctionDelayTime { get; set; }

        /// <summary>
        ///  3363之前版本、比较新版本有取0、取1的版本差异
        /// </summary>
        [JsonProperty("LabelEnable")]
        public bool LabelEnable { get; set; }

        /// <summary>
        /// BootAnimation and FunctionSensorConfig use backing fields, while the flags above are
        /// auto-properties; the JSON mapping is the same either way.
        /// </summary>
        private bool _bootAnimation;
        /// <summary>
        /// 开机动画
        /// </summary>
        [JsonProperty("BootAnimation")]
        public bool BootAnimation
        {
            get { return _bootAnimation; }
            set { _bootAnimation = value; }
        }

        private bool _functionSensorConfig;
        /// <summary>
        /// 出厂默认灵敏感器配置文件
        /// </summary>
        [JsonProperty("FunctionSensorConfig")]
        public bool FunctionSensorConfig
        {
            get { return _functionSensorConfig; }
            set { _functionSensorConfig = value; }
        }

        [JsonProperty("FunctionIndexControl")]
        public bool FunctionIndexControl { get; set; }
    }

    /// <summary>
    /// Service flags. The key "SSH_SYS" maps to IsSSH_SYS, "SSH" to IsSSH and "MonitorWeb" to
    /// IsMonitorWeb, so the property names carry an Is prefix that the JSON keys lack.
    /// </summary>
    [DataContract]
    public class DevService
    {

        private bool _isSSH_SYS;
        [JsonProperty("SSH_SYS")]
        public bool IsSSH_SYS
        {
            get { return _isSSH_SYS; }
            set { _isSSH_SYS = value; }
        }

        private bool _isSSH;
        /// <summary>
        /// 设备是否提供SSH服务
        /// </summary>
        [JsonProperty("SSH")]
        public bool IsSSH
        {
            get { return _isSSH; }
            set { _isSSH = value; }
        }

        private bool _isMonitorWeb;
        /// <summary>
        /// 设备是否提供Web监视服务
        /// </summary>
        [JsonProperty("MonitorWeb")]
        public bool IsMonitorWeb
        {
            get { return _isMonitorWeb; }
            set { _isMonitorWeb = value; }
        }
    }

    /// <summary>
    /// A group with a single flag under the key "IsSupport".
    /// </summary>
    [DataContract]
    public class ReverseServer
    {
        private bool _isSupport;
        /// <summary>
        /// 是否支持反向连接
        /// </summary>
        [JsonProperty("IsSupport")]
        public bool IsSupport
        {
            get { return _isSupport; }
            set { _isSupport = value; }
        }
    }

    /// <summary>
    /// Screen configuration group. IsSupportFreeTrack is the one flag here that starts as true, so
    /// it stays true when the JSON omits it.
    /// </summary>
    [DataContract]
    public class ScreenConfig
    {

        /// <summary>
        /// Group flag for screen configuration. AutoSplice and the later flags are separate keys.
        /// </summary>
        private bool _isSupport;
        /// <summary>
        /// 是否支持
        /// </summary>
        [JsonProperty("IsSupport")]
        public bool IsSupport
        {
            get { return _isSupport; }
            set { _isSupport = value; }
        }

        /// <summary>
        /// The lower-case key "autoSplice" maps to AutoSplice.
        /// </summary>
        private bool _autoSplice;
        /// <summary>
        /// 自动拼接开关
        /// 用于控制内容拼接
        /// </summary>
        [JsonProperty("autoSplice")]
        public bool AutoSplice
        {
            get { return _autoSplice; }
            set { _autoSplice = value; }
        }

        /// <summary>
        /// 端口信息配置
        /// 用于控制 全部配置、屏参配置
        /// </summary>
        [JsonProperty("PortInfoConfiguration")]
        public bool PortInfoConfiguration { get; set; }

        /// <summary>
        /// 视频参考屏配置（V35R4版本开始支持冗余X,之前称为冗余MY）
        /// 用于控制屏参配置
        /// </summary>
        [JsonProperty("Redundancy")]
        public bool Redundancy { get; set; }

        [JsonProperty("LongScreen")]
        public bool LongScreen { get; set; }

        /// <summary>
        /// 设置任意尺寸
        /// </summary>
        [JsonProperty("RealScreenResolution")]
        public bool RealScreenResolution { get; set; }

        /// <summary>
        /// 支持动态的分辨率调整（用于自由运动平台）
        /// </summary>
        [JsonProperty("IsSupportFreeTrack")]
        public bool IsSupportFreeTrack { get; set; } = true;
    }

    /// <summary>
    /// IsSupport and IsSupportProduct are two separate keys, and both default to false.
    /// </summary>
    [DataContract]
    public class InfraredDetector
    {
        /// <summary>
        /// 设备是否支持
        /// </summary>
        [JsonProperty("IsSupport")]
        public bool IsSupport { get; set; }


        /// <summary>
        /// 当前设备是否支持
        /// </summary>
        [JsonProperty("IsSupportProduct")]
        public bool IsSupportProduct { get; set; }
    }

    /// <summary>
    /// 这个类用来记录是否在支持的产品上面运行，用于显示，兼容目前对于开机控制的范围控制
    /// </summary>
    public class DeviceState
    {
        /// <summary>
        /// 用于控制按键的锁定状态
        /// </summary>
        [JsonProperty("SystemPower")]
        public bool SystemPower { get; set; }
    }

    /// <summary>
    /// Logcat upload support, held as a single flag under "IsSupport".
    /// </summary>
    [DataContract]
    public class Logcat
    {
        private bool _isSupport;
        /// <summary>
        /// 设备是否提供Logcat上传功能
        /// </summary>
        [JsonProperty("IsSupport")]
        public bool IsSupport
        {
            get { return _isSupport; }
            set { _isSupport = value; }
        }
    }

    /// <summary>
    /// Unlike most classes here, this one has no DataContract, so Newtonsoft uses opt-out rules.
    /// Every public property is serialized, and the JsonProperty keys only fix their names.
    /// </summary>
    public class CSCParameters
    {
        /// <summary>
        /// 是否启用
        /// </summary>
        [JsonProperty("IsSupport")]
        public bool IsSupport { get; set; }

        /// <summary>
        /// 饱和度调节
        /// </summary>
        [JsonProperty("Saturation")]
        public bool Saturation { get; set; }

        /// <summary>
        /// 对比度调节
        /// </summary>
        [JsonProperty("Contrast")]
        public bool Contrast { get; set; }

        /// <summary>
        /// 色调调节
        /// </summary>
        [JsonProperty("Hue")]
        public bool Hue { get; set; }

        /// <summary>
        /// 冷暖调节
        /// </summary>
        [JsonProperty("ColorTemperature")]
        public bool ColorTemperature { get; set; }

        /// <summary>
        /// 锐度调节
        /// </summary>
        [JsonProperty("Sharpness")]
        public bool Sharpness { get; set; }
    }

    /// <summary>
    /// A group with a single flag for PlayService support.
    /// </summary>
    [DataContract]
    public class PlayServiceEnable
    {
        private bool _isSupport;
        /// <summary>
        /// 设备是否提供 PlayService 服务
        /// </summary>
        [JsonProperty("IsSupport")]
        public bool IsSupport
        {
            get { return _isSupport; }
            set { _isSupport = value; }
        }
    }

    /// <summary>
    /// Versioned container for details of supported functions. It has no parameterless constructor,
    /// so Newtonsoft.Json deserializes it through the version constructor, matching the "version"
    /// key to its parameter. It then sets ConfigInfo from "config_info".
    /// </summary>
    [DataContract]
    public class SupportedFunctionConfig
    {
        private string _version;
        private SFConfigInfo _configInfo;

        /// <summary>
        /// Always creates a fresh SFConfigInfo, so ConfigInfo is non-null after construction until
        /// a caller or a JSON null replaces it.
        /// </summary>
        public SupportedFunctionConfig(string version)
        {
            _version = version;
            _configInfo = new SFConfigInfo();
        }

        /// <summary>
        /// 支持的功能配置的版本
        /// </summary>
        [JsonProperty("version")]
        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }

        /// <summary>
        /// 支持的功能配置的详细信息
        /// </summary>
        [JsonProperty("config_info")]
        public SFConfigInfo ConfigInfo
        {
            get { return _configInfo; }
            set { _configInfo = value; }
        }
    }
}
