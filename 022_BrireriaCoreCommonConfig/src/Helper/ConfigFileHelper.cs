/*
 * Keeps JSON configuration files current. It fetches a version list from a gateway node in the
 * background and downloads each listed config whose cached copy is not already ahead. Each
 * download is cached base64-encoded under ConfigFiles as "<type>.cfg". Readers call GetConfigJson,
 * which uses version comparison to choose between that cached copy and a default file under the
 * startup folder, then deserializes the chosen JSON. Init must run before reads, since it
 * registers the defaults in the shared dictionary. The file also holds the wire and cache models
 * and a view-model mapping the UI language to a date-picker culture.
 */
using System.Collections.Concurrent;
using System.Windows.Markup;
using Config;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Brireria.Base.Log;
using Brireria.Base.Network.Http.Interface;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using brireria.Core.Device.Protocol;

namespace Brireria.Core.CommonConfig.Helper;

/// <summary>
///     配置文件帮助类
/// </summary>
public class ConfigFileHelper
{
    //配置文件版本
    private static string VersionConfigPath = "/gateway/apis?calrano=djEvd2ViLWJhY2tlbmQtc2VydmljZS9jb25maWd1cmF0aW9uL3NwZWMtY29uZmln";

    //config文件下载后存储位置
    private static string ConfigFileFolderName = "ConfigFiles";

    /// <summary>
    /// Defaults keyed by config type, filled only by InitDefaultConfigVersion. A type with no entry
    /// (MediaMetadata, or any type before Init runs) is served solely from the downloaded cache.
    /// </summary>
    private static readonly ConcurrentDictionary<ConfigFileType, DefaultConfigVersionItem> _defaultConfigVersionDic =
        new();

    /// <summary>
    /// TryAdd keeps the first entry, so calling Init more than once neither replaces nor duplicates
    /// the default.
    /// </summary>
    private static void InitDefaultConfigVersion()
    {
        //默认配置文件版本
        _defaultConfigVersionDic.TryAdd(ConfigFileType.specDatabase,
            new DefaultConfigVersionItem("2.2.2", @"config\SuperspecDatabase.json"));
    }

    /// <summary>
    ///     初始化配置文件
    /// </summary>
    public static void Init(string node)
    {
        // Defaults are registered synchronously, before the background work starts, so
        // GetConfigJson can fall back to them even if the download never finishes.
        InitDefaultConfigVersion();
        // An empty node is only logged; execution continues and the request URL is built with an
        // empty host.
        if (string.IsNullOrEmpty(node))
            NLogHelper.LogError("ConfigFileHelper init node IsNullOrEmpty");

        // The fetch and all downloads run off the caller's thread; Init returns at once and errors
        // surface only in the log.
        TaskAsyncHelper.RunAsync(() =>
        {
            var url = "https://" + node + VersionConfigPath;

            var result = HttpsProtocol.Instance
                .Get<VersionConfigListData>(url);
            if (result.IsSuccess)
            {
                var data = result.Data;
                if (data != null)
                {
                    // A missing or empty list ends quietly, without reaching the failure log
                    // below.
                    if (data.ConfigList == null || data.ConfigList.Count <= 0) return;
                    // Each item is downloaded inside its own try block, so one bad entry does not
                    // stop the rest.
                    foreach (var item in data.ConfigList)
                        try
                        {
                            DownloadAndSaveConfigJson(item);
                        }
                        catch (Exception ex)
                        {
                            NLogHelper.LogError("ConfigFileHelper init DownloadAndSaveConfigJson error ", ex);
                        }

                    return;
                }
            }

            // Reached when the request fails or returns no data.
            NLogHelper.LogInfo(LogModuleType.device,
                "GetCbbInfo result.IsSuccess == false || result.Data == null || result.Data.Data == null || result.Data.Data.Calrano == null");
        });
    }

    /// <summary>
    /// Items lacking a type, version or URL are logged and skipped.
    /// </summary>
    private static void DownloadAndSaveConfigJson(ConfigVersionItem configVersionItem)
    {
        if (configVersionItem.Type == null || string.IsNullOrEmpty(configVersionItem.Version) ||
            string.IsNullOrEmpty(configVersionItem.JsonUrl))
        {
            NLogHelper.LogError(
                $"GetConfigFilePath configVersionItem IsNullOrEmpty type:{configVersionItem.Type} " +
                $"version:{configVersionItem.Version} jsonUrl:{configVersionItem.JsonUrl}");
            return;
        }

        // This is the same path GetSavedConfigData reads; for example, type specDatabase maps to
        // "specDatabase.cfg" inside the ConfigFiles folder.
        var path = CommonFolderHelper.GetConfigPath(configVersionItem.Type + ".cfg", ConfigFileFolderName);
        // The download is skipped when a cached copy with JSON exists and
        // StringHelper.IsVersionGreater(cached version, listed version) returns true. Otherwise
        // the file is fetched and overwritten.
        var localConfigData = GetSavedConfigData(configVersionItem.Type);
        //如果文件存在并且版本号一致则不下载
        if (localConfigData != null && !string.IsNullOrEmpty(localConfigData.ConfigJson) &&
            StringHelper.IsVersionGreater(localConfigData.Version, configVersionItem.Version))
        {
            NLogHelper.LogInfo(
                $"GetConfigFilePath cache file exist type:{configVersionItem.Type} version:{configVersionItem.Version} " +
                $"localVersion:{localConfigData.Version}");
            return;
        }

        //下载
        var result = HttpsProtocol.Instance
            .Get<CloudResponseData>(configVersionItem.JsonUrl);
        // Only the inner "data" object of the response is kept.
        if (result != null && result.IsSuccess && result.Data != null && result.Data.Data != null)
        {
            // The data object is re-serialized to text so the cache can hold the JSON string next
            // to the version it came with, inside one wrapper object.
            var configJson = JsonConvert.SerializeObject(result.Data.Data);
            if (string.IsNullOrEmpty(configJson))
            {
                NLogHelper.LogError("GetConfigFilePath result.Data IsNotJson " + configJson);
                return;
            }

            var configSerializerDataJson = JsonConvert.SerializeObject(new ConfigDataBodySerializerData
            {
                Version = configVersionItem.Version,
                ConfigJson = configJson
            });
            // Written base64-encoded. GetSavedConfigData reads it back with the matching
            // base64 reader.
            FileManager.WriteToFileWithBase64(path, configSerializerDataJson);
        }
        else
        {
            NLogHelper.LogError(
                $"GetConfigFilePath error type:{configVersionItem.Type} version:{configVersionItem.Version} " +
                $"result:{result?.Code} data :{result?.Data}  ");
        }
    }

    /// <summary>
    /// With neither a default path nor cached JSON it returns null. Cached JSON wins if no default
    /// exists or IsVersionGreater(cached, default) is true. Otherwise the default file is read,
    /// falling back to the cached JSON if that file yields nothing. For example, specDatabase
    /// cached at a version the helper does not rank above 2.2.2 is served from its default file.
    /// </summary>
    public static T? GetConfigJson<T>(ConfigFileType type) where T : class
    {
        var localConfigData = GetSavedConfigData(type);
        _defaultConfigVersionDic.TryGetValue(type, out var defaultConfigVersionItem);
        //如果默认配置为空并且文件也为空则不用处理返回空
        if (string.IsNullOrEmpty(defaultConfigVersionItem?.ConfigPath) &&
            string.IsNullOrEmpty(localConfigData?.ConfigJson)) return null;
        //如果文件存在并且与本地文件版本一致则返回
        if (!string.IsNullOrEmpty(localConfigData?.ConfigJson))
            if (string.IsNullOrEmpty(defaultConfigVersionItem?.ConfigPath) ||
                StringHelper.IsVersionGreater(localConfigData.Version, defaultConfigVersionItem.Version))
                return DeserializeConfigJson<T>(localConfigData?.ConfigJson);

        //如果本地文件为空或者版本跟默认版本不一致则读取默认版本并返回
        if (!string.IsNullOrEmpty(defaultConfigVersionItem?.ConfigPath))
        {
            // A missing or empty default file gives null here, which triggers the fallback on the
            // next line.
            var defaultConfigObject = GetDefaultConfigObject<T>(defaultConfigVersionItem);
            //如果配置读取不正常，则返回上一次保存的配置
            defaultConfigObject ??= DeserializeConfigJson<T>(localConfigData?.ConfigJson);
            return defaultConfigObject;
        }

        return null;
    }

    private static T? GetDefaultConfigObject<T>(DefaultConfigVersionItem? item) where T : class
    {
        if (item == null || string.IsNullOrEmpty(item.ConfigPath))
            return null;
        // ConfigPath is relative and is resolved against the startup folder.
        return DeserializeConfigJson<T>(FileManager.StringFromFile(
            CommonFolderHelper.GetStartupPath(item.ConfigPath)));
    }

    private static T? DeserializeConfigJson<T>(string? json) where T : class
    {
        if (string.IsNullOrEmpty(json))
            return null;
        // When T is string, the raw JSON text is returned without parsing.
        if (typeof(T) == typeof(string) || typeof(T).IsPrimitive)
            return json as T;
        return JsonConvert.DeserializeObject<T>(json);
    }

    private static ConfigDataBodySerializerData? GetSavedConfigData(ConfigFileType? type)
    {
        // A null type means no cache file name can be built.
        if (type == null)
            return null;
        return FileManager.ObjectFromFileByBase64<ConfigDataBodySerializerData>(
            CommonFolderHelper.GetConfigPath(type + ".cfg", ConfigFileFolderName));
    }
}

/// <summary>
/// Shape of the version list returned by the gateway: a "configList" array of items.
/// </summary>
internal class VersionConfigListData
{
    [JsonProperty("configList")] public List<ConfigVersionItem>? ConfigList { get; set; }
}

//配置文件版本类
internal class ConfigVersionItem
{
    /// <summary>
    /// The "key" string is matched to a ConfigFileType by enum name, so the server's keys must
    /// equal those member names.
    /// </summary>
    [JsonProperty("key")]
    [JsonConverter(typeof(StringEnumConverter))]
    public ConfigFileType? Type { get; set; }

    [JsonProperty("jsonPath")] public string? JsonUrl { get; set; }

    [JsonProperty("version")] public string? Version { get; set; }
}

//缓存下载文件实体
internal class ConfigDataBodySerializerData
{
    [JsonProperty("version")] public string? Version { get; set; }

    [JsonProperty("configJson")] public string? ConfigJson { get; set; }
}

/// <summary>
///     配置文件版本
/// </summary>
internal class DefaultConfigVersionItem
{
    /// <summary>
    /// Holds the default's version, which is compared with the cached one, and its path relative to
    /// the startup folder.
    /// </summary>
    public DefaultConfigVersionItem(string version, string configPath)
    {
        Version = version;
        ConfigPath = configPath;
    }

    [JsonProperty("version")] public string? Version { get; set; }

    [JsonProperty("configPath")] public string? ConfigPath { get; set; }
}

/// <summary>
/// Wraps a downloaded config; its "data" member is taken as an untyped object and re-serialized
/// before caching.
/// </summary>
internal class CloudResponseData
{
    [JsonProperty("data")] public object? Data { get; set; }
}

/// <summary>
///     界面上依赖语言的数据放这, 后续有需要，此类也可添加更多界面语言切换部分的数据
/// </summary>
public class LangUsedToView : ViewModelBase
{
    /// <summary>
    /// The single instance is created eagerly; the private constructor prevents others.
    /// </summary>
    private static readonly LangUsedToView _instance = new();

    private LanguageType _currentLang;
    private XmlLanguage _datetimePickerLang;

    private LangUsedToView()
    {
        // This assigns through the property, so the date-picker language also starts as en-US.
        CurrentLang = LanguageType.EN;
    }

    public static LangUsedToView Instance => _instance;

    public LanguageType CurrentLang
    {
        get => _currentLang;
        set
        {
            _currentLang = value;
            RaisePropertyChanged();
            // Each listed language maps to a culture for date pickers; any other value falls back
            // to zh-CN.
            switch (_currentLang)
            {
                case LanguageType.ZH:
                    DatetimePickerLang = XmlLanguage.GetLanguage("zh-CN");
                    break;
                case LanguageType.EN:
                    DatetimePickerLang = XmlLanguage.GetLanguage("en-US");
                    break;
                case LanguageType.FR:
                    DatetimePickerLang = XmlLanguage.GetLanguage("fr-FR");
                    break;
                case LanguageType.ES:
                    DatetimePickerLang = XmlLanguage.GetLanguage("es-ES");
                    break;
                case LanguageType.JP:
                    DatetimePickerLang = XmlLanguage.GetLanguage("ja-JP");
                    break;
                case LanguageType.KO:
                    DatetimePickerLang = XmlLanguage.GetLanguage("ko-KR");
                    break;
                case LanguageType.AR:
                    DatetimePickerLang = XmlLanguage.GetLanguage("ar-SA");
                    break;
                case LanguageType.IT:
                    DatetimePickerLang = XmlLanguage.GetLanguage("it-IT");
                    break;
                case LanguageType.PT:
                    DatetimePickerLang = XmlLanguage.GetLanguage("pt-PT");
                    break;
                default:
                    DatetimePickerLang = XmlLanguage.GetLanguage("zh-CN");
                    break;
            }
        }
    }

    public XmlLanguage DatetimePickerLang
    {
        get => _datetimePickerLang;
        set
        {
            _datetimePickerLang = value;
            RaisePropertyChanged();
        }
    }
}

/// <summary>
/// Member names double as cache file names ("&lt;name&gt;.cfg") and as the server's "key" values,
/// so renaming a member breaks both.
/// </summary>
public enum ConfigFileType
{
    specDatabase = 0,
    /// <summary>
    /// 媒体规检依赖的元数据
    /// </summary>
    MediaMetadata = 1
}
