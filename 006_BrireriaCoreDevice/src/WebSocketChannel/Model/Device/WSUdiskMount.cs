using Newtonsoft.Json;
using Brireria.Base.Network.WebSocket;

namespace Brireria.Core.Device.WebSocketChannel.Model.Device
{
    /// <summary>
    /// socket通信U盘挂载消息
    /// </summary>
    public class WSUdiskMount : WSBaseData
    {
        /// <summary>
        /// socket通信U盘挂载消息构造函数
        /// </summary>
        /// <param name="diskId">挂载后的分区Id；一个U盘可能包含多个分区，默认为第一个除系统盘外的分区Id</param>
        /// <param name="files">U盘下各个分区资源文件列表</param>
        /// <param name="freeSize">当前u盘剩余空间单位字节</param>
        /// <param name="fsLabel">分区卷名称</param>
        /// <param name="id">U盘Id，设备唯一标识； 对于 USB 设备，该 ID 由 Vendor Id 和 Product ID 和 序列号 拼接而成，每次插拔，该值不会改变</param>
        /// <param name="isExtend">	true扩展用途的USB， false临时用途的USB；如果为扩展type值，我认为该usb永久存在的，若为临时则为临主用了</param>
        /// <param name="name">U盘名称；USB 的厂商 Vendor 和型号 Product， 如 Sandisk Cruzer Blade</param>
        /// <param name="path">挂载成功后的目录</param>
        /// <param name="totalSize">磁盘总容量所占字节数</param>
        /// <param name="type">USB类型字符串：vendor、common和extend三种
        /// vendor：为系统扩展设备预留，将不会显示在USB管理中
        /// common：为临时游览用途预留，接入和拔出都会有提示气泡出来，并且不会显示在USB管理中
        /// extend: 为系统扩展设备预留，存在长期， 若没有注册则不会显示在USB管理外，注册后则显示在USB管理里</param>
        public WSUdiskMount(string diskId, List<int> files, long freeSize, string fsLabel, string id, bool isExtend, string name, string path, long totalSize, string type)
        {
            // Every argument is stored as given, with no null or range check, so a null files list
            // or an empty id reaches the serialized message unchanged.
            DiskId = diskId;
            // Files is kept by reference, so later changes to the caller's list show up in this
            // message.
            Files = files;
            FreeSize = freeSize;
            FsLabel = fsLabel;
            Id = id;
            IsExtend = isExtend;
            Name = name;
            Path = path;
            // Sizes are in bytes, as the parameter docs say; freeSize is not checked against
            // totalSize here.
            TotalSize = totalSize;
            // Type is free text; only vendor, common and extend are described, and nothing here
            // rejects other values.
            Type = type;
        }

        /// <summary>
        /// 挂载后的分区Id；一个U盘可能包含多个分区，默认为第一个除系统盘外的分区Id
        /// </summary>
        [JsonProperty("diskId")]
        public string DiskId { get; set; }

        /// <summary>
        /// U盘下各个分区资源文件列表
        /// </summary>
        [JsonProperty("files")]
        public List<int> Files { get; set; }

        /// <summary>
        /// 当前u盘剩余空间单位字节
        /// </summary>
        [JsonProperty("freeSize")]
        public long FreeSize { get; set; }

        /// <summary>
        /// 分区卷名称
        /// </summary>
        [JsonProperty("fsLabel")]
        public string FsLabel { get; set; }

        /// <summary>
        /// U盘Id，设备唯一标识； 对于 USB 设备，该 ID 由 Vendor Id 和 Product ID 和 序列号 拼接而成，每次插拔，该值不会改变
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// true扩展用途的USB， false临时用途的USB；如果为扩展type值，我认为该usb永久存在的，若为临时则为临主用了
        /// </summary>
        [JsonProperty("isExtend")]
        public bool IsExtend { get; set; }

        /// <summary>
        /// U盘名称；USB 的厂商 Vendor 和型号 Product， 如 Sandisk Cruzer Blade
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// 挂载成功后的目录
        /// </summary>
        [JsonProperty("path")]
        public string Path { get; set; }

        /// <summary>
        /// 磁盘总容量所占字节数
        /// </summary>
        [JsonProperty("totalSize")]
        public long TotalSize { get; set; }

        /// <summary>
        /// USB类型字符串：vendor、common和extend三种
        /// vendor：为系统扩展设备预留，将不会显示在USB管理中
        /// common：为临时游览用途预留，接入和拔出都会有提示气泡出来，并且不会显示在USB管理中
        /// extend: 为系统扩展设备预留，存在长期， 若没有注册则不会显示在USB管理外，注册后则显示在USB管理里
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }
    }
}
