namespace Brireria.UI.MonitorControl
{
    /// <summary>
    /// 本地语言资源
    /// </summary>
    public static class LocalLanguageResource
    {
        /// <summary>
        /// 语言资源键名，值与键名相同
        /// </summary>
        public static class LocalLanguageResourceContants
        {
            public const string ExportImei = nameof(ExportImei);
            public const string ExportAlias = nameof(ExportAlias);
        }
    }
}
