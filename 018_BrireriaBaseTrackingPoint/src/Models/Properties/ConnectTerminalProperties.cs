using Newtonsoft.Json;

namespace Brireria.Base.TrackingPoint.Models.Properties
{
    /// <summary>
    /// 连接终端属性
    /// </summary>
    public class ConnectTerminalProperties : BaseTrackingProperties
    {
        /// <summary>
        /// 操作类型
        /// </summary>
        [JsonProperty("terminal_connect_type")]
        public string TerminalConnectType { get; set; } = string.Empty;
        /// <summary>
        /// 终端名称
        /// </summary>
        [JsonProperty("terminal_name_var")]
        public string TerminalNameVar { get; set; } = string.Empty;

        /// <summary>
        /// 终端类型
        /// </summary>
        [JsonProperty("terminal_type")]
        public string TerminalType { get; set; } = string.Empty;

        /// <summary>
        /// 终端IP变量
        /// </summary>
        [JsonProperty("terminal_ip_var")]
        public string TerminalIpVar { get; set; } = string.Empty;

        /// <summary>
        /// 终端高度变量
        /// </summary>
        [JsonProperty("terminal_height_var")]
        public string TerminalHeightVar { get; set; } = string.Empty;

        /// <summary>
        /// 终端宽度变量
        /// </summary>
        [JsonProperty("terminal_width_var")]
        public string TerminalWidthVar { get; set; } = string.Empty;


        /// <summary>
        /// 结果变量
        /// </summary>
        [JsonProperty("result_var")]
        public string ResultVar { get; set; } = string.Empty;

        /// <summary>
        /// 原因变量
        /// </summary>
        [JsonProperty("reason_var")]
        public string ReasonVar { get; set; } = string.Empty;

        /// <summary>
        /// SN变量
        /// </summary>
        [JsonProperty("sn_var")]
        public string SnVar { get; set; } = string.Empty;
        /// <summary>
        /// 系统版本变量
        /// </summary>
        [JsonProperty("os_version_var")]
        public string OsVersionVar { get; set; } = string.Empty;
        /// <summary>
        /// 设备型号变量
        /// </summary>
        [JsonProperty("model_id")]
        public string ModelId { get; set; } = string.Empty;
        /// <summary>
        /// 设备型号变量
        /// </summary>
        [JsonProperty("model_var")]
        public string ModelVar { get; set; } = string.Empty;

        /// <summary>
        /// 应用版本变量
        /// </summary>
        [JsonProperty("app_version_var")]
        public string AppVersionVar { get; set; } = string.Empty;
        /// <summary>
        /// 终端FPGA版本变量
        /// </summary>
        [JsonProperty("terminal_fpga_version_var")]
        public string TerminalFpgaVersionVar { get; set; } = string.Empty;

        /// <summary>
        /// 接收卡单片机版本变量
        /// </summary>
        [JsonProperty("recieve_card_mcu_version_var")]
        public string RecieveCardMcuVersionVar { get; set; } = string.Empty;
        /// <summary>
        /// 接收卡FPGA版本变量
        /// </summary>
        [JsonProperty("recieve_card_fpga_version_var")]
        public string RecieveCardFpgaVersionVar { get; set; } = string.Empty;

        /// <summary>
        /// 终端高度变量
        /// </summary>
        [JsonProperty("height_var")]
        public string HeightVar { get; set; } = string.Empty;
        /// <summary>
        /// 终端宽度变量
        /// </summary>
        [JsonProperty("width_var")]
        public string WidthVar { get; set; } = string.Empty;
    }
}
