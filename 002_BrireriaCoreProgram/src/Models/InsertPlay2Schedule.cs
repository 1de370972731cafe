/*
 * Links an insert-play to a schedule through their two UUID strings and converts that link to and
 * from InsertPlay2ScheduleEntity. Going to the entity carries only the two keys. Coming back also
 * copies CreatedTime and UpdateTime from the entity, replacing the DateTime.Now values that a new
 * instance starts with.
 */
using Brireria.Core.Program.Models.Entity;

namespace Brireria.Core.Program.Models
{
    public class InsertPlay2Schedule
    {
        public DateTime CreatedTime { get; set; } = DateTime.Now;
        public DateTime UpdateTime { get; set; } = DateTime.Now;

        public InsertPlay2Schedule()
        {
            InsertPlayUuid??=Guid.NewGuid().ToString();
            ScheduleUuid ??= Guid.NewGuid().ToString();
        }
            
        public string InsertPlayUuid { get; set; } = string.Empty;
        public string ScheduleUuid { get; set; } = string.Empty;
    }

    /// <summary>
    /// 扩展方法类，用于在 InsertPlay2Schedule 和 InsertPlay2ScheduleEntity 之间进行转换。
    /// </summary>
    public static class InsertPlay2ScheduleExtensions
    {
        /// <summary>
        /// 将 InsertPlay2Schedule 对象转换为 InsertPlay2ScheduleEntity 对象。
        /// 包含主键
        /// </summary>
        /// <param name="insertPlay2Schedule">要转换的 InsertPlay2Schedule 对象</param>
        /// <returns>转换后的 InsertPlay2ScheduleEntity 对象</returns>
        public static InsertPlay2ScheduleEntity ToInsertPlay2ScheduleEntity(this InsertPlay2Schedule insertPlay2Schedule)
        {
            // Only the two keys are set, so the entity's timestamps come from its own defaults,
            // unlike the reverse conversion.
            return new InsertPlay2ScheduleEntity
            {
                InsertPlayUuid = insertPlay2Schedule.InsertPlayUuid,
                ScheduleUuid = insertPlay2Schedule.ScheduleUuid
            };
        }

        /// <summary>
        /// 将 InsertPlay2ScheduleEntity 对象转换为 InsertPlay2Schedule 对象
        /// 包含主键
        /// </summary>
        /// <param name="insertPlay2ScheduleEntity">要转换的 InsertPlay2ScheduleEntity 对象</param>
        /// <returns>转换后的 InsertPlay2Schedule 对象</returns>
        public static InsertPlay2Schedule ToInsertPlay2Schedule(this InsertPlay2ScheduleEntity insertPlay2ScheduleEntity)
        {
            // The object initializer runs after the constructor, so every value set here replaces
            // whatever the constructor and the property initializers produced.
            return new InsertPlay2Schedule
            {
                InsertPlayUuid = insertPlay2ScheduleEntity.InsertPlayUuid,
                ScheduleUuid = insertPlay2ScheduleEntity.ScheduleUuid,
                CreatedTime = insertPlay2ScheduleEntity.CreatedTime,
                UpdateTime = insertPlay2ScheduleEntity.UpdateTime,
            };
        }
    }
}
