namespace Config
{
    /// <summary>
    /// 服务器URI
    /// </summary>
    public static class CommonUrl
    {
        /// <summary>
        /// 域名。端口地址
        /// </summary>
        public static string DomainUrl { get; set; }

        /// <summary>
        /// VNNOX管理平台的域名
        /// </summary>
        public static string ManagerUrl { get; set; }

        /// <summary>
        /// OSS对象存储服务的地址
        /// </summary>
        public static string OssUrl { get; set; }
    }
}
