/*
 * A thin singleton layer over MediaStoreDataAccess that converts UI media models to rows on write
 * and rows to models on read. Records are matched by comparing Uuid against GuidStr.
 */
using System.Collections.Generic;
using System.Linq;
using Brireria.Base.Utils.Models;
using Brireria.Base.Utils.Models.Enum;
using Brireria.Core.Program.DbAccess.Media;
using Brireria.Base.DB.DAL.DBModels;

namespace Brireria.UI.Program.DataAccess
{
    public class MediaStoreDB : NormalSingleton<MediaStoreDB>
    {
        private readonly MediaStoreDataAccess dataAccess = new MediaStoreDataAccess();

        public bool AddMediaStore(Models.WidgetMediaStore data)
        {
            // Success means Insert returned a non-null result.
            return dataAccess.Insert(ConvertMediaModel.ToMediaStoreEntity(data)) != null;
        }

        public bool DeleteMediaStore(Models.WidgetMediaStore data)
        {
            return dataAccess.Delete(r => r.Uuid == data.GuidStr);
        }

        public bool ModifyMediaStore(Models.WidgetMediaStore data)
        {
            return dataAccess.Update(ConvertMediaModel.ToMediaStoreEntity(data));
        }

        public List<Models.WidgetMediaStore>? QueryMediaStoreListsByType(List<MediaStoreType> types)
        {
            if (dataAccess.Entities == null)
            {
                // Null here, unlike an empty list, means no entity set is available.
                return null;
            }
            
            // 将MediaStoreType枚举列表转换为List<string>
            List<string> typeStrList = types.Select(r => r.ToString()).ToList();

            // Types are matched by enum name: [VIDEO, GIF] matches rows whose MediaType is "VIDEO"
            // or "GIF". A null Select becomes an empty list, and rows that fail conversion stay in
            // the list as null entries.
            return (dataAccess.Select(x => typeStrList.Contains(x.MediaType))?.ToList() ?? new List<MediaStoreEntity>()).Select(r=> ConvertMediaModel.ToMediaStoreModel(r)).ToList();
        }
        
        public Models.WidgetMediaStore? QueryMediaStoreList(string guid)
        {
            MediaStoreEntity? mediaStoreEntity = dataAccess.Select(r=> r.Uuid == guid).FirstOrDefault();
            if (mediaStoreEntity == null)
            {
                return null;
            }
            return ConvertMediaModel.ToMediaStoreModel(mediaStoreEntity);
        }
        
        public bool IsExist(Models.WidgetMediaStore data)
        {
            // True when at least one row shares the model's GuidStr.
            return dataAccess.Count(r => r.Uuid == data.GuidStr) > 0 ;
        }
    }
}
