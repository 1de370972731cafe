using System.ComponentModel.DataAnnotations;

namespace Brireria.Base.DB.DAL.DBModels
{
    /// <summary>
    /// One imported media file of the media library, keyed by Uuid.
    /// </summary>
    public class MediaStoreEntity : DBBaseEntity
    {
        [Key]
        public string Uuid { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The MediaStoreType name, e.g. "Video".
        /// </summary>
        public string MediaType { get; set; }

        public string FilePath { get; set; }

        public string ThumbPath { get; set; }

        public long FileSize { get; set; }

        /// <summary>
        /// Duration in milliseconds.
        /// </summary>
        public long Duraion { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public string Md5 { get; set; }

        public string ExtraJson { get; set; }

        public DateTime LastWriteTime { get; set; }
    }
}
