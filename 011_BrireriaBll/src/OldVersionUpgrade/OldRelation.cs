/*
 * Links a parent Guid to child Guids; each property stays null when unset, unlike a plain Guid.
 */
using System;

namespace Brireria.Bll.OldVersionUpgrade
{
    public class OldRelation
    {
        public Guid? Parent { get; set; }
        public Guid? Children { get; set; }

        /// <summary>
        /// 子母关系存储字段
        /// </summary>
        public Guid? ChildrenV2{ get; set; }
    }
}
