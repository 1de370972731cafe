/*
 * Defines string keys for in-app messages: device status, brightness, color temperature and volume
 * updates, list refreshes, theme changes, login prompts, download-center prompts and upgrade
 * state. Senders and receivers must use the same string value. The values mix camel case and upper
 * case with underscores, and some differ from their constant names, so the value, not the name, is
 * what matches.
 */
namespace Config
{
    /// <summary>
    /// 消息类型
    /// </summary>
    public static class MessageType
    {
        /// <summary>
        /// 设备状态改变
        /// </summary>
        public const string DEVICE_STATUS_CHANGED = "DeviceStatusChanged";
        /// <summary>
        /// 局部更新成功
        /// </summary>
        public const string PARTIALUPDATEPUSH = "PartialUpdatePushSuccess";
        /// <summary>
        /// The value is the bare word, with no suffix like the other status keys.
        /// </summary>
        public const string RESTARTING = "Restarting";
        /// <summary>
        /// 刷新素材列表
        /// </summary>
        public const string RefreshMediaList = "RefreshMediaList";
        /// <summary>
        /// 刷新文档列表
        /// </summary>
        public const string RefreshDocumentList = "RefreshDocumentList";
        //关闭节目编辑器组件右键菜单
        public const string CloseCanvasRightMenu = "CloseCanvasRightMenu";
        //选择截图窗口的device
        public const string SCREENSHOT_SELECT_DEVICE = "ScreenShotSelectDevice";
        //App的皮肤颜色改变
        public const string APP_THEME_CHANGED = "appThemeChanged";

        /// <summary>
        /// 通知亮度截图与亮度设置的改变
        /// </summary>
        public const string DEVICE_BRIGHTNESS_CHANGED_SCREENSHOT = "DEVICE_BRIGHTNESS_CHANGED_SCREENSHOT";
        /// <summary>
        /// 通知色温截图与色温设置的改变
        /// </summary>
        public const string DEVICE_COLORTEMPERATURE_CHANGED_SCREENSHOT = "DEVICE_COLORTEMPERATURE_CHANGED_SCREENSHOT";
        /// <summary>
        /// 通知音量截图通知与音量设置的改变
        /// </summary>
        public const string DEVICE_AUDIO_CHANGED_SCREENSHOT = "DEVICE_AUDIO_CHANGED_SCREENSHOT";
        /// <summary>
        /// 通知亮度显示窗口的改变
        /// </summary>
        public const string DEVICE_BRIGHTNESS_CHANGED = "DEVICE_BRIGHTNESS_CHANGED";
        /// <summary>
        /// 通知色温显示窗口的改变
        /// </summary>
        public const string DEVICE_COLORTEMPERATURE_CHANGED = "DEVICE_COLORTEMPERATURE_CHANGED";
        /// <summary>
        /// 通知音量显示窗口的改变
        /// </summary>
        public const string DEVICE_AUDIO_CHANGED = "DEVICE_AUDIO_CHANGED";
        /// <summary>
        /// 通知设备播放状态的改变
        /// </summary>
        public const string DEVICE_PLAY_STATUS_CHANGED = "DEVICE_PLAY_STATUS_CHANGED";

        /// <summary>
        /// Its value repeats the constant name exactly, including the mixed-case segment.
        /// </summary>
        public const string DEVICE_PLAY_Count_CHANGED = "DEVICE_PLAY_Count_CHANGED";

        /// <summary>
        /// The value differs from the constant name, so receivers match on the string, not the
        /// name.
        /// </summary>
        public const string HEIGHT_LEVEL_LOGIN = "IsHighLevelLoginMessage";
        public const string SHOW_LOGIN_WINDOW = "ShowLoginWindow"; 

        /// <summary>
        /// 显示切换窗口弹窗
        /// </summary>
        public const string DOWNLOAD_TASK_CENTER_SHOW_MESSAGE = "DownLoadTaskCenterShowMessage";
        /// <summary>
        /// Pairs with DOWNLOAD_TASK_CENTER_SHOW_MESSAGE; the two values differ, so a receiver can
        /// tell a show request from a tip.
        /// </summary>
        public const string DOWNLOAD_TASK_CENTER_TIP_MESSAGE = "DownLoadTaskCenterTipMessage";



        /// <summary>
        /// OTA升级的状态
        /// </summary>
        public const string UPGRADE_STATE_CHANGED = "UpgradeStateChanged";
    }
}
