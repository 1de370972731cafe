namespace Config
{
    /// <summary>
    /// 主题类型
    /// </summary>
    public enum AppThemeType
    {
        /// <summary>
        /// 浅色
        /// </summary>
        Light = 0,

        /// <summary>
        /// 深色
        /// </summary>
        Dark = 1,
    }
}
