using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Brireria.Core.Device.Control.ScreenConfig.Model
{
    /// <summary>
    /// 屏幕配置协议
    /// </summary>
    [DataContract]
    public class ScreenConfigInfo
    {
        /// <summary>
        /// 屏幕限制
        /// </summary>
        [JsonProperty("screenLimit")]
        public ScreenLimit ScreenLimit { get; set; }
        /// <summary>
        /// 屏幕列表
        /// </summary>
        [JsonProperty("screenAttributes")]
        public List<ScreenInfo> ScreenAttributes = new List<ScreenInfo>();

        /// <summary>
        /// 是否异步配置
        /// </summary>
        [JsonProperty("isAsync")]
        public bool IsAsync { get; set; } = true;

        /// <summary>
        /// 是否检查端口载负
        /// </summary>
        [JsonProperty("isCheckPortLoad")]
        public bool IsCheckPortLoad { get; set; } = true;
    }

    /// <summary>
    /// 屏幕数据模型
    /// </summary>
    [DataContract]
    public class ScreenInfo
    {
        /// <summary>
        /// 屏幕ID
        /// </summary>
        [JsonProperty("id")]
        public int ID { get; set; }
        /// <summary>
        /// 屏体来源
        /// 1-用户期望 2-自动推荐
        /// </summary>
        [JsonProperty("screenSource")]
        public int ScreenSource { get; set; } = 2;
        /// <summary>
        /// 屏体类型 1 LED屏，2 液晶屏（预留）
        /// </summary>
        [JsonProperty("screenType")]
        public int ScreenType { get; set; } = 1;

        /// <summary>
        /// 屏体顺序 排序屏体 1-7 整屏
        /// </summary>
        [JsonProperty("orders")]
        public int[] Orders { get; set; } = new int[0];

        /// <summary>
        /// 扫描板列表
        /// </summary>
        [JsonProperty("scanInfos")]
        public List<ScanBoardInfo> ScanInfos = new List<ScanBoardInfo>();

        /// <summary>
        /// 网点横向数量
        /// </summary>
        [JsonProperty("xCount")]
        public int XCount { get; set; }
        /// <summary>
        /// 网点纵向数量
        /// </summary>
        [JsonProperty("yCount")]
        public int YCount { get; set; }

        /// <summary>
        /// 横向组合模组个数（包含扫描板）
        /// </summary>
        [JsonProperty("xOffset")]
        public int XOffset { get; set; }

        /// <summary>
        /// 纵向组合模组个数（包含扫描板）
        /// </summary>
        [JsonProperty("yOffset")]
        public int YOffset { get; set; }

        /// <summary>
        /// 端口数量 虚拟数据终端才有
        /// </summary>
        [JsonProperty("portNumber")]
        public int PortNumber { get; set; }
    }




    /// <summary>
    /// 屏体限制
    /// </summary>
    [DataContract]
    public class ScreenLimit
    {
        /// <summary>
        /// 端口最大可带宽度
        /// </summary>
        [JsonProperty("maxPortWidth")]
        public int MaxPortWidth { get; set; }
        /// <summary>
        /// 单屏最大宽度
        /// </summary>
        [JsonProperty("maxTotalWidth")]
        public int MaxTotalWidth { get; set; }
    }

    /// <summary>
    /// 扫描板信息
    /// </summary>
    [DataContract]
    public class ScanBoardInfo
    {

        /// <summary>
        /// 扫描板宽度
        /// </summary>
        [JsonProperty("width")]
        public int Width { get; set; }
        /// <summary>
        /// 扫描板高度
        /// </summary>
        [JsonProperty("height")]
        public int Height { get; set; }
        /// <summary>
        /// X坐标
        /// </summary>
        [JsonProperty("x")]
        public int X { get; set; }
        /// <summary>
        /// Y坐标
        /// </summary>
        [JsonProperty("y")]
        public int Y { get; set; }
        /// <summary>
        /// 在端口上的X坐标（数据终端用）vnnox提供
        /// </summary>
        [JsonProperty("xInPort")]
        public int XInPort { get; set; }
        /// <summary>
        /// 在端口上的Y坐标 （数据终端用）vnnox提供
        /// </summary>
        [JsonProperty("yInPort")]
        public int YInPort { get; set; }
        /// <summary>
        /// 在整屏上的列索引 （平台用）
        /// </summary>
        [JsonProperty("colIndex")]
        public int ColIndex { get; set; }
        /// <summary>
        /// 在整屏上的行索引 （平台用）
        /// </summary>
        [JsonProperty("rowIndex")]
        public int RowIndex { get; set; }
        /// <summary>
        /// 端口索引  （端口号是从0开始）
        /// </summary>
        [JsonProperty("portIndex")]
        public int PortIndex { get; set; }
        /// <summary>
        /// 端口索引里面的索引
        /// </summary>
        [JsonProperty("connectIndex")]
        public int ConnectIndex { get; set; }
    }
}
