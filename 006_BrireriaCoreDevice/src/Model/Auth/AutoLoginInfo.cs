/*
 * Holds whether to log in automatically and the default password to use.
 */
namespace Brireria.Core.Device.Model.Auth
{
    public class AutoLoginInfo
    {
        public bool IsAutoLogin { get; set; }

        public string DefaultPwd { get; set; }
    }
}
