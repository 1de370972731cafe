/*
 * Holds an insert-play record and converts it to and from InsertPlayEntity, which stores the type
 * and both flags as integers. A new InsertPlay gets a fresh GUID string as Uuid and the current
 * local time in both timestamps. ToInsertPlay overwrites all of these with the stored values,
 * while ToInsertPlayEntity copies the key but not the two timestamps. The cast to InsertPlayType
 * does not check that the stored integer names a defined member.
 */
using Brireria.Core.Program.Models.Entity;
using Brireria.Core.Program.Models.Enums;

namespace Brireria.Core.Program.Models
{
    public class InsertPlay
    {
        public DateTime CreatedTime { get; set; } = DateTime.Now;
        public DateTime UpdateTime { get; set; } = DateTime.Now;

        /// <summary>
        /// Uuid has no initializer, so it is still null here and ??= always assigns a new GUID; an
        /// object initializer runs after this body and can replace it.
        /// </summary>
        public InsertPlay()
        {
            Uuid??=Guid.NewGuid().ToString();
        }
            
        
        public string Uuid { get; set; }
        public string PlaylistUuid { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public InsertPlayType Type { get; set; }
        public long Duration { get; set; } = 10;
        public long Interval { get; set; } = 30;
        public string StartTime { get; set; } = string.Empty;
        public string Cron { get; set; } = string.Empty;
        public string EndTime { get; set; } = string.Empty;
        public bool  IsAllDay{ get; set; } = true;
        public bool  IsPermanentlyValid{ get; set; } = true;
    }

    /// <summary>
    /// 扩展方法类，用于在 InsertPlay 和 InsertPlayEntity 之间进行转换。
    /// </summary>
    public static class InsertPlayExtensions
    {

        /// <summary>
        /// 将 InsertPlay 对象转换为 InsertPlayEntity 对象。
        /// 包含主键
        /// </summary>
        /// <param name="insertPlay">要转换的 InsertPlay 对象。</param>
        /// <returns>对应的 InsertPlayEntity 对象。</returns>
        public static InsertPlayEntity ToInsertPlayEntity(this InsertPlay insertPlay)
        {
            // Each boolean becomes 1 or 0 and the enum becomes its integer value. CreatedTime and
            // UpdateTime are not set here, so the entity keeps its own defaults for them.
            return new InsertPlayEntity
            {
                Uuid = insertPlay.Uuid,
                PlaylistUuid = insertPlay.PlaylistUuid,
                Name = insertPlay.Name,
                Duration = insertPlay.Duration,
                Interval = insertPlay.Interval,
                Type = (int)insertPlay.Type,
                StartTime = insertPlay.StartTime,
                Cron = insertPlay.Cron,
                EndTime = insertPlay.EndTime,
                IsAllDay = insertPlay.IsAllDay==true?1:0,
                IsPermanentlyValid = insertPlay.IsPermanentlyValid==true?1:0,
            };
        }

        /// <summary>
        /// 将 InsertPlayEntity 对象转换为 InsertPlay 对象。
        /// 包含主键
        /// </summary>
        /// <param name="insertPlayEntity">要转换的 InsertPlayEntity 对象。</param>
        /// <returns>对应的 InsertPlay 对象。</returns>
        public static InsertPlay ToInsertPlay(this InsertPlayEntity insertPlayEntity)
        {
            // Any stored flag value other than 1 reads as false; for example, an IsAllDay of 2
            // gives false.
            return new InsertPlay
            {
                Uuid = insertPlayEntity.Uuid,
                CreatedTime = insertPlayEntity.CreatedTime,
                UpdateTime = insertPlayEntity.UpdateTime,
                PlaylistUuid = insertPlayEntity.PlaylistUuid,
                Name = insertPlayEntity.Name,
                Duration = insertPlayEntity.Duration,
                Interval = insertPlayEntity.Interval,
                Type = (InsertPlayType)insertPlayEntity.Type,
                StartTime = insertPlayEntity.StartTime,
                Cron = insertPlayEntity.Cron,
                EndTime = insertPlayEntity.EndTime,
                IsAllDay = insertPlayEntity.IsAllDay == 1,
                IsPermanentlyValid = insertPlayEntity.IsPermanentlyValid == 1,
            };
        }
    }
}
