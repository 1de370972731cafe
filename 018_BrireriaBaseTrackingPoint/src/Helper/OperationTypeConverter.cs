using Brireria.Base.TrackingPoint.Models.Enums;

namespace Brireria.Base.TrackingPoint.Helper
{
    /// <summary>
    /// 操作类型转换辅助类
    /// 用于将枚举类型转换为中文显示字符串
    /// </summary>
    public static class OperationTypeConverter
    {
        /// <summary>
        /// 将终端类型转换为终端类型字符串
        /// </summary>
        /// <param name="terminalType">终端类型枚举</param>
        /// <returns></returns>
        public static string ToTerminalTypeString(TerminalType terminalType) => terminalType switch
        {
            TerminalType.Tplayer => "Tplayer",
            TerminalType.VirtualPlayer => "virtual_player",
            _ => terminalType.ToString()
        };

        /// <summary>
        /// 终端控制操作类型转换为中文
        /// </summary>
        /// <param name="operationType">操作类型</param>
        /// <returns>中文操作描述</returns>
        public static string ToChineseString(TerminalControlOperationType operationType) => operationType switch
        {
            TerminalControlOperationType.Reboot => "立即重启",
            TerminalControlOperationType.ColorTemperature => "色温设置",
            TerminalControlOperationType.Brightness => "亮度调节",
            TerminalControlOperationType.Volume => "音量",
            TerminalControlOperationType.ScreenStatus => "屏幕状态",
            TerminalControlOperationType.PlayStatus => "播放状态",
            TerminalControlOperationType.PlayFromStart => "从头起播",
            TerminalControlOperationType.ClearStorage => "清理存储",
            TerminalControlOperationType.ChangePassword => "修改密码",
            TerminalControlOperationType.RenameDevice => "重命名设备",
            TerminalControlOperationType.InputSource => "输入源切换",
            TerminalControlOperationType.InputPlaySettings => "输入播放设置",
            TerminalControlOperationType.PowerControl => "电源控制",
            TerminalControlOperationType.BindCloudPlatform => "绑定云平台",
            TerminalControlOperationType.ScreenResolution => "修改分辨率",
            _ => operationType.ToString()
        };

        /// <summary>
        /// 连接终端操作类型转换为中文
        /// </summary>
        /// <param name="operationType">操作类型</param>
        /// <returns>中文操作描述</returns>
        public static string ToChineseString(ConnectTerminalOperationType operationType) => operationType switch
        {
            ConnectTerminalOperationType.ConnectTerminal => "连接终端",
            ConnectTerminalOperationType.LoginTerminal => "登录设备",
            _ => operationType.ToString()
        };

        /// <summary>
        /// 发布操作类型转换为中文
        /// </summary>
        /// <param name="operationType">操作类型</param>
        /// <returns>中文操作描述</returns>
        public static string ToChineseString(PublishOperationType operationType) => operationType switch
        {
            PublishOperationType.PublishSingle => "发布节目",
            PublishOperationType.PublishBatch => "批量发布",
            _ => operationType.ToString()
        };

        /// <summary>
        /// 超级节目操作类型转换为中文
        /// </summary>
        /// <param name="operationType">操作类型</param>
        /// <returns>中文操作描述</returns>
        public static string ToChineseString(SuperProgramOperationType operationType) => operationType switch
        {
            SuperProgramOperationType.ImportSuperProgram => "导入排期",
            SuperProgramOperationType.NewSchedule => "新建排期",
            SuperProgramOperationType.GenerateSchedule => "生成排期",
            SuperProgramOperationType.DeleteSchedule => "删除排期",
            SuperProgramOperationType.PublishSchedule => "发布排期",
            SuperProgramOperationType.BatchPublishSchedule => "批量发布排期",
            _ => operationType.ToString()
        };

        /// <summary>
        /// 节目操作类型转换为中文
        /// </summary>
        /// <param name="operationType">操作类型</param>
        /// <returns>中文操作描述</returns>
        public static string ToChineseString(ProgramManagementOperationType operationType) => operationType switch
        {
            ProgramManagementOperationType.NewProgram => "新建节目",
            ProgramManagementOperationType.UsbPlay => "U盘播放",
            ProgramManagementOperationType.ImportProgram => "导入节目",
            ProgramManagementOperationType.CopyProgram => "复制节目",
            ProgramManagementOperationType.GenerateProgram => "生成节目",
            ProgramManagementOperationType.DeleteProgram => "删除节目",
            ProgramManagementOperationType.EditProgram => "编辑节目",
            ProgramManagementOperationType.PreviewProgram => "预览节目",
            ProgramManagementOperationType.ExportProgram => "导出节目",
            ProgramManagementOperationType.ReadProgram => "回读节目",
            ProgramManagementOperationType.DeviceImportProgram => "播放盒导入节目",
            _ => operationType.ToString()
        };

        /// <summary>
        /// 设置操作类型转换为中文
        /// </summary>
        /// <param name="operationType">操作类型</param>
        /// <returns>中文操作描述</returns>
        public static string ToChineseString(SettingsOperationType operationType) => operationType switch
        {
            SettingsOperationType.WorkModeSwitch => "工作模式切换",
            SettingsOperationType.AppearanceSwitch => "外观切换",
            SettingsOperationType.LanguageSwitch => "语言切换",
            SettingsOperationType.FirmwareUpdate => "固件更新",
            SettingsOperationType.AdvancedLogin => "高级登录",
            SettingsOperationType.CheckUpdate => "检查更新",
            SettingsOperationType.UserManual => "用户手册",
            SettingsOperationType.AboutUs => "关于我们",
            SettingsOperationType.DownloadApp => "下载APP",
            SettingsOperationType.DebugTool => "调试工具",
            _ => operationType.ToString()
        };

        /// <summary>
        /// 启动操作类型转换为中文
        /// </summary>
        /// <param name="operationType">操作类型</param>
        /// <returns>中文操作描述</returns>
        public static string ToChineseString(StartOperationType operationType) => operationType switch
        {
            StartOperationType.Start => "启动",
            _ => operationType.ToString()
        };

        /// <summary>
        /// 首页标签页点击操作类型转换为中文
        /// </summary>
        /// <param name="operationType">操作类型</param>
        /// <returns>中文操作描述</returns>
        public static string ToChineseString(HomeTabClickOperationType operationType) => operationType switch
        {
            HomeTabClickOperationType.All => "全部",
            HomeTabClickOperationType.Online => "在线",
            HomeTabClickOperationType.Offline => "离线",
            _ => operationType.ToString()
        };

        /// <summary>
        /// 设备标签页点击操作类型转换为中文
        /// </summary>
        /// <param name="operationType">操作类型</param>
        /// <returns>中文操作描述</returns>
        public static string ToChineseString(DeviceTabClickOperationType operationType) => operationType switch
        {
            DeviceTabClickOperationType.MonitorControl => "监控控制",
            DeviceTabClickOperationType.ProgramProduction => "节目制作",
            DeviceTabClickOperationType.SchedulePlan => "排期计划",
            DeviceTabClickOperationType.ProtocolDebug => "协议调试",
            DeviceTabClickOperationType.RealtimeDebug => "实时调试",
            _ => operationType.ToString()
        };

        /// <summary>
        /// 连接列表操作类型转换为中文
        /// </summary>
        /// <param name="operationType">操作类型</param>
        /// <returns>中文操作描述</returns>
        public static string ToChineseString(ConnectListOperationType operationType) => operationType switch
        {
            ConnectListOperationType.DeviceStatusReport => "设备状态上报",
            _ => operationType.ToString()
        };

        /// <summary>
        /// 操作结果转换为中文
        /// </summary>
        /// <param name="success">操作是否成功</param>
        /// <returns>中文结果描述</returns>
        public static string ToResultString(bool success) => success ? "成功" : "失败";

        /// <summary>
        /// 布尔值转换为中文
        /// </summary>
        /// <param name="value">布尔值</param>
        /// <returns>中文描述</returns>
        public static string ToYesNoString(bool value) => value ? "是" : "否";

        /// <summary>
        /// 控制页面名称转换为中文
        /// </summary>
        /// <param name="pageName">页面名称</param>
        /// <returns>中文页面名称</returns>
        public static string ToChineseString(ControlPageName pageName) => pageName switch
        {
            ControlPageName.GroupControl => "分组控制",
            ControlPageName.DeviceControl => "设备控制",
            _ => pageName.ToString()
        };

        /// <summary>
        /// 设备页面名称转换为中文
        /// </summary>
        /// <param name="pageName">页面名称</param>
        /// <returns>中文页面名称</returns>
        public static string ToChineseString(DevicePageName pageName) => pageName switch
        {
            DevicePageName.Group => "分组",
            DevicePageName.Device => "设备",
            _ => pageName.ToString()
        };

        /// <summary>
        /// 屏幕状态转换为中文
        /// </summary>
        /// <param name="status">屏幕状态</param>
        /// <returns>中文状态描述</returns>
        public static string ToChineseString(ScreenStatus status) => status switch
        {
            ScreenStatus.On => "开启",
            ScreenStatus.Off => "关闭",
            _ => status.ToString()
        };

        /// <summary>
        /// 播放状态转换为中文
        /// </summary>
        /// <param name="status">播放状态</param>
        /// <returns>中文状态描述</returns>
        public static string ToChineseString(PlayStatus status) => status switch
        {
            PlayStatus.Playing => "播放",
            PlayStatus.Paused => "暂停",
            PlayStatus.Stopped => "停止",
            _ => status.ToString()
        };
    }
}
