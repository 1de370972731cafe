namespace brireria.Core.Device.Model.Device
{
    /// <summary>
    /// The numbers are part of the protocol: 0 offline, 1 seen but not logged in, 2 logged in.
    /// </summary>
    public enum DeviceStatus
    {
        /// <summary>
        /// 不在线。
        /// </summary>
        Offline = 0,//(不在线，app或者套件层面的设备无法收到该设备的消息)
        /// <summary>
        /// 未做登陆认证
        /// </summary>
        OnlineNotLogged = 1,//在线未登录(动态收到设备广播，但是没有登陆)
        /// <summary>
        /// 已登录。
        /// </summary>
        OnlineLogged = 2,
        /// <summary>
        /// 告警
        /// </summary>
        Alert = 3,
    }
}
