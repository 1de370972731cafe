/*
 * Describes one device's hardware identity for display and JSON exchange: status code, MAC
 * address, name and serial number. Every setter goes through SetProperty from ViewModelBase, and
 * DataContract limits Json.NET to the four JsonProperty members.
 */
using System.Runtime.Serialization;
using Brireria.Base.Uitls.Models;
using Newtonsoft.Json;

namespace Brireria.Core.Device.Control.TimeManager.Model
{
    [DataContract]
    public class HardwareInfo : ViewModelBase
    {
        /// <summary>
        /// An integer code with no named values here; it reads 0 before any assignment or JSON
        /// read.
        /// </summary>
        private int _statusCode;
        private string _mac;
        private string _name;
        /// <summary>
        /// The string fields start null, not empty, until they are set.
        /// </summary>
        private string _sn;


        /// <summary>
        /// 设备状态
        /// </summary>
        [JsonProperty("statusCode")]
        public int StatusCode
        {
            get { return _statusCode; }
            set
            {
                SetProperty(ref _statusCode, value);
            }
        }

        /// <summary>
        /// mac地址
        /// </summary>
        [JsonProperty("mac")]
        public string Mac
        {
            get { return _mac; }
            set
            {
                SetProperty(ref _mac, value);
            }
        }

        /// <summary>
        /// 设备名称
        /// </summary>
        [JsonProperty("name")]
        public string Name
        {
            get { return _name; }
            set
            {
                SetProperty(ref _name, value);
            }
        }

        /// <summary>
        /// 设备sn
        /// </summary>
        [JsonProperty("sn")]
        public string Sn
        {
            get { return _sn; }
            set
            {
                SetProperty(ref _sn, value);
            }
        }
    }
}
