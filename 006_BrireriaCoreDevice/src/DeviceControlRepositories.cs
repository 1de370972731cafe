/*
 * Gathers the feature repositories of one device behind properties. Each one is created by its
 * factory from the shared DeviceModel the first time its property is read, then cached in a
 * private field. Because ??= stores only a non-null result, a factory that returns null leaves the
 * field empty, so every later read calls the factory again and again yields null. The types are
 * fully qualified because brireria and Brireria are distinct namespaces to the compiler.
 */
using brireria.Core.Device.Control.ColorTemperature;
using Brireria.Core.Device.Control.DisplayControl;
using brireria.Core.Device.Control.Login;
using brireria.Core.Device.Control.NetWork;
using brireria.Core.Device.Control.Play;
using brireria.Core.Device.Control.PlayControl;
using brireria.Core.Device.Control.Publish;
using brireria.Core.Device.Control.Reboot;
using brireria.Core.Device.Control.ScreenStatus;
using brireria.Core.Device.Control.TimeManager;
using Brireria.Core.Device.Control.Upgrade.Local;
using Brireria.Core.Device.Control.Upgrade.Online;
using brireria.Core.Device.Control.VideoSource;
using Brireria.Core.Device.Log;
using brireria.Core.Device.Model.Device;
using Brireria.Core.Device.Control.Power;
using Brireria.Core.Device.Control.ScreenConfig;
using Brireria.Core.Device.Program;
using Brireria.Core.Device.SelfCheck;
using Brireria.Core.Device.Control.JTTraffic;
using brireria.Core.Device.Control.Brightness;
using brireria.Core.Device.Control.Tools;
using brireria.Core.Device.Control.DisplayEcho;

namespace brireria.Core.Device
{
    /// <summary>
    /// 设备控制合集
    /// </summary>
    public partial class DeviceControlRepositories
    {
        /// <summary>
        /// Set once by the constructor and handed to every factory, so all repositories here
        /// address the same device.
        /// </summary>
        private readonly DeviceModel _deviceModel;
        /// <summary>
        /// Cache behind AuthRepository, filled by IAuthRepositoryFactory.Create on first read.
        /// </summary>
        private brireria.Core.Device.Control.Login.IAuthRepository _authRepository;
        /// <summary>
        /// Cache behind PublishRepository, filled by PublishRepositoryFactory on first read.
        /// </summary>
        private brireria.Core.Device.Control.Publish.IPublishRepository _publishRepository;
        /// <summary>
        /// Cache behind NetWorkRepository, filled by INetWorkRepositoryFactory on first read.
        /// </summary>
        private brireria.Core.Device.Control.NetWork.INetWorkRepository _INetWorkRepository;
        /// <summary>
        /// Cache behind PlayRepository, filled by IPlayRepositoryFactory on first read.
        /// </summary>
        private brireria.Core.Device.Control.Play.IPlayRepository _IPlayRepository;
        /// <summary>
        /// Cache behind TimeMageManagerRepository, filled by TimeManagerRepositoryFactory on first
        /// read.
        /// </summary>
        private brireria.Core.Device.Control.TimeManager.ITimeMageManagerRepository _ITimeMageManagerRepository;
        /// <summary>
        /// Cache behind ColorTemperatureRepository, filled by ColorTemperatureRepositoryFactory on
        /// first read.
        /// </summary>
        private brireria.Core.Device.Control.ColorTemperature.IColorTemperatureRepository _colorTemperatureRepository;
        /// <summary>
        /// Cache behind BrightnessRepository, filled by BrightnessRepositoryFactory on first read.
        /// </summary>
        private brireria.Core.Device.Control.Brightness.IBrightnessRepository _brightnessRepository;
        /// <summary>
        /// Cache behind RebootRepository, filled by RebootRepositoryFactory on first read.
        /// </summary>
        private brireria.Core.Device.Control.Reboot.IRebootRepository _rebootRepository;
        /// <summary>
        /// Cache behind PlayControlRepository, filled by PlayControlRepositoryFactory on first
        /// read.
        /// </summary>
        private brireria.Core.Device.Control.PlayControl.IPlayControlRepository _playControlRepository;
        /// <summary>
        /// Cache behind ScreenStatusRepository, filled by ScreenStatusRepositoryFactory on first
        /// read.
        /// </summary>
        private brireria.Core.Device.Control.ScreenStatus.IScreenStatusRepository _screenStatusRepository;
        /// <summary>
        /// Cache behind ServerConfigRepository, filled by IServerConfigRepositoryFactory on first
        /// read.
        /// </summary>
        private Brireria.Core.Device.Control.ServerConfig.IServerConfigRepository _IServerConfigRepository;
        /// <summary>
        /// Cache behind VideoSourceRepository, filled by VideoSourceRepositoryFactory on first
        /// read.
        /// </summary>
        private brireria.Core.Device.Control.VideoSource.IVideoSourceRepository _videoSourceRepository;
        /// <summary>
        /// Cache behind PowerRepository, filled by PowerRepositoryFactory on first read.
        /// </summary>
        private Brireria.Core.Device.Control.Power.IPowerRepository _powerRepository;
        /// <summary>
        /// Cache behind DeviceProgramRepository, filled by IDeviceProgramRepositoryFactory on first
        /// read.
        /// </summary>
        private Brireria.Core.Device.Program.IDeviceProgramRepository _deviceProgramRepository;
        /// <summary>
        /// Cache behind ExternalDeviceRepository, filled by IExternalDeviceRepositoryFactory on
        /// first read.
        /// </summary>
        private brireria.Core.Device.Control.ExternalDevice.IExternalDeviceRepository _IExternalDeviceRepository;
        /// <summary>
        /// Cache behind UpgradeRepository; its type lives in Upgrade.Local while its factory,
        /// UpgradeRepositoryFactory, is called from the parent Upgrade namespace.
        /// </summary>
        private Brireria.Core.Device.Control.Upgrade.Local.IUpgradeRepository _upgradeRepository;
        /// <summary>
        /// Cache behind OtaUpgradeRespository, typed as the BaseOtaUpgradeRepository class rather
        /// than an interface and filled by OtaUpgradeRespositoryFactory from the Upgrade namespace.
        /// </summary>
        private Brireria.Core.Device.Control.Upgrade.Online.BaseOtaUpgradeRepository _otaUpgradeRespository;
        /// <summary>
        /// Cache behind LogRepository, filled by LogRepositoryFactory in Brireria.Core.Device.Log.
        /// </summary>
        private ILogRepository _logRepository;
        /// <summary>
        /// Cache behind DisplayControlRepository. Its factory returns null unless the HTTPS
        /// terminal entrance port is 16674, so with port 443, for example, the field stays null and
        /// each read of the property logs the port error again and returns null.
        /// </summary>
        private Brireria.Core.Device.Control.DisplayControl.IDisplayControlRepository _displayControlRepository;
        /// <summary>
        /// Cache behind ScreenControlRepository, filled by ScreenControlRepositoryFactory on first
        /// read.
        /// </summary>
        private Brireria.Core.Device.Control.ScreenConfig.IScreenControlRepository _screenControlRepository;
        /// <summary>
        /// Cache behind SelfCheckRepository, filled by SelfCheckRepositoryFactory on first read.
        /// </summary>
        private Brireria.Core.Device.SelfCheck.ISelfCheckRepository _SelfCheckRepository;
        /// <summary>
        /// Cache behind JTRepository, filled by JTRepositoryFactory on first read.
        /// </summary>
        private Brireria.Core.Device.Control.JTTraffic.IJTRepository _jtRepository;
        /// <summary>
        /// Cache behind ToolsRepository, filled by IToolsRepositoryFactory on first read.
        /// </summary>
        private brireria.Core.Device.Control.Tools.IToolsRepository _IToolsRepository;
        /// <summary>
        /// The only field declared nullable; it backs DisplayEchoRepository and is filled by
        /// DisplayEchoRepositoryFactory on first read.
        /// </summary>
        private brireria.Core.Device.Control.DisplayEcho.IDisplayEchoRepository? _iDisplayEchoRepository;

        /// <summary>
        /// Only stores the model; no repository is created until its property is first read, so
        /// features that are never used never reach their factory.
        /// </summary>
        public DeviceControlRepositories(DeviceModel deviceModel)
        {
            _deviceModel = deviceModel;
        }

        /// <summary>
        /// 鉴权仓库
        /// </summary>
        public brireria.Core.Device.Control.Login.IAuthRepository AuthRepository => _authRepository ??= IAuthRepositoryFactory.Create(_deviceModel);

        /// <summary>
        /// 主动接收二维码仓库
        /// </summary>
        public brireria.Core.Device.Control.Publish.IPublishRepository PublishRepository => _publishRepository ??= PublishRepositoryFactory.Create(_deviceModel);

        /// <summary>
        /// 网络配置
        /// </summary>
        public brireria.Core.Device.Control.NetWork.INetWorkRepository NetWorkRepository => _INetWorkRepository ??= INetWorkRepositoryFactory.Create(_deviceModel);

        /// <summary>
        /// 播放列表
        /// </summary>
        public brireria.Core.Device.Control.Play.IPlayRepository PlayRepository => _IPlayRepository ??= IPlayRepositoryFactory.Create(_deviceModel);

        /// <summary>
        /// 时间管理
        /// </summary>
        public brireria.Core.Device.Control.TimeManager.ITimeMageManagerRepository TimeMageManagerRepository => _ITimeMageManagerRepository ??= brireria.Core.Device.Control.TimeManager.TimeManagerRepositoryFactory.Create(_deviceModel);

        /// <summary>
        /// 色温管理
        /// </summary>
        public brireria.Core.Device.Control.ColorTemperature.IColorTemperatureRepository ColorTemperatureRepository => _colorTemperatureRepository ??= brireria.Core.Device.Control.ColorTemperature.ColorTemperatureRepositoryFactory.Create(_deviceModel);

        /// <summary>
        /// 亮度管理
        /// </summary>
        public brireria.Core.Device.Control.Brightness.IBrightnessRepository BrightnessRepository => _brightnessRepository ??= brireria.Core.Device.Control.Brightness.BrightnessRepositoryFactory.Create(_deviceModel);

        /// <summary>
        /// 重启管理
        /// </summary>
        public brireria.Core.Device.Control.Reboot.IRebootRepository RebootRepository => _rebootRepository ??= brireria.Core.Device.Control.Reboot.RebootRepositoryFactory.Create(_deviceModel);

        /// <summary>
        /// 播放控制
        /// </summary>
        public brireria.Core.Device.Control.PlayControl.IPlayControlRepository PlayControlRepository => _playControlRepository ??= brireria.Core.Device.Control.PlayControl.PlayControlRepositoryFactory.Create(_deviceModel);

        /// <summary>
        /// 获取设备状态
        /// </summary>
        public brireria.Core.Device.Control.ScreenStatus.IScreenStatusRepository ScreenStatusRepository => _screenStatusRepository ??= brireria.Core.Device.Control.ScreenStatus.ScreenStatusRepositoryFactory.Create(_deviceModel);

        /// <summary>
        /// 服务器配置
        /// </summary>
        public Brireria.Core.Device.Control.ServerConfig.IServerConfigRepository ServerConfigRepository => _IServerConfigRepository ??= Brireria.Core.Device.Control.ServerConfig.IServerConfigRepositoryFactory.Create(_deviceModel);


        /// <summary>
        /// 信号源选择
        /// </summary>
        public brireria.Core.Device.Control.VideoSource.IVideoSourceRepository VideoSourceRepository => _videoSourceRepository ??= brireria.Core.Device.Control.VideoSource.VideoSourceRepositoryFactory.Create(_deviceModel);

        /// <summary>
        /// 场景管理
        /// </summary>
        public Brireria.Core.Device.Control.Power.IPowerRepository PowerRepository => _powerRepository ??= Brireria.Core.Device.Control.Power.PowerRepositoryFactory.Create(_deviceModel);

        /// <summary>
        /// 节目编辑
        /// </summary>
        public Brireria.Core.Device.Program.IDeviceProgramRepository DeviceProgramRepository => _deviceProgramRepository ??= Brireria.Core.Device.Program.IDeviceProgramRepositoryFactory.Create(_deviceModel);


        /// <summary>
        /// 外接设备管理
        /// </summary>
        public brireria.Core.Device.Control.ExternalDevice.IExternalDeviceRepository ExternalDeviceRepository => _IExternalDeviceRepository ??= brireria.Core.Device.Control.ExternalDevice.IExternalDeviceRepositoryFactory.Create(_deviceModel);


        /// <summary>
        /// 本地升级
        /// </summary>
        public Brireria.Core.Device.Control.Upgrade.Local.IUpgradeRepository UpgradeRepository => _upgradeRepository ??= Brireria.Core.Device.Control.Upgrade.UpgradeRepositoryFactory.Create(_deviceModel);

        /// <summary>
        /// Ota在线升级
        /// </summary>
        public Brireria.Core.Device.Control.Upgrade.Online.BaseOtaUpgradeRepository OtaUpgradeRespository => _otaUpgradeRespository ??= Brireria.Core.Device.Control.Upgrade.OtaUpgradeRespositoryFactory.Create(_deviceModel);



        /// <summary>
        /// 日志管理
        /// </summary>
        public Brireria.Core.Device.Log.ILogRepository LogRepository => _logRepository ??= Brireria.Core.Device.Log.LogRepositoryFactory.Create(_deviceModel);


        /// <summary>
        /// 显示控制
        /// </summary>
        public Brireria.Core.Device.Control.DisplayControl.IDisplayControlRepository DisplayControlRepository => _displayControlRepository ??= Brireria.Core.Device.Control.DisplayControl.DisplayControlRepositoryFactory.Create(_deviceModel);

        /// <summary>
        /// 屏幕及配置管理
        /// </summary>
        public Brireria.Core.Device.Control.ScreenConfig.IScreenControlRepository ScreenControlRepository => _screenControlRepository ??= Brireria.Core.Device.Control.ScreenConfig.ScreenControlRepositoryFactory.Create(_deviceModel);
        /// <summary>
        /// 自检
        /// </summary>
        public Brireria.Core.Device.SelfCheck.ISelfCheckRepository SelfCheckRepository => _SelfCheckRepository ??= Brireria.Core.Device.SelfCheck.SelfCheckRepositoryFactory.Create(_deviceModel);

        /// <summary>
        /// 交通
        /// </summary>
        public Brireria.Core.Device.Control.JTTraffic.IJTRepository JTRepository => _jtRepository ??= Brireria.Core.Device.Control.JTTraffic.JTRepositoryFactory.Create(_deviceModel);


        /// <summary>
        /// 实用工具
        /// </summary>
        public brireria.Core.Device.Control.Tools.IToolsRepository ToolsRepository => _IToolsRepository ??= brireria.Core.Device.Control.Tools.IToolsRepositoryFactory.Create(_deviceModel);

        /// <summary>
        /// 声光回显
        /// </summary>
        public brireria.Core.Device.Control.DisplayEcho.IDisplayEchoRepository DisplayEchoRepository => _iDisplayEchoRepository ??= (brireria.Core.Device.Control.DisplayEcho.DisplayEchoRepositoryFactory.Create(_deviceModel));

    }
}
