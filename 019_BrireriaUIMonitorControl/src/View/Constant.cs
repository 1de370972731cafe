namespace Brireria.UI.MonitorControl.View
{
    /// <summary>
    /// 界面常量
    /// </summary>
    public static class Constant
    {
        /// <summary>
        /// 没有主窗口时弹窗的默认宽度
        /// </summary>
        public const double WindowDefaultLength = 1280;
        /// <summary>
        /// 没有主窗口时弹窗的默认高度
        /// </summary>
        public const double WindowDefaultHeitht = 800;
    }
}
