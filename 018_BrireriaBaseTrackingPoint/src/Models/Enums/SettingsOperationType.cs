namespace Brireria.Base.TrackingPoint.Models.Enums
{
    /// <summary>
    /// 设置操作类型枚举
    /// </summary>
    public enum SettingsOperationType
    {
        /// <summary>工作模式切换</summary>
        WorkModeSwitch,
        /// <summary>外观切换</summary>
        AppearanceSwitch,
        /// <summary>语言切换</summary>
        LanguageSwitch,
        /// <summary>固件更新</summary>
        FirmwareUpdate,
        /// <summary>高级登录</summary>
        AdvancedLogin,
        /// <summary>检查更新</summary>
        CheckUpdate,
        /// <summary>用户手册</summary>
        UserManual,
        /// <summary>关于我们</summary>
        AboutUs,
        /// <summary>下载App</summary>
        DownloadApp,
        /// <summary>开发者选项-调试器</summary>
        DebugTool
    }
}
