/*
 * Result codes carried by ResultData. Zero means success, and negative values identify failures
 * such as an offline device, a missing login, a request error, a timeout, file errors, a missing
 * repository or an unsupported operation.
 */
namespace brireria.Core.Device.Model.Protocol
{
    public interface ResultDataCode
    {
        public const int SUCCESS_CODE = 0;
        public const int ERROR_DEVICE_OFFLINE = -998;
        public const int ERROR_DEVICE_ONLINE_NOTLOGIN = -999;
        public const int ERROR_TIMEOUT = -1004;
        public const int ERROR_REQUEST = -1002;
        public const int ERROR_FILW_WRITE_EXCEPTION = -1005;
        public const int ERROR_REMOTE_FILE_NOT_FOUND_EXCEPTION = -1006;
        public const int ERROR_REPOSITORY_ISNULL = -2001;
        public const int ERROR_UNSUPPORT = -2002;
    }


}
