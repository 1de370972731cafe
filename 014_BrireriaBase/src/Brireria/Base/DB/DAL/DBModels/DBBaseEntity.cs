namespace Brireria.Base.DB.DAL.DBModels
{
    /// <summary>
    /// Base of every stored entity: one table per entity class, one column per public property,
    /// the [Key] properties forming the primary key.
    /// </summary>
    public class DBBaseEntity
    {
        public DateTime CreatedTime { get; set; } = DateTime.Now;

        /// <summary>
        /// A new object carries the time it was made, so an update written from a fresh object
        /// stores the time of that write.
        /// </summary>
        public DateTime UpdateTime { get; set; } = DateTime.Now;
    }
}
