namespace Brireria.Base.Network.Tcp
{
    /// <summary>
    /// Endpoint addresses of the line-instrument protocol. They are kept on Request and BasePost
    /// but not written into the packet header.
    /// </summary>
    public enum IPCSetAddress
    {
        /// <summary>
        /// 主程序广播地址
        /// </summary>
        MAIN_BROADCAST = 0,
        /// <summary>
        /// Web网络模块
        /// </summary>
        WEB_NETWORK = 1
    }
}
