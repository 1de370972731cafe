using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Brireria.Base.Utils.Helper.Office
{
    /// <summary>
    /// 读取剪贴板上的增强型图元文件（CF_ENHMETAFILE）
    /// </summary>
    public static class ClipboardMetafileHelper
    {
        private const uint CF_ENHMETAFILE = 14;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool OpenClipboard(IntPtr hWndNewOwner);

        [DllImport("user32.dll")]
        private static extern bool CloseClipboard();

        [DllImport("user32.dll")]
        private static extern IntPtr GetClipboardData(uint uFormat);

        [DllImport("gdi32.dll")]
        private static extern IntPtr CopyEnhMetaFile(IntPtr hemfSrc, string lpszFile);

        /// <summary>
        /// 取剪贴板上图元文件的副本；剪贴板打不开或没有图元文件时返回 null
        /// </summary>
        /// <param name="hWnd">打开剪贴板的窗口句柄，可为 IntPtr.Zero</param>
        public static Metafile GetEnhMetafileOnClipboard(IntPtr hWnd)
        {
            if (!OpenClipboard(hWnd))
            {
                return null;
            }
            try
            {
                IntPtr handle = GetClipboardData(CF_ENHMETAFILE);
                if (handle == IntPtr.Zero)
                {
                    return null;
                }
                // The clipboard keeps its own handle, so a copy is handed to the Metafile, which
                // deletes it on dispose.
                IntPtr copy = CopyEnhMetaFile(handle, null);
                return copy == IntPtr.Zero ? null : new Metafile(copy, true);
            }
            finally
            {
                CloseClipboard();
            }
        }
    }
}
