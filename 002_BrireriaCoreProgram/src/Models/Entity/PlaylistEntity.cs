using Newtonsoft.Json;
using Brireria.Core.Program.Model.Data;
using Brireria.Base.DB.DAL.DBModels;
using System;
using System.ComponentModel.DataAnnotations;

namespace Brireria.Core.Program.Models.Entity
{
    /// <summary>
    /// 播放列表
    /// </summary>
    [Serializable]
    public class PlaylistEntity : DBBaseEntity
    {
        private string _uuid;
        /// <summary>
        /// -1 is the default program model value.
        /// </summary>
        public int ProgramModel { get; set; } = -1;
        /// <summary>
        /// The backing field starts null, so each new playlist gets a fresh GUID. Setting Uuid
        /// afterwards replaces it.
        /// </summary>
        public PlaylistEntity()
        {
            if (this._uuid == null)
            {
                this._uuid = System.Guid.NewGuid().ToString();
            }
        }

        /// <summary>
        /// Uuid wraps the field that the constructor fills, so a new playlist already has a key.
        /// </summary>
        [Key]
        public string Uuid { get => this._uuid; set => this._uuid = value; }

        /// <summary>
        /// 文件大小
        /// </summary>
        [JsonIgnore]
        public string OwnFileSize { get; set; }

        public string Desc { get; set; }

        /// <summary>
        /// 宽度
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// 高度
        /// </summary>
        public double Height { get; set; }

        /// <summary>
        /// 图片地址
        /// </summary>
        public string Thumbpath { get; set; }

        /// <summary>
        /// 播放列表名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 播放策略
        /// </summary>
        public string PickPolicy { get; set; }

        /// <summary>
        /// 适用屏幕
        /// </summary>
        public string RisplayScreen { get; set; }

        /// <summary>
        /// 节目系列
        /// </summary>
        public string Series { get; set; }

        /// <summary>
        /// 节目设备
        /// </summary>
        public string Equipment { get; set; }

        /// <summary>
        /// 播放列表JSON
        /// </summary>
        public string PlaylistJson { get; set; }

        /// <summary>
        /// 节目类型 0 未知 1 普通节目 2 q3jt节目【自定义分类】
        /// </summary>
        public ProgramType ProgramType { get; set; }
        /// <summary>
        /// 是否在导入 
        /// </summary>
        public bool Importing { get; set; } = false;
    }
}
