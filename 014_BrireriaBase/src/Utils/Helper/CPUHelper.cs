/*
 * Reads hardware identifiers through WMI: the ProcessorId of the first Win32_Processor instance
 * and the SerialNumber of Win32_PhysicalMedia.
 */
using System.Management;

namespace Brireria.Base.Utils.Helper;

public static class CPUHelper
{
    public static string Get_CPUID()
    {
        try
        {
            using ManagementClass mc = new ManagementClass("Win32_Processor");
            ManagementObjectCollection moc = mc.GetInstances();
            string cpuId = null;
            foreach (ManagementObject mo in moc)
            {
                // Only the first processor is read because the loop breaks after it; having no
                // instance leaves null.
                cpuId = mo.Properties["ProcessorId"].Value.ToString();
                mo.Dispose(); // 显式释放资源
                break;
            }

            return cpuId;
        }
        catch
        {
            // Any failure, including a null property value, yields an empty string rather than
            // null.
            return "";
        }
    }

    /// <summary>
    ///  根据磁盘序号获取序列号
    /// </summary>
    /// <returns></returns>
    public static string GetDiskID()
    {
        string hardDiskInfo = null;
        try
        {
            ManagementClass classManager = new ManagementClass("Win32_PhysicalMedia");
            foreach (ManagementObject info in classManager.GetInstances())
            {
                // Each instance overwrites the previous one, so the last serial wins; a failure
                // returns what was read so far, or null.
                hardDiskInfo = info.Properties["SerialNumber"].Value.ToString().Trim();
            }
        }
        catch (Exception)
        {
        }

        return hardDiskInfo;
    }
}
