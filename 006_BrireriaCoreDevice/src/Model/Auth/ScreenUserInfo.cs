/*
 * Maps a screen's alias and its registration address to JSON. Each value sits in a backing field
 * behind a property, and the property's JsonProperty attribute fixes the wire key.
 */
using Newtonsoft.Json;

namespace brireria.Core.Device.Model.Auth
{
    /// <summary>
    /// 屏幕用户个性信息
    /// </summary>
    public class ScreenUserInfo
    {
        /// <summary>
        /// Chains to the two-argument constructor, so a new instance starts with alias "led-screen"
        /// and no address. Newtonsoft uses this parameterless constructor, so any JSON value then
        /// overwrites these starting values.
        /// </summary>
        public ScreenUserInfo() : this("led-screen", null)
        {

        }

        /// <summary>
        /// Stores both arguments as given, with no check for null or empty values.
        /// </summary>
        public ScreenUserInfo(string aliasName, UserRegisterAddress rAddress)
        {
            this._aliasName = aliasName;
            this._userRegisterAddress = rAddress;
        }

        private string _aliasName;
        /// <summary>
        /// 屏幕别名
        /// </summary>
        [JsonProperty("aliasName")]
        public string AliasName
        {
            get { return _aliasName; }
            set { _aliasName = value; }
        }

        /// <summary>
        /// The property name differs from its key: it is read and written as "registerAddress", the
        /// same key FirmwareVersionInfo uses for a plain string, but here it holds a nested object.
        /// </summary>
        private UserRegisterAddress _userRegisterAddress;
        /// <summary>
        /// 注册地址
        /// </summary>
        [JsonProperty("registerAddress")]
        public UserRegisterAddress UserRegisterAddress
        {
            get { return _userRegisterAddress; }
            set { _userRegisterAddress = value; }
        }
    }

    /// <summary>
    /// 屏幕用户注册地址
    /// </summary>
    public class UserRegisterAddress
    {
        /// <summary>
        /// Five address parts follow, each an independent string under its own key; none is
        /// required, and each is null when absent.
        /// </summary>
        private string _country;
        /// <summary>
        /// 国家
        /// </summary>
        [JsonProperty("country")]
        public string Country
        {
            get { return _country; }
            set { _country = value; }
        }

        private string _province;
        /// <summary>
        /// 省份
        /// </summary>
        [JsonProperty("province")]
        public string Province
        {
            get { return _province; }
            set { _province = value; }
        }

        private string _city;
        /// <summary>
        /// 城市
        /// </summary>
        [JsonProperty("city")]
        public string City
        {
            get { return _city; }
            set { _city = value; }
        }

        private string _county;
        /// <summary>
        /// 乡
        /// </summary>
        [JsonProperty("county")]
        public string County
        {
            get { return _county; }
            set { _county = value; }
        }

        private string _address;
        /// <summary>
        /// 街道
        /// </summary>
        [JsonProperty("address")]
        public string Address
        {
            get { return _address; }
            set { _address = value; }
        }
    }
}
