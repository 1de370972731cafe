namespace Brireria.Base.TrackingPoint.Models.Enums
{
    /// <summary>
    /// 终端类型枚举
    /// </summary>
    public enum TerminalType
    {
        /// <summary>
        /// Names are kept exactly as written, matching the other event values.
        /// </summary>
        Tplayer,
        VirtualPlayer,
        Android,
        /// <summary>
        /// 上位机（本客户端）
        /// </summary>
        HostComputer
    }
}
