namespace Brireria.Core.Device.Model.JTTraffic
{
    /// <summary>
    /// 加密
    /// </summary>
    public class Encryption
    {
        /// <summary>
        /// 加密控制：0关闭密码 1开启密码 2修改密码
        /// </summary>
        public byte Encry { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        public string Password { get; set; } = string.Empty;
        /// <summary>
        /// 密钥
        /// </summary>
        public string PasswordKey { get; set; } = string.Empty;
        /// <summary>
        /// 旧密钥
        /// </summary>
        public string OldPasswordKey { get; set; } = string.Empty;
    }
}
