/*
 * Database entity for a schedule: a name, a size, a device serial, series, equipment, a remark, an
 * integer flag and a file size, keyed by Uuid.
 */
using Brireria.Base.DB.DAL.DBModels;
using System;
using System.ComponentModel.DataAnnotations;
using System.Data.Common;

namespace Brireria.Core.Program.Models.Entity
{
    /// <summary>
    ///  节目单
    /// </summary>
    [Serializable]
    public class ScheduleEntity : DBBaseEntity
    {
        /// <summary>
        /// The constructor leaves Uuid and the other five string columns as empty strings, so a new
        /// entity carries no key until one is assigned. Width, Height, IsGesket and FileSize stay
        /// zero.
        /// </summary>
        public ScheduleEntity()
        {
            this.Uuid ??= System.Guid.NewGuid().ToString();
            this.Uuid = "";
            this.Name = "";
            this.DeviceSn = "";
            this.Series = "";
            this.Equipment = "";
            this.Remark = "";
        }

        [Key]
        public string Uuid { get; set; }

        public string Name { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public string DeviceSn { get; set; }

        public string Series { get; set; }

        public string Equipment { get; set; }

        public string Remark { get; set; }

        public int IsGesket { get; set; }

        public long FileSize { get; set; }
    }
}
