namespace brireria.Core.Device.Model.Publish.Enum
{
    /// <summary>
    /// 播放方案类型
    /// </summary>
    public enum SolutionType
    {
        /// <summary>
        /// 默认方案
        /// </summary>
        DEFAULT,

        /// <summary>
        /// 预设方案
        /// </summary>
        PRESET,

        /// <summary>
        /// 自动恢复方案
        /// </summary>
        AUTO_RECOVERY,

        /// <summary>
        /// 常规方案
        /// </summary>
        REGULAR,

        /// <summary>
        /// 节目发布方案
        /// </summary>
        Smil
    }

    /// <summary>
    /// 内容文件类型
    /// </summary>
    public enum FileType
    {
        /// <summary>
        /// 字体文件
        /// </summary>
        Font,

        /// <summary>
        /// 媒体文件
        /// </summary>
        Media,

        /// <summary>
        /// 节目单文件
        /// </summary>
        PlaySolution,

        /// <summary>
        /// 节目表文件
        /// </summary>
        Planlist,

        /// <summary>
        /// 节目预览图
        /// </summary>
        ProgramThumbnailPic
    }

    /// <summary>
    /// 存储设备类型
    /// </summary>
    public enum StorageDeviceType
    {
        /// <summary>
        /// 拔插式存储卡
        /// </summary>
        ExternalSD,

        /// <summary>
        /// 内置存储卡
        /// </summary>
        InternalSD,

        /// <summary>
        /// U盘
        /// </summary>
        UDisk,

        /// <summary>
        /// 由终端自动选择
        /// </summary>
        AUTO
    }

    /// <summary>
    /// 文件夹类型
    /// </summary>
    public enum DirectoryInfoType
    {
        /// <summary>
        /// 内部存储类型
        /// </summary>
        LOCAL,

        /// <summary>
        /// 外置存储类型
        /// </summary>
        EXTERNAL
    }
}

namespace brireria.Core.Device.Model.Publish
{
    /// <summary>
    /// Stopped and Stopped2 both mean stopped but have different ordinal values, 0 and 3, so the
    /// order must be kept.
    /// </summary>
    public enum PlayState
    {
        /// <summary>
        /// 停止
        /// </summary>
        Stopped,
        /// <summary>
        /// 暂停
        /// </summary>
        Paused,
        /// <summary>
        /// 播放中
        /// </summary>
        Playing,
        /// <summary>
        /// 停止
        /// </summary>
        Stopped2,
    }


    /// <summary>
    /// Name and identifier for a plan, carried inside StartTransferRequestData.
    /// </summary>
    public struct SolutionData
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string name;

        /// <summary>
        /// 唯一标识
        /// </summary>
        public string identifier;
    }

    /// <summary>
    /// Describes where a request came from; platformVersion is free text.
    /// </summary>
    public struct Source
    {
        /// <summary>
        /// 类型
        /// </summary>
        public int type;

        /// <summary>
        /// 平台
        /// </summary>
        public int platform;

        /// <summary>
        /// 平台版本
        /// </summary>
        public string platformVersion;
    }
}
