using Newtonsoft.Json;
using PingBoss.Mode;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Brireria.UI.MonitorControl.Models.ScreenConfig
{
    /// <summary>
    /// Node of the parameter-scheme folder tree. Parent and FilePathNmae are skipped by both XML
    /// and JSON serialization, so they must be rebuilt after loading from Childs.
    /// </summary>
    public class RcfgxTreeNodeV2
    {
        /// <summary>
        /// 父节点(树节点的节点类)
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public RcfgxTreeNodeV2 Parent { get; set; }

        /// <summary>
        /// 参数方案文件名
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public string FilePathNmae { get; set; }
        /// <summary>
        /// 子节点集合
        /// </summary>
        public List<RcfgxTreeNodeV2> Childs { get; set; }

        /// <summary>
        ///节点ID（唯一不能为空）,批量下发时看作参数方案的路径 
        /// </summary>
        public int TreeID { get; set; }

        /// <summary>
        ///参数方案文件ID 
        /// </summary>
        public int UID { get; set; }

        /// <summary>
        ///父节点ID 
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 树节点类型：文件夹|文件
        /// </summary>
        public TreeNodeType NodeType { get; set; }

        /// <summary>
        /// 当前层级,0表示最顶级目录
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public long UpDateTime { get; set; }

        /// <summary>
        /// 参数方案名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Starts as "0B" so a node whose size was never set still shows a size string rather than
        /// null.
        /// </summary>
        private string _fileSize = "0B";
        /// <summary>
        /// 文件大小
        /// </summary>
        public string FileSize
        {
            get { return _fileSize; }
            set
            {
                _fileSize = value;
            }
        }

        /// <summary>
        /// 参数方案的存储位置
        /// </summary>
        public LocationType LocationType { get; set; }

        /// <summary>
        /// 版本文件是否需要修改(屏的版本和配置的版本不对应)
        /// </summary>
        public bool IsNeedModify { get; set; }

        /// <summary>
        /// 是否支持文件下载
        /// </summary>
        public bool IsDownload { get; set; }

        /// <summary>
        /// 参数方案文件内容
        /// </summary>
        public TreeFileContent FileContent { get; set; }
    }
}
