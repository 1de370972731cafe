/*
 * Provides a lazily created single instance for DeviceGroupIndexEntity rows, with list-level add,
 * update and delete that each report one bool, plus upserts keyed by Id.
 */
using brireria.Core.Device.DAL.DBModel;
using Brireria.Base.DB.DAL.DapperData;

namespace Brireria.Core.Device.DAL.DbAccess
{
    public class DeviceGroupIndexDBAccess : DataAccessBase<DeviceGroupIndexEntity>
    {
        private static readonly object _syncRoot = new object();

        private static DeviceGroupIndexDBAccess _deviceModelDBAccess;
        /// <summary>
        /// The second null check inside the lock stops two threads that both saw null from creating
        /// two instances.
        /// </summary>
        public static DeviceGroupIndexDBAccess Instance
        {
            get
            {
                if (_deviceModelDBAccess == null)
                {
                    lock (_syncRoot)
                    {
                        if (_deviceModelDBAccess == null)
                            _deviceModelDBAccess = new DeviceGroupIndexDBAccess();
                    }
                }

                return _deviceModelDBAccess;
            }
        }

        /// <summary>
        /// An insert counts as successful when it returns a non-null result.
        /// </summary>
        public bool Add(DeviceGroupIndexEntity deviceGroupIndex) {
            return this.Insert(deviceGroupIndex) != null;
		}


		public bool AddList(List<DeviceGroupIndexEntity> deviceGroupIndexList)
		{
			// TrueForAll stops at the first false, so items before it stay added and later ones
			// are never tried; an empty list returns true.
			return deviceGroupIndexList.TrueForAll(x => { return this.Add(x); });
		}


		public bool UpdateList(List<DeviceGroupIndexEntity> deviceGroupIndexList)
		{
			// This updates every row and stops at the first update that fails.
			return deviceGroupIndexList.TrueForAll(x => { return this.Update(x); });
		}

		public bool AddOrUpdate(DeviceGroupIndexEntity deviceGroupIndex) {
			// An existing row with the same Id selects an update; otherwise the entity is
			// inserted.
			if (Count(x => x.Id == deviceGroupIndex.Id) >= 1) { 
				return this.Update(deviceGroupIndex);
			}else
				return this.Insert(deviceGroupIndex) != null;
		}


        /// <summary>
        /// The results of Update and Insert are ignored, so every item is tried and failures are
        /// not reported.
        /// </summary>
        public void AddOrUpdateList(IEnumerable<DeviceGroupIndexEntity> deviceGroupIndices)
        {
            foreach (var deviceGroupIndex in deviceGroupIndices)
            {
                if (Count(x => x.Id == deviceGroupIndex.Id) >= 1)
                {
                    this.Update(deviceGroupIndex);
                }
                else
                    this.Insert(deviceGroupIndex);
            }
        }

        public bool DeleteList(List<DeviceGroupIndexEntity> deviceGroupIndices) {
			// As with AddList, deletion stops at the first failure, and an empty list yields true.
			return deviceGroupIndices.TrueForAll(x=> { return this.Delete(x); });
		}

	}
}
