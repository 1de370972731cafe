/*
 * Migrates data from the older desktop release into the current stores in one pass started by
 * DbUpgrade. It reads a JSON config and a theme file from a fixed folder under
 * CommonApplicationData. It then copies the old SQLite file into the current database folder and
 * upgrades the copy's schema to the last old version inside a transaction. Its tables are then
 * read as dynamic rows: OldDbDataConvertToNew converts the content rows, and relation tables are
 * parsed into parent/child Guid pairs. The objects are nested widget → container → page → scene →
 * playlist and handed to the device, playlist, schedule and schedule-to-playlist managers. The
 * caller supplies callbacks that filter widgets, fill their metadata and import media, and most
 * failures are logged and either end the run or skip the row rather than throw.
 */
using Config;
using brireria.Core.Device;
using brireria.Core.Device.Model.Device;
using Brireria.Base.DB;
using Brireria.Base.DB.DapperData;
using Brireria.Base.DB.UpgradeTask;
using Brireria.Base.Log;
using Brireria.Base.Uitls;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models;
using Brireria.Core.CommonConfig.Config;
using Brireria.Core.Program;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace Brireria.Bll.OldVersionUpgrade
{
    /// <summary>
    /// Singleton whose only instance state is the version list and the old config path; every
    /// migration step is static and passes data through out parameters and return values.
    /// </summary>
    public class DataMigrationService
    {
        /// <summary>
        /// Written to the shared-preference file as both key and value at the very start of
        /// DbUpgrade, before any check can return, so the flag is set even when no old data is
        /// found.
        /// </summary>
        public static readonly string DB_UPGRADE = "DbUpgrade";
        /// <summary>
        /// Created lazily on the first read of Instance; the constructor is private, so Instance is
        /// the only way to obtain an object.
        /// </summary>
        private static DataMigrationService _instance;
        public static DataMigrationService Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new DataMigrationService();
                return _instance;
            }
        }

        /// <summary>
        /// Fold orientation values compared in CheckDiscountedProgram; any other orientation leaves
        /// the playlist size untouched.
        /// </summary>
        private const string HORIZONTAL = "HORIZONTAL";
        private const string VERTICAL = "VERTICAL";
        private const string OLD_DEFAULT_CONFIG_FILENAME = "ViPlexExpressConfig.json";
        private const string PERSONAL_FOLDER = "PersonalFolder";
        /// <summary>
        /// The remember-password item counts as enabled only when its value equals TRUE_STR
        /// exactly, so "true" or "TRUE" gives false.
        /// </summary>
        private const string REMEBER_PASSWORD_ENABLED = "RemeberPasswordEnabled";
        private const string TRUE_STR = "True";
        private const string DATABASE_VERSION = "DatabaseVersion";
        private const string OLD_DB_FILENAME = "DB.SQLite";
        /// <summary>
        /// When the old config already reports this version, OldDbUpgrade skips the schema upgrade
        /// entirely and returns success.
        /// </summary>
        private const string OLD_DB_LAST_VERSION = "V1.2.0.S3.M11";
        /// <summary>
        /// Fallback resolution used for schedules whose own size and whose linked playlist's size
        /// are both 0×0.
        /// </summary>
        private const int DEFAULT_WIDTH = 1366;
        private const int DEFAULT_HEIGHT = 768;
        /// <summary>
        /// Compared as a plain string: schedules whose OldStartTime equals it and relations whose
        /// ConstraintStartTime equals it are dropped before writing.
        /// </summary>
        private const string DEFAULT_STARTTIME = "1640-02-01T00:00:00Z+08:00";
        private const string DEFAULT_THEMESFOLDERNAME = "DfValueConfig";
        private const string DEFAULT_THEMESFILENAME = "Themes.txt";
        /// <summary>
        /// Names of the old tables read through QueryTable; the dynamic members used below
        /// (playlistuuid, sceneuuid, pageuuid, widgetuuid, widgetContaineruuid) must match their
        /// columns.
        /// </summary>
        private const string TABLENAME_NOVA_PLAYLIST = "nova_playlist";
        private const string TABLENAME_NOVA_RELATION_PLAYLIST2SCENE = "nova_relation_playlist2scene";
        private const string TABLENAME_NOVA_SCENE = "nova_scene";
        private const string TABLENAME_NOVA_RELATION_SCENE2PAGE = "nova_relation_scene2page";
        private const string TABLENAME_NOVA_PAGE = "nova_page";
        private const string TABLENAME_NOVA_RELATION_PAGE2WIDGET = "nova_relation_page2widget";
        private const string TABLENAME_NOVA_WIDGET = "nova_widget";
        private const string TABLENAME_NOVA_WIDGETCONTAINER = "nova_widgetcontainer";
        private const string TABLENAME_NOVA_RELATION_WIDGETCONTAINER2WIDGET = "nova_relation_widgetContainer2widget";
        private const string TABLENAME_NOVA_SCREENPROTO = "nova_screenproto";
        private const string TABLENAME_NOVA_SCHEDULE_CONSTRAINT = "nova_schedule_constraint";
        private const string TABLENAME_NOVA_RELATION_SCHEDULE2PLAYLIST = "nova_relation_schedule2playlist";
        /// <summary>
        /// Ordered from oldest to newest; the position of the stored version in this list is the
        /// index handed to UpgradeTaskFromOld.
        /// </summary>
        private readonly List<string> _dbVersions;
        /// <summary>
        /// Ends in a backslash so folder and file names are appended by plain string concatenation.
        /// </summary>
        private readonly string _oldDefaultConfigFilePath;

        private DataMigrationService()
        {
            // Example: a stored version of V1.2.0.S3.M5 sits at index 9, so 9 is passed on; the
            // last entry is never looked up because OldDbUpgrade returns early for it.
            _dbVersions = new List<string>()
            {
                "V1.0.0.T1",
                "V1.1.0.S3",
                "V1.1.0.S3.M2",
                "V1.2.0.S2",
                "V1.2.0.S3",
                "V1.2.0.S3.M1",
                "V1.2.0.S3.M2",
                "V1.2.0.S3.M3",
                "V1.2.0.S3.M4",
                "V1.2.0.S3.M5",
                "V1.2.0.S3.M6",
                "V1.2.0.S3.M7",
                "V1.2.0.S3.M8",
                "V1.2.0.S3.M9",
                "V1.2.0.S3.M10",
                OLD_DB_LAST_VERSION,
            };
            _oldDefaultConfigFilePath = $"{Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)}\\ViPlexExpress\\Config\\";
        }

        /// <summary>
        /// Runs the whole migration; the three callbacks pass straight down to widget filtering,
        /// metadata filling and media import. Devices are written first, then playlists, whose
        /// sizes are computed while they are written, then schedules, which read those playlist
        /// sizes. A missing schedule or relation table ends the run after devices and playlists are
        /// already stored.
        /// </summary>
        public void DbUpgrade(Func<WidgetData, bool> checkIsNetworkPath, Action<WidgetData> setMetadata, Action<string, string> importMedia)
        {
            SharePreference
                .GetInstance("NovcSharePreference.json")
                .SetValue(DB_UPGRADE, DB_UPGRADE);
            NLogHelper.LogInfo(LogModuleType.Common, "Start", "DbUpgrade");
            //1.读取文件获取旧数据
            var isScceed = ReadOldConfig(out var personalFolder, out var isRemeberPassword, out var databaseVersion);
            if (!isScceed)
            {
                NLogHelper.LogInfo(LogModuleType.Common, "读取旧版本配置文件失败", "DbUpgrade");
                return;
            }
            NLogHelper.LogInfo(LogModuleType.Common, $"personalFolder:{personalFolder};isRemeberPassword:{isRemeberPassword};databaseVersion:{databaseVersion}", "DbUpgrade");
            // The old database is the file in the personal folder named by the old config; the
            // copy keeps the same file name inside the current DB folder.
            var oldDbPath = personalFolder + "\\" + OLD_DB_FILENAME;
            // The file is copied before it is opened, so the schema upgrade and all reads below
            // act on the copy at newDbPath and leave the original file as it was.
            var newDbPath = CommonFolderHelper.DbFolder + "\\" + OLD_DB_FILENAME;
            //2.拷贝数据库
            if (!FileHelper.IsExistFile(oldDbPath)
                || !FileHelper.Copy(oldDbPath, newDbPath, true))
            {
                NLogHelper.LogInfo(LogModuleType.Common, "旧版本配置文件不存在或者拷贝失败;oldDbPath:" + oldDbPath + ";newDbPath:" + newDbPath, "DbUpgrade");
                return;
            }
            // A null database and a null connection each end the run with only a log entry.
            var oldDb = SqlBaseFixture.GetInstance().GetSqliteDatabase(newDbPath);
            if (oldDb == null)
            {
                NLogHelper.LogInfo(LogModuleType.Common, "旧版本数据库打不开", "DbUpgrade");
                return;
            }
            var connection = oldDb.Connection;
            if (connection == null)
            {
                NLogHelper.LogInfo(LogModuleType.Common, "数据库连接失败", "DbUpgrade");
                return;
            }
            //3.旧版本数据库升级
            if (!OldDbUpgrade(connection, databaseVersion))
            {
                NLogHelper.LogInfo(LogModuleType.Common, "旧版本数据库升级失败;newDbPath:" + newDbPath + ";databaseVersion:" + databaseVersion, "DbUpgrade");
                return;
            }
            //4.解析数据库
            var screenProtoDatas = oldDb.QueryTable(TABLENAME_NOVA_SCREENPROTO);
            if (screenProtoDatas != null)
            {
                // The remember-password flag from the old config is passed into the conversion of
                // each device row.
                GetDeviceModels(screenProtoDatas, isRemeberPassword, out var deviceDatas);
                //5.写入数据
                WriteDeviceModel(deviceDatas);
            }
            else
            {
                NLogHelper.LogInfo(LogModuleType.Common, "没有设备或者设备失败;", "DbUpgrade");
            }
            // playListDatas is empty if the playlist table is missing and holds unlinked,
            // unwritten playlists if a later table is missing; schedule pairing below still uses
            // it to look up sizes.
            UpgradePlaylist(checkIsNetworkPath, oldDb, setMetadata, importMedia, out var playListDatas, personalFolder);
            var scheduleDatas = oldDb.QueryTable(TABLENAME_NOVA_SCHEDULE_CONSTRAINT);
            if (scheduleDatas == null)
            {
                NLogHelper.LogInfo(LogModuleType.Common, "没有排期读取失败;", "DbUpgrade");
                return;
            }
            GetScheduleDatas(scheduleDatas, out var scheduleList);
            var schedule2PlayListDatas = oldDb.QueryTable(TABLENAME_NOVA_RELATION_SCHEDULE2PLAYLIST);
            if (schedule2PlayListDatas == null)
            {
                NLogHelper.LogInfo(LogModuleType.Common, "没有排期和节目或读取失败;", "DbUpgrade");
                return;
            }
            // Default-start-time schedules are removed before pairing so no relations are built
            // from them.
            scheduleList.RemoveAll(item => item.OldStartTime == DEFAULT_STARTTIME);
            // The first pass converts each relation row by itself; the second pass pairs every
            // remaining schedule with every converted relation.
            GetSchedule2PlayListsV2(schedule2PlayListDatas, out var schedule2PlayLists);
            GetSchedule2PlayLists(schedule2PlayLists, scheduleList, playListDatas, out var schedule2PlayListsV2);
            // Keeps the first schedule for each Name; this runs after pairing, so relations
            // produced for a later duplicate are still in schedule2PlayListsV2 and get written.
            scheduleList = scheduleList.GroupBy(p => p.Name).Select(g => g.First()).ToList();
            // A second filter on the relations themselves, by their own constraint start time.
            schedule2PlayListsV2.RemoveAll(item=> item.ConstraintStartTime == DEFAULT_STARTTIME);
            // Schedules are stored before the relations that point at them.
            WriteSchedule(scheduleList);
            WriteSchedule2PlaylistDatas(schedule2PlayListsV2);
        }

        /// <summary>
        /// Reads the eight content tables in a fixed order and returns at the first one QueryTable
        /// gives null for, leaving playlistDatas with whatever GetPlaylistDatas produced. Only when
        /// all are read does it link objects bottom-up, so each container already holds its widgets
        /// when attached to a page and each page is complete when attached to a scene. It then
        /// merges page music, imports media and writes the playlists.
        /// </summary>
        private static void UpgradePlaylist(Func<WidgetData, bool> checkIsNetworkPath, IDatabase oldDb, Action<WidgetData> setMetadata, Action<string, string> importMedia, out List<PlayListData> playlistDatas, string personalFolder)
        {
            // Assigned first so the out parameter is an empty list, not null, on the earliest
            // return.
            playlistDatas = new List<PlayListData>();
            var playlists = oldDb.QueryTable(TABLENAME_NOVA_PLAYLIST);
            if (playlists == null)
            {
                NLogHelper.LogInfo(LogModuleType.Common, "没有节目或者读取失败;", "UpgradePlaylist");
                return;
            }
            GetPlaylistDatas(playlists, out playlistDatas);

            var playlist2scenes = oldDb.QueryTable(TABLENAME_NOVA_RELATION_PLAYLIST2SCENE);
            if (playlist2scenes == null)
            {
                NLogHelper.LogInfo(LogModuleType.Common, "节目和场景映射关系为空或者读取失败;", "UpgradePlaylist");
                return;
            }
            GetPlaylist2sceneRelations(playlist2scenes, out var playlist2sceneRelations);

            var scenes = oldDb.QueryTable(TABLENAME_NOVA_SCENE);
            if (scenes == null)
            {
                NLogHelper.LogInfo(LogModuleType.Common, "没有场景或者读取失败;", "UpgradePlaylist");
                return;
            }
            GetSceneDatas(scenes, out var sceneDatas);

            var scene2pages = oldDb.QueryTable(TABLENAME_NOVA_RELATION_SCENE2PAGE);
            if (scene2pages == null)
            {
                NLogHelper.LogInfo(LogModuleType.Common, "场景和页面映射关系为空或者读取失败;", "UpgradePlaylist");
                return;
            }
            GetScene2pageRelations(scene2pages, out var scene2pageRelations);

            var pages = oldDb.QueryTable(TABLENAME_NOVA_PAGE);
            if (pages == null)
            {
                NLogHelper.LogInfo(LogModuleType.Common, "没有页面或者读取失败;", "UpgradePlaylist");
                return;
            }
            GetPageDatas(pages, out var pageDatas);

            var page2widgets = oldDb.QueryTable(TABLENAME_NOVA_RELATION_PAGE2WIDGET);
            if (page2widgets == null)
            {
                NLogHelper.LogInfo(LogModuleType.Common, "页面和窗口、窗口容器映射关系为空或者读取失败;", "UpgradePlaylist");
                return;
            }
            GetPage2widgetRelations(page2widgets, out var page2widgetRelations);

            var widgets = oldDb.QueryTable(TABLENAME_NOVA_WIDGET);
            if (widgets == null)
            {
                NLogHelper.LogInfo(LogModuleType.Common, "没有窗口或者读取失败;", "UpgradePlaylist");
                return;
            }
            // checkIsNetworkPath acts as a filter here; widgets it rejects are absent from every
            // later linking step.
            GetWidgetDatas(checkIsNetworkPath, widgets, out var widgetDatas);

            var widgetContainers = oldDb.QueryTable(TABLENAME_NOVA_WIDGETCONTAINER);
            if (widgetContainers == null)
            {
                NLogHelper.LogInfo(LogModuleType.Common, "没有窗口容器或者读取失败;", "UpgradePlaylist");
                return;
            }
            GetWidgetContainerDatas(widgetContainers, out var widgetContainerDatas);

            var widgetContainer2widgets = oldDb.QueryTable(TABLENAME_NOVA_RELATION_WIDGETCONTAINER2WIDGET);
            if (widgetContainer2widgets == null)
            {
                NLogHelper.LogInfo(LogModuleType.Common, "窗口容器和窗口映射关系为空或者读取失败;", "UpgradePlaylist");
                return;
            }
            GetWidgetContainer2widgetRelations(widgetContainer2widgets, out var widgetContainer2widgetRelations);

            // Metadata is filled on the flat widget list before any linking step reads the
            // widgets.
            SetWidgetDatas(widgetDatas, setMetadata);
            AddWidgetsForWidgetContainer(widgetContainerDatas, widgetContainer2widgetRelations, widgetDatas);
            // Real containers come from the ChildrenV2 field of the page relation rows; the next
            // step wraps widgets named in the Children field of the same rows into new containers
            // on the same collection.
            AddWidgetContainersForPage(pageDatas, page2widgetRelations, widgetContainerDatas);
            AddWidgetsForPage(pageDatas, page2widgetRelations, widgetDatas);
            AddPage(sceneDatas, scene2pageRelations, pageDatas);
            AddSceneItems(playlistDatas, playlist2sceneRelations, sceneDatas);
            // Must follow AddSceneItems and AddPage because it reads each scene's page containers.
            UpdateBackMusic(playlistDatas);
            ImportMedias(playlistDatas, importMedia);//导入素材
            // Writing also sorts scenes and sets each playlist's Width and Height, which
            // DbUpgrade's schedule pairing reads afterwards.
            WriteProgram(playlistDatas, personalFolder);
        }

        /// <summary>
        /// Rebuilds the background music of every scene page in every playlist from that page's
        /// container audio lists.
        /// </summary>
        private static void UpdateBackMusic(List<PlayListData> playlistDatas)
        {
            foreach (var playlist in playlistDatas)
            {
                foreach (var scene in playlist.SceneItems)
                {
                    UpdatePageMusic(scene);
                }
            }
        }

        /// <summary>
        /// Merges the audio lists of the page's containers, in container order, into one new list
        /// capped at five entries; once a merge pushes the count above five the list is cut to its
        /// first five and later containers are not read. Example: containers with 3 and 4 entries
        /// reach 7 after the second merge if all are added, and the first 5 are kept. The result
        /// replaces the page border's audio list.
        /// </summary>
        private static void UpdatePageMusic(SceneData scene)
        {
            var wcAudioGroups = scene.Page.WidgetContainers.Select(r => r.Border.AudioListData).ToList();
            var newAudios = new AudioListData();
            foreach (var wcAudioGroup in wcAudioGroups)
            {
                newAudios.audioList.TryAddAll(wcAudioGroup.audioList);
                if (newAudios.audioList.Count > 5)
                {
                    // Take returns a plain sequence, so a new ObservableCollection is built from
                    // it to keep audioList's type.
                    newAudios.audioList = new System.Collections.ObjectModel.ObservableCollection<AudioDetail>(newAudios.audioList.Take(5));
                    break;
                }
            }
            foreach (var audio in newAudios.audioList)
            {
                // Scaling runs after the cap, so only the kept entries are multiplied by 1000
                // before SetDurationTime totals them.
                audio.duration *= 1000;
            }
            newAudios.SetDurationTime();
            scene.Page.Border.AudioListData = newAudios;
        }

        /// <summary>
        /// 读取旧版本配置文件
        /// </summary>
        /// <param name="personalFolder"></param>
        /// <param name="isRemeberPassword"></param>
        /// <param name="databaseVersion"></param>
        /// <returns></returns>
        private bool ReadOldConfig(out string personalFolder, out bool isRemeberPassword, out string databaseVersion)
        {
            // Outs get empty defaults first, so every false return leaves them null, false and
            // null.
            personalFolder = null;
            isRemeberPassword = false;
            databaseVersion = null;
            #region 读取主题
            // The theme is read and applied whether or not the config below succeeds.
            string themesFolderPath = _oldDefaultConfigFilePath + DEFAULT_THEMESFOLDERNAME;
            if (Directory.Exists(themesFolderPath))
            {
                var filePath = Path.Combine(themesFolderPath, DEFAULT_THEMESFILENAME);
                if (File.Exists(filePath))
                {
                    var themeTypeStr = File.ReadAllText(filePath);
                    if (themeTypeStr != null)
                    {
                        // Text equal to "LightColor" selects Light; any other content selects
                        // Dark, and both config stores receive the same value.
                        var themeType = themeTypeStr == "LightColor" ? AppThemeType.Light : AppThemeType.Dark;
                        Brireria.Core.CommonConfig.Config.CommonConfigSp.GetInstance().UpdateCurAppTheme(themeType);
                        Config.CommonAppConfig.UpdateCurrentThemeType(themeType);
                    }
                }
            }

            #endregion

            #region 读取配置文件
            var jsonPath = _oldDefaultConfigFilePath + OLD_DEFAULT_CONFIG_FILENAME;

            if (!FileHelper.IsExistFile(jsonPath))
            {
                NLogHelper.LogInfo(LogModuleType.Common, "旧版本配置文件不存在");
                return false;
            }

            // A null result or null Items fails here; a file that parses but lacks the needed keys
            // fails at the field check below.
            OldConfigFile oldConfig = iJsonConvert.DeserializeObject<OldConfigFile>(File.ReadAllText(jsonPath));

            if (oldConfig == null || oldConfig.Items == null)
            {
                NLogHelper.LogInfo(LogModuleType.Common, "旧版本配置文件解析失败");
                return false;
            }

            // Each lookup takes the first item with the key, so later duplicates in Items are
            // ignored.
            var tempPersonalFolder = oldConfig.Items?.FirstOrDefault(item => item.ItemNameKey == PERSONAL_FOLDER)?.ItemValue;
            var tempIsRemeberPassword = (oldConfig.Items?.FirstOrDefault(item => item.ItemNameKey == REMEBER_PASSWORD_ENABLED)?.ItemValue) == TRUE_STR;
            var tempDatabaseVersion = oldConfig.Items?.FirstOrDefault(item => item?.ItemNameKey == DATABASE_VERSION)?.ItemValue;
            // Remember-password has no such check; a missing key simply yields false.
            if (string.IsNullOrEmpty(tempPersonalFolder) || string.IsNullOrEmpty(tempDatabaseVersion))
            {
                NLogHelper.LogInfo(LogModuleType.Common, "旧版本配置文件字段解析失败");
                return false;
            }
            personalFolder = tempPersonalFolder;
            isRemeberPassword = tempIsRemeberPassword;
            databaseVersion = tempDatabaseVersion;
            #endregion

            return true;
        }

        /// <summary>
        /// Returns true without touching the database when dbVersion already equals
        /// OLD_DB_LAST_VERSION. Otherwise the version's index in _dbVersions is passed to
        /// UpgradeTaskFromOld, which runs on the connection inside one transaction. Any exception
        /// is logged, rolled back and turned into false, which makes DbUpgrade stop.
        /// </summary>
        private bool OldDbUpgrade(IDbConnection connection, string dbVersion)
        {
            if (dbVersion == OLD_DB_LAST_VERSION)
            {
                NLogHelper.LogInfo(LogModuleType.Common, "已经是最新版本");
                return true;
            }
            // A version absent from the list, including null, gives -1 and is treated as index 0,
            // the oldest version.
            var index = _dbVersions.IndexOf(dbVersion);
            if (index == -1)
                index = 0;
            IDbTransaction transaction = null;
            try
            {
                //数据库必须要加事务处理，否则会出现重启之前数据升级的情况
                transaction = connection.BeginTransaction();
                var upgradeTask = new UpgradeTaskFromOld(index);
                upgradeTask.Upgrade(connection);
                transaction.Commit();
                return true;
            }
            catch (Exception e)
            {
                NLogHelper.LogError(LogModuleType.Common, $"数据库Upgrade失败", e);
                try
                {
                    // The null check covers a throw from BeginTransaction itself, and a failing
                    // rollback is only logged so the method still returns false.
                    transaction?.Rollback();
                }
                catch (Exception e1)
                {
                    NLogHelper.LogError(LogModuleType.Common, $"数据库回滚失败", e1);
                }
            }
            return false;
        }

        /// <summary>
        /// Converts schedule rows one by one; null rows and failed conversions are logged and
        /// skipped, so the output can be shorter than the input but keeps its order.
        /// </summary>
        private static void GetScheduleDatas(IEnumerable<dynamic> scheduleDataList, out List<ScheduleData> scheduleDatas)
        {
            scheduleDatas = new List<ScheduleData>();
            foreach (var scheduleData in scheduleDataList)
            {
                if (scheduleData == null)
                {
                    NLogHelper.LogInfo(LogModuleType.Common, "读取的数据库排期为空;");
                    continue;
                }
                if (OldDbDataConvertToNew.ConvertToSchedule(scheduleData, out ScheduleData convertData))
                {
                    scheduleDatas.Add(convertData);
                }
                else
                {
                    NLogHelper.LogInfo(LogModuleType.Common, "数据库排期转换为实体排期关系失败;");
                }
            }
        }

        /// <summary>
        /// Unlike the other row converters, this one does not skip null rows; each row goes
        /// straight to ConvertToSchedule2PlayListV2 and only failed conversions are dropped.
        /// </summary>
        private static void GetSchedule2PlayListsV2(IEnumerable<dynamic> schedule2PlayListDatas, out List<Schedule2Playlist> schedule2PlayLists)
        {
            schedule2PlayLists = new List<Schedule2Playlist>();
            foreach (var schedule2PlayListData in schedule2PlayListDatas)
            {
                if (OldDbDataConvertToNew.ConvertToSchedule2PlayListV2(schedule2PlayListData, out Schedule2Playlist convertData))
                {
                    schedule2PlayLists.Add(convertData);
                }
                else
                {
                    NLogHelper.LogInfo(LogModuleType.Common, "数据库节目和排期映射关系转换为实体节目和排期映射关系失败;");
                }
            }
        }

        /// <summary>
        /// Tries every schedule against every converted relation, so n schedules and m relations
        /// make n×m calls, for example 3 and 4 give 12. ConvertToSchedule2PlayList decides whether
        /// a pair yields a relation and may update listNameAndX, which is shared by ref across all
        /// calls. Each pair that yields nothing writes one log line.
        /// </summary>
        private static void GetSchedule2PlayLists(List<Schedule2Playlist> schedule2PlayListDatas, List<ScheduleData> scheduleDatas, List<PlayListData> playListDatas, out List<Schedule2Playlist> schedule2PlayLists)
        {
            schedule2PlayLists = new List<Schedule2Playlist>();
            var listNameAndX = new Dictionary<string, string>();
            foreach (var scheduleData in scheduleDatas)
            {
                foreach (var schedule2PlayListData in schedule2PlayListDatas)
                {
                   
                    if (OldDbDataConvertToNew.ConvertToSchedule2PlayList(schedule2PlayListData, scheduleData, out var convertData, ref listNameAndX))
                    {
                        // SetScheduleHW acts only while the schedule is still 0×0, so the first
                        // matched playlist sets its size and later matches leave it alone.
                        SetScheduleHW(scheduleData, playListDatas, convertData.PlaylistUuid);
                        schedule2PlayLists.Add(convertData);
                    }
                    else
                    {
                        NLogHelper.LogInfo(LogModuleType.Common, "数据库节目和排期映射关系转换为实体节目和排期映射关系失败;");
                    }
                }
            }
        }

        /// <summary>
        /// Fills a 0×0 schedule from the playlist with the given Uuid; a missing playlist or one
        /// that is also 0×0 gives 1366×768. A schedule with either side non-zero is left unchanged.
        /// </summary>
        private static void SetScheduleHW(ScheduleData scheduleData, List<PlayListData> playListDatas, string playlistUuid)
        {
            if (scheduleData.Height == 0 && scheduleData.Width == 0)
            {
                //拿到节目的分辨率
                var playListData = playListDatas.FirstOrDefault(item => item.Uuid == playlistUuid);
                if (playListData == null || (playListData.Height == 0 && playListData.Width == 0))
                {
                    scheduleData.Width = DEFAULT_WIDTH;
                    scheduleData.Height = DEFAULT_HEIGHT;
                }
                else
                {
                    scheduleData.Width = playListData.Width;
                    scheduleData.Height = playListData.Height;
                }
            }
            
        }

        /// <summary>
        /// Converts device rows with the remember-password flag; null rows and failed conversions
        /// are logged and skipped.
        /// </summary>
        private static void GetDeviceModels(IEnumerable<dynamic> deviceDatas, bool isRemeberPassword, out List<DeviceModel> deviceModels)
        {
            deviceModels = new List<DeviceModel>();
            foreach (var deviceData in deviceDatas)
            {
                if (deviceData == null)
                {
                    NLogHelper.LogInfo(LogModuleType.Common, "读取的数据库设备为空;");
                    continue;
                }
                if (OldDbDataConvertToNew.ConvertToDeviceModel(deviceData, isRemeberPassword, out DeviceModel convertData))
                {
                    deviceModels.Add(convertData);
                }
                else
                {
                    NLogHelper.LogInfo(LogModuleType.Common, "数据库设备转换为实体设备失败;");
                }
            }
        }

        /// <summary>
        /// Converts playlist rows; null rows and failed conversions are logged and skipped, keeping
        /// input order.
        /// </summary>
        private static void GetPlaylistDatas(IEnumerable<dynamic> playlists, out List<PlayListData> playListDatas)
        {
            playListDatas = new List<PlayListData>();
            foreach (var playlist in playlists)
            {
                if (playlist == null)
                {
                    NLogHelper.LogInfo(LogModuleType.Common, "读取的数据库节目为空;");
                    continue;
                }
                if (OldDbDataConvertToNew.ConvertToPlaylist(playlist, out PlayListData convertData))
                {
                    playListDatas.Add(convertData);
                }
                else
                {
                    NLogHelper.LogInfo(LogModuleType.Common, "数据库节目转换为实体节目失败;");
                }
            }
        }

        /// <summary>
        /// Parses each row's playlistuuid and sceneuuid with Guid.Parse; a missing or non-GUID
        /// value throws, is caught, logged and the row skipped, so one bad row does not stop the
        /// rest.
        /// </summary>
        private static void GetPlaylist2sceneRelations(IEnumerable<dynamic> playlist2scenes, out List<OldRelation> playlist2sceneRelations)
        {
            playlist2sceneRelations = new List<OldRelation>();
            foreach (var playlist2scene in playlist2scenes)
            {
                if (playlist2scene == null)
                {
                    NLogHelper.LogInfo(LogModuleType.Common, "读取的数据库节目和场景映射关系为空;");
                    continue;
                }
                try
                {
                    var old = new OldRelation
                    {
                        Parent = Guid.Parse(playlist2scene.playlistuuid.ToString()),
                        Children = Guid.Parse(playlist2scene.sceneuuid.ToString())
                    };
                    playlist2sceneRelations.Add(old);
                }
                catch (Exception e)
                {
                    NLogHelper.LogError(LogModuleType.Common, "节目和场景映射关系转换为实体失败", e);
                }
            }
        }

        /// <summary>
        /// Converts scene rows; null rows and failed conversions are logged and skipped.
        /// </summary>
        private static void GetSceneDatas(IEnumerable<dynamic> scenes, out List<SceneData> sceneDatas)
        {
            sceneDatas = new List<SceneData>();
            foreach (var scene in scenes)
            {
                if (scene == null)
                {
                    NLogHelper.LogInfo(LogModuleType.Common, "读取的数据库场景为空;");
                    continue;
                }
                if (OldDbDataConvertToNew.ConvertToScene(scene, out SceneData convertData))
                {
                    sceneDatas.Add(convertData);
                }
                else
                {
                    NLogHelper.LogInfo(LogModuleType.Common, "数据库场景转换为实体场景失败;");
                }
            }
        }

        /// <summary>
        /// Same per-row parsing as the playlist-to-scene table, with sceneuuid as parent and
        /// pageuuid as child.
        /// </summary>
        private static void GetScene2pageRelations(IEnumerable<dynamic> scene2pages, out List<OldRelation> scene2pageRelations)
        {
            scene2pageRelations = new List<OldRelation>();
            foreach (var scene2page in scene2pages)
            {
                if (scene2page == null)
                {
                    NLogHelper.LogInfo(LogModuleType.Common, "读取的数据库场景和页面映射关系为空;");
                    continue;
                }
                try
                {
                    var old = new OldRelation
                    {
                        Parent = Guid.Parse(scene2page.sceneuuid.ToString()),
                        Children = Guid.Parse(scene2page.pageuuid.ToString())
                    };
                    scene2pageRelations.Add(old);
                }
                catch (Exception e)
                {
                    NLogHelper.LogError(LogModuleType.Common, "场景和页面映射关系转换为实体失败", e);
                }
            }
        }

        /// <summary>
        /// Converts page rows; null rows and failed conversions are logged and skipped.
        /// </summary>
        private static void GetPageDatas(IEnumerable<dynamic> pages, out List<PageData> pageDatas)
        {
            pageDatas = new List<PageData>();
            foreach (var page in pages)
            {
                if (page == null)
                {
                    NLogHelper.LogInfo(LogModuleType.Common, "读取的数据库页面为空;");
                    continue;
                }
                if (OldDbDataConvertToNew.ConvertToPage(page, out PageData convertData))
                {
                    pageDatas.Add(convertData);
                }
                else
                {
                    NLogHelper.LogInfo(LogModuleType.Common, "数据库页面转换为实体页面失败;");
                }
            }
        }

        /// <summary>
        /// Each row yields a page parent plus two children: widgetuuid in Children and
        /// widgetContaineruuid in ChildrenV2. All three must parse, otherwise the whole row is
        /// dropped and both links are lost.
        /// </summary>
        private static void GetPage2widgetRelations(IEnumerable<dynamic> page2widgets, out List<OldRelation> page2widgetRelations)
        {
            page2widgetRelations = new List<OldRelation>();
            foreach (var page2widget in page2widgets)
            {
                if (page2widget == null)
                {
                    NLogHelper.LogInfo(LogModuleType.Common, "读取的数据库页面和窗口、窗口容器映射关系为空;");
                    continue;
                }
                try
                {
                    var old = new OldRelation
                    {
                        Parent = Guid.Parse(page2widget.pageuuid.ToString()),
                        Children = Guid.Parse(page2widget.widgetuuid.ToString()),
                        ChildrenV2 = Guid.Parse(page2widget.widgetContaineruuid.ToString())
                    };
                    page2widgetRelations.Add(old);
                }
                catch (Exception e)
                {
                    NLogHelper.LogError(LogModuleType.Common, "页面和窗口、窗口容器映射关系转换为实体失败", e);
                }
            }
        }

        /// <summary>
        /// A widget is kept only if conversion succeeds and checkIsNetworkPath then returns true;
        /// the callback is not called when conversion fails, and a rejection by it is logged with
        /// the same conversion-failure message.
        /// </summary>
        private static void GetWidgetDatas(Func<WidgetData, bool> checkIsNetworkPath, IEnumerable<dynamic> widgets, out List<WidgetData> widgetDatas)
        {
            widgetDatas = new List<WidgetData>();
            foreach (var widget in widgets)
            {
                if (widget == null)
                {
                    NLogHelper.LogInfo(LogModuleType.Common, "读取的数据库窗口为空;");
                    continue;
                }
                if (OldDbDataConvertToNew.ConvertToWidget(widget, out WidgetData convertData) && checkIsNetworkPath(convertData))
                {
                    widgetDatas.Add(convertData);
                }
                else
                {
                    NLogHelper.LogInfo(LogModuleType.Common, "数据库窗口转换为实体窗口失败;");
                }
            }
        }

        /// <summary>
        /// Converts container rows; null rows and failed conversions are logged and skipped.
        /// </summary>
        private static void GetWidgetContainerDatas(IEnumerable<dynamic> widgetContainers, out List<WidgetContainerData> widgetContainerDatas)
        {
            widgetContainerDatas = new List<WidgetContainerData>();
            foreach (var widgetContainer in widgetContainers)
            {
                if (widgetContainer == null)
                {
                    NLogHelper.LogInfo(LogModuleType.Common, "读取的数据库窗口容器为空;");
                    continue;
                }
                if (OldDbDataConvertToNew.ConvertToWidgetContainer(widgetContainer, out WidgetContainerData convertData))
                {
                    widgetContainerDatas.Add(convertData);
                }
                else
                {
                    NLogHelper.LogInfo(LogModuleType.Common, "数据库窗口容器转换为实体窗口容器失败;");
                }
            }
        }

        /// <summary>
        /// Parent is the container uuid and child the widget uuid; unparsable rows are logged and
        /// skipped.
        /// </summary>
        private static void GetWidgetContainer2widgetRelations(IEnumerable<dynamic> widgetContainer2widgets, out List<OldRelation> widgetContainer2widgetRelations)
        {
            widgetContainer2widgetRelations = new List<OldRelation>();
            foreach (var widgetContainer2widget in widgetContainer2widgets)
            {
                if (widgetContainer2widget == null)
                {
                    NLogHelper.LogInfo(LogModuleType.Common, "读取的数据库窗口容器和窗口映射关系为空;");
                    continue;
                }
                try
                {
                    var old = new OldRelation
                    {
                        Parent = Guid.Parse(widgetContainer2widget.widgetContaineruuid.ToString()),
                        Children = Guid.Parse(widgetContainer2widget.widgetuuid.ToString())
                    };
                    widgetContainer2widgetRelations.Add(old);
                }
                catch (Exception e)
                {
                    NLogHelper.LogError(LogModuleType.Common, "窗口容器和窗口映射关系转换为实体失败", e);
                }
            }
        }

        /// <summary>
        /// Fills each container with the widgets related to its Uuid; the lookup also renumbers
        /// those widgets' ZOrder.
        /// </summary>
        private static void AddWidgetsForWidgetContainer(List<WidgetContainerData> widgetContainerDatas, List<OldRelation> widgetContainer2widgetRelations, List<WidgetData> widgetDatas)
        {
            foreach (var widgetContainerData in widgetContainerDatas)
            {
                widgetContainerData.Contents.Widgets.TryAddAll(GetWidgetsByUuid(widgetContainerData.Uuid, widgetContainer2widgetRelations, widgetDatas));
            }
        }

        /// <summary>
        /// Adds the containers named in ChildrenV2 of this page's relation rows.
        /// </summary>
        private static void AddWidgetContainersForPage(List<PageData> pageDatas, List<OldRelation> page2widgetRelations, List<WidgetContainerData> WidgetContainerDatas)
        {
            foreach (var pageData in pageDatas)
            {
                pageData.WidgetContainers.TryAddAll(GetWidgetContainersByUuid(pageData.Uuid, page2widgetRelations, WidgetContainerDatas));
            }
        }

        /// <summary>
        /// Widgets named in Children of the same rows are wrapped one per new container and added
        /// after the real ones. Because this runs after AddWidgetsForWidgetContainer, the ZOrder
        /// set here replaces that step's numbering for any widget reached both ways.
        /// </summary>
        private static void AddWidgetsForPage(List<PageData> pageDatas, List<OldRelation> page2widgetRelations, List<WidgetData> widgetDatas)
        {
            foreach (var pageData in pageDatas)
            {
                pageData.WidgetContainers.TryAddAll(GetWidgetContainerDatasByWidgets(GetWidgetsByUuid(pageData.Uuid, page2widgetRelations, widgetDatas)));
            }
        }

        /// <summary>
        /// Sets at most one page per scene; a scene with no related page keeps its current Page and
        /// is logged.
        /// </summary>
        private static void AddPage(List<SceneData> sceneDatas, List<OldRelation> scene2pageRelations, List<PageData> pageDatas)
        {
            foreach (var sceneData in sceneDatas)
            {
                var page = GetPageByUuid(sceneData.Uuid, scene2pageRelations, pageDatas);
                if (page == null)
                {
                    NLogHelper.LogInfo(LogModuleType.Common, $"获取页面数据失败，uuid:{sceneData.Uuid}");
                    continue;
                }
                sceneData.Page = page;
            }
        }

        /// <summary>
        /// Each playlist Uuid is a string parsed with Guid.Parse, so it must be in GUID format or
        /// the exception leaves the migration.
        /// </summary>
        private static void AddSceneItems(List<PlayListData> playListDatas, List<OldRelation> playlist2sceneRelations, List<SceneData> sceneDatas)
        {
            foreach (var playListData in playListDatas)
            {
                playListData.SceneItems.TryAddAll(GetSceneByUuid(Guid.Parse(playListData.Uuid), playlist2sceneRelations, sceneDatas));
            }
        }

        /// <summary>
        /// Result follows the order of sceneDatas, not of the relation rows, and a scene linked to
        /// several playlists is returned for each of them.
        /// </summary>
        private static List<SceneData> GetSceneByUuid(Guid guid, List<OldRelation> playlist2sceneRelations, List<SceneData> sceneDatas)
        {
            var sceneUuids = playlist2sceneRelations.Where(
                x => x.Parent != null && (x.Parent == null || x.Parent == guid)).Select(x => x.Children).ToList();
            return sceneDatas.Where(x => sceneUuids.Contains(x.Uuid)).ToList();
        }

        /// <summary>
        /// When several pages relate to the scene, the one earliest in pageDatas is chosen.
        /// </summary>
        private static PageData GetPageByUuid(Guid guid, List<OldRelation> scene2pageRelations, List<PageData> pageDatas)
        {
            var pageUuids = scene2pageRelations.Where(
                x => x.Parent != null && (x.Parent == null || x.Parent == guid)).Select(x => x.Children).ToList();
            return pageDatas.FirstOrDefault(x => pageUuids.Contains(x.Uuid));
        }

        /// <summary>
        /// Matching widgets get ZOrder 1, 2, 3 in their widgetDatas order; with list A, B, C, D
        /// where B and D match, B gets 1 and D gets 2. The return is a fresh query over the same
        /// items in that order.
        /// </summary>
        private static List<WidgetData> GetWidgetsByUuid(Guid guid, List<OldRelation> relations, List<WidgetData> widgetDatas)
        {
            var widgetUuids = relations.Where(
                x => x.Parent != null && (x.Parent == null || x.Parent == guid)).Select(x => x.Children).ToList();
            var list = widgetDatas.Where(x => widgetUuids.Contains(x.Uuid)).ToList();
            foreach (var wd in list)
            {
                wd.ZOrder = list.IndexOf(wd) + 1;
            }
            return widgetDatas.Where(x => widgetUuids.Contains(x.Uuid)).ToList();
        }

        /// <summary>
        /// Same relation filter as GetWidgetsByUuid but selects ChildrenV2, the container uuids.
        /// </summary>
        private static List<WidgetContainerData> GetWidgetContainersByUuid(Guid guid, List<OldRelation> page2widgetRelations, List<WidgetContainerData> widgetContainerDatas)
        {
            var widgetContainerUuids = page2widgetRelations.Where(
                x => x.Parent != null && (x.Parent == null || x.Parent == guid)).Select(x => x.ChildrenV2).ToList();
            return widgetContainerDatas.Where(x => widgetContainerUuids.Contains(x.Uuid)).ToList();
        }

        /// <summary>
        /// Wraps each widget in its own container that copies the widget's Uuid, ZOrder, layout,
        /// border, background and other shared fields and holds only that widget.
        /// </summary>
        private static List<WidgetContainerData> GetWidgetContainerDatasByWidgets(List<WidgetData> widgetDatas)
        {
            var list = new List<WidgetContainerData>();
            foreach (var widgetData in widgetDatas)
            {
                var widgetContainerData = new WidgetContainerData()
                {
                    ZOrder = widgetData.ZOrder,
                    Uuid = widgetData.Uuid,
                    Fold = widgetData.Fold,
                    Enable = widgetData.Enable,
                    AudioGroup = widgetData.AudioGroup,
                    Layout = widgetData.Layout,
                    BackgroundColor = widgetData.BackgroundColor,
                    BackgroundDrawable = widgetData.BackgroundDrawable,
                    Border = widgetData.Border,
                    Id = widgetData.Id
                };
                widgetContainerData.Contents.Widgets.Add(widgetData);
                list.Add(widgetContainerData);
            }
            return list;
        }

        /// <summary>
        /// Sorts scenes by their page's ViewOrder, rebuilds SceneItems in that order and sets each
        /// scene's Duration from its contents. Size checks run per scene, so the last scene that
        /// sets a size decides the playlist's Width and Height. The thumbnail folder copy runs
        /// once, after all scenes.
        /// </summary>
        public static void ProcessProgram(PlayListData playListData,string personalFolder)
        {
            var sortedSelectedScene = playListData.SceneItems.OrderBy(p => p.Page.ViewOrder).ToList();
            playListData.SceneItems.Clear();
            foreach (var scene in sortedSelectedScene)
            {
                scene.Duration = Brireria.Core.Program.Utils.GetTotalDurationBySceneItem(scene);
                playListData.SceneItems.Add(scene);
                CheckDiscountedProgram(scene.Page, playListData);
                var widgetContainers = scene.Page.WidgetContainers;
                // The container collection is copied into a List because CheckDiscountedMedia
                // takes one.
                List<WidgetContainerData> widgetContainerDatas = new List<WidgetContainerData>(widgetContainers);
                CheckDiscountedMedia(widgetContainerDatas, playListData);
            }
            CopyThumbnail(personalFolder, playListData.Name, playListData.Uuid);
        }

        /// <summary>
        /// Derives playlist size from the page border's fold: horizontal divides height and
        /// multiplies width by Count, vertical the reverse. Example: RealWidth 1920, RealHeight
        /// 1080, Count 2 gives 3840×540 horizontally and 960×2160 vertically. The double cast keeps
        /// any fractional part of the division.
        /// </summary>
        private static void CheckDiscountedProgram(PageData page, PlayListData playListData)
        {
            if (page != null)
            {
                if (page.Border.Fold != null)
                {
                    if (page.Border.Fold.Orientation == HORIZONTAL)
                    {
                        playListData.Height = (double)page.Border.Fold.RealHeight / page.Border.Fold.Count;
                        playListData.Width = page.Border.Fold.RealWidth * page.Border.Fold.Count;
                    }
                    if (page.Border.Fold.Orientation == VERTICAL)
                    {
                        playListData.Height = page.Border.Fold.RealHeight * page.Border.Fold.Count;
                        playListData.Width = (double)page.Border.Fold.RealWidth / page.Border.Fold.Count;
                    }
                }
            }
        }

        /// <summary>
        /// Thumbnails are found by program name under the personal folder and stored by program
        /// Uuid under the config folder.
        /// </summary>
        private static void CopyThumbnail(string personalFolder,string programName, string programUuid)
        {
            FileHelper.CopyFolder(Path.Combine(personalFolder,"ScenePageThumbnailPic",programName), 
                Path.Combine(CommonFolderHelper.ConfigFolder,"Thumbnail", programUuid));
        }

        /// <summary>
        /// Finds the first container whose Name contains the marker text; if it has a fold, that
        /// real size becomes the playlist size and is also written as strings into the container's
        /// layout. It runs after CheckDiscountedProgram for the same scene, so its size wins.
        /// </summary>
        private static void CheckDiscountedMedia(List<WidgetContainerData> widgetContainers, PlayListData playListData)
        {
            var specialZone = widgetContainers.FirstOrDefault(x => x.Name != null && x.Name.Contains("打折媒体"));
            if (specialZone != null)
            {
                if (specialZone.Border.Fold != null)
                {
                    playListData.Height = specialZone.Border.Fold.RealHeight;
                    playListData.Width = specialZone.Border.Fold.RealWidth;
                    specialZone.Layout.height = specialZone.Border.Fold.RealHeight.ToString();
                    specialZone.Layout.width = specialZone.Border.Fold.RealWidth.ToString();
                }
            }
        }

        /// <summary>
        /// Each playlist is processed before AddPlayList so the stored copy already has sorted
        /// scenes, durations and size.
        /// </summary>
        public static void WriteProgram(List<PlayListData> playlistDatas, string personalFolder)
        {
            foreach (var playlistData in playlistDatas)
            {
                ProcessProgram(playlistData, personalFolder);
                PlayListManager.Instance.AddPlayList(playlistData);
            }
        }

        /// <summary>
        /// Collects widgets placed directly on pages and those inside containers, keeps the first
        /// widget for each OriginalDataSource, and calls importMedia once per distinct source with
        /// that widget's DataSource. Example: three widgets sharing one source give a single call
        /// using the first one's DataSource.
        /// </summary>
        public static void ImportMedias(List<PlayListData> playlistDatas, Action<string, string> importMedia)
        {
            var widgetDatas = new List<WidgetData>();
            foreach (var playlistData in playlistDatas)
            {
                foreach (var sceneData in playlistData.SceneItems)
                {
                    widgetDatas.AddRange(sceneData.Page.Widgets);
                    foreach (var widgetContainer in sceneData.Page.WidgetContainers)
                    {
                        widgetDatas.AddRange(widgetContainer.Contents.Widgets);
                    }
                }
            }
            var group = widgetDatas.GroupBy(p => p.OriginalDataSource);
            var list = group.Select(g => g.First()).ToList();
            foreach (var widgetData in list)
            {
                importMedia(widgetData.OriginalDataSource, widgetData.DataSource);
            }
        }

        /// <summary>
        /// Calls the supplied callback once per widget, in list order.
        /// </summary>
        public static void SetWidgetDatas(List<WidgetData> widgetDatas, Action<WidgetData> setWidgetData)
        {
            foreach (var widgetData in widgetDatas)
            {
                setWidgetData(widgetData);
            }
        }

        /// <summary>
        /// One AddOrUpdateDeviceModel call per converted device.
        /// </summary>
        public static void WriteDeviceModel(List<DeviceModel> deviceModels)
        {
            foreach (var deviceModel in deviceModels)
            {
                DeviceManager.Instance.AddOrUpdateDeviceModel(deviceModel);
            }
        }

        /// <summary>
        /// One AddData call per relation, in list order.
        /// </summary>
        public static void WriteSchedule2PlaylistDatas(List<Schedule2Playlist> schedule2PlaylistDatas)
        {
            foreach (var schedule2PlaylistData in schedule2PlaylistDatas)
            {
                Schedule2PlaylistManager.Instance.AddData(schedule2PlaylistData);
            }
        }

        /// <summary>
        /// Schedules still 0×0 after pairing get 1366×768 before storing; schedules sized from a
        /// playlist keep their size.
        /// </summary>
        public static void WriteSchedule(List<ScheduleData> scheduleDatas)
        {
            foreach (var scheduleData in scheduleDatas)
            {
                SetScheduleHW(scheduleData);
                ScheduleListManager.Instance.AddScheduleData(scheduleData);
            }
        }

        /// <summary>
        /// Unlike the overload used during pairing, this one never consults playlists and only
        /// applies the default size.
        /// </summary>
        private static void SetScheduleHW(ScheduleData scheduleData)
        {
            if (scheduleData.Height == 0 && scheduleData.Width == 0)
            {
                scheduleData.Width = DEFAULT_WIDTH;
                scheduleData.Height = DEFAULT_HEIGHT;
            }
        }
    }
}
