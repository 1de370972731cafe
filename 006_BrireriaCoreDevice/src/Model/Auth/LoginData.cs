/*
 * Plain data carriers for the login exchange, visible only inside this assembly. LoginRequestData
 * is filled entirely by its constructor, while LoginResponseData and the two failure classes only
 * have settable members for parsed replies. None of them uses JsonProperty, so the lower-case
 * member names are the JSON keys exactly as written.
 */
using brireria.Core.Device.Model.Publish;

namespace brireria.Core.Device.Model.Auth
{
    /// <summary>
    /// 请求登录的数据类
    /// </summary>
    class LoginRequestData
    {
        public string sn { get; set; }
        public string username { get; set; }
        public string password { get; set; }
        public string clientId { get; set; }
        public string clientName { get; set; }
        public int loginType { get; set; }
        public Source source { get; set; }

        /// <summary>
        /// clientId and clientName are optional and stay null when omitted. The serial,
        /// credentials, loginType and source must always be passed positionally.
        /// </summary>
        public LoginRequestData(string sn, string username, string password, int loginType, Source source, string clientId = null, string clientName = null)
        {
            this.sn = sn;
            this.username = username;
            this.password = password;
            this.clientId = clientId;
            this.clientName = clientName;
            this.loginType = loginType;
            this.source = source;
        }
    }

    /// <summary>
    /// 返回登录的数据类
    /// </summary>
    class LoginResponseData
    {
        /// <summary>
        /// validition carries the login result and logined carries the screen's online state, so a
        /// successful login and an online screen are two separate checks.
        /// </summary>
        public string sn { get; set; }
        public string username { get; set; }
        public string password { get; set; }

        /// <summary>
        /// 是否登录成功（true：登录成功；false：登录失败）
        /// </summary>
        public bool validition { get; set; }

        /// <summary>
        /// 屏幕在线状态
        /// </summary>
        public bool logined { get; set; }

        /// <summary>
        /// 已登录用户名
        /// </summary>
        public string[] loginedUsernames;

        /// <summary>
        /// 加密串
        /// 这个字段可以用作防连接超时功能（基础违规类、用得不多），目前Web页面已经去掉这个参数
        /// </summary>
        public string encrypt { get; set; }

        /// <summary>
        /// token 
        /// 用于登录信息
        /// </summary>
        public string token { get; set; }
    }

    /// <summary>
    /// 防爆屏登录返回失败的信息
    /// </summary>
    class ExplosionProofLoginData
    {
        /// <summary>
        /// Remaining time returned with a failed login. The member name is used as the JSON key as
        /// it stands.
        /// </summary>
        public int mRemainTime { get; set; }
        public string errorDiscription { get; set; }
    }

    class PasswordFailData
    {
        /// <summary>
        /// 加密串
        /// </summary>
        public string encrypt { get; set; }
    }
}
