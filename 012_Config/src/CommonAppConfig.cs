/*
 * Holds process-wide application settings in static fields: name, version, customer code, OEM
 * flags, work mode, theme, language and the auto-screenshot flag, and also declares the work-mode
 * enum. Reads go through expression-bodied properties. Writes go through Update and Set methods
 * that replace the stored value; for language, work mode and theme they also raise a static change
 * event with a null sender. Version and OEM values feed GetDefaultAppDataFolderName, which
 * CommonFolderHelper uses as the last segment of its app-data root. UpdateVersion and UpdateOEM
 * therefore need to run before any folder path is built.
 */
using System;
using Newtonsoft.Json;

namespace Config
{
    /// <summary>
    /// APP全局配置
    /// </summary>
    public static class CommonAppConfig
    {
        private static string _appName = "ViPlex Express";

        private static string _versionName = "V4.0.0";

        //App的VersionCode
        private static long _versionCode = 4000000101;

        //分支
        private static long _ctmCode = 0;



        //程序工作模式
        private static AppWorkModel _appCurrentWorkModel = AppWorkModel.Async;

        private static AppThemeType _appCurrentThemeType = AppThemeType.Dark;

        private static LanguageType _appCurrentLanguage = LanguageType.ZH;

        private const string _defaultAppDataFolderName = "ViPlexExpress";

        private static string _defaultDevicePwd = "<DEFAULT_DEVICE_PASSWORD>";

        //是否自动登录
        public static bool IsAutoLogin { get; } = true;

        public static bool IsHighLevelLogin { get; set; } = false;

        public const string DataTimeMax = "4012-01-01T00:00:00Z+08:00";

        /// <summary>
        /// Recomputed on every read, so it follows the latest UpdateOEM and UpdateVersion calls
        /// rather than the values at startup.
        /// </summary>
        public static string DefaultAppDataFolderName => GetDefaultAppDataFolderName();

        /// <summary>
        /// 是否是OEM
        /// </summary>
        private static bool _isOEM = false;
        public static bool IsOEM => _isOEM;

        /// <summary>
        /// 关闭应用商店
        /// </summary>
        private static bool _isCloseAPPStore = false;
        public static bool IsCloseAppStore => _isCloseAPPStore;


        /// <summary>
        /// Used as the app-data folder name only while _isOEM is true, and UpdateOEM overwrites it.
        /// </summary>
        private static string _DataFolderName = "EXOEM";

        public static string DataFolderName => _DataFolderName;

        public static string AppName => _appName;
        public static string VersionName => _versionName;


        /// <summary>
        /// 是否是正式版本
        /// 如果版本名称中，主要是检查是否包含 Beta 或者 Test
        /// </summary>
        public static bool IsReleaseVersion
        {
            get
            {
                // Case-insensitive check: a null or empty name is not a release, "V4.0.0" is, and
                // "V4.1.0-beta" or "V4.1.0 TEST" is not.
                return !string.IsNullOrEmpty(_versionName) && !_versionName.Contains("Beta", StringComparison.OrdinalIgnoreCase) && !_versionName.Contains("Test", StringComparison.OrdinalIgnoreCase);
            }
        }

        //登录版本号，在bind的时候需要用到 
        public static string GetLoginVersion()
        {
            // Removes every "V" and splits on dots, so "V4.0.0.0101" gives "4.0.0", while "V4.0"
            // has only two parts and the method returns null.
            var versions = VersionName.Replace("V", "").Split('.');
            if(versions != null && versions.Length >= 3)
            {
                return $"{versions[0]}.{versions[1]}.{versions[2]}";
            }
            return null;
        }

        public static long VersionCode => _versionCode;
        public static long CtmCode => _ctmCode;
        /// <summary>
        /// 无视频的占位视频
        /// </summary>
        public static string VideoPlaceHolderPath => CommonFolderHelper.GetMediaPath("video_placeholder.mp4");

     

        /// <summary>
        /// 获取默认的AppData文件夹名
        /// </summary>
        /// <returns></returns>
        private static string GetDefaultAppDataFolderName()
        {
            // OEM is checked first, so an OEM data folder wins over any ctm code.
            if (_isOEM)
            {
                return DataFolderName;
            }
            // Example: a ctm code of 0 or 20000 keeps the default folder name, while 20001
            // switches to the CTM-suffixed one.
            if (CtmCode <= 20000)
            {
                return _defaultAppDataFolderName;
            }
            else
            {
                return "ViPlexExpressCTM";
            }
        }

        public static void SetAppName(string appName) {
            _appName = appName; 
        }

        public static LanguageType AppCurrentLanguage => _appCurrentLanguage;
        /// <summary>
        /// Settable delegate property rather than an event: += reads it and writes it back, and a
        /// plain assignment drops all earlier handlers.
        /// </summary>
        public static EventHandler<LanguageType> AppLanguageChanged { get; set; }

        /// <summary>
        /// 根据字符串获取语言
        /// </summary>
        public static LanguageType GetLanguageByStr(string languageStr)
        {
            // This Enum.TryParse overload is case-sensitive, so "EN" gives EN while "en", null or
            // empty text fall back to ZH; a numeric string such as "3" parses to ES.
            if (!Enum.TryParse(languageStr, out LanguageType languageType))
            {
                return LanguageType.ZH;
            }
            return languageType;
        }

        /// <summary>
        /// 更改当前语言
        /// </summary>
        private static void UpdateCurrentLanguage(string languageStr)
        {
            var languageType = GetLanguageByStr(languageStr);
            UpdateCurrentLanguage(languageType);
        }

        /// <summary>
        /// 更改当前语言
        /// </summary>
        public static void UpdateCurrentLanguage(LanguageType languageType)
        {
            _appCurrentLanguage = languageType;
            // There is no equality check, so setting the current language again still raises
            // AppLanguageChanged, unlike the work-mode and theme setters.
            AppLanguageChanged?.Invoke(null, languageType);
        }

        public static AppWorkModel AppCurrentWorkModel => _appCurrentWorkModel;
        public static EventHandler<AppWorkModel> AppWorkModelChanged { get; set; }

        /// <summary>
        /// 更改当前工作模式
        /// </summary>
        public static void UpdateCurrentWorkModel(AppWorkModel model)
        {
            // Returning early on an unchanged mode keeps AppWorkModelChanged from firing when
            // nothing changed.
            if (_appCurrentWorkModel == model)
            {
                return;
            }
            _appCurrentWorkModel = model;
            AppWorkModelChanged?.Invoke(null, model);
        }

        /// <summary>
        /// 更改App的版本
        /// </summary>
        public static void UpdateVersion(string version, long versionCode, long ctmCode)
        {
            //更改App的版本
            _versionName = version;
            // Name, code and ctm code are replaced without validation and no event is raised; a
            // ctm code above 20000 changes DefaultAppDataFolderName unless OEM is on.
            _versionCode = versionCode;
            _ctmCode = ctmCode;
        }

        /// <summary>
        /// With isOEM true, dataPath becomes the app-data folder name, so call this before
        /// CommonFolderHelper builds any path; folders created earlier stay under the old name.
        /// </summary>
        public static void UpdateOEM(bool isOEM, bool isCloseAPPStore, string dataPath)
        {
            _isOEM = isOEM;
            _isCloseAPPStore = isCloseAPPStore;
            _DataFolderName = dataPath;
        }

        public static AppThemeType AppCurrentThemeType => _appCurrentThemeType;
        public static EventHandler<AppThemeType> AppThemeTypeChanged { get; set; }

        //更改当前主题皮肤
        public static void UpdateCurrentThemeType(AppThemeType themeType)
        {
            if (_appCurrentThemeType == themeType)
            {
                return;
            }
            _appCurrentThemeType = themeType;
            // The sender is null, as with the other change events here.
            AppThemeTypeChanged?.Invoke(null, themeType);
        }

        /// <summary>
        /// These two are raised only through BeforeChanged and AfterChanged, which do not touch the
        /// stored theme; UpdateCurrentThemeType raises AppThemeTypeChanged separately.
        /// </summary>
        public static EventHandler<AppThemeType> BeforeAppThemeTypeChanged { get; set; }
        public static EventHandler<AppThemeType> AfterAppThemeTypeChanged { get; set; }

        /// <summary>
        /// AppTheme改变前，改变后
        /// </summary>
        public static void BeforeChanged(AppThemeType themeType)
        {
            BeforeAppThemeTypeChanged?.Invoke(null, themeType);
        }
        public static void AfterChanged(AppThemeType themeType)
        {
            AfterAppThemeTypeChanged?.Invoke(null, themeType);
        }

        public static string DefaultDevicePwd => _defaultDevicePwd;
        public static bool IsAutoScreenShot => _isAutoScreenShot;
        /// <summary>
        /// 16：9 的版本兼容
        /// </summary>
        public const int MiddleMaxWindowWidth = 1600;
        //自动截屏
        private static  bool _isAutoScreenShot= true;

        /// <summary>
        /// 是否自动截屏
        /// </summary>
        public static void UpdateAutoScreenShot(bool isAuto)
        {
            _isAutoScreenShot = isAuto;
        }


    }



    /// <summary>
    /// App工作模式
    /// </summary>
    public enum AppWorkModel
    {
        /// <summary>
        /// 异步模式
        /// </summary>
        Async = 0,

        /// <summary>
        /// 本机模式
        /// </summary>
        Local = 1,

        /// <summary>
        /// 演示模式
        /// </summary>
        Demo = 2
    }
}
