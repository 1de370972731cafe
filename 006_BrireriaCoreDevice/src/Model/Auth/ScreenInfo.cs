namespace brireria.Core.Device.Model.Auth
{
    /// <summary>
    /// These public fields with no attributes serialize under their lowercase field names; this
    /// class matches the key set of UserRegisterAddress.
    /// </summary>
    public class RegisterAddress
    {
        /// <summary>
        /// 国家
        /// </summary>
        public string country;
        /// <summary>
        /// 省份
        /// </summary>
        public string province;
        /// <summary>
        /// 城市
        /// </summary>
        public string city;
        /// <summary>
        /// 乡
        /// </summary>
        public string county;
        /// <summary>
        /// 街道
        /// </summary>
        public string address;
    }

    /// <summary>
    /// 屏幕个性信息
    /// </summary>
    public class ScreenInfo
    {
        /// <summary>
        /// 屏幕别名
        /// </summary>
        public string aliasName;
        /// <summary>
        /// 注册地址
        /// </summary>
        public RegisterAddress registerAddress;

        /// <summary>
        /// Both arguments are stored as given; a null address is kept as null.
        /// </summary>
        public ScreenInfo(string aliasName, RegisterAddress rAddress)
        {
            this.aliasName = aliasName;
            this.registerAddress = rAddress;
        }
    }
}
