/*
 * Data access for MediaStoreEntity that adds an upsert keyed on Uuid to the DataAccessBase
 * members.
 */
using Brireria.Base.DB.DAL.DapperData;
using Brireria.Base.DB.DAL.DBModels;

namespace Brireria.Core.Program.DbAccess.Media
{
    public class MediaStoreDataAccess : DataAccessBase<MediaStoreEntity>
    {
        public MediaStoreDataAccess()
        {
        }

        public bool AddOrUpdate(MediaStoreEntity data)
        {
            // If no entry has this Uuid, the entity is inserted, and a non-null Insert result
            // counts as success. If one exists, the result of Update is returned.
            var find = SelectByPrimaryKey(data.Uuid);
            if (find == null)
            {
                return Insert(data) != null;
            }
            else
            {
                return Update(data);
            }
        }
    }
}
