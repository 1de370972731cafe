/*
 * Describes sensor data exchanged with the device. Sensor entries raise property-change
 * notifications through ViewModelBase for Connected, PreviewUnit and PreviewValue, and SensorList
 * wraps them. SensorUpdateConfig describes an upgrade package by path and MD5, and SensorCheckPath
 * carries a path-check request; SensorList and these two derive from WSBaseData from the WebSocket
 * namespace. Constructors seed strings with "" and collections with empty instances, so fresh
 * objects hold no null there before JSON fills them.
 */
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Brireria.Base.Network.WebSocket;
using Brireria.Base.Uitls.Models;

namespace Brireria.Core.Device.Control.ExternalDevice.Model
{
    /// <summary>
    /// 传感器
    /// </summary>
    public class Sensor : ViewModelBase
    {
        public Sensor()
        {
            // PreviewValue is assigned through its notifying setter, so SetProperty already runs
            // during construction; VendorAliasName is a plain property.
            PreviewValue = "";
            VendorAliasName = "";
        }
        /// <summary>
        /// 波特率:0-2400位、1-4800位、2-9600位、3-19200位、4-38400位、5-43000位、6-56000位、7-57600位、8-115200位
        /// </summary>
        [JsonProperty("baudRate")]
        public int BaudRate { get; set; }

        private bool _connected;
        /// <summary>
        /// 是否连接（0-否 1-是）
        /// </summary>
        [JsonProperty("connected")]
        public bool Connected
        {
            get => _connected;
            set
            {
                SetProperty(ref _connected, value, true);
            }
        }

        /// <summary>
        /// 功能类型
        /// </summary>
        [JsonProperty("functionId")]
        public int FunctionId { get; set; }

        private int _previewUnit;
        /// <summary>
        /// 数据协议单位：多为-数字表示比如 单位为二进制，表示0-一进制/1-二进制/2-八进制/3-十进制/4-十六进制/5-度；单位为字符类型，表示0-DBa/1-摄氏度/2-开尔文/3-百分比/4-空；
        /// </summary>
        [JsonProperty("previewUnit")]
        public int PreviewUnit
        {
            get => _previewUnit;
            set
            {
                SetProperty(ref _previewUnit, value, true);
            }
        }


        /// <summary>
        /// Non-nullable; the constructor gives it "" until a value arrives as text.
        /// </summary>
        private string _previewValue;
        /// <summary>
        /// 值
        /// </summary>
        [JsonProperty("previewValue")]
        public string PreviewValue
        {
            get => _previewValue;
            set
            {
                SetProperty(ref _previewValue, value, true);
            }
        }

        /// <summary>
        /// 通道编号
        /// </summary>
        [JsonProperty("sensorId")]
        public int SensorId { get; set; }

        /// <summary>
        /// 厂商
        /// </summary>
        [JsonProperty("vendor")]
        public int Vendor { get; set; }

        /// <summary>
        /// vendorAliasName  别名
        /// </summary>
        [JsonProperty("vendorAliasName")]
        public string VendorAliasName { get; set; }
    }

    /// <summary>
    /// 传感器列表
    /// </summary>
    public class SensorList : WSBaseData
    {
        public SensorList()
        {
            // An empty collection, not null, so an instance built in code can be enumerated at
            // once; the property is nullable, so a JSON null can still replace it.
            Sensors = new ObservableCollection<Sensor>();
        }
        /// <summary>
        /// 传感器数据列表
        /// </summary>
        [JsonProperty("sensorInfos")]
        public ObservableCollection<Sensor>? Sensors { get; set; }
    }

    /// <summary>
    /// 传感器升级包配置对象
    /// </summary>
    public class SensorUpdateConfig : WSBaseData
    {
        public SensorUpdateConfig()
        {
            // Both start empty; the MD5 is only stored here and not checked against the file.
            FilePath = "";
            Md5 = "";
        }

        /// <summary>
        /// 升级包存放路径
        /// </summary>
        [JsonProperty("filePath")]
        public string FilePath { get; set; }

        /// <summary>
        /// 升级包md5值
        /// </summary>
        [JsonProperty("md5")]
        public string Md5 { get; set; }
    }

    /// <summary>
    /// 判断路径是否存在
    /// </summary>
    public class SensorCheckPath : WSBaseData
    {
        public SensorCheckPath()
        {
            // Empty until the caller sets the directory to check.
            SensorDir = "";
        }

        /// <summary>
        /// 路径
        /// </summary>
        [JsonProperty("sensorDir")]
        public string SensorDir { get; set; }
       
    }
}
