namespace Brireria.UI.Device.ViewModel.Configuration
{
    /// <summary>
    /// 配置类型
    /// </summary>
    public enum ConfigurationType
    {
        /// <summary>
        /// 升级
        /// </summary>
        Upgrade,
    }
}
