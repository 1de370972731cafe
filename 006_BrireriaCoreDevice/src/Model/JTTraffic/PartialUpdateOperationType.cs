namespace Brireria.Core.Device.Model.JTTraffic
{
    /// <summary>
    /// Remove is 0 and Send is 1 by implicit numbering.
    /// </summary>
    public enum PartialUpdateOperationType
    {
        /// <summary>
        /// 移除
        /// </summary>
        Remove,
        /// <summary>
        /// 下载
        /// </summary>
        Send
    }
}
