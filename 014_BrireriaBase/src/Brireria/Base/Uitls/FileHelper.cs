using System.IO;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models.Enum;
using Config;
using MediaToolkit;
using MediaToolkit.Model;

namespace Brireria.Base.Uitls
{
    /// <summary>
    /// 文件操作工具类：存在判断、复制、重命名、删除与媒体类型识别
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// 图片扩展名（小写，带点）
        /// </summary>
        public static readonly List<string> PictureTypes = new List<string> { ".jpg", ".jpeg", ".png", ".ico", ".bmp", ".webp" };

        /// <summary>
        /// 视频扩展名（小写，带点）
        /// </summary>
        public static readonly List<string> VideoTypes = new List<string>
        {
            ".mp4", ".avi", ".rmvb", ".flv", ".mkv", ".wmv", ".mov", ".3gp", ".dat", ".asf", ".webm", ".ts", ".vob", ".mpg", ".m4v"
        };

        /// <summary>
        /// 动图扩展名（小写，带点）
        /// </summary>
        public static readonly List<string> Gif = new List<string> { ".gif" };

        public static bool IsExistFile(string filePath)
        {
            return !string.IsNullOrEmpty(filePath) && File.Exists(filePath);
        }

        public static bool IsExistDirectory(string directoryPath)
        {
            return !string.IsNullOrEmpty(directoryPath) && Directory.Exists(directoryPath);
        }

        /// <summary>
        /// 是否为网络路径（http/ftp 等地址或 UNC 共享路径）
        /// </summary>
        public static bool IsNetworkPath(string path)
        {
            if (string.IsNullOrEmpty(path) || !Uri.TryCreate(path, UriKind.Absolute, out var uri))
            {
                return false;
            }
            return !uri.IsFile || uri.IsUnc;
        }

        /// <summary>
        /// 转码缓存目录中是否已有该转码文件
        /// </summary>
        public static bool IsExistVideoConvertFile(string fileName)
        {
            return !string.IsNullOrEmpty(fileName) && File.Exists(CommonFolderHelper.GetVideoConvertPath(fileName, false));
        }

        /// <summary>
        /// 删除转码临时目录中的该文件
        /// </summary>
        public static void DeleteVideoConvertTempFile(string fileName)
        {
            if (!string.IsNullOrEmpty(fileName))
            {
                TryDeleteFile(CommonFolderHelper.GetVideoConvertPath(fileName, true));
            }
        }

        public static string GetFileName(string filePath)
        {
            return Path.GetFileName(filePath);
        }

        /// <summary>
        /// 文件大小（字节），文件不存在时为 0
        /// </summary>
        public static long GetFileSize(string filePath)
        {
            return IsExistFile(filePath) ? new FileInfo(filePath).Length : 0;
        }

        public static DateTime GetFileLastUpdateTime(string filePath)
        {
            return File.GetLastWriteTime(filePath);
        }

        /// <summary>
        /// 视频时长（由 ffmpeg 读取）；非视频或读取失败时为 0
        /// </summary>
        public static TimeSpan GetFileDuration(string filePath)
        {
            if (!VideoTypes.Contains(Path.GetExtension(filePath)?.ToLower() ?? ""))
            {
                return TimeSpan.Zero;
            }
            try
            {
                var inputFile = new MediaFile { Filename = filePath };
                using (var engine = new Engine())
                {
                    engine.GetMetadata(inputFile);
                }
                return inputFile.Metadata.Duration;
            }
            catch (Exception ex)
            {
                NLogHelper.LogError($"GetFileDuration {filePath} error", ex);
                return TimeSpan.Zero;
            }
        }

        /// <summary>
        /// 按扩展名识别媒体类型，无法识别时为 NONE
        /// </summary>
        public static MediaStoreType GetFileType(string filePath)
        {
            var extension = Path.GetExtension(filePath)?.ToLower() ?? "";
            if (PictureTypes.Contains(extension)) return MediaStoreType.PICTURE;
            if (VideoTypes.Contains(extension)) return MediaStoreType.VIDEO;
            if (Gif.Contains(extension)) return MediaStoreType.GIF;
            return extension switch
            {
                ".doc" or ".docx" => MediaStoreType.WORD,
                ".xls" or ".xlsx" => MediaStoreType.EXCEL,
                ".ppt" or ".pptx" => MediaStoreType.PPT,
                _ => MediaStoreType.NONE
            };
        }

        /// <summary>
        /// 在扩展名前加后缀，如 ("a\b.zip", "_temp") 得 "a\b_temp.zip"
        /// </summary>
        public static string AddSuffix(string filePath, string suffix)
        {
            return Path.Combine(Path.GetDirectoryName(filePath) ?? "",
                Path.GetFileNameWithoutExtension(filePath) + suffix + Path.GetExtension(filePath));
        }

        /// <summary>
        /// 删除文件（存在时），异常向上抛出
        /// </summary>
        public static void DeleteFile(string filePath)
        {
            if (IsExistFile(filePath))
            {
                File.SetAttributes(filePath, FileAttributes.Normal);
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// 删除文件，失败只记日志
        /// </summary>
        public static bool TryDeleteFile(string filePath)
        {
            try
            {
                DeleteFile(filePath);
                return true;
            }
            catch (Exception ex)
            {
                NLogHelper.LogError($"TryDeleteFile {filePath} error", ex);
                return false;
            }
        }

        /// <summary>
        /// 删除目录及其全部内容，失败只记日志
        /// </summary>
        public static void DeleteDirectory(string directoryPath)
        {
            try
            {
                if (IsExistDirectory(directoryPath))
                {
                    Directory.Delete(directoryPath, true);
                }
            }
            catch (Exception ex)
            {
                NLogHelper.LogError($"DeleteDirectory {directoryPath} error", ex);
            }
        }

        /// <summary>
        /// 复制文件，目标目录不存在时创建
        /// </summary>
        public static bool Copy(string sourcePath, string destPath, bool overwrite)
        {
            try
            {
                var destFolder = Path.GetDirectoryName(destPath);
                if (!string.IsNullOrEmpty(destFolder))
                {
                    Directory.CreateDirectory(destFolder);
                }
                File.Copy(sourcePath, destPath, overwrite);
                return true;
            }
            catch (Exception ex)
            {
                NLogHelper.LogError($"Copy {sourcePath} to {destPath} error", ex);
                return false;
            }
        }

        /// <summary>
        /// 复制整个目录（含子目录），同名文件覆盖；源目录不存在时不做任何事
        /// </summary>
        public static void CopyFolder(string sourceFolder, string destFolder)
        {
            if (!IsExistDirectory(sourceFolder))
            {
                return;
            }
            Directory.CreateDirectory(destFolder);
            foreach (var file in Directory.GetFiles(sourceFolder))
            {
                Copy(file, Path.Combine(destFolder, Path.GetFileName(file)), true);
            }
            foreach (var folder in Directory.GetDirectories(sourceFolder))
            {
                CopyFolder(folder, Path.Combine(destFolder, Path.GetFileName(folder)));
            }
        }

        /// <summary>
        /// 重命名（移动）文件，已存在的目标文件被覆盖
        /// </summary>
        public static bool RenameFile(string oldPath, string newPath)
        {
            try
            {
                File.Move(oldPath, newPath, true);
                return true;
            }
            catch (Exception ex)
            {
                NLogHelper.LogError($"RenameFile {oldPath} to {newPath} error", ex);
                return false;
            }
        }

        /// <summary>
        /// 写入文本（UTF-8），覆盖已有内容
        /// </summary>
        public static void WriteText(string filePath, string text)
        {
            File.WriteAllText(filePath, text);
        }

        /// <summary>
        /// 等待文件不再被其它进程占用，最多约 5 秒；超时仍被占用时返回 false
        /// </summary>
        public static async Task<bool> WaitForFile(string filePath)
        {
            for (int i = 0; i < 10; i++)
            {
                if (!FileManager.FileIsUsed(filePath))
                {
                    return true;
                }
                await Task.Delay(500);
            }
            return false;
        }
    }
}
