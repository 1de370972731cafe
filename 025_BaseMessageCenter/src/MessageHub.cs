namespace Base.MessageCenter
{
    /// <summary>
    /// 消息中心的消息类型名
    /// </summary>
    public static class MessageHub
    {
        /// <summary>
        /// 设备重启中，数据为设备序列号
        /// </summary>
        public const string Restarting = "Restarting";
    }
}
