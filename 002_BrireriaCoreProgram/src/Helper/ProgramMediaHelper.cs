/*
 * Registers media files in the media store. For each DesUnit, it reads the name, duration,
 * thumbnail, resolution, size and MD5 of the file at its Url, then saves a MediaStoreEntity
 * through MediaStoreDataAccess. The batch method runs the single-item import in list order and
 * reports percent progress after each item.
 */
using Config;
using Brireria.Base.DB.DAL.DBModels;
using Brireria.Base.Log;
using Brireria.Base.Uitls;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.DbAccess.Media;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel;
using System.IO;

namespace Brireria.Core.Program.Helper
{
    public static class ProgramMediaHelper
    {
        public static void ImportMediumFileInfos(List<DesUnit> mediaList, Action<double>? progressCallback = null)
        {
            int total = mediaList.Count;
            // Each finished item adds 100/total percent. With 4 items the callback receives 25,
            // 50, 75 and 100, and an empty list never calls it.
            double step = total > 0 ? 100.0 / total : 0; // 计算每个文件对应的进度步长
            for (int i = 0; i < total; i++)
            {
                ImportMediumFileInfo(mediaList[i]);
                double progress = (i + 1) * step;

                progressCallback?.Invoke(progress);
            }
        }

        public static void ImportMediumFileInfo(DesUnit desUnit)
        {
            // Type is compared with the enum's name string, so only an exact "PICTURE_GROUP" or
            // "Thumbnail" skips the item.
            if (desUnit.Type == MediaTypeEnum.PICTURE_GROUP.ToString() || "Thumbnail" == desUnit.Type)
            {
                return;
            }
            var filePath = desUnit.Url;

            // This fills FileName on the caller's DesUnit, even when the file later turns out to
            // be stored already.
            if (string.IsNullOrWhiteSpace(desUnit.FileName))
            {
                desUnit.FileName = FileHelper.GetFileName(filePath);
            }

            var duration = FileHelper.GetFileDuration(filePath);
            var durationToLong = (long)duration.TotalMilliseconds;

            // The kept thumbnail is named after the DesUnit's Md5 with any extension dropped, plus
            // .jpg.
            var thumbPath = CommonFolderHelper.GetMediasThumbnailPath(Path.GetFileNameWithoutExtension(desUnit.Md5) + ".jpg");
            var tempThumbnail = ImageHelper.GetThumbnail(filePath, duration, 360, 360);
            // This copy runs before the duplicate check, so already stored media still get a
            // thumbnail. It never overwrites an existing file, and it is skipped when the helper
            // already returned the final path.
            if (thumbPath != tempThumbnail && File.Exists(tempThumbnail) && !File.Exists(thumbPath))
            {
                File.Copy(tempThumbnail, thumbPath);
            }

            var accessMedia = new MediaStoreDataAccess();
            // Duplicates are matched by exact FilePath. A null Entities collection counts as no
            // match, so the import goes ahead.
            var isExist = accessMedia.Entities?.FirstOrDefault(x => x.FilePath == filePath);

            //已存在
            if (isExist != null)
            {
                NLogHelper.LogInfo($"媒体文件已存在，文件路径:{desUnit.Url}");
                return;
            }

            var resolution = ImageHelper.GetIntResolution(filePath);
            var width = resolution.Item1;
            var height = resolution.Item2;
            var md5 = FileManager.GetMD5WithFilePath(filePath);
            var lastWriteTime = FileHelper.GetFileLastUpdateTime(filePath);
            MediaStoreEntity model = new MediaStoreEntity()
            {
                Name = desUnit.FileName,
                MediaType = FileHelper.GetFileType(filePath).ToString(),
                FilePath = filePath,
                ThumbPath = File.Exists(thumbPath) ? thumbPath : tempThumbnail,
                FileSize = FileManager.GetFileSizeByFilePath(filePath),
                Duraion = durationToLong,
                Width = width,
                Height = height,
                Md5 = md5,
                ExtraJson = "",
                CreatedTime = DateTime.Now,
                Uuid = "",
                LastWriteTime = lastWriteTime,
            };
            // Uuid is set after construction because CreateGuid reads FilePath, CreatedTime and
            // FileSize from the finished model.
            model.Uuid = CreateGuid(model);
            var result = accessMedia.AddOrUpdate(model);
            NLogHelper.LogInfo($"导入媒体文件 {result},文件路径:{desUnit.Url}");
        }

        /// 生成唯一Guid
        private static string CreateGuid(MediaStoreEntity entity)
        {
            // Hashes the path, the millisecond part (0 to 999) of CreatedTime and the size, for
            // example "D:\a.mp4-123-2048". Only that component of the time goes into the key.
            return FileManager.GetMD5WithString($"{entity.FilePath}-{entity.CreatedTime.Millisecond}-{entity.FileSize}");
        }
    }
}
