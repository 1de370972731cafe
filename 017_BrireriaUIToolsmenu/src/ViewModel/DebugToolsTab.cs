/*
 * Numbers the debug tools tabs: log files, file manager, user software and SSH.
 */
namespace Brireria.UI.Toolsmenu.ViewModel
{
    public enum DebugToolsTab
    {
        LogFile = 0,      // 日志文件管理
        FileManager = 1,  // 文件管理（通用）
        UserSoftware = 2, // 用户软件管理
        Ssh = 3
    }
}
