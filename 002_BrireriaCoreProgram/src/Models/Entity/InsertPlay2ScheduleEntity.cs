/*
 * Link row that pairs one insert-play entry with one schedule, keyed by both uuids together. Both
 * keys start as empty strings from their initializers, which run before the constructor body.
 */
using Brireria.Base.DB.DAL.DBModels;
using System;
using System.ComponentModel.DataAnnotations;

namespace Brireria.Core.Program.Models.Entity
{
    /// <summary>
    /// 插播节目 - 节目单
    /// </summary>
    public class InsertPlay2ScheduleEntity : DBBaseEntity
    {
        [Key]
        public string InsertPlayUuid { get; set; } = string.Empty;

        [Key]
        public string ScheduleUuid { get; set; } = string.Empty;
        public InsertPlay2ScheduleEntity()
        {
            if (this.InsertPlayUuid == null)
            {
                this.InsertPlayUuid = System.Guid.NewGuid().ToString();
            }
            if (this.ScheduleUuid == null)
            {
                this.ScheduleUuid = System.Guid.NewGuid().ToString();
            }
        }
    }
}
