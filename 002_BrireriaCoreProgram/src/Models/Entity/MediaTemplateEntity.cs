/*
 * Database entity for a media template: a name, a thumbnail path, the template's JSON text and a
 * remark, keyed by Uuid. Uuid starts as an empty string from its initializer, which runs before
 * the constructor body, so a new instance has an empty Uuid until the caller sets one.
 */
using Brireria.Base.DB.DAL.DBModels;
using System;
using System.ComponentModel.DataAnnotations;

namespace Brireria.Core.Program.Models.Entity
{
    /// <summary>
    ///  媒体模板
    /// </summary>
    public class MediaTemplateEntity : DBBaseEntity
    {
        [Key]
        public string Uuid { get; set; } = "";
        public MediaTemplateEntity()
        {
            if (this.Uuid == null)
            {
                this.Uuid = System.Guid.NewGuid().ToString();
            }
        }

        /// <summary>
        /// 模板名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 模板缩略图图片地址
        /// </summary>
        public string Thumbpath { get; set; }

        /// <summary>
        /// 模板的json
        /// </summary>
        public string Json { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
    }
}
