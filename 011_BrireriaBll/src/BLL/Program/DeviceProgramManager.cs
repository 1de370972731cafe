using Brireria.Base.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Brireria.Bll.Program;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using Brireria.Core.Device.Program.Model;

namespace BLL.Program
{

    /// <summary>
    /// 设备节目管理器
    /// 作用：
    /// 1.把设备收到的数据存储起来，其他界面需要使用数据的时候，优先读取此数据集
    /// 2.把节目列表的，节目详情都存储起来，避免多界面进行同样的设备检索,比如收藏和浏览都会使用到这个数据集
    /// </summary>
    public class DeviceProgramManager : Brireria.Base.Utils.Models.NormalSingleton<DeviceProgramManager>
    {
        /// <summary>
        /// The callbacks waiting for each cache key's request in flight; callers for a key already
        /// being requested are queued here instead of starting another request.
        /// </summary>
        private Dictionary<string, List<Action<ResultData<DevicePlayListData>>>> _pendingResults =
            new Dictionary<string, List<Action<ResultData<DevicePlayListData>>>>();

        #region 节目列表数据

        /// <summary>
        /// Keyed by GetCacheKey; values are stored as object and read back with a type check, so an
        /// entry of another type is ignored.
        /// </summary>
        private Dictionary<string, object> _cacheData = new Dictionary<string, object>();

        /// <summary>
        /// One DeviceProgramService per serial number; created on first use and kept until
        /// ClearDeviceProgramListCache.
        /// </summary>
        private Dictionary<string, DeviceProgramService> _cacheService =
            new Dictionary<string, DeviceProgramService>();

        /// <summary>
        /// Serves from cache when possible, otherwise joins or starts the request for that key. A
        /// cache entry of the wrong type returns without invoking onResult.
        /// </summary>
        public void GetDeviceProgramList(Action<ResultData<DevicePlayListData>> onResult, DeviceModel deviceModel,
            Dictionary<string, string> paramInfo = null)
        {
            NLogHelper.LogInfo("Sn=" + deviceModel.Sn + " GetDeviceProgramList");
            if (paramInfo == null)
            {
                paramInfo = defaultParamInfo;
            }

            string dataKey = GetCacheKey(deviceModel.Sn, "GetDeviceProgramList", paramInfo);

            if (!_cacheService.TryGetValue(deviceModel.Sn, out DeviceProgramService deviceProgramService))
            {
                deviceProgramService = new DeviceProgramService();
                deviceProgramService.SetDeviceModel(deviceModel);
                _cacheService.TryAdd(deviceModel.Sn, deviceProgramService);
            }

            // Only successful results are cached, so a failed request leaves the key empty and the
            // next call requests again.
            if (_cacheData.ContainsKey(dataKey))
            {
                if (_cacheData[dataKey] is ResultData<DevicePlayListData> resultData)
                {
                    NLogHelper.LogInfo(
                        $"Sn={deviceModel.Sn} GetDeviceProgramList 缓存命中 {resultData.Data?.programInfos?.Count}");
                    onResult(resultData);
                    return;
                }
            }
            else
            {
                NLogHelper.LogInfo("Sn=" + deviceModel.Sn + " GetDeviceProgramList 未缓存命中 获取新数据");

                if (_pendingResults.TryGetValue(dataKey, out var pending))
                {
                    pending.Add(onResult);
                }
                else
                {
                    var results = new List<Action<ResultData<DevicePlayListData>>> { onResult };
                    _pendingResults[dataKey] = results;
                    deviceProgramService?.GetDeviceProgramList(result =>
                    {
                        if (result.IsSuccess)
                        {
                            // 检查 _cacheData 中是否已存在 dataKey
                            if (_cacheData.ContainsKey(dataKey))
                            {
                                _cacheData[dataKey] = result; // 更新缓存中的值
                            }
                            else
                            {
                                _cacheData.TryAdd(dataKey, result); // 不存在则添加
                            }
                        }

                        // The key is released before the callbacks run, so a callback may request
                        // again; if the service never calls back, later callers for this key wait
                        // indefinitely.
                        _pendingResults.Remove(dataKey);

                        // Every caller waiting on this key gets the same result, success or failure.
                        foreach (var r in results)
                        {
                            r(result);
                        }
                    }, paramInfo);
                }
            }
        }

        /// <summary>
        /// Forces a fresh request and overwrites the cache on success, bypassing the _pendingResults
        /// queue; queued callers of GetDeviceProgramList are not notified.
        /// </summary>
        public async Task UpdateDeviceProgramList(DeviceModel deviceModel, Dictionary<string, string> paramInfo = null)
        {
            NLogHelper.LogInfo("Sn=" + deviceModel.Sn + " UpdateDeviceProgramList更新缓存");
            if (paramInfo == null)
            {
                paramInfo = defaultParamInfo;
            }

            string dataKey = GetCacheKey(deviceModel.Sn, "GetDeviceProgramList", paramInfo);
            if (!_cacheService.TryGetValue(deviceModel.Sn, out DeviceProgramService deviceProgramService))
            {
                deviceProgramService = new DeviceProgramService();
                deviceProgramService.SetDeviceModel(deviceModel);
                _cacheService.TryAdd(deviceModel.Sn, deviceProgramService);
            }

            var tcs = new TaskCompletionSource<bool>();
            deviceProgramService?.GetDeviceProgramList(result =>
            {
                if (result.IsSuccess)
                {
                    // 检查 _cacheData 中是否已存在 dataKey
                    if (_cacheData.ContainsKey(dataKey))
                    {
                        _cacheData[dataKey] = result; // 更新缓存中的值
                    }
                    else
                    {
                        _cacheData.TryAdd(dataKey, result); // 不存在则添加
                    }
                }

                tcs.TrySetResult(true);
            }, paramInfo);
            // Completes only when the service invokes the callback, whether or not the result
            // succeeded.
            await tcs.Task;
        }

        /// <summary>
        /// Also drops the per-device services, so the next call rebuilds them with the DeviceModel
        /// passed at that time.
        /// </summary>
        public void ClearDeviceProgramListCache()
        {
            _cacheData?.Clear();
            _cacheService?.Clear();
        }

        private string GetCacheKey(string sn, string url, Dictionary<string, string> param)
        {
            // Parameters are sorted by key so the same set in any insertion order yields one key,
            // e.g.
            // "SN1:GetDeviceProgramList:page=1&pageSize=30&sortOrder=DESC&sortType=0&sourceList=0,1,3,4,5,6,7".
            var paramString = string.Join("&", param.OrderBy(kvp => kvp.Key).Select(kvp => kvp.Key + "=" + kvp.Value));
            return $"{sn}:{url}:{paramString}";
        }

        /// <summary>
        /// Used when a caller passes null, so null and an equal explicit dictionary share one cache
        /// entry.
        /// </summary>
        private Dictionary<string, string> defaultParamInfo = new Dictionary<string, string>()
        {
            { "page", "1" },
            { "pageSize", "30" },
            { "sourceList", "0,1,3,4,5,6,7" },
            { "sortType", "0" },
            { "sortOrder", "DESC" }
        };

        #endregion
    }
}
