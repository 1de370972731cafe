/*
 * Keeps an in-memory registry of devices keyed by serial number, merges discovery results into it,
 * and mirrors changes to the device, capabilities, group and order-index tables. StartSearch
 * routes discovery results into UpdateDeviceModel. It also starts a 5 s timer that marks entries
 * offline after 15 s without a sighting, and watches the network interfaces so that devices
 * outside every local subnet are searched by explicit IP. Every path that changes a device,
 * whether discovery, TCP connection events or public callers, takes _updateDeviceModelLock and
 * then publishes DeviceStatusChanged messages and, on status changes, the registered change
 * callback. A separate restart tracker guarded by _restartLock records rebooting devices and
 * clears them when they come back online or after 120 s.
 */
using Base.MessageCenter;
using Brireria.Base.Network;
using Brireria.Base.Utils.Helper;
using Config;
using brireria.Core.Device.DAL.DbAccess;
using brireria.Core.Device.Discovery;
using brireria.Core.Device.Model.Auth;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Util;
using Brireria.Core.Device.Util;
using Brireria.Base.Log;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using static brireria.Core.Device.Model.Device.DeviceModelExtension;
using System;

namespace brireria.Core.Device {
    public class DeviceManager {
        /// <summary>
        /// The constructor is private, so it runs once, from Instance. It starts DHCP tracking,
        /// routes TCP connect results into TcpConnectStatusRefresh, and subscribes to the
        /// "Restarting" message so other components can flag a reboot by serial number.
        /// </summary>
        DeviceManager() {
            _dhcpManager.StartTracking(); 
            TcpConnectManager.Instance.CompleteEvent += new TcpConnectManager.ConnectCallback(TcpConnectStatusRefresh);
            MessageCenter.Instance.Subscribe("Restarting", OnDeviceRestarting, false, DispatcherPriority.DataBind);
        }

        /// <summary>
        /// Undoes the constructor and StartSearch registrations: it stops DHCP tracking and subnet
        /// monitoring, detaches OnSubnetChanged before disposing the helper, stops every restart
        /// timer and drops the "Restarting" subscription.
        /// </summary>
        ~DeviceManager() {
            _dhcpManager.StopTracking();
            // 停止子网监听并释放资源
            _subnetHelper.StopMonitoring();
            _subnetHelper.OnSubnetChanged -= OnSubnetChanged;
            _subnetHelper.Dispose();
            ClearAllRestartingDevices();
            MessageCenter.Instance.Unsubscribe("Restarting", OnDeviceRestarting);
        }

        /// <summary>
        /// Double-checked locking: the unlocked read serves the common case, and the second null
        /// check inside the lock stops two first callers from each constructing a manager.
        /// </summary>
        public static DeviceManager Instance {
            get {
                if (_instance != null) {
                    return _instance;
                }
                lock (InstanceLock) {
                    if (_instance == null) {
                        _instance = new DeviceManager();
                    }
                }
                return _instance;
            }
        }

        #region define
        private static DeviceManager? _instance;
        private static readonly object InstanceLock = new object();
        /// <summary>
        /// Interval of the offline-check timer in milliseconds; each tick runs DeviceOfflineCheck.
        /// </summary>
        private const double DEVICESTATUSREFRESH = 5 * 1000;
        /// <summary>
        /// A device not seen by discovery for this many milliseconds is marked offline, but only
        /// once a search has been running at least this long.
        /// </summary>
        private const double DISCONNECTTIME = 15 * 1000;
        /// <summary>
        /// If a device with a token goes longer than this between two discoveries, the merge drops
        /// its token and demotes it to OnlineNotLogged.
        /// </summary>
        private const double AUTO_LOGIN_TIME = 45 * 1000;

        /// <summary>
        /// Non-null only between StartSearch and StopSearch, and DeviceOfflineCheck returns early
        /// when it is null, so the offline check works as an on/off switch tied to searching.
        /// </summary>
        private DeviceModelChangeCallback? _deviceModelChangeCallback = null;
        private DeviceActionChangeCallback? _deviceActionChangeCallback = null;
        private System.Timers.Timer? _deviceStatusRefreshTimer = null;
        /// <summary>
        /// Set by every StartSearch call and never cleared. The offline check uses it as a grace
        /// period so that entries with an old TimeOfDiscovery are not dropped before the search has
        /// had a full window to answer.
        /// </summary>
        private DateTime? _startSearchTime = null;

        const int RestartWaitTimeoutSeconds = 120; // 2分钟

        private readonly DhcpManager _dhcpManager = new DhcpManager();
        private readonly SubnetHelper _subnetHelper = new SubnetHelper();
        private readonly DeviceDiscovery _deviceDiscovery = DeviceDiscovery.Instance;

        private readonly DeviceModelDBAccess _deviceModelDBAccess = DeviceModelDBAccess.Instance;
        private readonly DeviceCapabilitiesDBAccess _deviceCapabilitiesDBAccess = DeviceCapabilitiesDBAccess.Instance;
        private readonly DeviceGroupModelDBAccess _deviceGroupModelDBAccess = DeviceGroupModelDBAccess.Instance;
        private readonly Brireria.Core.Device.DAL.DbAccess.DeviceRelatedProgramsDataAccess deviceRelatedProgramsDataAccess = Brireria.Core.Device.DAL.DbAccess.DeviceRelatedProgramsDataAccess.Instance;

        /// <summary>
        /// Authoritative registry, keyed by Sn. The stored instances are mutated in place by the
        /// merge and status methods, so callers holding an instance see later changes until it is
        /// replaced by AddOrUpdateDeviceModel or UpdateDeviceModel(list).
        /// </summary>
        private readonly ConcurrentDictionary<string, DeviceModel> _deviceModelDic = new ConcurrentDictionary<string, DeviceModel>();
        /// <summary>
        /// Pending action per serial. Absent keys read as DeviceAction.None, which the merge
        /// requires before promoting a device to OnlineLogged.
        /// </summary>
        private readonly ConcurrentDictionary<string, DeviceAction> _deviceActionDic = new ConcurrentDictionary<string, DeviceAction>();
        /// <summary>
        /// Plain dictionaries, unlike the registry. These two maps and their timers are read and
        /// written only under _restartLock.
        /// </summary>
        private readonly Dictionary<string, DateTime> _restartingDevices = new Dictionary<string, DateTime>();
        private readonly Dictionary<string, System.Timers.Timer> _deviceRestartTimers = new Dictionary<string, System.Timers.Timer>();
        private readonly object _restartLock = new object();
        /// <summary>
        /// Serializes every mutation of registry entries. Monitor locks are reentrant, so the
        /// nested calls that take it again on the same thread, such as DeviceOfflineCheck to
        /// UpdateDeviceStatusInfo, do not block.
        /// </summary>
        private readonly object _updateDeviceModelLock = new object();
        #endregion

        #region private function 

        /// <summary>
        /// Runs on a thread-pool thread each time the refresh timer fires, not on the UI thread.
        /// </summary>
        private void DeviceStatusRefresh(object? sender, ElapsedEventArgs e) {
            DeviceOfflineCheck();
        }

        private void DeviceOfflineCheck() {
            if (_deviceModelChangeCallback == null) {
                return;
            }
            // Snapshot the values before locking so the scan works on a stable list, even while
            // discovery adds entries concurrently.
            var tmpDeviceModels = this._deviceModelDic.Values.ToList();
            if (tmpDeviceModels.Count == 0) {
                return;
            }
            lock (_updateDeviceModelLock) {
                var offlineDeviceModels = tmpDeviceModels.Where((deviceModel) => {
                    // Both clocks must exceed 15 s. Example: a device last seen 16 s ago, with the
                    // search started 20 s ago, passes since 16000 and 20000 are both at least
                    // 15000. The same device with the search started 10 s ago is kept. Entries
                    // already Offline are skipped, so each device is reported once per outage.
                    if ((deviceModel.Status != DeviceStatus.Offline) && (DateTime.UtcNow.Subtract(deviceModel.TimeOfDiscovery).TotalMilliseconds >= DISCONNECTTIME)) {
                        if (_startSearchTime != null && ((DateTime.UtcNow.Subtract((DateTime)this._startSearchTime).TotalMilliseconds >= DISCONNECTTIME))) {
                            return true;
                        }
                    }
                    return false;
                }).ToList();
                if (offlineDeviceModels.Count == 0) {
                    return;
                }
                foreach (var deviceModel in offlineDeviceModels) {
                    NLogHelper.LogInfo($"设备离线(超时没有搜到时) {deviceModel.AliasName} offline {DateTime.UtcNow.Subtract(deviceModel.TimeOfDiscovery).TotalMilliseconds}ms");
                    // The update carries only a status, which never marks the entry for a database
                    // write. Passing false therefore changes nothing; the offline transition stays
                    // in memory but still publishes DeviceStatusChanged and drives the restart
                    // tracker.
                    UpdateDeviceStatusInfo(deviceModel.Sn, new DeviceUpdateModel(DeviceStatus.Offline), false);
                }
            }
        }

        private void DeviceDiscoveryCallback(DeviceModel deviceModel) {
            // A true result means the registry entry changed or was newly added. The callback
            // receives the stored instance from the dictionary, which is the merged old object,
            // not the incoming one.
            if (UpdateDeviceModel(deviceModel)) {
                NLogHelper.LogInfo($"设备更新，对外通知  {deviceModel.Sn} {deviceModel.Status}");
                _deviceModelChangeCallback?.Invoke(_deviceModelDic![deviceModel.Sn]);
            }
        }

        /// <summary>
        /// Rebuilds registry entries from the database for the requested device types. Capabilities
        /// for all matched serials are fetched in one query and paired by Sn, and the order index
        /// comes from the separate group-index table.
        /// </summary>
        private void GetDeviceModelsByDB(List<DeviceType> deviceTypes) {
            var deviceModelEntities = _deviceModelDBAccess?.Select(x => deviceTypes.Contains(x.DeviceType))?.ToList();
            var snList = deviceModelEntities?.Select(x => x.Sn).ToList();
            var deviceCapabilitiesEntities = snList != null ? _deviceCapabilitiesDBAccess.Select(x => snList.Contains(x.Sn)).ToList() : null;
            if (deviceModelEntities != null) {
                var dbIndex = Brireria.Core.Device.DAL.DbAccess.DeviceGroupIndexDBAccess.Instance.Entities;
                NLogHelper.LogDebug($"Drop 初始化 获取顺序更新设备；数量：{deviceModelEntities.Count}");
                foreach (var deviceModelEntity in deviceModelEntities) {
                    // Drop 历史脏数据防御：非虚拟设备但 IpAddress 为空，直接从库中清理，避免上线队列空 IP 导致告警与无效登录请求
                    if (string.IsNullOrWhiteSpace(deviceModelEntity.IpAddress) &&
                        deviceModelEntity.DeviceType != Core.Device.Model.Device.DeviceType.VirtualDevice) {
                        NLogHelper.LogWarn($"Drop 读库发现空IP设备，将从数据库移除 sn={deviceModelEntity.Sn}, alias={deviceModelEntity.AliasName}");
                        // Deletes both the device row and its order-index row so the two tables
                        // stay consistent. Virtual devices are exempt because they may
                        // legitimately have no IP.
                        _deviceModelDBAccess?.Delete(x => x.Sn == deviceModelEntity.Sn);
                        Brireria.Core.Device.DAL.DbAccess.DeviceGroupIndexDBAccess.Instance.Delete(x => x.Id == deviceModelEntity.Sn);
                        continue;
                    }
                    // Devices without an order-index row sort as 0.
                    deviceModelEntity.OrderIndex = dbIndex.FirstOrDefault(x => x.Id == deviceModelEntity.Sn)?.OrderIndex ?? 0;
                    var deviceModel = DeviceModelConvert.DeviceModelByDB(deviceModelEntity);
                    var capabilitiesEntity = deviceCapabilitiesEntities?.FirstOrDefault(x => x.Sn == deviceModel.Sn);
                    if (capabilitiesEntity != null) {
                        // Capabilities only overwrite the converted model's defaults when
                        // deserialization returns non-null. A bad JSON column leaves SFConfig or
                        // Version as produced by DeviceModelByDB.
                        var supportedFunctionConfig = iJsonConvert.DeserializeObject<SupportedFunctionConfig>(capabilitiesEntity.CapabilitiesJson);
                        var firmwareVersionInfo = iJsonConvert.DeserializeObject<FirmwareVersionInfo>(capabilitiesEntity.VersionJson);
                        if (supportedFunctionConfig != null) {
                            deviceModel.SFConfig = supportedFunctionConfig;
                        }
                        if (firmwareVersionInfo != null) {
                            deviceModel.Version = firmwareVersionInfo;
                        }
                    }
                    // TryAdd keeps the first entity for a serial, so a duplicate Sn in the query
                    // result is silently ignored.
                    this._deviceModelDic.TryAdd(deviceModel.Sn, deviceModel);
                }
            }
        }

        #endregion

        #region public API for device 

        /// <summary>
        /// ConcurrentDictionary.Values returns a snapshot taken at call time, but the predicate
        /// runs lazily whenever the caller enumerates the result.
        /// </summary>
        public IEnumerable<DeviceModel>? QueryDeviceModels(Func<DeviceModel, bool> predicate) {
            var tmpDeviceModels = this._deviceModelDic?.Values;
            return tmpDeviceModels?.Where(predicate);
        }
         
        public bool QueryDeviceModelsBySn(string sn, out DeviceModel? deviceModel) {
            return this._deviceModelDic!.TryGetValue(sn, out deviceModel);
        }

        /// <summary>
        /// Persists the registry entry for sn. The order-index write is fire-and-forget on the
        /// thread pool, so the return value reflects only the device-table write. An unknown serial
        /// returns false.
        /// </summary>
        public bool SaveDeviceModelBySn(string sn) {
            var isSuccess = false;
            if (this._deviceModelDic!.TryGetValue(sn, out DeviceModel? deviceModel)) {
                // Drop 非虚拟设备不允许以空 IP 入库
                if (string.IsNullOrWhiteSpace(deviceModel.IpAddress) &&
                    deviceModel.DeviceType != DeviceType.VirtualDevice) {
                    NLogHelper.LogInfo($"SaveDeviceModelBySn 跳过空IP设备 sn={sn}, alias={deviceModel.AliasName}");
                    return false;
                }
                Task.Factory.StartNew(() => {
                    Brireria.Core.Device.DAL.DbAccess.DeviceGroupIndexDBAccess.Instance.AddOrUpdate(new Core.Device.DAL.DBModel.DeviceGroupIndexEntity { Id = deviceModel.Sn, OrderIndex = deviceModel.OrderIndex });
                });
                isSuccess = _deviceModelDBAccess?.AddOrUpdate(deviceModel.DeviceModelToDB()) ?? false;
            }
            return isSuccess;
        }

        /// <summary>
        /// Replaces, not merges: the caller's instance becomes the registry entry even when one
        /// already exists, then it is persisted under the same lock.
        /// </summary>
        public bool AddOrUpdateDeviceModel(DeviceModel deviceModel) {
            lock (_updateDeviceModelLock) {
                if (deviceModel == null) {
                    return false;
                }
                if (!this._deviceModelDic!.TryAdd(deviceModel.Sn, deviceModel)) {
                    this._deviceModelDic[deviceModel.Sn] = deviceModel;
                }
                return SaveDeviceModelBySn(deviceModel.Sn);
            }
        }

        /// <summary>
        /// Memory is updated for every model, including empty-IP ones, but only virtual devices or
        /// models with an IP reach the database. If none qualify, the method returns false even
        /// though the registry already changed.
        /// </summary>
        public bool UpdateDeviceModel(List<DeviceModel> deviceModels) {
            if (deviceModels == null || deviceModels.Count == 0) {
                return false;
            }
            lock (_updateDeviceModelLock) {
                foreach (var deviceModel in deviceModels) {
                    if (!this._deviceModelDic!.TryAdd(deviceModel.Sn, deviceModel)) {
                        this._deviceModelDic[deviceModel.Sn] = deviceModel;
                    }
                }
                // Drop 过滤空IP设备，避免写库被忽略造成内存/库不一致
                var validDeviceModels = deviceModels
                    .Where(deviceModel => deviceModel.DeviceType == DeviceType.VirtualDevice ||
                                          !string.IsNullOrWhiteSpace(deviceModel.IpAddress))
                    .ToList();

                if (validDeviceModels.Count == 0) {
                    return false;
                }
                return _deviceModelDBAccess?.Update(validDeviceModels.DeviceModelToDB()) ?? false;
            }
        }

        /// <summary>
        /// The capabilities row is written unconditionally. The device row still goes through
        /// SaveDeviceModelBySn, which refuses non-virtual devices without an IP, so that case
        /// leaves capabilities saved and returns false.
        /// </summary>
        public bool AddOrUpdateDeviceModelAndSupportedConfig(DeviceModel deviceModel) {
            lock (_updateDeviceModelLock) {
                if (deviceModel == null) {
                    return false;
                }
                if (!this._deviceModelDic!.TryAdd(deviceModel.Sn, deviceModel)) {
                    this._deviceModelDic[deviceModel.Sn] = deviceModel;
                }
                _deviceCapabilitiesDBAccess.AddOrUpdate(DeviceCapabilitiesModelConvert.ToDbEntity(deviceModel.Sn, deviceModel.Version, deviceModel.SFConfig));

                return SaveDeviceModelBySn(deviceModel.Sn);
            }
        }
        /// <summary>
        /// Deletes the database rows first. The result reports only whether the serial was in
        /// memory, so an unknown serial still triggers the database deletes and returns false.
        /// </summary>
        public bool RemoveDeviceModelBySn(string sn) {
            lock (_updateDeviceModelLock) {

                Task.Factory.StartNew(() => {
                    Brireria.Core.Device.DAL.DbAccess.DeviceGroupIndexDBAccess.Instance.Delete(x => x.Id == sn);
                });
                _deviceModelDBAccess.Delete(m => m.Sn == sn);
                return _deviceModelDic!.TryRemove(sn, out var _);
            }
        }

        /// <summary>
        /// Discards everything in memory, including discovered entries, before reloading from the
        /// database for the given types.
        /// </summary>
        public List<DeviceModel> InitDeviceModels(List<DeviceType> deviceTypes) {
            _deviceModelDic?.Clear();
            GetDeviceModelsByDB(deviceTypes);
            return _deviceModelDic!.Values.ToList();
        }

        /// <summary>
        /// Applies a partial update where null fields mean "leave unchanged". Status changes only
        /// trigger notifications. Credential, auto-login, version, capability and connection-flag
        /// changes mark the entry for persistence, which happens only when updateDb is true. The
        /// caller-info parameters are filled by the compiler and used only in the log text.
        /// </summary>
        public void UpdateDeviceStatusInfo(string sn, DeviceUpdateModel updateModel, bool updateDb = true, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0) {
            DeviceModel? deviceModel = null;
            DeviceModel? oldDeviceModel = null; 
            var needUpdateDb = false;
            var deviceStatusChange = false;
            var isNotifyMessageChange = false;
            var isNotifyDeviceChange = false;
            lock (_updateDeviceModelLock) {
                if (!_deviceModelDic.TryGetValue(sn, out deviceModel!)) {
                    return;
                }
                NLogHelper.LogDebug($"设备更新状态手动：{sn} 开始");
                // Snapshot before any mutation so subscribers receive a before/after pair for this
                // update.
                oldDeviceModel = deviceModel.Copy();
                if (updateModel.DeviceStatus != null && updateModel.DeviceStatus != deviceModel.Status) {
                    deviceModel.Status = (DeviceStatus)updateModel.DeviceStatus;
                    deviceStatusChange = true;
                }
                                
                var newToken = updateModel.Token ?? null;
                if (newToken != null && newToken != deviceModel.Token) {
                    deviceModel.Token = newToken;
                    needUpdateDb = true;
                }
                var newUser = updateModel.User ?? null;
                if (newUser != null && newUser != deviceModel.user) {
                    deviceModel.user = newUser;
                    needUpdateDb = true;
                }
                var newPasswd = updateModel.Password ?? null;
                if (newPasswd != null && newPasswd != deviceModel.Password) {
                    deviceModel.Password = newPasswd;
                    needUpdateDb = true;
                }
                if (updateModel.AutoLogin != null && updateModel.AutoLogin != deviceModel.AutoLogin) {
                    deviceModel.AutoLogin = (bool)updateModel.AutoLogin;
                    needUpdateDb = true;
                    NLogHelper.LogDebug($"设备更新状态手动，自动登录设置ok：{deviceModel.Sn};{deviceModel.AutoLogin} ");
                }
                else{
                    NLogHelper.LogDebug($"设备更新状态手动，自动登录设置：{deviceModel.Sn};{deviceModel.AutoLogin} ");
                }
                // Version and capability objects are not compared, so any non-null value counts as
                // a change and forces a write.
                if (updateModel.FirmwareVersionInfo != null) {
                    //FirmwareVersionInfo needupdate
                    deviceModel.Version = updateModel.FirmwareVersionInfo;
                    needUpdateDb = true;
                }
                if (updateModel.SfConfigInfo != null) {
                    deviceModel.SFConfig = updateModel.SfConfigInfo;
                    needUpdateDb = true;
                }
                if (updateModel.IsSyssetConnected != null && updateModel.IsSyssetConnected != deviceModel.IsSyssetConnected) {
                    deviceModel.IsSyssetConnected = (bool)updateModel.IsSyssetConnected;
                    needUpdateDb = true;
                }
                if (updateModel.IsBizLogicConnected != null && updateModel.IsBizLogicConnected != deviceModel.IsBizLogicConnected) {
                    deviceModel.IsBizLogicConnected = (bool)updateModel.IsBizLogicConnected;
                    needUpdateDb = true;
                }
                // Messages go out for any change. The device-list callback fires only for status
                // changes, so a token or password change alone does not refresh the list.
                isNotifyMessageChange = needUpdateDb || deviceStatusChange;
                isNotifyDeviceChange = deviceStatusChange;
                if (needUpdateDb && updateDb) {
                    if(deviceStatusChange){
                        NLogHelper.LogDebug($"设备更新状态手动：{deviceModel.Sn};状态{deviceModel.Status}{deviceModel.AutoLogin} [{sourceFilePath}${memberName}:{sourceLineNumber}]");
                    }
                    // The write runs after the lock is released and reads deviceModel at that
                    // moment, so it persists whatever state the entry has then, not necessarily
                    // the state set here.
                    TaskAsyncHelper.RunAsync(() => {
                        _deviceModelDBAccess.AddOrUpdate(deviceModel.DeviceModelToDB());
                        _deviceCapabilitiesDBAccess.AddOrUpdate(DeviceCapabilitiesModelConvert.ToDbEntity(deviceModel.Sn, deviceModel.Version, deviceModel.SFConfig));
                    });
                }
                else if(deviceStatusChange){
                     NLogHelper.LogDebug($"设备更新状态手动：{deviceModel.Sn};状态{deviceModel.Status}{deviceModel.AutoLogin} [{sourceFilePath}${memberName}:{sourceLineNumber}]");
                }
            }
            // Notifications happen outside the lock. Restart tracking runs on the calling thread,
            // while both DeviceStatusChanged publications, the per-serial topic first and then the
            // generic one, are queued to the UI dispatcher at Background priority.
            if (isNotifyMessageChange && deviceModel != null && oldDeviceModel != null) {
                HandleRestartStatusOnDeviceStatusChanged(deviceModel, oldDeviceModel);
                Application.Current.Dispatcher.InvokeAsync(() => {
                    MessageCenter.Instance.Publish(this, new MessageEventArgs("DeviceStatusChanged" + deviceModel.Sn, deviceModel, oldDeviceModel), DispatcherPriority.DataBind);
                    MessageCenter.Instance.Publish(this, new MessageEventArgs("DeviceStatusChanged", deviceModel, oldDeviceModel), DispatcherPriority.DataBind);
                }, DispatcherPriority.Background);
            }
            if (isNotifyDeviceChange && deviceModel != null) {//call UI thead update device list
                Application.Current.Dispatcher.InvokeAsync(() => {
                    _deviceModelChangeCallback?.Invoke(deviceModel);
                }, DispatcherPriority.Background);
            }
        }

        public bool GetUseDefaultUdpSearchListenerPort() {
            return _deviceDiscovery.GetUseDefaultUdpSearchListenerPort();
        }
        public void RestartUdpListener(int port) {
            _deviceDiscovery.RestartUdpListener(port);
        }
        /// <summary>
        /// Order matters here: appointed-IP devices are added to the discovery list before the
        /// search timer starts, so the first broadcast round already includes them. The change
        /// callback is stored before the timer starts so the first results are reported.
        /// </summary>
        public void StartSearch(DeviceModelChangeCallback deviceModelChangeCallback) {
            _startSearchTime = DateTime.UtcNow;
            NLogHelper.LogInfo($"设备搜索启动{_deviceModelDic.Count}");

            // 每次发广播之前，将指定IP的已知设备加入到DeviceDiscovery的SearchIpList中
            foreach (var deviceModel in _deviceModelDic.Values.ToList()) {
                if (deviceModel.IsAppointIp == true) {
                    if (!string.IsNullOrWhiteSpace(deviceModel.IpAddress)) {
                        AddSearchIps(new List<string> { deviceModel.IpAddress });
                    }
                }
            }

            this._deviceModelChangeCallback = deviceModelChangeCallback;
            // Discovery results arrive on DeviceDiscoveryCallback. The value 3000 is the interval
            // argument that DeviceDiscovery receives.
            this._deviceDiscovery.StartSearchTimer(DeviceDiscoveryCallback, 3000);
            // The refresh timer is created once and then only restarted, so repeated StartSearch
            // calls do not add extra Elapsed handlers.
            if (_deviceStatusRefreshTimer == null) {
                _deviceStatusRefreshTimer = new System.Timers.Timer(DEVICESTATUSREFRESH);
                _deviceStatusRefreshTimer.Elapsed += DeviceStatusRefresh;
            }
            _deviceStatusRefreshTimer.Start();
            
            // 在主界面加载完成之前就开始监听网卡IP变更
            _subnetHelper.OnSubnetChanged -= OnSubnetChanged;
            _subnetHelper.OnSubnetChanged += OnSubnetChanged;
            _subnetHelper.StartMonitoring();
            
            // 立即更新一次指定IP搜索列表
            _ = Task.Run(async () => {
                try {
                    await UpdateSearchIpsBySubnetAsync().ConfigureAwait(false);
                }
                catch (Exception ex) {
                    NLogHelper.LogError("异步更新指定IP搜索列表失败", ex);
                }
            });
        }
        /// <summary>
        /// Clearing the callback also disables DeviceOfflineCheck. Subnet monitoring and
        /// _startSearchTime are left as they are.
        /// </summary>
        public void StopSearch() {
            _deviceStatusRefreshTimer?.Stop();
            this._deviceModelChangeCallback = null;
            this._deviceDiscovery.StopSearchTimer();
        }

        public void AddSearchIps(List<string> ips) {
            _deviceDiscovery.AddSearchIps(ips);
        }

        public void AddSearchIpRange(string startIp, string endIp) {
            _deviceDiscovery.AddSearchIpRange(startIp, endIp);
        }

        public void RemoveSearchIps(List<string> ips) {
            _deviceDiscovery.RemoveSearchIps(ips);
        }

        public void StartSearchByIps(DeviceDiscoveryListener deviceDiscoveryListener, string startIp, string endIp) {
            _deviceDiscovery.StartSearchByIps(deviceDiscoveryListener, startIp, endIp);
        }

        /// <summary>
        /// 根据子网通知更新IpSearchList
        /// </summary>
        private async Task UpdateSearchIpsBySubnetAsync() {
            await Task.Run(async () => {
                try {
                    // 获取当前所有网卡IP和掩码信息
                    var networkInterfaces = SubnetHelper.GetNetworkInterfaceInfo();
                    if (networkInterfaces.Count == 0) {
                        NLogHelper.LogInfo("UpdateSearchIpsBySubnet: 没有可用的网卡，跳过网段检测");
                        return;
                    }

                    NLogHelper.LogInfo($"UpdateSearchIpsBySubnet: 当前网卡数量: {networkInterfaces.Count}");

                    // Works on a snapshot, so devices added during the run are picked up on the
                    // next subnet change or search start.
                    var devices = _deviceModelDic.Values.ToList();
                    var ipsToAdd = new List<string>();
                    var ipsToRemove = new List<string>();

                    foreach (var device in devices) {
                        if (string.IsNullOrWhiteSpace(device.IpAddress)) {
                            continue;
                        }

                        // 检查设备IP是否在任何一个网卡的网段中（使用正确的掩码）
                        bool isInAnySubnet = SubnetHelper.IsDeviceInAnySubnet(device.IpAddress, networkInterfaces);

                        // 检查IP是否已在SearchIpList中
                        bool isInSearchList = _deviceDiscovery.ContainsIp(device.IpAddress);

                        if (!isInAnySubnet) {
                            // 设备IP不在任何一个网卡的网段中
                            if (!isInSearchList) {
                                ipsToAdd.Add(device.IpAddress);
                                NLogHelper.LogInfo($"设备 {device.AliasName}({device.IpAddress}) 不在当前网段，添加到指定IP搜索");
                            }
                        }
                        else {
                            // 设备IP在当前网段中
                            // 只有DeviceModel.IsAppointIp == false且在SearchIpList中的设备才移除
                            // 如果IsAppointIp == true，说明是用户手动添加的，应该保持在SearchIpList中
                            if (device.IsAppointIp == false && isInSearchList) {
                                ipsToRemove.Add(device.IpAddress);
                                NLogHelper.LogInfo($"设备 {device.AliasName}({device.IpAddress}) 回到同网段，从指定IP搜索移除");
                            }
                        }
                    }

                    // Additions and removals are applied in two batches after the scan, so the
                    // membership checks above all see the list as it was at the start.
                    if (ipsToAdd.Count > 0) {
                        AddSearchIps(ipsToAdd);
                        NLogHelper.LogInfo($"UpdateSearchIpsBySubnet: 共添加 {ipsToAdd.Count} 个跨网段设备到指定IP搜索，列表如下: {string.Join(", ", ipsToAdd)}");
                    }

                    if (ipsToRemove.Count > 0) {
                        RemoveSearchIps(ipsToRemove);
                        NLogHelper.LogInfo($"UpdateSearchIpsBySubnet: 共移除 {ipsToRemove.Count} 个回到同网段的设备，列表如下: {string.Join(", ", ipsToRemove)}");
                    }
                }
                catch (Exception ex) {
                    NLogHelper.LogError("UpdateSearchIpsBySubnet失败", ex);
                }
            });
        }

        /// <summary>
        /// 网段变化时更新指定IP搜索列表
        /// </summary>
        private void OnSubnetChanged(object? sender, EventArgs e) {
            _ = Task.Run(async () => {
                try {
                    NLogHelper.LogInfo("DeviceManager收到网段变化事件，更新指定IP搜索列表");
                    await UpdateSearchIpsBySubnetAsync().ConfigureAwait(false);
                }
                catch (Exception ex) {
                    NLogHelper.LogError("OnSubnetChanged处理失败", ex);
                }
            });
        }

        /// <summary>
        /// As with devices, the order-index write is fire-and-forget and the result reflects only
        /// the group-table write.
        /// </summary>
        public bool AddOrUpdateDeviceGroupModel(DeviceGroupModel deviceGroupModel) {
            Task.Factory.StartNew(() => {
                Brireria.Core.Device.DAL.DbAccess.DeviceGroupIndexDBAccess.Instance.AddOrUpdate(new Core.Device.DAL.DBModel.DeviceGroupIndexEntity { Id = deviceGroupModel.Id, OrderIndex = deviceGroupModel.OrderIndex });
            });
            return _deviceGroupModelDBAccess.AddOrUpdate(deviceGroupModel.DeviceGroupModelToDB());
        }

        public bool UpdateDeviceGroupModel(List<DeviceGroupModel> deviceGroupModel) {
            return _deviceGroupModelDBAccess.Update(deviceGroupModel.DeviceGroupModelToDB());
        }
        /// <summary>
        /// Deletes the group row synchronously and the order-index row in the background. The
        /// result covers only the group row.
        /// </summary>
        public bool RemoveDeviceGroupModel(string id) {
            Task.Factory.StartNew(() => {
                Brireria.Core.Device.DAL.DbAccess.DeviceGroupIndexDBAccess.Instance.Delete(x => x.Id == id);
            });
            return _deviceGroupModelDBAccess.Delete(x => x.Id == id);
        }
        /// <summary>
        /// Loads every group, fills OrderIndex from the index table with a default of 0, and
        /// applies the predicate lazily. It returns null, not an empty sequence, when the group
        /// table is empty.
        /// </summary>
        public IEnumerable<DeviceGroupModel>? QueryDeviceGroupModels(Func<DeviceGroupModel, bool> predicate) {
            var entities = _deviceGroupModelDBAccess.Entities;
            if (entities != null && entities.Any()) {
                var dbIndex = Brireria.Core.Device.DAL.DbAccess.DeviceGroupIndexDBAccess.Instance.Entities;
                NLogHelper.LogDebug($"Drop 初始化 获取顺序更新分组；数量：{dbIndex.Count()}");
                var groupList = new List<DeviceGroupModel>();
                foreach (var entity in entities) {
                    entity.OrderIndex = dbIndex.FirstOrDefault(x => x.Id == entity.Id)?.OrderIndex ?? 0;
                    groupList.Add(entity.DeviceGroupModelByDB());
                }
                return groupList.Where(predicate);
            }
            return null;
        }

        /// <summary>
        /// Same loading as QueryDeviceGroupModels, but filtered by GroupType in the database query
        /// and returned as a materialized list, or null when nothing matches.
        /// </summary>
        public IEnumerable<DeviceGroupModel>? GetDeviceGroupModels(GroupType groupType) {
            var entities = _deviceGroupModelDBAccess.Select(x => x.GroupType == groupType);
            if (entities != null && entities.Any()) {
                var dbIndex = Brireria.Core.Device.DAL.DbAccess.DeviceGroupIndexDBAccess.Instance.Entities;
                NLogHelper.LogDebug($"Drop 初始化 获取顺序更新分组；数量：{dbIndex.Count()}");
                var groupList = new List<DeviceGroupModel>();
                foreach (var entity in entities) {
                    entity.OrderIndex = dbIndex.FirstOrDefault(x => x.Id == entity.Id)?.OrderIndex ?? 0;
                    groupList.Add(entity.DeviceGroupModelByDB());
                }
                return groupList;
            }
            return null;
        }

        /// <summary>
        /// A name clashes only with siblings under the same Pid and of the same GroupType.
        /// Excluding the group's own Id lets a rename keep its current name.
        /// </summary>
        public bool CheckGroupNameExists(DeviceGroupModel deviceGroupModel) {
            if (_deviceGroupModelDBAccess.Select(s => s.Id != deviceGroupModel.Id && s.Pid == deviceGroupModel.Pid && s.Name == deviceGroupModel.Name && s.GroupType == deviceGroupModel.GroupType).Any()) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only when the IP actually changed. An empty or whitespace candidate never
        /// overwrites, and the comparison ignores case.
        /// </summary>
        private static bool TryUpdateDeviceIpAddress(DeviceModel target, string? newIpAddress) {
            if (string.IsNullOrWhiteSpace(newIpAddress)) {
                return false;
            }
            if (string.Equals(target.IpAddress, newIpAddress, StringComparison.OrdinalIgnoreCase)) {
                return false;
            }
            target.IpAddress = newIpAddress;
            return true;
        }


        /// <summary>
        /// Entry point for discovery results. A known serial is merged into the stored instance. An
        /// unknown one is added only if it has an IP, and is marked appointed when that IP is in
        /// the explicit search list. New devices always report a change so the callback announces
        /// them.
        /// </summary>
        private bool UpdateDeviceModel(DeviceModel newdeviceModel) {
            lock (_updateDeviceModelLock) {
                if (_deviceModelDic.TryGetValue(newdeviceModel.Sn, out DeviceModel? oldDeviceModel)) {
                    return UpdateDeviceModel(oldDeviceModel, newdeviceModel);
                }
                else {
                    if (string.IsNullOrWhiteSpace(newdeviceModel.IpAddress)) {
                        NLogHelper.LogDebug(LogModuleType.Device, $"设备更新，忽略空IP新设备 sn={newdeviceModel.Sn}, status={newdeviceModel.Status}");
                        return false;
                    }
                    if (_deviceDiscovery.ContainsIp(newdeviceModel.IpAddress)) {
                        newdeviceModel.IsAppointIp = true;
                    }
                    this._deviceModelDic.TryAdd(newdeviceModel.Sn, newdeviceModel);
                    // Stamping after insertion gives the new entry a full 15 s before the offline
                    // check can drop it.
                    newdeviceModel.TimeOfDiscovery = DateTime.UtcNow;
                    return true;
                }
            }
        }

        /// <summary>
        /// Merges a discovery result into the stored instance in place and reports whether anything
        /// a subscriber cares about changed. The order of steps matters: IP selection and the
        /// offline revival come before token expiry and login promotion, and TimeOfDiscovery is
        /// refreshed only at the end, so the 45 s check measures the gap since the previous
        /// sighting.
        /// </summary>
        private bool UpdateDeviceModel(DeviceModel oldDeviceModel, DeviceModel newdeviceModel) {
            lock (_updateDeviceModelLock) {
                var oriDeviceModel = oldDeviceModel.Copy();
                var isNeedNotify = false;
                // Once a device's IP appears in the explicit search list, it is flagged appointed
                // and stays so; this method never clears the flag.
                if (!oldDeviceModel.IsAppointIp && _deviceDiscovery.ContainsIp(newdeviceModel.IpAddress)) {
                    oldDeviceModel.IsAppointIp = true;
                    isNeedNotify = true;
                }
                if (oldDeviceModel.DisplayHeight != newdeviceModel.DisplayHeight) {
                    oldDeviceModel.DisplayHeight = newdeviceModel.DisplayHeight;
                    isNeedNotify = true;
                }
                if (oldDeviceModel.DisplayWidth != newdeviceModel.DisplayWidth) {
                    oldDeviceModel.DisplayWidth = newdeviceModel.DisplayWidth;
                    isNeedNotify = true;
                }
                // A zero or negative MaxWidth in the result is treated as unknown and does not
                // overwrite the stored value.
                if (oldDeviceModel.MaxWidth != newdeviceModel.MaxWidth && newdeviceModel.MaxWidth > 0) {
                    oldDeviceModel.MaxWidth = newdeviceModel.MaxWidth;
                    isNeedNotify = true;
                }
                // With an IP list, the device may be reachable on several addresses. cur is the
                // entry for the stored IP and dis is the entry for the IP it answered on. Example:
                // stored priority 2 and answering priority 1 switches because 2 > 1. Stored
                // priority 1 and answering priority 2 keeps the stored IP. A stored IP absent from
                // the list always switches.
                if (newdeviceModel.IpBeans != null && newdeviceModel.IpBeans.Count > 0) {
                    oldDeviceModel.IpBeans = newdeviceModel.IpBeans;
                    var cur = newdeviceModel.IpBeans.FirstOrDefault(x => x.ip == oldDeviceModel.IpAddress);
                    var dis = newdeviceModel.IpBeans.FirstOrDefault(x => x.ip == newdeviceModel.IpAddress);
                    if (dis != null) {
                        //cur优先级最高
                        if (cur == null || ((cur.priority > dis.priority) && (oldDeviceModel.IpAddress != newdeviceModel.IpAddress))) {
                            if (TryUpdateDeviceIpAddress(oldDeviceModel, newdeviceModel.IpAddress)) {
                                isNeedNotify = true;
                            }
                        }
                    }
                    else {
                        // The answering IP is missing from the device's own list. The stored IP is
                        // replaced only if it is also missing, and the inconsistency is logged
                        // either way.
                        if (cur == null) {
                            if (TryUpdateDeviceIpAddress(oldDeviceModel, newdeviceModel.IpAddress)) {
                                isNeedNotify = true;
                            }
                        }
                        NLogHelper.LogInfo($"设备更新状态：{newdeviceModel.Sn} 数据中ipList 数据异常 {iJsonConvert.SerializeObject(newdeviceModel.IpBeans)}  curIp {newdeviceModel.IpAddress}");
                    }
                }
                else {
                    NLogHelper.LogDebug($"ipBeans为空，走老逻辑");
                    if (TryUpdateDeviceIpAddress(oldDeviceModel, newdeviceModel.IpAddress)) {
                        isNeedNotify = true;
                    }
                }
                if (oldDeviceModel.AliasName != newdeviceModel.AliasName) {
                    oldDeviceModel.AliasName = newdeviceModel.AliasName;
                    isNeedNotify = true;
                }
                // Any sighting with an IP revives an offline device as OnlineNotLogged. Login
                // state is then re-derived by the checks below.
                if (oldDeviceModel.Status == DeviceStatus.Offline) {
                    if (!string.IsNullOrWhiteSpace(newdeviceModel.IpAddress)) {
                        if (TryUpdateDeviceIpAddress(oldDeviceModel, newdeviceModel.IpAddress)) {
                            isNeedNotify = true;
                        }
                        oldDeviceModel.Status = DeviceStatus.OnlineNotLogged;
                        NLogHelper.LogDebug($"设备更新状态：{oldDeviceModel.Sn} 离线>>在线未登录");
                        isNeedNotify = true;
                    }
                }
                // A stored token is discarded when a reboot-type action is pending or the previous
                // sighting was more than 45 s ago. Example: last seen 50 s ago gives 50000 >
                // 45000, so the token is dropped and the device is demoted.
                if (!string.IsNullOrWhiteSpace(oldDeviceModel.Token) && ((IsNeedReLogin(oldDeviceModel.Sn)) || (Math.Round(DateTime.UtcNow.Subtract(oldDeviceModel.TimeOfDiscovery).TotalMilliseconds) > AUTO_LOGIN_TIME))) {
                    //std state
                    oldDeviceModel.Token = null;
                    if (oldDeviceModel.Status != DeviceStatus.OnlineNotLogged) {
                        oldDeviceModel.Status = DeviceStatus.OnlineNotLogged;
                        NLogHelper.LogDebug($"设备更新状态：{oldDeviceModel.Sn} 离线超过45s>>在线未登录");
                        isNeedNotify = true;
                    }
                }
                // Promotion to OnlineLogged requires the HTTPS entrance port to equal 16674, plus
                // a token, password, capabilities and version, no pending action, and support for
                // the current region. A token cleared just above therefore blocks promotion in the
                // same pass.
                if (oldDeviceModel.Status == DeviceStatus.OnlineNotLogged) {
                    if (oldDeviceModel.TerminalEntrancePortHttps == 16674) {
                        if (!string.IsNullOrWhiteSpace(oldDeviceModel.Token) && !string.IsNullOrWhiteSpace(oldDeviceModel.Password)
                            && oldDeviceModel.SFConfig != null && oldDeviceModel.Version != null
                            && GetDeviceAction(oldDeviceModel.Sn) == DeviceAction.None
                            && oldDeviceModel.IsSupportCurrentRegion()
                            ) {
                            oldDeviceModel.Status = DeviceStatus.OnlineLogged;
                            NLogHelper.LogDebug($"设备更新状态：{oldDeviceModel.Sn} 在线未登录>>在线已登录");
                            isNeedNotify = true;
                        }
                    }
                }
                // Only logs the auto-login candidate; no login is started here.
                if (oldDeviceModel.Status == DeviceStatus.OnlineNotLogged && !string.IsNullOrWhiteSpace(oldDeviceModel.Password) && oldDeviceModel.AutoLogin) {
                    NLogHelper.LogInfo($"设备更新状态 {oldDeviceModel.Sn} will auto login");
                }
                if (oldDeviceModel.TerminalEntrancePortHttps != newdeviceModel.TerminalEntrancePortHttps) {
                    oldDeviceModel.TerminalEntrancePortHttps = newdeviceModel.TerminalEntrancePortHttps!;
                    isNeedNotify = true;
                }
                if (oldDeviceModel.TcpPort != newdeviceModel.TcpPort) {
                    oldDeviceModel.TcpPort = newdeviceModel.TcpPort;
                    isNeedNotify = true;
                }
                if (oldDeviceModel.SyssetTcpPort != newdeviceModel.SyssetTcpPort) {
                    oldDeviceModel.SyssetTcpPort = newdeviceModel.SyssetTcpPort;
                    isNeedNotify = true;
                }
                if (oldDeviceModel.FtpPort != newdeviceModel.FtpPort) {
                    oldDeviceModel.FtpPort = newdeviceModel.FtpPort;
                    isNeedNotify = true;
                }
                if (oldDeviceModel.SyssetFtpPort != newdeviceModel.SyssetFtpPort) {
                    oldDeviceModel.SyssetFtpPort = newdeviceModel.SyssetFtpPort;
                    isNeedNotify = true;
                }
                if (oldDeviceModel.Privacy != newdeviceModel.Privacy) {
                    oldDeviceModel.Privacy = newdeviceModel.Privacy;
                    isNeedNotify = true;
                }
                if (oldDeviceModel.Platform != newdeviceModel.Platform) {
                    oldDeviceModel.Platform = newdeviceModel.Platform;
                    isNeedNotify = true;
                }
                if (oldDeviceModel.ProductName != newdeviceModel.ProductName) {
                    oldDeviceModel.ProductName = newdeviceModel.ProductName;
                    isNeedNotify = true;
                }
                // As with MaxWidth, a non-positive ModelId is ignored.
                if (oldDeviceModel.ModelId != newdeviceModel.ModelId && newdeviceModel.ModelId > 0) {
                    oldDeviceModel.ModelId = newdeviceModel.ModelId;
                    isNeedNotify = true;
                }
                // Refreshed on every sighting, changed or not. This keeps a responsive device from
                // being marked offline.
                oldDeviceModel.TimeOfDiscovery = DateTime.UtcNow;
                // UpdateIfExist only updates existing rows, so newly discovered devices are not
                // written here. Unlike UpdateDeviceStatusInfo, this path publishes directly on the
                // calling thread, with the generic topic before the per-serial one.
                if (isNeedNotify) {
                    NLogHelper.LogInfo($"设备更新状态：{oldDeviceModel.Sn} 检测到变化发布设备状态变更");
                    // 更新设备状态并保存
                    _deviceModelDBAccess.UpdateIfExist(oldDeviceModel.DeviceModelToDB());
                    
                    // 检查并更新重启中状态
                    HandleRestartStatusOnDeviceStatusChanged(oldDeviceModel, oriDeviceModel);
                    
                    // 发布设备状态变更消息（通用广播与带设备ID的广播）
                    MessageCenter.Instance.Publish(this, new MessageEventArgs("DeviceStatusChanged", oldDeviceModel, oriDeviceModel), DispatcherPriority.DataBind);
                    MessageCenter.Instance.Publish(this, new MessageEventArgs("DeviceStatusChanged" + oldDeviceModel.Sn, oldDeviceModel, oriDeviceModel), DispatcherPriority.DataBind);
                }
                return isNeedNotify;
            }
        }

        /// <summary>
        /// The connect callback maps the login type to one connection flag. Passing false keeps the
        /// flag in memory only, although a change still publishes DeviceStatusChanged.
        /// </summary>
        private void TcpConnectStatusRefresh(string sn, TcpConnectErrorCode tcpConnectError, LoginType loginType) {
            DeviceUpdateModel updateModel = new DeviceUpdateModel();
            if (loginType == LoginType.Screen) {
                updateModel.IsBizLogicConnected = tcpConnectError == TcpConnectErrorCode.Success ? true : false;
            }
            else {
                updateModel.IsSyssetConnected = tcpConnectError == TcpConnectErrorCode.Success ? true : false;
            }
            UpdateDeviceStatusInfo(sn, updateModel, false);
        }

        public void UpdateDeviceActionChangeListener(DeviceActionChangeCallback deviceActionChange) {
            _deviceActionChangeCallback = deviceActionChange;
        }

        /// <summary>
        /// Stores the action immediately, so GetDeviceAction and the merge see it at once, while
        /// the listener is invoked through the UI dispatcher.
        /// </summary>
        public void UpdateDeviceAction(string sn, DeviceAction deviceAction) {
            _deviceActionDic[sn] = deviceAction;
            //call UI thead update device action 
            TaskAsyncHelper.ToUiDispatcher(() => {
                _deviceActionChangeCallback?.Invoke(sn, deviceAction);
            },false,DispatcherPriority.Normal);
        }

        public DeviceAction GetDeviceAction(string sn) {
            return _deviceActionDic.GetValueOrDefault(sn, DeviceAction.None);
        }

        /// <summary>
        /// A pending reboot, upgrade reboot, screen reboot or reset makes the merge discard the
        /// stored token.
        /// </summary>
        private bool IsNeedReLogin(string sn) {
            List<DeviceAction> tcpCloseQueue = new List<DeviceAction>() {
                DeviceAction.Reboot,
                DeviceAction.UpgradeReboot,
                DeviceAction.ScreenReboot,
                DeviceAction.Reset
            };
            var action = GetDeviceAction(sn);
            return tcpCloseQueue.Contains(action);
        }

        /// <summary>
        /// The message payload must be the serial as a string. Other payloads or an empty serial
        /// are ignored. The device is marked restarting, which starts the 120 s timer, and its
        /// action becomes Reboot.
        /// </summary>
        private void OnDeviceRestarting(object? sender, MessageEventArgs message) {
            var deviceSn = message.Data as string;
            if (!string.IsNullOrEmpty(deviceSn)) {
                AddRestartingDevice(deviceSn);
                UpdateDeviceAction(deviceSn, DeviceAction.Reboot);
            }
        }

        /// <summary>
        /// Two rules, evaluated per status change. A device in the restart list that goes from
        /// Offline to either online state has finished rebooting and is cleared. A device whose
        /// action is Reboot that drops from online to Offline is added. The membership check takes
        /// the lock, but the follow-up calls lock on their own.
        /// </summary>
        private void HandleRestartStatusOnDeviceStatusChanged(DeviceModel deviceModel, DeviceModel oldDeviceModel) {
            var isRestarting = false;
            
            // 检查是否有设备正在重启中
            lock (_restartLock) {
                isRestarting = _restartingDevices.ContainsKey(deviceModel.Sn);
            }
                        
            // 如果该设备正在重启，且上线成功（OnlineLogged或OnlineNotLogged），则表示重启成功，移除重启状态
            if (isRestarting) {
                if (oldDeviceModel.Status == DeviceStatus.Offline &&
                    (deviceModel.Status == DeviceStatus.OnlineLogged || 
                    deviceModel.Status == DeviceStatus.OnlineNotLogged)) {
                    NLogHelper.LogInfo($"设备{deviceModel.Sn}重启完成并已上线，从重启列表中移除");
                    RemoveRestartingDevice(deviceModel.Sn);
                    UpdateDeviceAction(deviceModel.Sn, DeviceAction.None);
                    Application.Current.Dispatcher.InvokeAsync(() => {
                        MessageCenter.Instance.Publish(this, new MessageEventArgs("MainRouterMessage", "", null), DispatcherPriority.DataBind);
                    }, DispatcherPriority.Background);
                }
            }
            // If the "Restarting" message already added the device, AddRestartingDevice is a no-op
            // and the original timer keeps running. MainRouterMessage is published in either case.
            if (GetDeviceAction(deviceModel.Sn) == DeviceAction.Reboot && deviceModel.Status == DeviceStatus.Offline && oldDeviceModel.Status != DeviceStatus.Offline) {
                NLogHelper.LogInfo($"设备{deviceModel.Sn}重启离线，添加到重启列表中");
                AddRestartingDevice(deviceModel.Sn);
                Application.Current.Dispatcher.InvokeAsync(() => {
                    MessageCenter.Instance.Publish(this, new MessageEventArgs("MainRouterMessage", "", null), DispatcherPriority.DataBind);
                }, DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// 添加正在重启的设备到列表中
        /// </summary>
        /// <param name="deviceSn">设备序列号</param>
        private void AddRestartingDevice(string deviceSn) {
            lock (_restartLock) {
                if (!_restartingDevices.ContainsKey(deviceSn)) {
                    _restartingDevices[deviceSn] = DateTime.Now;
                    NLogHelper.LogInfo($"设备{deviceSn}添加到重启列表，启动120秒计时器。当前重启设备数：{_restartingDevices.Count}");
                    StartDeviceRestartTimer(deviceSn);
                }
            }
        }

        /// <summary>
        /// 从重启列表中移除设备
        /// </summary>
        /// <param name="deviceSn">设备序列号</param>
        private void RemoveRestartingDevice(string deviceSn) {
            lock (_restartLock) {
                if (_restartingDevices.Remove(deviceSn)) {
                    StopDeviceRestartTimer(deviceSn);
                    NLogHelper.LogInfo($"设备{deviceSn}从重启列表中移除。剩余重启设备数：{_restartingDevices.Count}");
                }
            }
        }

        /// <summary>
        /// 清空所有正在重启的设备
        /// </summary>
        private void ClearAllRestartingDevices() {
            lock (_restartLock) {
                foreach (var timer in new List<System.Timers.Timer>(_deviceRestartTimers.Values)) {
                    timer.Stop();
                    timer.Dispose();
                }
                _deviceRestartTimers.Clear();
                _restartingDevices.Clear();
                NLogHelper.LogInfo($"已清除所有设备的重启状态和计时器");
            }
        }

        /// <summary>
        /// 启动设备重启计时器（2分钟）
        /// </summary>
        /// <param name="deviceSn">设备序列号</param>
        private void StartDeviceRestartTimer(string deviceSn) {
            lock (_restartLock) {
                if (_deviceRestartTimers.TryGetValue(deviceSn, out var existed)) {
                    existed.Stop();
                    existed.Dispose();
                }

                // 使用System.Timers.Timer而非DispatcherTimer，避免UI线程忙碌时计时器延迟
                // System.Timers.Timer在后台线程池线程上执行，不受UI线程状态影响
                var timer = new System.Timers.Timer(TimeSpan.FromSeconds(RestartWaitTimeoutSeconds).TotalMilliseconds) {
                    AutoReset = false // 确保只执行一次
                };
                // Re-checks membership under the lock because the device may have come back
                // online, and been removed, between the timer firing and this handler running. The
                // nested lock in RemoveRestartingDevice is reentrant on this thread.
                timer.Elapsed += (s, e) => {
                    lock(_restartLock){
                        if (_restartingDevices.ContainsKey(deviceSn)) {
                            NLogHelper.LogInfo($"设备{deviceSn}重启等待120秒超时，从重启列表中移除");
                            RemoveRestartingDevice(deviceSn);
                            UpdateDeviceAction(deviceSn, DeviceAction.None);
                            Application.Current.Dispatcher.InvokeAsync(() => {
                                MessageCenter.Instance.Publish(this, new MessageEventArgs("MainRouterMessage", "", null), DispatcherPriority.DataBind);
                            }, DispatcherPriority.Background);
                        }
                    }
                };

                _deviceRestartTimers[deviceSn] = timer;
                timer.Start();
                NLogHelper.LogInfo($"设备{deviceSn}的120秒重启计时器已启动（使用后台线程定时器，不依赖UI线程）");
            }
        }

        /// <summary>
        /// 停止设备重启计时器
        /// </summary>
        /// <param name="deviceSn">设备序列号</param>
        private void StopDeviceRestartTimer(string deviceSn) {
            lock (_restartLock) {
                if (_deviceRestartTimers.TryGetValue(deviceSn, out var timer)) {
                    timer.Stop();
                    timer.Dispose();
                    _deviceRestartTimers.Remove(deviceSn);
                    NLogHelper.LogInfo($"设备{deviceSn}的重启计时器已停止");
                }
            }
        }



        /// <summary>
        /// 检查设备是否正在重启
        /// </summary>
        /// <param name="deviceSn">设备序列号</param>
        /// <returns>是否正在重启</returns>
        public bool IsDeviceRestarting(string deviceSn) {
            if (string.IsNullOrEmpty(deviceSn))
                return false;

            lock (_restartLock) {
                return _restartingDevices.ContainsKey(deviceSn);
            }
        }
        /// <summary>
        /// 更新设备关联节目到本地数据库中
        /// </summary>
        public void UpdateDeviceRelatedPrograms(string sn, string programId, int programType = 0) {
            var entity = new Brireria.Core.Device.DAL.DBModel.DeviceRelatedProgramsEntity {
                Sn = sn,
                ProgramId = programId,
                ProgramType = programType
            };
            if (deviceRelatedProgramsDataAccess.AddOrUpdateDeviceRelatedProgram(entity)) {
                NLogHelper.LogInfo($"设备关联成功sn:{sn},programId:{programId}");
            } else {
                NLogHelper.LogInfo($"设备关联失败sn:{sn},programId:{programId}");
            }
        }
        /// <summary>
        /// 查询
        /// </summary>
        public Brireria.Core.Device.DAL.DBModel.DeviceRelatedProgramsEntity? QueryDeviceRelatedPrograms(string sn) {
            return deviceRelatedProgramsDataAccess.QueryDeviceRelatedProgram(sn);
        }
        /// <summary>
        /// 国家不一样，则需要退出登录状态
        /// </summary>
        public void UpdateLoginStateFromLanguage() { 
            var arrs = _deviceModelDic.Values;
            foreach (var item in arrs)
            {
                if (item.Status == DeviceStatus.OnlineLogged)
                {
                    if (!item.IsSupportCurrentRegion())
                    {
                        UpdateDeviceStatusInfo(item.Sn,new DeviceUpdateModel(DeviceStatus.OnlineNotLogged),true);
                    }
                }
            }
        }
        #endregion
    }
}
