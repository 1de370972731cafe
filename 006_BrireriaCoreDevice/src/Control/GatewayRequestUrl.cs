/*
 * Holds, as compile-time string constants, the relative request paths the device layer uses to
 * reach the terminal, grouped by feature region. The class has no state and no methods, so there
 * is no call order to keep. Every value starts with "/" and carries no scheme, host or query
 * string. Most paths sit under "/terminal/core", with other route families under
 * "/terminal/emergency", "/terminal/tools", "/terminal/extend", "/api" and "/Rest". Because the
 * members are const, their text is copied into each call site at compile time, so a changed value
 * reaches only code rebuilt against it. Many Get and Set names share one identical path, and some
 * paths appear under several unrelated names, so the name documents intent and does not change the
 * string.
 */
namespace brireria.Core.Device.Control
{
    /// <summary>
    /// 网关地址管理类
    /// </summary>
    internal static class GatewayRequestUrl
    {
        #region 登陆和固件版本接口

        /// <summary>
        /// 登陆模块
        /// </summary>
        public const string LOGIN = "/terminal/core/v1/login";

        /// <summary>
        /// 获取固件版本
        /// </summary>
        public const string GETFIRMWAREVERSION = "/terminal/core/v1/version";
        /// <summary>
        /// Extends the GETFIRMWAREVERSION path with "/install/packages/get". Unlike most reads in
        /// this class, this one names the read in its own final "get" segment. It is a different
        /// string from GETFIRMWAREVERSION, so the two constants cannot be swapped for each other.
        /// </summary>
        public const string GetSoftwareVersion = "/terminal/core/v1/version/install/packages/get";

        /// <summary>
        /// 获取是否带LORA
        /// </summary>
        public const string nvGetIsExistsLora = "/terminal/core/v1/lora/info";

        /// <summary>
        /// 获取选配信息
        /// </summary>
        public const string nvGetReceiveCardRegionInfo = "/terminal/core/v1/monitor/receivercard/info";

        /// <summary>
        /// A second receiver-card info path that is not an alias of nvGetReceiveCardRegionInfo.
        /// That constant ends in "monitor/receivercard/info", while this one ends in
        /// "receiveCard/versionInfo/get". The segments differ both in wording and in letter case,
        /// so a caller must pick the constant that matches the route it needs.
        /// </summary>
        public const string nvGetReceiveCardRegionInfo2 = "/terminal/core/v1/receiveCard/versionInfo/get";

        /// <summary>
        /// 获取机器信息
        /// </summary>
        public const string NVGETPRODUCTDEVICE = "/terminal/core/v1/support/function/config";

        /// <summary>
        /// 获取设备信息
        /// </summary>
        public const string get_Device_Path = "/terminal/core/v1/support/function/product/device/info";

        /// <summary>
        /// 登录账户密码
        /// </summary>
        public const string nvSetUserInfo = "/terminal/core/v1/login/account/modify";

        /// <summary>
        /// 获取屏幕信息
        /// </summary>
        public const string GetScreenUserInfo = "/terminal/core/v1/screen/name/address";

        /// <summary>
        /// 修改用户信息
        /// </summary>
        public const string nvModifyUserInfo = "/terminal/core/v1/version/userinfo/modify";

        /// <summary>
        /// 获取屏幕模组信息
        /// </summary>
        public const string nvGetModuleInfo = "/terminal/core/v1/softsim/info";
        #endregion

        #region 亮度接口

        /// <summary>
        /// 设置亮度控制模式
        /// </summary>
        public const string nvSetBrightnessAdjustMode = "/terminal/core/v1/brightness/mode";

        /// <summary>
        /// 获取亮度控制模式
        /// </summary>
        public const string nvGetBrightnessAdjustMode = "/terminal/core/v1/brightness/mode";

        /// <summary>
        /// 获取屏幕亮度对比度
        /// </summary>
        public const string nvGetScreenBrightness = "/terminal/core/v1/brightness";

        /// <summary>
        /// 设置屏幕亮度和对比度
        /// </summary>
        public const string nvSetScreenBrightness = "/terminal/core/v1/brightness";

        /// <summary>
        /// 获取光敏显示阈值和默认亮度
        /// </summary>
        public const string GetBrightnessAcquicent = "/terminal/core/v1/brightness/env/arg";

        ///<summary>
        ///设置光敏显示阈值和默认亮度
        ///</summary>
        public const string SetBrightnessCycleValue = "/terminal/core/v1/brightness/env/arg";
        /// <summary>
        /// 获取定时亮度调节方案
        /// </summary>
        public const string nvGetBrightnessPolicy = "/terminal/core/v1/brightness/policy";

        /// <summary>
        /// 设置定时亮度调节方案
        /// </summary>
        public const string nvSetBrightnessPolicy = "/terminal/core/v1/brightness/policy";

        /// <summary>
        /// 新亮度接口 - 设置亮度控制模式
        /// </summary>
        public const string nvSetBrightnessAdjustModeNew = "/terminal/core/v2/brightness/mode";

        /// <summary>
        /// 新亮度接口 - 获取亮度控制模式
        /// </summary>
        public const string nvGetBrightnessAdjustModeNew = "/terminal/core/v2/brightness/mode";

        /// <summary>
        /// 新亮度接口 - 获取自动调节亮度方案
        /// </summary>
        public const string nvGetAutoBrightnessPolicyNew = "/terminal/core/v1/brightness/auto-policy";

        /// <summary>
        /// 新亮度接口 - 设置自动调节亮度方案
        /// </summary>
        public const string nvSetAutoBrightnessPolicyNew = "/terminal/core/v1/brightness/auto-policy";

        /// <summary>
        /// 新亮度接口 - 获取定时亮度调节方案
        /// </summary>
        public const string nvGetTimesBrightnessPolicyNew = "/terminal/core/v1/brightness/timing-policy";

        /// <summary>
        /// 新亮度接口 - 设置定时亮度调节方案
        /// </summary>
        public const string nvSetTimesBrightnessPolicyNew = "/terminal/core/v1/brightness/timing-policy";
        #endregion

        #region 画质

        /// <summary>
        /// 获取色温
        /// </summary>
        public const string nvGetColorTemperature = "/terminal/core/v1/colorTemperature";

        /// <summary>
        /// 设置色温
        /// </summary>
        public const string nvSetColorTemperature = "/terminal/core/v1/colorTemperature";

        /// <summary>
        /// 获取时色温
        /// </summary>
        public const string nvGetColorTemperatureNew = "/terminal/core/v1/screen/display/colortemperature";

        /// <summary>
        /// 获取时色温范围（R G B）
        /// </summary>
        public const string nvGetColorTemperatureRangeNew = "/terminal/core/v1/screen/display/colortemperature/range";

        /// <summary>
        /// 设置色温
        /// </summary>
        public const string nvSetColorTemperatureNew = "/terminal/core/v1/screen/display/colortemperature";
        #endregion

        #region 节能电源管理

        /// <summary>
        /// 获取屏幕节电模式
        /// </summary>
        public const string nvGetScreenPowerMode = "/terminal/core/v1/screen/power/mode";

        /// <summary>
        /// 设置屏幕节电模式
        /// </summary>
        public const string nvSetScreenPowerMode = "/terminal/core/v1/screen/power/mode";

        /// <summary>
        /// 清理所有素材
        /// </summary>
        public const string nvClearAllMedias = "/terminal/core/v1/media/clear/all";

        /// <summary>
        /// 开机立即清理无用素材
        /// </summary>
        public const string nvClearSomeMedias = "/terminal/core/v1/media/clear/unused";

        /// <summary>
        /// 获取当前屏幕开关机状态
        /// </summary>
        public const string nvGetScreenPowerState = "/terminal/core/v1/screen/power/state";

        /// <summary>
        /// 设置当前屏幕开关机状态
        /// </summary>
        public const string nvSetScreenPowerState = "/terminal/core/v1/screen/power/state";

        /// <summary>
        /// 获取屏幕开关机策略
        /// </summary>
        public const string nvGetScreenPowerPolicy = "/terminal/core/v1/screen/power/policy";

        /// <summary>
        /// 设置屏幕开关机策略
        /// </summary>
        public const string nvSetScreenPowerPolicy = "/terminal/core/v1/screen/power/policy";
        #endregion

        #region 状态监控

        /// <summary>
        /// 获取实时温度
        /// </summary>
        public const string nvGetScreenUnitTemp = "/terminal/core/v1/monitor/receiverCard/related/info/get";

        /// <summary>
        /// 获取环境驱动亮度
        /// </summary>
        public const string nvGetEnvironmentBrightness = "/terminal/core/v1/sensor/environment/brightness";

        /// <summary>
        /// 获取软件内存信息
        /// </summary>
        public const string GetSoftwareMenory = "/terminal/core/v1/monitor/storage/memory";
        #endregion

        #region NTP服务器

        /// <summary>
        /// 获取网络时间同步服务器列表
        /// </summary>
        public const string nvGetNetTimingList = "/terminal/core/v1/time/net/config";

        /// <summary>
        /// 设置网络时间同步
        /// </summary>
        public const string nvSetNetTimingInfo = "/terminal/core/v1/time/net/config";
        #endregion

        #region otg和预留串口

        /// <summary>
        /// 获取OTG状态
        /// </summary>
        public const string nvGetOTGUSBState = "/terminal/emergency/v1/otg/state";

        /// <summary>
        /// 设置OTG状态
        /// </summary>
        public const string nvSetOTGUSBState = "/terminal/emergency/v1/otg/state";

        /// <summary>
        /// 获取强制485状态
        /// </summary>
        public const string nvGet485State = "/terminal/emergency/v1/serial/switch-485";

        /// <summary>
        /// 设置强制485状态
        /// </summary>
        public const string nvSet485State = "/terminal/emergency/v1/serial/switch-485";
        #endregion

        #region 同步播放

        /// <summary>
        /// 获取同步播放设置
        /// </summary>
        public const string nvGetSyncPlay = "/terminal/core/v1/play/sync";

        /// <summary>
        /// 设置同步播放
        /// </summary>
        public const string nvSetSyncPlay = "/terminal/core/v1/play/sync";

        /// <summary>
        /// 获取同步播放能力
        /// </summary>
        public const string nvGetPlayVersion = "/terminal/core/v1/play/version";
        #endregion

        #region 重启计划和立即重启

        /// <summary>
        /// 获取重启计划
        /// </summary>
        public const string nvGetReBootTask = "/terminal/core/v1/reboot/policy";

        /// <summary>
        /// 点击立即重启或设重启计划
        /// </summary>
        public const string nvSetReBootTask = "/terminal/core/v1/execute/reboot";
        #endregion

        #region 系统状态

        /// <summary>
        /// 获取内存数据展示
        /// </summary>
        public const string nvGetAvailableMemoryData = "/terminal/core/v1/monitor/available/memory";

        /// <summary>
        /// 获取CPU占用率
        /// </summary>
        public const string nvGetCPUUsage = "/terminal/core/v1/monitor/cpu/usage";
        #endregion

        #region 移动网络

        /// <summary>
        /// 获取移动网络设置
        /// </summary>
        public const string nvGetMobileNetwork = "/terminal/core/v1/net/mobile/info";

        /// <summary>
        /// 设置移动网络
        /// </summary>
        public const string nvSetMobileNetwork = "/terminal/core/v1/net/mobile/info";

        /// <summary>
        /// 判断是否存在移动网络
        /// </summary>
        public const string nvIsMobileModuleExisted = "/terminal/core/v1/net/mobile/module/exist";
        #endregion

        #region 以太网

        /// <summary>
        /// 获取以太网信息
        /// </summary>
        public const string nvGetEthernetInfo = "/terminal/core/v1/net/ethernet/info";

        /// <summary>
        /// 设置以太网信息
        /// </summary>
        public const string nvSetEthernetInfo = "/terminal/core/v1/net/ethernet/info";
        #endregion

        #region WiFi网络

        /// <summary>
        /// 获取WiFi开关状态
        /// </summary>
        public const string nvGetWifiEnabled = "/terminal/core/v1/wifi/station/state";

        /// <summary>
        /// 设置WiFi开关状态
        /// </summary>
        public const string nvSetWifiEnabled = "/terminal/core/v1/wifi/station/state";

        /// <summary>
        /// 获取WiFi列表
        /// </summary>
        public const string nvGetWifiList = "/terminal/core/v1/wifi/station/list";

        /// <summary>
        /// 连接WiFi
        /// </summary>
        public const string nvConnectWifiNetwork = "/terminal/core/v1/wifi/station/connect";

        /// <summary>
        /// 断开WiFi
        /// </summary>
        public const string nvDisconnectWifiNetwork = "/terminal/core/v1/wifi/station/disconnect";

        /// <summary>
        /// 清除WiFi网络信息
        /// </summary>
        public const string nvSendForgetWifiCommand = "/terminal/core/v1/wifi/station/forget/password";
        #endregion

        #region Ap热点

        /// <summary>
        /// 获取Ap热点设置
        /// </summary>
        public const string nvGetAPNetwork = "/terminal/core/v1/wifi/ap/ap/account";

        /// <summary>
        /// 设置Ap热点
        /// </summary>
        public const string nvSetAPNetwork = "/terminal/core/v1/wifi/ap/ap/account";
        #endregion

        #region 绑定播控

        /// <summary>
        /// 获取绑定播控系统信息
        /// </summary>
        public const string nvGetBindPlayer = "/terminal/core/v1/calrano/bind";

        /// <summary>
        /// 设置绑定播控系统
        /// </summary>
        public const string nvSetBindPlayer = "/terminal/core/v1/calrano/bind";

        /// <summary>
        /// 获取关爱计划设置
        /// </summary>
        public const string GetCareConfig = "/terminal/core/v1/care/bind";

        /// <summary>
        /// 设置关爱计划
        /// </summary>
        public const string SetCareConfig = "/terminal/core/v1/care/bind";
        #endregion

        #region 独立运行

        /// <summary>
        /// 查询独立运行状态
        /// </summary>
        public const string nvGetStandAloneModeAsync = "/terminal/core/v1/play/udisk/parameter";

        /// <summary>
        /// 设置独立运行
        /// </summary>
        public const string nvSetStandAloneModeAsync = "/terminal/core/v1/play/udisk/parameter";
        #endregion

        #region 双卡切换

        /// <summary>
        /// 双卡切换
        /// </summary>
        public const string SendSwitchSIMCard = "/terminal/core/v1/softsim/mode";

        /// <summary>
        /// 双卡切换
        /// </summary>
        public const string GetSimSwitch = "/terminal/core/v1/softsim/mode";
        #endregion

        #region 设备密钥

        /// <summary>
        /// 获取设备密钥
        /// </summary>
        public const string getDeviceKey = "/terminal/core/v1/device/key";

        /// <summary>
        /// 设置设备密钥
        /// </summary>
        public const string setDeviceKey = "/terminal/core/v1/device/key";
        #endregion

        #region 网络检测地址

        /// <summary>
        /// 设置网络检测IP
        /// </summary>
        public const string SetNetDetectionInfo = "/terminal/core/v1/ping/address/config";

        /// <summary>
        /// 查询Ping地址
        /// </summary>
        public const string GetNetDetectionInfo = "/terminal/core/v1/ping/address/config";
        #endregion

        #region AP时间段

        /// <summary>
        /// 获取AP时间段开关机状态
        /// </summary>
        public const string GetWiFiAPState = "/terminal/core/v1/wifi/ap/switch/state";

        /// <summary>
        /// 设置AP时间段开关机状态
        /// </summary>
        public const string SetWiFiAPState = "/terminal/core/v1/wifi/ap/switch/state";

        /// <summary>
        /// 获取AP是否开启
        /// </summary>
        public const string GetApStatu = "/terminal/core/v1/wifi/ap/switch";

        /// <summary>
        /// 设置AP是否开启
        /// </summary>
        public const string SetApStatu = "/terminal/core/v1/wifi/ap/switch";
        #endregion

        #region EDId

        /// <summary>
        /// 切换HDMI和DVI
        /// </summary>
        public const string SwitchDVIandHDMI = "/terminal/core/v1/video/source/output/mode";

        /// <summary>
        /// 查询HDMI和DVI
        /// </summary>
        public const string GetDVIandHDMI = "/terminal/core/v1/video/source/output/mode";
        #endregion

        #region 夏令时

        /// <summary>
        /// 是否使用夏令时开关
        /// </summary>
        public const string GetIsUsedDST = "/terminal/core/v1/time/day/light";
        #endregion

        #region 公网IP同步

        /// <summary>
        /// 公网ip同步状态
        /// </summary>
        public const string SetPublicnetConfig = "/terminal/core/v1/server/start/reverse";

        /// <summary>
        /// 停止公网IP同步状态设置
        /// </summary>
        public const string ClearPublicnetConfig = "/terminal/core/v1/server/stop/reverse";

        /// <summary>
        /// 查询公网IP同步状态
        /// </summary>
        public const string GetPublicnetConfig = "/terminal/core/v1/server/reverse";
        #endregion

        #region GPS定位配置

        /// <summary>
        /// Holds the same string as SetGpsLocationConfig on the next line. Reading and writing the
        /// GPS location settings therefore target one path, and only the caller's request decides
        /// which operation is meant. This is separate from GPSInfo, which uses "/gps/data" instead
        /// of "/gps/location".
        /// </summary>
        public const string GetGpsLocationConfig = "/terminal/core/v1/gps/location";
        /// <summary>
        /// Holds the same value as GetGpsLocationConfig. If one of the pair is edited alone, the
        /// read and the write of the GPS location settings end up on two different paths.
        /// </summary>
        public const string SetGpsLocationConfig = "/terminal/core/v1/gps/location";
        #endregion

        #region AP系统及穿墙配置

        /// <summary>
        /// 获取wifi穿墙开关状态
        /// </summary>
        public const string GetApWallStatu = "/terminal/core/v1/wifi/ap/wall/status";

        /// <summary>
        /// 查询AP通道列表
        /// </summary>
        public const string GetChannelList = "/terminal/core/v1/wifi/ap/channelList";

        /// <summary>
        /// 设置wifi穿墙开关状态
        /// </summary>
        public const string SetApWallStatu = "/terminal/core/v1/wifi/ap/wall/status";

        /// <summary>
        /// 获取AP模式信息
        /// </summary>
        public const string GetApPowerInfo = "/terminal/core/v1/wifi/ap/power/mode";

        /// <summary>
        /// 设置AP模式
        /// </summary>
        public const string SetApPowerInfo = "/terminal/core/v1/wifi/ap/power/mode";

        /// <summary>
        /// 读取网络类型
        /// </summary>
        public const string GetNetworkType = "/terminal/core/v1/net/type";

        /// <summary>
        /// 查询TCP链接类型
        /// </summary>
        public const string GetNetworkTcpType = "/terminal/core/v1/net/tcp/connection/type";
        #endregion

        #region 软件升级接口

        /// <summary>
        /// 上传完成
        /// </summary>
        public const string SetUpLoadOver = "/terminal/core/v1/update/start/module/info";

        /// <summary>
        /// FTP升级校验
        /// </summary>
        public const string GetUpLoadPath = "/terminal/core/v1/update/check/module/info";

        /// <summary>
        /// 获取软件升级状态
        /// </summary>
        public const string GetUpdateState = "/terminal/core/v1/update/module/status";
        #endregion

        #region 传感器

        /// <summary>
        /// 多功能卡传感器数据
        /// </summary>
        public const string GetMFNSensor = "/terminal/core/v1/relay/function/card/sensor/data";

        /// <summary>
        /// 查询传感器参数接口
        /// </summary>
        public const string GetSensor = "/terminal/core/v1/sensor/config";
        /// <summary>
        /// Holds the same "/sensor/config" path as GetSensor above. The calibration-file constants
        /// that follow use different tails, "/sensor/update/config" and "/sensor/check/path", so
        /// they do not collide with this pair.
        /// </summary>
        public const string SetSensor = "/terminal/core/v1/sensor/config";

        /// <summary>
        /// 传感器文件上传完成通知
        /// </summary>
        public const string NotifyFileUploadComplete = "/terminal/core/v1/sensor/update/config";

        /// <summary>
        /// 查询传感器校准文件路径
        /// </summary>
        public const string GetSensorFilePath = "/terminal/core/v1/sensor/check/path";
        #endregion

        #region VPN路由接口

        /// <summary>
        /// 查询状态
        /// </summary>
        public const string GetVPNConfig = "/terminal/emergency/v1/vpn/info";

        /// <summary>
        /// 设置状态
        /// </summary>
        public const string SetVPNConfig = "/terminal/emergency/v1/vpn/info";
        #endregion

        #region ntp网络校时

        /// <summary>
        /// 设置NTP网络校时
        /// </summary>
        public const string SetCorrectTimeConfig = "/terminal/core/v1/time/net/config";

        /// <summary>
        /// 获取NTP网络校时
        /// </summary>
        public const string GetCorrectTimeConfig = "/terminal/core/v1/time/net/config";

        /// <summary>
        /// 设置时间
        /// </summary>
        public const string CalibrateTime = "/terminal/core/v1/time";

        /// <summary>
        /// 设置时间和时区
        /// </summary>
        public const string CalibrateTimeAndZone = "/terminal/core/v1/time";

        /// <summary>
        /// 获取时区
        /// </summary>
        public const string GetZone = "/terminal/core/v1/time";

        /// <summary>
        /// 设置时区
        /// </summary>
        public const string SetZone = "/terminal/core/v1/time";
        #endregion

        #region 方向角
        #region 屏体方向角（只能放在这）
        /// <summary>
        /// 获取当前屏体方向角
        /// </summary>
        public const string GetScreenDisplayInfo = "/terminal/core/v1/rotation/display/info";
        /// <summary>
        /// 设置屏体方向角
        /// </summary>
        public const string SetScreenDisplayInfo = "/terminal/core/v1/rotation/display/info";
        #endregion
        /// <summary>
        /// 设置屏体方向角同源拉伸
        /// </summary>
        public const string SetVideoSouthMode = "/terminal/core/v1/video/source/resolution/adapt";

        /// <summary>
        /// 获取屏体方向角同源拉伸
        /// </summary>
        public const string GetVideoSouthMode = "/terminal/core/v1/video/source/resolution/adapt";
        #endregion

        #region 远程开关屏

        #region 继电器类型开关机（0代表关机1代表开机）
        /// <summary>
        /// 继电器类型开关机
        /// </summary>
        public const string GetPowerControl = "/terminal/core/v1/relay/native/power/status/old";

        /// <summary>
        /// 继电器类型开关机
        /// </summary>
        public const string SetPowerControl = "/terminal/core/v1/relay/native/power/switch/old";
        #endregion
        #endregion

        #region 恢复出厂设置
        /// <summary>
        /// 恢复出厂设置
        /// </summary>
        public const string Reset = "/terminal/core/v1/advance/restorefactory";
        #endregion

        #region 视频分辨率

        /// <summary>
        /// 获取当前视频输出分辨率
        /// </summary>
        public const string GetResolution = "/terminal/core/v1/video/source/inside/current/resolution";

        /// <summary>
        /// 设置当前视频输出分辨率
        /// </summary>
        public const string SetResolution = "/terminal/core/v1/video/source/inside/current/resolution";

        /// <summary>
        /// 获取当前支持的分辨率
        /// </summary>
        public const string GetSupportedResolution = "/terminal/core/v1/video/source/inside/support/resolution/list";

        /// <summary>
        /// 自定义分辨率
        /// </summary>
        public const string SetCustomResolution = "/terminal/core/v1/video/source/inside/custom/resolution";

        /// <summary>
        /// 计算推荐分辨率并设置
        /// </summary>
        public const string SetRecCustomResolution = "/terminal/core/v1/video/source/calculate/recommend/resolution";
        #endregion

        #region EDID

        /// <summary>
        /// 获取EDID的配置信息
        /// </summary>
        public const string GetEDIDConfig = "/terminal/core/v1/video/source/hdmi/resolution";

        /// <summary>
        /// 设置EDID的配置信息
        /// </summary>
        public const string SetEDIDConfig = "/terminal/core/v1/video/source/hdmi/resolution";

        /// <summary>
        /// 获取HDMI协议
        /// </summary>
        public const string GetHDMIConfig = "/terminal/core/v1/video/source/info/old/protocol";

        /// <summary>
        /// 设置HDMI协议
        /// </summary>
        public const string SetHDMIConfig = "/terminal/core/v1/video/source/info/old/protocol";
        #endregion

        #region 视频缩放

        /// <summary>
        /// 获取视频缩放
        /// </summary>
        public const string GetVideoZoom = "/terminal/core/v1/video/source/scalemodel";

        /// <summary>
        /// 设置视频缩放
        /// </summary>
        public const string SetVideoZoom = "/terminal/core/v1/video/source/scalemodel";
        #endregion

        #region 视频源

        /// <summary>
        /// 获取视频源列表
        /// </summary>
        public const string GetVideoType = "/terminal/core/v1/video/source/list";

        /// <summary>
        /// 切换视频源
        /// </summary>
        public const string SwitchSource = "/terminal/core/v1/video/source";
        #endregion

        #region 视频源模式

        /// <summary>
        /// 设置视频源模式
        /// </summary>
        public const string SetVideoMode = "/terminal/core/v1/video/source/mode";

        /// <summary>
        /// 读取视频源模式
        /// </summary>
        public const string GetVideoMode = "/terminal/core/v1/video/source/mode";
        #endregion

        #region 视频源切换策略

        /// <summary>
        /// 设置视频源切换策略
        /// </summary>
        public const string SetVideoPolicy = "/terminal/core/v1/video/source/switch_policy";

        /// <summary>
        /// 读取视频源切换策略
        /// </summary>
        public const string GetVideoPolicy = "/terminal/core/v1/video/source/switch_policy";
        #endregion
        #region 播放方案

        /// <summary>
        /// 获取所有播放方案描述
        /// </summary>
        public const string GetAllPlaySolutionDiscriptions = "/terminal/core/v1/play/program/list";

        ///<summary>
        ///下发播放方案
        ///</summary>
        public const string PutPlaySolution = "/terminal/core/v1/play/program/playing/get";

        ///<summary>
        ///获取播放状态
        ///</summary>
        public const string GetPlayState = "/terminal/core/v1/play/state";

        /// <summary>
        /// 删除播放方案
        /// </summary>
        public const string Delete = "/terminal/core/v1/play/program/list/delete/delete";

        /// <summary>
        /// 开始传输
        /// </summary>
        public const string STARTTRANSFER = "/terminal/core/v1/play/transfer/start";

        /// <summary>
        /// 结束传输
        /// </summary>
        public const string ENDTRANSFER = "/terminal/core/v1/play/transfer/end";

        /// <summary>
        /// 获取节目条目信息
        /// </summary>
        public const string GetDeviceProgram = "/terminal/core/v1/play/program/page";

        /// <summary>
        /// 获取具体条目的节目信息
        /// </summary>
        public const string GetDeviceProgramInfo = "/terminal/core/v1/play/program/info-id";

        /// <summary>
        /// 获取节目信息总数
        /// </summary>
        public const string GetDeviceProgramConuts = "/terminal/core/v1/play/program/count";

        /// <summary>
        /// 清除所有素材文件
        /// </summary>
        public const string DeleteDeviceAllMedia = "/terminal/core/v1/media/clear/all";

        /// <summary>
        /// 清除所有未使用素材文件
        /// </summary>
        public const string DeleteDeviceAllMediaNotContainPlay = "/terminal/core/v1/media/clear/unused";
        #endregion
        #region 字库方案
        /// <summary>
        /// Holds the same string as GetFontInfo in the font-and-GPS region further down. Either
        /// name yields "/terminal/core/v1/font/support". Editing one of them without the other
        /// makes callers of the two names address different paths.
        /// </summary>
        public const string GetSupportFonts = "/terminal/core/v1/font/support";

        /// <summary>
        /// Holds the same "/terminal/core/v1/font/path" string as GetFontUpdatePath further down.
        /// Those two are the only constants that carry this path, so they must stay in step.
        /// </summary>
        public const string GetFontUploadPath = "/terminal/core/v1/font/path";

        /// <summary>
        /// Holds the same string as UpdateFontInfo further down. DeleteFontInfo has no twin in this
        /// region, and its path is built on the same pattern with "delete" in place of "update".
        /// </summary>
        public const string UpdateFonts = "/terminal/core/v1/update/font";

        #endregion

        #region 截图播放方案
        /// <summary>
        /// 获取截图方案
        /// </summary>
        public const string GetScreenShot = "/terminal/core/v1/screen/shot/get";

        /// <summary>
        /// 开始播放
        /// </summary>
        public const string StartPlay = "/terminal/core/v1/play/start";

        /// <summary>
        /// 暂停播放
        /// </summary>
        public const string PausePlay = "/terminal/core/v1/play/pause";

        /// <summary>
        /// 恢复播放
        /// </summary>
        public const string ResumePlay = "/terminal/core/v1/play/resume";

        /// <summary>
        /// 获取节目音量
        /// </summary>
        public const string GetVolume = "/terminal/core/v1/volume";

        /// <summary>
        /// 设置节目音量
        /// </summary>
        public const string SetVolume = "/terminal/core/v1/volume";

        /// <summary>
        /// 系统状态信息展示可用存储
        /// </summary>
        public const string nvGetAvailableStorageData = "/terminal/core/v1/monitor/storage";


        /// <summary>
        /// 暂停所有播放
        /// </summary>
        public const string PausePlayAll = "/terminal/core/v1/play/player/pause";

        /// <summary>
        /// 恢复所有播放
        /// </summary>
        public const string ResumePlayAll = "/terminal/core/v1/play/player/resume";

        /// <summary>
        /// 重新播放
        /// </summary>
        public const string RestartPlayAll = "/terminal/core/v1/play/replay";


        #endregion

        #region RF信道

        /// <summary>
        /// 获取RF信道信息
        /// </summary>
        public const string GetRFInfo = "/terminal/core/v1/lora/sync/config";

        /// <summary>
        /// 设置RF信道信息
        /// </summary>
        public const string SetRFInfo = "/terminal/core/v1/lora/sync/config";
        #endregion

        #region NTP服务器
        /// <summary>
        /// 获取ntp服务器列表
        /// </summary>
        public const string GetNTPInfo = "/terminal/core/v1/time/ntp/config";

        /// <summary>
        /// 设置ntp服务器
        /// </summary>
        public const string SetNTPInfo = "/terminal/core/v1/time/ntp/config";
        #endregion

        #region 日志管理

        /// <summary>
        /// 获取App打包日志
        /// </summary>
        public const string GetRunningLogFtpPath = "/terminal/core/v1/log/running/zip/get";

        /// <summary>
        /// 日志打包完成通知
        /// </summary>
        public const string CheckRunningLogZip = "/terminal/core/v1/running/log/zip/check";

        /// <summary>
        /// 获取系统日志打包任务
        /// </summary>
        public const string GetSystemLogFtpPath = "/terminal/core/v1/log/sys/running/zip/get";

        /// <summary>
        /// 系统日志打包完成通知
        /// </summary>
        public const string CheckSystemLogZip = "/terminal/core/v1/sys/log/zip/check";

        /// <summary>
        /// 获取节目日志
        /// </summary>
        public const string GetPlayLogPath = "/terminal/core/v1/play/log/path";
        #endregion

        #region 播放节目角度接口

        ///// <summary>
        ///// 设置节目角度
        ///// </summary>
        public const string SetRotation = "/terminal/core/v1/rotation";

        ///// <summary>
        ///// 读取节目角度
        ///// </summary>
        public const string ReadRotation = "/terminal/core/v1/rotation";
        #endregion

        #region 一键备份恢复

        /// <summary>
        /// 获取上次备份时间
        /// </summary>
        public const string GetBackupTime = "/terminal/core/v1/last/backup/time";

        /// <summary>
        /// 设置一键备份自动恢复
        /// </summary>
        public const string SetCheckPlay = "/terminal/core/v1/check/play";

        /// <summary>
        /// 获取一键备份自动恢复
        /// </summary>
        public const string GetCheckPlay = "/terminal/core/v1/check/play";

        /// <summary>
        /// 立即备份
        /// </summary>
        public const string SelfRecoveryDataBackup = "/terminal/core/v1/restore/backup";
        #endregion

        #region 独显预制
        /// <summary>
        /// 上传预制图片
        /// </summary>
        public const string SetPresetImage = "/terminal/core/v1/media/preset/picture";

        /// <summary>
        /// 获取上传的预制图片
        /// </summary>
        public const string GetPresetImage = "/terminal/core/v1/media/preset/picture";

        /// <summary>
        /// 播放测试图片
        /// </summary>
        public const string TestPresetImage = "/terminal/core/v1/media/preset/picture/show";

        /// <summary>
        /// 获取预制图片信息
        /// </summary>
        public const string OfflinePictureInfo = "/terminal/core/v1/screen/play/offlineimageinfo";

        /// <summary>
        /// 设置预制图片路径
        /// </summary>
        public const string OfflinePicturePath = "/terminal/core/v1/screen/play/offlineimagepath";
        #endregion

        #region 字库和GPS主动推送
        //---------------------------------------------------------
        //字库模块(2023/03/06 字库模块 版本1.0)
        //---------------------------------------------------------
        //获取字体上传路径
        public const string GetFontUpdatePath = "/terminal/core/v1/font/path";
        //获取已上传字体信息
        public const string GetFontInfo = "/terminal/core/v1/font/support";
        //更新字体信息
        public const string UpdateFontInfo = "/terminal/core/v1/update/font";
        //删除字体
        public const string DeleteFontInfo = "/terminal/core/v1/delete/font";

        //---------------------------------------------------------
        //GPS模块
        //---------------------------------------------------------
        //GPS信息（GPS主动类，只有主动推送方法）
        public const string GPSInfo = "/terminal/core/v1/gps/data";
        #endregion

        #region 电源控制
        //---------------------------------------------------------
        //电源控制模块
        //---------------------------------------------------------
        //---------------------------------------------------------
        //当前电源模式接口
        //---------------------------------------------------------
        public const string MODE_POWER = "/terminal/core//v1/power/info/mode";
        /// <summary>
        /// Path for setting the current power mode. It sits under the "power/info" segment rather
        /// than under the "relay" or "multiFunction" families used by the rest of this region.
        /// </summary>
        public const string MODE_POWER_SET = "/terminal/core/v1/power/info/mode";

        //---------------------------------------------------------
        //继电器电源控制接口
        //---------------------------------------------------------
        //继电器状态
        public const string STATUS_RELAYPOWER_SET = "/terminal/core/v1/relay/native/power/status";
        /// <summary>
        /// Holds the same string as STATUS_RELAYPOWER_SET above, so the relay power status has one
        /// path for both the read and the write. GetPowerControl in the remote power-switch region
        /// points at "power/status/old", which is this path with "/old" appended. Those two are
        /// distinct strings and cannot be used in place of each other.
        /// </summary>
        public const string STATUS_RELAYPOWER = "/terminal/core/v1/relay/native/power/status";

        //继电器手动（0代表关机1代表开机）
        public const string MANUAL_RELAYPOWER = "/terminal/core/v1/relay/native/switchByType";

        //继电器定时开关机
        public const string POLICY_RELAYPOWER = "/terminal/core/v1/relay/native/power/time/task";//get
        /// <summary>
        /// Holds the same value as POLICY_RELAYPOWER on the line above. The trailing get and set
        /// remarks are the only thing that tells the two constants apart. The relay timed-task path
        /// has no "old" variant in this class.
        /// </summary>
        public const string POLICY_RELAYPOWER_SET = "/terminal/core/v1/relay/native/power/time/task";//set

        //---------------------------------------------------------
        //多功能卡电源控制接口
        //---------------------------------------------------------
        public const string STATUS_FUNCTIONPOWER = "/terminal/core/v1/multiFunction/power/status";
        //多功能卡手动
        public const string MANUAL_FUNCTIONPOWER_SET = "/terminal/core/v1/multiFunction/relay/switchByType";
        //多功能卡定时开关机
        public const string POLICY_FUNCTIONPOWER = "/terminal/core/v1/multiFunction/power/time/task";//get
        /// <summary>
        /// Holds the same "multiFunction/power/time/task" path as POLICY_FUNCTIONPOWER.
        /// FunctionPowerInfo below also repeats the STATUS_FUNCTIONPOWER string
        /// "multiFunction/power/status". FunctionPowerDelay uses the "relay/function" family
        /// instead of "multiFunction", even though it belongs to this same group.
        /// </summary>
        public const string POLICY_FUNCTIONPOWER_SET = "/terminal/core/v1/multiFunction/power/time/task";//set

        //获取射频延时开关
        public const string FunctionPowerDelay = "/terminal/core/v1/relay/function/delay";
        //获取当前继电器状态
        public const string FunctionPowerLable = "/terminal/core/v1/multiFunction/power/type";
        //获取继电器当前开关值
        public const string FunctionPowerInfo = "/terminal/core/v1/multiFunction/power/status";

        //---------------------------------------------------------
        //标签电子纸电源控制接口
        //---------------------------------------------------------
        public const string POWER_LABEL_TIMEPOLICY = "/terminal/core/v1/power/label/time/task";
        /// <summary>
        /// Holds the same value as POWER_LABEL_TIMEPOLICY. This is the only pair under the
        /// "power/label" segment, so it is separate from the relay and multi-function timed-task
        /// paths.
        /// </summary>
        public const string POWER_LABEL_TIMEPOLICY_SET = "/terminal/core/v1/power/label/time/task";


        //---------------------------------------------------------
        //控制板固态电源控制接口
        //---------------------------------------------------------
        //控制板固态电源控制定时开关机策略
        public const string POLICY_SOLIDPOWER = "/terminal/core/v1/relay/external/policy";
        //控制板固态电源控制开关机状态
        public const string STATUS_SOLIDPOWER = "/terminal/core/v1/relay/external/status";
        //控制板固态电源控制开关机判断其是存在金控
        public const string EXIST_SOLIDPOWER = "/terminal/core/v1/relay/external/existed";
        #endregion

        #region 多功能控制卡配置
         /// <summary>
        /// 多功能控制卡配置
        /// </summary>
        public const string MultiFunctionalCardConfig = "/terminal/core/v1/relay/function";

        #region 开机LOGO
        /// <summary>
        /// 获取开机界面信息
        /// </summary>
        public const string GetStartingUpLogoConfig = "/terminal/core/v1/boot/logo/info";

        /// <summary>
        /// 配置开机界面颜色
        /// </summary>
        public const string SetStartingUpColor = "/terminal/core/v1/boot/logo/background/color";

        /// <summary>
        /// 配置logo
        /// </summary>
        public const string SetStartingUpLogo = "/terminal/core/v1/boot/logo/upload";
        #endregion
        #endregion

        #region 文件相关接口

        /// <summary>
        /// 文件二进制上传接口的方式
        /// </summary>
        public const string UPLOADUSEBINARY = "/terminal/tools/v1/file/uploadUseBinary";
        #region 文件下载接口

        /// <summary>
        /// 下载公共部分请求
        /// </summary>
        public const string DownloadFile = "/terminal/tools/v1/file/download";

        /// <summary>
        /// 获取日志信息
        /// </summary>
        public const string GetPlayLog = "/terminal/tools/v1/file/download";
        #endregion

        #region 文件上传下载

        /// <summary>
        /// 文件上传（单个）
        /// </summary>
        public const string UploadOneFile = "/terminal/tools/v1/file/upload";

        /// <summary>
        /// 文件上传（多个）
        /// </summary>
        public const string UploadMoreFile = "/terminal/tools/v1/file/upload/multi";

        /// <summary>
        /// 获取MD5
        /// </summary>
        public const string GetMD5 = "/terminal/tools/v1/file/download/quick/key";

        /// <summary>
        /// 清除文件
        /// </summary>
        public const string DeleteFile = "/terminal/tools/v1/file";
        #endregion
        #endregion

        #region 软件升级(需要登录)

        /// <summary>
        /// 验证升级包可升/降级性
        /// </summary>
		public const string VerifyPackage = "/terminal/core/v1/upgrade/verify/feasibility";

        /// <summary>
        /// 升级/保存配置
        /// </summary>
		public const string UpgradeSoftware = "/terminal/emergency/v1/upgrade";

        /// <summary>
        /// 软件降级
        /// 验证升级包可升/降级性
        /// </summary>
		public const string TierDownVerifyPackage = "/terminal/emergency/v1/verifyFeasibilityOf/demote";

        /// <summary>
        /// 升级/保存配置
        /// </summary>
		public const string TierDown = "/terminal/emergency/v1/upgrade";
        #endregion

        #region 应用管理(需要登录)

        /// <summary>
        /// 重启
        /// </summary>
        public const string Loader = "/terminal/emergency/v1/reboot/loader";

        /// <summary>
        /// 获取播控状态
        /// </summary>
        public const string GetPlayServiceState = "/terminal/emergency/v1/service/list";

        /// <summary>
        /// 播控软件运行
        /// </summary>
        public const string RunSoftware = "/terminal/emergency/v1/start/app";

        /// <summary>
        /// 播控软件停止
        /// </summary>
        public const string StopSoftware = "/terminal/emergency/v1/stop/app";

        /// <summary>
        /// 应用卸载
        /// </summary>
        public const string UnInstallSoftware = "/terminal/emergency/v1/uninstallApp/app";

        /// <summary>
        /// 获取运行应用/列表
        /// </summary>
        public const string GetRunningSoftwareInfo = "/terminal/emergency/v1/running/app";

        /// <summary>
        /// 获取已经安装的应用程序列表
        /// </summary>
        public const string GetInstalledSoftwareInfo = "/terminal/emergency/v1/sys/advance/app/all";
        #endregion

        #region 播控服务开启或停止
        /// <summary>
        /// 开启播控服务状态
        /// </summary>
        public const string SetPlayServiceStateStart = "/terminal/emergency/v1/service/start";

        /// <summary>
        /// 停止播控服务状态
        /// </summary>
        public const string SetPlayServiceStateStop = "/terminal/emergency/v1/service/stop";
        #endregion

        #region 485串口设置
        /// <summary>
        /// 设置端口状态:启用
        /// </summary>
        public const string SetEnable485Port = "/terminal/emergency/v1/serial/485";

        /// <summary>
        /// 获取端口状态
        /// </summary>
        public const string GetEnable485Port = "/terminal/emergency/v1/serial/status";
        #endregion

        #region 查询节目基础信息

        /// <summary>
        /// 获取正常播放项目列表
        /// </summary>
		public const string GetPlayNormalList = "/terminal/core/v1/play/abnormalList";
        #endregion

        #region 重启硬件模块
        /// <summary>
        /// 维护工具 重启硬件模块
        /// </summary>
        public const string RestartHardware = "/terminal/core/v1/module/power/reboot";
        #endregion

        #region 工作状态
        /// <summary>
        /// 获取工作状态
        /// </summary>
        public const string GetHardwareState = "/terminal/core/v1/net/module/work/status";
        #endregion

        #region 移动网络
        /// <summary>
        /// 获取移动网络状态	
        /// </summary>
        public const string GetMobileNetStatus = "/terminal/core/v1/net/mobile/status";
        #endregion

        #region 飞行模式
        /// <summary>
        /// 获取飞行模式
        /// </summary>
        public const string GetFlightMode = "/terminal/core/v1/airplane/mode";

        /// <summary>
        /// 设置飞行模式
        /// </summary>
        public const string SetFlightMode = "/terminal/core/v1/airplane/mode";
        #endregion

        #region APN
        /// <summary>
        /// 获取APN信息
        /// </summary>
        public const string GetAPNInfo = "/terminal/core/v1/monitor/apn/info";

        /// <summary>
        /// 设置APN信息
        /// </summary>
        public const string SetAPNInfo = "/terminal/core/v1/monitor/apn/info";
        #endregion

        #region S
        /// <summary>
        /// Ssh和web服务器设置
        /// </summary>
        public const string SetSshAndMonitorWebSyssetting = "/terminal/emergency/v1/ssh/service/status";
        /// <summary>
        /// Same path tail as SetSshAndMonitorWebSyssetting, "ssh/service/status", but under
        /// "/terminal/core" instead of "/terminal/emergency". Choosing between the two constants
        /// therefore selects the route family, not the resource.
        /// </summary>
        public const string SetSshAndMonitorWeb = "/terminal/core/v1/ssh/service/status";

        /// <summary>
        /// 设置Logcat
        /// </summary>
        public const string SetLogcatSetting = "/terminal/core/v1/logcat/config";

        /// <summary>
        /// 停止播放
        /// </summary>
        public const string StopPlay = "/terminal/core/v1/play/stop";

        /// <summary>
        /// Appends "/get" to the SetSshAndMonitorWeb path. Unlike most Get and Set pairs here, the
        /// read for the SSH and monitor-web status has its own distinct string.
        /// </summary>
        public const string GetSshAndMonitorWeb = "/terminal/core/v1/ssh/service/status/get";
        #endregion

        #region 智能拼接
        /// <summary>
        /// Holds the same "splice/hdmi" path as GetAutoSpliceInfo on the line below. One path
        /// serves both the read and the write of the splice settings.
        /// </summary>
        public const string SetAutoSpliceInfo = "/terminal/core/v1/splice/hdmi";

        /// <summary>
        /// Holds the same value as SetAutoSpliceInfo. Both constants have to be changed together to
        /// keep the read and the write pointed at the same route.
        /// </summary>
        public const string GetAutoSpliceInfo = "/terminal/core/v1/splice/hdmi";
        #endregion

        #region 系统日志

        /// <summary>
        /// 设置系统日志
        /// </summary>
        public const string SetSysLogConfig = "/terminal/core/v1/sys/log/properties";

        /// <summary>
        /// 清除日志
        /// </summary>
        public const string CleanSysLog = "/terminal/core//v1/sys/log/clear";

        /// <summary>
        /// 读取系统日志
        /// </summary>
        public const string GetSysLogConfig = "/terminal/core/v1/sys/log/properties";
        #endregion

        #region 一键自检
        /// <summary>
        /// 启动一键自检
        /// </summary>
        public const string StartTest = "/terminal/extend/v1/api/selfcheck/start";

        /// <summary>
        /// 获取自检状态
        /// </summary>
        public const string getTestStatus = "/terminal/extend/v1/api/selfcheck/process";

        /// <summary>
        /// 获取自检结果
        /// </summary>
        public const string downloadTestResult = "/terminal/extend/v1/api/selfcheck/pdf";

        /// <summary>
        /// 启动一键自检
        /// </summary>
        public const string StartTestCore = "/terminal/core/v1/selfcheck/start";

		/// <summary>
		/// 获取自检状态（推荐）
		/// </summary>
		public const string getTestStatusCore = "/terminal/core/v1/selfcheck/process/screen";

        /// <summary>
        /// 获取自检结果
        /// </summary>
        public const string downloadTestResultCore = "/terminal/core/v1/selfcheck/result";
        #endregion

        #region OTA升级
        /// <summary>
        /// Built as the "/terminal/extend/v1" prefix followed by GetVersionForHttpService. For
        /// example, "/terminal/extend/v1" plus "/api/system/ota/detectVersion" gives exactly this
        /// value. The same prefix relation links the two constants that follow to their HttpService
        /// counterparts.
        /// </summary>
        public const string GetVersion = "/terminal/extend/v1/api/system/ota/detectVersion";

        /// <summary>
        /// Equals "/terminal/extend/v1" followed by SendUGCommondForHttpService's
        /// "/api/system/ota/upgradeForOta". A change to the path tail must be repeated in both
        /// constants, or the two OTA routes will point at different operations.
        /// </summary>
        public const string SendUGCommond = "/terminal/extend/v1/api/system/ota/upgradeForOta";

        /// <summary>
        /// Equals "/terminal/extend/v1" followed by GetUpgradeStateForHttpService. The self-check
        /// paths StartTest, getTestStatus and downloadTestResult use the same
        /// "/terminal/extend/v1/api" prefix.
        /// </summary>
        public const string GetUpgradeState = "/terminal/extend/v1/api/system/ota/checkUpgradeStatus";
        #endregion

        #region OTA升级(业务网关模式)
        /// <summary>
        /// The OTA version query in the "/terminal/emergency/v1/upgrade" family. Its value is
        /// UpgradeSoftware's path with "/ota/version" appended.
        /// </summary>
        public const string GetVersionForGateway = "/terminal/emergency/v1/upgrade/ota/version";

        /// <summary>
        /// The OTA upgrade command, equal to UpgradeSoftware's "/terminal/emergency/v1/upgrade"
        /// plus "/ota". It is therefore a distinct string from UpgradeSoftware and TierDown, which
        /// both hold the bare upgrade path.
        /// </summary>
        public const string SendUGCommondForGateway = "/terminal/emergency/v1/upgrade/ota";

        /// <summary>
        /// The OTA state query, equal to the emergency upgrade path plus "/status". It shares no
        /// string with GetUpdateState, which lives under "/terminal/core/v1/update/module/status".
        /// </summary>
        public const string GetUpgradeStateForGateway = "/terminal/emergency/v1/upgrade/status";
        #endregion

        #region HttpService直接用
        /// <summary>
        /// Carries no "/terminal" prefix, and matches the tail of GetVersion. This is the form to
        /// use where the request goes straight to a service rooted at "/api" rather than through
        /// the gateway prefix.
        /// </summary>
        public const string GetVersionForHttpService = "/api/system/ota/detectVersion";

        /// <summary>
        /// The tail shared with SendUGCommondForHttpService's extend-family counterpart
        /// SendUGCommond. The two differ only in that SendUGCommond carries the
        /// "/terminal/extend/v1" prefix.
        /// </summary>
        public const string SendUGCommondForHttpService = "/api/system/ota/upgradeForOta";

        /// <summary>
        /// The tail of GetUpgradeState without its "/terminal/extend/v1" prefix. That completes
        /// three HttpService paths that line up with the three extend-family OTA constants.
        /// </summary>
        public const string GetUpgradeStateForHttpService = "/api/system/ota/checkUpgradeStatus";
        #endregion

        #region 设备扫描

        /// <summary>
        /// The device-scan paths form their own family rooted at "/Rest". They carry no "/terminal"
        /// prefix and no version segment, so they do not follow the versioned layout of the rest of
        /// the class.
        /// </summary>
        public const string GetPlayerListUrl = "/Rest/Players";//发现设备
        /// <summary>
        /// A second "/Rest" path, with a lower-case first letter in its final segment. That
        /// segment's spelling differs from "Players" in the line above, so each constant maps to
        /// its own route.
        /// </summary>
        public const string GetPlayerExistUrl = "/Rest/playerExist";//检查是否存在
        /// <summary>
        /// A single-segment "/Rest/Host" path. It is the shortest value in the scan family and is
        /// not a prefix of the other "/Rest" paths.
        /// </summary>
        public const string CheckUrl = "/Rest/Host";//切换域名Check
        /// <summary>
        /// Another "/Rest" path with a lower-camel final segment. It has no counterpart under
        /// "/terminal", so this constant is the only carrier of that route.
        /// </summary>
        public const string CheckBindUrl = "/Rest/bindUrl";//绑定域名
        /// <summary>
        /// A second discovery route alongside GetPlayerListUrl. The two values differ in their last
        /// segment, so a caller moving between them changes the route, not just a name.
        /// </summary>
        public const string GetIdentifierListUrl = "/Rest/playerIdentifier";//发现设备新接口

        #endregion

        #region 显示回显
        /// <summary>
        /// Every display-echo path shares the "video/source/displayecho" prefix and differs only in
        /// its last segment. This ability path has no separate Get or Set variant, so one constant
        /// covers the enabled state.
        /// </summary>
        public const string DisplayEchoEnabled = "/terminal/core/v1/video/source/displayecho/ability";
        /// <summary>
        /// The start action of the display-echo family. It shares its prefix with StopDisplayEcho
        /// and differs from it only in its final segment.
        /// </summary>
        public const string StartDisplayEcho = "/terminal/core/v1/video/source/displayecho/start";
        /// <summary>
        /// The stop action of the display-echo family. It is the counterpart of StartDisplayEcho,
        /// with "stop" in place of "start" as the final segment.
        /// </summary>
        public const string StopDisplayEcho = "/terminal/core/v1/video/source/displayecho/stop";
        /// <summary>
        /// The configuration path of the display-echo family. It is a single constant with no Get
        /// or Set split, like DisplayEchoEnabled above.
        /// </summary>
        public const string DisplayEchoConfig = "/terminal/core/v1/video/source/displayecho/config";
        #endregion
        #region 3.1新增屏体控制
        /// <summary>
        /// Screen display control, under "screen/power/display". It sits apart from the
        /// "screen/power/state" and "screen/power/policy" paths in the energy-saving region.
        /// </summary>
        public const string DISPLAY_CONTROL = "/terminal/core/v1/screen/power/display/control";
        /// <summary>
        /// The test-pattern paths SOLID_COLOR, GRADIENT_COLOR and GRIDTEST share
        /// "screen/display/test/" and differ only in their last segment. TEST_CLOSE, under the same
        /// prefix, holds the "close" path.
        /// </summary>
        public const string SOLID_COLOR = "/terminal/core/v1/screen/display/test/color";
        /// <summary>
        /// The gradient variant of the display test paths. Its prefix is the same as SOLID_COLOR's,
        /// with "gradient" replacing "color" at the end.
        /// </summary>
        public const string GRADIENT_COLOR = "/terminal/core/v1/screen/display/test/gradient";
        /// <summary>
        /// The grid variant of the display test paths. It shares the "screen/display/test/" prefix
        /// with the other patterns and ends in "grid".
        /// </summary>
        public const string GRIDTEST = "/terminal/core/v1/screen/display/test/grid";
        /// <summary>
        /// Closes the display test. It sits under the same "screen/display/test/" prefix as the
        /// three pattern paths above it.
        /// </summary>
        public const string TEST_CLOSE = "/terminal/core/v1/screen/display/test/close";
        /// <summary>
        /// Both GetAfbc and GetRenderMode sit under "screen/play", alongside the offline image
        /// paths OfflinePictureInfo and OfflinePicturePath. Each has only a Get name in this class.
        /// </summary>
        public const string GetAfbc = "/terminal/core/v1/screen/play/afbc";
        /// <summary>
        /// The render-mode read under "screen/play". Like GetAfbc, it has no matching Set name in
        /// this class.
        /// </summary>
        public const string GetRenderMode = "/terminal/core/v1/screen/play/rendermode";
        #endregion

        #region 扫描卡远程配置新解决方案
        /// <summary>
        /// Belongs to the "receiverCard" family together with SCANBOARDCONFIG, FIRSTLINKINFO and
        /// PORTSBACKUP. It is the only one of them that sits under "receiverCard/display".
        /// </summary>
        public const string MAPPING = "/terminal/core/v1/receiverCard/display/mapping/status";
        //获取端口松动返回信息
        public const string LINKSTATE = "/terminal/core/v1/monitor/ledport/state/get";
        /// <summary>
        /// The base path that CHECKRESOLUTION, SETREALSCREENRESOLUTION and SCREENCONFIGFINISHED
        /// extend. For example, SCREENCONFIG plus "/notify" gives SCREENCONFIGFINISHED, and plus
        /// "/match-resolution" gives CHECKRESOLUTION.
        /// </summary>
        public const string SCREENCONFIG = "/terminal/core/v1/screen/config";
        /// <summary>
        /// The same "file/upload" tail as UploadOneFile, but under "/terminal/tools/v2" instead of
        /// v1. The two constants are separate strings, so the version segment decides which route
        /// is addressed.
        /// </summary>
        public const string UPLOADFILE = "/terminal/tools/v2/file/upload";
        /// <summary>
        /// The receiver-card configuration path. It is a distinct string from SCREENCONFIG, which
        /// lives under "/screen/config" rather than "/receiverCard/config".
        /// </summary>
        public const string SCANBOARDCONFIG = "/terminal/core/v1/receiverCard/config";
        //首检接续点信息0x06寄存器
        public const string FIRSTLINKINFO = "/terminal/core/v1/receiverCard/first/link/info";
        /// <summary>
        /// The redundancy ports configuration, under "receiverCard/redundancy". It has no separate
        /// Get or Set names, so this one constant covers the route.
        /// </summary>
        public const string PORTSBACKUP = "/terminal/core/v1/receiverCard/redundancy/ports/config";
        //端口流量监控接口3.1
        public const string PORTLOAD = "/terminal/core/v1/monitor/ports/load/info";
        //流量信息
        public const string JTTRAFFICINFO = "/terminal/core/v1/traffic/tcp";
        /// <summary>
        /// Differs from JTTRAFFICINFO only in its last segment, "udp" instead of "tcp". The choice
        /// between the two constants selects the protocol whose traffic is addressed.
        /// </summary>
        public const string JTTRAFFICINFOudp = "/terminal/core/v1/traffic/udp";

        //显示器参数检查
        public const string CHECKRESOLUTION = "/terminal/core/v1/screen/config/match-resolution";


        ///<summary>
        ///设置“指定分辨率”
        ///</summary>
        public const string SETREALSCREENRESOLUTION = "/terminal/core/v1/screen/config/real-resolution";
        ///<summary>
        ///配置结束
        ///</summary>
        public const string SCREENCONFIGFINISHED = "/terminal/core/v1/screen/config/notify";
        #endregion

        #region 新增NTP服务开关
        // 设置NTP服务端状态
        public const string SetNTPServerState = "/terminal/core/v1/time/ntp/server/config";

        // 获取NTP服务端状态
        public const string GetNTPServerState = "/terminal/core/v1/time/ntp/server/config";
        #endregion

    }
}
