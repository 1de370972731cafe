/*
 * Builds file-system paths for logs, configuration, media, caches and installed resources, and
 * creates the needed directories as a side effect. Per-user paths hang off a root under
 * LocalApplicationData whose last segment comes from CommonAppConfig.DefaultAppDataFolderName.
 * That root is recomputed on every access, so a later OEM or version update moves the paths built
 * after it. Startup paths hang off the application base directory instead. Most folder properties
 * check Directory.Exists, and call CreateDirectory if needed, each time they are read. File-path
 * properties create only the parent folder, and the Get helpers create the subfolder and append
 * the file name without creating the file.
 */
using System;
using System.IO;

namespace Config
{
    public static class CommonFolderHelper
    {
        /// <summary>
        /// 默认App数据文件夹
        /// </summary>
        public static string DefaultAppDataFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), CommonAppConfig.DefaultAppDataFolderName);

        /// <summary>
        /// 默认启动文件夹
        /// </summary>
        public static string DefaultStartupFolder => AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// 日志文件
        /// </summary>
        public static string LogFilesFolder => CreateFolderIfNotExist(Path.Combine(DefaultAppDataFolder, "LogFiles"));

        /// <summary>
        /// 配置文件夹
        /// </summary>
        public static string ConfigFolder => CreateFolderIfNotExist(Path.Combine(DefaultAppDataFolder, "Config"));

        /// <summary>
        /// 升级包文件夹
        /// </summary>
        public static string UpgradePackageFolder => CreateFolderIfNotExist(Path.Combine(DefaultAppDataFolder, "UpgradePackage"));


        /// <summary>
        /// 媒体文件夹
        /// </summary>
        public static string MediaFolder => CreateFolderIfNotExist(Path.Combine(ConfigFolder, "Media"));

        /// <summary>
        /// Media for tables lives under Config/TableMedia, separate from the Media and
        /// DataBaseMedia folders.
        /// </summary>
        public static string TableMediaFolder => CreateFolderIfNotExist(Path.Combine(ConfigFolder, "TableMedia"));

        /// <summary>
        /// Reading this first creates TableMedia through TableMediaFolder and then CreateTable
        /// inside it; CopyTable below follows the same chain.
        /// </summary>
        public static string TableMediaFolderCreate => CreateFolderIfNotExist(Path.Combine(TableMediaFolder, "CreateTable"));

        public static string TableMediaFolderCopy => CreateFolderIfNotExist(Path.Combine(TableMediaFolder, "CopyTable"));

        /// <summary>
        /// 是否Office分享主题色缩略图
        /// </summary>
        public static string OfficeImagesFolder => CreateFolderIfNotExist(Path.Combine(ConfigFolder, "OfficeImages"));

        /// <summary>
        /// 传感器配置
        /// </summary>
        public static string SensorConfigFolder => CreateFolderIfNotExist(Path.Combine(ConfigFolder, "SensorConfig"));

        /// <summary>
        /// 临时文件夹
        /// </summary>
        public static string TempFolder => CreateFolderIfNotExist(Path.Combine(ConfigFolder, "Temp"));



        /// <summary>
        /// This is Config/ProgramThumbnail, while GetProgramThumbnailPath builds under
        /// Config/Thumbnail, so the two do not share files.
        /// </summary>
        public static string ProgramThumbnailFolder => CreateFolderIfNotExist(Path.Combine(ConfigFolder, "ProgramThumbnail"));

        public static string DataBaseMediaFolder => CreateFolderIfNotExist(Path.Combine(ConfigFolder, "DataBaseMedia"));

        /// <summary>
        /// Despite the Path suffix, these return folders under Config and create them on read.
        /// </summary>
        public static string BootAnimationPath => CreateFolderIfNotExist(Path.Combine(ConfigFolder, "BootAnimationPath"));

        public static string BootPresetPicPath => CreateFolderIfNotExist(Path.Combine(ConfigFolder, "BootPresetPicPath"));

        public static string OfflinePicturePath => CreateFolderIfNotExist(Path.Combine(ConfigFolder, "OfflinePicture"));

        /// <summary>
        /// 缓存文件夹
        /// </summary>
        private static string CacheFolder => CreateFolderIfNotExist(Path.Combine(DefaultAppDataFolder, "Cache"));

        /// <summary>
        /// 数据库文件
        /// </summary>
        public static string DbPath => CreateFolderIfNotExist(Path.Combine(ConfigFolder, "DB", "DBV2.sqlite"), false);

        /// <summary>
        /// This is the same folder DbPath creates as its parent, so both point at Config/DB.
        /// </summary>
        public static string DbFolder => CreateFolderIfNotExist(Path.Combine(ConfigFolder, "DB"));

        /// <summary>
        /// 组件边框相关的配置 
        /// </summary>
        public static string LayoutBorderPath => CreateFolderIfNotExist(Path.Combine(ConfigFolder, "Program", "LayoutBorder.json"), false);

        /// <summary>
        /// 本地列表媒体文默认值缓存文件名
        /// </summary>
        public static string MediumFileItemPath => CreateFolderIfNotExist(Path.Combine(ConfigFolder, "Program", "MediumFileItem.json"), false);

        /// <summary>
        /// Ota升级链接
        /// </summary>
        public static string OtaUrlPath => GetStartupPath("OtaUrl.json", "Config");

        /// <summary>
        /// 文字组件的纹理图，
        /// </summary>
        public static string TexturePath => GetStartupPath("texture1.jpg", "Images");

        /// <summary>
        /// HDMI输入时的图片占位图
        /// </summary>
        public static string HdmiImagePath => GetStartupPath("PlaceholderPictureHDMI.png", "Image/Common");

        /// <summary>
        /// File names shared with callers: SupportSensorConfigFileName feeds
        /// DefaultSupportSensorPath and PowerPolicyFileName feeds GetPowerPolicy.
        /// </summary>
        public const string SupportSensorConfigFileName = "supportSensorConfig.json";
        public const string PowerPolicyFileName = "PowerPolicy.json";
        public const string SoftwareConfigFileName = "SoftwareConfig.json";
        public const string HardwaireLogDownloadName = "HardwaireLogDownloadConfig.json";

        /// <summary>
        /// 默认的支持的传感器配置Json路径，在启动目录下的Config文件夹下
        /// </summary>
        public static string DefaultSupportSensorPath => GetStartupPath(SupportSensorConfigFileName, "Config");

        /// <summary>
        /// 最近一次语言的配置， 和LastConfig.txt配置文件所在目录不一样
        /// </summary>
        public static string LastLanConfigFile => CreateFolderIfNotExist(Path.Combine(ConfigFolder, "Language", "LastLangConfig.txt"), false);


        /// <summary>
        /// 安装包中的语言配置文件的路径
        /// </summary>
        public static string InstallLanConfigFile => CreateFolderIfNotExist(Path.Combine(ConfigFolder, "Language", "InstallLangConfig.txt"), false);

        //文件夹
        public const string SubFolderThumbnail = "Thumbnail";
        /// <summary>
        /// Subfolder names combined by the Get helpers below: Publish, Medias, Audio and
        /// PowerPolicy sit under Config, and the video-convert pair sits under Cache.
        /// </summary>
        private const string SubFolderPublish = "Publish";
        private const string SubFolderMedias = "Medias";
        private const string SubFolderAudio = "Audio";
        private const string SubFolderVideoConvertFile = "VideoConvertFile";
        private const string SubFolderVideoConvertFileTemp = "VideoConvertFileTemp";
        private const string SubFolderPowerPolicy = "PowerPolicy";
        private const string SubFolderMedias_OfficeMedia ="OfficeMedia";

        /// <summary>
        /// 获取LogFile路径
        /// </summary>
        public static string GetLogFilesPath(string fileName, string subFolderPath = "")
        {
            // Example: GetLogFilesPath("a.log", "x") creates LogFiles/x under the app-data root
            // and returns LogFiles/x/a.log; the file itself is not created.
            return Path.Combine(CreateFolderIfNotExsit(LogFilesFolder, subFolderPath), fileName);
        }

        /// <summary>
        /// 获取Audio文件的路径
        /// </summary>
        /// <param name="fileName"></param>
        public static string GetAudioPath(string fileName, string subFolderPath = "")
        {
            // Path.Combine("Audio", "") is just "Audio", so the default empty subfolder puts the
            // file straight into Config/Audio.
            return GetConfigPath(fileName, Path.Combine(SubFolderAudio, subFolderPath));
        }

        /// <summary>
        /// 获取Media ThumbnailFolder下的Media文件夹
        /// </summary>
        public static string GetMediasThumbnailPath(string fileName, string subFolderPath = "")
        {
            // The result is Config/Medias/Thumbnail, then the optional subfolder, then the file
            // name.
            return GetConfigPath(fileName, Path.Combine(SubFolderMedias, SubFolderThumbnail, subFolderPath));
        }

        /// <summary>
        /// These are public mutable fields, not constants, so reassigning either one moves where
        /// the text-image cache helpers write from then on.
        /// </summary>
        public static string CacheTextImage = "TextImages";

        public static string CacheColorfulTextImage = "ColorfulTextImages";

        /// <summary>
        /// 获取Media文件的路径
        /// </summary>
        /// <param name="fileName"></param>
        public static string GetMediaPath(string fileName, string subFolderPath = "")
        {
            // Uses Config/Medias, a different folder from the Config/Media of MediaFolder;
            // VideoPlaceHolderPath in CommonAppConfig resolves through here.
            return GetConfigPath(fileName, Path.Combine(SubFolderMedias, subFolderPath));
        }




        /// <summary>
        /// 获取Publish文件的路径
        /// </summary>
        /// <param name="fileName"></param>
        public static string GetPublishPath(string fileName, string subFolderPath = "")
        {
            // Config/Publish plus the optional subfolder, then the file name.
            return GetConfigPath(fileName, Path.Combine(SubFolderPublish, subFolderPath));
        }

        /// <summary>
        /// 获取程序中涉及的缩略图路径
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="subFolderPath"></param>
        public static string GetThumbnailPath(string fileName, string subFolderPath = "")
        {
            return GetConfigPath(fileName, Path.Combine(SubFolderThumbnail, subFolderPath));
        }

        /// <summary>
        /// 获取节目的缩略图路径
        /// </summary>
        /// <param name="programUuid"></param>
        public static string GetProgramThumbnailPath(string programUuid)
        {
            // Puts the uuid as a file name directly under Config/Thumbnail, the same folder
            // GetThumbnailPath uses when called with no subfolder.
            return Path.Combine(CreateFolderIfNotExsit(ConfigFolder, SubFolderThumbnail), programUuid);
        }

        /// <summary>
        /// 获取定时关机的
        /// </summary>
        public static string GetPowerPolicy(string subFolderPath = "")
        {
            // The file name is always PowerPolicy.json; only the subfolder under
            // Config/PowerPolicy varies.
            return GetConfigPath(PowerPolicyFileName, Path.Combine(SubFolderPowerPolicy, subFolderPath));
        }


        /// <summary>
        /// 获取启动文件的路径
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="subFolderPath"></param>
        public static string GetStartupPath(string fileName, string subFolderPath = "")
        {
            // Creates the subfolder under the application base directory if it is missing, so
            // reading OtaUrlPath or TexturePath can create Config or Images there.
            return Path.Combine(CreateFolderIfNotExsit(DefaultStartupFolder, subFolderPath), fileName);
        }

        /// <summary>
        /// 获取配置文件的路径
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="subFolderPath"></param>
        public static string GetConfigPath(string fileName, string subFolderPath = "")
        {
            // Shared end point for most Config helpers: reading ConfigFolder creates the app-data
            // root and Config, and then the subfolder is created.
            return Path.Combine(CreateFolderIfNotExsit(ConfigFolder, subFolderPath), fileName);
        }

        /// <summary>
        /// 如果文件夹不存在，则创建
        /// </summary>
        /// <param name="folderPath"></param>
        /// <param name="subFolder"></param>
        private static string CreateFolderIfNotExsit(string folderPath, string subFolder)
        {
            var tempFolderPath = folderPath;
            // An empty subfolder leaves folderPath as it is; a rooted subFolder replaces
            // folderPath, because Path.Combine discards the earlier parts.
            if (!string.IsNullOrEmpty(subFolder))
            {
                tempFolderPath = Path.Combine(folderPath, subFolder);
            }
            // CreateDirectory also makes any missing parents, so a nested subfolder such as
            // Medias/Thumbnail/x appears in one call.
            if (!Directory.Exists(tempFolderPath))
            {
                Directory.CreateDirectory(tempFolderPath);
            }
            return tempFolderPath;
        }

        /// <summary>
        /// 获取文本转图片的缓存文件
        /// </summary>
        public static string GetTextImagesCachePath(string fileName, string subFolderPath = "")
        {
            // Example: ("a.png", "") uses Cache/TextImages, and ("a.png", "p1") uses
            // Cache/TextImages/p1.
            return GetCachePath(fileName, string.IsNullOrEmpty(subFolderPath) ? CacheTextImage : Path.Combine(CacheTextImage, subFolderPath));
        }

        /// <summary>
        /// 获取彩色文本缓存文件
        /// </summary>
        public static string GetColorfulTextImagesCachePath(string fileName, string subFolderPath = "")
        {
            // Same as GetTextImagesCachePath, but uses the folder name held in
            // CacheColorfulTextImage.
            return GetCachePath(fileName, string.IsNullOrEmpty(subFolderPath) ? CacheColorfulTextImage : Path.Combine(CacheColorfulTextImage, subFolderPath));
        }

        /// <summary>
        /// 获取节目的缓存文件夹
        /// </summary>
        public static string GetProgramCacheFolder(string subFolderPath = "")
        {
            // Cache/ProgramTemp plus the optional subfolder; the folder is created and returned
            // with no file name appended.
            var cacheFolderPath = Path.Combine(CacheFolder, "ProgramTemp");
            if (!string.IsNullOrEmpty(subFolderPath))
            {
                cacheFolderPath = Path.Combine(cacheFolderPath, subFolderPath);
            }
            if (!Directory.Exists(cacheFolderPath))
            {
                Directory.CreateDirectory(cacheFolderPath);
            }
            return cacheFolderPath;
        }

        /// <summary>
        /// 获取彩色文本媒体缓存目录
        /// </summary>
        /// <param name="subFolderPath"></param>
        public static string GetColorfulTextMediaCacheFolder(string subFolderPath = "")
        {
            // Same pattern as GetProgramCacheFolder, rooted at Cache/ColorfulTextMedia.
            var cacheFolderPath = Path.Combine(CacheFolder, "ColorfulTextMedia");
            if (!string.IsNullOrEmpty(subFolderPath))
            {
                cacheFolderPath = Path.Combine(cacheFolderPath, subFolderPath);
            }
            if (!Directory.Exists(cacheFolderPath))
            {
                Directory.CreateDirectory(cacheFolderPath);
            }
            return cacheFolderPath;
        }

        /// <summary>
        /// 获取Cache文件的路径
        /// </summary>
        /// <param name="fileName"></param>
        public static string GetCachePath(string fileName, string subFolderPath = "")
        {
            // An empty file name returns string.Empty before any folder is created, so the caller
            // gets no folder path at all.
            if (string.IsNullOrEmpty(fileName))
            {
                return string.Empty;
            }
            var cacheFolderPath = CacheFolder;
            if (!string.IsNullOrEmpty(subFolderPath))
            {
                cacheFolderPath = Path.Combine(cacheFolderPath, subFolderPath);
            }
            if (!Directory.Exists(cacheFolderPath))
            {
                Directory.CreateDirectory(cacheFolderPath);
            }
            // The folder is created before the join, so the returned path's folder exists but the
            // file may not.
            return Path.Combine(cacheFolderPath, fileName);
        }

        /// <summary>
        /// 获取视频转换文件的路径
        /// </summary>
        /// <param name="fileName"></param>
        public static string GetVideoConvertPath(string fileName, bool isTemp)
        {
            // isTemp picks Cache/VideoConvertFileTemp, otherwise Cache/VideoConvertFile; the file
            // name is appended unchanged.
            if (isTemp)
            {
                return Path.Combine(CreateFolderIfNotExsit(CacheFolder, SubFolderVideoConvertFileTemp), fileName);
            }
            return Path.Combine(CreateFolderIfNotExsit(CacheFolder, SubFolderVideoConvertFile), fileName);

        }



        /// <summary>
        /// 如果文件夹不存在，则创建, isFolderPath = false 表示是以文件路径获取，则获取他的文件夹的的上一个目录
        /// </summary>
        private static string CreateFolderIfNotExist(string path, bool isFolderPath = true)
        {
            // Null or empty input returns an empty string rather than throwing.
            if (string.IsNullOrEmpty(path))
            {
                return "";
            }
            var tempPath = path;
            if (!isFolderPath)
            {
                // File mode creates the parent folder only, for example Config/DB for DBV2.sqlite,
                // and still returns the full file path.
                tempPath = Path.GetDirectoryName(path);
            }
            // GetDirectoryName gives null or empty for a root or a bare file name, and that case
            // returns an empty string without creating anything.
            if (string.IsNullOrEmpty(tempPath))
            {
                return "";
            }
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }
            // Returns the input, not tempPath, so folder mode returns the folder and file mode
            // returns the file path.
            return path;
        }

        private static string GetTodayName()
        {
            // Local date formatted year-month-day with zero padding, which sorts in date order as
            // text.
            return DateTime.Now.ToString("yyyy-MM-dd");
        }

    }
}
