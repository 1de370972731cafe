/*
 * Declares the calls for reading and writing external device settings such as sensor lists, sensor
 * paths, update config, RF info and LoRa support; every call returns void and hands its outcome to
 * an onResult callback wrapped in ResultData.
 */
using Brireria.Core.Device.Control.TimeManager.Model;
using brireria.Core.Device.Model.Protocol;
using Brireria.Core.Device.Control.ExternalDevice.Model;

namespace brireria.Core.Device.Control.ExternalDevice
{
    public interface IExternalDeviceRepository
    {
        void GetMFNSensorInfo(Action<ResultData<List<MFNSensorList>>> onResult);

        void IsSupportLora(Action<ResultData<LoraInfo>> onResult);

        void GetRFInfo(Action<ResultData<RFManageInfo>> onResult);
        /// <summary>
        /// The callback is typed ResultData&lt;object&gt;, so callers get no RFManageInfo back,
        /// unlike SetSensorInfo, which returns a SensorList.
        /// </summary>
        void SetRFInfo(RFManageInfo reqData, Action<ResultData<object>> onResult);

        void GetSensorInfo(Action<ResultData<SensorList>> onResult);

        void SetSensorInfo(SensorList reqData, Action<ResultData<SensorList>> onResult);

        void GetSensorPath(Action<ResultData<SensorCheckPath>> onResult);

        void SetSensorUpdateConfig(SensorUpdateConfig reqData, Action<ResultData<SensorUpdateConfig>> onResult);
    }
}
