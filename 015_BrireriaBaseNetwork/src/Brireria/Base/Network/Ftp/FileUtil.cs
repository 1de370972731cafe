using System.IO;
using System.Runtime.InteropServices;

namespace Brireria.Base.Network.Ftp
{
    /// <summary>
    /// C-style file calls for the libcurl read and write callbacks. The handle is a GCHandle to a
    /// FileStream; libcurl only hands it back to the callbacks as their user data.
    /// </summary>
    public static class FileUtil
    {
        /// <summary>
        /// Mode "wb" creates or truncates, any other mode opens for reading; IntPtr.Zero when the
        /// file cannot be opened.
        /// </summary>
        public static IntPtr fopen(string path, string mode)
        {
            try
            {
                FileStream stream = mode.StartsWith('w')
                    ? new FileStream(path, FileMode.Create, FileAccess.Write)
                    : new FileStream(path, FileMode.Open, FileAccess.Read);
                return GCHandle.ToIntPtr(GCHandle.Alloc(stream));
            }
            catch (Exception)
            {
                return IntPtr.Zero;
            }
        }

        /// <summary>
        /// Fills the native buffer and returns the number of whole items read; 0 at end of file.
        /// </summary>
        public static int fread(IntPtr buffer, int size, int nmemb, IntPtr stream)
        {
            byte[] data = new byte[size * nmemb];
            int read = ((FileStream)GCHandle.FromIntPtr(stream).Target).ReadAtLeast(data, data.Length, false);
            Marshal.Copy(data, 0, buffer, read);
            return size == 0 ? 0 : read / size;
        }

        /// <summary>
        /// A zero handle (no file set) takes nothing.
        /// </summary>
        public static int fwrite(IntPtr buffer, int size, int nmemb, IntPtr stream)
        {
            if (stream == IntPtr.Zero) return 0;
            byte[] data = new byte[size * nmemb];
            Marshal.Copy(buffer, data, 0, data.Length);
            ((FileStream)GCHandle.FromIntPtr(stream).Target).Write(data, 0, data.Length);
            return nmemb;
        }

        public static int fclose(IntPtr stream)
        {
            GCHandle handle = GCHandle.FromIntPtr(stream);
            ((FileStream)handle.Target).Dispose();
            handle.Free();
            return 0;
        }
    }
}
