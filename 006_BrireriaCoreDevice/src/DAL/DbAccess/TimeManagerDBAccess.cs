/*
 * Provides a single shared instance over CustomServerEntity rows, using the server Address as the
 * key for both upsert and delete. The private constructor leaves Instance as the only way in.
 */
using brireria.Core.Device.DAL.DBModel;
using Brireria.Base.DB.DAL.DapperData;

namespace Brireria.Core.Device.DAL.DbAccess
{
    public class TimeManagerDBAccess : DataAccessBase<CustomServerEntity>
    {
        private static readonly object _syncRoot = new object();
        private static TimeManagerDBAccess _deviceModelDBAccess;
        public static TimeManagerDBAccess Instance
        {
            get
            {
                if (_deviceModelDBAccess == null)
                {
                    lock (_syncRoot)
                    {
                        if (_deviceModelDBAccess == null)
                            _deviceModelDBAccess = new TimeManagerDBAccess();
                    }
                }

                return _deviceModelDBAccess;
            }
        }
		private TimeManagerDBAccess() { }

		public bool AddOrUpdate(CustomServerEntity customServerEntity)
		{
			// A matching Address selects an update; otherwise the entity is inserted.
			if (Count(x => x.Address == customServerEntity.Address) >= 1)
			{
				return Update(customServerEntity);
			}
			else
				return Insert(customServerEntity) != null;
		}

		public bool DeleteServices(CustomServerEntity customServerEntity)
		{
			// Only the argument's Address is used, and every row with that Address is deleted.
			return Delete(x => x.Address == customServerEntity.Address);
		}
	}
}
