namespace Brireria.Bll.Device
{
    /// <summary>
    /// 设备的登录状态
    /// </summary>
    enum DeviceAutoLoginStatus
    {
        /// <summary>
        /// 等待登录事件
        /// </summary>
        Waiting,
        /// <summary>
        /// 登录事件处理中
        /// </summary>
        LoggingIn,
        /// <summary>
        /// 登录成功
        /// </summary>
        LoginSuccess,
        /// <summary>
        /// 登录失败
        /// </summary>
        LoginFailed,
        /// <summary>
        /// 未登录，即退出登录
        /// </summary>
        Logout
    }
}
