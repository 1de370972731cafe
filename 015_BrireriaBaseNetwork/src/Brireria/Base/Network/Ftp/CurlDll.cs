using System.Runtime.InteropServices;
using System.Text;

namespace Brireria.Base.Network.Ftp
{
    /// <summary>
    /// P/Invoke into libcurl's easy interface: libcurl.dll on Windows, Debian's libcurl4
    /// (libcurl.so.4) on Linux. Callbacks handed to libcurl must be kept alive by the caller for
    /// as long as the handle may call them.
    /// </summary>
    public static class CurlDll
    {
        private const string LibCurl = "libcurl";

        /// <summary>
        /// ErrorBuffer arrays, pinned while their handle may still write into them.
        /// </summary>
        private static readonly Dictionary<IntPtr, GCHandle> ErrorBuffers = new();

        static CurlDll()
        {
            // Probing for "libcurl" finds libcurl.dll on Windows, but on Linux only libcurl.so,
            // which comes with the -dev package; the runtime package has just libcurl.so.4.
            NativeLibrary.SetDllImportResolver(typeof(CurlDll).Assembly, (name, assembly, searchPath) =>
                name == LibCurl && !OperatingSystem.IsWindows() && NativeLibrary.TryLoad("libcurl.so.4", out IntPtr handle) ? handle : IntPtr.Zero);
        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate long _CurlDataCallback(IntPtr ptr, int sz, int nmemb, IntPtr userdata);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate long _CurlGenericCallback(IntPtr buffer, int size, int nmemb, IntPtr userdata);

        /// <summary>
        /// CURLOPT_XFERINFOFUNCTION: totals and counts as curl_off_t; non-zero aborts.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int _CurlProgressCallback(IntPtr extraData, long dlTotal, long dlNow, long ulTotal, long ulNow);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int _CurlDebugCallback(IntPtr curl, int infoType, [MarshalAs(UnmanagedType.LPUTF8Str)] string message, int size, IntPtr userData);

        [DllImport(LibCurl, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr curl_easy_init();

        [DllImport(LibCurl, CallingConvention = CallingConvention.Cdecl)]
        public static extern CurlCode curl_easy_perform(IntPtr curl);

        [DllImport(LibCurl, EntryPoint = "curl_easy_cleanup", CallingConvention = CallingConvention.Cdecl)]
        private static extern void curl_easy_cleanup_native(IntPtr curl);

        public static void curl_easy_cleanup(IntPtr curl)
        {
            curl_easy_cleanup_native(curl);
            lock (ErrorBuffers)
            {
                if (ErrorBuffers.Remove(curl, out GCHandle pinned))
                {
                    pinned.Free();
                }
            }
        }

        [DllImport(LibCurl, CallingConvention = CallingConvention.Cdecl)]
        public static extern CurlCode curl_easy_setopt(IntPtr curl, CurlOption option, long value);

        [DllImport(LibCurl, CallingConvention = CallingConvention.Cdecl)]
        public static extern CurlCode curl_easy_setopt(IntPtr curl, CurlOption option, IntPtr value);

        /// <summary>
        /// libcurl copies string options, so the marshalled copy may go once the call returns.
        /// </summary>
        [DllImport(LibCurl, CallingConvention = CallingConvention.Cdecl)]
        public static extern CurlCode curl_easy_setopt(IntPtr curl, CurlOption option, [MarshalAs(UnmanagedType.LPUTF8Str)] string value);

        [DllImport(LibCurl, CallingConvention = CallingConvention.Cdecl)]
        public static extern CurlCode curl_easy_setopt(IntPtr curl, CurlOption option, _CurlDataCallback value);

        [DllImport(LibCurl, CallingConvention = CallingConvention.Cdecl)]
        public static extern CurlCode curl_easy_setopt(IntPtr curl, CurlOption option, _CurlGenericCallback value);

        [DllImport(LibCurl, CallingConvention = CallingConvention.Cdecl)]
        public static extern CurlCode curl_easy_setopt(IntPtr curl, CurlOption option, _CurlProgressCallback value);

        [DllImport(LibCurl, CallingConvention = CallingConvention.Cdecl)]
        public static extern CurlCode curl_easy_setopt(IntPtr curl, CurlOption option, _CurlDebugCallback value);

        public static CurlCode curl_easy_setopt(IntPtr curl, CurlOption option, bool value)
        {
            return curl_easy_setopt(curl, option, value ? 1L : 0L);
        }

        /// <summary>
        /// Text arrives as UTF-8 bytes, with or without a closing 0, and goes on as a string. An
        /// ErrorBuffer is pinned instead, since libcurl writes into it during later transfers.
        /// </summary>
        public static CurlCode curl_easy_setopt(IntPtr curl, CurlOption option, byte[] value)
        {
            if (option != CurlOption.ErrorBuffer)
            {
                return curl_easy_setopt(curl, option, Encoding.UTF8.GetString(value).TrimEnd('\0'));
            }
            lock (ErrorBuffers)
            {
                if (ErrorBuffers.Remove(curl, out GCHandle old))
                {
                    old.Free();
                }
                GCHandle pinned = GCHandle.Alloc(value, GCHandleType.Pinned);
                ErrorBuffers[curl] = pinned;
                return curl_easy_setopt(curl, option, pinned.AddrOfPinnedObject());
            }
        }

        [DllImport(LibCurl, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr curl_slist_append(IntPtr list, [MarshalAs(UnmanagedType.LPUTF8Str)] string value);

        /// <summary>
        /// Appends a command (UTF-8, optionally 0-terminated) and returns the list's new head.
        /// </summary>
        public static IntPtr curl_slist_append(IntPtr list, byte[] value)
        {
            return curl_slist_append(list, Encoding.UTF8.GetString(value).TrimEnd('\0'));
        }

        [DllImport(LibCurl, CallingConvention = CallingConvention.Cdecl)]
        public static extern void curl_slist_free_all(IntPtr list);
    }
}
