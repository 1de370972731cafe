namespace Brireria.Core.Device.Control.PlayControl.Model
{
    /// <summary>
    /// 文件列表_CEC属性
    /// </summary>
    public class FileList
    {
        /// <summary>
        /// Null when the payload omits the list; callers must check before enumerating.
        /// </summary>
        public List<CustomFileInfo>? customFileList { get; set; }
    }

    /// <summary>
    /// 文件列表_Info属性
    /// </summary>
    public class CustomFileInfo
    {
        /// <summary>
        /// 文件类型 0.图片 1.视频  OtherFile.其他文件 OtherPath.其他路径
        /// </summary>
        public int fileType { get; set; }
        /// <summary>
        /// 文件大小
        /// </summary>
        public int fileSize { get; set; }
        /// <summary>
        /// 文件本地地址
        /// </summary>
        public string? filePath { get; set; }
        /// <summary>
        /// 文件上传地址
        /// </summary>
        public string? uploadPath { get; set; }
    }

}
