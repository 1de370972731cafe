namespace Brireria.Core.Device.Control.NetWork.model
{
    /// <summary>
    /// 网络相关枚举
    /// </summary>
    public static class NetworkEnum
    {
        /// <summary>
        /// 网络检测项类型（NetworkConfig.type）：0 用户自定义地址，1 网关，2 云平台
        /// </summary>
        public enum CheckType
        {
            OtherIP = 0,
            Gateway = 1,
        }
    }
}
