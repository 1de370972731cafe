/*
 * LoRa configuration model with a nested regulation set and a sync status.
 */
namespace Brireria.Core.Device.WebSocketChannel.Model.Peripheral
{

    /// <summary>
    /// Unlike the other payloads here, it has no JsonProperty attributes and no WSBaseData base, so
    /// the lower-case property names are the JSON keys.
    /// </summary>
    public class WSDeviceLoraInfo
    {
        public int address { get; set; }
        public int channel { get; set; }
        public bool enable { get; set; }
        public string groupId { get; set; }
        public int interval { get; set; }
        public string mode { get; set; }
        public Regulation regulation { get; set; }
        public int retryCount { get; set; }
        public SyncStatus syncStatus { get; set; }
        public int orderId { get; set; }
    }

    /// <summary>
    /// 终端调节
    /// </summary>
    public class Regulation
    {
        public bool brightnessEnable { get; set; }
        public bool environmentalMonitoring { get; set; }
        public bool timeEnable { get; set; }
        public bool volumeEnable { get; set; }
    }

    /// <summary>
    /// 同步状态
    /// 0:未配置
    /// 1:配置中
    /// 2:配置成功
    /// 3:配置无响应
    /// 4:配置下发失败
    /// </summary>
    public class SyncStatus
    {
        /// <summary>
        /// 最近握手时间
        /// </summary>
        public long lastMessageTime { get; set; }

        /// <summary>
        /// Status is an integer code with the meanings listed on SyncStatus, not an enum, so any
        /// value passes through.
        /// </summary>
        public int status { get; set; }
    }
}
