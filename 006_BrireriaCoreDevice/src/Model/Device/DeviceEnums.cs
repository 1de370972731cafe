/*
 * Enumerations that classify devices and device groups, the network link in use, the actions a
 * device is going through, and the cipher applied to traffic between the app and the board.
 */
namespace brireria.Core.Device.Model.Device
{
    public enum DeviceType
    {
        CommonDevice = 0,
        VirtualDevice = 9,
        /// <summary>
        /// JT follows VirtualDevice = 9 without its own value, which makes it 10,
        /// Large_Size_Monitor 11, DPOPlayer 12 and J5000_IP01 13, and inserting a member ahead of
        /// them shifts these numbers.
        /// </summary>
        JT,
        Large_Size_Monitor,
        DPOPlayer,
        J5000_IP01
    }


    public enum GroupType
    {
        /// <summary>
        /// Group values 0 and 9 mirror CommonDevice and VirtualDevice.
        /// </summary>
        CommonGroup = 0,
        VirtualGroup = 9
    }

    public enum DeviceConnectType
    {
        ETH0 = 0,
        WLAN = 1,
        AP = 2,
        USB = 3,
        Other = 4,
    }


    public enum DeviceAction
    {
        None = 0,

        Login = 1,

        Reboot = 2,

        UpgradeReboot = 3,

        ScreenReboot = 4,

        /// <summary>
        /// 恢复出厂值
        /// </summary>
        Reset = 5,

        ScreenSwitchResolution = 6,

        /// <summary>
        /// 配屏下发后结束加载
        /// </summary>
        StopLoading = 7
    }

    /// <summary>
    /// app与板间数据通讯加解密类型
    /// </summary>
    public enum TrafficEncryptType
    {
        None = 0,
        AES = 1,
        DES = 2,
        SM4 = 3

    }
}
