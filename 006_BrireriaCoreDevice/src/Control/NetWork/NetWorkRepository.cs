/*
 * Maps network, Wi-Fi, mobile-module, GPS, soft SIM, device-key and version settings of one device
 * onto fixed gateway paths. Each public method picks an HTTP verb and a path, hands the request to
 * the shared GatewayProtocol.Instance along with the DeviceModel held by the base class, and
 * passes the returned ResultData to the caller's callback. Two private helpers, GetDataAsync and
 * PostDataAsync, check the path, the device model and (for posts) the body before sending, while
 * many methods call the gateway directly and skip those checks. Some methods first build a request
 * body from plain arguments. GetWifiListSync returns its result directly instead of through a
 * callback.
 */
using Brireria.Core.Device.Control.NetWork.model;
using brireria.Core.Device.Model.Auth;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;
using Brireria.Core.Device.WebSocketChannel.Model.Network;
using Brireria.Base.Log;
using System;
using System.Collections.Generic;

namespace brireria.Core.Device.Control.NetWork {
    /// <summary>
    /// Stateless apart from the DeviceModel from BaseRepository, so one instance can serve repeated
    /// and overlapping calls for the same device.
    /// </summary>
    public class NetWorkRepository : BaseRepository, INetWorkRepository {
        /// <summary>
        /// The model is stored by the base class and read as DeviceModel on each request; nothing
        /// here rejects a null model, so a null only surfaces in the helpers' checks or in the
        /// gateway call.
        /// </summary>
        public NetWorkRepository(DeviceModel deviceModel) : base(deviceModel) {
        }

        /// <summary>
        /// Sends a GET for requestUrl and parses the reply as T. If a check fails it writes an
        /// error to the NLog log and returns without sending anything and without calling onResult.
        /// </summary>
        private void GetDataAsync<T>(string requestUrl, Action<ResultData<T>> onResult) {
            if (string.IsNullOrEmpty(requestUrl)) {
                NLogHelper.LogError("请求地址不能为空！");
                return;
            }
            // Checked at call time, not in the constructor, so a repository built with a null
            // model still fails here with a logged error.
            if (DeviceModel == null) {
                NLogHelper.LogError("设备模型不能为空！");
                return;
            }
            // A null onResult is allowed; the request is still sent.
            GatewayProtocol.Instance.GetAsync<T>((result) => {
                onResult?.Invoke(result);
            }, this.DeviceModel, requestUrl);
        }

        /// <summary>
        /// Sends content as the body of a POST to requestUrl. The reply is parsed as the same T as
        /// the body, so callers that want a different reply type must fix T explicitly, as
        /// SetApPowerInfo does with object.
        /// </summary>
        private void PostDataAsync<T>(string requestUrl, T content, Action<ResultData<T>> onResult) {
            if (string.IsNullOrEmpty(requestUrl)) {
                NLogHelper.LogError("请求地址不能为空！");
                return;
            }
            if (DeviceModel == null) {
                NLogHelper.LogError("设备模型不能为空！");
                return;
            }
            // Only catches reference types and nullable values; for a non-nullable value type T
            // this comparison is never true.
            if (content == null) {
                NLogHelper.LogError("请求内容不能为空！");
                return;
            }
            // The null fourth argument is passed the same way by every POST and PUT in this class
            // that sends a body.
            GatewayProtocol.Instance.PostAsync<T>((result) => {
                onResult?.Invoke(result);
            }, this.DeviceModel, requestUrl, null, content);
        }

        /// <summary>
        /// Calls the gateway directly, so the helper's path and device-model checks do not run
        /// here.
        /// </summary>
        public void GetNetworkConfiguration(Action<ResultData<EthernetListData>> onResult) {
            GatewayProtocol.Instance.GetAsync<EthernetListData>((result) => {
                onResult?.Invoke(result);
            }, this.DeviceModel, "/terminal/core/v1/net/ethernet/info");
        }
        /// <summary>
        /// T is inferred as EthernetListData from networkList, so the reply is parsed as an
        /// EthernetListData, and a null networkList is logged and never sent.
        /// </summary>
        public void SetNetworkConfiguration(EthernetListData networkList, Action<ResultData<EthernetListData>> onResult) {
            PostDataAsync("/terminal/core/v1/net/ethernet/info", networkList, onResult);
        }
        public void GetNetworkType(Action<ResultData<NetworkType>> onResult) {
            GetDataAsync("", onResult);
        }
        public void GetNetworkTcpType(Action<ResultData<NetworkType>> onResult) {
            GetDataAsync("", onResult);
        }
        public void GetWifiApAccount(Action<ResultData<WifiApDescription>> onResult) {
            // Same path as ModifyWifiApAccount; reading uses GET, changing uses PUT.
            GetDataAsync("/terminal/core/v1/wifi/ap/ap/account", onResult);
        }
        /// <summary>
        /// Sends the account with PUT rather than POST, and the reply is parsed as a plain object.
        /// </summary>
        public void ModifyWifiApAccount(WifiApDescription account, Action<ResultData<object>> onResult) {
            GatewayProtocol.Instance.PutAsync<object>((result) => {
                onResult?.Invoke(result);
            }, this.DeviceModel, "/terminal/core/v1/wifi/ap/ap/account", null, account);
        }
        public void GetApPowerInfo(Action<ResultData<ApPowerInfo>> onResult) {
            GetDataAsync("/terminal/core/v1/wifi/ap/power/mode", onResult);
        }
        public void SetApPowerInfo(ApPowerInfo apPowerInfo, Action<ResultData<object>> onResult) {
            // The explicit <object> makes PostDataAsync treat apPowerInfo as object, so the
            // callback receives ResultData<object> instead of ApPowerInfo.
            PostDataAsync<object>("/terminal/core/v1/wifi/ap/power/mode", apPowerInfo, onResult);
        }
        public void GetApStatu(Action<ResultData<APStatu>> onResult) {
            GetDataAsync("/terminal/core/v1/wifi/ap/switch", onResult);
        }
        public void SetApStatu(APStatu ApStatu, Action<ResultData<APStatu>> onResult) {
            // T is inferred as APStatu, so the same path gives a typed APStatu back on both read
            // and write.
            PostDataAsync("/terminal/core/v1/wifi/ap/switch", ApStatu, onResult);
        }
        public void GetApWallStatu(Action<ResultData<ApWallStatu>> onResult) {
            GetDataAsync("/terminal/core/v1/wifi/ap/wall/status", onResult);
        }
        public void SetApWallStatu(ApWallStatu ApWallStatu, Action<ResultData<ApWallStatu>> onResult) {
            // As with SetApStatu, the reply is parsed as the body's own type, ApWallStatu.
            PostDataAsync("/terminal/core/v1/wifi/ap/wall/status", ApWallStatu, onResult);
        }
        public void GetChannelList(Action<ResultData<ChannelList>> onResult) {
            GetDataAsync("/terminal/core/v1/wifi/ap/channelList", onResult);
        }
        public void GetHardwareExisted(Action<ResultData<HardwareExisted>> onResult) {
            GatewayProtocol.Instance.GetAsync<HardwareExisted>((result) => {
                onResult?.Invoke(result);
            }, this.DeviceModel, "/terminal/core/v1/net/mobile/module/exist");
        }
        /// <summary>
        /// Reads the mobile-network settings from the path that SetCongfiguation writes to.
        /// </summary>
        public void GetCongfiguation(Action<ResultData<MobileNetworkConfiguration>> onResult) {
            GatewayProtocol.Instance.GetAsync<MobileNetworkConfiguration>((result) => {
                onResult?.Invoke(result);
            }, this.DeviceModel, "/terminal/core/v1/net/mobile/info");
        }
        /// <summary>
        /// Posts the full configuration; the reply is parsed as object, so no typed configuration
        /// comes back.
        /// </summary>
        public void SetCongfiguation(MobileNetworkConfiguration configuration, Action<ResultData<object>> onResult) {
            GatewayProtocol.Instance.PostAsync<object>((result) => { 
                onResult?.Invoke(result); 
            }, this.DeviceModel, "/terminal/core/v1/net/mobile/info", null, configuration);
        }
        public void GetAPNInfo(Action<ResultData<APNs>> onResult) {
            GatewayProtocol.Instance.GetAsync<APNs>((result) => {
                onResult?.Invoke(result);
            }, this.DeviceModel, "/terminal/core/v1/monitor/apn/info");
        }
        public void SetAPNInfo(APNs apns, Action<ResultData<object>> onResult) {
            GatewayProtocol.Instance.PostAsync<object>((result) => {
                onResult?.Invoke(result);
            }, this.DeviceModel, "/terminal/core/v1/monitor/apn/info", null, apns);
        }
        public void GetFligthMode(Action<ResultData<FlightMode>> onResult) {
            GatewayProtocol.Instance.GetAsync<FlightMode>((result) => {
                onResult?.Invoke(result);
            }, this.DeviceModel, "/terminal/core/v1/airplane/mode");
        }
        public void SetFligthMode(FlightMode flightMode, Action<ResultData<object>> onResult) {
            // Same path as GetFligthMode, with POST carrying the new mode.
            GatewayProtocol.Instance.PostAsync<object>(result => onResult?.Invoke(result), this.DeviceModel, "/terminal/core/v1/airplane/mode", null, flightMode);
        }
        public void RestartHardware(Action<ResultData<object>> onResult) {
            // A PUT with no body; the path alone selects the reboot action.
            GatewayProtocol.Instance.PutAsync<object>(result => onResult?.Invoke(result), this.DeviceModel, "/terminal/core/v1/module/power/reboot");
        }
        public void GetLogPath(Action<ResultData<string>> onResult) {

        }
        public void GetHardwareState(Action<ResultData<HardwareState>> onResult) {
            GatewayProtocol.Instance.GetAsync<HardwareState>((result) => {
                onResult?.Invoke(result);
            }, this.DeviceModel, "/terminal/core/v1/net/module/work/status");
        }
        public void GetMobileNetStatus(Action<ResultData<MobileNetStatus>> onResult) {
            GatewayProtocol.Instance.GetAsync<MobileNetStatus>((result) => {
                onResult?.Invoke(result);
            }, this.DeviceModel, "/terminal/core/v1/net/mobile/status");
        }
        public void GetGpsLocationConfig(Action<ResultData<GPSLocationInfo>> onResult) {
            GatewayProtocol.Instance.GetAsync<GPSLocationInfo>((result) => {
                onResult?.Invoke(result);
            }, this.DeviceModel, "/terminal/core/v1/gps/location");
        }
        /// <summary>
        /// The body is a RequestData, not the GPSLocationInfo that GetGpsLocationConfig reads from
        /// the same path.
        /// </summary>
        public void SetGpsLocationConfig(RequestData requestData, Action<ResultData<object>> onResult) {
            GatewayProtocol.Instance.PostAsync<object>((result) => {
                onResult?.Invoke(result);
            }, this.DeviceModel, "/terminal/core/v1/gps/location", null, requestData);
        }
        public void GetMobileNetInfo(Action<ResultData<ModuleInfo>> onResult) {
            GatewayProtocol.Instance.GetAsync<ModuleInfo>((result) => {
                onResult?.Invoke(result);
            }, this.DeviceModel, "/terminal/core/v1/softsim/info");
        }
        public void GetSoftSimModeInfo(Action<ResultData<SimSwitch>> onResult) {
            GatewayProtocol.Instance.GetAsync<SimSwitch>((result) => {
                onResult?.Invoke(result);
            }, this.DeviceModel, "/terminal/core/v1/softsim/mode");
        }
        public void SetSoftSimModeInfo(SimSwitch simSwitch, Action<ResultData<object>> onResult) {
            GatewayProtocol.Instance.PostAsync<object>((result) => {
                onResult?.Invoke(result);
            }, this.DeviceModel, "/terminal/core/v1/softsim/mode", null, simSwitch);
        }
        public void GetDeviceKeyInfo(Action<ResultData<DeviceKeyInfo>> onResult) {
            GatewayProtocol.Instance.GetAsync<DeviceKeyInfo>(result => {
                onResult?.Invoke(result);
            }, this.DeviceModel, "/terminal/core/v1/device/key");
        }
        public void SetDeviceKeyInfo(DeviceKeyInfo deviceKeyInfo, Action<ResultData<object>> onResult) {
            GatewayProtocol.Instance.PostAsync<object>(result => onResult?.Invoke(result), this.DeviceModel, "/terminal/core/v1/device/key", null, deviceKeyInfo);
        }
        public void GetGPSInfo(Action<ResultData<WSGpsInfo>> onResult) {
            GatewayProtocol.Instance.GetAsync<WSGpsInfo>(result => onResult?.Invoke(result), this.DeviceModel, "/terminal/core/v1/gps/data");
        }
        public void TryConnect(string ssid, string password, bool hiddenSSID, string security, Action<ResultData<object>> onResult, object obj = null) {
            // Packs the four arguments into one ConnWifiData body for the station connect path.
            ConnWifiData connWifiData = new ConnWifiData(ssid, password, hiddenSSID, security);
            GatewayProtocol.Instance.PostAsync<object>((result) => {
                onResult?.Invoke(result);
            }, this.DeviceModel, "/terminal/core/v1/wifi/station/connect", null, connWifiData);
        }
        public void Disconnect(string ssid, Action<ResultData<object>> onResult, object obj = null) {
            // Disconnect and Forget send the same WifissidData body built from the SSID and differ
            // only in the path they post to.
            WifissidData wifissidData = new WifissidData(ssid);
            GatewayProtocol.Instance.PostAsync<object>((result) => {
                onResult?.Invoke(result);
            }, this.DeviceModel, "/terminal/core/v1/wifi/station/disconnect", null, wifissidData);
        }
        public void Forget(string ssid, Action<ResultData<object>> onResult, object obj = null) {
            WifissidData wifissidData = new WifissidData(ssid);
            GatewayProtocol.Instance.PostAsync<object>((result) => {
                onResult?.Invoke(result);
            }, this.DeviceModel, "/terminal/core/v1/wifi/station/forget/password", null, wifissidData);
        }
        public void GetWifiIPConfig(Action<ResultData<WifiIPConfigInfo>> onResult) {
            GetDataAsync("", onResult);
        }
        public void SetWifiIPConfig(WifiIPConfigInfo wifiIPConfigInfo, Action<ResultData<WifiIPConfigInfo>> onResult) {
            PostDataAsync("/terminal/core/v1/wifi/ap/wall/status", wifiIPConfigInfo, onResult);
        }
        public void GetWifiEnabled(Action<ResultData<WifiState>> onResult, object obj = null) {
            GatewayProtocol.Instance.GetAsync<WifiState>((result) => {
                onResult?.Invoke(result);
            }, this.DeviceModel, "/terminal/core/v1/wifi/station/state");
        }
        public void SetWifiEnabled(bool enable, Action<ResultData<object>> onResult, object obj = null) {
            // Converts the flag to a number for the body: true is sent as 1, false as 0.
            WifiStateData wifiStateData = new WifiStateData(enable ? 1 : 0 );
            GatewayProtocol.Instance.PostAsync<object>((result) => {
                onResult?.Invoke(result);
            }, this.DeviceModel, "/terminal/core/v1/wifi/station/state", null, wifiStateData);
        }

        /// <summary>
        /// Posts to /wifi/ap/switch/state, a separate path from the /wifi/ap/switch one used by
        /// SetApStatu.
        /// </summary>
        public void SetWifiApState(WiFiAPStationState wiFiApStationState, Action<ResultData<object>> onResult, object obj = null) {
            GatewayProtocol.Instance.PostAsync<object>((result) => {
                onResult?.Invoke(result);
            }, this.DeviceModel, "/terminal/core/v1/wifi/ap/switch/state", null, wiFiApStationState);
        }
        public void GetWifiList(Action<ResultData<WifiDescriptionList>> onResult, object obj = null) {
            // Same path as GetWifiListSync; this variant returns at once and delivers the result
            // through onResult.
            GatewayProtocol.Instance.GetAsync<WifiDescriptionList>((result) => {
                onResult?.Invoke(result);
            }, this.DeviceModel, "/terminal/core/v1/wifi/station/list");
        }
        public ResultData<WifiDescriptionList> GetWifiListSync() {
            // Returns the gateway's ResultData directly to the caller instead of passing it to a
            // callback.
            return GatewayProtocol.Instance.Get<WifiDescriptionList>(this.DeviceModel, "/terminal/core/v1/wifi/station/list");
        }
        /// <summary>
        /// 获取网络侧固件版本信息
        /// </summary>
        public void GetFirmwareVersion(Action<ResultData<FirmwareVersionInfo>> onResult, object obj = null) {
            GatewayProtocol.Instance.GetAsync<FirmwareVersionInfo>(result => onResult?.Invoke(result), this.DeviceModel, "/terminal/core/v1/version");
        }

        /// <summary>
        /// 获取软件加载状态
        /// </summary>
        public void GetSoftwareVersion(List<string> packageNames ,Action<ResultData<List<SoftwareVersionInfo>>> onResult, object obj = null) {
            // Wraps the list in a PackageNames object so it is sent as that object's Names
            // property; the list is passed as given, with no null check.
            PackageNames packageNamesRequest = new PackageNames();
            packageNamesRequest.Names = packageNames;
            // Uses PUT with a body to a path ending in get, and expects one SoftwareVersionInfo
            // per entry back as a list.
            GatewayProtocol.Instance.PutAsync<List<SoftwareVersionInfo>>(result => onResult?.Invoke(result), this.DeviceModel, "/terminal/core/v1/version/install/packages/get", null, packageNamesRequest);
        }

        public void GetNetDetectionInfo(Action<ResultData<NetworkDetection>> onResult) {
            // Reads the ping detection settings; SetNetDetectionInfo writes to this same path.
            GatewayProtocol.Instance.GetAsync<NetworkDetection>((result) => {
                onResult?.Invoke(result);
            }, this.DeviceModel, "/terminal/core/v1/ping/address/config");
        }

        public void SetNetDetectionInfo(NetworkDetection networkDetection, Action<ResultData<NetworkDetection>> onResult) {
            // Unlike most setters here, the reply is parsed as NetworkDetection, so the callback
            // gets a typed result.
            GatewayProtocol.Instance.PostAsync<NetworkDetection>((result) => {
                onResult?.Invoke(result);
            }, this.DeviceModel, "/terminal/core/v1/ping/address/config", null, networkDetection);
        }
    }
}
