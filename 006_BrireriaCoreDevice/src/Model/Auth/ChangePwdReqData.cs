/*
 * Request body for a password change: the constructor fills all three values, and Newtonsoft.Json
 * writes each one under its JsonProperty key.
 */
using Newtonsoft.Json;

namespace brireria.Core.Device.Model.Auth
{
    public class ChangePwdReqData
    {
        [JsonProperty("username")]
        public string Username { get; set; }

        /// <summary>
        /// The old password is sent under the key "password".
        /// </summary>
        [JsonProperty("password")]
        public string OldPassword { get; set; }

        [JsonProperty("newPassword")]
        public string NewPassword { get; set; }

        public ChangePwdReqData(string username, string oldPassword, string newPassword)
        {
            Username = username;
            OldPassword = oldPassword;
            NewPassword = newPassword;
        }
    }
}
