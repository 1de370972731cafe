namespace Brireria.Core.Device.Model.JTTraffic
{
    /// <summary>
    /// 当前播放详情信息
    /// </summary>
    public class DeviceNowPlayItem
    {
        /// <summary>
        ///  当前是否打开播出
        /// </summary>
        public bool IsOpen { get; set; }

        /// <summary>
        ///  显示文件名
        /// </summary>
        public string Content { get; set; } = string.Empty;

        /// <summary>
        /// 播放节目Id
        /// </summary>
        public int PlayId { get; set; }
    }
}
