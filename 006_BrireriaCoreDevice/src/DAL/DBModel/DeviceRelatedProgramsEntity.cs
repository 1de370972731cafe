using Brireria.Base.DB.DAL.DBModels;
using System.ComponentModel.DataAnnotations;

namespace Brireria.Core.Device.DAL.DBModel
{
    /// <summary>
    /// 设备关联的节目实体
    /// </summary>
    public class DeviceRelatedProgramsEntity : DBBaseEntity
    {
        /// <summary>
        /// 设备sn
        /// </summary>
        [Key] 
        public string Sn { get; set;}

        /// <summary>
        /// 上一次下发成功的最新的节目编号
        /// </summary>
        public string ProgramId { get; set; }

        /// <summary>
        /// 节目类型，宗门屏使用
        /// </summary>
        public int ProgramType { get; set; }
    }
}
