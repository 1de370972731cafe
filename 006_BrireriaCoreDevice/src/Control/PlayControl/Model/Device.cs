/*
 * Plain data shapes exchanged as JSON: product, configuration and running time; storage and memory
 * figures; receiving-card lists; single-value CPU and brightness readings; and render-mode and
 * AFBC settings. Every class is an auto-property container with no logic, and every property is
 * bound to a fixed JSON key through JsonProperty. Renaming a C# property therefore leaves the JSON
 * unchanged, but editing a key string changes the JSON that is read or written. ReceiveCardGetInfo
 * and ReceiveCardReturnInfo share the receiveCardList key but hold different element types, so the
 * class must match the JSON being read.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace brireria.Core.Device.Control.PlayControl.Model
{
    public class DeviceJson
    {
        [JsonProperty("productInfo")]
        public ProductInfo ProductInfo { get; set; }
        [JsonProperty("configInfo")]
        public ConfigInfo ConfigInfo { get; set; }
        [JsonProperty("runningInfo")]
        public RunningInfo RunningInfo { get; set; }
    }

    public class ProductInfo
    {
        [JsonProperty("productName")]
        public string ProductName { get; set; }
        [JsonProperty("modelId")]
        public int ModelId { get; set; }
    }

    public class ConfigInfo
    {
        [JsonProperty("videoSwitch")]
        public bool VideoSwitch { get; set; }
        [JsonProperty("displayDevice")]
        public string DisplayDevice { get; set; }
        /// <summary>
        /// No default list is created here, unlike in ReceiveCardGetInfo. The list is null when the
        /// JSON omits portConfig.
        /// </summary>
        [JsonProperty("portConfig")]
        public List<PortConfig> PortConfig { get; set; }
    }

    public class PortConfig
    {
        [JsonProperty("portNO")]
        public int PortNO { get; set; }
        [JsonProperty("isMainPort")]
        public bool IsMainPort { get; set; }
        [JsonProperty("belongMainPort")]
        public int BelongMainPort { get; set; }
    }

    public class RunningInfo
    {
        [JsonProperty("runningTime")]
        public long RunningTime { get; set; }
    }

    /// <summary>
    /// The totals here are double, while the per-disk sizes in StorageInfo are long. Filling these
    /// fields from StorageInfos needs a conversion.
    /// </summary>
    public class StorageJson
    {
        [JsonProperty("diskAvailableSize")]
        public double DiskAvailableSize { get; set; }
        [JsonProperty("diskTotalSize")]
        public double DiskTotalSize { get; set; }
        [JsonProperty("storageInfos")]
        public List<StorageInfo> StorageInfos { get; set; }
    }

    public class StorageInfo
    {
        [JsonProperty("diskAvailableSize")]
        public long DiskAvailableSize { get; set; }
        [JsonProperty("diskCriticalSize")]
        public long DiskCriticalSize { get; set; }
        [JsonProperty("diskReserveSize")]
        public long DiskReserveSize { get; set; }
        [JsonProperty("diskTotalSize")]
        public long DiskTotalSize { get; set; }
        /// <summary>
        /// An int here, whereas MemoryJson.TotalMemoryFormat is a double; the two format fields are
        /// not the same type.
        /// </summary>
        [JsonProperty("diskTotalSizeFormat")]
        public int DiskTotalSizeFormat { get; set; }
        [JsonProperty("path")]
        public string Path { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("isExtend")]
        public bool IsExtend { get; set; }
    }

    public class MemoryJson
    {
        [JsonProperty("availableMemory")]
        public double AvailableMemory { get; set; }
        [JsonProperty("totalMemory")]
        public double TotalMemory { get; set; }
        [JsonProperty("realTotalMemory")]
        public double RealTotalMemory { get; set; }
        [JsonProperty("value")]
        public double Value { get; set; }
        [JsonProperty("totalMemoryFormat")]
        public double TotalMemoryFormat { get; set; }
    }

    public class ReceiveCardGetInfo
    {
        /// <summary>
        /// Starts as an empty list, so entries can be added at once. Serializing an untouched
        /// instance writes an empty array rather than null.
        /// </summary>
        [JsonProperty("receiveCardList")]
        public List<ReceiveCardRegionModel> ReceiveCardList { get; set; } = new List<ReceiveCardRegionModel>();            
    }

    public class ReceiveCardRegionModel
    {
        [JsonProperty("portIndex")]
        public int PortIndex { get; set; }
        [JsonProperty("connectedIndex")]
        public int ConnectedIndex { get; set; }
    }

    public class ReceiveCardReturnInfo
    {
        /// <summary>
        /// Unlike ReceiveCardGetInfo, no list is created here. It is null until it is set or read
        /// from JSON that contains receiveCardList.
        /// </summary>
        [JsonProperty("receiveCardList")]
        public List<ReceiveCard> ReceiveCardList { get; set; }
    }

    public class CPUUsage
    {
        [JsonProperty("value")]
        public int Value { get; set; }
    }

    public class EnvironmentBrightness
    {
        [JsonProperty("value")]
        public int Value { get; set; }
    }

    /// <summary>
    /// Carries the same portIndex and connectedIndex keys as ReceiveCardRegionModel, plus model and
    /// version strings that are null when absent.
    /// </summary>
    public class ReceiveCard
    {
        [JsonProperty("modelId")]
        public int ModelId { get; set; }
        [JsonProperty("receiveCardModel")]
        public string ReceiveCardModel { get; set; }
        [JsonProperty("portIndex")]
        public int PortIndex { get; set; }
        [JsonProperty("connectedIndex")]
        public int ConnectedIndex { get; set; }
        [JsonProperty("fpgaHardwareVersionInfo")]
        public string FpgaHardwareVersionInfo { get; set; }
        [JsonProperty("fpgaVersion")]
        public string FpgaVersion { get; set; }
        [JsonProperty("mcuHardwareVersionInfo")]
        public string McuHardwareVersionInfo { get; set; }
        [JsonProperty("mcuVersion")]
        public string McuVersion { get; set; }
        [JsonProperty("remarksVersionInfo")]
        public string RemarksVersionInfo { get; set; }
    }

    public class RenderMode
    {
        [JsonProperty("isSupportAFBC")]
        public bool IsSupportAFBC { get; set; }
        [JsonProperty("renderType")]
        public RenderType RenderType { get; set; }
    }

    public class RenderModeData
    {
        /// <summary>
        /// Has the same C# name as RenderMode.RenderType but is bound to the switchRenderType key.
        /// The two classes therefore cannot read each other's JSON.
        /// </summary>
        [JsonProperty("switchRenderType")]
        public RenderType RenderType { get; set; }

    }

    public class SetAfbcData
    {
        [JsonProperty("isOpenAFBC")]
        public bool IsOpenAFBC { get; set; }
    }

    public class OperateAfbcResult
    {
        /// <summary>
        /// Uses the generic value key, as CPUUsage and EnvironmentBrightness do, but holds a bool
        /// instead of an int.
        /// </summary>
        [JsonProperty("value")]
        public bool Value { get; set; }

    }
}
