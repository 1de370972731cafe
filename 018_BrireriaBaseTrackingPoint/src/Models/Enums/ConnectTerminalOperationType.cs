namespace Brireria.Base.TrackingPoint.Models.Enums
{
    /// <summary>
    /// 连接终端操作类型枚举
    /// </summary>
    public enum ConnectTerminalOperationType
    {
        /// <summary>连接Terminal</summary>
        ConnectTerminal,
        /// <summary>登录Terminal</summary>
        LoginTerminal
    }
}
