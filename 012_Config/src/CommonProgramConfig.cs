/*
 * Holds the default widget duration constant, 10 * 1000 = 10000.
 */
namespace Config
{
    public static class CommonProgramConfig
    {
        /// <summary>
        /// 组件的默认时长
        /// </summary>
        public const int DefaultWidgetDuration = 10 * 1000;
    }
}
