/*
 * Models sensor readings read from JSON and grouped by connection and port index. MFNSensor
 * derives from ViewModelBase, so changes to DeviceType and Data raise property-change
 * notifications for bound views. DeviceIndex is a plain property that notifies nothing.
 */
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;

namespace Brireria.Core.Device.Control.ExternalDevice.Model
{
    public class MFNSensorList
    {
        public MFNSensorList()
        {
            // Starts as an empty collection so callers can add items before any JSON arrives; the
            // property stays nullable, so a JSON null can replace it.
            SensorData = new ObservableCollection<MFNSensor>();
        }
        /// <summary>
        /// 连接编号
        /// </summary>
        [JsonProperty("connectIndex")]
        public int ConnectIndex { get; set; }
        /// <summary>
        /// 端口编号
        /// </summary>
        [JsonProperty("portIndex")]
        public int PortIndex { get; set; }

        /// <summary>
        /// 传感器数据列表
        /// </summary>
        [JsonProperty("sensorData")]
        public ObservableCollection<MFNSensor>? SensorData { get; set; }


    }

    public class MFNSensor : ViewModelBase
    {
        /// <summary>
        /// 通道编号
        /// </summary>
        [JsonProperty("deviceIndex")]
        public int DeviceIndex { get; set; }

        public int _deviceType;
        /// <summary>
        /// Writes the backing field directly, so no PropertyChanged is raised and bound views keep
        /// showing the old type until something else refreshes them.
        /// </summary>
        public void SetDeviceType(int deviceType)
        {
            _deviceType = deviceType;
        }
        /// <summary>
        /// 设备类型
        /// </summary>
        [JsonProperty("deviceType")]
        public int DeviceType
        {
            get { return _deviceType; }
            set
            {
                _deviceType = value;
                RaisePropertyChanged(nameof(DeviceType));
            } 
        }

        public double _data;
        /// <summary>
        /// 数据状态[1-触发/0-未触发]
        /// </summary>
        [JsonProperty("data")]
        public double Data
        {
            set
            {
                SetProperty(ref _data, value, true);
            }
            get
            {
                return _data;
            }
        }


    }
}
