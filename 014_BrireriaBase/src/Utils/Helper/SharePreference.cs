/*
 * Keeps string settings in memory and persists them as one JSON object in a file under the
 * SpConfig config folder, with one shared instance per file name. An instance loads its file once
 * on creation; each change then rewrites the whole file from the in-memory dictionary, through
 * TaskAsyncHelper or, for SetValueSync, directly on the caller's thread. Reads never touch the
 * file.
 */
using System.Collections.Concurrent;
using System.Windows.Threading;
using Config;
using Newtonsoft.Json;
using Brireria.Base.Log;

namespace Brireria.Base.Utils.Helper;

public class SharePreference
{
    private static readonly ConcurrentDictionary<string, SharePreference> _instances = new();

    public static SharePreference GetInstance(string fileName = "EvtavoSharePreference.json")
    {
        return _instances.GetOrAdd(fileName, key => new SharePreference(key));
    }

    private readonly string _filePath;

    private readonly ConcurrentDictionary<string, string> _keyValueDic = new();
    private readonly object _locker = new();

    protected SharePreference(string fileName)
    {
        _filePath = CommonFolderHelper.GetConfigPath(fileName, "SpConfig");
        InitData();
    }

    private bool Save()
    {
        // The lock keeps two saves from writing the file at once; each serializes the dictionary
        // as it stands, so a later save includes all earlier changes.
        lock (_locker)
        {
            var content = JsonConvert.SerializeObject(_keyValueDic);
            FileManager.WriteToFile(_filePath, content);
        }

        return true;
    }


    public void SetValue(string key, string value)
    {
        _keyValueDic[key] = value;
        TaskAsyncHelper.Run(Save, null, false, DispatcherPriority.Normal);
    }

    /// <summary>
    /// 立马保存
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    public void SetValueSync(string key, string value)
    {
        _keyValueDic[key] = value;
        Save();
    }

    public void RemoveValue(string key)
    {
        _keyValueDic.TryRemove(key, out _);
        TaskAsyncHelper.Run(Save, null, false, DispatcherPriority.Normal);
    }

    public string GetValue(string key)
    {
        if (_keyValueDic.TryGetValue(key, out var value)) return value;

        // A missing key and a stored empty string both return empty; TryGetValue tells them apart.
        return string.Empty;
    }

    public bool TryGetValue(string key, out string value)
    {
        return _keyValueDic.TryGetValue(key, out value);
    }

    private void InitData()
    {
        try
        {
            NLogHelper.LogInfo(LogModuleType.Setting, "开始初始化数据InitData");

            var result = FileManager.ObjectFromFilePath<Dictionary<string, string>>(_filePath);
            // A null result adds nothing, and an exception is only logged, so the instance still
            // starts with whatever was loaded.
            if (result != null)
                foreach (var item in result)
                {
                    _keyValueDic.TryAdd(item.Key, item.Value);
                    NLogHelper.LogDebug(LogModuleType.Setting, "初始化数据InitData key=" + item.Key + ", value=" + item.Value);
                }

            NLogHelper.LogInfo(LogModuleType.Setting, "结束初始化数据InitData");
        }
        catch (Exception e)
        {
            NLogHelper.LogError(LogModuleType.Common, "SharePreference init error", e);
        }
    }

    public Dictionary<string, string> GetAllKeyValue()
    {
        // Returns a copy, so changes to it do not reach the stored values or the file.
        return new Dictionary<string, string>(_keyValueDic);
    }
}
