/*
 * Carries an optional set of device changes. Every constructor argument defaults to null, and the
 * read-only properties return exactly what was passed in. Only the two connection flags can be
 * assigned after construction.
 */
using brireria.Core.Device.Model.Auth;

namespace brireria.Core.Device.Model.Device
{
    public class DeviceUpdateModel
    {
        private DeviceStatus? deviceStatus;
        private string? token;
        private string? user;
        private string? password;
        private bool? autologin;
        private SupportedFunctionConfig? sfConfigInfo;
        private FirmwareVersionInfo? firmwareVersionInfo;

        /// <summary>
        /// Named arguments let a caller supply just the parts it has; for example, new
        /// DeviceUpdateModel(Status: s) leaves the other six values null.
        /// </summary>
        public DeviceUpdateModel(DeviceStatus? Status = null, string? Token = null, string? User = null, string? Password = null, bool? Autologin = null, SupportedFunctionConfig? sfConfigInfo = null, FirmwareVersionInfo? firmwareVersionInfo = null)
        {
            this.deviceStatus = Status;
            this.token = Token;
            this.user = User;
            this.password = Password;
            this.autologin = Autologin;
            this.sfConfigInfo = sfConfigInfo;
            this.firmwareVersionInfo = firmwareVersionInfo;
        }
        public DeviceStatus? DeviceStatus
        {
            get => deviceStatus;
        }
        public string? Token
        {
            get => token;
        }
        public string? User
        {
            get => user;
        }
        public string? Password
        {
            get => password;
        }
        public bool? AutoLogin
        {
            get => autologin;
        }
        public SupportedFunctionConfig? SfConfigInfo
        {
            get => sfConfigInfo;
        }

        public FirmwareVersionInfo? FirmwareVersionInfo
        {
            get => firmwareVersionInfo;
        }

        /// <summary>
        /// Set outside the constructor and null until assigned. Null and false are distinct states
        /// for whoever reads these two flags.
        /// </summary>
        public bool? IsBizLogicConnected { get; set; }

        public bool? IsSyssetConnected { get; set; }
    }
}
