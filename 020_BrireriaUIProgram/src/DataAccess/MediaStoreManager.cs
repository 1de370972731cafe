/*
 * The media-library entry point for the UI. It forwards each operation to its own MediaStoreDB and
 * catches and debug-logs exceptions, so callers get false or null instead. On reads it refreshes
 * IsExist through FileHelper, so the flag reflects the disk at query time. One lazily created
 * instance is shared through GetInstance.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Brireria.Base.Log;
using Brireria.Base.Uitls;
using Brireria.Base.Utils.Models.Enum;

namespace Brireria.UI.Program.DataAccess
{
    public class MediaStoreManager
    {
        /// <summary>
        /// Created on the first GetInstance call and reused afterwards.
        /// </summary>
        private static MediaStoreManager _instance;
        private readonly MediaStoreDB _mediaStoreDB = new MediaStoreDB();

        /// <summary>
        /// Returns the same instance on every call after the first.
        /// </summary>
        public static MediaStoreManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new MediaStoreManager();
            }

            return _instance;
        }

        public bool AddMediaStore(Models.WidgetMediaStore widgetMediaStore)
        {
            try
            {
                _mediaStoreDB.AddMediaStore(widgetMediaStore);
            }
            catch (System.Exception ex)
            {
                // The failure is only logged at debug level and reported as false.
                NLogHelper.LogDebug($"{ex}");
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Returns true only when MediaStoreDB reports success and no exception is thrown.
        /// </summary>
        public bool UpdateMediaStore(Models.WidgetMediaStore widgetMediaStore)
        {
            try
            {
                if (!_mediaStoreDB.ModifyMediaStore(widgetMediaStore))
                {
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                NLogHelper.LogDebug($"{ex}");
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Returns true only when MediaStoreDB reports success and no exception is thrown.
        /// </summary>
        public bool RemoveMediaStore(Models.WidgetMediaStore widgetMediaStore)
        {
            try
            {
                if (!_mediaStoreDB.DeleteMediaStore(widgetMediaStore))
                {
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                NLogHelper.LogDebug($"{ex}");
                return false;
            }
            return true;
        }
        
        public Models.WidgetMediaStore? QueryMediaStore(Models.WidgetMediaStore widgetMediaStore)
        {
            try
            {
                // The lookup uses only the GuidStr of the passed model; its other fields are
                // ignored.
                Models.WidgetMediaStore? item = _mediaStoreDB.QueryMediaStoreList(widgetMediaStore.GuidStr);
                if (item != null)
                {
                    // Replaces the File.Exists result from conversion with a fresh FileHelper
                    // check.
                    item.IsExist = FileHelper.IsExistFile(item.FilePath);
                }
                return item;
            }
            catch (System.Exception ex)
            {
                // Any failure, including one in the file check, gives null, the same as a missing
                // record.
                NLogHelper.LogDebug($"{ex}");
                return null;
            }
        }
        
        /// <summary>
        /// Never returns null. Gives an empty collection when the query returns null or nothing
        /// matches. Records that failed to convert (null elements) are left out.
        /// </summary>
        public ObservableCollection<Models.WidgetMediaStore> GetAllWidgetMediaStores(List<MediaStoreType> mediaStoreTypes)
        {
            List<Models.WidgetMediaStore> mediaStoreInfos = new List<Models.WidgetMediaStore>();
            // Elements can be null where ToMediaStoreModel failed, which is why the loop skips
            // them.
            List<Models.WidgetMediaStore>? widgetMediaStoreEntities = _mediaStoreDB.QueryMediaStoreListsByType(mediaStoreTypes);
            if (widgetMediaStoreEntities != null)
            {
                foreach (Models.WidgetMediaStore widgetMediaStore in widgetMediaStoreEntities)
                {
                    if (widgetMediaStore == null)
                    {
                        continue;
                    }

                    // Refreshed on every call, so files deleted since import show as missing.
                    widgetMediaStore.IsExist = FileHelper.IsExistFile(widgetMediaStore.FilePath);
                    mediaStoreInfos.Add(widgetMediaStore);
                }
            }

            // Each call wraps the results in a new ObservableCollection, separate from any earlier
            // result.
            return new ObservableCollection<Models.WidgetMediaStore>(mediaStoreInfos);
        }
    }
}
