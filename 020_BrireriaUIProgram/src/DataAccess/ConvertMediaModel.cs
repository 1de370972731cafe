/*
 * Maps between stored media rows and the UI media model that MediaStoreDB uses. Reading a row
 * parses its MediaType text back into an enum, copies the stored columns, and derives display
 * fields from them and from files on disk. Writing copies only the stored columns back. Both
 * directions log and return null on any exception, so callers must expect null results.
 */
using System;
using System.IO;
using Brireria.Base.Log;
using Brireria.Base.Utils.Models.Enum;
using Brireria.Core.Program.Models.Enums;
using Brireria.Base.DB.DAL.DBModels;

namespace Brireria.UI.Program.DataAccess
{
    public static class ConvertMediaModel
    {
        /// <summary>
        /// Null input yields null without logging.
        /// </summary>
        public static Models.WidgetMediaStore? ToMediaStoreModel(MediaStoreEntity? model)
        {
            if (model == null)
            {
                return null;
            }

            try
            {
                // Enum.Parse throws on an unrecognized MediaType string; the catch then logs it
                // and the record comes back as null.
                Models.WidgetMediaStore widgetMediaStore = new Models.WidgetMediaStore(ConvertMediaType((MediaStoreType)Enum.Parse(typeof(MediaStoreType), model.MediaType)), model.Name);
                widgetMediaStore.FileName = model.Name;
                widgetMediaStore.FileExtendType = (MediaStoreType)Enum.Parse(typeof(MediaStoreType), model.MediaType);
                widgetMediaStore.FilePath = model.FilePath;
                widgetMediaStore.ThumbnailPath = model.ThumbPath;
                widgetMediaStore.FileSize = model.FileSize;
                widgetMediaStore.DurationTimeNum = model.Duraion;
                widgetMediaStore.Width = model.Width;
                widgetMediaStore.Height = model.Height;
                widgetMediaStore.Md5 = model.Md5;
                widgetMediaStore.ExtraJson = model.ExtraJson;
                widgetMediaStore.GuidStr = model.Uuid;
                widgetMediaStore.ImportTime = model.CreatedTime;
                widgetMediaStore.LastUpdateTime = model.LastWriteTime;
                // Built from the stored sizes: Width 1920 and Height 1080 give "1920*1080".
                widgetMediaStore.Resolution = model.Width + "*" + model.Height;
                // Checked against the disk at conversion time; MediaStoreManager checks again on
                // its reads.
                widgetMediaStore.IsExist = File.Exists(model.FilePath);
                // Only the exact VIDEO name shows a duration.
                widgetMediaStore.IsVisDurationTime = model.MediaType == MediaStoreType.VIDEO.ToString();
                // A thumbnail already on disk marks loading as complete; IsProcessed starts false
                // either way.
                if (File.Exists(model.ThumbPath))
                { 
                    widgetMediaStore.IsProcessed = false;
                    widgetMediaStore.IsLoadcompleted = true;
                }
                else
                {
                    widgetMediaStore.IsProcessed = false;
                    widgetMediaStore.IsLoadcompleted = false;
                }
                return widgetMediaStore;
            }
            catch (Exception e)
            {
                NLogHelper.LogError("ToMediaStoreEntity转换失败: " + e.Message);
                return null;
            }
        }

        public static MediaStoreEntity? ToMediaStoreEntity(Models.WidgetMediaStore? model)
        {
            if (model == null)
            {
                return null;
            }

            try
            {
                // Derived fields such as Resolution, IsExist and the load flags are not stored;
                // they are rebuilt when the row is read back.
                MediaStoreEntity mediaStoreEntity = new MediaStoreEntity
                {
                    Name = model.FileName,
                    MediaType = model.FileExtendType.ToString(),
                    FilePath = model.FilePath,
                    ThumbPath = model.ThumbnailPath,
                    FileSize = model.FileSize,
                    Duraion = model.DurationTimeNum,
                    Width = model.Width,
                    Height = model.Height,
                    Md5 = model.Md5,
                    ExtraJson = model.ExtraJson,
                    CreatedTime = model.ImportTime,
                    Uuid = model.GuidStr,
                    LastWriteTime = model.LastUpdateTime,
                };
                return mediaStoreEntity;
            }
            catch (Exception e)
            {
                NLogHelper.LogError("mediaStoreEntity转换失败: " + e.Message);
                return null;
            }
        }
        /// <summary>
        /// Collapses storage types into widget media types: Pdf, WORD and PPT all become
        /// OfficeControl, EXCEL becomes TABLE, Template becomes TemplateWidget, and any unlisted
        /// type becomes None.
        /// </summary>
        public static MediaTypeEnum ConvertMediaType(MediaStoreType fileExtendType)
        {
            return fileExtendType switch
            {
                MediaStoreType.PICTURE => MediaTypeEnum.PICTURE,
                MediaStoreType.VIDEO => MediaTypeEnum.VIDEO,
                MediaStoreType.GIF => MediaTypeEnum.GIF,
                MediaStoreType.Audio => MediaTypeEnum.AUDIO,
                MediaStoreType.Pdf => MediaTypeEnum.OfficeControl,
                MediaStoreType.WORD => MediaTypeEnum.OfficeControl,
                MediaStoreType.PPT => MediaTypeEnum.OfficeControl,
                MediaStoreType.EXCEL => MediaTypeEnum.TABLE,
                MediaStoreType.Template => MediaTypeEnum.TemplateWidget,
                _ => MediaTypeEnum.None,
            };
        }
    }
}
