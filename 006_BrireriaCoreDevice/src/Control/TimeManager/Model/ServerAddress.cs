/*
 * Represents one selectable time server: a display name, a URL, the owning device serial and flags
 * for user-defined and enabled. Name falls back to Url when no name is set. Only Name and Url
 * carry JSON names; the other three public properties serialize under their C# names, because the
 * class has no DataContract.
 */
using Brireria.Base.Uitls.Models;
using Newtonsoft.Json;

namespace Brireria.Core.Device.Control.TimeManager.Model
{
    public class ServerAddress : ViewModelBase
    {
        private string _name;
        private string _url;
        private string _deviceSN;
        private bool _isUserDefined;
        /// <summary>
        /// Both constructors leave this initializer in effect, so new entries start enabled.
        /// </summary>
        private bool _isEnabled = true;

        public ServerAddress()
        {
        }

        public ServerAddress(string name, string url, bool isUserDefined = false)
        {
            _name = name;
            _url = url;
            _isUserDefined = isUserDefined;
        }

        /// <summary>
        /// 名称
        /// </summary>
        [JsonProperty("label")]
        public string Name
        {
            get
            {
                // A null or empty name yields Url instead; for example name "" with url "srv1"
                // returns "srv1", and serializing the label key writes the same value.
                if (!string.IsNullOrEmpty(_name))
                    return _name;
                else
                    return Url;
            }
            set
            {
                SetProperty(ref _name, value);
            }
        }

        /// <summary>
        /// 服务器地址
        /// </summary>
        [JsonProperty("node")]
        public string Url
        {
            get { return _url; }
            set { SetProperty(ref _url, value); }
        }

        /// <summary>
        /// 设备SN
        /// </summary>
        public string DeviceSN
        {
            get { return _deviceSN; }
            set
            {
                SetProperty(ref _deviceSN, value);
            }
        }

        /// <summary>
        /// 是否用户自定义的服务器
        /// </summary>
        public bool IsUserDefined
        {
            get { return _isUserDefined; }
            set
            {
                SetProperty(ref _isUserDefined, value);
            }
        }

        /// <summary>
        /// 是否启用
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                SetProperty(ref _isEnabled, value);
            }
        }
    }
}
