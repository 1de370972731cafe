using System.Runtime.InteropServices;

namespace Brireria.Base.Network.JtSdk
{
    /// <summary>
    /// P/Invoke into the JT traffic terminal SDK (native JtSdk library, shipped beside the
    /// program on Windows). Strings go in as UTF-8 bytes and come back as UTF-8 pointers owned by
    /// the SDK.
    /// </summary>
    internal static class JtSdkDll
    {
        private const string JtSdkLib = "JtSdk";

        [DllImport(JtSdkLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetDeviceVersion(byte[] ip, int port);

        [DllImport(JtSdkLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr SendPlayList(byte[] ip, int port, int id, byte[] context);
    }
}
