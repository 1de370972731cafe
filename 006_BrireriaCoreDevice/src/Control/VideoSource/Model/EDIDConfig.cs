/*
 * EDID settings exchanged by GetEDIDConfig and SetEDIDConfig: a switch value, a mode index, a file
 * name and ID used only in mode 2, and the EDID width, height and field rate together with the
 * index of the source they belong to.
 */
namespace brireria.Core.Device.Control.VideoSource.Model
{

    public class EDIDConfig
    {
        public int Switch { get; set; }
        public int ModeIndex { get; set; }
        /// <summary>
        /// mode=2表示用户控制时有效，大小最大50 byte,表示EDID的文件名.
        /// </summary>
        public string File { get; set; }
        /// <summary>
        /// mode=2表示用户控制时有效，大小最大60byte，表示EDID的ID
        /// </summary>
        public string ID { get; set; }
        /// <summary>
        /// ○ 保留，设置为0x0c0c
        /// </summary>
        public int SourceMode { get; set; }
        /// <summary>
        /// EDID 分辨率宽、高与场频，及所属信号源序号
        /// </summary>
        public int EDIDWidth { get; set; }
        public int EDIDHeight { get; set; }
        public int FieldRate { get; set; }
        public int sourceIndex { get; set; }
    }
}
