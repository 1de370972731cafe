/*
 * Reads the horizontal DPI of the screen through a GDI+ Graphics for the desktop handle, never
 * returning below 96.
 */
using System.Drawing;
using Brireria.Base.Log;

namespace Brireria.Base.Utils.Helper;

public static class ScreenDpiHelper
{
    /// <summary>
    /// 获取屏幕dpi缩放比例
    /// </summary>
    /// <returns></returns>
    public static double GetDpi()
    {
        try
        {
            using var g = Graphics.FromHwnd(IntPtr.Zero);
            // The result is DPI, not a ratio: 144 is 1.5 times 96.
            var dpi = g.DpiX > 96 ? g.DpiX : 96;
            NLogHelper.LogInfo($"当前dpi为{dpi}");
            return dpi;
        }
        catch (Exception ex)
        {
            NLogHelper.LogError("dpi获取失败", ex);
            return 96.0;
        }
    }
}
