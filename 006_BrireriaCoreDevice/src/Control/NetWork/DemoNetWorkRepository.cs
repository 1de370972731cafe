/*
 * Serves fixed network data for a device model, so callers can use the repository interface
 * without hardware behind it. Most methods build a set value, wrap it with ResultData.Success and
 * hand it, with the caller's callback, to ToUiThread through a local delegate. Setters ignore
 * their input and report success: with null, with a freshly built default object, or with the
 * argument echoed back. No fields are kept, so a Get after a Set returns the fixed value, not what
 * was set.
 */
using System;
using System.Collections.Generic;
using Config;
using Brireria.Core.Device.Control.NetWork.model;
using brireria.Core.Device.Model.Auth;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;

namespace brireria.Core.Device.Control.NetWork
{
    /// <summary>
    /// INetWorkRepositoryFactory returns this type when the device type is VirtualDevice;
    /// ToUiThread is inherited from BaseRepository.
    /// </summary>
    public class DemoNetWorkRepository : BaseRepository, INetWorkRepository
    {
        /// <summary>
        /// Holds no state of its own; the device model goes only to the base constructor.
        /// </summary>
        public DemoNetWorkRepository(DeviceModel deviceModel) : base(deviceModel)
        { 
        }
        /// <summary>
        /// Returns a list with one Ethernet entry that has DHCP marked on, yet also carries a fixed
        /// address, mask, gateway and one DNS server.
        /// </summary>
        public void GetNetworkConfiguration(Action<ResultData<EthernetListData>> onResult) 
        { 
            // The callbacks here go through a wrapper like this one, so the caller's delegate is
            // invoked by ToUiThread rather than directly from this method.
            Action<ResultData<EthernetListData>> OnResult = delegate(ResultData<EthernetListData> res) { ToUiThread(onResult, res); };
            List<EthernetConfiguration> list = new List<EthernetConfiguration>();
            // Name and ScopeId keep their EthernetConfiguration defaults of eth0 and -1, because
            // this constructor does not set them.
            list.Add(new EthernetConfiguration(true, "203.0.113.5", "255.255.255.0", "203.0.113.1", new[] { "203.0.113.1" }));
            OnResult(ResultData<EthernetListData>.Success(new EthernetListData(list)));
        }
        public void SetNetworkConfiguration(EthernetListData networkList, Action<ResultData<EthernetListData>> onResult) 
        { 
            Action<ResultData<EthernetListData>> OnResult = delegate(ResultData<EthernetListData> res) { ToUiThread(onResult, res); };
            // The reply is an empty list whatever networkList holds, so a caller that reads back
            // the result sees no interfaces.
            OnResult(ResultData<EthernetListData>.Success(new EthernetListData(new List<EthernetConfiguration>())));
        }
        public void GetNetworkType(Action<ResultData<NetworkType>> onResult) 
        { 
            Action<ResultData<NetworkType>> OnResult = delegate(ResultData<NetworkType> res) { ToUiThread(onResult, res); };
            // A new NetworkType has Type 0.
            OnResult(ResultData<NetworkType>.Success(new NetworkType()));
        }
        public void GetNetworkTcpType(Action<ResultData<NetworkType>> onResult) 
        { 
            Action<ResultData<NetworkType>> OnResult = delegate(ResultData<NetworkType> res) { ToUiThread(onResult, res); };
            // Same payload as GetNetworkType, so both report Type 0.
            OnResult(ResultData<NetworkType>.Success(new NetworkType()));
        }
        public void GetWifiApAccount(Action<ResultData<WifiApDescription>> onResult) 
        { 
            Action<ResultData<WifiApDescription>> OnResult = delegate(ResultData<WifiApDescription> res) { ToUiThread(onResult, res); };
            // Only AliasName and Password are set; Suffix stays null and ChannelId stays 0.
            OnResult(ResultData<WifiApDescription>.Success(new WifiApDescription("Test","Test123456")));
        }
        public void ModifyWifiApAccount(WifiApDescription account, Action<ResultData<object>> onResult) 
        { 
            Action<ResultData<object>> OnResult = delegate(ResultData<object> res) { ToUiThread(onResult, res); };
            // account is discarded, and the success result carries null data.
            OnResult(ResultData<object>.Success(null));
        }
        public void GetApPowerInfo(Action<ResultData<ApPowerInfo>> onResult)
        {
            Action<ResultData<ApPowerInfo>> OnResult = delegate (ResultData<ApPowerInfo> res) { ToUiThread(onResult, res); };
            // Reports a power value of 0.
            OnResult(ResultData<ApPowerInfo>.Success(new ApPowerInfo(0)));
        }
        public void SetApPowerInfo(ApPowerInfo apPowerInfo, Action<ResultData<object>> onResult)
        {
            Action<ResultData<object>> OnResult = delegate (ResultData<object> res) { ToUiThread(onResult, res); };
            OnResult(ResultData<object>.Success(null));
        }
        public void GetApStatu(Action<ResultData<APStatu>> onResult) 
        { 
            Action<ResultData<APStatu>> OnResult = delegate(ResultData<APStatu> res) { ToUiThread(onResult, res); };
            // Reports the access point as enabled.
            OnResult(ResultData<APStatu>.Success(new APStatu(){enable = true}));
        }
        public void SetApStatu(APStatu ApStatu, Action<ResultData<APStatu>> onResult) 
        { 
            Action<ResultData<APStatu>> OnResult = delegate(ResultData<APStatu> res) { ToUiThread(onResult, res); };
            // Replies with a new APStatu whose enable is false rather than with ApStatu, so the
            // reply reads as disabled even when the request set enable to true.
            OnResult(ResultData<APStatu>.Success(new APStatu()));
        }
        public void GetApWallStatu(Action<ResultData<ApWallStatu>> onResult) 
        { 
            Action<ResultData<ApWallStatu>> OnResult = delegate(ResultData<ApWallStatu> res) { ToUiThread(onResult, res); };
            // state is false on a new ApWallStatu.
            OnResult(ResultData<ApWallStatu>.Success(new ApWallStatu()));
        }
        public void SetApWallStatu(ApWallStatu ApWallStatu, Action<ResultData<ApWallStatu>> onResult) 
        { 
            Action<ResultData<ApWallStatu>> OnResult = delegate(ResultData<ApWallStatu> res) { ToUiThread(onResult, res); };
            // Like SetApStatu, this replies with a fresh default object whose state is false and
            // ignores the argument.
            OnResult(ResultData<ApWallStatu>.Success(new ApWallStatu()));
        }
        public void GetChannelList(Action<ResultData<ChannelList>> onResult) 
        { 
            Action<ResultData<ChannelList>> OnResult = delegate(ResultData<ChannelList> res) { ToUiThread(onResult, res); };
            // Two channels; in each, Value, Frequency, ApChannel and ApBand are equal: all 1 in
            // the first and all 2 in the second.
            OnResult(ResultData<ChannelList>.Success(new ChannelList()
            {
                Result = new List<ChannelResult>()
                {
                    new ChannelResult(){
                        Value = 1,
                        Frequency = 1,
                        ApChannel = 1,
                        ApBand = 1
                    },
                    new ChannelResult(){
                        Value = 2,
                        Frequency = 2,
                        ApChannel = 2,
                        ApBand = 2
                    }
                }
            }));
        }
        public void GetHardwareExisted(Action<ResultData<HardwareExisted>> onResult) 
        { 
            Action<ResultData<HardwareExisted>> OnResult = delegate(ResultData<HardwareExisted> res) { ToUiThread(onResult, res); };
            // IsExisted defaults to false, so the hardware is reported as absent.
            OnResult(ResultData<HardwareExisted>.Success(new HardwareExisted()));
        }
        #region 数据获取
        public void GetCongfiguation(Action<ResultData<MobileNetworkConfiguration>> onResult) 
        { 
            Action<ResultData<MobileNetworkConfiguration>> OnResult = delegate(ResultData<MobileNetworkConfiguration> res) { ToUiThread(onResult, res); };
            // This getter, and the module getters below it, return objects built with their
            // parameterless constructors, so their contents are whatever those types default to.
            OnResult(ResultData<MobileNetworkConfiguration>.Success(new MobileNetworkConfiguration()));
        }
        public void SetCongfiguation(MobileNetworkConfiguration configuration, Action<ResultData<object>> onResult) 
        { 
            Action<ResultData<object>> OnResult = delegate(ResultData<object> res) { ToUiThread(onResult, res); };
            // configuration is discarded, and success carries null.
            OnResult(ResultData<object>.Success(null));
        }
        public void GetAPNInfo(Action<ResultData<APNs>> onResult) 
        { 
            Action<ResultData<APNs>> OnResult = delegate(ResultData<APNs> res) { ToUiThread(onResult, res); };
            OnResult(ResultData<APNs>.Success(new APNs()));
        }
        public void SetAPNInfo(APNs apns, Action<ResultData<object>> onResult) 
        { 
            Action<ResultData<object>> OnResult = delegate(ResultData<object> res) { ToUiThread(onResult, res); };
            OnResult(ResultData<object>.Success(null));
        }
        public void GetFligthMode(Action<ResultData<FlightMode>> onResult) 
        { 
            Action<ResultData<FlightMode>> OnResult = delegate(ResultData<FlightMode> res) { ToUiThread(onResult, res); };
            OnResult(ResultData<FlightMode>.Success(new FlightMode()));
        }
        public void SetFligthMode(FlightMode flightMode, Action<ResultData<object>> onResult) 
        { 
            Action<ResultData<object>> OnResult = delegate(ResultData<object> res) { ToUiThread(onResult, res); };
            OnResult(ResultData<object>.Success(null));
        }
        public void RestartHardware(Action<ResultData<object>> onResult) 
        { 
            Action<ResultData<object>> OnResult = delegate(ResultData<object> res) { ToUiThread(onResult, res); };
            // Nothing is restarted; success is reported at once.
            OnResult(ResultData<object>.Success(null));
        }
        public void GetLogPath(Action<ResultData<string>> onResult) 
        { 
        }
        #endregion
        #region 模组相关获取
        public void GetHardwareState(Action<ResultData<HardwareState>> onResult) 
        { 
            Action<ResultData<HardwareState>> OnResult = delegate(ResultData<HardwareState> res) { ToUiThread(onResult, res); };
            OnResult(ResultData<HardwareState>.Success(new HardwareState()));
        }
        public void GetMobileNetStatus(Action<ResultData<MobileNetStatus>> onResult) 
        { 
            Action<ResultData<MobileNetStatus>> OnResult = delegate(ResultData<MobileNetStatus> res) { ToUiThread(onResult, res); };
            OnResult(ResultData<MobileNetStatus>.Success(new MobileNetStatus()));
        }
        public void GetGpsLocationConfig(Action<ResultData<GPSLocationInfo>> onResult) 
        { 
            Action<ResultData<GPSLocationInfo>> OnResult = delegate(ResultData<GPSLocationInfo> res) { ToUiThread(onResult, res); };
            OnResult(ResultData<GPSLocationInfo>.Success(new GPSLocationInfo()));
        }
        /// <summary>
        /// requestData is ignored.
        /// </summary>
        public void SetGpsLocationConfig(RequestData requestData, Action<ResultData<object>> onResult) 
        { 
            Action<ResultData<object>> OnResult = delegate(ResultData<object> res) { ToUiThread(onResult, res); };
            OnResult(ResultData<object>.Success(null));
        }
        public void GetMobileNetInfo(Action<ResultData<ModuleInfo>> onResult) 
        { 
            Action<ResultData<ModuleInfo>> OnResult = delegate(ResultData<ModuleInfo> res) { ToUiThread(onResult, res); };
            OnResult(ResultData<ModuleInfo>.Success(new ModuleInfo()));
        }
        public void GetSoftSimModeInfo(Action<ResultData<SimSwitch>> onResult) 
        { 
            Action<ResultData<SimSwitch>> OnResult = delegate(ResultData<SimSwitch> res) { ToUiThread(onResult, res); };
            OnResult(ResultData<SimSwitch>.Success(new SimSwitch()));
        }
        public void SetSoftSimModeInfo(SimSwitch simSwitch, Action<ResultData<object>> onResult) 
        { 
            Action<ResultData<object>> OnResult = delegate(ResultData<object> res) { ToUiThread(onResult, res); };
            OnResult(ResultData<object>.Success(null));
        }
        public void GetDeviceKeyInfo(Action<ResultData<DeviceKeyInfo>> onResult) 
        { 
            Action<ResultData<DeviceKeyInfo>> OnResult = delegate(ResultData<DeviceKeyInfo> res) { ToUiThread(onResult, res); };
            OnResult(ResultData<DeviceKeyInfo>.Success(new DeviceKeyInfo()));
        }
        public void SetDeviceKeyInfo(DeviceKeyInfo deviceKeyInfo, Action<ResultData<object>> onResult) 
        { 
            Action<ResultData<object>> OnResult = delegate(ResultData<object> res) { ToUiThread(onResult, res); };
            OnResult(ResultData<object>.Success(null));
        }
        /// <summary>
        /// WSGpsInfo is written fully qualified because its WebSocketChannel model namespace is not
        /// imported here.
        /// </summary>
        public void GetGPSInfo(Action<ResultData<Brireria.Core.Device.WebSocketChannel.Model.Network.WSGpsInfo>> onResult) 
        { 
            Action<ResultData<Brireria.Core.Device.WebSocketChannel.Model.Network.WSGpsInfo>> OnResult = delegate(ResultData<Brireria.Core.Device.WebSocketChannel.Model.Network.WSGpsInfo> res) { ToUiThread(onResult, res); };
            OnResult(ResultData<Brireria.Core.Device.WebSocketChannel.Model.Network.WSGpsInfo>.Success(new Brireria.Core.Device.WebSocketChannel.Model.Network.WSGpsInfo()));
        }
        #endregion
        #region WIFI
        /// <summary>
        /// No connection is attempted; ssid, password, hiddenSSID, security and obj are all
        /// ignored.
        /// </summary>
        public void TryConnect(string ssid, string password, bool hiddenSSID, string security, Action<ResultData<object>> onResult,
            object obj = null) 
        { 
            Action<ResultData<object>> OnResult = delegate(ResultData<object> res) { ToUiThread(onResult, res); };
            OnResult(ResultData<object>.Success(null));
        }
        /// <summary>
        /// Disconnect and Forget also report success without changing any list, so GetWifiListSync
        /// still shows wifi1 as Connected afterwards.
        /// </summary>
        public void Disconnect(string ssid, Action<ResultData<object>> onResult, object obj = null)
        {
            Action<ResultData<object>> OnResult = delegate(ResultData<object> res) { ToUiThread(onResult, res); };
            OnResult(ResultData<object>.Success(null));
        }
        public void Forget(string ssid, Action<ResultData<object>> onResult, object obj = null) 
        { 
            Action<ResultData<object>> OnResult = delegate(ResultData<object> res) { ToUiThread(onResult, res); };
            OnResult(ResultData<object>.Success(null));
        }
        public void GetWifiIPConfig(Action<ResultData<WifiIPConfigInfo>> onResult) 
        { 
            Action<ResultData<WifiIPConfigInfo>> OnResult = delegate(ResultData<WifiIPConfigInfo> res) { ToUiThread(onResult, res); };
            OnResult(ResultData<WifiIPConfigInfo>.Success(new WifiIPConfigInfo()));
        }
        public void SetWifiIPConfig(WifiIPConfigInfo wifiIPConfigInfo, Action<ResultData<WifiIPConfigInfo>> onResult) 
        { 
            Action<ResultData<WifiIPConfigInfo>> OnResult = delegate(ResultData<WifiIPConfigInfo> res) { ToUiThread(onResult, res); };
            // Echoes back the same wifiIPConfigInfo instance, so the caller receives its own
            // object as the result.
            OnResult(ResultData<WifiIPConfigInfo>.Success(wifiIPConfigInfo));
        }
        public void GetWifiEnabled(Action<ResultData<WifiState>> onResult, object obj = null) 
        { 
            Action<ResultData<WifiState>> OnResult = delegate(ResultData<WifiState> res) { ToUiThread(onResult, res); };
            // OpenState is 0.
            OnResult(ResultData<WifiState>.Success(new WifiState()));
        }
        public void SetWifiEnabled(bool enable, Action<ResultData<object>> onResult, object obj = null) 
        { 
            Action<ResultData<object>> OnResult = delegate(ResultData<object> res) { ToUiThread(onResult, res); };
            // enable is ignored, so GetWifiEnabled still reports 0 afterwards.
            OnResult(ResultData<object>.Success(null));
        }

        public void SetWifiApState(WiFiAPStationState wiFiApStationState, Action<ResultData<object>> onResult, object obj = null)
        {
            // Named onTemp, but it wraps the callback in the same way as the other methods.
            Action<ResultData<object>> onTemp = delegate (ResultData<object> res) { ToUiThread(onResult, res); };
            onTemp(ResultData<object>.Success(null));
        }
        public void GetWifiList(Action<ResultData<WifiDescriptionList>> onResult, object obj = null) 
        { 
            Action<ResultData<WifiDescriptionList>> OnResult = delegate(ResultData<WifiDescriptionList> res) { ToUiThread(onResult, res); };
            // Takes its data from GetWifiListSync, so both paths return the same three networks;
            // only this one goes through ToUiThread.
            OnResult(GetWifiListSync());
        }
        /// <summary>
        /// Returns the result straight to the calling code with no callback; a new list is built on
        /// each call, so changes to one returned list do not appear in the next.
        /// </summary>
        public ResultData<WifiDescriptionList> GetWifiListSync()
        {
            return ResultData<WifiDescriptionList>.Success(new WifiDescriptionList()
            {
                WifiList = new List<WifiDescription>()
                {
                    new WifiDescription(){
                        // Three networks, each using one name for SSID, BSSID and Security, with
                        // Level 1 to 3 and states Connected, Configured and Idle, in that order.
                        SSID = "wifi1",
                        BSSID = "wifi1",
                        Level = 1,
                        Security = "wifi1",
                        State = AccessPointState.Connected
                    },
                    new WifiDescription()
                    {
                        SSID = "wifi2",
                        BSSID = "wifi2",
                        Level = 2,
                        Security = "wifi2",
                        State = AccessPointState.Configured
                    },
                    new WifiDescription()
                    {
                        SSID = "wifi3",
                        BSSID = "wifi3",
                        Level = 3,
                        Security = "wifi3",
                        State = AccessPointState.Idle
                    }
                }
            });
        }
        #endregion
        #region 软件更新与版本
        public void GetFirmwareVersion(Action<ResultData<FirmwareVersionInfo>> onResult, object obj = null) 
        { 
            Action<ResultData<FirmwareVersionInfo>> OnResult = delegate(ResultData<FirmwareVersionInfo> res) { ToUiThread(onResult, res); };
            OnResult(ResultData<FirmwareVersionInfo>.Success(new FirmwareVersionInfo()));
        }
        public void GetSoftwareVersion(List<string> packageNames, Action<ResultData<List<SoftwareVersionInfo>>> onResult, object obj = null) 
        { 
            Action<ResultData<List<SoftwareVersionInfo>>> OnResult = delegate(ResultData<List<SoftwareVersionInfo>> res) { ToUiThread(onResult, res); };
            // Returns an empty list whatever packageNames holds.
            OnResult(ResultData<List<SoftwareVersionInfo>>.Success(new List<SoftwareVersionInfo>()));
        } 
        #endregion
        #region 网络链路检测设置
        public void GetNetDetectionInfo(Action<ResultData<NetworkDetection>> onResult)
        {
            Action<ResultData<NetworkDetection>> OnResult = delegate (ResultData<NetworkDetection> res) { ToUiThread(onResult, res); };
            // Two enabled checks: type 1 with a host address, and type 2 with the literal Cloud.
            OnResult(ResultData<NetworkDetection>.Success(new NetworkDetection() { 
                networkConfigs = new List<NetworkConfig>()
                {
                    new NetworkConfig() { 
                        type = 1,
                        enable = true,
                        address = "www.baidu.com",
                    } ,
                    new NetworkConfig() {
                        type = 2,
                        enable = true,
                        address = "Cloud",
                    }
                },
            }));
        }
        public void SetNetDetectionInfo(NetworkDetection networkDetection, Action<ResultData<NetworkDetection>> onResult)
        {
            Action<ResultData<NetworkDetection>> OnResult = delegate (ResultData<NetworkDetection> res) { ToUiThread(onResult, res); };
            // Echoes back the same networkDetection instance unchanged.
            OnResult(ResultData<NetworkDetection>.Success(networkDetection));
        }
        #endregion
    }
}
