/*
 * Shared helpers for program import and export. They hold folder and file name constants, map a
 * stage's own progress onto one 0-100 bar, copy a file in chunks with progress and cancellation,
 * check the source file and free disk space, build the import and export folder paths, and make
 * program names unique. The size that CheckSourceFileValid returns is what CheckTargetSpaceEnough
 * expects. CopyFileToDesPath reports the 0-100 in-stage progress that CalculateOverallProgress
 * maps. Every member is static, and the only state kept is the read-only range table.
 */
using System.IO;
using Brireria.Base.Log;
using Brireria.Base.Uitls;
using Brireria.Base.Utils.Helper;
using System.Threading;

namespace Brireria.Bll.ProgramScheduleCommon
{
    public static class ImportExportShared
    {
        public const string _baseFolder = "nova";
        public const string _commandfile = "command.json";
        public const string _media = "media";
        public const string _programPath = "program";
        public const string DEFAULT_STARTTIME = "1640-02-01T00:00:00Z+08:00";
        /// <summary>
        /// 进度区间映射
        /// </summary>
        private static readonly Dictionary<ProgressStatus, (double Start, double End)> _progressRanges = new()
        {
            { ProgressStatus.ProtocolProcessing, (0, 5) },    // 0-5%
            { ProgressStatus.MediaCopy, (5, 99) },          // 5-99%
            { ProgressStatus.Finish, (99, 100) }               // 99-100%
        };

        /// <summary>
        /// 计算规范化的整体进度（0-100），支持标准状态和Success
        /// </summary>
        /// <param name="status">当前状态</param>
        /// <param name="progress">状态内进度（0-100）</param>
        /// <returns>整体进度（0-100）</returns>
        public static double CalculateOverallProgress(ProgressStatus status, double progress)
        {
            // 1. 校验状态内进度边界
            progress = Math.Max(0, Math.Min(100, progress));

            double overallProgress;

            // 2. 如果状态在区间映射里
            if (_progressRanges.TryGetValue(status, out var range))
            {
                var (start, end) = range;
                // Linear mapping into the stage's span, e.g. MediaCopy at 50 gives 5 + 0.5 × (99 −
                // 5) = 52; input is clamped first, so 150 counts as 100, and any status not in the
                // table passes its progress through unchanged.
                overallProgress = start + (progress / 100) * (end - start);
            }
            else
            {
                // 3. 没定义的状态 → 直接使用状态内进度
                overallProgress = progress;
            }

            // 4. 最终边界校验
            overallProgress = Math.Max(0, Math.Min(100, overallProgress));

            return overallProgress;
        }

        /// <summary>
        /// 复制文件（支持进度回调）
        /// </summary>
        /// <param name="sourcePath">源文件路径</param>
        /// <param name="destPath">目标文件路径</param>
        /// <param name="progressCallback">进度回调（0-100）</param>
        public static ResultStatus CopyFileToDesPath(string sourcePath, string destPath, Action<double> progressCallback, CancellationToken cancellationToken = default)
        {
            try
            {
                // 打开源文件和目标文件
                if (!File.Exists(sourcePath))
                {
                    NLogHelper.LogError("sourcePath not exist Url=" + sourcePath);
                    return ResultStatus.Failed;
                }
                // Size is read once before copying and divides the running byte count; a
                // zero-length file never enters the loop, so no progress is reported and Success
                // is returned.
                long totalBytes = new FileInfo(sourcePath).Length;
                // 2. 创建目标文件的父目录（避免目录不存在报错）
                string destDir = Path.GetDirectoryName(destPath);
                if (!Directory.Exists(destDir))
                {
                    Directory.CreateDirectory(destDir);
                }
                // The source is opened with FileShare.ReadWrite so a file another process still
                // holds open for writing can be read; FileMode.Create truncates any existing
                // destination.
                using (var sourceStream = new FileStream(sourcePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var destStream = new FileStream(destPath, FileMode.Create, FileAccess.Write))
                {
                    byte[] buffer = new byte[10 * 1024]; // 10KB缓冲区（可调整）
                    int bytesRead;
                    long copiedBytes = 0;

                    // 循环读取并写入
                    while ((bytesRead = sourceStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        // 检查取消令牌
                        if (cancellationToken.IsCancellationRequested)
                        {
                            // 4. 取消时清理残留的目标文件
                            destStream.Dispose(); // 必须先释放流，否则无法删除文件
                            // Cancellation is only seen after a read returns data, so the chunk
                            // just read is dropped and the partial destination is deleted before
                            // Canceled is returned.
                            FileHelper.TryDeleteFile(destPath);
                            return ResultStatus.Canceled; // 标记为取消状态
                        }
                        destStream.Write(buffer, 0, bytesRead);
                        // Flushing after each chunk pushes the buffered bytes to the file before
                        // progress is reported for them.
                        destStream.Flush(); // 立即写入磁盘
                        // 累计已复制字节数，计算进度
                        copiedBytes += bytesRead;
                        // Example: a 25,600-byte file is read as 10,240, 10,240 and 5,120 bytes,
                        // reporting 40, 80 and 100 percent.
                        double progress = (double)copiedBytes / totalBytes * 100;
                        // 执行进度回调（传递百分比进度）
                        progressCallback?.Invoke(progress);
                    }
                }

                return ResultStatus.Success;
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("CopyFileToDesPath error", ex);
                // Any exception, including one from opening or creating the destination, removes
                // the file at destPath and reports Failed.
                FileHelper.TryDeleteFile(destPath);
                return ResultStatus.Failed;
            }
        }


        /// <summary>
        /// 校验源文件是否有效：存在性检查 + 大小获取（安全版）
        /// </summary>
        /// <param name="sourceFilePath">源文件路径</param>
        /// <param name="fileSize">输出参数：源文件大小（字节）</param>
        /// <returns>校验成功返回true（fileSize为实际值），失败返回false（fileSize为0）</returns>
        public static bool CheckSourceFileValid(string sourceFilePath, out long fileSize)
        {
            fileSize = 0; // 默认失败值，避免调用方无意义判断

            // 1. 校验1：源文件必须存在
            if (!File.Exists(sourceFilePath))
            {
                NLogHelper.LogError($"源文件不存在: {sourceFilePath}");
                return false;
            }

            // 2. 校验2：安全获取文件大小（处理文件被占用等IO异常）
            try
            {
                // Only an IOException here becomes false; other exception types reach the caller.
                fileSize = new FileInfo(sourceFilePath).Length;
                return true;
            }
            catch (IOException ioEx)
            {
                NLogHelper.LogError($"获取源文件大小失败（路径: {sourceFilePath}）", ioEx);
                return false;
            }
        }


        /// <summary>
        /// 校验目标磁盘是否有足够空间
        /// </summary>
        /// <param name="destFilePath">目标文件路径（用于识别磁盘）</param>
        /// <param name="requiredSize">所需空间大小（字节）</param>
        /// <returns>有足够空间返回true，不足或磁盘不可用返回false</returns>
        public static bool CheckTargetSpaceEnough(string destFilePath, long requiredSize)
        {
            // 1. 提取目标驱动器根路径（如 C:\、D:\）
            string targetDriveRoot = Path.GetPathRoot(destFilePath);
            // A relative path has no root, so it is rejected here rather than resolved against the
            // current folder.
            if (string.IsNullOrEmpty(targetDriveRoot))
            {
                NLogHelper.LogError($"无法识别目标驱动器: {destFilePath}");
                return false;
            }

            // 2. 校验磁盘可用性（避免磁盘拔出/未挂载导致的异常）
            DriveInfo targetDrive;
            try
            {
                targetDrive = new DriveInfo(targetDriveRoot);
            }
            catch (ArgumentException argEx)
            {
                NLogHelper.LogError($"无效的目标驱动器路径: {destFilePath}", argEx);
                return false;
            }

            // Free space can only be read from a ready drive, so readiness is checked first.
            if (!targetDrive.IsReady)
            {
                NLogHelper.LogError($"目标驱动器不可用: {targetDriveRoot}（未就绪或未挂载）");
                return false;
            }

            // 3. 校验空间是否足够
            long freeSpace = targetDrive.AvailableFreeSpace;
            // A required size exactly equal to the free space passes.
            if (requiredSize > freeSpace)
            {
                NLogHelper.LogError($"目标磁盘空间不足！需要空间: {FormatSize(requiredSize)}，剩余空间: {FormatSize(freeSpace)}，目标路径: {destFilePath}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 辅助方法：格式化文件大小（字节转易读格式）
        /// </summary>
        private static string FormatSize(long bytes)
        {
            // Decimal units in steps of 1,000 with two decimals: 1,500,000 bytes prints as 1.50MB,
            // 999 bytes as 999B.
            if (bytes >= 1e9) return $"{bytes / 1e9:F2}GB";
            if (bytes >= 1e6) return $"{bytes / 1e6:F2}MB";
            if (bytes >= 1e3) return $"{bytes / 1e3:F2}KB";
            return $"{bytes}B";
        }

        /// <summary>
        /// 获取导入的路径
        /// </summary>
        /// <param name="importPath">用户选择的导入根目录</param>
        /// <param name="subFolder">要拼接的子文件夹名</param>
        /// <returns>拼接后的导入路径</returns>
        public static string GetImportPath(string importPath, string subFolder = "")
        {
            // 获取基础操作目录：<导入根目录>\nova
            if (!importPath.EndsWith(_baseFolder))
            {
                // The base folder is appended only if the text does not already end with it, so
                // D:\out and D:\out\nova both give D:\out\nova\media for subFolder media; an empty
                // subFolder returns the base folder itself.
                importPath = Path.Combine(importPath, _baseFolder);
            }
            return Path.Combine(importPath, subFolder);
        }

        /// <summary>
        /// 获取导出路径（自动创建目录）
        /// </summary>
        /// <param name="exportPath">用户选择的导出根目录</param>
        /// <param name="subFolder">子文件夹名</param>
        /// <returns>导出基础目录</returns>
        public static string GetExportPath(string exportPath, string subFolder = "")
        {
            // 获取基础操作目录：<导出根目录>\nova
            if (!exportPath.EndsWith(_baseFolder))
            {
                exportPath = Path.Combine(exportPath, _baseFolder);
            }
            // Unlike the import path, the base folder is created here if absent, and only that
            // base folder is returned.
            if (!Directory.Exists(exportPath))
            {
                Directory.CreateDirectory(exportPath);
            }
            return exportPath;
        }

        /// <summary>
        /// 获取唯一的节目名称，避免重复
        /// </summary>
        /// <param name="programName">原始节目名称</param>
        /// <param name="programNames">已记录的节目名称列表</param>
        /// <returns>唯一的节目名称</returns>
        public static string GetUniqueProgramName(string programName, ref List<string> programNames)
        {
            // 使用HashSet提高查找效率，忽略大小写
            var nameSet = new HashSet<string>(programNames, StringComparer.OrdinalIgnoreCase);

            // 如果原始名称不存在，直接返回并添加到列表
            if (!nameSet.Contains(programName))
            {
                // The list passed by reference is changed in place: the returned name is appended
                // so later calls treat it as taken, compared without regard to letter case.
                programNames.Add(programName);
                return programName;
            }

            // 生成唯一名称
            int suffix = 1;
            string newName;
            var name = ResourceDictionaryManager.GetResource("Program_DuplicateText");
            // Suffixes count up from 1 until a free name is found, with the localized text from
            // resource Program_DuplicateText between the underscore and the number. E.g. if Show
            // and show_X1 are taken (X being that text), Show yields Show_X2.
            do
            {
                newName = $"{programName}_{name}{suffix}";
                suffix++;
            } while (nameSet.Contains(newName));

            // 添加到列表并返回
            programNames.Add(newName);
            return newName;
        }

    }
}
