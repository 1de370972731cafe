/*
 * Calls native JtSdkDll functions, passing strings as null-terminated UTF-8 byte arrays and
 * reading the reply back from a UTF-8 string pointer, then reduces each reply to a JtSdkResult;
 * blank inputs fail before any native call.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Brireria.Base.Network.JtSdk
{
	public static class JtSdkWrapper
	{
		public static JtSdkResult GetDeviceVersion(string ipStr, int port, out string deviceVersion)
		{
            // Assigned first so the out value is set even on the early return.
            deviceVersion = string.Empty;

            if (string.IsNullOrWhiteSpace(ipStr))
            {
                return JtSdkResult.Error;
            }

            // UTF-8 GetBytes adds no terminator, so "\0" is appended to form a C-style string.
            var ptr = JtSdkDll.GetDeviceVersion(Encoding.UTF8.GetBytes(ipStr + "\0"), port);
            deviceVersion = Marshal.PtrToStringUTF8(ptr);
            // A null or blank reply from the native side is treated as failure.
            if (string.IsNullOrWhiteSpace(deviceVersion))
            {
                return JtSdkResult.Error;
            }

            return JtSdkResult.Success;
        }

        public static JtSdkResult SendPlayList(string ipStr, int port, int id, string context)
        {
			if(string.IsNullOrWhiteSpace(ipStr) || string.IsNullOrWhiteSpace(context))
			{
				return JtSdkResult.Error;
			}

            var ptr = JtSdkDll.SendPlayList(Encoding.UTF8.GetBytes(ipStr + "\0"), port, id, Encoding.UTF8.GetBytes(context + "\0"));
            var result = Marshal.PtrToStringUTF8(ptr);

            // Only a blank reply or the exact text "failed" is an error; any other reply counts as
            // success.
            if (string.IsNullOrWhiteSpace(result) || result == "failed")
            {
                return JtSdkResult.Error;
            }

            return JtSdkResult.Success;
        }
	}

}
