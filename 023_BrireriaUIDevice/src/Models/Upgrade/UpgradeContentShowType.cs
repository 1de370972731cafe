namespace Brireria.UI.Device.Models.Upgrade
{
    /// <summary>
    /// 升级内容显示类型
    /// </summary>
    public enum UpgradeContentShowType
    {
        /// <summary>
        /// 无
        /// </summary>
        None,
        /// <summary>
        /// 加载中
        /// </summary>
        Loading,
        /// <summary>
        /// 无网络
        /// </summary>
        NotNetwork,
        /// <summary>
        /// 无更新
        /// </summary>
        UpToDate,
        /// <summary>
        /// 上传升级包
        /// </summary>
        UploadPackage
    }
}
