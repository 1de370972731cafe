using Brireria.Core.Device.Control.Upgrade.Online;

namespace Brireria.Core.Device.Model.Upgrade
{
    /// <summary>
    /// 上传操作基本数据 - 在线方式升级
    /// </summary>
    public abstract class BaseUpgradeRequest
    {
        /// <summary>
        /// MD5校验码
        /// </summary>
        public string MD5 { get; set; } = string.Empty;
        /// <summary>
        /// 文件名称
        /// </summary>
        public string UpgradeFileName { get; set; } = string.Empty;
        /// <summary>
        /// 本地文件地址
        /// </summary>
        public string LocalPath { get; set; } = string.Empty;
        /// <summary>
        /// 固件版本号
        /// </summary>
        public string Version { get; set; } = string.Empty;
        /// <summary>
        /// Protected, so only the derived request types can be created.
        /// </summary>
        protected BaseUpgradeRequest() { }
        /// <summary>
        /// 文件大小字节
        /// </summary>
        public long Size { get; set; }
        /// <summary>
        /// 是否为系统升级包
        /// </summary>
        public bool IsSystemPackage { get; set; }
    }

    /// <summary>
    /// Request for a package supplied locally; the nullable flags let a caller leave a setting
    /// unspecified instead of forcing false.
    /// </summary>
    public class LocalUpgradeRequest : BaseUpgradeRequest
    {
        /// <summary>
        /// 包类型
        /// </summary>
        public PackageType? PackageType { get; set; }
        /// <summary>
        /// 是否需要立即升级执行
        /// </summary>
        public bool? StartupAfterInstalled { get; set; }
        /// <summary>
        /// 是否需要开机自动升级
        /// </summary>
        public bool? StartupAfterBoot { get; set; }
    }

    /// <summary>
    /// 在线升级请求数据
    /// </summary>
    public class OnlineUpgradeRequest : BaseUpgradeRequest
    {
        /// <summary>
        /// 下载地址（升级包地址）
        /// </summary>
        public string Url { get; set; } = string.Empty;
    }

    /// <summary>
    /// 本地回滚请求数据
    /// </summary>
    public class LocalDegradeRequest : BaseUpgradeRequest
    {
        
    }
}
