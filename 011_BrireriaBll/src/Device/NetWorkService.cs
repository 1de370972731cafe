/*
 * Exposes one shared entry point for reading and changing a device's Ethernet, Wi-Fi, access
 * point, GPS, network detection and 4G settings, forwarding each request to the network repository
 * of whichever device was last selected. SetDeviceModel must run first, because every operation
 * goes through the repository it builds, and passing null clears both the device and the
 * repository. Most methods simply forward the caller's callback to the repository. The 4G read is
 * a chain of asynchronous queries in which each step's callback starts the next and carries
 * forward what was gathered so far. The final result folds the module, configuration, APN and SIM
 * data into one status value plus a result object.
 */
using Brireria.Base.Log;
using brireria.Core.Device;
using brireria.Core.Device.Control.NetWork;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Brireria.Bll.Model.FourG;
using Brireria.Base.Utils.Helper;

namespace Brireria.Bll.Device
{
    /// <summary>
    /// Holds the selected device and its repository as instance state on the single shared
    /// instance, so selecting another device changes the target of every later call from any
    /// caller.
    /// </summary>
    public class NetWorkService
    {
        /// <summary>
        /// Created eagerly when the type is first used; the private constructor below ensures this
        /// is the only instance.
        /// </summary>
        private static readonly NetWorkService _instance = new NetWorkService();
        /// <summary>
        /// Null until SetDeviceModel receives a device, and reset to null when it receives null;
        /// every operation below checks it before doing anything.
        /// </summary>
        private INetWorkRepository? _netWorkRepository;

        /// <summary>
        /// Assigning this property directly does not rebuild _netWorkRepository, so calls keep
        /// going to the previously selected device; only SetDeviceModel keeps the two in step.
        /// </summary>
        public DeviceModel? DeviceModel { get; set; }

        private NetWorkService() { }

        public static NetWorkService Instance { get => _instance; }

        /// <summary>
        /// Selects the device that later calls act on, replacing any earlier selection and its
        /// repository.
        /// </summary>
        public void SetDeviceModel(DeviceModel? deviceModel)
        {
            if (deviceModel != null)
            {
                NLogHelper.LogInfo($"设置网络中设备：{deviceModel.AliasName}");
                DeviceModel = deviceModel;
                // A new DeviceControlRepositories is built on each selection and only its
                // NetWorkRepository is kept, so even reselecting the same device replaces the
                // repository object.
                var repositories = new DeviceControlRepositories(DeviceModel);
                _netWorkRepository = repositories.NetWorkRepository;
            }
            else
            {
                // Clearing both fields makes the forwarding methods do nothing and makes the 4G
                // methods report failure straight away.
                DeviceModel = null;
                _netWorkRepository = null;
            }
        }

        /// <summary>
        /// Like the other forwarding methods, this does nothing when no device is selected, and
        /// onResult is then never invoked, so a caller waiting on it would wait indefinitely.
        /// </summary>
        public void SetEthernetInfo(EthernetListData ethernetCfgList,
            Action<ResultData<EthernetListData>> onResult)
        {
            _netWorkRepository?.SetNetworkConfiguration(ethernetCfgList, onResult);
        }

        public void GetEthernetInfo(Action<ResultData<EthernetListData>> onResult)
        {
            _netWorkRepository?.GetNetworkConfiguration(onResult);
        }

        public void GetWifiApAccount(Action<ResultData<WifiApDescription>> onResult)
        {
            _netWorkRepository?.GetWifiApAccount(onResult);
        }

        public void SetWifiApAccount(WifiApDescription wifiApDescription, Action<ResultData<object>> onResult)
        {
            _netWorkRepository?.ModifyWifiApAccount(wifiApDescription, onResult);
        }

        public void GetApPowerInfo(Action<ResultData<ApPowerInfo>> onResult)
        {
            _netWorkRepository?.GetApPowerInfo(onResult);
        }

        public void SetApPowerInfo(ApPowerInfo apPowerInfo, Action<ResultData<object>> onResult)
        {
            _netWorkRepository?.SetApPowerInfo(apPowerInfo, onResult);
        }

        public void GetApStatu(Action<ResultData<APStatu>> onResult)
        {
            _netWorkRepository?.GetApStatu(onResult);
        }

        public void SetApStatu(APStatu ApStatu, Action<ResultData<APStatu>> onResult)
        {
            _netWorkRepository?.SetApStatu(ApStatu, onResult);
        }

        public void GetApWallStatu(Action<ResultData<ApWallStatu>> onResult)
        {
            _netWorkRepository?.GetApWallStatu(onResult);
        }

        public void SetApWallStatu(ApWallStatu ApWallStatu, Action<ResultData<ApWallStatu>> onResult)
        {
            _netWorkRepository?.SetApWallStatu(ApWallStatu, onResult);
        }

        public void GetChannelList(Action<ResultData<Core.Device.Control.NetWork.model.ChannelList>> onResult)
        {
            _netWorkRepository?.GetChannelList(onResult);
        }

        /// <summary>
        /// Starts the 4G read chain: hardware present, hardware state, module info, device key,
        /// mobile configuration, APN list, flight mode, soft SIM mode, and finally the current
        /// network status. Every branch in the chain either starts the next step or invokes
        /// getFourGInfoAction once, with ReadFailed and null data on any failed or empty reply.
        /// </summary>
        public void GetFourGInfo(Action<Model.FourG.MobileNetworkStatus, GetFourGInfoBaseResult?> getFourGInfoAction)
        {
            // With no device selected the callback is still invoked, with ReadFailed, so callers
            // of this method always get an answer.
            if (_netWorkRepository == null)
            {
                NLogHelper.LogInfo(LogModuleType.FourG_DeviceConfig_Connection, DeviceModel?.Sn + " GetFourGInfo: _netWorkRepository == null");
                getFourGInfoAction.Invoke(Model.FourG.MobileNetworkStatus.ReadFailed, null);
                return;
            }

            // The repository is captured once and passed through every step, so all replies in one
            // read come from the same repository even if SetDeviceModel runs before the chain
            // finishes.
            GetHardwareExisted(_netWorkRepository, getFourGInfoAction);
        }

        /// <summary>
        /// First step: reports ModuleNotInstalled when the device says no 4G hardware is present,
        /// and otherwise moves on to the hardware state check.
        /// </summary>
        private void GetHardwareExisted(INetWorkRepository netWorkRepository, Action<Model.FourG.MobileNetworkStatus, GetFourGInfoBaseResult?> getFourGInfoAction)
        {
            netWorkRepository.GetHardwareExisted(result =>
            {
                // A reply counts only when it is both successful and carries data; a successful
                // reply with null Data is treated as a read failure.
                if (result.IsSuccess && result.Data != null)
                {
                    if(result.Data.IsExisted)
                    {
                        GetHardwareState(netWorkRepository, getFourGInfoAction);
                    }
                    else
                    {
                        NLogHelper.LogInfo(LogModuleType.FourG_DeviceConfig_Connection, DeviceModel?.Sn + " 模块未安装");
                        getFourGInfoAction.Invoke(Model.FourG.MobileNetworkStatus.ModuleNotInstalled, null);
                    }
                }
                else
                {
                    NLogHelper.LogInfo(LogModuleType.FourG_DeviceConfig_Connection, $"{DeviceModel?.Sn} GetHardwareExisted failed {result.Code} {result.OriginalData} {result.OriginalMessage}");
                    getFourGInfoAction.Invoke(Model.FourG.MobileNetworkStatus.ReadFailed, null);
                }
            });
        }

        /// <summary>
        /// Second step: a false State ends the chain with ModuleAbnormality, while a true State
        /// moves on to reading the module info.
        /// </summary>
        private void GetHardwareState(INetWorkRepository netWorkRepository, Action<Model.FourG.MobileNetworkStatus, GetFourGInfoBaseResult?> getFourGInfoAction)
        {
            netWorkRepository.GetHardwareState(result =>
            {
                if (result.IsSuccess && result.Data != null)
                {
                    if (result.Data.State)
                    {
                        GetMobileNetInfo(netWorkRepository, getFourGInfoAction);
                    }
                    else
                    {
                        NLogHelper.LogInfo(LogModuleType.FourG_DeviceConfig_Connection, DeviceModel?.Sn + " 模块异常");
                        getFourGInfoAction.Invoke(Model.FourG.MobileNetworkStatus.ModuleAbnormality, null);
                    }
                }
                else
                {
                    NLogHelper.LogInfo(LogModuleType.FourG_DeviceConfig_Connection, $"{DeviceModel?.Sn} GetHardwareState error {result.Code} {result.OriginalData} {result.OriginalMessage}");
                    getFourGInfoAction.Invoke(Model.FourG.MobileNetworkStatus.ReadFailed, null);
                }
            });
        }
        /// <summary>
        /// SIM_CARD_NOT_RECOGNIZED is compared against the repository's result Code; the other
        /// three are compared against MobileNetStatus.State in CheckMobileNetStatus.
        /// </summary>
        const int SIM_CARD_NOT_RECOGNIZED = 19;
        const int MOBILENETSTATUS_NORMAL = 1;
        const int MOBILENETSTATUS_ABNORMAL = 2;
        const int MOBILENETSTATUS_UNKNOWN = 0;

        /// <summary>
        /// Third step: keeps only ModuleType and IMEI from the reply and passes them on as plain
        /// strings to the device key step.
        /// </summary>
        private void GetMobileNetInfo(INetWorkRepository netWorkRepository, Action<Model.FourG.MobileNetworkStatus, GetFourGInfoBaseResult?> getFourGInfoAction)
        {
            netWorkRepository.GetMobileNetInfo(result =>
            {
                if (result.IsSuccess && result.Data != null)
                {
                    GetDeviceKeyInfo(netWorkRepository, getFourGInfoAction, result.Data.ModuleType, result.Data.IMEI);
                }
                else
                {
                    NLogHelper.LogInfo(LogModuleType.FourG_DeviceConfig_Connection, $"{DeviceModel?.Sn} GetMobileNetInfo error {result.Code} {result.OriginalData} {result.OriginalMessage}");
                    getFourGInfoAction.Invoke(Model.FourG.MobileNetworkStatus.ReadFailed, null);
                }
            });
        }

        /// <summary>
        /// Fourth step: builds the MobileNetworkModuleInfo that later becomes part of every
        /// successful or SIM-not-recognized result.
        /// </summary>
        private void GetDeviceKeyInfo(INetWorkRepository netWorkRepository, Action<Model.FourG.MobileNetworkStatus, GetFourGInfoBaseResult?> getFourGInfoAction, 
            string type, string mobileImei)
        {
            netWorkRepository.GetDeviceKeyInfo(result =>
            {
                if (result.IsSuccess && result.Data != null)
                {
                    // AliasName is read when this reply arrives, not when the chain started, and
                    // is null if the device has been cleared in between.
                    var mobileNetworkModuleInfo = new MobileNetworkModuleInfo(type, mobileImei, DeviceModel?.AliasName)
                    { DeviceKey = result.Data.DeviceKey };
                    GetCongfiguation(netWorkRepository, getFourGInfoAction, mobileNetworkModuleInfo);
                }
                else
                {
                    NLogHelper.LogInfo(LogModuleType.FourG_DeviceConfig_Connection, $"{DeviceModel?.Sn} GetDeviceKeyInfo error {result.Code} {result.OriginalData} {result.OriginalMessage}");
                    getFourGInfoAction.Invoke(Model.FourG.MobileNetworkStatus.ReadFailed, null);
                }
            });
        }

        /// <summary>
        /// Fifth step: reads the mobile configuration, whose BasicConfiguration supplies the data,
        /// signal and roaming values used in the last step.
        /// </summary>
        private void GetCongfiguation(INetWorkRepository netWorkRepository, Action<Model.FourG.MobileNetworkStatus, GetFourGInfoBaseResult?> getFourGInfoAction, MobileNetworkModuleInfo mobileNetworkModuleInfo)
        {
            netWorkRepository.GetCongfiguation(result =>
            {
                // A failed reply whose Code equals SIM_CARD_NOT_RECOGNIZED (19) is not a plain
                // read failure: the chain ends with SimCardNotRecognized and a result that still
                // carries the module info gathered so far.
                if (result.IsSuccess && result.Data != null)
                {
                    GetAPNInfo(netWorkRepository, getFourGInfoAction, mobileNetworkModuleInfo, result.Data);
                }
                else if (result.Code == SIM_CARD_NOT_RECOGNIZED)
                {
                    NLogHelper.LogInfo(LogModuleType.FourG_DeviceConfig_Connection, $"{DeviceModel?.Sn} GetCongfiguation SIM_CARD_NOT_RECOGNIZED {result.Code} {result.OriginalData} {result.OriginalMessage}");
                    var simCardNotRecognizedResult = new SimCardNotRecognizedResult(mobileNetworkModuleInfo);
                    getFourGInfoAction.Invoke(Model.FourG.MobileNetworkStatus.SimCardNotRecognized, simCardNotRecognizedResult);
                }
                else
                {
                    NLogHelper.LogInfo(LogModuleType.FourG_DeviceConfig_Connection, $"{DeviceModel?.Sn} GetCongfiguation error {result.Code} {result.OriginalData} {result.OriginalMessage}");
                    getFourGInfoAction.Invoke(Model.FourG.MobileNetworkStatus.ReadFailed, null);
                }
            });
        }

        /// <summary>
        /// Sixth step: passes the reply's ApnList on unchanged, together with the module info and
        /// configuration.
        /// </summary>
        private void GetAPNInfo(INetWorkRepository netWorkRepository, Action<Model.FourG.MobileNetworkStatus, GetFourGInfoBaseResult?> getFourGInfoAction, MobileNetworkModuleInfo mobileNetworkModuleInfo, Core.Device.Control.NetWork.model.MobileNetworkConfiguration mobileNetworkConfiguration)
        {
            netWorkRepository.GetAPNInfo(result =>
            {
                if (result.IsSuccess && result.Data != null)
                {
                    GetFligthMode(netWorkRepository, getFourGInfoAction, mobileNetworkModuleInfo, mobileNetworkConfiguration,
                        result.Data.ApnList);
                }
                else
                {
                    NLogHelper.LogInfo(LogModuleType.FourG_DeviceConfig_Connection, $"{DeviceModel?.Sn} GetAPNInfo error {result.Code} {result.OriginalData} {result.OriginalMessage}");
                    getFourGInfoAction.Invoke(Model.FourG.MobileNetworkStatus.ReadFailed, null);
                }
            });
        }

        /// <summary>
        /// Seventh step: the FlightMode reply is kept whole and read only when the final result is
        /// built.
        /// </summary>
        private void GetFligthMode(INetWorkRepository netWorkRepository, Action<Model.FourG.MobileNetworkStatus, GetFourGInfoBaseResult?> getFourGInfoAction, MobileNetworkModuleInfo mobileNetworkModuleInfo, Core.Device.Control.NetWork.model.MobileNetworkConfiguration mobileNetworkConfiguration,
            List<Core.Device.Control.NetWork.model.ApnInfo> apnInfos)
        {
            netWorkRepository.GetFligthMode(result =>
            {
                if (result.IsSuccess && result.Data != null)
                {
                    GetSoftSimModeInfo(netWorkRepository, getFourGInfoAction, mobileNetworkModuleInfo, mobileNetworkConfiguration, apnInfos, result.Data);
                }
                else
                {
                    NLogHelper.LogInfo(LogModuleType.FourG_DeviceConfig_Connection, $"{DeviceModel?.Sn} GetFligthMode error {result.Code} {result.OriginalData} {result.OriginalMessage}");
                    getFourGInfoAction.Invoke(Model.FourG.MobileNetworkStatus.ReadFailed, null);
                }
            });
        }

        /// <summary>
        /// Last two queries: the soft SIM reply supplies IsEntitySim, and the nested network status
        /// query is started only after that reply succeeds, so both are needed before any result is
        /// built.
        /// </summary>
        private void GetSoftSimModeInfo(INetWorkRepository netWorkRepository, Action<Model.FourG.MobileNetworkStatus,
                GetFourGInfoBaseResult?> getFourGInfoAction, MobileNetworkModuleInfo mobileNetworkModuleInfo,
                Core.Device.Control.NetWork.model.MobileNetworkConfiguration mobileNetworkConfiguration,
                List<Core.Device.Control.NetWork.model.ApnInfo> apnInfos, Core.Device.Control.NetWork.model.FlightMode flightMode)
        {
            netWorkRepository.GetSoftSimModeInfo(res =>
            {
                if (res.IsSuccess && res.Data != null)
                {
                    netWorkRepository.GetMobileNetStatus(result =>
                    {
                        if (result.IsSuccess && result.Data != null)
                        {
                            // The APN list is copied into a new ObservableCollection, so later
                            // changes to that collection do not alter the list the repository
                            // returned.
                            var mobileNetworkConfigInfo = new MobileNetworkConfigInfo(flightMode.FlightModeEnable,
                                     mobileNetworkConfiguration.BasicConfiguration.MobleDataEnable,
                                     mobileNetworkConfiguration.BasicConfiguration.SingleLevel,
                                     mobileNetworkConfiguration.BasicConfiguration.DataRoamingEnable,
                                     new ObservableCollection<Core.Device.Control.NetWork.model.ApnInfo>(apnInfos));
                            // IsEntitySim travels with the result and later decides whether the
                            // EntitySim or SoftSim variant of each status is reported.
                            var allInfoResult = new AllInfoResult(mobileNetworkModuleInfo, mobileNetworkConfigInfo, res.Data.IsEntitySim);
                            ReturnFourGInfo(getFourGInfoAction, allInfoResult, result.Data);
                        }
                        else
                        {
                            NLogHelper.LogInfo(LogModuleType.FourG_DeviceConfig_Connection, $"{DeviceModel?.Sn} GetMobileNetStatus error {result.Code} {result.OriginalData} {result.OriginalMessage}");
                            getFourGInfoAction.Invoke(Model.FourG.MobileNetworkStatus.ReadFailed, null);
                        }
                    });
                }
                else
                {
                    NLogHelper.LogInfo(LogModuleType.FourG_DeviceConfig_Connection, $"{DeviceModel?.Sn} GetSoftSimModeInfo error {res.Code} {res.OriginalData} {res.OriginalMessage}");
                    getFourGInfoAction.Invoke(Model.FourG.MobileNetworkStatus.ReadFailed, null);
                }
            });
        }

        /// <summary>
        /// Decides the final status of the full 4G read and always hands allInfoResult to the
        /// caller, even when the status shows no APN in use.
        /// </summary>
        private void ReturnFourGInfo(Action<Model.FourG.MobileNetworkStatus, GetFourGInfoBaseResult?> getFourGInfoAction, AllInfoResult allInfoResult, Core.Device.Control.NetWork.model.MobileNetStatus mobileNetStatus)
        {
            // This stays the reported status when no APN is marked as used, and also when a used
            // APN exists but the network State matches none of the known values.
            Model.FourG.MobileNetworkStatus mobileNetworkStatus = Model.FourG.MobileNetworkStatus.ApnNotApplication;

            // Whether any APN is in use decides whether the network state is looked at at all;
            // with no used APN the State in mobileNetStatus is ignored.
            if (allInfoResult.MobileNetworkConfigInfo.ApnInfos.Any(x => x.IsUsed))
            {
                // The first used entry wins: for APNs [a not used, b used, c used], ApnInfo
                // becomes b.
                allInfoResult.MobileNetworkConfigInfo.ApnInfo = allInfoResult.MobileNetworkConfigInfo.ApnInfos.FirstOrDefault(x => x.IsUsed);

                CheckMobileNetStatus(mobileNetStatus, allInfoResult.IsEntitySim, ref mobileNetworkStatus);
            }
            else
            {
                NLogHelper.LogInfo(LogModuleType.FourG_DeviceConfig_Connection, DeviceModel?.Sn + " 当前使用的Apn为空");
            }

            getFourGInfoAction.Invoke(mobileNetworkStatus, allInfoResult);
        }

        /// <summary>
        /// Maps the device's numeric State to a status through the ref parameter and leaves it
        /// unchanged for an unrecognised State, so the caller's starting value becomes the
        /// fallback. Example: State 1 with isEntitySim false gives SoftSimSuccess; State 0 with
        /// isEntitySim true gives EntitySimFailed; State 5 only logs.
        /// </summary>
        private void CheckMobileNetStatus(Core.Device.Control.NetWork.model.MobileNetStatus mobileNetStatus, bool isEntitySim, ref Model.FourG.MobileNetworkStatus mobileNetworkStatus)
        {
            // The SIM kind only picks between the two variants of the same outcome; the State
            // alone decides which outcome it is.
            if (mobileNetStatus.State == MOBILENETSTATUS_NORMAL)
            {
                mobileNetworkStatus = isEntitySim ? Model.FourG.MobileNetworkStatus.EntitySimSuccess : Model.FourG.MobileNetworkStatus.SoftSimSuccess;
            }
            else if (mobileNetStatus.State == MOBILENETSTATUS_ABNORMAL)
            {
                mobileNetworkStatus = isEntitySim ? Model.FourG.MobileNetworkStatus.EntitySimUnknown : Model.FourG.MobileNetworkStatus.SoftSimUnknown;
            }
            else if (mobileNetStatus.State == MOBILENETSTATUS_UNKNOWN)
            {
                mobileNetworkStatus = isEntitySim ? Model.FourG.MobileNetworkStatus.EntitySimFailed : Model.FourG.MobileNetworkStatus.SoftSimFailed;
            }
            else
            {
                // Only logged; the status passed in by reference is returned as it was.
                NLogHelper.LogInfo(LogModuleType.FourG_DeviceConfig_Connection, DeviceModel?.Sn + " 异常的4G网络状态");
            }
        }

        /// <summary>
        /// Re-reads only the network status without repeating the full chain; the caller supplies
        /// isEntitySim, usually taken from an earlier full read.
        /// </summary>
        public void GetFourGMobileNetStatus(Action<Model.FourG.MobileNetworkStatus> getFourGMobileNetStatusAction, bool isEntitySim)
        {
            if (_netWorkRepository == null)
            {
                NLogHelper.LogInfo(LogModuleType.FourG_DeviceConfig_Connection, DeviceModel?.Sn + " GetFourGInfo: _netWorkRepository == null");
                getFourGMobileNetStatusAction.Invoke(Model.FourG.MobileNetworkStatus.ReadFailed);
                return;
            }

            _netWorkRepository.GetMobileNetStatus(result =>
            {
                if (result.IsSuccess && result.Data != null)
                {
                    // Starts at ReadFailed so an unrecognised State is reported as ReadFailed
                    // here, whereas the full read reports ApnNotApplication for the same State.
                    Model.FourG.MobileNetworkStatus mobileNetworkStatus = Model.FourG.MobileNetworkStatus.ReadFailed;
                    CheckMobileNetStatus(result.Data, isEntitySim, ref mobileNetworkStatus);
                    getFourGMobileNetStatusAction.Invoke(mobileNetworkStatus);
                }
                else
                {
                    NLogHelper.LogInfo(LogModuleType.FourG_DeviceConfig_Connection, $"{DeviceModel?.Sn} GetFourGMobileNetStatus error {result.Code} {result.OriginalData} {result.OriginalMessage}");
                    getFourGMobileNetStatusAction.Invoke(Model.FourG.MobileNetworkStatus.ReadFailed);
                }
            });
        }

        /// <summary>
        /// Unlike the forwarding methods, this and the three setters after it turn the reply into a
        /// single bool, and call back with false at once when no device is selected.
        /// </summary>
        public void SetDeviceKey(string deviceKey, Action<bool> setDeviceKeyAction)
        {
            if (_netWorkRepository == null)
            {
                NLogHelper.LogInfo(LogModuleType.FourG_DeviceConfig_Connection, DeviceModel?.Sn + " SetDeviceKey: _netWorkRepository == null");
                setDeviceKeyAction.Invoke(false);
                return;
            }

            // Only the key is set on the new DeviceKeyInfo; success is judged by IsSuccess alone,
            // and Data is not looked at.
            _netWorkRepository.SetDeviceKeyInfo(new Core.Device.Control.NetWork.model.DeviceKeyInfo
            {
                DeviceKey = deviceKey
            }, result =>
            {
                if (result.IsSuccess)
                {
                    setDeviceKeyAction.Invoke(true);
                }
                else
                {
                    NLogHelper.LogInfo(LogModuleType.FourG_DeviceConfig_Connection, DeviceModel?.Sn + " SetDeviceKey error: " + result.Message);
                    setDeviceKeyAction.Invoke(false);
                }
            });
        }

        /// <summary>
        /// Sends a FlightMode object with only FlightModeEnable set and reports success or failure
        /// as a bool.
        /// </summary>
        public void SetFligthMode(bool flightModeEnable, Action<bool> setFligthModeAction)
        {
            if (_netWorkRepository == null)
            {
                NLogHelper.LogInfo(LogModuleType.FourG_DeviceConfig_Connection, DeviceModel?.Sn + " SetFligthMode: _netWorkRepository == null");
                setFligthModeAction.Invoke(false);
                return;
            }

            _netWorkRepository.SetFligthMode(new Core.Device.Control.NetWork.model.FlightMode
            {
                FlightModeEnable = flightModeEnable
            }, result =>
            {
                if (result.IsSuccess)
                {
                    setFligthModeAction.Invoke(true);
                }
                else
                {
                    NLogHelper.LogInfo(LogModuleType.FourG_DeviceConfig_Connection, DeviceModel?.Sn + " SetFligthMode error: " + result.Message);
                    setFligthModeAction.Invoke(false);
                }
            });
        }

        /// <summary>
        /// Builds a complete configuration from the caller's settings rather than changing only the
        /// values that differ, so anything not set here is sent at its default or fixed value.
        /// </summary>
        public void SetCongfiguation(MobileNetworkConfigInfo mobileNetworkConfigInfo, Action<bool> setCongfiguationAction)
        {
            if (_netWorkRepository == null)
            {
                NLogHelper.LogInfo(LogModuleType.FourG_DeviceConfig_Connection, DeviceModel?.Sn + " SetCongfiguation: _netWorkRepository == null");
                setCongfiguationAction.Invoke(false);
                return;
            }

            // The third constructor argument is always true, whatever is in
            // mobileNetworkConfigInfo.
            var basicConfiguration = new Core.Device.Control.NetWork.model.BasicConfiguration
                (mobileNetworkConfigInfo.IsMobileDataOpen, mobileNetworkConfigInfo.DataRoamingState, true);
            // The network type is always sent as Auto; the caller cannot choose it through this
            // method.
            var advancedConfiguration = new Core.Device.Control.NetWork.model.AdvancedConfiguration
            {
                NetworkType = Core.Device.Control.NetWork.model.MobileNetworkType.Auto
            };

            _netWorkRepository.SetCongfiguation(new Core.Device.Control.NetWork.model.MobileNetworkConfiguration
            {
                BasicConfiguration = basicConfiguration,
                AdvancedConfiguration = advancedConfiguration
            }, result =>
            {
                if (result.IsSuccess)
                {
                    setCongfiguationAction.Invoke(true);
                }
                else
                {
                    NLogHelper.LogInfo(LogModuleType.FourG_DeviceConfig_Connection, DeviceModel?.Sn + " SetCongfiguation error: " + result.Message);
                    setCongfiguationAction.Invoke(false);
                }
            });
        }

        /// <summary>
        /// Sends the whole APN list in one request, so the device gets the full list and not only
        /// the entries that changed.
        /// </summary>
        public void SetAPNInfo(MobileNetworkConfigInfo mobileNetworkConfigInfo, Action<bool> setAPNInfoAction)
        {
            if (_netWorkRepository == null)
            {
                NLogHelper.LogInfo(LogModuleType.FourG_DeviceConfig_Connection, DeviceModel?.Sn + " SetAPNInfo: _netWorkRepository == null");
                setAPNInfoAction.Invoke(false);
                return;
            }

            // Only the number of APN entries is written to the log before sending.
            NLogHelper.LogInfo(LogModuleType.FourG_DeviceConfig_Connection, DeviceModel?.Sn + " SetAPNInfo: count " + mobileNetworkConfigInfo.ApnInfos.Count);
            // The spread copies the entries into a new list when the request is built, so later
            // edits to ApnInfos do not change what was sent.
            _netWorkRepository.SetAPNInfo(new Core.Device.Control.NetWork.model.APNs
            {
                ApnList = [.. mobileNetworkConfigInfo.ApnInfos]
            }, result =>
            {
                if (result.IsSuccess)
                {
                    setAPNInfoAction.Invoke(true);
                }
                else
                {
                    NLogHelper.LogInfo(LogModuleType.FourG_DeviceConfig_Connection, DeviceModel?.Sn + " SetAPNInfo error: " + result.Message);
                    setAPNInfoAction.Invoke(false);
                }
            });
        }

        /// <summary>
        /// The GPS reply type comes from the WebSocket channel models, not from the NetWork control
        /// models used by the other methods.
        /// </summary>
        public void GetGPSInfo(Action<ResultData<Core.Device.WebSocketChannel.Model.Network.WSGpsInfo>> onResult)
        {
            _netWorkRepository?.GetGPSInfo(onResult);
        }

        /// <summary>
        /// The optional obj is passed on to the repository unchanged; this class never reads it.
        /// </summary>
        public void TryConnect(string ssid, string password, bool hiddenSSID, string security, Action<ResultData<object>> onResult, object? obj = null)
        {
            _netWorkRepository?.TryConnect(ssid, password, hiddenSSID, security, onResult, obj);
        }

        public void Disconnect(string ssid, Action<ResultData<object>> onResult, object? obj = null)
        {
            _netWorkRepository?.Disconnect(ssid, onResult, obj);
        }

        public void Forget(string ssid, Action<ResultData<object>> onResult, object? obj = null)
        {
            _netWorkRepository?.Forget(ssid, onResult, obj);
        }

        public void GetWifiIPConfig(Action<ResultData<WifiIPConfigInfo>> onResult)
        {
            _netWorkRepository?.GetWifiIPConfig(onResult);
        }

        public void SetWifiIPConfig(WifiIPConfigInfo wifiIPConfigInfo, Action<ResultData<WifiIPConfigInfo>> onResult)
        {
            _netWorkRepository?.SetWifiIPConfig(wifiIPConfigInfo, onResult);
        }

        public void GetWifiEnabled(Action<ResultData<WifiState>> onResult, object? obj = null)
        {
            _netWorkRepository?.GetWifiEnabled(onResult, obj);
        }

        public void SetWifiEnabled(bool enable, Action<ResultData<object>> onResult, object? obj = null)
        {
            _netWorkRepository?.SetWifiEnabled(enable, onResult, obj);
        }

        public void SetWifiApState(WiFiAPStationState wiFiApStationState, Action<ResultData<object>> onResult, object? obj = null)
        {
            _netWorkRepository?.SetWifiApState(wiFiApStationState, onResult, obj);
        }

        public void GetWifiList(Action<ResultData<WifiDescriptionList>> onResult, object? obj = null)
        {
            _netWorkRepository?.GetWifiList(onResult, obj);
        }

        /// <summary>
        /// The only synchronous call here; it returns null when no device is selected, so callers
        /// must tell that apart from a failed reply.
        /// </summary>
        public ResultData<WifiDescriptionList>? GetWifiListSync()
        {
            return _netWorkRepository?.GetWifiListSync();
        }

        public void GetNetDetectionInfo(Action<ResultData<Core.Device.Control.NetWork.model.NetworkDetection>> onResult)
        {
            _netWorkRepository?.GetNetDetectionInfo(onResult);
        }

        /// <summary>
        /// The same reply type is used for the request and the callback, and the reply is passed to
        /// onResult without being checked here.
        /// </summary>
        public void SetNetDetectionInfo(Core.Device.Control.NetWork.model.NetworkDetection networkDetection, Action<ResultData<Core.Device.Control.NetWork.model.NetworkDetection>> onResult)
        {
            _netWorkRepository?.SetNetDetectionInfo(networkDetection, onResult);
        }
    }
}
