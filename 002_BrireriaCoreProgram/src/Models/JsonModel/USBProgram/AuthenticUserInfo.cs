/*
 * Holds one user credential entry for JSON, pairing a name and password with an identifier string.
 * It has no logic of its own.
 */
using Newtonsoft.Json;

namespace Brireria.Core.Program.Models.JsonModel.USBProgram
{
    public class AuthenticUserInfo
    {
        /// <summary>
        /// 用户名(AuthenticUser)
        /// </summary>
        [JsonProperty("username")]
        public string UserName { get; set; }


        /// <summary>
        /// 密码(AuthenticUser)
        /// </summary>
        [JsonProperty("password")]
        public string PassWord { get; set; }


        /// <summary>
        /// 文件标识 MD5(username+password)
        /// </summary>
        [JsonProperty("identifier")]
        public string Identifier { get; set; }
    }
}
