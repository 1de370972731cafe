/*
 * Wraps the time-management and network repositories of a single device, together with the local
 * database of custom NTP servers. The constructor builds both repositories from the given device
 * model. Without a model they stay null, so every device call reports -2001 to its error callback
 * at once and the cloud server query returns null. Device calls are callback based: a successful
 * result goes to the success callback, and any other result sends result.Code to the error
 * callback. The server-list methods merge stored custom servers, ordered by creation time, and
 * cloud NTP lists picked by the current application language.
 */
using Brireria.Base.Log;
using Brireria.Core.Device;
using Brireria.Core.Device.Control.NetWork;
using Brireria.Core.Device.Control.NetWork.model;
using Brireria.Core.Device.Control.TimeManager;
using Brireria.Core.Device.Control.TimeManager.Model;
using brireria.Core.Device.DAL.DBModel;
using Brireria.Core.Device.DAL.DbAccess;
using Brireria.Core.Device.Model.Device;
using System.Buffers;
using System.Net.NetworkInformation;


namespace Brireria.Bll.Device
{
    /// <summary>
    /// 校正时间
    /// </summary>
    public class TimeManagerService
    {
        /// <summary>
        /// These three fields are assigned only in the constructor and only when a device model is
        /// supplied; every method checks its repository for null before use.
        /// </summary>
        private readonly brireria.Core.Device.Control.TimeManager.ITimeMageManagerRepository? _timeManagerRepository;
        private readonly brireria.Core.Device.Control.NetWork.INetWorkRepository? _netWorkRepository;
        private readonly brireria.Core.Device.Model.Device.DeviceModel? _deviceModel;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="deviceModel"></param>
        public TimeManagerService(brireria.Core.Device.Model.Device.DeviceModel? deviceModel)
        {
            _deviceModel = deviceModel;
            if (_deviceModel != null)
            {
                // Both repositories come from one DeviceControlRepositories instance, so they
                // address the same device.
                brireria.Core.Device.DeviceControlRepositories repositories = new(_deviceModel);
                _timeManagerRepository = repositories.TimeMageManagerRepository;
                _netWorkRepository = repositories.NetWorkRepository;
            }
        }

        /// <summary>
        /// 从云平台获取服务器地址
        /// </summary>
        /// <returns></returns>
        public List<Brireria.Core.Device.Control.TimeManager.Model.ServerAddress> GetCloudServerAddr()
        {
            // A null cloud result is replaced by an empty list object, so the language lookup
            // always receives an instance.
            var cloudServerList = GetCloudNTPServerList() ?? new Brireria.Core.Device.Control.TimeManager.Model.ServerAddressList();
            return GetServerListForCurrentLanguage(cloudServerList);
        }


        /// <summary>
        /// 获取数据库的服务器列表
        /// </summary>
        /// <param name="isGetDeviceService"></param>
        /// <returns></returns>
        public List<ServerAddress> GetServerListFromDB(bool isGetDeviceService = true)
        {
            // A stored entry becomes user defined unless it is a Device-type entry with a serial
            // number. For example, a Device entry with SN "A1" whose device has alias "Lobby" is
            // named "Lobby", or "A1" when the device is not found.
            List<Brireria.Core.Device.Control.TimeManager.Model.ServerAddress> serverAddressList = new();
            ///从数据库查询自定义服务器列表
            foreach (Brireria.Core.Device.Control.TimeManager.Model.CustomServerModel customServer in QueryCustomServer())
            {
                // Passing false hides every Device-type entry and leaves only service-type
                // servers.
                if (customServer.ServiceType == NTPServiceType.Device && !isGetDeviceService)
                {
                    continue;
                }
                bool isUserDefined = true;
                string name = customServer.address;
                // A Device-type entry with an empty serial number is kept as user defined and is
                // named by its address.
                if (customServer.ServiceType == Brireria.Core.Device.Model.Device.NTPServiceType.Device && !string.IsNullOrEmpty(customServer.DeviceSN))
                {
                    isUserDefined = false;
                    if (DeviceListService.Instance.QueryDeviceModelsBySn(customServer.DeviceSN, out brireria.Core.Device.Model.Device.DeviceModel? deviceModel) && deviceModel != null)
                    {
                        name = deviceModel.AliasName;
                    }
                    else
                    {
                        name = customServer.DeviceSN;
                    }
                }
                // IsEnabled is always true here; Url always holds the stored address, even when
                // Name shows a device alias.
                serverAddressList.Add(new ServerAddress() { Name = name, Url = customServer.address, IsUserDefined = isUserDefined, IsEnabled = true, DeviceSN = customServer.DeviceSN });
            }
            return serverAddressList;
        }


        /// <summary>
        /// 查询自定义服务列表
        /// </summary>
        /// <returns></returns>
        private List<CustomServerModel> QueryCustomServer()
        {
            // When the database returns no entity collection, the result is an empty list rather
            // than null.
            List<CustomServerModel> customServerList = new();
            ///查询数据库的自定义服务
            IEnumerable<CustomServerEntity>? serverEntities = TimeManagerDBAccess.Instance.Entities;
            if (serverEntities != null)
            {
                foreach (var serverEntity in serverEntities)
                {
                    // UpdateTime is filled from the entity's creation time, and that value drives
                    // the ordering below.
                    customServerList.Add(new CustomServerModel
                    {
                        address = serverEntity.Address,
                        UpdateTime = serverEntity.CreatedTime,
                        type = CustomServerType.Database,
                        ServiceType = serverEntity.ServiceType,
                        DeviceSN = serverEntity.DeviceSN,
                    });
                }
            }
            var sort_custerServer = new List<CustomServerModel>();
            // OrderBy sorts ascending and is stable, so entries with equal creation times keep
            // their database order.
            foreach (var customServer in customServerList.OrderBy(model => model.UpdateTime))
            {
                sort_custerServer.Add(customServer);
            }
            return sort_custerServer;
        }


        /// <summary>
        /// 获取当前所选中语言的服务器列表
        /// </summary>
        /// <param name="cloudServerList"></param>
        /// <returns></returns>
        private List<Brireria.Core.Device.Control.TimeManager.Model.ServerAddress> GetServerListForCurrentLanguage(Brireria.Core.Device.Control.TimeManager.Model.ServerAddressList cloudServerList)
        {

            // ZH uses the Chinese list directly, with no fallback. JP, ES, FR and KR each fall
            // back to the English list when their own list is null.
            var serverAddressMap = new Dictionary<string, List<Brireria.Core.Device.Control.TimeManager.Model.ServerAddress>>
    {
        { "ZH", cloudServerList.CnAddressList },
        { "JP", cloudServerList.JPAddressList ?? cloudServerList.EnAddressList },
        { "ES", cloudServerList.ESAddressList ?? cloudServerList.EnAddressList },
        { "FR", cloudServerList.FRAddressList ?? cloudServerList.EnAddressList },
        { "KR", cloudServerList.KRAddressList ?? cloudServerList.EnAddressList }
    };

            // The lookup uses the default case-sensitive string comparer, so the language must
            // render exactly as a key such as "ZH". Any other value, for example a language not in
            // the map, gets the English list.
            if (!serverAddressMap.TryGetValue(Config.CommonAppConfig.AppCurrentLanguage.ToString(), out var serverAddressList))
            {
                serverAddressList = cloudServerList.EnAddressList;
            }
            // The null-forgiving operator only silences the compiler; a null list picked above is
            // returned as is.
            return serverAddressList!;
        }

        /// <summary>
        /// 添加自定义服务器
        /// </summary>
        /// <param name="customServerModel"></param>
        /// <returns></returns>
        public bool AddCustomServer(CustomServerEntity customServerModel)
        {
            // Returns whatever AddOrUpdate reports, so callers learn whether the store accepted
            // the entity.
            return Brireria.Core.Device.DAL.DbAccess.TimeManagerDBAccess.Instance.AddOrUpdate(customServerModel);
        }

        /// <summary>
        /// 将服务地址数据库的数据删除并更新可用标志
        /// </summary>
        /// <param name="server"></param>
        /// <param name="action"></param>
        public void DeletedServers(ServerAddress server, Action<bool> action)
        {
            // The entity passed to the delete carries the server URL, the current local time, null
            // and the Service type, whatever type the listed server came from. The boolean result
            // goes to the caller's action.
            action.Invoke(TimeManagerDBAccess.Instance.DeleteServices(new brireria.Core.Device.DAL.DBModel.CustomServerEntity(server.Url, DateTime.Now, null, Brireria.Core.Device.Model.Device.NTPServiceType.Service)));
        }

        #region 设备交互

        /// <summary>
        /// 获取射频管理信息
        /// </summary>
        /// <param name="onGetSuccess"></param>
        /// <param name="onGetError"></param>
        public void GetRFInfo(Action<RFManageInfo> onGetSuccess, Action<object> onGetError)
        {
            // With no repository, the error callback runs synchronously on the caller's thread
            // with -2001, and no request is made.
            if (_timeManagerRepository != null)
            {
                _timeManagerRepository.GetRFInfo((result) =>
                {
                    // Success requires a non-null payload as well; a successful result without
                    // Data is sent to the error callback with its code.
                    if (result.IsSuccess && result.Data != null)
                    {
                        onGetSuccess.Invoke(result.Data);
                    }
                    else
                    {
                        // The error callback here takes object, so the code arrives boxed, unlike
                        // the int-typed callbacks of the network reads.
                        onGetError.Invoke(result.Code);
                    }
                });
            }
            else
            {
                onGetError.Invoke(-2001);
            }
        }

        /// <summary>
        /// 获取板卡硬件信息
        /// </summary>
        /// <param name="onGetSuccess"></param>
        /// <param name="onGetError"></param>
        public void GetHardwareExisted(Action<brireria.Core.Device.Control.NetWork.HardwareExisted> onGetSuccess, Action<int> onGetError)
        {
            // The three network reads use the network repository rather than the time repository,
            // so they depend on that field alone.
            if (_netWorkRepository != null)
            {
                _netWorkRepository.GetHardwareExisted((result) =>
                {
                    if (result.IsSuccess && result.Data != null)
                    {
                        onGetSuccess.Invoke(result.Data);
                    }
                    else
                    {
                        onGetError.Invoke(result.Code);
                    }
                });
            }
            else
            {
                onGetError.Invoke(-2001);
            }
        }

        /// <summary>
        /// 读取4G模块信息
        /// </summary>
        /// <param name="onGetSuccess"></param>
        /// <param name="onGetError"></param>
        public void GetMobileNetInfo(Action<ModuleInfo> onGetSuccess, Action<int> onGetError)
        {
            if (_netWorkRepository != null)
            {
                _netWorkRepository.GetMobileNetInfo((result) =>
                {
                    if (result.IsSuccess && result.Data != null)
                    {
                        onGetSuccess.Invoke(result.Data);
                    }
                    else
                    {
                        onGetError.Invoke(result.Code);
                    }
                });
            }
            else
            {
                onGetError.Invoke(-2001);
            }
        }


        /// <summary>
        /// 获取GPS位置锁定配置
        /// </summary>
        /// <param name="onGetSuccess"></param>
        /// <param name="onGetError"></param>
        public void GetGpsLocationConfig(Action<GPSLocationInfo> onGetSuccess, Action<int> onGetError)
        {
            if (_netWorkRepository != null)
            {
                _netWorkRepository.GetGpsLocationConfig((result) =>
                {
                    if (result.IsSuccess && result.Data != null)
                    {
                        onGetSuccess.Invoke(result.Data);
                    }
                    else
                    {
                        onGetError.Invoke(result.Code);
                    }
                });
            }
            else
            {
                onGetError.Invoke(-2001);
            }
        }


        /// <summary>
        /// 读取夏令时信息
        /// </summary>
        /// <param name="timeZoneInfo"></param>
        /// <param name="onGetSuccess"></param>
        /// <param name="onGetError"></param>
        public void GetDSTInfo(Brireria.Core.Device.Control.TimeManager.Model.TimeZoneInfo timeZoneInfo, Action<DSTInfo> onGetSuccess, Action<object> onGetError)
        {
            if (_timeManagerRepository == null)
            {
                onGetError.Invoke(-2001);
                return;
            }
            // Only the TimeZone value of the argument is sent, under the key "timeZone".
            var param = new Dictionary<string, string> { { "timeZone", timeZoneInfo.TimeZone } };
            _timeManagerRepository.GetDSTInfo(param, (result) =>
             {
                 if (result.IsSuccess && result.Data != null)
                 {
                     onGetSuccess.Invoke(result.Data);
                 }
                 else
                 {
                     onGetError.Invoke(result.Code);
                 }
             });
        }


        /// <summary>
        /// 查询NTP云服务器
        /// </summary>
        /// <returns></returns>
        private Brireria.Core.Device.Control.TimeManager.Model.ServerAddressList? GetCloudNTPServerList()
        {
            if (_timeManagerRepository == null)
            {
                return null;
            }
            // This is the only device query that returns directly instead of through callbacks;
            // both filter arguments are passed as empty strings.
            return _timeManagerRepository.GetCloudNTPServerList("", "");
        }


        /// <summary>
        /// 读取时区
        /// </summary>
        /// <param name="onGetSuccess"></param>
        /// <param name="onGetError"></param>
        public void GetZone(Action<Brireria.Core.Device.Control.TimeManager.Model.TimeAndZone> onGetSuccess, Action<int> onGetError)
        {

            if (_timeManagerRepository == null)
            {
                onGetError.Invoke(-2001);
                return;
            }
            _timeManagerRepository.GetZone((result) =>
            {
                if (result.IsSuccess && result.Data != null)
                {
                    onGetSuccess.Invoke(result.Data);
                }
                else
                {
                    onGetError.Invoke(result.Code);
                }
            });
        }

        /// <summary>
        /// 读取校正时间
        /// </summary>
        /// <param name="onGetSuccess"></param>
        /// <param name="onGetError"></param>
        public void GetCorrectTimeInfo(Action<CorrectTimeConfig> onGetSuccess, Action<int> onGetError)
        {
            if (_timeManagerRepository == null)
            {
                onGetError.Invoke(-2001);
                return;
            }
            _timeManagerRepository.GetCorrectTimeInfo((result) =>
            {
                if (result.IsSuccess && result.Data != null)
                {
                    onGetSuccess.Invoke(result.Data);
                }
                else
                {
                    onGetError.Invoke(result.Code);
                }
            });
        }

        /// <summary>
        /// GPS_Mode“功能设置
        /// </summary>
        /// <param name="onSetSuccess"></param>
        /// <param name="onSetError"></param>
        public void SetGps_Mode(GPSLocationInfo gpsLocationInfo, Action<object> onSetSuccess, Action<object> onSetError)
        {
            if (_timeManagerRepository == null)
            {
                onSetError.Invoke(-2001);
                return;
            }
            // As with the reads, this success path needs non-null Data, so a set that returns no
            // payload reaches the error callback.
            _timeManagerRepository.SetGps_Mode(gpsLocationInfo, (result) =>
            {
                if (result.IsSuccess && result.Data != null)
                {
                    onSetSuccess.Invoke(result.Data);
                }
                else
                {
                    onSetError.Invoke(result.Code);
                }
            });
        }

        /// <summary>
        /// 设置NTP信息
        /// </summary>
        /// <param name="onSetSuccess"></param>
        /// <param name="onSetError"></param>
        public void SetNTPInfo(Brireria.Core.Device.Control.TimeManager.Model.Ntp config, Action onSetSuccess, Action<int> onSetError)
        {
            if (_timeManagerRepository == null)
            {
                onSetError.Invoke(-2001);
                return;
            }
            // The request is logged through string interpolation, which uses the config's
            // ToString.
            NLogHelper.LogDebug($"SetNTPInfo RequestData：{config}");
            _timeManagerRepository.SetNTPInfo(config, (result) =>
            {
                // Only IsSuccess is checked here; NTP settings return no payload to the caller.
                if (result.IsSuccess)
                {
                    onSetSuccess.Invoke();
                }
                else
                {
                    onSetError.Invoke(result.Code);
                }
            });
        }

        /// <summary>
        /// 设置NTP服务启动参数
        /// </summary>
        /// <param name="onSetSuccess"></param>
        /// <param name="onSetError"></param>
        public void SetNTPServiceInfo(NTPServiceInfo config, Action onSetSuccess, Action<int> onSetError)
        {
            if (_timeManagerRepository == null)
            {
                onSetError.Invoke(-2001);
                return;
            }
            NLogHelper.LogDebug($"SetNTPServiceInfo RequestData：{config}");
            _timeManagerRepository.SetNTPServiceInfo(config, (result) =>
            {
                if (result.IsSuccess)
                {
                    onSetSuccess.Invoke();
                }
                else
                {
                    onSetError.Invoke(result.Code);
                }
            });
        }

        /// <summary>
        /// 读取NTP服务启动参数
        /// </summary>
        /// <param name="onGetSuccess"></param>
        /// <param name="onGetError"></param>
        public void GetNTPServiceInfo(Action<NTPServiceInfo> onGetSuccess, Action<int> onGetError)
        {
            if (_timeManagerRepository == null)
            {
                onGetError.Invoke(-2001);
                return;
            }
            _timeManagerRepository.GetNTPServiceInfo((result) =>
            {
                if (result.IsSuccess && result.Data != null)
                {
                    onGetSuccess.Invoke(result.Data);
                }
                else
                {
                    onGetError.Invoke(result.Code);
                }
            });
        }



        /// <summary>
        /// 设置校正时间配置
        /// </summary>
        /// <param name="config"></param>
        /// <param name="onSetSuccess"></param>
        /// <param name="onSetError"></param>
        public void SetCorrectTimeConfig<SetResult>(CorrectTimeConfig config, Action<SetResult> onSetSuccess, Action<int> onSetError)
        {
            if (_timeManagerRepository == null)
            {
                onSetError.Invoke(-2001);
                return;
            }
            // Success forwards result.Data without a null check, so onSetSuccess may receive a
            // default SetResult.
            _timeManagerRepository.SetCorrectTimeConfig<SetResult>(config, (result) =>
            {
                if (result.IsSuccess)
                {
                    onSetSuccess(result.Data);
                }
                else
                {
                    onSetError.Invoke(result.Code);
                }
            });
        }

        /// <summary>
        /// 校准时间
        /// </summary>
        /// <param name="onSetSuccess"></param>
        /// <param name="onSetError"></param>
        /// <param name="calcUtc"></param>
        public void CalibrateTime<SetResult>(Action<SetResult> onSetSuccess, Action<int> onSetError, long? calcUtc)
        {
            if (_timeManagerRepository == null)
            {
                onSetError.Invoke(-2001);
                return;
            }
            // Without calcUtc, the host's current UTC time in milliseconds since the Unix epoch is
            // sent. For example, 1500.7 ms after the epoch becomes 1500, because the cast
            // truncates.
            TimeSpan utcTime = DateTime.UtcNow - DateTime.UnixEpoch;
            // Only utcTimeMillis is set; every other TimeAndZone member keeps its default value in
            // the request.
            TimeAndZone timeAndZone = new()
            {
                utcTimeMillis = calcUtc ?? (long)utcTime.TotalMilliseconds
            };
            // A supplied calcUtc is sent unchanged, so the caller must already give milliseconds
            // since the epoch in UTC.
            _timeManagerRepository.CalibrateTime<SetResult>(timeAndZone, (result) =>
            {
                if (result.IsSuccess)
                {
                    onSetSuccess(result.Data);
                }
                else
                {
                    onSetError.Invoke(result.Code);
                }
            });
        }


        /// <summary>
        /// 设置时区
        /// </summary>
        /// <param name="timeAndZone"></param>
        /// <param name="onSetSuccess"></param>
        /// <param name="onSetError"></param>
        public void SetZone<SetResult>(TimeAndZone timeAndZone, Action<SetResult> onSetSuccess, Action<int> onSetError)
        {
            if (_timeManagerRepository == null)
            {
                onSetError.Invoke(-2001);
                return;
            }
            // The whole TimeAndZone object is passed through, and success needs only IsSuccess, as
            // with the other generic setters.
            _timeManagerRepository.SetZone<SetResult>(timeAndZone, (result) =>
            {
                if (result.IsSuccess)
                {
                    onSetSuccess(result.Data);
                }
                else
                {
                    onSetError.Invoke(result.Code);
                }
            });
        }

        #endregion
    }

}
