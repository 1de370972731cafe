/*
 * Json.NET models for scan board replies. ScaBoradFileSendResult wraps one boolean. ScanBoardSize,
 * returned by GetFirstLinkScanBoardCardInfo, gives a board's width and height.
 */
using Newtonsoft.Json;
 
using System.Runtime.Serialization;

namespace Brireria.Core.Device.Control.ScreenConfig.Model
{
    /// <summary>
    /// 扫描板文件发送结果
    /// </summary>
    [DataContract]
    public class ScaBoradFileSendResult
    {
        [JsonProperty("value")]
        public bool Value { get; set; }
    }
    /// <summary>
    /// 扫描板尺寸
    /// </summary>
    [DataContract]
    public class ScanBoardSize
    {
        /// <summary>
        /// PortIndex together with ConnectedIndex locates the board on its port.
        /// </summary>
        [JsonProperty("portIndex")]
        public int PortIndex { get; set; }
        [JsonProperty("connectedIndex")]
        public int ConnectedIndex { get; set; }
        [JsonProperty("width")]
        public int Width { get; set; }
        [JsonProperty("height")]
        public int Height { get; set; }
    }
}
