using System.Collections.Generic;

namespace Brireria.UI.MonitorControl.Models.ScreenConfig
{
    /// <summary>
    /// Content record of one parameter file. LinkedFiles nests further records of the same type, so
    /// a file can carry its related files with it.
    /// </summary>
    public class TreeFileContent
    {
        /// <summary>
        ///参数方案文件ID 
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 节点ID唯一
        /// </summary>
        public int TreeID { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        public string FileSize { get; set; }

        /// <summary>
        /// 文件类型(参数|补偿)
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// SN码
        /// </summary>   
        public string SN { get; set; }

        /// <summary>
        /// 型号
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// 文件描述
        /// </summary>
        public string Describe { get; set; }

        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// lct屏版本
        /// </summary>
        public string LCTVersion { get; set; }

        /// <summary>
        /// 后备备用
        /// </summary>
        public string LampID { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public long UpDateTime { get; set; }

        /// <summary>
        /// Related files of this one; may be null when none were assigned.
        /// </summary>
        public List<TreeFileContent> LinkedFiles { get; set; }

        public string LocalFilePath { get; set; }

        /// <summary>
        /// 原始lct文件路径
        /// </summary>
        public string OriginalFilePath { get; set; }

        #region 灯珠（译码芯片，驱动芯片）
        /// <summary>
        /// lct解析出来的译码芯片型号
        /// </summary>
        public string Parsed_Decode_Ic { get; set; }

        /// <summary>
        /// lct解析出来的驱动芯片型号
        /// </summary>
        public string Parsed_Driver_Ic { get; set; }

        /// <summary>
        /// 当前屏灯珠编号列表
        /// </summary>
        public List<string> Lamp_Number_List { get; set; }
        #endregion
    }
}
