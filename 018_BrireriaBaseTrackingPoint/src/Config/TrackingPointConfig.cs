/*
 * Holds the tracking endpoint URL and supplies one shared instance, loaded lazily from a JSON file
 * under the startup path's Config folder. Instance calls Init on first use. Init locks with a
 * double check, calls LoadConfig, and marks the static state initialized even when loading throws,
 * so a failed load is not retried until ClearCache. LoadConfig falls back to a default object when
 * the file is missing, deserializes to null, or throws. Reload runs ClearCache then Init, so the
 * file is read again.
 */
using System;
using System.IO;
using Config;
using Newtonsoft.Json;
using Brireria.Base.Log;

namespace Brireria.Base.TrackingPoint.Config
{
    public class TrackingPointConfig
    {
        private static readonly object _lock = new object();
        private static TrackingPointConfig _instance;
        /// <summary>
        /// Set only under the lock, after _instance is assigned; the fast paths in Instance and
        /// Init read it without locking.
        /// </summary>
        private static bool _initialized = false;

        [JsonProperty("TrackingUrl")]
        public string TrackingUrl { get; set; } = "https://tracking.example/sa?project=production";

        public static TrackingPointConfig Instance
        {
            get
            {
                if (!_initialized)
                {
                    Init();
                }
                // If _instance is null here, a new default object is built on each call rather
                // than returning null.
                return _instance ?? new TrackingPointConfig();
            }
        }

        public static TrackingPointConfig Init()
        {
            if (_initialized)
            {
                return _instance ?? new TrackingPointConfig();
            }

            lock (_lock)
            {
                // Second check: another thread may have finished Init while this one waited on the
                // lock.
                if (_initialized)
                {
                    return _instance ?? new TrackingPointConfig();
                }

                try
                {
                    NLogHelper.LogInfo(LogModuleType.TrackingPoint, "TrackingPointConfig Init 开始");
                    _instance = LoadConfig();
                    _initialized = true;
                    NLogHelper.LogInfo(LogModuleType.TrackingPoint, "TrackingPointConfig Init 完成");
                    return _instance;
                }
                catch (Exception ex)
                {
                    NLogHelper.LogError(LogModuleType.TrackingPoint, "加载TrackingPointConfig配置失败，使用默认配置", ex);
                    // Reached when logging or LoadConfig throws outside LoadConfig's own try; the
                    // default is cached so later reads do not retry.
                    _instance = new TrackingPointConfig();
                    _initialized = true;
                    return _instance;
                }
            }
        }

        private static TrackingPointConfig LoadConfig()
        {
            try
            {
                var configPath = CommonFolderHelper.GetStartupPath("TrackingPointConfig.json", "Config");
                if (File.Exists(configPath))
                {
                    // A file whose content is just null deserializes to null, which the else
                    // branch handles.
                    var config = JsonConvert.DeserializeObject<TrackingPointConfig>(File.ReadAllText(configPath));
                    if (config != null)
                    {
                        NLogHelper.LogInfo(LogModuleType.TrackingPoint, $"成功加载TrackingPointConfig配置文件: {configPath}");
                        return config;
                    }
                    else
                    {
                        NLogHelper.LogError(LogModuleType.TrackingPoint, $"TrackingPointConfig配置文件反序列化失败，使用默认配置: {configPath}", null);
                    }
                }
                else
                {
                    NLogHelper.LogInfo(LogModuleType.TrackingPoint, $"TrackingPointConfig配置文件不存在，使用默认配置: {configPath}");
                }
            }
            catch (Exception ex)
            {
                NLogHelper.LogError(LogModuleType.TrackingPoint, "加载TrackingPointConfig配置失败，使用默认配置", ex);
            }

            NLogHelper.LogInfo(LogModuleType.TrackingPoint, "TrackingPointConfig使用默认配置");
            return new TrackingPointConfig();
        }

        public static void ClearCache()
        {
            lock (_lock)
            {
                _instance = null;
                _initialized = false;
            }
        }

        public static void Reload()
        {
            ClearCache();
            // Between these two calls another thread may read Instance and run Init itself; this
            // Init then returns early.
            Init();
        }
    }
}
